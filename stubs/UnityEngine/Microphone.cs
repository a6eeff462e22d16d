// Stand-in for Unity's Microphone: a plain recording device. Start returns a clip that fills in game
// time with what the device hears, which the host sets (Microphone.SetInput; silence by default);
// GetPosition is the sample reached, End stops. The host can also set which devices exist. Not
// Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Microphone
    {
        private sealed class Take
        {
            public AudioClip clip;
            public float startTime;
            public bool loop;
            public int written;
        }

        private static string[] deviceNames = { "Microphone" };
        private static float[] input = new float[0];
        private static readonly Dictionary<string, Take> takes = new Dictionary<string, Take>();

        public static string[] devices { get { return (string[])deviceNames.Clone(); } }

        /// <summary>Host call: the devices present (none means no microphone).</summary>
        public static void SetDevices(params string[] names) { deviceNames = names ?? new string[0]; takes.Clear(); }

        /// <summary>Host call: the samples the device hears, repeated while it records.</summary>
        public static void SetInput(float[] samples) { input = samples ?? new float[0]; }

        private static string Key(string deviceName)
        {
            return string.IsNullOrEmpty(deviceName) && deviceNames.Length > 0 ? deviceNames[0] : deviceName ?? string.Empty;
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string key = Key(deviceName);
            if (Array.IndexOf(deviceNames, key) < 0)
            {
                Debug.LogError("Microphone device not found: " + key);
                return null;
            }
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            takes[key] = new Take { clip = clip, startTime = Time.time, loop = loop };
            return clip;
        }

        public static int GetPosition(string deviceName)
        {
            Take take;
            if (!takes.TryGetValue(Key(deviceName), out take)) { return 0; }
            Fill(take);
            return take.loop ? take.written % Math.Max(1, take.clip.samples) : take.written;
        }

        public static void End(string deviceName)
        {
            Take take;
            string key = Key(deviceName);
            if (!takes.TryGetValue(key, out take)) { return; }
            Fill(take);
            takes.Remove(key);
        }

        private static void Fill(Take take)
        {
            int total = take.clip.samples;
            int reached = (int)((Time.time - take.startTime) * take.clip.frequency);
            if (!take.loop) { reached = Math.Min(reached, total); }
            if (reached <= take.written || total == 0) { return; }
            float[] chunk = new float[reached - take.written];
            for (int i = 0; i < chunk.Length; i++)
            {
                chunk[i] = input.Length == 0 ? 0f : input[(take.written + i) % input.Length];
            }
            int offset = take.written % total;
            int first = Math.Min(chunk.Length, total - offset);
            float[] head = new float[first];
            Array.Copy(chunk, head, first);
            take.clip.SetData(head, offset);
            if (chunk.Length > first)
            {
                float[] rest = new float[Math.Min(chunk.Length - first, total)];
                Array.Copy(chunk, first, rest, 0, rest.Length);
                take.clip.SetData(rest, 0);
            }
            take.written = reached;
        }
    }
}
