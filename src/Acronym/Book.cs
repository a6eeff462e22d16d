using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// The open book's hub: its UI, audio, page loader and page turn (each found in the book scene
    /// and cached), the reading mode, and pausing.
    /// </summary>
    public static class Book
    {
        /// <summary>
        /// How the book is read: narrated, read by the child, narrated with the child's recorded
        /// takes where they exist, or shown without narration.
        /// </summary>
        public enum ReadMode
        {
            ReadToMe,
            ICanRead,
            RecordableMixed,
            Screening
        }

        private static UI ui;
        private static BookAudio audio;
        private static BookLoader loader;
        private static BookPageTurn pageTurn;

        public static ReadMode Mode { get; set; }

        public static UI UI
        {
            get
            {
                if (ui == null)
                {
                    ui = Object.FindObjectOfType<UI>();
                }
                return ui;
            }
        }

        public static BookAudio Audio
        {
            get
            {
                if (audio == null)
                {
                    audio = Object.FindObjectOfType<BookAudio>();
                }
                return audio;
            }
        }

        /// <summary>
        /// Null while no book is open.
        /// </summary>
        public static BookLoader Loader
        {
            get
            {
                if (loader == null)
                {
                    loader = Object.FindObjectOfType<BookLoader>();
                }
                return loader;
            }
        }

        public static BookPageTurn PageTurn
        {
            get
            {
                if (pageTurn == null)
                {
                    pageTurn = Object.FindObjectOfType<BookPageTurn>();
                }
                return pageTurn;
            }
        }

        /// <summary>
        /// Holds the narration and sounds where they are.
        /// </summary>
        public static void Pause()
        {
            Audio.Pause();
        }

        public static void Resume()
        {
            Audio.Resume();
        }
    }
}
