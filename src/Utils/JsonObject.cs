namespace Utils
{
    using System.Collections.Generic;

    /// <summary>
    /// A JSON object as named values: built with a collection initializer for a request body, or
    /// filled by <see cref="Json"/> from a reply (numbers as long or double, arrays as
    /// List&lt;object&gt;, objects as JsonObject). Enum values are written as numbers.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
        /// <summary>
        /// Gets a value converted to the wanted type.
        /// </summary>
        /// <typeparam name="T">The wanted type.</typeparam>
        /// <param name="key">The name of the value.</param>
        /// <param name="value">The converted value, or the default when false is returned.</param>
        /// <returns>True if the key is present and its value converts to the type.</returns>
        public bool TryGet<T>(string key, out T value)
        {
            value = default(T);
            object raw;
            if (!TryGetValue(key, out raw))
            {
                return false;
            }
            try
            {
                value = (T)Json.ConvertValue(raw, typeof(T));
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
