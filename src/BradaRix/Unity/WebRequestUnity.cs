using BradaRix.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Scripting;
using HttpRequestHeader = BradaRix.Protocols.HTTP.HttpRequestHeader;

namespace BradaRix.Unity
{
	public sealed class WebRequestUnity : WebRequest
	{
		private WebHeaderCollection requestHeaders;
		private WebHeaderCollection responseHeaders;
		private UnityWebRequest unityWebRequest;

		// Memory streams don't get handles due to a Unity bug. Buffering the entire response and
		// pushing it to the stream when done.
		private Stream savedResponseStream;
		private static bool hasInitializedWebFactories;

		public WebRequestUnity( string method, string url ) : base( method, url )
		{
		}

		public WebRequestUnity( string method, string url, Stream requestStream, Stream responseStream ) : base( method, url, requestStream, responseStream )
		{
		}

		/// <summary>
		/// When not disposing, the Unity request is only dropped, since other managed objects may
		/// not be touched from a finalizer.
		/// </summary>
		void CloseWebRequest( bool disposing )
		{
			RequestUpdater.RemoveRequest( this );

			if( disposing )
			{
				CloseRequestStreamIfAllowed();
				CloseResponseStreamIfAllowed();

				if( savedResponseStream != null )
				{
					if( closeResponseStream )
					{
						savedResponseStream.Dispose();
					}

					savedResponseStream = null;
				}

				if( unityWebRequest != null )
				{
					// The handler is reset before disposal so it releases the response stream and
					// no longer points back at this request.
					var downloadHandlerStream = unityWebRequest.downloadHandler as DownloadHandlerStream;

					if( downloadHandlerStream != null )
					{
						downloadHandlerStream.Reset();
					}
				}

				unityWebRequest?.Dispose();
				unityWebRequest = null;
			}
			else
			{
				unityWebRequest = null;
			}
		}

		void FinishDownloadHandler()
		{
			if( unityWebRequest == null )
			{
				return;
			}

			// In Buffer Mode with a seekable response stream, set the total bytes downloaded and write
			// the resulting buffer to the response stream.
			var downloadHandlerBuffer = unityWebRequest.downloadHandler as DownloadHandlerBuffer;

			if( downloadHandlerBuffer != null )
			{
				var data = downloadHandlerBuffer.data;
				// Buffer mode only learns the real size here, so the total is set from the final
				// buffer length.
				BytesToDownload = data.Length;

				if( savedResponseStream != null )
				{
					savedResponseStream.Write( data, 0, data.Length );

					if( closeResponseStream )
					{
						savedResponseStream.Dispose();
					}

					savedResponseStream = null;
				}
			}
		}

		private DownloadHandler GetDownloadHandler()
		{
			// Async requests stream data as it arrives; otherwise the whole body is buffered and
			// written out in FinishDownloadHandler.
			if( isAsync )
			{
				// Use a custom download handler to copy data directly to/from request/response streams
				// and keep track of how much data has transferred.
				return new DownloadHandlerStream( this, responseStream, closeResponseStream );
			}
			else
			{
				// Buffer data to memory, as the download handler can only be accessed safely when the
				// request is complete.
				savedResponseStream = responseStream;
				return new DownloadHandlerBuffer();
			}
		}

		private UploadHandler GetUploadHandler()
		{
			UploadHandler uploadHandler = null;

			if( requestStream != null )
			{
				// Memory and file streams report a Length, so the body is read in one call from
				// the start; a short read is trimmed to the count actually returned.
				if( requestStream is MemoryStream || requestStream is FileStream )
				{
					requestStream.Position = 0;
					var data = new byte[ requestStream.Length ];
					var count = requestStream.Read( data, 0, data.Length );

					if( count != data.Length )
					{
						var newData = new byte[ count ];
						Buffer.BlockCopy( data, 0, newData, 0, count );
						data = newData;
					}

					BytesToUpload = data.Length;

					uploadHandler = new UploadHandlerRaw( data );
				}
				else
				{
					// Streams with no reliable length are read in 6 KB chunks until Read returns
					// 0.
					var buffer = new byte[ 3 * 2048 ];
					var count = 0;

					using( var memoryStream = new MemoryStream() )
					{
						while( ( count = requestStream.Read( buffer, 0, buffer.Length ) ) != 0 )
						{
							memoryStream.Write( buffer, 0, count );
						}

						var data = memoryStream.ToArray();

						BytesToUpload = data.Length;

						uploadHandler = new UploadHandlerRaw( data );
					}
				}

				// The body is now copied into the upload handler, so the request stream is no
				// longer needed.
				CloseRequestStreamIfAllowed();
			}

			if( uploadHandler != null && requestHeaders != null )
			{
				// Unity will automatically upload text buffer with UTF8 as the Content-Type. Therefore
				// we need to remove the Content-Type from the request headers and set it on its
				// upload handler, to preserve the set value.
				var contentType = requestHeaders.Get( HttpRequestHeader.ContentType );
				// Removed even when empty so it is never also sent as a plain header in OnSend.
				requestHeaders.Remove( HttpRequestHeader.ContentType );

				if( !string.IsNullOrEmpty( contentType ) )
				{
					uploadHandler.contentType = contentType;
				}
			}

			return uploadHandler;
		}

