using CalmCentral;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using Toys.Internal;
using UnityEngine;
using Utils;


namespace Toys
{
	/// <summary>
	/// Hidden from the Add Component menu; the only intended way to create this is CreateInstance,
	/// which keeps a single hidden instance.
	/// </summary>
	[AddComponentMenu("")]
	internal sealed class ScanEventManager : ComBehaviour
	{

		private const string COM_MODULE_NAME = "ToysModule";
		private const string NFC_CHANNEL_NAME = "NFC";
		private const int NFC_SCAN_V1_MSG_ID = 1;
		private const int NFC_SCAN_V2_V3_MSG_ID = 2;
		private const string BLE_CHANNEL_NAME = "BLE";
		private const int BLE_BADAPEN_MSG_ID = 1;
		private const int BLE_COORDINATE_MSG_ID = 2;
		private const int BLE_GOLEMARCANAPEN_MSG_ID = 1000;

		private ComChannel nfcChannel = null;
		private ComChannel bleChannel = null;
		private ComChannel preventSleep = null;

		private static ScanEventManager instance;

		private Queue<ToyEventData> toyScans = new Queue<ToyEventData>();
		private Queue<ToyRawScan> toyRawScans = new Queue<ToyRawScan>();
		private Queue<OIDEventData> oidScans = new Queue<OIDEventData>();
		private Queue<CoordinateEventData> coordinateScans = new Queue<CoordinateEventData>();

		protected override string ComName { get { return COM_MODULE_NAME; } }
		protected override string[] ListenChannels { get { return new string[] { NFC_CHANNEL_NAME, BLE_CHANNEL_NAME }; } }

		/// <summary>
		/// Called from SubscribeReadEvents, so the manager exists as soon as anyone listens. A
		/// second call while the instance is alive does nothing.
		/// </summary>
		internal static void CreateInstance()
		{
			if (ScanEventManager.instance == null)
			{
				GameObject obj = new GameObject("_ScanEventManager");
				// HideAndDontSave keeps the object out of the hierarchy and saved scenes, and it
				// survives scene loads.
				obj.hideFlags = HideFlags.NotEditable | HideFlags.HideAndDontSave;

				instance = obj.AddComponent<ScanEventManager>();
			}
		}

		void Awake()
		{
			this.nfcChannel = Communicator.FindOrCreateChannel(NFC_CHANNEL_NAME);
			this.bleChannel = Communicator.FindOrCreateChannel(BLE_CHANNEL_NAME);
			// PreventSleep is created here if the sleep component has not created it yet, so scans
			// keep the display awake from the start.
			this.preventSleep = Communicator.FindOrCreateChannel("PreventSleep");
		}

		void OnDestroy()
		{
			this.nfcChannel = null;
			this.bleChannel = null;
			this.preventSleep = null;

			// Prunes listeners whose Unity objects were destroyed, so the static lists hold no
			// dead references after this goes away.
			ToyEventManager.UpdateListeners();
			OIDScanEventManager.UpdateListeners();
			CoordinateEventManager.UpdateListeners();
		}

