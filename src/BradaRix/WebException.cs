using System;

namespace BradaRix
{
	/// <summary>
	/// Failure of a web request, with the URL it was sent to and the kind of failure.
	/// </summary>
	public class WebException : Exception
	{
		/// <summary>
		/// Creates the exception for a request to the URL.
		/// </summary>
		public WebException( string url, WebExceptionStatus status, string message ) : base( message )
		{
			Url = url;
			Status = status;
		}

		/// <summary>
		/// The URL of the failed request.
		/// </summary>
		public string Url { get; }

		/// <summary>
		/// The kind of failure.
		/// </summary>
		public WebExceptionStatus Status { get; }
	}
}
