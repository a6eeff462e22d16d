using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Tweens the anchored position of a RectTransform between two values.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectTweenPosition : TweenBase
    {
        [SerializeField]
        private Vector2 from = Vector2.zero;
        [SerializeField]
        private Vector2 to = Vector2.zero;

        protected override void OnSample(float time)
        {
            ((RectTransform)transform).anchoredPosition = Vector2.Lerp(from, to, time);
        }
    }
}
