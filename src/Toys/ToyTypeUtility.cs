/*
 * Converts ToyType values to lowercase names and back; parsing upper-cases input first.
 */
using System;

namespace Toys
{
	public static class ToyTypeUtility
	{
		public static string ToyTypeString(ToyType type)
		{
			return type.ToString().ToLower();
		}

		public static ToyType StringToyType(string type)
		{
			return (Toys.ToyType)System.Enum.Parse(typeof(Toys.ToyType), type.ToUpper());
		}
	}
}
