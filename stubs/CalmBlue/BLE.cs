// Stand-in for the CalmBlue BLE plugin: the list of connected Bluetooth LE devices and the event
// raised when one connects. No radio: the host connects a device (Devices.Pen.Connect), which is
// how the pen stand-in appears here.
using System;
using System.Collections.Generic;

namespace CalmBlue
{
    /// <summary>The Bluetooth LE devices the plugin knows of.</summary>
    public static class BLE
    {
        private static readonly List<BLEDevice> devices = new List<BLEDevice>();

        /// <summary>Raised when a device connects.</summary>
        public static event Action<BLEDevice> DeviceConnected;

        /// <summary>How many devices are listed.</summary>
        public static int DeviceCount { get { lock (devices) { return devices.Count; } } }

        /// <summary>The listed devices.</summary>
        public static BLEDevice[] GetDeviceList() { lock (devices) { return devices.ToArray(); } }

        /// <summary>Host side: lists the device as connected and raises DeviceConnected.</summary>
        public static void Connect(BLEDevice device)
        {
            lock (devices) { if (!devices.Contains(device)) { devices.Add(device); } }
            device.IsConnected = true;
            DeviceConnected?.Invoke(device);
        }

        /// <summary>Host side: marks the device disconnected and takes it off the list.</summary>
        public static void Disconnect(BLEDevice device)
        {
            device.IsConnected = false;
            lock (devices) { devices.Remove(device); }
        }
    }
}
