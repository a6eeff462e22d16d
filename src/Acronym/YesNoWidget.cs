/*
 * A yes/no dialog panel: Open stores a callback, with or without user data, and shows the panel;
 * either button passes its choice to that callback and hides the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Acronym
{
    public class YesNoWidget : Panel_Base
    {
        [SerializeField]
        [FormerlySerializedAs("m_chooseNewButton")]
        private Button m_yesButton;
        [SerializeField]
        [FormerlySerializedAs("m_chooseOldButton")]
        private Button m_noButton;

        private UnityAction<bool> m_onSelection = null;
        private UnityAction<bool, object> m_onSelectionWithData = null;
        private object m_userData = null;

        private void Start()
        {
            // Start runs once, so each button gets exactly one listener.
            m_yesButton.onClick.AddListener(OnYesClicked);
            m_noButton.onClick.AddListener(OnNoClicked);
        }

        /// <summary>
        /// Each Open drops the other kind of callback, so only the latest Open's callback fires.
        /// </summary>
        public void Open(UnityAction<bool> onSelection)
        {
            m_onSelection = onSelection;
            m_onSelectionWithData = null;
            SetActive(true);
        }

        public void Open(UnityAction<bool, object> onSelection, object userData)
        {
            m_onSelectionWithData = onSelection;
            m_onSelection = null;
            // Only this overload sets the user data; the single-argument Open leaves the previous
            // value in place.
            m_userData = userData;
            SetActive(true);
        }

        private void OnYesClicked()
        {
            OnSelection(true);
        }

        private void OnNoClicked()
        {
            OnSelection(false);
        }

        /// <summary>
        /// Only one callback fires, and the dialog closes even when no callback is set.
        /// </summary>
        private void OnSelection(bool choice)
        {
            if (m_onSelection != null)
            {
                m_onSelection(choice);
            }
            else if (m_onSelectionWithData != null)
            {
                m_onSelectionWithData(choice, m_userData);
            }
            // The panel is hidden after the callback returns, so a callback that calls Open again
            // ends with the panel hidden; the stored callbacks are not cleared here.
            SetActive(false);
        }
    }
}
