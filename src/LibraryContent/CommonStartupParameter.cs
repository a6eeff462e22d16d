/*
 * Holds a keyed parameter whose value a subclass supplies through GetRawValue, and converts that
 * value on demand into a string, number, bool or array. Each getter calls GetRawValue once and
 * falls back to a default (empty string, 0, false or null) when the value is null. Text is parsed
 * with the invariant culture, and other convertible values are converted rather than cast.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace LibraryContent
{
	/// <description>
	/// Base class for all types of startup parameters
	/// </description>
	public abstract class CommonStartupParameter
	{
		private string key;

		public string Key { get { return key; } }

		public CommonStartupParameter(string key)
		{
			this.key = key;
		}

		/// <summary>
		/// The base returns null, so every typed getter below yields its default unless a subclass
		/// overrides this.
		/// </summary>
		public virtual object GetRawValue() { return null; }

		public virtual System.Type GetValueType() { return null; }

		public string GetStringValue()
		{
			string value = string.Empty;
			object rawValue = GetRawValue();
			// A string is returned as is and other values go through ToString, so an int 5 gives
			// "5" and null gives the empty string.
			if (rawValue is string)
				value = (string)rawValue;
			else if (rawValue != null)
				value = rawValue.ToString();

			return value;
		}

		public string[] GetStringArrayValue()
		{
			string[] value = null;
			object rawValue = GetRawValue();
			if (rawValue is string[])
				value = (string[])rawValue;

			return value;
		}

		public float GetFloatValue()
		{
			float value = 0f;
			object rawValue = GetRawValue();
			if (rawValue != null)
			{
				// With the invariant culture, "1.5" parses to 1.5 whatever the device locale; text
				// that fails to parse leaves 0, since TryParse zeroes its out value on failure.
				if (rawValue is string)
					float.TryParse((string)rawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
				else if (rawValue is IConvertible)
					value = ((IConvertible)rawValue).ToSingle(CultureInfo.InvariantCulture);
				else
					value = (float)rawValue;
			}

			return value;
		}

		public int GetIntValue()
		{
			int value = 0;
			object rawValue = GetRawValue();
			if (rawValue != null)
			{
				if (rawValue is string)
					int.TryParse((string)rawValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
				else if (rawValue is IConvertible)
					value = ((IConvertible)rawValue).ToInt32(CultureInfo.InvariantCulture);
				else
					value = (int)rawValue;
			}

			return value;
		}

		public int[] GetIntArrayValue()
		{
			int[] value = null;
			object rawValue = GetRawValue();
			// An element that fails to parse becomes 0 while the array keeps its length. An array
			// of other convertible elements (int[], float[]...) is converted; any other value type
			// gives null.
			if (rawValue is string[])
			{
				string[] texts = (string[])rawValue;
				value = new int[texts.Length];
				for (int i = 0; i < texts.Length; ++i)
					int.TryParse(texts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out value[i]);
			}
			else if (rawValue is Array)
			{
				Array array = (Array)rawValue;
				value = new int[array.Length];
				for (int i = 0; i < array.Length; ++i)
					value[i] = ((IConvertible)array.GetValue(i)).ToInt32(CultureInfo.InvariantCulture);
			}

			return value;
		}

		public bool GetBoolValue()
		{
			bool value = false;
			object rawValue = GetRawValue();
			// bool.TryParse accepts "true" or "false" in any letter case, with surrounding
			// whitespace allowed; any other text gives false.
			if (rawValue is String && rawValue != null)
				bool.TryParse((string)rawValue, out value);
			else if (rawValue != null)
				value = (bool)rawValue;

			return value;
		}
	}
}
