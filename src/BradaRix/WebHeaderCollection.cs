using System;
using System.Collections;
using System.Collections.Generic;

namespace BradaRix
{
	/// <summary>
	/// Header names and values of a request or response; names compare without regard to case.
	/// </summary>
	public class WebHeaderCollection : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public WebHeaderCollection()
		{
		}

		/// <summary>
		/// Creates a collection holding the given headers.
		/// </summary>
		public WebHeaderCollection( Dictionary<string, string> headers )
		{
			foreach( var header in headers )
			{
				Set( header.Key, header.Value );
			}
		}

		/// <summary>
		/// Value of the header, or null when it is not set.
		/// </summary>
		public string Get( string name )
		{
			string value;
			return headers.TryGetValue( name, out value ) ? value : null;
		}

		/// <summary>
		/// Sets the header, replacing a value set before.
		/// </summary>
		public void Set( string name, string value )
		{
			headers[ name ] = value;
		}

		/// <summary>
		/// Removes the header; true when it was set.
		/// </summary>
		public bool Remove( string name )
		{
			return headers.Remove( name );
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return headers.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