		/// <summary>
		/// Runs on the main thread and drains queues that OnComMessageReceived fills, possibly from
		/// another thread. Each dequeue holds the lock only briefly, so listeners run without it.
		/// </summary>
		void Update()
		{
			// Dead listeners are pruned before any broadcast this frame, so destroyed receivers
			// are never called.
			ToyEventManager.UpdateListeners();
			OIDScanEventManager.UpdateListeners();
			CoordinateEventManager.UpdateListeners();

			bool broadcastScreenTouch = false;		// We broadcast the screen touch at the end if any scans have been processed.

			// Process any actual Toy scans.
			while (true)
			{
				ToyEventData eventData;
				lock (toyScans)
				{
					if (toyScans.Count == 0)
						break;

					eventData = toyScans.Dequeue();
				}

				// This shouldn't happen, but let's check just in case someone snuck a null value into the queue.
				if (eventData == null)
					break;

				// Raw scans are turned into ToyType here, on the main thread, not in the message
				// handler.
				ToyEventManager.BroadcastEvent(eventData);
				broadcastScreenTouch = true;
			}

			// Check for any Raw Toy scans.
			while (true)
			{
				ToyRawScan eventData;
				lock (toyRawScans)
				{
					if (toyRawScans.Count == 0)
						break;

					eventData = toyRawScans.Dequeue();
				}

				// This shouldn't happen, but let's check just in case someone snuck a null value into the queue.
				if (eventData == null)
					break;

				ToyType toy = eventData.ToyType;
				// Unrecognised raw scans are dropped and do not count as activity for the screen
				// touch.
				if (toy != ToyType.UNDEFINED)
				{
					ToyEventManager.BroadcastEvent(new ToyEventData(toy, eventData.ToyCode, eventData.ScanSource));
					broadcastScreenTouch = true;
				}

				// If we couldn't figure out the toy type, just ignore it.
			}

			// Process any OID scans that aren't Toy scans.
			while (true)
			{
				OIDEventData eventData;
				lock (oidScans)
				{
					if (oidScans.Count == 0)
						break;

					eventData = oidScans.Dequeue();
				}

				// This shouldn't happen, but let's check just in case someone snuck a null value into the queue.
				if (eventData == null)
					break;

				// If no subscriber consumed the OID, broadcast its mapped ID if there is one.
				uint mappedID;
				// The mapped ID is only sent when no receiver consumed the raw OID; the OID counts
				// as activity either way.
				if (!OIDScanEventManager.BroadcastEvent(eventData) && OIDScanEventManager.GetMappedID(eventData.type, eventData.oid, out mappedID))
				{
					OIDScanEventManager.BroadcastMappedEvent(mappedID);
				}

				broadcastScreenTouch = true;
			}

			// Finally, process any coordinate scans.
			while (true)
			{
				CoordinateEventData scan;
				lock (coordinateScans)
				{
					if (coordinateScans.Count == 0)
						break;

					scan = coordinateScans.Dequeue();
				}

				CoordinateEventManager.BroadcastEvent(scan);
				broadcastScreenTouch = true;
			}

			// One PreventSleep broadcast per frame at most, however many scans were handled.
			if (broadcastScreenTouch && preventSleep != null)
				Broadcast(preventSleep, 1);
		}

		/// <summary>
		/// May be called off the main thread, so it only validates and queues under the queue's
		/// lock; listeners are called later in Update. Arguments of the wrong count or type are
		/// logged and dropped.
		/// </summary>
		public override void OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, params object[] args)
		{
			if (channel == nfcChannel)
			{
				if (messageID == NFC_SCAN_V1_MSG_ID)
				{
					if (args.Length == 2 && args[0] is uint && args[1] is string)
					{
						uint productValue = (uint)args[0];
						string productCode = (args[1] as string);

						lock (toyRawScans)
							toyRawScans.Enqueue(new NFCScanV1(productValue, productCode));
					}
					else
					{
						Debug.LogError("Received unknown arguments for NFC Scan V1.", this);
						return;
					}
				}
				else if (messageID == NFC_SCAN_V2_V3_MSG_ID)
				{
					if (args.Length == 2 && args[0] is UInt16 && args[1] is UInt64)
					{
						// The reader sends the toy type directly as a 16-bit value, so no lookup
						// happens for V2/V3.
						ToyType type = (ToyType)((UInt16)args[0]);
						UInt64 code = (UInt64)args[1];

						lock (toyRawScans)
							toyRawScans.Enqueue(new NFCScanV2(type, code));
					}
					else
					{
						Debug.LogError("Received unknown arguments for NFC Scan V2/V3.", this);
						return;
					}
				}
			}
			else if (channel == bleChannel)
			{
				if (messageID == BLE_BADAPEN_MSG_ID)
				{
					if (args.Length == 1 && args[0] is uint)
					{
						uint oid = (uint)args[0];
						// Pen OIDs that match a toy go to the toy queue; all others go to the OID
						// queue for OID listeners.
						ToyType toy = OidDatabase.GetToyType(oid);
						if (toy != ToyType.UNDEFINED)
						{
							lock (toyScans)
								toyScans.Enqueue(new ToyEventData(toy, oid, ToyScanSources.RalvonexPen));
						}
						else
						{
							lock (oidScans)
								oidScans.Enqueue(new OIDEventData(OIDTypes.RalvonexPen, oid));
						}
					}
					else
					{
						Debug.LogError("Received unknown arguments for Ralvonex BLE Pen scan.", this);
						return;
					}
				}
				else if (messageID == BLE_COORDINATE_MSG_ID)
				{
					if (args.Length == 2 && args[0] is float && args[1] is float)
					{
						float x = (float)args[0];
						float y = (float)args[1];

						lock (coordinateScans)
							coordinateScans.Enqueue(new CoordinateEventData(x, y));
					}
					else if (args.Length == 2 && args[0] is uint && args[1] is uint)
					{
						uint x = (uint)args[0];
						uint y = (uint)args[1];

						lock (coordinateScans)
							coordinateScans.Enqueue(new CoordinateEventData((float)x, (float)y));
					}
					else
					{
						Debug.LogError("Received unknown arguments for coordinate data scan.");
						return;
					}
				}
				else if (messageID == BLE_GOLEMARCANAPEN_MSG_ID)
				{
					if (args.Length == 1 && args[0] is uint)
					{
						uint oid = (uint)args[0];
						ToyType toy = OidDatabase.GetGAToyType(oid);
						if (toy != ToyType.UNDEFINED)
						{
							lock (toyScans)
								toyScans.Enqueue(new ToyEventData(toy, oid, ToyScanSources.GolemArcana));
						}
						else
						{
							lock (oidScans)
								oidScans.Enqueue(new OIDEventData(OIDTypes.GolemArcana, oid));
						}
					}
					else
					{
						Debug.LogError("Received unknown arguments for Golem Arcana scan.", this);
						return;
					}
				}
			}
		}

