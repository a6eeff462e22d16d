/*
 * Runs a band-aid placing game on a model. SessionReset scatters the wound objects over distinct
 * anchors and shows the first bandAidGoal of them. While input is held, InputHoldScreen or
 * InputHoldBoard cast a ray and drag the current pooled band-aid over the hit surface, snapping it
 * onto any wound not yet covered. InputUp then commits or drops the band-aid. Each placement hides
 * its wound, counts toward bandAidGoal and sets audioID from the body part; reaching the goal sets
 * isDone.
 */
using UnityEngine;
using CalmScript;

/// <summary>
/// Plasters and wounds are built as pooled child objects at start, so no prefabs are needed; the
/// wound anchors in wound are assigned in the scene, before Start.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PrototypeBandaidWounds : MonoBehaviour
{
	/// <summary>
	/// Holds the last instance to run Awake.
	/// </summary>
	public static PrototypeBandaidWounds me;
	public Mesh woundMesh;
	public Mesh bandAidMesh;
	public Material woundMaterial;
	public Material bandAidMaterial;
	public float handleScale = 1f;
	/// <summary>
	/// Number of anchors that WoundRandomize draws from; it must be at least woundPool, since every
	/// wound needs a distinct anchor.
	/// </summary>
	public int woundLength = 3;
	public int woundPool = 3;
	public float woundCollRadius = 0.1f;
	public float woundOffset = 0.1f;
	public int bandAidPool = 10;
	public float bandAidOffset = -0.035f;
	/// <summary>
	/// WoundInit reads the first woundPool entries and WoundRandomize the first woundLength, so
	/// those entries must be assigned.
	/// </summary>
	public GameObject[] wound = new GameObject[100];
	private GameObject[] woundContainer;
	private GameObject[] bandAid;
	private GameObject bandAidRef;
	private float bandAidRotation;
	/// <summary>
	/// Anchor index picked for each wound by the last WoundRandomize call; the entries are pairwise
	/// distinct.
	/// </summary>
	public int[] randomList;
	[HideInInspector]
	public int woundLengthLast;
	/// <summary>
	/// Per wound id, whether a band-aid already covers it; sized bandAidGoal because only wounds
	/// with an id below bandAidGoal are shown and can be hit.
	/// </summary>
	private bool[] isbandAidPlacedList;
	[HideInInspector]
	public int bandAidGoal = 3;
	[HideInInspector]
	public int bandAidGoalBuffer;
	/// <summary>
	/// Pool slot of the band-aid being dragged; it wraps to 0 after the last slot.
	/// </summary>
	private int bandAidSelected;
	private int woundSelected;
	/// <summary>
	/// Becomes true at the first hit of a drag, so the random twist is picked only once per drag.
	/// </summary>
	private bool isBandAidSeen;
	[HideInInspector]
	public bool isDone;
	[HideInInspector]
	public bool isSticky;
	private bool isBandAidPlaced;
	[HideInInspector]
	public int audioID = -1;
	private int audioIDBuffer;
	private bool isRayMiss;
	// Behaviour Tree variables
	[SerializeField] private CoordinateInputController coordinateInputControllerFront;
	[SerializeField] private CoordinateInputController coordinateInputControllerBack;

	// Output variables
	[SerializeField] private ScriptActorLink inputDispatcherActor;

	void Awake()
	{
		me = this;
	}
	void Start()
	{
		// Neither call shows a wound; SessionReset must run before input is handled, since every
		// wound starts inactive.
		BandAidPopulate();
		WoundInit();
	}
	private void BandAidPopulate()
	{
		bandAid = new GameObject[bandAidPool];
		if (!bandAidMesh)
		{
			Debug.LogError(string.Format("No BandAid Mesh applied in:\n{0}", gameObject.name));
			return;
		}
		if (!bandAidMaterial)
		{
			Debug.LogError(string.Format("No BandAid Material applied in:\n{0}", gameObject.name));
			return;
		}
		if (bandAidPool < 1)
		{
			Debug.LogError(string.Format("The BandAid pool value is too small in:\n{0}", gameObject.name));
			return;
		}
		for (int i = 0; i < bandAid.Length; i++)
		{
			// creates the BandaidObject without a prefab
			GameObject biObj = new GameObject("__BandAid");
			biObj.transform.parent = transform;
			biObj.transform.localScale = new Vector3(2f,2f,2f);
			MeshRenderer meshR = biObj.AddComponent<MeshRenderer>();
			meshR.material = bandAidMaterial;
			// Hidden until a drag ray hits something.
			meshR.enabled = false;
			MeshFilter meshF = biObj.AddComponent<MeshFilter>();
			meshF.mesh = bandAidMesh;
			
			bandAid[i] = biObj;
		}
	}
	void WoundInit()
	{
		woundContainer = new GameObject[woundPool];
		randomList = new int[woundPool];
		if (!woundMesh)
		{
			Debug.LogError(string.Format("No Wound Mesh applied in:\n{0}", gameObject.name));
			return;
		}
		if (!woundMaterial)
		{
			Debug.LogError(string.Format("No Wound Material applied in:\n{0}", gameObject.name));
			return;
		}
		if (woundPool < 1)
		{
			Debug.LogError(string.Format("The Wound pool value is too small in:\n{0}", gameObject.name));
			return;
		}
		// Sized from bandAidGoal as it is now; SessionReset rebuilds it, so later changes to
		// bandAidGoal take effect at the next reset.
		isbandAidPlacedList = new bool[bandAidGoal];
		for (int i = 0; i < woundPool; i++)
		{
			// creates the WoundObject without a prefab
			GameObject woundObj = new GameObject("__Wound");
			// Parked under anchor i until WoundRandomize moves it.
			woundObj.transform.parent = wound[i].transform;
			woundObj.transform.localPosition = Vector3.zero;
			woundObj.transform.localEulerAngles = Vector3.zero;
			woundObj.transform.localScale = new Vector3(2f,2f,2f);
			
			// adds data to init the specific wound object
			PrototypeWoundData pWD = woundObj.AddComponent<PrototypeWoundData>();
			// Lets InputRaycast map a hit collider back to its slot in woundContainer and
			// isbandAidPlacedList.
			pWD.id = i;
			
			MeshFilter meshF = woundObj.AddComponent<MeshFilter>();
			meshF.mesh = woundMesh;
			MeshRenderer meshR = woundObj.AddComponent<MeshRenderer>();
			meshR.material = woundMaterial;
			// This collider is what input rays hit to detect a wound.
			SphereCollider sphereC = woundObj.AddComponent<SphereCollider>();
			sphereC.radius = woundCollRadius;
			
			// init
			woundObj.SetActive(false);
			woundContainer[i] = woundObj;
		}
	}
	void WoundRandomize()
	{
		// Each slot redraws until its index differs from every earlier slot; with woundLength 3
		// and woundPool 3 the result is a permutation of 0, 1 and 2.
		for (int j = 0; j < woundPool; j++)
        {
            bool check = false;
            while (!check)
            {
                randomList[j] = Random.Range(0, woundLength);
                check = true;

                for (int k = 0; k < j; k++)
                {
                    if (randomList[j] == randomList[k])
                    {
                        check = false;
                    }
                }
            }
        }
		
		for (int i = 0; i < woundPool; i++)
		{
			GameObject wO = woundContainer[i];
			Transform tmpWoundContainer = wO.transform;
			tmpWoundContainer.parent = wound[randomList[i]].transform;
			tmpWoundContainer.localPosition = new Vector3(0f,0f,woundOffset);
			tmpWoundContainer.localEulerAngles = Vector3.zero;
			
			// give the wound another size for the arms
			if(wO.transform.parent.parent.tag == "Arm"){
				tmpWoundContainer.localScale = new Vector3(1f,1f,1.5f);
			} else {
				tmpWoundContainer.localScale = new Vector3(2f,2f,2f);
			}
		}
	}
	public void SessionReset()
	{
		WoundRandomize();
		for (int i = 0; i < bandAidPool; i++)
		{
			bandAid[i].GetComponent<MeshRenderer>().enabled = false;
		}
		for (int i = 0; i < woundPool; i++)
		{
			// Wounds outside the goal stay inactive, so their colliders can't be hit.
			if (i < bandAidGoal)
			{
				woundContainer[i].SetActive(true);
				// Re-enabled because InputUp hides the renderer on placement but leaves the object
				// active.
				woundContainer[i].GetComponent<MeshRenderer>().enabled = true;
			}
			else
			{
				woundContainer[i].SetActive(false);
			}
		}
		bandAidGoalBuffer = 0;
		isbandAidPlacedList = new bool[bandAidGoal];
	}
	private void SessionComplete()
	{
		// isDone is not cleared here or in SessionReset.
		bandAidGoalBuffer = 0;
		isDone = true;
	}
	private void InputRaycast(Ray ray)
	{
		// A hit on any collider moves the current band-aid; a miss hides it and cancels a pending
		// placement.
		if (Physics.Raycast(ray, out var hitInfo))
		{
			if (!isBandAidSeen)
			{
				bandAid[bandAidSelected].GetComponent<MeshRenderer>().enabled = true;
				// Integer overload: a whole-degree value from -135 to -46, added to the wound's z
				// rotation for the rest of the drag.
				bandAidRotation = Random.Range(-135, -45);
			}
			isBandAidSeen = true;
			Transform bandAidSelectedDummy = bandAid[bandAidSelected].transform;
			isBandAidPlaced = false;
			bandAidSelectedDummy.parent = hitInfo.transform;
			if (hitInfo.transform.name != "__Wound")
			{
				// Off a wound, the band-aid faces along the surface normal and is shifted by
				// bandAidOffset along it, half that on arms.
				Vector3 dummyRot = new Vector3(hitInfo.normal.x,hitInfo.normal.y, hitInfo.normal.z);
				bandAidSelectedDummy.rotation = Quaternion.LookRotation(dummyRot, Vector3.up);
				
				bandAid[bandAidSelected].GetComponent<MeshRenderer>().enabled = true;

				// give the bandaid another size for the arms
				if(hitInfo.transform.tag == "Arm"){
					bandAidSelectedDummy.localScale = new Vector3(1f, 1f, 1f);
					bandAidSelectedDummy.position = hitInfo.point + hitInfo.normal * bandAidOffset * 0.5f;
				} else {
					bandAidSelectedDummy.localScale = new Vector3(2f, 2f, 2f);
					bandAidSelectedDummy.position = hitInfo.point + hitInfo.normal * bandAidOffset;
				}
			}
			else
			{
				woundSelected = hitInfo.transform.GetComponent<PrototypeWoundData>().id;
				// A wound that already holds a band-aid hides the dragged one and refuses
				// placement.
				if (!isbandAidPlacedList[woundSelected])
				{
					bandAid[bandAidSelected].GetComponent<MeshRenderer>().enabled = true;
					bandAidSelectedDummy.rotation = hitInfo.transform.rotation;
					isBandAidPlaced = true;
					float dummyRot = bandAidSelectedDummy.eulerAngles.z + bandAidRotation;
					bandAidSelectedDummy.eulerAngles = new Vector3(bandAidSelectedDummy.eulerAngles.x, bandAidSelectedDummy.eulerAngles.y, dummyRot);
					string bodyPartName = hitInfo.transform.parent.parent.name;
					// The checks run in order and the last match wins, so a name holding both
					// Spine and tail gives 3; Contains is case-sensitive, which is why Forearm has
					// its own test.
					audioIDBuffer = -1;
					if (bodyPartName.Contains("Head"))
					{
						audioIDBuffer = 0;
					}
					if (bodyPartName.Contains("Spine"))
					{
						audioIDBuffer = 1;
					}
					if (bodyPartName.Contains("Forearm") || bodyPartName.Contains("Arm"))
					{
						audioIDBuffer = 2;
					}
					if (bodyPartName.Contains("tail"))
					{
						audioIDBuffer = 3;
					}
					
					// The child object that is under the limb (hips, tail etc.), the scale of the parent objects are extracted
					// So you need to calculate the inverse of those values
					
					// This fixes the bug that the bandaid is to heavy/large on the player model
					Vector3 dummyScale;
					// The band-aid's parent is the wound, so dividing by its scale cancels it: an
					// arm wound (1,1,1.5) gives (1,1,0.667), which is size 1 in anchor space;
					// other wounds (2,2,2) give (1,1,1), which is size 2.
					if(hitInfo.transform.parent.parent.tag ==  "Arm"){
						dummyScale = Vector3.one;
						dummyScale.x /= bandAidSelectedDummy.parent.localScale.x;
						dummyScale.y /= bandAidSelectedDummy.parent.localScale.y;
						dummyScale.z /= bandAidSelectedDummy.parent.localScale.z;

						bandAidSelectedDummy.localScale = dummyScale;
						// This offset is in the wound's local space, so the wound's z scale
						// applies to it.
						bandAidSelectedDummy.localPosition = new Vector3(0f, 0f, 0.002f);
					} else {
						dummyScale = new Vector3(2f, 2f, 2f);
						dummyScale.x /= bandAidSelectedDummy.parent.localScale.x;
						dummyScale.y /= bandAidSelectedDummy.parent.localScale.y;
						dummyScale.z /= bandAidSelectedDummy.parent.localScale.z;

						bandAidSelectedDummy.localScale = dummyScale;
						bandAidSelectedDummy.localPosition = new Vector3(0f, 0f, -0.004f);
					}
				}
				else
				{
					bandAid[bandAidSelected].GetComponent<MeshRenderer>().enabled = false;
					isBandAidPlaced = false;
				}
			}
		}
		else
		{
			bandAid[bandAidSelected].GetComponent<MeshRenderer>().enabled = false;
			isBandAidPlaced = false;
		}
	}
	public void InputHoldScreen(Vector3 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		InputRaycast(ray);
	}
	public void InputHoldBoard(Vector2 boardPosition)
	{
		// The front area is tested first; a point in neither area does nothing and leaves the
		// band-aid where the last ray put it.
		if (coordinateInputControllerFront.ContainsInputCoordinates(boardPosition))
		{
			InputRaycast(coordinateInputControllerFront.CoordinateInputToRay(boardPosition));
			inputDispatcherActor.SendEvent("rotate_front");
		}
		else if (coordinateInputControllerBack.ContainsInputCoordinates(boardPosition))
		{
			InputRaycast(coordinateInputControllerBack.CoordinateInputToRay(boardPosition));
			inputDispatcherActor.SendEvent("rotate_back");
		}
	}
	/// <summary>
	/// Without isSticky, an unplaced band-aid is hidden and its slot is used again; with isSticky,
	/// the slot always advances.
	/// </summary>
	public void InputUp()
	{
		isBandAidSeen = false;
		if (!isSticky)
		{
			if (!isBandAidPlaced)
			{
				bandAid[bandAidSelected].GetComponent<MeshRenderer>().enabled = false;
			}
			else
			{
				// Advancing leaves the placed band-aid on its wound.
				bandAidSelected++;
				bandAidGoalBuffer++;
				isbandAidPlacedList[woundSelected] = true;
				// The wound stays active, so its collider still catches rays and is refused by
				// isbandAidPlacedList.
				woundContainer[woundSelected].GetComponent<MeshRenderer>().enabled = false;
				audioID = audioIDBuffer;
				// Each wound counts once because of isbandAidPlacedList, so the count reaches the
				// goal on the last shown wound.
				if (bandAidGoalBuffer == bandAidGoal)
				{
					SessionComplete();
				}
			}
		}
		else
		{
			if (isBandAidPlaced)
			{
				bandAidGoalBuffer++;
				isbandAidPlacedList[woundSelected] = true;
				woundContainer[woundSelected].GetComponent<MeshRenderer>().enabled = false;
				audioID = audioIDBuffer;
				if (bandAidGoalBuffer == bandAidGoal)
				{
					SessionComplete();
				}
			}
			bandAidSelected++;
		}
		// With bandAidPool 10, the eleventh band-aid takes slot 0 again and moves the first one.
		if (bandAidSelected >= bandAidPool)
		{
			bandAidSelected = 0;
		}
		// Cleared so that a later release without a new hit can't commit again.
		isBandAidPlaced = false;
	}
}
