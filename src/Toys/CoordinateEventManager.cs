/*
 * Routes scanned x/y coordinate events to subscribed receivers in subscription order, and stops at
 * the first receiver that reports the event consumed. If no receiver consumes it, the event is
 * forwarded over a Communicator channel, and the user and channel are created the first time they
 * are needed. Subscribe, unsubscribe, cleanup and broadcast all share one static list, and
 * UpdateListeners removes entries that are null or destroyed Unity objects.
 */
using System.Collections.Generic;
using UnityEngine;
using CalmCentral;

namespace Toys
{
	public struct CoordinateEventData
	{
		public readonly float x;
		public readonly float y;

		public CoordinateEventData (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	[Preserve]
	public static class CoordinateEventManager
	{
		private static List<ICoordinateEventReceiver> coordinateEventListener = new List<ICoordinateEventReceiver> ();
		private static ComUser comUser = null;
		private static ComChannel coordinateEventChannel = null;

		/// <summary>
		/// Removes null entries and receivers that are destroyed Unity objects; those compare equal
		/// to null only through the UnityEngine.Object cast. The i-- makes the loop check the
		/// element that shifts into the removed slot instead of skipping it.
		/// </summary>
		internal static void UpdateListeners ()
		{
			for (int i = 0; i < coordinateEventListener.Count; i++)
			{
				if (coordinateEventListener [i] == null)
				{
					coordinateEventListener.RemoveAt (i);
					i--;
					continue;
				}
				
				if (coordinateEventListener [i] is Object && (Object)coordinateEventListener [i] == null)
				{
					coordinateEventListener.RemoveAt (i);
					i--;
				}
			}
		}

		internal static void InitializeCommunication ()
		{
			comUser = Communicator.RegisterUser ("com.galdevel.Toys");
			coordinateEventChannel = Communicator.FindOrCreateChannel ("com.galdevel.Toys.CoordinateData");
		}

		internal static bool BroadcastEvent (CoordinateEventData coordinateEvent)
		{
			bool consumed = false;

			for (int i = 0; i < coordinateEventListener.Count; i++)
			{
				ICoordinateEventReceiver receiver = coordinateEventListener [i];

				if (receiver == null)
				{
					continue;
				}

				bool eventConsumed = false;
				receiver.OnCoordinateScanned (coordinateEvent, out eventConsumed);

				if (eventConsumed)
				{
					if (Application.isEditor)
					{
						Debug.Log("Coordinate scan event consumed by receiver [" + receiver.ReceiverName + "].") ;
					}
					consumed = true;
					break;
				}
			}

			// An event that no receiver consumed goes to the channel, and communication is set up
			// first if either handle is still missing.
			if (!consumed)
			{
				if (comUser == null || coordinateEventChannel == null )
				{
					InitializeCommunication ();
				}
				coordinateEventChannel.Broadcast (comUser, 0, coordinateEvent.x, coordinateEvent.y);
			}

			return consumed;
		}

		[Preserve]
		public static void SubscribeReadEvents (ICoordinateEventReceiver subscriber)
		{
			ScanEventManager.CreateInstance ();

			// A subscriber that is already in the list is not added a second time.
			if (!coordinateEventListener.Contains (subscriber))
			{
				coordinateEventListener.Add (subscriber);
			}
		}

		[Preserve]
		public static void UnsubscribeReadEvents (ICoordinateEventReceiver subscriber)
		{
			if (coordinateEventListener.Contains (subscriber))
			{
				coordinateEventListener.Remove (subscriber);
			}
		}
	}
}
