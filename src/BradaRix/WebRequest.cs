using System;
using System.Collections.Generic;
using System.IO;

namespace BradaRix
{
	/// <summary>
	/// Base of the web requests: created by URL scheme through the registered factories, sent once,
	/// then updated (by the platform's updater) until the transfer ends, with its status, headers
	/// and byte counts.
	/// </summary>
	public abstract class WebRequest : IWebRequest
	{
		private static readonly Dictionary<string, List<IWebRequestFactory>> factories = new Dictionary<string, List<IWebRequestFactory>>( StringComparer.OrdinalIgnoreCase );

		protected readonly string method;
		protected readonly string url;
		/// <summary>
		/// Timeout in seconds; 0 waits without limit.
		/// </summary>
		protected int timeout = 100;
		protected bool isAsync = true;
		protected bool closeRequestStream;
		protected bool closeResponseStream;
		protected Stream requestStream;
		protected Stream responseStream;
		private bool isSent;

		/// <summary>
		/// Creates a request with no body whose response goes to a new memory stream.
		/// </summary>
		protected WebRequest( string method, string url ) : this( method, url, null, new MemoryStream() )
		{
		}

		/// <summary>
		/// Creates a request whose body is read from the request stream (may be null) and whose
		/// response is written to the response stream.
		/// </summary>
		protected WebRequest( string method, string url, Stream requestStream, Stream responseStream )
		{
			this.method = method;
			this.url = url;
			this.requestStream = requestStream;
			this.responseStream = responseStream;
		}

		~WebRequest()
		{
			Dispose( false );
		}

		/// <summary>
		/// User agent sent with every request.
		/// </summary>
		public static string DefaultUserAgent { get; } = "BradaRix/1.0 (.NET " + Environment.Version + ")";

		public event Action<IWebRequest> Completed;

		public bool IsAsync
		{
			get => isAsync;
			set { CheckIfAlreadySent(); isAsync = value; }
		}

		public Stream ResponseStream => responseStream;

		public long BytesToDownload { get; protected set; }
		public long BytesToUpload { get; protected set; }
		public long DownloadedBytes { get; protected set; }
		public long UploadedBytes { get; protected set; }
		public bool HasFinishedUploading { get; protected set; }
		public bool HasFinishedDownloading { get; protected set; }

		public bool IsDone { get; private set; }
		public int StatusCode { get; private set; }
		public bool IsError { get; private set; }
		public WebException Exception { get; private set; }

		/// <summary>
		/// Registers a factory for the URL scheme (e.g. "http"); requests of that scheme are made by
		/// the registered factory of the highest priority.
		/// </summary>
		public static void RegisterFactory( string scheme, IWebRequestFactory factory )
		{
			lock( factories )
			{
				List<IWebRequestFactory> list;

				if( !factories.TryGetValue( scheme, out list ) )
				{
					factories[ scheme ] = list = new List<IWebRequestFactory>();
				}

				if( !list.Contains( factory ) )
				{
					list.Add( factory );
				}
			}
		}

		/// <summary>
		/// Creates a request by the URL's scheme, with no body and a memory stream for the response.
		/// </summary>
		public static IWebRequest Create( string method, string url )
		{
			return GetFactory( url ).CreateWebRequest( method, url );
		}

		/// <summary>
		/// Creates a request by the URL's scheme, reading its body from the request stream (may be
		/// null) and writing the response to the response stream.
		/// </summary>
		public static IWebRequest Create( string method, string url, Stream requestStream, Stream responseStream )
		{
			return GetFactory( url ).CreateWebRequest( method, url, requestStream, responseStream );
		}

		private static IWebRequestFactory GetFactory( string url )
		{
			var scheme = new Uri( url ).Scheme;
			IWebRequestFactory best = null;

			lock( factories )
			{
				List<IWebRequestFactory> list;

				if( factories.TryGetValue( scheme, out list ) )
				{
					foreach( var factory in list )
					{
						if( best == null || factory.Priority > best.Priority )
						{
							best = factory;
						}
					}
				}
			}

			if( best == null )
			{
				throw new NotSupportedException( "No web request factory is registered for the scheme " + scheme + "." );
			}

			return best;
		}

		public void Send()
		{
			CheckIfAlreadySent();
			isSent = true;
			OnSend();
		}

		/// <summary>
		/// Updates the transfer; true once the request is done, which is signalled only after the
		/// request has written its response.
		/// </summary>
		public bool UpdateRequestStatus()
		{
			if( !Update() )
			{
				return false;
			}

			IsDone = true;
			Completed?.Invoke( this );
			return true;
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected void CheckIfAlreadySent()
		{
			if( isSent )
			{
				throw new InvalidOperationException( "The web request was already sent." );
			}
		}

		protected void CloseRequestStreamIfAllowed()
		{
			if( requestStream != null && closeRequestStream )
			{
				requestStream.Dispose();
				requestStream = null;
			}
		}

		protected void CloseResponseStreamIfAllowed()
		{
			if( responseStream != null && closeResponseStream )
			{
				responseStream.Dispose();
				responseStream = null;
			}
		}

		protected void SetException( WebException exception )
		{
			Exception = exception;
		}

		protected void SetStatusCode( int statusCode, bool isError )
		{
			StatusCode = statusCode;
			IsError = isError;
		}

		protected virtual void Dispose( bool disposing )
		{
		}

		/// <summary>
		/// Starts the transfer.
		/// </summary>
		protected abstract void OnSend();

		/// <summary>
		/// Stops the transfer.
		/// </summary>
		protected abstract void OnAborted();

		/// <summary>
		/// Advances the transfer; true once it has ended and the response is written.
		/// </summary>
		protected abstract bool Update();

		public abstract string GetRequestHeader( string headerName );
		public abstract void SetRequestHeader( string headerName, string headerValue );
		public abstract WebHeaderCollection GetRequestHeaders();
		public abstract string GetResponseHeader( string headerName );
		public abstract WebHeaderCollection GetResponseHeaders();
	}
}
