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

		string Method { get; }
		string Url { get; }

		/// <summary>
		/// Timeout in seconds; 0 waits without limit.
		/// </summary>
		int Timeout { get; set; }

		/// <summary>
		/// True (the default) streams the response into the response stream as it arrives; false
		/// buffers it and writes it once the request is complete.
		/// </summary>
		bool IsAsync { get; set; }

		/// <summary>
		/// Whether the request stream is disposed once its body is read.
		/// </summary>
		bool CloseRequestStream { get; set; }

		/// <summary>
		/// Whether the response stream is disposed once the response is written.
		/// </summary>
		bool CloseResponseStream { get; set; }

		Stream RequestStream { get; }
		Stream ResponseStream { get; }

		long BytesToDownload { get; }
		long BytesToUpload { get; }
		long DownloadedBytes { get; }
		long UploadedBytes { get; }
		bool HasFinishedUploading { get; }
		bool HasFinishedDownloading { get; }

		bool IsSent { get; }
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

		/// <summary>
		/// Stops a sent request that is not done yet; it ends with RequestCanceled.
		/// </summary>
		void Abort();

		string GetRequestHeader( string headerName );
		void SetRequestHeader( string headerName, string headerValue );
		WebHeaderCollection GetRequestHeaders();
		string GetResponseHeader( string headerName );
		WebHeaderCollection GetResponseHeaders();
	}
}
