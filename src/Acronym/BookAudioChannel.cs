using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// One sound of the book on its own AudioSource. The channel is enabled while its clip plays
    /// (or is paused) and disables itself when the clip ends or a fade out reaches silence.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class BookAudioChannel : MonoBehaviour
    {
        private AudioSource source;
        private float fadeSpeed;
        private bool paused;

        private AudioSource Source
        {
            get
            {
                if (source == null)
                {
                    source = GetComponent<AudioSource>();
                }
                return source;
            }
        }

        /// <summary>
        /// Seconds into the clip.
        /// </summary>
        public float Time
        {
            get { return Source.time; }
        }

        /// <summary>
        /// A channel starts silent, so it is disabled until it plays.
        /// </summary>
        private void Awake()
        {
            enabled = false;
        }

        public void Play(AudioClip clip, float volume)
        {
            fadeSpeed = 0f;
            paused = false;
            Source.clip = clip;
            Source.volume = volume;
            Source.Play();
            enabled = true;
        }

        public void Stop()
        {
            fadeSpeed = 0f;
            paused = false;
            Source.Stop();
            enabled = false;
        }

        /// <summary>
        /// Lowers the volume to silence over the duration, then stops.
        /// </summary>
        public void FadeOut(float duration)
        {
            fadeSpeed = Source.volume / duration;
        }

        public void Pause()
        {
            if (enabled)
            {
                paused = true;
                Source.Pause();
            }
        }

        public void Resume()
        {
            if (paused)
            {
                paused = false;
                Source.UnPause();
            }
        }

        private void Update()
        {
            if (paused)
            {
                return;
            }

            if (fadeSpeed > 0f)
            {
                Source.volume = Mathf.Max(0f, Source.volume - fadeSpeed * UnityEngine.Time.deltaTime);
                if (Source.volume <= 0f)
                {
                    Stop();
                    return;
                }
            }

            if (!Source.isPlaying)
            {
                Stop();
            }
        }
    }
}
