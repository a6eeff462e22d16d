using UnityEngine;
using System.IO;

namespace ObteNex
{
    /// <summary>
    /// Content menu that starts a video from the streaming assets.
    /// </summary>
    public class VideoMenu : ContentMenu
    {

        [SerializeField]
        private string[] menuVideos = new string[0];

        /// <summary>
        /// These statics are set before the page change so the player scene can read them after it
        /// loads. contentIndex must be within menuVideos; "a.mp4" becomes
        /// streamingAssetsPath/a.mp4.
        /// </summary>
        protected override void OnStartContent( MainMenu mainMenu, int contentIndex )
        {
            VideoLoader.ReturnToPage = this.contentMenuPage;
            VideoLoader.LoadVideoAtPath = Path.Combine( Application.streamingAssetsPath, this.menuVideos[contentIndex] );
            mainMenu.ChangePage( this.contentPlayerPage );
        }

    }
}
