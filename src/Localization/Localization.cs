namespace Localization
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    /// <summary>
    /// The app's texts by key, read from the string table Localization.txt shipped in the
    /// assembly: one "KEY=Text" a line.
    /// </summary>
    public static class Localization
    {
        private static Dictionary<string, string> texts;

        /// <summary>
        /// Returns the text of a key; a missing key comes back in braces, "{KEY}", and is logged
        /// as a warning.
        /// </summary>
        /// <param name="key">The text key.</param>
        public static string LT(string key)
        {
            return LT(key, false);
        }

        /// <summary>
        /// Returns the text of a key; a missing key comes back in braces, "{KEY}", so a caller
        /// that has its own default can tell.
        /// </summary>
        /// <param name="key">The text key.</param>
        /// <param name="silent">True when a missing key is not logged.</param>
        public static string LT(string key, bool silent)
        {
            if (texts == null)
            {
                texts = LoadTable();
            }

            string text;
            if (key != null && texts.TryGetValue(key, out text))
            {
                return text;
            }
            if (!silent)
            {
                Debug.LogWarningFormat("Localization: no text for key {0}.", key);
            }
            return "{" + key + "}";
        }

        private static Dictionary<string, string> LoadTable()
        {
            var table = new Dictionary<string, string>();
            using (Stream stream = typeof(Localization).Assembly.GetManifestResourceStream("Localization.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        table[line.Substring(0, separator)] = line.Substring(separator + 1);
                    }
                }
            }
            return table;
        }
    }
}
