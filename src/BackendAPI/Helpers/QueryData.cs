namespace BackendAPI.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Query parameters of a GET request. Enums go out as numbers.
    /// </summary>
    public sealed class QueryData
    {
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Adds a parameter.
        /// </summary>
        public void Add(string key, object value)
        {
            string text = value is Enum ? Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)
                                        : Convert.ToString(value, CultureInfo.InvariantCulture);
            parameters.Add(new KeyValuePair<string, string>(key, text));
        }

        /// <summary>
        /// Gets the parameters as a URL query, without the leading question mark.
        /// </summary>
        public override string ToString()
        {
            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                if (query.Length > 0)
                {
                    query.Append('&');
                }
                query.Append(Uri.EscapeDataString(parameter.Key)).Append('=').Append(Uri.EscapeDataString(parameter.Value ?? string.Empty));
            }
            return query.ToString();
        }
    }
}
