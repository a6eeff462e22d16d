// Stand-in for the CalmBlue plugin's device: whether it is connected.
namespace CalmBlue
{
    /// <summary>A Bluetooth LE device.</summary>
    public sealed class BLEDevice
    {
        /// <summary>Whether the device is connected now.</summary>
        public bool IsConnected { get; internal set; }
    }
}
