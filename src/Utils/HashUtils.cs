namespace Utils
{
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Cryptographic hashes of text.
    /// </summary>
    public static class HashUtils
    {
        /// <summary>
        /// Computes the SHA-1 hash of a string in the given encoding.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="encoding">The encoding of the text's bytes.</param>
        /// <returns>The 20 bytes of the hash.</returns>
        public static byte[] ComputeSHA1(string text, Encoding encoding)
        {
            return SHA1.HashData(encoding.GetBytes(text));
        }
    }
}
