/*
 * Base for button behaviours: subclasses implement OnButtonClick, and the Button property fetches
 * the required Button component on first use and caches it; ExecuteInEditMode lets the behaviour
 * run in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    [RequireComponent(typeof(Button))]
    [ExecuteInEditMode]
    public abstract class UIButtonBase : MonoBehaviour
    {
        protected Button Button
        {
            get
            {
                if (button == null)
                {
                    button = GetComponent<Button>();
                }
                return button;
            }
        }
        
        public abstract void OnButtonClick();

        private Button button;
    }
}
