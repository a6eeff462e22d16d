namespace Utils
{
    using System.IO;
    using System.IO.Hashing;

    /// <summary>
    /// Standard CRC-32 (the polynomial of zip and PNG), as the server computes for asset files.
    /// </summary>
    public static class CRC
    {
        /// <summary>
        /// Computes the CRC-32 of a file's contents.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The CRC-32.</returns>
        public static uint ComputeFileCRC32(string filePath)
        {
            var crc = new Crc32();
            using (FileStream stream = File.OpenRead(filePath))
            {
                crc.Append(stream);
            }
            return crc.GetCurrentHashAsUInt32();
        }

        /// <summary>
        /// Computes the CRC-32 of a byte array.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The CRC-32.</returns>
        public static uint ComputeCRC32(byte[] data)
        {
            return Crc32.HashToUInt32(data);
        }
    }
}
