// Stand-in for the NFC reader and its native plugin: each host call sends a toy tag's scan on the
// CalmCentral channel "NFC" as the plugin sends it: message 1 (uint value, string product code) for
// a first-version tag, message 2 (UInt16 toy type, UInt64 code) for a later one.
using System;
using CalmCentral;

namespace Devices
{
    /// <summary>Host side of the NFC reader: a toy tag is held to it.</summary>
    public static class NfcReader
    {
        private const string Channel = "NFC";

        private static ComUser plugin;

        /// <summary>Reads a first-version tag: its numeric value and product code text.</summary>
        public static void ScanV1(uint productValue, string productCode) { Send(1, productValue, productCode); }

        /// <summary>Reads a later tag, which names its toy type and code.</summary>
        public static void ScanV2(UInt16 toyType, UInt64 code) { Send(2, toyType, code); }

        private static void Send(int messageID, params object[] args)
        {
            if (plugin == null) { plugin = Communicator.RegisterUser("CalmNFC"); }
            Communicator.FindOrCreateChannel(Channel).Broadcast(plugin, messageID, args);
        }
    }
}
