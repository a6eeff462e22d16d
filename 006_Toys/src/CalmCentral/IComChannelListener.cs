namespace CalmCentral
{
	/// <summary>
	/// Receives the messages broadcast on the bus.
	/// </summary>
	public interface IComChannelListener
	{
		void OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args);

		void OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args);
	}
}
