/*
 * Keeps a pool of ripple meshes that are stamped onto surfaces and animated out. RippleUpdate or
 * RippleUpdateZenlebex moves the current slot to a point and restarts its animation, and
 * RippleRelease advances to the next slot. RippleAnimate runs each frame and visits slots
 * round-robin, growing each one wider and flatter and passing its progress to the material until
 * it hides. A missing mesh or material makes every public call do nothing.
 */
using UnityEngine;

public class Ripple : MonoBehaviour
{
	public static Ripple me;
	/// <summary>
	/// Clamped to at least 1; once every slot is used, the oldest ripple is restarted.
	/// </summary>
	public int 	   ripplePool 		= 5;
	
	/// <summary>
	/// Visits per second are this value times the pool size, capped at one pass over the pool per
	/// frame.
	/// </summary>
	public int 	   rippleUpdateFreq = 1000;
	public float   rippleHeight 	= 0.87f;
	public float   rippleWidth 		= 5;
	/// <summary>
	/// Progress gained per second, so one animation takes about 1/1.16, roughly 0.86 s.
	/// </summary>
	public float   rippleTime 		= 1.16f;
	
	public Mesh      rippleMesh;
	public Material  rippleMaterial;

	private GameObject[] ripple;		// Ripple containter
	private int 	rippleSelected;
	private int		rippleToAnimate;
	private Vector3 rippleScale 	= new Vector3(1, 1, 1);
	private bool	isFunctional;
	/// <summary>
	/// Fractional visits carried over between frames.
	/// </summary>
	private float 	rippleQue;

