using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// The reading panel: the Previous and Next buttons (hidden on the first and last page, or when
    /// the turn method disables them) and the highlight that invites turning on when the page has
    /// been read.
    /// </summary>
    public class Panel_ReadBook : Panel_Base
    {
        [SerializeField]
        private Button previousButton;
        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private GameObject nextHighlight;

        private bool navButtonsEnabled = true;

        public bool DisablePreviousButton { get; set; }

        public bool DisableNextButton { get; set; }

        public bool NavButtonsEnabled
        {
            get { return navButtonsEnabled; }
        }

        /// <summary>
        /// True from the start of narration until the page reports it is done.
        /// </summary>
        public bool IsReading { get; private set; }

        public void ReadingStarted()
        {
            IsReading = true;
            SetHighlight(false);
        }

        public void ReadingDone()
        {
            IsReading = false;
        }

        public void HighlightNextButton()
        {
            SetHighlight(nextButton != null && nextButton.gameObject.activeSelf);
        }

        /// <summary>
        /// Pauses the book.
        /// </summary>
        public void Pause()
        {
            Book.Pause();
        }

        /// <summary>
        /// Shows the buttons that the turn method and the current page allow. The panel has no
        /// transition, so the change is immediate either way.
        /// </summary>
        public void EnableNavButtons(bool immediate)
        {
            navButtonsEnabled = true;
            int page = Book.Loader != null ? Book.Loader.CurrentPageIndex : 0;
            int count = Book.Loader != null ? Book.Loader.PageCount : 0;
            SetButton(previousButton, !DisablePreviousButton && page > 0);
            SetButton(nextButton, !DisableNextButton && page < count - 1);
        }

        public void DisableNavButtons(bool immediate)
        {
            navButtonsEnabled = false;
            SetButton(previousButton, false);
            SetButton(nextButton, false);
        }

        private void SetButton(Button button, bool active)
        {
            if (button != null)
            {
                button.gameObject.SetActive(active);
            }
            if (!active && button == nextButton)
            {
                SetHighlight(false);
            }
        }

        private void SetHighlight(bool state)
        {
            if (nextHighlight != null)
            {
                nextHighlight.SetActive(state);
            }
        }
    }
}
