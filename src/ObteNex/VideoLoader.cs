using UnityEngine;

namespace ObteNex
{
    /// <summary>
    /// Script of the video player scene. The content menus set its statics before changing to the
    /// VideoPlayer page, and the player reads them once the scene has loaded.
    /// </summary>
    public class VideoLoader : MonoBehaviour
    {
        /// <summary>
        /// Page to return to when the video is left.
        /// </summary>
        public static MainMenu.MenuPage ReturnToPage { get; set; }

        /// <summary>
        /// Full path of the video to play.
        /// </summary>
        public static string LoadVideoAtPath { get; set; }
    }
}
