// Stand-in for the CalmBlue plugin's device: a name and whether it is connected.
namespace CalmBlue
{
    /// <summary>A Bluetooth LE device.</summary>
    public sealed class BLEDevice
    {
        public BLEDevice(string name) { Name = name; }

        /// <summary>The device's name.</summary>
        public string Name { get; private set; }

        /// <summary>Whether the device is connected now.</summary>
        public bool IsConnected { get; internal set; }
    }
}
