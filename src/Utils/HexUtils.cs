namespace Utils
{
    using System;

    /// <summary>
    /// Hexadecimal text of bytes.
    /// </summary>
    public static class HexUtils
    {
        /// <summary>
        /// Converts bytes to lowercase hexadecimal text, two characters a byte.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>The hexadecimal text.</returns>
        public static string BytesToHex(byte[] bytes)
        {
            return Convert.ToHexStringLower(bytes);
        }
    }
}
