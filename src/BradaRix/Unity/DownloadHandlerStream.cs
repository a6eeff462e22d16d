/*
 * Copies a Unity web request's response body straight into a caller-supplied Stream instead of
 * keeping it in memory. Unity calls ReceiveContentLength, then ReceiveData for each chunk, then
 * CompleteContent. The length and the completion are passed on to the owning WebRequestUnity, and
 * the stream is closed at the end.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Scripting;

namespace BradaRix.Unity
{
	/// <summary>
	/// Class used to copy incoming data directly to a response stream.
	/// </summary>
	[Preserve]
	internal sealed class DownloadHandlerStream : DownloadHandlerScript
	{
		private WebRequestUnity webRequest;
		private Stream responseStream;
		/// <summary>
		/// When true the handler owns responseStream and disposes it on close; otherwise it only
		/// drops the reference.
		/// </summary>
		private readonly bool closeStream;
		private long downloadedBytes;
		private long contentLength;

		/// <summary>
		/// The 64 KiB array is the preallocated buffer Unity fills and hands to ReceiveData, so
		/// each chunk holds at most that many bytes.
		/// </summary>
		public DownloadHandlerStream( WebRequestUnity webRequest, Stream responseStream, bool closeStream ) : base( new byte[ 0x10000 ] )
		{
			this.webRequest = webRequest;
			this.responseStream = responseStream;
			this.closeStream = closeStream;
		}

		[Preserve]
		protected override void ReceiveContentLength( int contentLength )
		{
			// A zero or negative length means unknown, so nothing is recorded and GetProgress
			// keeps returning 0.
			if( contentLength > 0 )
			{
				this.contentLength = contentLength;
				webRequest.SetContentLength( contentLength );

				// Optimization to preallocate memory.
				try
				{
					// Streams that cannot be resized throw here; the error is swallowed because
					// the later writes do not depend on it.
					responseStream.SetLength( contentLength );
				}
				catch
				{
					// Ignore.
				}
			}
		}

		[Preserve]
		protected override bool ReceiveData( byte[] data, int dataLength )
		{
			// Returning false makes Unity end the transfer with an error.
			if( data == null || dataLength < 0 || dataLength > data.Length )
			{
				return false;
			}

			if( dataLength == 0 )
			{
				return true;
			}

			try
			{
				responseStream.Write( data, 0, dataLength );
				downloadedBytes += dataLength;
			}
			catch( Exception ex )
			{
				Debug.LogException( ex );

				// Signify that there was an error
				return false;
			}

			return true;
		}

		[Preserve]
		protected override void CompleteContent()
		{
			if( webRequest != null )
			{
				webRequest.OnDownloadCompleted();
			}

			CloseStream();
		}

		[Preserve]
		protected override float GetProgress()
		{
			// For example, 16384 of 65536 bytes gives 0.25.
			return contentLength <= 0 ? 0f : (float)downloadedBytes / contentLength;
		}

		[Preserve]
		protected override byte[] GetData() => null;

		[Preserve]
		protected override string GetText() => null;

		private void CloseStream()
		{
			if( responseStream != null )
			{
				if( closeStream )
				{
					responseStream.Dispose();
				}

				responseStream = null;
			}
		}

		/// <summary>
		/// Prepare the object so that it can be re-used to process a new response.
		/// </summary>
		public void Reset()
		{
			webRequest = null;
			CloseStream();
		}
	}
}
