using UnityEngine;

namespace ObteNex
{

    /// <summary>
    /// This should be put on any button/interactive object that is for moving between pages.
    /// </summary>
    public class MainMenuPageButton : MonoBehaviour
    {

        // Methods ---

        public void ChangePage( string pageName )
        {
            // Throws if no MainMenu instance exists yet. The name goes through the
            // case-insensitive parse in MainMenu.
            MainMenu mainMenu = MainMenu.Instance;
            mainMenu.ChangePage(pageName);
        }

    }
}
