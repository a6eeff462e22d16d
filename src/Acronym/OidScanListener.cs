/*
 * Relays an object-id scan to every InteractableBase on the same GameObject as if each one had
 * been clicked, but only when the scanned id equals the serialized one.
 */
using UnityEngine;

namespace Acronym
{
    public class OidScanListener : MonoBehaviour, IOidScannedListener
    {
        [SerializeField]
        private uint m_oid = 0;

        private InteractableBase[] m_interactables;

        public uint oid
        {
            get { return m_oid; }
        }

        void Start()
        {
            // Collected once in Start, so interactables added after Start are not triggered.
            m_interactables = GetComponents<InteractableBase>();
        }

        public void OnOidScanned(uint oid)
        {
            // The default id is 0, so an unset listener responds only to a scan of 0.
            if (oid == m_oid)
            {
                foreach (InteractableBase interactable in m_interactables)
                {
                    interactable.OnButtonClick();
                }
            }
        }
    }
}
