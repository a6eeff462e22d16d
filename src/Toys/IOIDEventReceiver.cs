/*
 * Receives raw OID scans and, through a separate callback, IDs mapped from OIDs.
 */
namespace Toys
{
	public interface IOIDEventReceiver
	{
		string ReceiverName { get; }
		void OnOIDScanned(OIDEventData oidData, out bool consumeEvent);
		void OnMappedOIDScan(uint mappedID, out bool consumeEvent);
	}
}
