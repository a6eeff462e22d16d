/*
 * Fades a trail mark out once the ray point comes within 1.75 units of it and the previous mark is
 * already seen, so marks must be found in order. The final mark reports its trail once it has
 * fully faded.
 */
using UnityEngine;

/// <summary>
/// A trail mark that fades out once it has been seen.
/// </summary>
public class DetecticeChild : MonoBehaviour
{
	[HideInInspector]
	public DetectiveData cs;

	[HideInInspector]
	public int element;

	[HideInInspector]
	public int trail;

	[HideInInspector]
	public Renderer rend;

	[HideInInspector]
	public bool isSeen;

	[HideInInspector]
	public bool isFinal;

	private bool isStarted;

	private bool isFading;

	private float fadeValue = 1f;

	private float fadeSeconds = 0.5f;

	private float rayCloseEnough = 1.75f;

	public void Init()
	{
		cs.SearchGoalReset();
	}

	private void Update()
	{
		float rayDistance = Vector3.Distance(cs.rayPoint, cs.markPosition[element]);
		if (!isSeen && rayDistance <= rayCloseEnough && cs.markObject[element - 1].GetComponent<DetecticeChild>().isSeen)
		{
			isSeen = true;
		}

		if (isSeen && !isStarted)
		{
			isStarted = true;
			isFading = true;
		}

		if (isFading)
		{
			// Unscaled time keeps the fade running even when the time scale is zero. With 0.5
			// seconds at 60 frames per second, each frame removes 1/30 of the alpha.
			fadeValue -= Time.unscaledDeltaTime / fadeSeconds;
			if (fadeValue < 0f)
			{
				fadeValue = 0f;
				isFading = false;
				if (isFinal)
				{
					cs.SetGoalFinished(trail);
				}
			}
			rend.material.SetFloat("_Alpha", fadeValue);
		}
	}
}
