using System;
using System.Collections.Generic;
using UnityEngine;

namespace LibraryContent
{
	/// <description>
	/// Container for startup and playback parameters passed from the Content Service
	/// </description>
	public class ContentStartupParameters
	{
		// List of all startup parameters
		private List<CommonStartupParameter> startupParameters = new List<CommonStartupParameter>();
		// Lookup for all startup parameters based on name
		private Dictionary<string, List<CommonStartupParameter>> startupParametersLookup = new Dictionary<string, List<CommonStartupParameter>>();

		/// <summary>
		/// Keeps the parameters in the order they were added, plus a lookup from key to its
		/// entries. A key may hold several values unless replaceExistingKey is true. A null key
		/// makes the Dictionary throw.
		/// </summary>
		public void AddStartupParameter (CommonStartupParameter startupParameter, bool replaceExistingKey)
		{
			if (startupParameter == null) { throw new ArgumentNullException("startupParameter", "The startupParameter can't be null."); }
			
			// Clear any existing items with this key.
			if (replaceExistingKey)
				ClearStartupParameters(startupParameter.Key);

			// Add to list of parameters.
			startupParameters.Add(startupParameter);

			// Return existing collection for the same key, or create a new collection if one doesn't exist.
			List<CommonStartupParameter> list = null;
			if (!startupParametersLookup.TryGetValue(startupParameter.Key, out list))
			{
				list = new List<CommonStartupParameter>();
				startupParametersLookup.Add(startupParameter.Key, list);
			}
			// Add item to collection lookup.
			list.Add(startupParameter);
		}

		public void ClearStartupParameters (string key)
		{
			// Check to see if there are parameters with the same key already
			List<CommonStartupParameter> list = null;
			if (startupParametersLookup.TryGetValue(key, out list))
			{
				// Remove all items from list.
				for (int i = 0; i < list.Count; ++i)
					startupParameters.Remove(list[i]);

				// Clear collection lookup.
				startupParametersLookup.Remove(key);
			}
		}

		public void ClearAllStartupParameters ()
		{
			// Clear lists.
			startupParameters.Clear();
			startupParametersLookup.Clear();
		}

		public CommonStartupParameter[] GetAllStartupParameters ()
		{
			return startupParameters.ToArray();
		}

		public CommonStartupParameter[] GetStartupParameters (string key)
		{
			CommonStartupParameter[] parameters = null;
			List<CommonStartupParameter> list = null;
			if (startupParametersLookup.TryGetValue(key, out list))
			{
				parameters = list.ToArray();
			}
			else
			{
				// An unknown key gives an empty array, never null.
				parameters = new CommonStartupParameter[0];
			}
			
			return parameters;
		}
	}
}
