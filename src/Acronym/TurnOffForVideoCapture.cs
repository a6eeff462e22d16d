using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Present only when a book is captured to video: while enabled it hides the listed UI and turns
    /// to the next page whenever a page has been read.
    /// </summary>
    public class TurnOffForVideoCapture : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] objectsToHide = new GameObject[0];

        private static TurnOffForVideoCapture active;

        private void OnEnable()
        {
            active = this;
            foreach (GameObject go in objectsToHide)
            {
                go.SetActive(false);
            }
        }

        private void OnDisable()
        {
            if (active == this)
            {
                active = null;
            }
            foreach (GameObject go in objectsToHide)
            {
                go.SetActive(true);
            }
        }

        /// <summary>
        /// Turns to the next page while capturing; does nothing otherwise.
        /// </summary>
        public static void NextPage()
        {
            if (active != null && Book.Loader != null && Book.Loader.CurrentPageIndex < Book.Loader.PageCount - 1)
            {
                Book.Loader.LoadPageFromThumbnail(Book.Loader.CurrentPageIndex + 1);
            }
        }
    }
}
