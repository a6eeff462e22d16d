/*
 * At start, builds a textured quad as a child of the main camera, so it stays at a fixed distance
 * in front of the view. Without a material it only logs an error, and when not visible it creates
 * nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// A background plane attached in front of the main camera.
/// </summary>
public class Background : MonoBehaviour
{
	public Material material;

	private Transform trans;

	public float distance = 2.33f;

	public float scale = 4.91f;

	public bool isVisible = true;

	private void CreatePlane(Mesh mesh)
	{
		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-0.5f, -0.5f, 0f);
		vertices[1] = new Vector3(-0.5f, 0.5f, 0f);
		vertices[2] = new Vector3(0.5f, 0.5f, 0f);
		vertices[3] = new Vector3(0.5f, -0.5f, 0f);
		mesh.vertices = vertices;

		// The two triangles wind clockwise as seen from the camera, which Unity renders as front
		// faces.
		int[] triangles = new int[] { 0, 1, 2, 2, 3, 0 };
		mesh.triangles = triangles;

		Vector2[] uvs = new Vector2[4];
		uvs[0] = new Vector2(0f, 0f);
		uvs[1] = new Vector2(0f, 1f);
		uvs[2] = new Vector2(1f, 1f);
		uvs[3] = new Vector2(1f, 0f);
		mesh.uv = uvs;
	}

	private void BackgroundCreate()
	{
		string errors = string.Empty;
		if (!material)
		{
			// Each failed check appends a bulleted line, so a non-empty string means at least one
			// problem was found.
			errors = string.Format("{0}\n• has no assigned material.", errors);
		}

		if (errors.Length > 0)
		{
			Debug.LogError(string.Format("Background:{0}\n", errors));
		}
		else if (isVisible)
		{
			GameObject backgroundObject = transform.gameObject;
			trans = transform;
			// Parenting to the main camera makes the quad follow every move and turn of the
			// camera.
			trans.parent = Camera.main.transform;
			trans.localEulerAngles = Vector3.zero;
			trans.localPosition = new Vector3(0f, 0f, distance);
			// Height is the width times 0.5625 (9/16), so the default scale of 4.91 gives a quad
			// of about 4.91 by 2.76 units.
			trans.localScale = new Vector3(scale, scale * 0.5625f, 0f);

			Mesh mesh = backgroundObject.AddComponent<MeshFilter>().mesh;
			mesh.name = "bgMesh";
			CreatePlane(mesh);

			MeshRenderer meshRenderer = backgroundObject.AddComponent<MeshRenderer>();
			meshRenderer.material = material;
			meshRenderer.material.renderQueue = 30;
			meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
			meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
			meshRenderer.receiveShadows = false;
			meshRenderer.lightProbeUsage = LightProbeUsage.Off;
		}
	}

	private void Start()
	{
		BackgroundCreate();
	}
}
