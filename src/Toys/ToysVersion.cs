/*
 * Holds the library version as a string and a parsed Version.
 */
using System;

namespace Toys
{
	public static class ToysVersion
	{

		public const string VersionString = "0.5.0";
		public const string DLLVersionString = "0.0.0";

		public static readonly Version Version = new Version(VersionString);

	}
}
