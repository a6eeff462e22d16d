using System.Text.RegularExpressions;
using BradaRix.Protocols.HTTP;

namespace BradaRix.Extensions
{
	/// <summary>
	/// Access to a header collection by a known request header.
	/// </summary>
	public static class WebHeaderCollectionExtensions
	{
		/// <summary>
		/// Value of the known header, or null when it is not set.
		/// </summary>
		public static string Get( this WebHeaderCollection headers, HttpRequestHeader header )
		{
			return headers.Get( GetName( header ) );
		}

		/// <summary>
		/// Removes the known header; true when it was set.
		/// </summary>
		public static bool Remove( this WebHeaderCollection headers, HttpRequestHeader header )
		{
			return headers.Remove( GetName( header ) );
		}

		/// <summary>
		/// The header's name on the wire, e.g. "Content-Type" for ContentType.
		/// </summary>
		private static string GetName( HttpRequestHeader header )
		{
			return Regex.Replace( header.ToString(), "(?<=[a-z])(?=[A-Z])", "-" );
		}
	}
}
