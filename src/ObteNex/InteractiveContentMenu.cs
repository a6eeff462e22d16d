using UnityEngine;

namespace ObteNex
{
    /// <summary>
    /// Triggers loading of a given interactive content video.
    /// </summary>
    public class InteractiveContentMenu : ContentMenu
    {
        [SerializeField]
        private InteractiveContentManager contentManager;
        [SerializeField]
        private GameObject loadingObject;

        [SerializeField]
        private string[] menuContent = new string[0];

        protected override void OnStartContent(MainMenu mainMenu, int contentIndex)
        {
            // menuContent runs parallel to the book index and needs an entry for each book.
            string content = menuContent[contentIndex];
            contentManager.LoadInteractiveContent(content);
            // content missing from the configuration fails at once, and then nothing is loading
            loadingObject.SetActive(!contentManager.Failed);
        }
    }
}
