namespace CalmCentral
{
	/// <summary>
	/// A named channel of the bus.
	/// </summary>
	public sealed class ComChannel
	{
		internal ComChannel(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Name of the channel.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Sends a numbered message from the sender to every other listening user.
		/// </summary>
		public void Broadcast(ComUser sender, int messageID, params object[] args)
		{
			foreach (ComUser user in Communicator.Listeners())
			{
				if (user != sender)
					user.Listener.OnComMessageReceived(this, sender, messageID, args);
			}
		}
	}
}
