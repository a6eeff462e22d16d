using System;
using UnityEngine;

namespace CalmCentral
{
	/// <summary>
	/// A component on the bus under its ComName, receiving the messages of its ListenChannels while
	/// it is enabled. It registers in OnEnable, since the subclass keeps Awake for itself.
	/// </summary>
	public abstract class ComBehaviour : MonoBehaviour, IComChannelListener
	{
		private ComUser user;

		/// <summary>
		/// Name the component registers with.
		/// </summary>
		protected abstract string ComName { get; }

		/// <summary>
		/// Channels whose messages reach the component.
		/// </summary>
		protected abstract string[] ListenChannels { get; }

		protected virtual void OnEnable()
		{
			if (user == null)
				user = Communicator.RegisterUser(ComName, this);
		}

		protected virtual void OnDisable()
		{
			if (user != null)
			{
				Communicator.UnregisterUser(user);
				user = null;
			}
		}

		/// <summary>
		/// Sends a numbered message on the channel as this component.
		/// </summary>
		protected void Broadcast(ComChannel channel, int messageID, params object[] args)
		{
			channel.Broadcast(user, messageID, args);
		}

		/// <summary>
		/// A numbered message on one of the ListenChannels.
		/// </summary>
		public virtual void OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, params object[] args)
		{
		}

		/// <summary>
		/// A named message on one of the ListenChannels.
		/// </summary>
		public virtual void OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, params object[] args)
		{
		}

		void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
		{
			if (Array.IndexOf(ListenChannels, channel.Name) >= 0)
				OnComMessageReceived(channel, sender, messageID, args);
		}

		void IComChannelListener.OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
		{
			if (Array.IndexOf(ListenChannels, channel.Name) >= 0)
				OnComMessageReceived(channel, sender, messageName, args);
		}
	}
}
