/*
 * Toy scan callback; setting consumeEvent true stops delivery to later subscribers.
 */
namespace Toys
{
	public interface IToyEventReceiver
	{
		string ReceiverName { get; }
		void OnToyRead(ToyEventData toyData, out bool consumeEvent);
	}
}
