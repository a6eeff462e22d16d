using System.Linq;
using Toys;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Passes each OID the pen scans while the book is open to every OID listener on the book's
    /// objects, leaving the scan unconsumed for other receivers.
    /// </summary>
    public class BookOidScanRelay : MonoBehaviour, IOIDEventReceiver
    {
        public string ReceiverName
        {
            get { return "Book"; }
        }

        private void OnEnable()
        {
            OIDScanEventManager.SubscribeReadEvents(this);
        }

        private void OnDisable()
        {
            OIDScanEventManager.UnsubscribeReadEvents(this);
        }

        public void OnOIDScanned(OIDEventData oidData, out bool consumeEvent)
        {
            consumeEvent = false;
            foreach (IOidScannedListener listener in FindObjectsOfType<MonoBehaviour>().OfType<IOidScannedListener>().ToArray())
            {
                listener.OnOidScanned(oidData.oid);
            }
        }

        public void OnMappedOIDScan(uint mappedID, out bool consumeEvent)
        {
            consumeEvent = false;
        }
    }
}
