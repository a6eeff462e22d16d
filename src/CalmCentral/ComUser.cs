namespace CalmCentral
{
	/// <summary>
	/// A registered user of the bus.
	/// </summary>
	public sealed class ComUser
	{
		internal ComUser(string name, IComChannelListener listener)
		{
			Name = name;
			Listener = listener;
		}

		/// <summary>
		/// Name the user registered with.
		/// </summary>
		public string Name { get; private set; }

		internal IComChannelListener Listener { get; private set; }
	}
}
