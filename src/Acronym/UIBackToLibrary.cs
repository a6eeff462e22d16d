/*
 * Pauses the read-book panel when the button is clicked.
 */
using UnityEngine.UI;

namespace Acronym
{
    public class UIBackToLibrary : UIButtonBase
    {
        public override void OnButtonClick()
        {
            Book.UI.ReadBookPanel.Pause();
        }
    }
}