		public override void OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, params object[] args)
		{
	
		}

		/// <summary>
		/// The numeric value is tried first; the product code is only used when the value is not in
		/// ToyDatabase.
		/// </summary>
		private static ToyType GetToyType(uint productValue, string productCode)
		{
			// Try to find the toy directly by value.
			ToyType type = ToyDatabase.GetToy(productValue, false, false);
			if (type != ToyType.UNDEFINED)
				return type;

			// Try to find by the product code.
			type = LegacyCodeToType(productCode);

			return type;
		}

		/// <summary>
		/// Only the first character is read; an empty productCode gives UNDEFINED. '9' and '7' are
		/// treated as 'O' and 'I'. Example: "9..." gives LETTER_O when that enum name exists, else
		/// UNDEFINED.
		/// </summary>
		private static ToyType LegacyCodeToType(string productCode)
		{
			ToyType type = ToyType.UNDEFINED;

			if (productCode.Length == 0)
				return type;

			// Look for an action.
			if (productCode[0] == '8')
				type = ToyType.ACTION_GREEN;
			else if (productCode[0] == '4')
				type = ToyType.ACTION_RED;
			else if (productCode[0] == '5')
				type = ToyType.ACTION_BLUE;
			else if (productCode[0] == '2')
				type = ToyType.JOKER;

			// Attempt to map it to a letter.
			if (type == ToyType.UNDEFINED)
			{
				char productChar = productCode[0];
				if (productChar == '9')
					productChar = 'O';
				else if (productChar == '7')
					productChar = 'I';

				string letterType = string.Format("LETTER_{0}", productChar);
				foreach (string toyType in Enum.GetNames(typeof(ToyType)))
				{
					// The comparison is exact and case-sensitive, so Enum.Parse only runs on a
					// name that is known to exist.
					if (toyType.CompareTo(letterType) == 0)
						type = (ToyType)Enum.Parse(typeof(ToyType), letterType, true);
				}
			}

			return type;
		}

		/// <summary>
		/// Holds a scan whose toy type is worked out when read in Update, not when queued.
		/// </summary>
		private abstract class ToyRawScan
		{
			public abstract ToyType ToyType { get; }
			public abstract UInt64 ToyCode { get; }
			public abstract ToyScanSources ScanSource { get; }
		}

		private class NFCScanV1 : ToyRawScan
		{
			public readonly uint productValue;
			public readonly string productCode;
			
			public override ToyType ToyType
			{
				// Looked up on every read; Update reads it once per scan.
				get { return ScanEventManager.GetToyType(this.productValue, this.productCode); }
			}

			public override ulong ToyCode
			{
				get { return this.productValue; }
			}

			public override ToyScanSources ScanSource
			{
				get { return ToyScanSources.RalvonexNFCv1; }
			}

			public NFCScanV1(uint productValue, string productCode)
			{
				this.productValue = productValue;
				this.productCode = productCode;
			}
		}

		private class NFCScanV2 : ToyRawScan
		{
			private readonly ToyType toyType;
			private readonly UInt64 toyCode;

			public override ToyType ToyType
			{
				get { return this.toyType; }
			}

			public override ulong ToyCode
			{
				get { return this.toyCode; }
			}

			public override ToyScanSources ScanSource
			{
				get { return ToyScanSources.RalvonexNFCv2; }
			}

			public NFCScanV2(ToyType toyType, UInt64 toyCode)
			{
				this.toyType = toyType;
				this.toyCode = toyCode;
			}
		}

	}
}