		/// <summary>
		/// Unity does not support changing the following headers.
		/// </summary>
		private void TransferSpecialRequestHeaders( WebHeaderCollection requestHeaders, UnityWebRequest unityWebRequest )
		{
			// Remove the special headers from the collection, as Unity does not
			// support writing changes.
			requestHeaders.Remove( HttpRequestHeader.Accept );
			// These headers are dropped rather than forwarded; a value set for one of them is not
			// sent.
			requestHeaders.Remove( HttpRequestHeader.ContentType );
			requestHeaders.Remove( HttpRequestHeader.Expect );
			requestHeaders.Remove( HttpRequestHeader.Host );
			requestHeaders.Remove( HttpRequestHeader.Referer );
		}

		private static string EscapeHeaderValue( string headerValue )
		{
			// Some characters can currently not be handled by Unity. We need to convert them manually.
			headerValue = headerValue.Replace( "(", "&#40;" );
			headerValue = headerValue.Replace( ")", "&#41;" );
			return headerValue;
		}

		private static WebExceptionStatus GetExceptionStatus( string error )
		{
			// unfortunately the error messages are still undocumented so lets do the best we can

			error = error.ToLowerInvariant();

			// Checks run in order and the first match wins, so a message naming several failures
			// maps to the earliest listed kind.
			if( error.Contains( "cannot connect" ) )
			{
				return WebExceptionStatus.ConnectFailure;
			}
			else if( error.Contains( "timeout" ) )
			{
				return WebExceptionStatus.Timeout;
			}
			else if( error.Contains( "no internet connection" ) || error.Contains( "cannot resolve" ) )
			{
				return WebExceptionStatus.NameResolutionFailure;
			}
			else if( error.Contains( "failed to send" ) )
			{
				return WebExceptionStatus.SendFailure;
			}
			else if( error.Contains( "failed to receive" ) )
			{
				return WebExceptionStatus.ReceiveFailure;
			}
			else if( error.StartsWith( "ssl " ) )
			{
				return WebExceptionStatus.SecureChannelFailure;
			}
			else if( error.Contains( "aborted" ) )
			{
				return WebExceptionStatus.RequestCanceled;
			}
			else if( string.Equals( error, "unable to write data" ) )
			{
				return WebExceptionStatus.SendFailure;
			}

			return WebExceptionStatus.UnknownError;
		}

		[RuntimeInitializeOnLoadMethod]
		private static void RegisterWebRequestFactories()
		{
			// Both the startup hook and InitializeUnityWebSupport call this, so the flag keeps
			// registration to once.
			if( hasInitializedWebFactories )
			{
				return;
			}

			hasInitializedWebFactories = true;

			var unityWebRequestFactory = new UnityWebRequestFactory();
			RegisterFactory( "http", unityWebRequestFactory );
			RegisterFactory( "https", unityWebRequestFactory );
		}

		#region Protected

		protected override void Dispose( bool disposing )
		{
			requestHeaders = null;
			responseHeaders = null;

			CloseWebRequest( disposing );
		}

		protected override void OnSend()
		{
			if( unityWebRequest != null )
			{
				// A request can be sent only once; a second send needs a new object.
				throw new InvalidOperationException( "The web request was already sent." );
			}

			if( responseStream == null )
			{
				throw new InvalidOperationException( "There is no response stream set." );
			}

			// The download handler must be chosen before the response stream field is cleared
			// below, because it captures that stream.
			var downloadHandler = GetDownloadHandler();
			var uploadHandler = GetUploadHandler();

			if( closeResponseStream )
			{
				responseStream = null;
			}

			unityWebRequest = new UnityWebRequest( url, method, downloadHandler, uploadHandler );
			unityWebRequest.disposeDownloadHandlerOnDispose = true;
			unityWebRequest.disposeUploadHandlerOnDispose = true;
			// Each header is set separately so one that Unity rejects is logged and skipped
			// instead of failing the whole request.
			unityWebRequest.chunkedTransfer = true;
			unityWebRequest.timeout = timeout;
			unityWebRequest.SetRequestHeader( "User-Agent", EscapeHeaderValue( DefaultUserAgent ) );

			if( requestHeaders != null )
			{
				TransferSpecialRequestHeaders( requestHeaders, unityWebRequest );

				foreach( var header in requestHeaders )
				{
					try
					{
						unityWebRequest.SetRequestHeader( header.Key, EscapeHeaderValue( header.Value ) );
					}
					catch( Exception ex )
					{
						Debug.LogErrorFormat( "Failed to set header [{0}] on Unity Web Request. See exception below for details.", new object[] { header.Key } );
						Debug.LogException( ex );
					}
				}
			}

			// Assume that the upload has finished if there is no upload buffer.
			HasFinishedUploading = uploadHandler == null;

			// Initiate background updating of this request from the RequestUpdater.
			RequestUpdater.AddRequest( this );

			// Ignore request vs response streams for now, sneakily buffer the response as it comes in.
			unityWebRequest.SendWebRequest();
		}

