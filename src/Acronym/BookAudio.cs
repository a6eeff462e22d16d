using System.Collections.Generic;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// The book's sound: one channel for the narrated sentence, one for a spoken word, and as many
    /// effect channels as sounds play at once (made as children when needed).
    /// </summary>
    public class BookAudio : MonoBehaviour
    {
        [SerializeField]
        private BookAudioChannel sentenceChannel;
        [SerializeField]
        private BookAudioChannel wordChannel;

        private readonly List<BookAudioChannel> effectChannels = new List<BookAudioChannel>();

        /// <summary>
        /// True while the sentence plays or is paused.
        /// </summary>
        public bool IsSentencePlaying
        {
            get { return sentenceChannel.enabled; }
        }

        /// <summary>
        /// Seconds into the sentence.
        /// </summary>
        public float SentenceTime
        {
            get { return sentenceChannel.Time; }
        }

        public bool IsPaused { get; private set; }

        public void PlaySentence(AudioClip clip)
        {
            sentenceChannel.Play(clip, 1f);
            if (IsPaused)
            {
                sentenceChannel.Pause();
            }
        }

        public void StopSentence()
        {
            sentenceChannel.Stop();
        }

        public void FadeOutSentence(float duration)
        {
            sentenceChannel.FadeOut(duration);
        }

        public void StopWord()
        {
            wordChannel.Stop();
        }

        /// <summary>
        /// Plays on a free effect channel, which is returned so the caller can tell when it ends.
        /// </summary>
        public BookAudioChannel PlayEffect(AudioClip clip, float volume)
        {
            BookAudioChannel channel = effectChannels.Find(c => c != null && !c.enabled);
            if (channel == null)
            {
                GameObject go = new GameObject("Effect " + effectChannels.Count);
                go.transform.SetParent(transform, false);
                channel = go.AddComponent<BookAudioChannel>();
                effectChannels.Add(channel);
            }
            channel.Play(clip, volume);
            return channel;
        }

        public void StopEffects()
        {
            foreach (BookAudioChannel channel in effectChannels)
            {
                if (channel != null)
                {
                    channel.Stop();
                }
            }
        }

        /// <summary>
        /// Stops every sound and forgets a pause.
        /// </summary>
        public void StopAndClear()
        {
            IsPaused = false;
            StopSentence();
            StopWord();
            StopEffects();
        }

        public void Pause()
        {
            IsPaused = true;
            sentenceChannel.Pause();
            wordChannel.Pause();
            effectChannels.ForEach(c => c.Pause());
        }

        public void Resume()
        {
            IsPaused = false;
            sentenceChannel.Resume();
            wordChannel.Resume();
            effectChannels.ForEach(c => c.Resume());
        }
    }
}
