using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// One paragraph of a page: its text, its narrated sentence and the time each word starts in
    /// that sentence. While the sentence plays, the word being spoken is highlighted with a colour
    /// tag. In RecordableMixed mode the child's recorded take of the paragraph is played instead,
    /// where one exists.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class BookText : MonoBehaviour
    {
        [SerializeField]
        private AudioClip sentenceClip;
        [SerializeField]
        private float[] wordTimes = new float[0];
        [SerializeField]
        private Color highlightColor = Color.red;

        private static readonly char[] SplitChars = { ' ', '\r', '\n', '\t' };

        private Text uiText;
        private string originalText;
        private string[] words = new string[0];
        private BookPage page;
        private UnityAction onFinished;
        private bool reading;
        private int highlightedWord = -1;

        private Text UIText
        {
            get
            {
                if (uiText == null)
                {
                    uiText = GetComponent<Text>();
                }
                return uiText;
            }
        }

        /// <summary>
        /// The paragraph as written, without highlights.
        /// </summary>
        public string text
        {
            get { return originalText ?? UIText.text; }
        }

        public void Initialize(BookPage bookPage)
        {
            page = bookPage;
            originalText = UIText.text;
            words = BookTextHelper.GetWords(originalText, SplitChars, true);
        }

        /// <summary>
        /// The narrator's sentence.
        /// </summary>
        public AudioClip GetSentenceClip()
        {
            return sentenceClip;
        }

        /// <summary>
        /// Plays the sentence (or the recorded take) and calls onFinished when it has ended.
        /// </summary>
        public void StartReading(UnityAction onFinishedReading)
        {
            onFinished = onFinishedReading;
            if (page != null)
            {
                page.SetActiveText(this);
            }

            Book.Audio.PlaySentence(GetClipToRead());
            reading = true;
        }

        public void StopReading()
        {
            reading = false;
            onFinished = null;
            ClearHighlights();
        }

        public void ClearHighlights()
        {
            highlightedWord = -1;
            UIText.text = text;
        }

        private AudioClip GetClipToRead()
        {
            if (Book.Mode == Book.ReadMode.RecordableMixed && page != null && Book.Loader != null)
            {
                int pageIndex = Book.Loader.GetPageIndexForLoadedPage(page);
                int paragraph = page.GetParagraphIndex(this);
                if (Recording.RecordingExists(pageIndex, paragraph))
                {
                    return AudioRecorder.instance.LoadFromFile(Recording.GetFullRecordingPath(pageIndex, paragraph));
                }
            }
            return sentenceClip;
        }

        private void Update()
        {
            if (!reading)
            {
                return;
            }

            if (!Book.Audio.IsSentencePlaying)
            {
                reading = false;
                ClearHighlights();
                UnityAction callback = onFinished;
                onFinished = null;
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            int word = -1;
            float time = Book.Audio.SentenceTime;
            for (int i = 0; i < wordTimes.Length; i++)
            {
                if (wordTimes[i] <= time)
                {
                    word = i;
                }
            }

            if (word != highlightedWord)
            {
                Highlight(word);
            }
        }

        private void Highlight(int word)
        {
            highlightedWord = word;
            string value = text;
            if (word < 0)
            {
                UIText.text = value;
                return;
            }

            System.Tuple<int, int> range = BookTextHelper.GetMinMax(value, words, word, 0);
            if (range.Item1 < 0 || range.Item1 >= value.Length)
            {
                UIText.text = value;
                return;
            }

            int start = BookTextHelper.IncrementPastHtmlTag(value, range.Item1);
            // The end is exclusive except for the last word, where it is the last character.
            int end = char.IsWhiteSpace(value[range.Item2]) ? range.Item2 : range.Item2 + 1;
            if (start >= end)
            {
                UIText.text = value;
                return;
            }

            UIText.text = value.Substring(0, start) + "<color=#" + highlightColor.ToHex() + ">" +
                value.Substring(start, end - start) + "</color>" + value.Substring(end);
        }
    }
}
