using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Acronym
{
	public class BookTextHelper
	{
		public BookTextHelper()
		{

		}

		/// <summary>
		/// Splits on the given characters and drops empty pieces and pieces left empty once tags
		/// are stripped. Null or empty input returns an empty array.
		/// </summary>
		public static string[] GetWords(string value, char[] splitChars)
		{
			return GetWords(value, splitChars, true);
		}

		public static string[] GetWords(string value, char[] splitChars, bool removeTags)
		{
			if (string.IsNullOrEmpty(value) || null == splitChars)
			{
				return new string[] { };
			}

			string[] nonClean = value.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
			List<string> list = new List<string>(nonClean.Length);
			for (int i = 0; i < nonClean.Length; i++)
			{
				string word = nonClean[i];
				if (removeTags)
				{
					word = RemoveHtmlTags(word);
				}

				if (!string.IsNullOrEmpty(word))
				{
					list.Add(word);
				}
			}

			return list.ToArray();
		}

		/// <summary>
		/// Returns the start and end positions in the text of the word at the given index,
		/// where words are separated by runs of whitespace.
		/// </summary>
		public static Tuple<int, int> GetMinMax(string text, string[] words, int index, int start)
		{
			int min = -1;
			int max = -1;
			if (null == words)
			{
				return new Tuple<int, int>(min, max);
			}

			// Counts runs of whitespace. The word at index n starts right after the nth run. If
			// there are fewer runs, min stays -1 and (-1, -1) is returned.
			int whitespaceCount = 0;
			
			if (index == 0)
			{
				min = 0;
			}
			else
			{
				for (int i = 0; i < text.Length; i++)
				{
					if (char.IsWhiteSpace(text[i]))
					{
						whitespaceCount += 1;
						while (i < text.Length && char.IsWhiteSpace(text[i]))
						{
							i += 1;
						}

						if (whitespaceCount == index)
						{
							min = i;
							break;
						}
					}
				}
			}

			if (min < 0)
			{
				return new Tuple<int, int>(min, max);
			}

			// find the max (the end of the word)
			max = text.Length - 1;
			// Skips any whitespace at min, then takes the next whitespace as max. With no trailing
			// whitespace, max is the last character. For "a bc", index 1 gives (2, 3).
			int foundNonWhitespace = min;
			for (int i = min; i < text.Length; i++)
			{
				foundNonWhitespace = i;
				if (!char.IsWhiteSpace(text[i]))
				{
					break;
				}
			}

			for (int i = foundNonWhitespace; i < text.Length; i++)
			{
				if (char.IsWhiteSpace(text[i]))
				{
					max = i;
					break;
				}
			}

			return new Tuple<int, int>(min, max);
		}

		public static string RemoveHtmlTags(string value)
		{
			return s_htmlTag.Replace(value, string.Empty);
		}

		// Just in case the min index returned was the < that starts a new html tag
		public static int IncrementPastHtmlTag(string text, int start)
		{
			while (text[start] == '<')
			{
				do 
				{ 
					start += 1;
				} 
				while (start < text.Length && text[start] != '>');

				// Step past the closing >
				start += 1;

				if (start >= text.Length)
				{
					break;
				}
			}

			return start;
		}
		
		/// <summary>
		/// Lazy match, so "&lt;b&gt;hi&lt;/b&gt;" loses each tag but keeps "hi".
		/// </summary>
		private static readonly Regex s_htmlTag = new Regex("<.*?>");
	}
}
