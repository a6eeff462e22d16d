using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Tweens the local scale between two values.
    /// </summary>
    public class RectTweenScale : TweenBase
    {
        [SerializeField]
        private Vector3 from = Vector3.one;
        [SerializeField]
        private Vector3 to = Vector3.one;

        protected override void OnSample(float time)
        {
            transform.localScale = Vector3.Lerp(from, to, time);
        }
    }
}
