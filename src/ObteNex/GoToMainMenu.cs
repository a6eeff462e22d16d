using UnityEngine;
using UnityEngine.UI;
using CustomEnums;

namespace ObteNex
{
    /// <summary>
    /// Changes to the home page of the main menu on a key press
    /// </summary>
    public class GoToMainMenu : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Key to trigger change to main menu.")]
        private KeyCode mainMenuTriggerKey = KeyCode.Escape;

        private MainMenu mainMenu;

        private void Start()
        {
            // MainMenu is looked up only once, so it must already be in the scene at Start.
            mainMenu = FindObjectOfType<MainMenu>();
        }

        private void Update()
        {
            // GetKeyDown fires once per press, not on each frame while the key is held.
            if (Input.GetKeyDown(mainMenuTriggerKey))
            {
                ChangePage();
            }
        }

        /// <summary>
        /// Changes page back to the home main menu
        /// </summary>
        public void ChangePage()
        {
            mainMenu.ChangePage(MainMenu.MenuPage.Home);
        }
    }
}
