/*
 * Fades a raw image in and out and signals when each fade ends. TransitionIn or TransitionOut sets
 * a target alpha and starts the fade, and Update steps the alpha toward that target. On the first
 * frame it finds the target reached, Update hides the image if it is fully transparent, stops, and
 * raises TransitionFinished.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObteNex
{
    /// <summary>
    /// Overlay image which fades in and out during loading.
    /// </summary>
    public class LoadingOverlay : MonoBehaviour
    {
        public delegate void OnTransitionFinished();

        /// <summary>
        /// Set by the first Awake; Instance returns null until an overlay exists in a loaded scene.
        /// </summary>
        private static LoadingOverlay instance = null;

        [SerializeField]
        private RawImage image = null;

        /// <summary>
        /// Speed of the fade per second.
        /// </summary>
        [SerializeField]
        private float transitionSpeed = 1f;

        private bool isTransitioning;
        private float transitionValue;
        private float transitionTarget;

        private OnTransitionFinished onTransitionFinished = delegate { };

        /// <summary>
        /// Singleton access
        /// </summary>
        public static LoadingOverlay Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Executed when a fade has finished.
        /// </summary>
        public event OnTransitionFinished TransitionFinished
        {
            add { onTransitionFinished += value; }
            remove { onTransitionFinished -= value; }
        }

        /// <summary>
        /// Whether the overlay is fading.
        /// </summary>
        public bool IsTransitioning
        {
            get { return isTransitioning; }
            // Setting this to false halts a fade at its current alpha without raising
            // TransitionFinished.
            set { isTransitioning = value; }
        }

        private void Awake()
        {
            // Later copies destroy themselves so that the overlay kept across scene loads stays
            // the only one.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
            // The overlay starts hidden while transitionValue is 0.
            image.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (object.ReferenceEquals(this, instance))
            {
                instance = null;
            }
        }

        private void Update()
        {
            if (isTransitioning)
            {
                if (Mathf.Abs(transitionValue - transitionTarget) > float.Epsilon)
                {
                    // Moves at most transitionSpeed per second: at speed 1 and 60 frames per
                    // second each step is about 0.017, so a full fade takes about one second.
                    transitionValue = Mathf.MoveTowards(transitionValue, transitionTarget, transitionSpeed * Time.deltaTime);
                    Color color = image.color;
                    color.a = transitionValue;
                    image.color = color;
                }
                else
                {
                    // Reached one frame after the last step; the image stays active unless the
                    // fade ended fully transparent.
                    image.gameObject.SetActive(transitionValue > 0f);
                    isTransitioning = false;
                    onTransitionFinished();
                }
            }
        }

        /// <summary>
        /// Fade the overlay in.
        /// </summary>
        public void TransitionIn()
        {
            // A fade toward the alpha already held still raises TransitionFinished on the next
            // frame.
            image.gameObject.SetActive(true);
            transitionTarget = 1f;
            isTransitioning = true;
        }

        /// <summary>
        /// Fade the overlay out.
        /// </summary>
        public void TransitionOut()
        {
            image.gameObject.SetActive(true);
            transitionTarget = 0f;
            isTransitioning = true;
        }
    }
}
