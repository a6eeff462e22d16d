/*
 * Maps scanned OIDs to application IDs and sends OID scan events to subscribers. Each OIDTypes
 * value has its own store, which holds inclusive ranges and single OID mappings; a lookup checks
 * the ranges first, in registration order, and then the single mappings. The broadcast methods
 * walk the shared listener list in subscription order and stop at the first receiver that reports
 * the event consumed, and UpdateListeners removes null and destroyed Unity entries.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CalmCentral;

namespace Toys
{
	public class OIDEventData
	{
		public readonly OIDTypes type;
		public readonly uint oid;
		internal OIDEventData (OIDTypes type, uint oid)
		{
			this.type = type;
			this.oid = oid;
		}
	}

	[Preserve]
	public static class OIDScanEventManager
	{
		private class OIDRegion
		{
			public readonly uint start;
			public readonly uint end;
			public readonly uint startID;

			public OIDRegion (uint start, uint end, uint startID)
			{
				this.start = start;
				this.end = end;
				this.startID = startID;
			}
		}

		private class OIDStore
		{
			private readonly OIDTypes oidType;
			private List<OIDRegion> regions;
			private Dictionary<uint, uint> mappedOIDs;

			public OIDStore (OIDTypes oidType)
			{
				this.oidType = oidType;
				regions = new List<OIDRegion> ();
				mappedOIDs = new Dictionary<uint, uint> ();
			}

			public void Clear ()
			{
				regions.Clear ();
				mappedOIDs.Clear ();
			}

			/// <summary>
			/// Ranges win over single mappings, and an earlier range wins over a later overlapping
			/// one. Example: a region from 100 to 199 starting at ID 5000 maps OID 150 to 5050. An
			/// OID outside every region falls back to the dictionary, and resultID is 0 when
			/// neither matches.
			/// </summary>
			public bool GetMappedID (uint oid, out uint resultID)
			{
				for (int i = 0; i < regions.Count; i++)
				{
					OIDRegion region = regions [i];

					if (oid >= region.start && oid <= region.end)
					{
						uint partialOid = oid - region.start;
						resultID = region.startID + partialOid;
						return true;
					}
				}

				return mappedOIDs.TryGetValue (oid, out resultID);
			}

			/// <summary>
			/// Replaces any earlier mapping for the same OID.
			/// </summary>
			public void Register (uint oid, uint mappedID)
			{
				mappedOIDs [oid] = mappedID;
			}

			public void RegisterRegion (uint start, uint end, uint startID)
			{
				// Both ends are inclusive, so a start equal to the end registers a one-OID region;
				// a reversed range is logged and dropped.
				if (start <= end)
				{
					regions.Add (new OIDRegion (start, end, startID));
				}
				else
				{
					Debug.LogError (string.Format ("Unable to register OID region between {0} and {1}.", start, end));
				}
			}
		}

		private static readonly OIDStore[] oidStores;
		private static List<IOIDEventReceiver> oidEventListeners;

		static OIDScanEventManager ()
		{
			oidEventListeners = new List<IOIDEventReceiver> ();
			// One store is built per enum value as (OIDTypes)i, so indexing by (int)oidType finds
			// the right store only while the enum's values run from 0 to count minus 1.
			oidStores = new OIDStore[Enum.GetValues (typeof(OIDTypes)).Length];
			for (int i = 0; i < oidStores.Length; i++)
			{
				oidStores [i] = new OIDStore ((OIDTypes)i);
			}
		}

		internal static void UpdateListeners ()
		{
			for (int i = 0; i < oidEventListeners.Count; i++)
			{
				if (oidEventListeners [i] == null)
				{
					oidEventListeners.RemoveAt (i);
					i--;
					continue;
				}
				
				// The cast to UnityEngine.Object uses Unity's overloaded equality, which reports
				// destroyed objects as null; the i-- re-checks the element that shifts into the
				// removed slot.
				if (oidEventListeners [i] is UnityEngine.Object && (UnityEngine.Object)oidEventListeners [i] == null)
				{
					oidEventListeners.RemoveAt (i);
					i--;
				}
			}
		}

		/// <summary>
		/// Returns true once a receiver consumes the event; if none does, nothing is forwarded
		/// anywhere else.
		/// </summary>
		internal static bool BroadcastEvent (OIDEventData oidEvent)
		{
			bool consumed = false;

			for (int i = 0; i < oidEventListeners.Count; i++)
			{
				IOIDEventReceiver receiver = oidEventListeners [i];

				if (receiver == null)
				{
					continue;
				}

				bool eventConsumed = false;
				receiver.OnOIDScanned (oidEvent, out eventConsumed);
				
				if (eventConsumed)
				{
					if (Application.isEditor)
					{
						Debug.Log ("OID scan event consumed by receiver [" + receiver.ReceiverName + "].");
					}
					consumed = true;
					break;
				}
			}

			return consumed;
		}

		/// <summary>
		/// Uses the same first-consumer rule as BroadcastEvent, but passes only the mapped ID to
		/// OnMappedOIDScan.
		/// </summary>
		internal static bool BroadcastMappedEvent (uint mappedID)
		{
			bool consumed = false;

			for (int i = 0; i < oidEventListeners.Count; i++)
			{
				IOIDEventReceiver receiver = oidEventListeners [i];
				
				if (receiver == null)
				{
					continue;
				}
				
				bool eventConsumed = false;
				receiver.OnMappedOIDScan (mappedID, out eventConsumed);
				
				if (eventConsumed)
				{
					if (Application.isEditor)
					{
						Debug.Log ("OID mapped scan event consumed by receiver [" + receiver.ReceiverName + "].");
					}
					consumed = true;
					break;
				}
			}
			
			return consumed;
		}

		internal static bool GetMappedID (OIDTypes oidType, uint oid, out uint mappedID)
		{
			int id = (int)oidType;

			// An out-of-range type logs an error and returns false with mappedID set to 0.
			if (id >= 0 && id < oidStores.Length)
			{
				return oidStores [id].GetMappedID (oid, out mappedID);
			}
			else
			{
				Debug.LogError ("Trying to retrieve mapped OID from unmapped OID type: " + oidType);
				mappedID = 0;
				return false;
			}
		}

		[Preserve]
		public static void SubscribeReadEvents (IOIDEventReceiver subscriber)
		{
			// ScanEventManager.CreateInstance runs on every subscription, before the duplicate
			// check; a subscriber that is already present is not added twice.
			ScanEventManager.CreateInstance ();
			
			if (!oidEventListeners.Contains (subscriber))
			{
				oidEventListeners.Add (subscriber);
			}
		}

		[Preserve]
		public static void UnsubscribeReadEvents (IOIDEventReceiver subscriber)
		{
			if (oidEventListeners.Contains (subscriber))
			{
				oidEventListeners.Remove (subscriber);
			}
		}

		[Preserve]
		public static void ClearMappedOIDs ()
		{
			// Clears both the ranges and the single mappings in every store.
			for (int i = 0; i < oidStores.Length; i++)
			{
				oidStores [i].Clear ();
			}
		}

		[Preserve]
		public static void RegisterMappedOID (OIDTypes oidType, uint oid, uint mappedID)
		{
			int id = (int)oidType;

			if (id < oidStores.Length)
			{
				oidStores [id].Register (oid, mappedID);
			}
			else
			{
				Debug.LogError ("Trying to register mapped OID from unmapped OID type: " + oidType);
			}
		}

		[Preserve]
		public static void RegisterMappedOIDRegion (OIDTypes oidType, uint oidStart, uint oidEnd, uint mappedIdStart)
		{
			int id = (int)oidType;
			
			if (id < oidStores.Length)
			{
				oidStores [id].RegisterRegion (oidStart, oidEnd, mappedIdStart);
			}
			else
			{
				Debug.LogError ("Trying to register mapped OID from unmapped OID type: " + oidType);
			}
		}
	}
}
