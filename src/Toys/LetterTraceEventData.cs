/*
 * Immutable record of a traced letter, its character and an area index; the constructor is
 * internal, so only this assembly creates it.
 */
using UnityEngine;
using CalmCentral;

namespace Toys
{
	public class LetterTraceEventData
	{
		public readonly Letters letter;
		public readonly char letterChar;
		public readonly int areaIndex;

		internal LetterTraceEventData (Letters letter, char letterChar, int areaIndex)
		{
			this.letter = letter;
			this.letterChar = letterChar;
			this.areaIndex = areaIndex;
		}
	}
}
