/*
 * Tests the toy scan pipeline. Pen and NfcReader inject scans, and the event managers deliver them
 * to subscribed receivers during a frame. ToyDatabase resolves codes from debug toys, offline
 * chunk files and an online SQLite database downloaded from a local ToyIndexServer. Because that
 * state is static, the constructor clears it by reflection and deletes the online cache file. It
 * also clears mapped OIDs, connects the pen and spawns one ScanReceiver. Scans a receiver does not
 * consume go on to mapped-id lookup and Communicator channels, which BusListener records as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using CalmCentral;
using Devices;
using Microsoft.Data.Sqlite;
using Server;
using Toys;
using Toys.Internal;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ToysTests : EngineTest
    {
        /// <summary>A scene object taking toy, OID and coordinate scans, as OidMenuController takes OIDs.</summary>
        public sealed class ScanReceiver : MonoBehaviour, IToyEventReceiver, IOIDEventReceiver, ICoordinateEventReceiver
        {
            /// <summary>
            /// Each entry is a short line such as "oid RalvonexPen 5000", built in the order events
            /// arrive.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            /// <summary>
            /// Returned as consumeEvent. With false, a scan continues to mapped-id lookup and to
            /// the coordinate channel.
            /// </summary>
            public bool Consume = true;

            public string ReceiverName { get { return name; } }
            public void OnToyRead(ToyEventData toyData, out bool consumeEvent) { Events.Add("toy " + toyData.type + " " + toyData.code + " " + toyData.source); consumeEvent = Consume; }
            public void OnOIDScanned(OIDEventData oidData, out bool consumeEvent) { Events.Add("oid " + oidData.type + " " + oidData.oid); consumeEvent = Consume; }
            public void OnMappedOIDScan(uint mappedID, out bool consumeEvent) { Events.Add("mapped " + mappedID); consumeEvent = Consume; }
            public void OnCoordinateScanned(CoordinateEventData data, out bool consumeEvent) { Events.Add("xy " + data.x + "," + data.y); consumeEvent = Consume; }
        }

        private sealed class BusListener : IComChannelListener
        {
            public readonly List<string> Received = new List<string>();
            /// <summary>
            /// Records channel name, message id, comma-joined arguments and sender. An empty
            /// argument list leaves two spaces before "from".
            /// </summary>
            public void OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args) { Received.Add(channel.Name + ":" + messageID + " " + string.Join(",", args) + " from " + sender.Name); }
            /// <summary>
            /// Messages sent by name are ignored; the tests only check numeric ids.
            /// </summary>
            public void OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args) { }
        }

        private readonly ScanReceiver receiver;

        public ToysTests()
        {
            // The toy data are static: each test starts with no cache, debug toys, chunk or online database.
            ((IDictionary)StaticField(typeof(ToyDatabase), "cache").GetValue(null)).Clear();
            ((IDictionary)StaticField(typeof(ToyDatabase), "debugToys").GetValue(null)).Clear();
            StaticField(typeof(ToyDatabase), "currentChunkIndex").SetValue(null, -1);
            StaticField(typeof(OnlineToyDatabase), "hasLoadedDatabase").SetValue(null, false);
            StaticField(typeof(OnlineToyDatabase), "collections").SetValue(null, null);
            // Deleting the cache keeps a database downloaded in one test from answering lookups in
            // the next.
            DeleteOnlineCache();
            OIDScanEventManager.ClearMappedOIDs();
            Pen.Connect();
            // The receiver is spawned but not subscribed; tests opt in with SubscribeAll.
            receiver = Spawn<ScanReceiver>("Receiver");
        }

        /// <summary>The online cache's path is fixed when the class loads, inside the first test's folder.</summary>
        private static void DeleteOnlineCache()
        {
            string cachePath = (string)StaticField(typeof(OnlineToyDatabase), "cachePath").GetValue(null);
            // The guard covers tests that never wrote a cache.
            if (File.Exists(cachePath)) { File.Delete(cachePath); }
        }

        public override void Dispose()
        {
            // Also deletes the cache on the way out, so files written during a test are removed.
            DeleteOnlineCache();
            base.Dispose();
        }

        /// <summary>
        /// Returns null when no non-public static field has that name, and the caller's next call
        /// then throws NullReferenceException.
        /// </summary>
        private static FieldInfo StaticField(Type type, string name) { return type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic); }

        private void SubscribeAll()
        {
            // One receiver listens to toy, OID and coordinate scans alike.
            ToyEventManager.SubscribeReadEvents(receiver);
            OIDScanEventManager.SubscribeReadEvents(receiver);
            CoordinateEventManager.SubscribeReadEvents(receiver);
        }

        /// <summary>Writes an offline chunk as the app ships it: 4 bytes, then raw deflate of the types and their codes.</summary>
        private void WriteChunk(int index, ToyType type, params uint[] codes)
        {
            MemoryStream data = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(data, System.Text.Encoding.UTF8, true))
            {
                // The payload is a 4-byte int, a type byte and a count byte, then 4 bytes per
                // code. Two codes give 4 + 1 + 1 + 8 = 14 bytes, and the count byte allows at most
                // 255 codes.
                writer.Write(1);
                writer.Write((byte)type);
                writer.Write((byte)codes.Length);
                foreach (uint code in codes) { writer.Write(code); }
            }
            MemoryStream chunk = new MemoryStream();
            chunk.Write(new byte[4], 0, 4);
            // leaveOpen keeps the chunk stream usable after the deflater is disposed, which
            // flushes the last block.
            using (DeflateStream deflate = new DeflateStream(chunk, CompressionLevel.Optimal, true)) { deflate.Write(data.ToArray(), 0, (int)data.Length); }
            string dir = Path.Combine(TempRoot, "Resources", "OfflineToyDatabase");
            Directory.CreateDirectory(dir);
            // The file is named after the decimal index, so index 0x0A writes toys_10.bytes.
            File.WriteAllBytes(Path.Combine(dir, "toys_" + index + ".bytes"), chunk.ToArray());
        }

        [Fact]
        public void PenScanGivesToysAndOidsWithTheirMappedIds()
        {
            SubscribeAll();
            Pen.ScanOid(203);
            Pen.ScanOid(5000);
            EngineHost.Frame();
            // Code 203 resolves to a toy, while 5000 arrives as a plain OID.
            Assert.Equal(new[] { "toy LETTER_C 203 RalvonexPen", "oid RalvonexPen 5000" }, receiver.Events);

            receiver.Events.Clear();
            receiver.Consume = false;
            // Maps the single OID 5000 to 42.
            OIDScanEventManager.RegisterMappedOID(OIDTypes.RalvonexPen, 5000, 42);
            // Maps the range 6000–6099 from a base of 100, so 6005 becomes 100 + 5 = 105.
            OIDScanEventManager.RegisterMappedOIDRegion(OIDTypes.RalvonexPen, 6000, 6099, 100);
            Pen.ScanOid(5000);
            Pen.ScanOid(6005);
            EngineHost.Frame();
            // With Consume false, each OID event is followed by its mapped event.
            Assert.Equal(new[] { "oid RalvonexPen 5000", "mapped 42", "oid RalvonexPen 6005", "mapped 105" }, receiver.Events);

            receiver.Events.Clear();
            ToyEventManager.UnsubscribeReadEvents(receiver);
            OIDScanEventManager.UnsubscribeReadEvents(receiver);
            Pen.ScanOid(203);
            Pen.ScanOid(5000);
            EngineHost.Frame();
            // After unsubscribing from both managers, neither scan reaches the receiver.
            Assert.Empty(receiver.Events);
        }

        [Fact]
        public void NfcScansAreLookedUpAndUnknownCodesDropped()
        {
            SubscribeAll();
            // 777 resolves only because it is registered as a debug toy here.
            DebugAPI.RegisterDebugToy(ToyType.MIMI, 777u);
            NfcReader.ScanV1(777u, "3");
            NfcReader.ScanV1(12345u, "8ABC");
            NfcReader.ScanV1(12346u, "9");
            // 12345 and 12346 resolve to toys, while 12347 finds no toy and is dropped.
            NfcReader.ScanV1(12347u, "3");
            NfcReader.ScanV2((ushort)ToyType.PUNK, 0x1122334455UL);
            // The v2 scan with type 0 is dropped; the PUNK one keeps its full 40-bit code.
            NfcReader.ScanV2(0, 99UL);
            EngineHost.Frame();
            Assert.Equal(new[]
            {
                "toy MIMI 777 RalvonexNFCv1", "toy ACTION_GREEN 12345 RalvonexNFCv1", "toy LETTER_O 12346 RalvonexNFCv1",
                "toy PUNK " + 0x1122334455UL + " RalvonexNFCv2"
            }, receiver.Events);
        }

        [Fact]
        public void PenCoordinatesGoToReceiversOrElseOnTheCoordinateChannel()
        {
            BusListener bus = new BusListener();
            ComUser user = Communicator.RegisterUser("CoordinateListener", bus);
            SubscribeAll();
            Pen.ScanCoordinates(1.5f, 2.5f);
            EngineHost.Frame();
            Assert.Equal(new[] { "xy 1.5,2.5" }, receiver.Events);
            // A consumed coordinate scan is not broadcast on the coordinate channel.
            Assert.DoesNotContain(bus.Received, m => m.StartsWith("com.galdevel.Toys.CoordinateData"));

            receiver.Consume = false;
            Pen.ScanCoordinates(3f, 4f);
            EngineHost.Frame();
            // Once unconsumed, the scan is sent on the coordinate channel as message 0 with the x
            // and y values as arguments.
            Assert.Contains("com.galdevel.Toys.CoordinateData:0 3,4 from com.galdevel.Toys", bus.Received);
            Communicator.UnregisterUser(user);
        }

        [Fact]
        public void ToyCodesAreFoundInDebugToysAndOfflineChunks()
        {
            uint code = 0xC1234567u;
            string seven = ToyDatabase.Code32ToString(code, false);
            string six = ToyDatabase.Code32ToString(code, true);
            // The full code gives 7 characters, and the short form gives 6.
            Assert.Equal(7, seven.Length);
            Assert.Equal(6, six.Length);
            Assert.Equal(code, ToyDatabase.StringToCode32(seven));
            // The six-character form drops the top two bits, so 0xC1234567 reads back as
            // 0x01234567.
            Assert.Equal(code & 0x3FFFFFFFu, ToyDatabase.StringToCode32(six));

            Assert.True(DebugAPI.RegisterDebugToy(ToyType.JESS, seven));
            // Registering an already registered code with another type fails, and the first type
            // stays.
            Assert.False(DebugAPI.RegisterDebugToy(ToyType.ABBY, seven));
            Assert.Equal(ToyType.JESS, ToyDatabase.GetToy(seven));
            // Either string form finds the same debug toy.
            Assert.Equal(ToyType.JESS, ToyDatabase.GetToy(six));

            uint offline = 0x40A00011u;
            // Chunk 0x0A holds two LETTER_K codes, one of them `offline`.
            WriteChunk(0x0A, ToyType.LETTER_K, 0x00A00010u, offline);
            Assert.Equal(ToyType.LETTER_K, ToyDatabase.GetToy(ToyDatabase.Code32ToString(offline, false)));
            // With the top bit set, the code is found only when the final flag is true.
            Assert.Equal(ToyType.UNDEFINED, ToyDatabase.GetToy(offline | 0x80000000u, false));
            Assert.Equal(ToyType.LETTER_K, ToyDatabase.GetToy(offline | 0x80000000u, true));

            // A code cached by a legacy lookup keeps answering without its chunk.
            File.Delete(Path.Combine(TempRoot, "Resources", "OfflineToyDatabase", "toys_10.bytes"));
            // A code never looked up before has no cache entry and no chunk left, so it is
            // UNDEFINED.
            Assert.Equal(ToyType.UNDEFINED, ToyDatabase.GetToy(0x00B00000u));
            // The earlier lookup that used true still answers from the cache.
            Assert.Equal(ToyType.LETTER_K, ToyDatabase.GetToy(offline, true));
        }

        [Fact]
        public void Base32KeepsEveryBitOfShortCodes()
        {
            // Two characters carry 10 bits: one full byte, plus 2 bits that land in a second byte
            // as 0x03.
            Assert.Equal(new byte[] { 0xFF, 0x03 }, Base32.GetBytesFromBase32("PP"));
            // Encoding those bytes again starts with the same two characters.
            Assert.Equal("PP", Base32.GetStringFromBase32(new byte[] { 0xFF, 0x03 }, false).Substring(0, 2));
        }

        private string MakeServedDatabase(string folder, ToyType type, params uint[] codes)
        {
            Directory.CreateDirectory(folder);
            // The database is always written under the file name the server serves.
            string path = Path.Combine(folder, ToyIndexServer.DatabaseFile);
            // Deleting first means each call builds a new table, not one that adds to old rows.
            File.Delete(path);
            // With pooling off, the connection really closes at dispose, so the file can be
            // replaced or deleted later.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand create = connection.CreateCommand();
                create.CommandText = "CREATE TABLE toy (toy_type INT, code TEXT);";
                create.ExecuteNonQuery();
                foreach (uint code in codes)
                {
                    SqliteCommand insert = connection.CreateCommand();
                    insert.CommandText = "INSERT INTO toy (toy_type, code) VALUES ($type, $code);";
                    insert.Parameters.AddWithValue("$type", (int)type);
                    // Codes are stored in their six-character form.
                    insert.Parameters.AddWithValue("$code", ToyDatabase.Code32ToString(code, true));
                    insert.ExecuteNonQuery();
                }
            }
            return path;
        }

        private static void RunUpdateCheck()
        {
            // CheckForUpdates must accept the request to start.
            Assert.True(OnlineToyDatabase.CheckForUpdates());
            // UpdateStatus has to be polled each frame until both checking and downloading stop,
            // within 600 frames.
            Assert.True(EngineHost.RunUntil(() =>
            {
                OnlineToyDatabase.UpdateStatus();
                return !OnlineToyDatabase.IsCheckingForUpdates && !OnlineToyDatabase.IsDownloading;
            }, 600));
        }

        [Fact]
        public void OnlineDatabaseIsDownloadedWhenTheIndexChanges()
        {
            string folder = Path.Combine(TempRoot, "toy-index");
            string served = MakeServedDatabase(folder, ToyType.BADA, 0x00123456u, 0x00123400u);
            // Port 0 lets the server pick any free port, and IndexUrl gives its real address.
            using (ToyIndexServer server = new ToyIndexServer(folder, 0))
            {
                OnlineToyDatabase.IndexUrl = server.IndexUrl;
                RunUpdateCheck();
                Assert.True(OnlineToyDatabase.SuccessfulDownload);
                Assert.Null(OnlineToyDatabase.DownloadError);
                Assert.Equal(ToyType.BADA, ToyDatabase.GetToy(ToyDatabase.Code32ToString(0x00123456u, true)));

                // An unchanged index means no new download; the log says the database is up to
                // date, and the database file was requested only once.
                RunUpdateCheck();
                Assert.False(OnlineToyDatabase.SuccessfulDownload);
                Assert.Contains("Log: The online toy database is up to date.", Log);
                Assert.Single(server.Requests.FindAll(r => r.Path == "/" + ToyIndexServer.DatabaseFile));

                MakeServedDatabase(folder, ToyType.CURLY, 0x00654321u);
                RunUpdateCheck();
                Assert.True(OnlineToyDatabase.SuccessfulDownload);
                Assert.Equal(ToyType.CURLY, ToyDatabase.GetToy(ToyDatabase.Code32ToString(0x00654321u, true)));
                // The new download replaces the old database: the BADA code no longer resolves.
                Assert.Equal(ToyType.UNDEFINED, ToyDatabase.GetToy(0x00123400u, true));

                File.Delete(served);
                RunUpdateCheck();
                // Once the served file is deleted, the download reports the server's 404.
                Assert.Contains("404", OnlineToyDatabase.DownloadError);
            }
        }

        [Fact]
        public void HandledScansSendMessageOneOnPreventSleep()
        {
            BusListener sleep = new BusListener();
            ComUser user = Communicator.RegisterUser("SleepPlugin", sleep);
            SubscribeAll();
            EngineHost.Frame();
            // An idle frame sends no PreventSleep.
            Assert.DoesNotContain(sleep.Received, m => m.StartsWith("PreventSleep"));
            Pen.ScanOid(203);
            Pen.ScanOid(5000);
            EngineHost.Frame();
            // Two handled scans in one frame send exactly one message with id 1 and no arguments,
            // from ToysModule.
            Assert.Equal(new[] { "PreventSleep:1  from ToysModule" }, sleep.Received.FindAll(m => m.StartsWith("PreventSleep")));
            Communicator.UnregisterUser(user);
        }
    }
}
