namespace CalmCentral
{
	/// <summary>
	/// Receives the messages broadcast on the bus.
	/// </summary>
	public interface IComChannelListener
	{
		/// <summary>
		/// A numbered message from the sender on the channel.
		/// </summary>
		void OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args);

		/// <summary>
		/// A named message from the sender on the channel.
		/// </summary>
		void OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args);
	}
}
