/*
 * Per-ripple animation state: progress from 0 to 1 and the time of the last visit.
 */
using UnityEngine;

public class RippleValues : MonoBehaviour
{
	public int id;
	public bool isAnimating;
	public float animate;
	[HideInInspector]
	public float timeLastAction;
    
}
