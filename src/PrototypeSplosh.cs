/*
 * Runs a one-shot pop animation. PopStart turns off the collider, saves the position and the
 * material of the child named mesh_balloon, and starts the timer. Each frame, Update then grows
 * the object and raises the material's _Cutoff toward 1 as the timer runs down, holds the object
 * in place, and destroys it once the timer drops below zero.
 */
using UnityEngine;

public class PrototypeSplosh : MonoBehaviour
{

    float updateFreq = 75;
    bool isPopStarted = false;

    float popTimer = 1.22f;
    Vector3 pos;
    float updateBuffer;
    float popTimerStart;
    float popScaling = 1.4f;
    float popOutput = 0;
    Material material;

    public void PopStart()
    {
        // Repeat calls do nothing once the pop has started.
        if (!isPopStarted)
        {
            isPopStarted = true;
            GetComponent<Collider>().enabled = false;
            pos = transform.position;
            popTimerStart = popTimer;

            Transform[] allChildren = GetComponentsInChildren<Transform>();
            foreach (Transform child in allChildren)
            {
                if (child.name == "mesh_balloon")
                {
                    material = child.gameObject.GetComponent<Renderer>().material;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isPopStarted)
        {
            // Adds updateFreq steps per second. At 75 and a 0.02 s frame, this adds 1.5, so one
            // step runs and 0.5 carries over.
            updateBuffer += Time.deltaTime * updateFreq;
            popTimer -= Time.deltaTime;
            
            while (updateBuffer > 1)
            {
                updateBuffer--;
                // Each step scales the object by 1 + 1.4/75, about 1.0187.
                transform.localScale *= (1 + (popScaling / updateFreq));
                material.SetFloat("_Cutoff", popOutput);
                // Computed after SetFloat, so each step applies the previous step's value. With
                // 0.61 of 1.22 seconds left, this gives 0.5.
                popOutput = 1 - Mathf.Max((popTimer / popTimerStart), 0);
            }

            if (popTimer < 0)
            {
                popOutput = 1;
                material.SetFloat("_Cutoff", popOutput);
                Destroy(gameObject);
                Debug.Log("Pop");
            }
            transform.position = pos;
        }
    }
}
