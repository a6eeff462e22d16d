// Stand-in for Unity's GameObject.CreatePrimitive: an object with a MeshFilter, a MeshRenderer and
// the primitive's collider (sphere and cube colliders of size 1; the quad, 1 x 1 facing -Z, and the
// plane, 10 x 10 facing up, carry their mesh in a MeshCollider). Sphere and cube
// meshes are empty placeholders. Not Unity's code.
namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Cube = 3, Plane = 4, Quad = 5 }

    public sealed partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            Mesh mesh = new Mesh { name = type.ToString() };
            if (type == PrimitiveType.Quad) { FlatMesh(mesh, new Vector3(0.5f, 0f, 0f), new Vector3(0f, 0.5f, 0f)); }
            if (type == PrimitiveType.Plane) { FlatMesh(mesh, new Vector3(5f, 0f, 0f), new Vector3(0f, 0f, 5f)); }
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) { go.AddComponent<SphereCollider>(); }
            else if (type == PrimitiveType.Cube) { go.AddComponent<BoxCollider>(); }
            else if (type == PrimitiveType.Quad || type == PrimitiveType.Plane) { go.AddComponent<MeshCollider>().sharedMesh = mesh; }
            return go;
        }

        private static void FlatMesh(Mesh mesh, Vector3 right, Vector3 up)
        {
            mesh.vertices = new[] { -right - up, right - up, -right + up, right + up };
            mesh.triangles = new[] { 0, 3, 1, 3, 0, 2 };
            mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
            Vector3 n = Vector3.Cross(up, right).normalized;
            mesh.normals = new[] { n, n, n, n };
        }
    }
}
