/*
 * Hands out WebRequestUnity objects for both request shapes and carries a settable priority.
 */
using BradaRix.Extensions;
using System.IO;
using UnityEngine;

namespace BradaRix.Unity
{
	internal sealed class UnityWebRequestFactory : IWebRequestFactory
	{
		/// <summary>
		/// The factory starts at priority 10 until it is changed.
		/// </summary>
		private int priority = 10;

		public int Priority
		{
			get => priority;
			set => priority = value;
		}

		#region IWebRequestFactory Members

		public IWebRequest CreateWebRequest( string method, string url )
		{
			return new WebRequestUnity( method, url );
		}

		public IWebRequest CreateWebRequest( string method, string url, Stream requestStream, Stream responseStream )
		{
			return new WebRequestUnity( method, url, requestStream, responseStream );
		}

		#endregion
	}
}
