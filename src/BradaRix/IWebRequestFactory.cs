using System.IO;

namespace BradaRix
{
	/// <summary>
	/// Creates web requests for the URL schemes it is registered for with WebRequest.RegisterFactory.
	/// </summary>
	public interface IWebRequestFactory
	{
		/// <summary>
		/// Rank among the factories registered for the same scheme; the highest is used.
		/// </summary>
		int Priority { get; }

		/// <summary>
		/// Creates a request with no body whose response goes to a new memory stream.
		/// </summary>
		IWebRequest CreateWebRequest( string method, string url );

		/// <summary>
		/// Creates a request whose body is read from the request stream (may be null) and whose
		/// response is written to the response stream.
		/// </summary>
		IWebRequest CreateWebRequest( string method, string url, Stream requestStream, Stream responseStream );
	}
}
