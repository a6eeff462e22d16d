using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Acronym
{
    /// <summary>
    /// Opens a book: makes its pages one at a time from their prefabs into two page holders (each
    /// page loading its art), turning from the shown page to the loaded one, and starts narration
    /// in the modes that read aloud. The book asset gives the thumbnails, background and whether
    /// the book can be recorded.
    /// </summary>
    public class BookLoader : MonoBehaviour
    {
        [SerializeField]
        private BookAsset book;
        [SerializeField]
        private BookPage[] pages = new BookPage[0];
        [SerializeField]
        private BookPageController[] pageHolders = new BookPageController[2];
        [SerializeField]
        private Panel_Thumbnails thumbnailsPanel;
        [SerializeField]
        private bool useResourcesInsteadOfAssetbundles;
        [SerializeField]
        private float turnDuration = 0.5f;
        [SerializeField]
        private float frontDepth = 3f;
        [SerializeField]
        private float backDepth = 2f;

        private int currentPage = -1;
        private int currentHolder;
        private readonly int[] holderPages = { -1, -1 };
        private bool recordModeLocked;

        /// <summary>
        /// Raised with the new state when recording is locked or unlocked.
        /// </summary>
        public event UnityAction<bool> OnRecordModeLocked;

        public int CurrentPageIndex
        {
            get { return currentPage; }
        }

        public int PageCount
        {
            get { return pages.Length; }
        }

        public string BookName
        {
            get { return book.name; }
        }

        public bool IsLoading { get; private set; }

        /// <summary>
        /// Locked for a book that cannot be recorded; while locked the record buttons hide.
        /// </summary>
        public bool RecordModeLocked
        {
            get { return recordModeLocked; }
            set
            {
                if (recordModeLocked != value)
                {
                    recordModeLocked = value;
                    if (OnRecordModeLocked != null)
                    {
                        OnRecordModeLocked(value);
                    }
                }
            }
        }

        /// <summary>
        /// The book hands each pen scan to its page items through a relay on the loader's object.
        /// </summary>
        private void Awake()
        {
            gameObject.AddComponent<BookOidScanRelay>();
        }

        private void Start()
        {
            recordModeLocked = !book.recordable;

            foreach (BookPageController holder in pageHolders)
            {
                if (book.bgSprite != null)
                {
                    holder.SetBackgroundImage(book.bgSprite);
                }
            }

            if (thumbnailsPanel != null)
            {
                thumbnailsPanel.Initialize(book.Thumbnails);
            }

            StartCoroutine(LoadPage(0));
        }

        /// <summary>
        /// Turns to the page; ignored while a page loads, for the page shown and outside the book.
        /// </summary>
        public void LoadPageFromThumbnail(int index)
        {
            if (IsLoading || index < 0 || index >= PageCount || index == currentPage)
            {
                return;
            }
            StartCoroutine(LoadPage(index));
        }

        /// <summary>
        /// The book's page index of a loaded page, or -1.
        /// </summary>
        public int GetPageIndexForLoadedPage(BookPage page)
        {
            for (int i = 0; i < pageHolders.Length; i++)
            {
                if (pageHolders[i].ActivePageEquals(page))
                {
                    return holderPages[i];
                }
            }
            return -1;
        }

        public void StopReadingCurrentPage()
        {
            if (currentPage >= 0)
            {
                pageHolders[currentHolder].StopReading(0f);
            }
        }

        private IEnumerator LoadPage(int index)
        {
            IsLoading = true;
            bool first = currentPage < 0;
            Panel_Base loadingPanel = first ? (Panel_Base)Book.UI.LoadingPanel : Book.UI.InterstitialLoadPanel;

            Book.UI.ReadBookPanel.DisableNavButtons(true);
            StopReadingCurrentPage();
            loadingPanel.SetActive(true);

            int target = first ? currentHolder : 1 - currentHolder;
            BookPageController holder = pageHolders[target];
            holder.DestroyPage();
            BookPage page = Instantiate(pages[index]);
            holder.SetActivePage(page);
            page.gameObject.SetActive(true);
            holderPages[target] = index;
            yield return StartCoroutine(holder.LoadAndInitialize(useResourcesInsteadOfAssetbundles));
            loadingPanel.SetActive(false);
            if (first)
            {
                // The book can be shown: the player hides its loading screen.
                LibraryContent.ContentApplication.IsContentFinishedLoading = true;
            }

            if (!first)
            {
                BookPageController shown = pageHolders[currentHolder];
                if (index > currentPage)
                {
                    // The shown page curls away, uncovering the loaded one beneath.
                    shown.SetDepth(frontDepth);
                    holder.SetDepth(backDepth);
                    shown.TurnForward(turnDuration);
                }
                else
                {
                    // The loaded page curls back in over the shown one.
                    holder.SetDepth(frontDepth);
                    shown.SetDepth(backDepth);
                    holder.TurnBackward(turnDuration);
                }

                while (Book.PageTurn.IsTurning)
                {
                    yield return null;
                }

                shown.RemoveRenderTexture();
                holder.RemoveRenderTexture();
                shown.DestroyPage();
                holderPages[currentHolder] = -1;
                holder.SetDepth(frontDepth);
                shown.SetDepth(backDepth);
            }

            currentHolder = target;
            currentPage = index;
            IsLoading = false;
            Book.UI.ReadBookPanel.EnableNavButtons(true);

            if (Book.Mode == Book.ReadMode.ReadToMe || Book.Mode == Book.ReadMode.RecordableMixed)
            {
                holder.StartReading();
            }
        }
    }
}
