/*
 * Stores an integer type that getType returns.
 */
using UnityEngine;

public class SnowmanType : MonoBehaviour
{
	public int snowmanType;
    
	// Is type
	public int getType(){
		return snowmanType;
	}
}
