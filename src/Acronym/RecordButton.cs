/*
 * Opens the recording panel for the paragraph this button sits in, and uses a scale tween to draw
 * attention while that paragraph has no recording yet. Start resolves the page and paragraph
 * indices once, then sets the tween and the placeholder objects from whether a recording exists. A
 * click stops narration and opens the panel, and the close callback decides again whether the
 * tween should run. The button also hides itself whenever record mode is locked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Acronym
{
    public class RecordButton : UIButtonBase
    {
        [SerializeField]
        private BookText m_targetText;
        [SerializeField]
        private GameObject[] m_noRecordingObjects;

        private RectTweenScale m_scaleTween;
        int paragraphIndex = 0;
        int pageIndex = 0;
        [SerializeField]
        int m_maxClipDuration = 5;

        void Start()
        {
            if (m_targetText == null)
            {
                // Falls back to the nearest BookText above this object; the paragraph and page
                // indices below stay fixed for the button's lifetime.
                m_targetText = GetComponentInParent<BookText>();
            }

            BookPage page = GetComponentInParent<BookPage>();
            paragraphIndex = page.GetParagraphIndex(m_targetText);
            pageIndex = Book.Loader.GetPageIndexForLoadedPage(page);
            bool recExists = Recording.RecordingExists(pageIndex, paragraphIndex);

            m_scaleTween = GetComponent<RectTweenScale>();
            if (m_scaleTween != null)
            {
                m_scaleTween.enabled = !recExists;
            }

            if (m_noRecordingObjects != null)
            {
                foreach (var obj in m_noRecordingObjects)
                {
                    if (obj != null)
                    {
                        obj.SetActive(!recExists);
                    }
                }
            }

            // The handler stays subscribed while the object is inactive, because it is removed
            // only in OnDestroy, so an unlock can show the button again.
            Book.Loader.OnRecordModeLocked += OnRecordModeLocked;
            if (Book.Loader.RecordModeLocked)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (Book.Loader != null)
            {
                Book.Loader.OnRecordModeLocked -= OnRecordModeLocked;
            }
        }

        public override void OnButtonClick()
        {
            Book.Loader.StopReadingCurrentPage();

            // The returned pieces are rejoined with single spaces and wrapped in double-quote
            // characters to form the panel's display text.
            var textComponents = BookTextHelper.GetWords(m_targetText.text, new char[] {' ', '\r', '\n'}, true);
            var text = '"' + string.Join(" ", textComponents) + '"';
            AudioClip sentence = null;
            if (m_targetText != null)
            {
                sentence = m_targetText.GetSentenceClip();
            }
            Book.UI.RecordPanel.Open(pageIndex, paragraphIndex, m_maxClipDuration, text, sentence);
            // The close listener is registered only when the tween exists and there is no
            // recording yet; while the panel is open the tween is parked at its start and stopped.
            if (m_scaleTween != null && !Recording.RecordingExists(pageIndex, paragraphIndex))
            {
                Book.UI.RecordPanel.AddWindowClosedListener(OnRecordWindowClosed);
                m_scaleTween.NormalizedTime = 0.0f;
                m_scaleTween.enabled = false;
            }
        }

        private void OnRecordWindowClosed()
        {
            if (m_scaleTween != null)
            {
                m_scaleTween.NormalizedTime = 0.0f;
                if (Recording.RecordingExists(pageIndex, paragraphIndex))
                {
                    m_scaleTween.enabled = false;
                }
                else
                {
                    m_scaleTween.enabled = true;
                }
            }
            // Unregisters itself so that each registration fires only once.
            Book.UI.RecordPanel.RemoveWindowClosedListener(OnRecordWindowClosed);
        }

        private void OnRecordModeLocked(bool locked)
        {
            gameObject.SetActive(!locked);
        }
    }
}
