using UnityEngine;
using UnityEngine.Events;

namespace Acronym
{
    /// <summary>
    /// Animates a value from its start (normalized time 0) to its end (1) over a duration while
    /// enabled. A tween played once disables itself and raises onFinishedEvent when it reaches the
    /// end it was played towards; a looping or ping-pong tween runs until disabled.
    /// </summary>
    public abstract class TweenBase : MonoBehaviour
    {
        public enum TweenDirection
        {
            Forward,
            Reverse,
            Toggle
        }

        public enum LoopStyle
        {
            Once,
            Loop,
            PingPong
        }

        [SerializeField]
        private float duration = 1f;
        [SerializeField]
        private LoopStyle style = LoopStyle.Once;

        public UnityEvent onFinishedEvent = new UnityEvent();

        private float normalizedTime;
        private bool forward = true;

        /// <summary>
        /// Setting it moves the tween to that point at once.
        /// </summary>
        public float NormalizedTime
        {
            get { return normalizedTime; }
            set { Sample(Mathf.Clamp01(value)); }
        }

        public void PlayForward()
        {
            forward = true;
            enabled = true;
        }

        public void PlayReverse()
        {
            forward = false;
            enabled = true;
        }

        /// <summary>
        /// Plays towards the other end from where the tween is.
        /// </summary>
        public void Toggle()
        {
            forward = !forward;
            enabled = true;
        }

        /// <summary>
        /// Starts again from the start (forward) or the end (reverse).
        /// </summary>
        public void ResetAndPlay(bool playForward)
        {
            Sample(playForward ? 0f : 1f);
            if (playForward)
            {
                PlayForward();
            }
            else
            {
                PlayReverse();
            }
        }

        public void Sample(float time)
        {
            normalizedTime = time;
            OnSample(time);
        }

        /// <summary>
        /// Applies the animated value at the normalized time.
        /// </summary>
        protected abstract void OnSample(float time);

        private void Update()
        {
            float step = duration > 0f ? Time.deltaTime / duration : 1f;
            float time = normalizedTime + (forward ? step : -step);

            if (time >= 1f || time <= 0f)
            {
                switch (style)
                {
                    case LoopStyle.Loop:
                        time = forward ? time - 1f : time + 1f;
                        break;

                    case LoopStyle.PingPong:
                        forward = !forward;
                        time = Mathf.Clamp01(time);
                        break;

                    default:
                        Sample(Mathf.Clamp01(time));
                        enabled = false;
                        onFinishedEvent.Invoke();
                        return;
                }
            }

            Sample(time);
        }
    }
}
