/*
 * Shows or hides its GameObject according to the current book read mode and two serialized flags;
 * Deactivate hides it whatever the mode.
 */
using UnityEngine;

namespace Acronym
{
    public class UIEnableInMode : MonoBehaviour
    {
        [SerializeField]
        private bool enableInICanRead;
        [SerializeField]
        private bool enableInReadToMe = true;

        public void Activate()
        {
            // Any other mode leaves the active state as it was.
            if (Book.Mode == Book.ReadMode.ReadToMe)
            {
                gameObject.SetActive(enableInReadToMe);
            }
            else if (Book.Mode == Book.ReadMode.ICanRead)
            {
                gameObject.SetActive(enableInICanRead);
            }
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}
