using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// The child's recorded takes: one WAV file per page and paragraph, in a folder per book under
    /// the app's data.
    /// </summary>
    public static class Recording
    {
        private const int BytesPerSample = 2;
        private const int WavHeaderSize = 44;

        private static string RecordingsRoot
        {
            get { return Path.Combine(Application.persistentDataPath, "Recordings"); }
        }

        private static string BookFolder
        {
            get { return Path.Combine(RecordingsRoot, Book.Loader != null ? Book.Loader.BookName : "Book"); }
        }

        public static string GetFullRecordingPath(int page, int paragraph)
        {
            return Path.Combine(BookFolder, string.Format("page{0:00}_paragraph{1:00}.wav", page, paragraph));
        }

        public static bool RecordingExists(int page, int paragraph)
        {
            return File.Exists(GetFullRecordingPath(page, paragraph));
        }

        /// <summary>
        /// The size of a 16-bit WAV file of that length.
        /// </summary>
        public static ulong CalculateApproximateSizeInBytes(int seconds, int frequency, int channels)
        {
            return (ulong)seconds * (ulong)frequency * (ulong)channels * BytesPerSample + WavHeaderSize;
        }

        public static ulong CalculateApproximateSizeInBytes(AudioClip clip)
        {
            return (ulong)clip.samples * (ulong)clip.channels * BytesPerSample + WavHeaderSize;
        }

        /// <summary>
        /// Deletes the takes of other books, oldest first, until the bytes are free. Returns whether
        /// they are.
        /// </summary>
        public static bool CleanUpRecordings(ulong bytesNeeded)
        {
            if (DiskUtils.GetFreeSpaceInBytes() >= bytesNeeded)
            {
                return true;
            }

            if (!Directory.Exists(RecordingsRoot))
            {
                return false;
            }

            string current = Path.GetFullPath(BookFolder);
            FileInfo[] others = new DirectoryInfo(RecordingsRoot).GetFiles("*.wav", SearchOption.AllDirectories)
                .Where(f => !Path.GetFullPath(f.DirectoryName).Equals(current, StringComparison.Ordinal))
                .OrderBy(f => f.LastWriteTimeUtc)
                .ToArray();

            foreach (FileInfo file in others)
            {
                file.Delete();
                if (DiskUtils.GetFreeSpaceInBytes() >= bytesNeeded)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
