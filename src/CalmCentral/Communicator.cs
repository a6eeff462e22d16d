using System.Collections.Generic;

namespace CalmCentral
{
	/// <summary>
	/// The message bus: named channels, and users that send on them. A user registered with a
	/// listener receives every message broadcast by another user.
	/// </summary>
	public static class Communicator
	{
		private static readonly Dictionary<string, ComChannel> channels = new Dictionary<string, ComChannel>();
		private static readonly List<ComUser> users = new List<ComUser>();

		/// <summary>
		/// The channel of that name, created on first use.
		/// </summary>
		public static ComChannel FindOrCreateChannel(string name)
		{
			lock (channels)
			{
				ComChannel channel;
				if (!channels.TryGetValue(name, out channel))
				{
					channel = new ComChannel(name);
					channels.Add(name, channel);
				}
				return channel;
			}
		}

		/// <summary>
		/// Registers a user that only sends.
		/// </summary>
		public static ComUser RegisterUser(string name)
		{
			return RegisterUser(name, null);
		}

		/// <summary>
		/// Registers a user whose listener receives the messages of the other users.
		/// </summary>
		public static ComUser RegisterUser(string name, IComChannelListener listener)
		{
			ComUser user = new ComUser(name, listener);
			lock (users)
			{
				users.Add(user);
			}
			return user;
		}

		/// <summary>
		/// Removes the user; its listener receives nothing more.
		/// </summary>
		public static void UnregisterUser(ComUser user)
		{
			lock (users)
			{
				users.Remove(user);
			}
		}

		internal static ComUser[] Listeners()
		{
			lock (users)
			{
				return users.FindAll(u => u.Listener != null).ToArray();
			}
		}
	}
}
