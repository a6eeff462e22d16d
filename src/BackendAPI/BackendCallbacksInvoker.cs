using UnityEngine;

using BackendAPI;

namespace BackendAPI
{
	/// <summary>
	/// Backend callbacks invoker.
	/// </summary>
	[AddComponentMenu("Brightwater Studio/BackendAPI/Backend Callbacks Invoker")]
	public sealed class BackendCallbacksInvoker : MonoBehaviour
	{
		/// <summary>
		/// On update.
		/// </summary>
		private void Update()
		{
			// Invoke any pending callbacks on the main thread
			Callbacks.InvokePending();
		}
	}
}
