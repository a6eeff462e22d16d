using UnityEngine;

namespace UrlSchemePlugin
{
	/// <summary>
	/// Queries and opens other applications through their URL schemes.
	/// </summary>
	public class UrlScheme
	{
		/// <summary>
		/// The Java class of the native plugin.
		/// </summary>
		private const string PluginClassName = "com.galdevel.urlschemeplugin.UrlSchemePluginActivity";

		/// <summary>
		/// Initializes the plugin.
		/// </summary>
		public static void Initialize()
		{
		}

		/// <summary>
		/// Gets the message the application was launched with.
		/// </summary>
		/// <returns>The launcher message.</returns>
		public static string GetLauncherMessage()
		{
			// Each call builds a new Java class handle for the plugin class; this works only on
			// Android, where the Java side is present.
			AndroidJavaClass pluginClass = new AndroidJavaClass(PluginClassName);
			return pluginClass.CallStatic<string>("GetLauncherMessage", new object[0]);
		}

		/// <summary>
		/// Checks if an application handling the URL query is installed.
		/// </summary>
		/// <returns><c>true</c>, if installed, <c>false</c> otherwise.</returns>
		/// <param name="urlQuery">URL query.</param>
		public static bool HasInstalled(string urlQuery)
		{
			// The query is handed to the Java side as is; what counts as installed is decided
			// there.
			AndroidJavaClass pluginClass = new AndroidJavaClass(PluginClassName);
			return pluginClass.CallStatic<bool>("IsInstalled", new object[] { urlQuery });
		}

		/// <summary>
		/// Opens the application handling the URL query with a message.
		/// </summary>
		/// <returns><c>true</c>, if opened, <c>false</c> otherwise.</returns>
		/// <param name="urlQuery">URL query.</param>
		/// <param name="message">Message.</param>
		public static bool OpenLauncher(string urlQuery, string message)
		{
			// Both arguments go to the Java side in this order; the result reports only whether
			// the launch was started.
			AndroidJavaClass pluginClass = new AndroidJavaClass(PluginClassName);
			return pluginClass.CallStatic<bool>("OpenLauncher", new object[] { urlQuery, message });
		}
	}
}
