/*
 * Records mono audio from the default microphone at 22050 Hz through one shared instance, and
 * moves takes to and from WAV files using NAudio. StartRecording returns the clip Unity fills, and
 * StopRecording must get that same clip so it can copy out the part that was recorded. SaveToFile
 * writes a clip as 16-bit PCM. LoadFromFile reads a WAV file back into an AudioClip at the file's
 * own rate and channel count.
 */
using System;
using System.IO;
using NAudio.Wave;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Records from the microphone and keeps takes as 16-bit PCM WAV files.
    /// </summary>
    public class AudioRecorder
    {
        private const int Frequency = 22050;
        private const int Channels = 1;

        public static readonly AudioRecorder instance = new AudioRecorder();

        public int GetRecordingFrequency()
        {
            return Frequency;
        }

        public int GetRecordingChannels()
        {
            return Channels;
        }

        /// <summary>
        /// Starts recording up to maxSeconds from the default microphone; null when there is none.
        /// </summary>
        public AudioClip StartRecording(int maxSeconds)
        {
            if (Microphone.devices.Length == 0)
            {
                Debug.LogWarning("No microphone to record with.");
                return null;
            }
            // A null device name selects the default microphone. With looping off, recording stops
            // by itself once maxSeconds are filled.
            return Microphone.Start(null, false, maxSeconds, Frequency);
        }

        /// <summary>
        /// Stops recording and returns the part of the clip that was recorded, or null when nothing
        /// was.
        /// </summary>
        public AudioClip StopRecording(AudioClip recording)
        {
            // The position is read before the device is ended. For example, 3 seconds at 22050 Hz
            // gives 66150 samples, and for mono the copy buffer holds 66150 floats.
            int samples = Microphone.GetPosition(null);
            Microphone.End(null);
            if (recording == null || samples <= 0)
            {
                return null;
            }

            float[] data = new float[samples * recording.channels];
            recording.GetData(data, 0);
            AudioClip take = AudioClip.Create("Recording", samples, recording.channels, recording.frequency, false);
            take.SetData(data, 0);
            return take;
        }

        public void SaveToFile(string path, AudioClip clip)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            float[] data = new float[clip.samples * clip.channels];
            clip.GetData(data, 0);
            // The float samples are converted to 16-bit PCM as they are written, at the clip's own
            // frequency and channel count.
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(clip.frequency, 16, clip.channels)))
            {
                writer.WriteSamples(data, 0, data.Length);
            }
        }

        public AudioClip LoadFromFile(string path)
        {
            using (WaveFileReader reader = new WaveFileReader(path))
            {
                ISampleProvider provider = reader.ToSampleProvider();
                int channels = reader.WaveFormat.Channels;
                // SampleCount counts frames, so the buffer length is frames times channels. For
                // example, one second of 22050 Hz stereo gives 44100 floats.
                int frames = (int)reader.SampleCount;
                float[] data = new float[frames * channels];
                int read = 0;
                while (read < data.Length)
                {
                    // A single Read may return fewer values than asked for, so the loop continues
                    // until the buffer is full or the reader returns nothing. Any part left unread
                    // stays zero, which is silence.
                    int n = provider.Read(data.AsSpan(read, data.Length - read));
                    if (n <= 0)
                    {
                        break;
                    }
                    read += n;
                }
                AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), frames, channels, reader.WaveFormat.SampleRate, false);
                clip.SetData(data, 0);
                return clip;
            }
        }
    }
}
