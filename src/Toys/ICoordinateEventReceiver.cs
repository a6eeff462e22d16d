/*
 * Callback contract for scanned coordinate events, with a receiver name and consume flag.
 */
namespace Toys
{
	public interface ICoordinateEventReceiver
	{
		string ReceiverName { get; }
		void OnCoordinateScanned(CoordinateEventData coordinateData, out bool consumeEvent);
	}
}
