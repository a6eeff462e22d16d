/*
 * Keeps the list of toy scan subscribers and delivers each toy event to them in subscription order
 * until one consumes it. Subscribing creates the ScanEventManager, whose Update prunes dead
 * subscribers and then broadcasts queued scans.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace Toys
{
	public static class ToyEventManager
	{
		private static List<IToyEventReceiver> toyEventListeners = new List<IToyEventReceiver>();

		internal static void UpdateListeners()
		{
			for (int i = 0; i < toyEventListeners.Count; i++)
			{
				IToyEventReceiver listener = toyEventListeners[i];
				if (listener == null)
				{
					toyEventListeners.RemoveAt(i);
					i--;
				}
				else if (listener is UnityEngine.Object && ((listener as UnityEngine.Object) == null))
				{
					toyEventListeners.RemoveAt(i);
					i--;
				}
			}
		}

		internal static bool BroadcastEvent(ToyEventData toyEvent)
		{
			bool eventConsumed = false;
			bool receiverConsumed = false;

			for (int i = 0; i < toyEventListeners.Count; i++)
			{
				IToyEventReceiver listener = toyEventListeners[i];
				if (listener != null)
				{
					receiverConsumed = false;
					listener.OnToyRead(toyEvent, out receiverConsumed);

					if (receiverConsumed)
					{
						if (Application.isEditor)
							Debug.Log("Toy scan event consumed by receiver [" + listener.ReceiverName + "].");

						eventConsumed = true;
						// The first consumer ends delivery, so later subscribers never see this
						// event.
						break;
					}
				}
			}

			return eventConsumed;
		}

		public static void SubscribeReadEvents(IToyEventReceiver subscriber)
		{
			ScanEventManager.CreateInstance();

			// Subscribing twice leaves one entry.
			if (!toyEventListeners.Contains(subscriber))
				toyEventListeners.Add(subscriber);
		}

		public static void UnsubscribeReadEvents(IToyEventReceiver subscriber)
		{
			if (toyEventListeners.Contains(subscriber))
				toyEventListeners.Remove(subscriber);
		}
	}
}
