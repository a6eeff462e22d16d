using UnityEngine;
using UnityEngine.UI;
using CustomEnums;

namespace ObteNex
{
    /// <summary>
    /// Changes back to the video menu page on a key press
    /// </summary>
    public class GoToVideoMenu : MonoBehaviour
    {

        [SerializeField]
        [Tooltip("Key to trigger change to video menu.")]
        private KeyCode videoMenuTriggerKey = KeyCode.Escape;

        private MainMenu mainMenu;

        private void Start()
        {
            // MainMenu is looked up only once, so it must already be in the scene at Start.
            mainMenu = FindObjectOfType<MainMenu>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(videoMenuTriggerKey))
            {
                ChangePage();
            }
        }

        /// <summary>
        /// Changes page back to return page
        /// </summary>
        public void ChangePage()
        {
            // Goes to the page VideoLoader holds in ReturnToPage, not to a fixed page.
            mainMenu.ChangePage(VideoLoader.ReturnToPage);
        }
    }
}
