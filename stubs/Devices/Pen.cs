// Stand-in for the optical pen and its native BLE plugin: a host call connects the pen (listed by
// CalmBlue.BLE) and each scan is sent on the CalmCentral channel "BLE" as the plugin sends it:
// message 1 (uint oid) for a printed code, message 2 (float x, float y) for a position.
using CalmBlue;
using CalmCentral;

namespace Devices
{
    /// <summary>Host side of the pen: connect it, then scan codes and positions.</summary>
    public static class Pen
    {
        private const string Channel = "BLE";
        private const int OidMessage = 1;
        private const int CoordinateMessage = 2;

        private static ComUser plugin;
        private static BLEDevice device;

        /// <summary>Whether the pen is connected.</summary>
        public static bool IsConnected { get { return device != null && device.IsConnected; } }

        /// <summary>Connects the pen; BLE lists it and raises DeviceConnected.</summary>
        public static void Connect()
        {
            if (!IsConnected)
            {
                device = new BLEDevice();
                BLE.Connect(device);
            }
        }

        /// <summary>Disconnects the pen.</summary>
        public static void Disconnect()
        {
            if (device != null) { BLE.Disconnect(device); }
            device = null;
        }

        /// <summary>The pen reads a printed code (OID). A pen that is not connected sends nothing.</summary>
        public static bool ScanOid(uint oid) { return Send(OidMessage, oid); }

        /// <summary>The pen reads a position on a printed board.</summary>
        public static bool ScanCoordinates(float x, float y) { return Send(CoordinateMessage, x, y); }

        private static bool Send(int messageID, params object[] args)
        {
            if (!IsConnected) { return false; }
            if (plugin == null) { plugin = Communicator.RegisterUser("CalmBlue"); }
            Communicator.FindOrCreateChannel(Channel).Broadcast(plugin, messageID, args);
            return true;
        }
    }
}
