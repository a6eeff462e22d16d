using UnityEngine;
using UnityEngine.Events;

namespace Acronym
{
    /// <summary>
    /// Tells the child that recording needs the microphone permission, which is granted in the
    /// app's settings, and calls back once the settings were opened.
    /// </summary>
    public class RequestRecordWidget : Panel_Base
    {
        private UnityAction m_callback;

        public void SetCallback(UnityAction callback)
        {
            m_callback = callback;
        }

        /// <summary>
        /// The Settings button.
        /// </summary>
        public void OpenSettings()
        {
            Application.OpenURL("app-settings:");
            if (m_callback != null)
            {
                m_callback();
            }
        }
    }
}
