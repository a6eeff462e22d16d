using System.Collections.Generic;

namespace Analytics
{
	/// <summary>
	/// Analytics event data.
	/// </summary>
	public sealed class AnalyticsEventData
	{
		/// <summary>
		/// The dictionary.
		/// </summary>
		private Dictionary<string, object> data = new Dictionary<string, object>();

		/// <summary>
		/// Gets the count of the dictionary.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return data.Count;
			}
		}

		/// <summary>
		/// Exposed inside the assembly so AnalyticsAPI can pass the dictionary straight to Unity
		/// Analytics.
		/// </summary>
		internal Dictionary<string, object> InternalData
		{
			get
			{
				return data;
			}
		}

		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear()
		{
			// Empties the same dictionary, keeping the instance for reuse from the pool.
			data.Clear();
		}

		/// <summary>
		/// Add the specified integer value.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Add(string key, int value)
		{
			// Add throws on a duplicate key; use Set to overwrite.
			data.Add(key, value);
		}

		/// <summary>
		/// Add the specified float value.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Add(string key, float value)
		{
			data.Add(key, value);
		}

		/// <summary>
		/// Add the specified boolean value.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Add(string key, bool value)
		{
			data.Add(key, value);
		}

		/// <summary>
		/// Add the specified string value.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Add(string key, string value)
		{
			data.Add(key, value);
		}

		/// <summary>
		/// Set the specified integer value with the key. This adds the value if the key doesn't exist.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Set(string key, int value)
		{
			// Overwrites an existing key of any type, so a key set as an int can become a float or
			// a string.
			if (data.ContainsKey(key))
				data[key] = value;
			else
				data.Add(key, value);
		}

		/// <summary>
		/// Set the specified float value with the key. This adds the value if the key doesn't exist.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Set(string key, float value)
		{
			if (data.ContainsKey(key))
				data[key] = value;
			else
				data.Add(key, value);
		}

		/// <summary>
		/// Set the specified boolean value with the key. This adds the value if the key doesn't exist.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Set(string key, bool value)
		{
			if (data.ContainsKey(key))
				data[key] = value;
			else
				data.Add(key, value);
		}

		/// <summary>
		/// Set the specified string value with the key. This adds the value if the key doesn't exist.
		/// </summary>
		/// <param name='key'>Key.</param>
		/// <param name='value'>Value.</param>
		public void Set(string key, string value)
		{
			if (data.ContainsKey(key))
				data[key] = value;
			else
				data.Add(key, value);
		}

		/// <summary>
		/// Remove the specified key.
		/// </summary>
		/// <param name='key'>Key.</param>
		public void Remove(string key)
		{
			// Removing a key that is not present does nothing.
			data.Remove(key);
		}
	}
}
