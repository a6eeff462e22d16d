using UnityEngine;

namespace ObteNex
{
    /// <summary>
    /// Content menu that spawns the selected word review prefab.
    /// </summary>
    public class WordReviewMenu : ContentMenu
    {

        [SerializeField]
        private GameObject[] wordReviewPrefabs = new GameObject[0];

        /// <summary>
        /// The prefab is spawned into the current scene first. It is spawned even if ChangePage
        /// drops the request because a load is running.
        /// </summary>
        protected override void OnStartContent( MainMenu mainMenu, int contentIndex )
        {
            GameObject prefab = this.wordReviewPrefabs[contentIndex];
            Instantiate( prefab, Vector3.zero, Quaternion.identity );
            mainMenu.ChangePage( this.contentPlayerPage );
        }

    }
}
