/*
 * Logs left mouse button presses ("Down") and every held frame ("Hold"), including the press
 * frame.
 */
using UnityEngine;

public class PrototypeBandaid : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("Down");
        }
        if (Input.GetMouseButton(0))
        {
            Debug.Log("Hold");
        }
    }
}