		protected override void OnAborted()
		{
			// Stop RequestUpdater from updating this object
			RequestUpdater.RemoveRequest( this );

			if( unityWebRequest != null )
			{
				unityWebRequest.Abort();
			}
		}

		protected override bool Update()
		{
			// Only called by the updater between OnSend and completion, while the Unity request is
			// still set.
			DownloadedBytes = (long)unityWebRequest.downloadedBytes;
			UploadedBytes = (long)unityWebRequest.uploadedBytes;

			// Mark the upload as finished when the upload buffer is fully transferred.
			if( !HasFinishedUploading )
			{
				// Any downloaded byte means the server has started replying, so the upload is
				// treated as done even if progress never reaches 1.
				if( unityWebRequest.uploadProgress >= 1 || DownloadedBytes > 0 )
				{
					HasFinishedUploading = true;
				}
			}

			if( !unityWebRequest.isDone )
			{
				return false;
			}

			// Make sure to respect Buffer/Discard response behaviour, writing the buffered body
			// before the request is marked as finished.
			FinishDownloadHandler();

			// Upload may finish "late" as local requests are fulfilled without
			// reading upload stream.
			HasFinishedUploading = true;

			// Server could return a response before request was done uploading.
			HasFinishedDownloading = true;

			if( unityWebRequest.isNetworkError )
			{
				var error = unityWebRequest.error;

				SetException( new WebException( url, GetExceptionStatus( error ), error ) );
			}

			// NOTE: By always setting the status code, even errors result in a proper HTTP response being returned.
			var statusCode = (int)unityWebRequest.responseCode;
			// Codes below 100, including 0 when no response arrived, and codes of 400 or more
			// count as errors.
			var isError = statusCode < 100 || statusCode >= 400;

			SetStatusCode( statusCode, isError );

			var responseHeaders = unityWebRequest.GetResponseHeaders();

			if( responseHeaders != null )
			{
				this.responseHeaders = new WebHeaderCollection( responseHeaders );
			}
			else
			{
				this.responseHeaders = null;
			}

			// Dispose internal resources.
			CloseWebRequest( true );
			// True tells RequestUpdater this request is finished and has been removed from its
			// list.
			return true;
		}

		internal void SetContentLength( long contentLength )
		{
			BytesToDownload = contentLength;
		}

		internal void OnDownloadCompleted()
		{
			HasFinishedDownloading = true;
		}

		#endregion

		#region Public

		public override string GetRequestHeader( string headerName )
		{
			if( requestHeaders != null )
			{
				return requestHeaders.Get( headerName );
			}

			return null;
		}

		public override void SetRequestHeader( string headerName, string headerValue )
		{
			if( headerName == null )
			{
				throw new ArgumentNullException( "headerName" );
			}

			CheckIfAlreadySent();

			if( requestHeaders == null )
			{
				requestHeaders = new WebHeaderCollection();
			}

			requestHeaders.Set( headerName, headerValue );
		}

		/// <summary>
		/// Returns a copy of the currently set request headers. If this object was previously sent,
		/// modifying the resulting collection will have no effect.
		/// </summary>
		/// <returns>Headers collection.</returns>
		public override WebHeaderCollection GetRequestHeaders()
		{
			if( requestHeaders == null )
			{
				requestHeaders = new WebHeaderCollection();
			}

			// Returns the stored collection itself, created on first use, so changes made before
			// sending do reach the request.
			return requestHeaders;
		}

		public override string GetResponseHeader( string headerName )
		{
			if( responseHeaders != null )
			{
				return responseHeaders.Get( headerName );
			}

			return null;
		}

		public override WebHeaderCollection GetResponseHeaders()
		{
			return responseHeaders;
		}

		/// <summary>
		/// Call this method to ensure that the proper WebRequestUnity version gets
		/// registered when using IL2CPP and to avoid incorrect class stripping issues
		/// in general.
		/// </summary>
		public static void InitializeUnityWebSupport()
		{
			RegisterWebRequestFactories();
		}

		#endregion
	}
}
