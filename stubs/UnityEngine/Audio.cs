// Stand-in for Unity's AudioClip and AudioSource: a clip holds its samples; a source "plays" for the
// clip's length in game time (the frame loop advances it), so isPlaying and time behave as on a
// device. No sound is made. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        private float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            clip.name = name;
            clip.data = new float[lengthSamples * channels];
            return clip;
        }

        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public partial class AudioSource : Behaviour
    {
        private readonly List<float> oneShots = new List<float>();
        private bool playing;
        private bool paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get { return (playing && !paused) || oneShots.Count > 0; } }

        /// <summary>Every clip this source was asked to play, in order (the host's record of the sound).</summary>
        public readonly List<AudioClip> PlayedClips = new List<AudioClip>();

        public void Play()
        {
            if (clip == null) { return; }
            playing = true;
            paused = false;
            time = 0f;
            PlayedClips.Add(clip);
        }

        public void Stop() { playing = false; paused = false; time = 0f; oneShots.Clear(); }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }

        /// <summary>
        /// volumeScale is ignored here; Unity scales the one-shot's loudness by it.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null) { return; }
            oneShots.Add(oneShot.length);
            PlayedClips.Add(oneShot);
        }

        /// <summary>
        /// The volume argument is ignored here, unlike Unity, which plays the clip at that volume.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(go, clip == null ? 0f : clip.length);
        }

        internal void Advance(float dt)
        {
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= dt;
                if (oneShots[i] <= 0f) { oneShots.RemoveAt(i); }
            }
            if (!playing || paused || !enabled || clip == null) { return; }
            time += dt * pitch;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f) { time %= clip.length; }
                else { playing = false; time = 0f; }
            }
        }
    }
}
