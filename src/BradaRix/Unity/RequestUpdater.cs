/*
 * Keeps a locked list of active WebRequestUnity objects and polls each of them once per frame from
 * a hidden object created at load. Requests join through AddRequest, where a duplicate is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BradaRix.Unity
{
	/// <summary>
	/// Simple behaviour used to pump updates to WebRequestUnity objects in a central place.
	/// </summary>
	[AddComponentMenu( "" )]
	internal sealed class RequestUpdater : MonoBehaviour
	{
		private static RequestUpdater instance = null;
		private static List<WebRequestUnity> requestList = new List<WebRequestUnity>();

		private void Update()
		{
			UpdateRequests();
		}

		[RuntimeInitializeOnLoadMethod()]
		private static void Initialize()
		{
			// The flags hide the object and keep it alive across scene loads.
			var gameObject = new GameObject( "__BradaRix_Updater__", typeof( RequestUpdater ) );
			gameObject.hideFlags = HideFlags.HideAndDontSave;
			instance = gameObject.GetComponent<RequestUpdater>();
		}

		internal static void AddRequest( WebRequestUnity webRequest )
		{
			lock( requestList )
			{
				if( !requestList.Contains( webRequest ) )
				{
					requestList.Add( webRequest );
				}
			}
		}

		internal static void RemoveRequest( WebRequestUnity webRequest )
		{
			lock( requestList )
			{
				requestList.Remove( webRequest );
			}
		}

		internal static void UpdateRequests()
		{
			lock( requestList )
			{
				var count = requestList.Count;

				for( var ix = 0; ix < count; ix++ )
				{
					if( requestList[ ix ].UpdateRequestStatus() )
					{
						// A true result means the request has removed itself from the list, so the
						// loop stays on this index and shrinks count.
						ix -= 1;
						count -= 1;
					}
				}
			}
		}
	}
}
