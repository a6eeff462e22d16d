/*
 * On click, each listed tween is restarted from its start, restarted from its end and played back,
 * or turned around, as the direction says; Stop rewinds them all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Plays the selected tweens when clicked, in the chosen direction.
    /// </summary>
    public class UIPlayTween : InteractableBase
    {
        [SerializeField]
        private List<TweenBase> tweens = new List<TweenBase>();
        [SerializeField]
        private TweenBase.TweenDirection direction = TweenBase.TweenDirection.Forward;

        public IEnumerable<TweenBase> GetSelectedTweens()
        {
            return tweens;
        }

        public override void OnButtonClick()
        {
            foreach (TweenBase tween in tweens)
            {
                switch (direction)
                {
                    case TweenBase.TweenDirection.Reverse:
                        // Reverse first jumps to normalized time 1, so the tween plays the whole
                        // way back, from 1 down to 0.
                        tween.ResetAndPlay(false);
                        break;

                    case TweenBase.TweenDirection.Toggle:
                        // Toggle keeps the current time, so a tween at 0.5 turns around from 0.5.
                        tween.Toggle();
                        break;

                    default:
                        tween.ResetAndPlay(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Puts every selected tween back at its start and stops it.
        /// </summary>
        public void Stop()
        {
            foreach (TweenBase tween in tweens)
            {
                // Update is bypassed, so onFinishedEvent is not raised.
                tween.Sample(0f);
                tween.enabled = false;
            }
        }
    }
}
