// Stand-in for CalmAndroid.AndroidAssets, the Android plugin that reads files packed in the APK's
// assets through Java's AssetManager. There is no APK here: a "jar:...!/assets/<path>" URL is
// looked up as <path> under Application.streamingAssetsPath, where Unity's StreamingAssets go.
using System.IO;
using UnityEngine;

namespace CalmAndroid
{
	public static class AndroidAssets
	{
		private const string AssetsMarker = "!/assets/";

		/// <summary>Whether the APK asset that the jar URL names exists.</summary>
		public static bool FileExists(string path)
		{
			int index = path.IndexOf(AssetsMarker);
			if (index < 0) { return false; }
			return File.Exists(Path.Combine(Application.streamingAssetsPath, path.Substring(index + AssetsMarker.Length)));
		}
	}
}
