using System.IO;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Free space on the storage that holds the app's data.
    /// </summary>
    public static class DiskUtils
    {
        public static ulong GetFreeSpaceInBytes()
        {
            DriveInfo drive = new DriveInfo(Path.GetFullPath(Application.persistentDataPath));
            return (ulong)drive.AvailableFreeSpace;
        }

        public static double ToMegabytes(ulong bytes)
        {
            return bytes / (1024.0 * 1024.0);
        }
    }
}
