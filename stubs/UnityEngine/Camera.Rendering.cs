// Stand-in for Unity's Camera rendering and coordinate conversions: a camera may target a render
// texture, Render() draws nothing, and screen/viewport/world conversions are
// computed for real from the camera's transform, projection and the screen size. Not Unity's code.
namespace UnityEngine
{
    public partial class Camera
    {
        public RenderTexture targetTexture { get; set; }

        public void Render() { }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            float px = pixelHeight == 0 ? 0f : (position.x - pixelWidth * 0.5f) / (pixelHeight * 0.5f);
            float py = pixelHeight == 0 ? 0f : (position.y - pixelHeight * 0.5f) / (pixelHeight * 0.5f);
            Vector3 local = new Vector3(px * halfH, py * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            if (halfH == 0f) { return new Vector3(0.5f, 0.5f, local.z); }
            return new Vector3(local.x / (halfH * aspect) * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
        }
    }
}
