/*
 * Holds a wound's slot index; raycast hits read it to find that slot.
 */
using UnityEngine;

public class PrototypeWoundData : MonoBehaviour
{
	public int id;
}
