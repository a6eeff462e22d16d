using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Drives page turns made by dragging the page corner: moving to a page loads it through the
    /// book's loader once the curl is ready.
    /// </summary>
    public class BookPageCurlSupervisor : MonoBehaviour
    {
        public bool IsInitialized { get; private set; }

        private void Start()
        {
            IsInitialized = true;
        }

        public void MoveToPage(int index)
        {
            Book.Loader.LoadPageFromThumbnail(index);
        }
    }
}
