// Stand-in for Unity's Camera.ScreenPointToRay: the ray from the camera through a screen pixel,
// computed for real from the camera's transform, field of view (or orthographic size), aspect and
// near plane; the ray starts on the near plane as in Unity. Not Unity's code.
namespace UnityEngine
{
    public partial class Camera
    {
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = pos.x / pixelWidth * 2f - 1f, y = pos.y / pixelHeight * 2f - 1f;
            if (orthographic)
            {
                Vector3 local = new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane);
                return new Ray(transform.position + transform.rotation * local, transform.forward);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = transform.rotation * new Vector3(x * tan * aspect, y * tan, 1f);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }
}
