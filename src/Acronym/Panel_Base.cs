using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Base of the book's panels and popups, which are shown and hidden by activating their object.
    /// </summary>
    public class Panel_Base : MonoBehaviour
    {
        public void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
