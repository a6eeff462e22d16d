/*
 * Moves this object in its parent's space to follow the pointer while the left button is held. On
 * press it eases from where it is to the pointer over 1/transferSpeed seconds, 0.5 s at the
 * default, and then tracks the pointer directly. On release it eases back to startPosition.
 */
using UnityEngine;

public class PrototypeMagniGlass : MonoBehaviour
{
	public float offsetX;
	public float offsetY;
	public float transferSpeed = 2f;
	public Vector3 startPosition;
	private bool isPositioned;
	private bool isTowards;
	private float transfer;
	private Vector3 magniPosition;
	private Vector3 magniPositionOld;
	
	void GetPosition()
	{
		// The screen centre maps to 0 and the edges to plus or minus half of offsetX or offsetY; z
		// is kept.
		magniPosition.x = ((Input.mousePosition.x / Screen.width) - 0.5f) * offsetX;
		magniPosition.y = ((Input.mousePosition.y / Screen.height) - 0.5f) * offsetY;
		magniPosition.z = transform.localPosition.z;
	}
	void GetPositionOld()
	{
		magniPositionOld = transform.localPosition;
	}
	
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			isPositioned = false;
			isTowards = true;
			GetPositionOld();
			transfer = 0f;
		}
		if (Input.GetMouseButtonUp(0))
		{
			GetPositionOld();
			transfer = 1f;
			isPositioned = false;
			isTowards = false;
		}
		if (isTowards && !isPositioned)
		{
			if(transfer < 1f){
				transfer += (Time.deltaTime * transferSpeed);
				if(transfer >= 1f){
					transfer = 1f;
					isTowards = false;
					isPositioned = true;
				}
			}
			GetPosition();
			transform.localPosition = Vector3.Lerp(magniPositionOld, magniPosition, transfer);
		}
		// Before any press, transfer is 0, so the object sits at startPosition.
		if (!isTowards && !isPositioned)
		{
			if(transfer > 0f){
				transfer -= (Time.deltaTime * transferSpeed);
				if(transfer <= 0f){
					transfer = 0f;
				}
			}
			transform.localPosition = Vector3.Lerp(startPosition, magniPositionOld, transfer);
		}
		if (Input.GetMouseButton(0) && isPositioned)
		{
			GetPosition();
			transform.localPosition = new Vector3(magniPosition.x, magniPosition.y, transform.localPosition.z);
		}
	}
}
