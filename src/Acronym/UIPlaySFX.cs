/*
 * Plays a clip through the book's audio system on click and keeps the returned channel only while
 * it stays enabled; PlaySFXMonitor reads that channel to tell when the sound has ended.
 */
using System;
using UnityEngine;

namespace Acronym
{
    public class UIPlaySFX : InteractableBase, IDisableTime
    {
        public AudioClip audioClip;
        [Range(0, 1)]
        public float volume = 1.0f;

        private BookAudioChannel channel;

        public BookAudioChannel Channel { get { return channel; } }

        public override void OnButtonClick()
        {
            Play();
        }

        private void Play()
        {
            channel = Book.Audio.PlayEffect(audioClip, volume);
        }

        public float GetDisableTime()
        {
            // A missing clip reports zero.
            return audioClip != null ? audioClip.length : 0.0f;
        }

        void Update()
        {
            if (channel != null && !channel.enabled)
            {
                channel = null;
            }
        }
    }
}
