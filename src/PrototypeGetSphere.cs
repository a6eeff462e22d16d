/*
 * Turns a pointer stroke into an ellipsoid. Between StrokeStart and the mouse-button release, it
 * samples raycast hit points at rayFrequence per second. It then fits a box around their x and y
 * and derives a centre, scale and radius. isDone tells a poller when the results are ready, and
 * coll is enabled only while a stroke runs.
 */
using UnityEngine;

public class PrototypeGetSphere : MonoBehaviour{
	public static PrototypeGetSphere me;
	public float rayFrequence = 60f;
	
	private Vector3[] corner = new Vector3[4];
	private Vector3[] strokeDot = new Vector3[500];

	[HideInInspector] public bool isDone;
	[HideInInspector] public bool isUniform;
	[HideInInspector] public Collider coll;
	
	[HideInInspector] public Vector3 spherePosition;
	[HideInInspector] public Vector3 sphereScale;
	[HideInInspector] public float sphereRadius;

	private bool isStrokeStarted;
	private float timeBuffer;
	private int strokeDotAmount;
	
    public void Init(){
		me = this;
	}
	
	public void StrokeStart(){
		isStrokeStarted = true;
		// Starting at 1 makes the first Update take a sample at once.
		timeBuffer = 1f;
		strokeDotAmount = 0;
		
		coll.enabled = true;
		isDone = false;
	}
	
	void StrokeEnd(){
		isStrokeStarted = false;
		// Zeroing also ends the sampling loop in Update when the point array fills partway through
		// it.
		timeBuffer = 0f;
		
		CornersFind();
		
		coll.enabled = false;
		isDone = true;
	}
	
	void CornersFind(){
		// Starting bounds of plus and minus 1000; with no samples they stay as the result.
		float cornerXMin = 1000;
		float cornerXMax = -1000;
		float cornerYMax = -1000;
		float cornerYMin = 1000;
		for (int i = 0; i < strokeDotAmount; i++){

			if(cornerXMin > strokeDot[i].x){
				cornerXMin = strokeDot[i].x;
			}
			if(cornerXMax < strokeDot[i].x){
				cornerXMax = strokeDot[i].x;
			}

			if(cornerYMax < strokeDot[i].y){
				cornerYMax = strokeDot[i].y;
			}
			if(cornerYMin > strokeDot[i].y){
				cornerYMin = strokeDot[i].y;
			}
		}
		
		float depthOffset = -5f;
		
		// Corners go top-left, top-right, bottom-right, bottom-left, all at z -5.
		corner[0].x = cornerXMin;
		corner[0].y = cornerYMax;
		corner[0].z = depthOffset;
		corner[1].x = cornerXMax;
		corner[1].y = cornerYMax;
		corner[1].z = depthOffset;
		corner[2].x = cornerXMax;
		corner[2].y = cornerYMin;
		corner[2].z = depthOffset;
		corner[3].x = cornerXMin;
		corner[3].y = cornerYMin;
		corner[3].z = depthOffset;

		// A stroke 4 wide and 2 tall gives scale (4,2,2) and radius 2, or in uniform mode (3,3,3)
		// and radius 1.5.
		if(!isUniform){
			sphereScale.x = corner[1].x - corner[0].x;
			sphereScale.y = corner[0].y - corner[3].y;
			sphereScale.z = Mathf.Min(sphereScale.x, sphereScale.y);
		} else {
			float min = Mathf.Min(corner[1].x - corner[0].x, corner[0].y - corner[3].y);
			float max = Mathf.Max(corner[1].x - corner[0].x, corner[0].y - corner[3].y);
			float scale = (max + min) * 0.5f;

			sphereScale = new Vector3(scale, scale, scale);
		}

		sphereRadius = Mathf.Max(sphereScale.x, sphereScale.y) * 0.5f;
		
		spherePosition = new Vector3((corner[0].x + corner[1].x) * 0.5f, (corner[3].y + corner[0].y) * 0.5f, depthOffset);
		
		sphereScale = sphereScale * 1f;
	}

	void Update(){
		if (Input.GetMouseButtonUp(0))
		{
			if (isStrokeStarted)
			{
				StrokeEnd();
			}
		}
		if (isStrokeStarted)
		{
			// Fractional samples carry over, so at 60 per second a 30-fps frame casts two rays.
			timeBuffer += (Time.deltaTime * rayFrequence);
			while (timeBuffer >= 1f)
			{
				timeBuffer -= 1;
				
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out var hitInfo))
				{
					strokeDot[strokeDotAmount] = hitInfo.point;
					strokeDotAmount++;
					if (strokeDotAmount >= strokeDot.Length)
					{
						StrokeEnd();
					}
				}
			}
		}
	}
}