    void InitRipple()
    {
		// Set in Start, so RippleNode finds this component only after it has started.
		me = this;
		if(ripplePool < 1){ ripplePool = 1; }
		ripple = new GameObject[ripplePool];
		string errorMessage = string.Empty;
		if(!rippleMaterial){
			errorMessage = errorMessage + "\n• no ripple material.";
		}
		if(!rippleMesh){
			errorMessage = errorMessage + "\n• no ripple mesh.";
		}
		if(errorMessage.Length > 0){
			Debug.LogError(string.Format("Ripplescript:{0}\n", errorMessage));
			isFunctional = false;
			return;
		}
		isFunctional = true;
		for(int i=0; i<ripplePool; i++){
			// planes without a prefab
			GameObject rippleObj  = new GameObject("__Ripple");
			rippleObj.transform.parent = transform;
			rippleObj.transform.localScale = rippleScale;
			Renderer rippleRend 	= rippleObj.AddComponent<MeshRenderer>();
			rippleRend.material 	= rippleMaterial;
			// Reading material gives each renderer its own copy, so per-ripple shader values stay
			// separate; a queue of -1 uses the shader's own queue.
			rippleRend.material.renderQueue = -1;
			// With isAnimating false, the first animation pass hides it.
			rippleRend.enabled		= true;
			MeshFilter rippleFilter	= rippleObj.AddComponent<MeshFilter>();
			rippleFilter.mesh 		= rippleMesh;
			RippleValues rippleData = rippleObj.AddComponent<RippleValues>();
			rippleData.id			= i;
			rippleData.timeLastAction = Time.time;
			
			// init
			ripple[i] = rippleObj;
		}
    }
	void RippleAnimate()
	{
		if(isFunctional){
			if(rippleUpdateFreq < 1){
				rippleUpdateFreq = 1;
			}
			// With 5 ripples at 1000 per second and a 0.016 s frame this gives 80, capped to 5, so
			// each ripple is visited once this frame.
			float inc = Time.deltaTime * rippleUpdateFreq * ripple.Length;
			if(inc > ripple.Length){ inc = ripple.Length; }
			rippleQue = rippleQue + inc;
			
			while (rippleQue >= 1){				
				rippleQue--;
				
				Transform animatedRipple 	= ripple[rippleToAnimate].transform;
				RippleValues animateValue 	= ripple[rippleToAnimate].GetComponent<RippleValues>();
				// Time since this ripple's last visit, so progress follows real time however
				// rarely it is visited.
				float deltaTime				= Time.time - animateValue.timeLastAction;
				animateValue.timeLastAction	= Time.time;
				
				Vector3 pos				= animatedRipple.position;
				Vector3 scale			= animatedRipple.localScale;
				
				Renderer animatedMat	= ripple[rippleToAnimate].GetComponent<Renderer>();
				
				if(animateValue.isAnimating && animateValue.animate < 1.0f){
					// reduce via Alpha
					animateValue.animate = animateValue.animate + (rippleTime * deltaTime);
					
					float animWidth 	= rippleWidth;
					// Width grows from 0.1 to rippleWidth on x and z while height shrinks from
					// rippleHeight to 0.4.
					float scaleWidth 	= Mathf.Lerp(0.1f, animWidth, animateValue.animate);
					
					float animHeight 	= rippleHeight;
					float scaleHeight 	= Mathf.Lerp(animHeight, 0.4f, animateValue.animate);
					
					scale.x				= scaleWidth;
					scale.y 			= scaleHeight;
					scale.z 			= scaleWidth;

					animatedMat.material.SetFloat("_AlphaMain", animateValue.animate);
					animatedMat.material.SetVector("_Point", new Vector4(pos.x,pos.y,pos.z,0f));
				} else {
					// Finished or idle ripples are pinned at full progress and hidden.
					animateValue.isAnimating = false;
					animateValue.animate = 1.0f;
					animatedMat.enabled = false;
				}
				animatedRipple.localScale 	= scale;
				animatedRipple.position 	= pos;
				
				rippleToAnimate += 1;
				if(rippleToAnimate >= ripple.Length){
					rippleToAnimate = 0;
				}
			}
		}	
	}
	public void RippleRelease()
	{
		if(isFunctional){
			// Leaves the ripple itself untouched and only moves placement to the next slot.
			rippleSelected++;
			if (rippleSelected >= ripple.Length){
				rippleSelected = 0;
			}
		}
	}
	public void RippleUpdate(Vector3 pos)
    {
		if(isFunctional){
			Ray ray = Camera.main.ScreenPointToRay(pos);
			if(Physics.Raycast(ray, out var hitInfo))
			{
				Transform newRipple = ripple[rippleSelected].transform;
				newRipple.localScale		= rippleScale;
				newRipple.position 			= hitInfo.point + hitInfo.normal * 0.003f;
				// Forward along the normal, then turned 90 degrees about local x.
				newRipple.rotation 			= Quaternion.LookRotation(hitInfo.normal);
				newRipple.localEulerAngles	+= new Vector3(90f,0f,0f);
				
				RippleValues newValues 			= ripple[rippleSelected].GetComponent<RippleValues>();
				newValues.isAnimating 		= true;
				newValues.animate 			= 0f;
				
				ripple[rippleSelected].GetComponent<Renderer>().enabled = true;
			}
		}
	}
	public void RippleUpdateZenlebex(Vector3 pos)
    {
		if(isFunctional){
			// Like RippleUpdate but without a raycast: the position is used directly and the
			// surface is taken to face up.
			Transform newRipple = ripple[rippleSelected].transform;
			newRipple.localScale		= rippleScale;
			newRipple.position 			= pos + Vector3.up * 0.003f;
			newRipple.rotation 			= Quaternion.LookRotation(Vector3.up);
			newRipple.localEulerAngles	+= new Vector3(90f,0f,0f);
			
			RippleValues newValues 			= ripple[rippleSelected].GetComponent<RippleValues>();
			newValues.isAnimating 		= true;
			newValues.animate 			= 0f;
			
			ripple[rippleSelected].GetComponent<Renderer>().enabled = true;
		}
	}
	/// <summary>
	/// Draws each ripple's local axes as blue forward, green up and red right rays.
	/// </summary>
	void RippleDebug()
	{
		for(int i=0; i<ripple.Length; i++){
			Transform tmpDebugRay = ripple[i].transform;
			Debug.DrawRay(tmpDebugRay.position, tmpDebugRay.rotation * Vector3.forward, Color.blue);
			Debug.DrawRay(tmpDebugRay.position, tmpDebugRay.rotation * Vector3.up, Color.green);
			Debug.DrawRay(tmpDebugRay.position, tmpDebugRay.rotation * Vector3.right, Color.red);
		}
	}
	void FramRateDebug()
	{
		if (Input.GetKey(KeyCode.KeypadPlus)){
			Application.targetFrameRate = 40000;
		}
		if (Input.GetKey(KeyCode.KeypadMinus)){
			Application.targetFrameRate = 15;
		}
	}
    void Start()
    {
		InitRipple();
    }

    void Update()
    {
		RippleAnimate();
    }
}
