/*
 * Each frame sets only the alpha of the icon, swinging it between minAlpha and maxAlpha.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulsates the alpha of a notification icon.
/// </summary>
public class PulsateNotificationIcon : MonoBehaviour
{
	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private float minAlpha = 0.4f;

	[SerializeField]
	private float maxAlpha = 0.7f;

	[SerializeField]
	private float pulsateSpeed = 1f;

	private void Update()
	{
		// The cosine is shifted into the range 0 to 1. It starts at 1 (maxAlpha) and repeats every
		// 2π/pulsateSpeed seconds.
		float pulse = (Mathf.Cos(Time.time * pulsateSpeed) + 1f) * 0.5f;
		float alpha = Mathf.Lerp(minAlpha, maxAlpha, pulse);
		Color color = iconImage.color;
		color.a = alpha;
		iconImage.color = color;
	}
}
