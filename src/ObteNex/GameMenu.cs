using UnityEngine;
using CustomEnums;

namespace ObteNex
{
    /// <summary>
    /// Changes to the game page of the selected book.
    /// </summary>
    public class GameMenu : ContentMenu
    {
        [SerializeField]
        private MainMenu.MenuPage[] gamePages = new MainMenu.MenuPage[0];

        protected override void OnStartContent(MainMenu mainMenu, int contentIndex)
        {
            // gamePages runs parallel to the book index and needs an entry for each book.
            MainMenu.MenuPage gamePage = gamePages[contentIndex];
            mainMenu.ChangePage(gamePage);
        }
    }
}
