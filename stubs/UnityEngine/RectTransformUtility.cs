// Stand-in for Unity's RectTransformUtility: whether a screen point falls inside a RectTransform,
// for a Screen Space Overlay canvas, where screen pixels are world positions. Not Unity's code.
namespace UnityEngine
{
    public static partial class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
