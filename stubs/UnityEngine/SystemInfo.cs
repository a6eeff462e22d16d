// Stand-in for Unity's SystemInfo: the device this runs on, as .NET reports it. Not Unity's code.
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }
}
