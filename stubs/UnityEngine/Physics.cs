// Stand-in for Unity's Physics.Raycast and the colliders it hits: a ray is tested for real against
// every enabled collider on an active object (sphere, box, and mesh triangles facing the ray, as
// Unity's mesh colliders are one-sided) and the nearest hit is returned. There is no simulation.
// Not Unity's code.
using System.Linq;

namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Gives the collider's own transform; Unity gives the transform of the attached Rigidbody
        /// when the collider has one, and the collider's otherwise.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            // Every enabled collider is tested whatever its layer or trigger flag; Unity's
            // overloads without a layer mask skip the Ignore Raycast layer, and they hit triggers
            // only as the queries-hit-triggers setting allows.
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
            {
                RaycastHit hit;
                if (c.Intersect(ray, out hit) && hit.distance <= maxDistance && (!found || hit.distance < hitInfo.distance))
                {
                    hit.collider = c;
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }

    public abstract partial class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal abstract bool Intersect(Ray ray, out RaycastHit hit);

        internal static RaycastHit Hit(Ray ray, Vector3 point, Vector3 normal)
        {
            return new RaycastHit { point = point, normal = normal.normalized, distance = Vector3.Distance(ray.origin, point) };
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            Vector3 c = transform.TransformPoint(center);
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - q;
            if (disc < 0f) { return false; }
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f) { return false; }
            Vector3 p = ray.GetPoint(t);
            hit = Hit(ray, p, p - c);
            return true;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tNear) { tNear = t1; axis = i; }
                tFar = Mathf.Min(tFar, t2);
            }
            if (tNear > tFar || tNear < 0f) { return false; }
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            hit = Hit(ray, transform.TransformPoint(o + d * tNear), transform.TransformDirection(n));
            return true;
        }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (sharedMesh == null) { return false; }
            Vector3[] v = sharedMesh.vertices.Select(transform.TransformPoint).ToArray();
            int[] tri = sharedMesh.triangles;
            float best = float.PositiveInfinity;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, ray.direction) >= 0f) { continue; }
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ray.direction, q) / det, t = Vector3.Dot(e2, q) / det;
                if (u < 0f || w < 0f || u + w > 1f || t < 0f || t >= best) { continue; }
                best = t;
                hit = Hit(ray, ray.GetPoint(t), n);
            }
            return best < float.PositiveInfinity;
        }
    }
}
