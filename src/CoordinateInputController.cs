/*
 * Maps a 2D input point to a world ray. The point is normalized inside its configured rect and
 * placed on the area spanned by the corner transforms, and the ray runs from rayOrigin toward it.
 */
using UnityEngine;

/// <summary>
/// Converts coordinate input into rays through a configured area.
/// </summary>
[RequireComponent(typeof(InputCoordinates))]
public class CoordinateInputController : MonoBehaviour
{
	private InputCoordinates inputCoordinatesConfiguration;

	[SerializeField]
	private Transform rayOrigin;

	[SerializeField]
	private Transform topLeft;

	[SerializeField]
	private Transform topRight;

	[SerializeField]
	private Transform bottomLeft;

	[SerializeField]
	private Transform bottomRight;

	private void Start()
	{
		// This is assigned in Start, so both query methods rely on Start having run first.
		inputCoordinatesConfiguration = GetComponent<InputCoordinates>();
	}

	public bool ContainsInputCoordinates(Vector2 input)
	{
		return inputCoordinatesConfiguration.HasRectForPoint(input);
	}

	public Ray CoordinateInputToRay(Vector2 coordinateInput)
	{
		Rect rect = inputCoordinatesConfiguration.GetRectForPoint(coordinateInput);
		// For example, a rect spanning x 100 to 300 with input x 150 gives 0.25, a quarter of the
		// way from bottomLeft toward bottomRight.
		float normalizedX = (coordinateInput.x - rect.xMin) / rect.width;
		float normalizedY = (coordinateInput.y - rect.yMin) / rect.height;

		Vector3 areaOrigin = bottomLeft.position;
		Vector3 areaRight = bottomRight.position - areaOrigin;
		Vector3 areaUp = topLeft.position - areaOrigin;
		Vector3 target = areaOrigin + normalizedX * areaRight + normalizedY * areaUp;
		Vector3 direction = target - rayOrigin.position;

		Ray ray = new Ray(rayOrigin.position, direction.normalized);
		// Draws the direction as a one-unit green line in the Scene view for one second.
		Debug.DrawRay(rayOrigin.position, direction.normalized, Color.green, 1f);
		return ray;
	}
}
