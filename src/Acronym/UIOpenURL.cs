/*
 * Opens the serialized URL through Application.OpenURL when clicked, and exposes that URL
 * read-only.
 */
using UnityEngine;

namespace Acronym
{
    public class UIOpenURL : UIButtonBase
    {
        public string URL
        {
            get { return url; }
        }

        [SerializeField]
        private string url = string.Empty;

        public override void OnButtonClick()
        {
            Application.OpenURL(url);
        }
    }
}
