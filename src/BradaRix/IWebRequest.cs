using System;
using System.IO;

namespace BradaRix
{
	/// <summary>
	/// A web request: set up, sent once, then updated until it is done.
	/// </summary>
	public interface IWebRequest : IDisposable
	{
		/// <summary>
		/// Raised once when the request is done, whether it succeeded or not.
		/// </summary>
		event Action<IWebRequest> Completed;

		/// <summary>
		/// True (the default) streams the response into the response stream as it arrives; false
		/// buffers it and writes it once the request is complete.
		/// </summary>
		bool IsAsync { get; set; }

		Stream ResponseStream { get; }

		long BytesToDownload { get; }
		long BytesToUpload { get; }
		long DownloadedBytes { get; }
		bool HasFinishedUploading { get; }
		bool HasFinishedDownloading { get; }

		bool IsDone { get; }

		/// <summary>
		/// HTTP status code of the response, 0 when none arrived.
		/// </summary>
		int StatusCode { get; }

		/// <summary>
		/// True when the request failed or the status code is an error.
		/// </summary>
		bool IsError { get; }

		/// <summary>
		/// Why the request failed before a response arrived, or null.
		/// </summary>
		WebException Exception { get; }

		/// <summary>
		/// Starts the request; a request is sent once only.
		/// </summary>
		void Send();

		void SetRequestHeader( string headerName, string headerValue );
		string GetResponseHeader( string headerName );
	}
}
