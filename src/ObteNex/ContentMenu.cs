using System.Collections.Generic;
using UnityEngine;

namespace ObteNex
{
    /// <summary>
    /// Base class for content menu which launches content.
    /// </summary>
    public class ContentMenu : MonoBehaviour
    {
        private bool waitingForBookOpen;
        private int waitingForBookIndex;
        private float bookOpenTimeoutTimer;

        /// <summary>
        /// This content menu page type.
        /// </summary>
        [SerializeField]
        [Tooltip("This content menu page type.")]
        protected MainMenu.MenuPage contentMenuPage = MainMenu.MenuPage.VideoDance;

        /// <summary>
        /// Content player page type.
        /// </summary>
        [SerializeField]
        [Tooltip("Content player page type.")]
        protected MainMenu.MenuPage contentPlayerPage = MainMenu.MenuPage.VideoPlayer;

        /// <summary>
        /// Amount of time to wait for book to open.
        /// </summary>
        [SerializeField]
        [Tooltip("Amount of time to wait for book to open.")]
        private float bookOpenTimeout = 4f;

        [SerializeField]
        private MenuItemBook[] menuItems = new MenuItemBook[0];

        private List<MenuItemBook> openBooks = new List<MenuItemBook>();

        /// <summary>
        /// Event for when a book is toggled.
        /// </summary>
        /// <param name="bookIndex">Index of toggled book.</param>
        public void OnBookClick(int bookIndex)
        {
            waitingForBookOpen = true;
            bookOpenTimeoutTimer = 0f;

            CloseAllBooks();

            // bookIndex must be within menuItems.
            openBooks.Add(menuItems[bookIndex]);

            waitingForBookIndex = bookIndex;
        }

        /// <summary>
        /// Event for when a book is opened.
        /// </summary>
        /// <param name="bookIndex">Index of toggled book.</param>
        public void OnBookOpen(int bookIndex)
        {
            // Open events for other books, or any that arrive after the timeout, are ignored.
            if (waitingForBookOpen && bookIndex == waitingForBookIndex)
            {
                waitingForBookOpen = false;

                MainMenu mainMenu = GameObject.FindObjectOfType<MainMenu>();
                OnStartContent(mainMenu, bookIndex);

                // Books are closed only after the content has been started.
                CloseAllBooks();
            }
        }

        /// <summary>
        /// Called when selected book should be opened.
        /// </summary>
        /// <param name="mainMenu">Main menu.</param>
        /// <param name="contentIndex">Index of book selected.</param>
        protected virtual void OnStartContent(MainMenu mainMenu, int contentIndex)
        {
        }

        /// <summary>
        /// Close all books.
        /// </summary>
        private void CloseAllBooks()
        {
            for (int i = 0; i < openBooks.Count; i++)
            {
                openBooks[i].CloseBook();
            }

            openBooks.Clear();
        }

        /// <summary>
        /// The wait lasts bookOpenTimeout seconds. The default of 4 means about 240 frames at 60
        /// fps.
        /// </summary>
        private void Update()
        {
            if (waitingForBookOpen)
            {
                bookOpenTimeoutTimer += Time.deltaTime;
                if (bookOpenTimeoutTimer >= bookOpenTimeout)
                {
                    // The timeout closes the books and drops the pending launch, so a late
                    // OnBookOpen does nothing.
                    CloseAllBooks();
                    waitingForBookOpen = false;
                }
            }
        }
    }
}
