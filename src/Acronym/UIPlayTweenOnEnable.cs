/*
 * Restarts or toggles tweens, in the serialized direction, each time the object is enabled, on a
 * target object and, if chosen, its children.
 */
using UnityEngine;

namespace Acronym
{
    public class UIPlayTweenOnEnable : MonoBehaviour
    {
        [SerializeField]
        private GameObject target; // play tweens on this object
        [SerializeField]
        private bool includeChildren; // get tweens on children as well
        [SerializeField]
        private TweenBase.TweenDirection direction = TweenBase.TweenDirection.Forward; // direction to play tweens

        void OnEnable()
        {
            PlayTweens();
        }

        void PlayTweens()
        {
            if (target == null)
            {
                // The fallback is written back to the field, so later enables reuse this object.
                target = gameObject;
            }
            // GetComponentsInChildren also returns the target's own tweens and, by default, skips
            // inactive child objects.
            TweenBase[] tb = includeChildren ? target.GetComponentsInChildren<TweenBase>() : target.GetComponents<TweenBase>();
            foreach (TweenBase t in tb)
            {
                // Reverse and Forward reset the tween before playing it, Toggle does not reset it,
                // and any other direction value does nothing.
                switch (direction)
                {
                    case TweenBase.TweenDirection.Reverse:
                        {
                            t.ResetAndPlay(false);
                            break;
                        }
                    case TweenBase.TweenDirection.Toggle:
                        {
                            t.Toggle();
                            break;
                        }
                    case TweenBase.TweenDirection.Forward:
                        {
                            t.ResetAndPlay(true);
                            break;
                        }
                }
            }
        }
    }
}
