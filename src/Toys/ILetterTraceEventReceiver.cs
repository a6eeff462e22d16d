/*
 * Callback contract for traced letter events, with a receiver name and consume flag.
 */
namespace Toys
{
	public interface ILetterTraceEventReceiver
	{
		string ReceiverName { get; }
		void OnLetterTraced(LetterTraceEventData traceData, out bool consumeEvent);
	}
}
