/*
 * Keeps a downloaded SQLite database of toy codes in step with a server index, and searches it.
 * CheckForUpdates starts a GET for the index JSON. UpdateStatus must then be called repeatedly: it
 * finishes that request, compares the index's MD5 with the cached file's hash and, if they differ,
 * starts the database download and later finishes it. A finished download overwrites the cache
 * file and clears hasLoadedDatabase, so the next SearchToy reloads the codes into per-type
 * collections. The status flags and last error are shared static state, read through the public
 * properties.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Toys.Internal;
using UnityEngine;
using UnityEngine.Networking;
using SQLite;
using Utils;

namespace Toys
{
	[Preserve]
	public static class OnlineToyDatabase
	{
		[Serializable]
		private struct Index
		{
			public string md5;
			public string url;

			private Index (string md5, string url)
			{
				this.md5 = md5;
				this.url = url;
			}
		}

		/// <summary>
		/// Holds the codes for one toy type; ConvertToyCodes sorts them so the non-legacy path can
		/// use binary search.
		/// </summary>
		private class CodeCollection
		{
			private readonly ToyType toyType;
			private readonly uint[] codes;
			
			public ToyType ToyType { get { return toyType; } }
			
			public CodeCollection (ToyType toyType, uint[] codes)
			{
				this.toyType = toyType;
				this.codes = codes;
			}
			
			public bool ContainsCode (uint code, bool legacy)
			{
				if (codes == null)
				{
					return false;
				}
				else if (legacy)
				{
					// Legacy matching masks each stored code to its low 30 bits, so it has to scan
					// linearly; for example, a stored 0xC0000005 matches code 5.
					bool containsCode = false;
					for (int i = 0; i < codes.Length; i++)
					{
						if ((codes [i] & 0x3FFFFFFFu) == code)
						{
							containsCode = true;
							break;
						}
					}
					return containsCode;
				}
				else
				{
					return Array.BinarySearch (codes, code) >= 0;
				}
			}
		}

#region Internal

		private const string IndexDefaultUrl = "https://s3-us-west-2.amazonaws.com/ralvonex-toy/index.json";
		/// <summary>
		/// In seconds, the unit UnityWebRequest.timeout uses.
		/// </summary>
		private const int RequestTimeout = 5;
		private static string indexUrl = IndexDefaultUrl;

		private static readonly string cachePath = Path.Combine (Application.persistentDataPath, "toy_codes_online.db");

		private static bool isCheckingForUpdates = false;
		private static bool isDownloading = false;
		/// <summary>
		/// Set only after a downloaded database is written to disk, and reset by each
		/// CheckForUpdates.
		/// </summary>
		private static bool successfulDownload = false;
		private static string downloadError = null;

		/// <summary>
		/// When false, the next search runs LoadDatabase; it is cleared again after each successful
		/// cache write.
		/// </summary>
		private static bool hasLoadedDatabase = false;
		private static CodeCollection[] collections = null;

		private static UnityWebRequest updateCheckRequest = null;
		private static UnityWebRequest downloadRequest = null;

		private static readonly object syncObj = new object ();

		[Preserve]
		public static string IndexUrl { get {return indexUrl; } set { indexUrl = value; } }

		public static bool IsCheckingForUpdates
		{
			get { return isCheckingForUpdates; }
		}

		public static bool IsDownloading
		{
			get { return isDownloading; }
		}

		public static bool SuccessfulDownload
		{
			get { return successfulDownload; }
		}

		public static string DownloadError
		{
			get { return downloadError; }
		}

		[Preserve]
		public static bool CheckForUpdates ()
		{
			// Returns false with no state change when there is no connection. Otherwise it clears
			// the previous result and replaces any request still pending.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return false;
			}

			isCheckingForUpdates = true;
			successfulDownload = false;
			downloadError = null;

			if (updateCheckRequest != null)
			{
				updateCheckRequest.Dispose ();
			}

			updateCheckRequest = new UnityWebRequest (indexUrl, UnityWebRequest.kHttpVerbGET);
			updateCheckRequest.downloadHandler = new DownloadHandlerBuffer ();
			updateCheckRequest.timeout = RequestTimeout;
			updateCheckRequest.SendWebRequest ();
			return true;
		}

		[Preserve]
		public static void UpdateStatus ()
		{
			// A network error, a non-200 status or a processed index each end the check, and only
			// the 200 path can start a download.
			if (updateCheckRequest != null && updateCheckRequest.isDone)
			{
				if (updateCheckRequest.isNetworkError)
				{
					downloadError = updateCheckRequest.error;
				}
				else if (updateCheckRequest.responseCode == (long)HttpStatusCode.OK)
				{
					ProcessIndex (updateCheckRequest.downloadHandler.text);
				}
				else
				{
					downloadError = string.Format ("Error downloading index from server: status {0}", updateCheckRequest.responseCode);
				}

				updateCheckRequest.Dispose ();
				updateCheckRequest = null;
				isCheckingForUpdates = false;
			}

			if (downloadRequest != null && downloadRequest.isDone)
			{
				if (downloadRequest.isNetworkError)
				{
					downloadError = downloadRequest.error;
				}
				else if (downloadRequest.responseCode == (long)HttpStatusCode.OK)
				{
					// Writes the cache file; successfulDownload becomes true only if that write
					// succeeds.
					CreateCacheFile(downloadRequest.downloadHandler.data);
				}
				else
				{
					downloadError = string.Format ("Error downloading database from server: status {0}", downloadRequest.responseCode);
				}

				downloadRequest.Dispose ();
				downloadRequest = null;
				isDownloading = false;
			}
		}

		[Preserve]
		public static bool SearchToy (uint toyCode, bool legacy, out ToyType toyType)
		{
			lock (syncObj)
			{
				// Loads the cache on the first search and after each new download; the flag check
				// and the load both run under syncObj.
				if (!hasLoadedDatabase)
				{
					LoadDatabase ();
				}
			}

			bool found = false;
			toyType = ToyType.UNDEFINED;

			if (collections != null)
			{
				// Collections are in ascending toy_type order, so a code listed under several
				// types resolves to the lowest type.
				for (int i = 0; i < collections.Length; i++)
				{
					if (collections [i].ContainsCode (toyCode, legacy))
					{
						found = true;
						toyType = collections [i].ToyType;
						break;
					}
				}
			}
			
			return found;
		}

		private static void ProcessIndex (string indexJson)
		{
			if (string.IsNullOrEmpty (indexJson))
			{
				return;
			}

			Index indexObj;

			// An index that is missing, malformed, or lacks md5 or url is ignored, and
			// downloadError is not set.
			if (Json.TryDeserialize (indexJson, out indexObj) && !string.IsNullOrEmpty (indexObj.md5) && !string.IsNullOrEmpty (indexObj.url))
			{
				string cacheHash = GetCacheHash ();
				string serverHash = indexObj.md5;

				// A missing or unreadable cache hashes to null, which never equals a non-empty
				// server hash, so a download starts. The comparison ignores case because the hex
				// digits may differ in case.
				if (!string.Equals (cacheHash, serverHash, StringComparison.OrdinalIgnoreCase))
				{
					Debug.LogFormat ("The online toy database has been modified and will be downloaded.\nOur hash: {0}\nServer hash: {1}", cacheHash, serverHash);

					isDownloading = true;
					if (downloadRequest != null)
					{
						downloadRequest.Dispose ();
					}
					downloadRequest = new UnityWebRequest (indexObj.url, UnityWebRequest.kHttpVerbGET);
					downloadRequest.downloadHandler = new DownloadHandlerBuffer ();
					downloadRequest.timeout = RequestTimeout;
					downloadRequest.SendWebRequest ();
				}
				else
				{
					Debug.Log ("The online toy database is up to date.");
				}
			}
		}

		private static string GetCacheHash ()
		{
			if (!File.Exists (cachePath))
			{
				return null;
			}

			try
			{
				// Computes the MD5 of the whole file and turns it into hex with HexUtils, for
				// comparison with the index's md5.
				using (MD5 md5Instance = MD5.Create ())
				using (FileStream readStream = File.OpenRead (cachePath))
				{
					byte[] hash = md5Instance.ComputeHash (readStream);
					return HexUtils.BytesToHex (hash);
				}
			}
			catch (Exception e)
			{
				Debug.LogException (e);
				return null;
			}
		}

		private static void CreateCacheFile (byte[] fileContents)
		{
			try
			{
				// Exceptions are only logged; successfulDownload stays false and hasLoadedDatabase
				// keeps its value.
				string cacheDirectory = Path.GetDirectoryName(cachePath);

				if (!Directory.Exists (cacheDirectory))
				{
					Directory.CreateDirectory (cacheDirectory);
				}

				File.WriteAllBytes (cachePath, fileContents);
				successfulDownload = true;
				hasLoadedDatabase = false;
			}
			catch (Exception e)
			{
				Debug.LogException (e);
			}
		}

		private static void LoadDatabase ()
		{
			// Set before the try, so a failed load is not retried until another download clears
			// it, and collections keep their previous value.
			hasLoadedDatabase = true;

			try
			{
				if (File.Exists (cachePath))
				{
					using (var db = new SQLiteDatabase (cachePath, false))
					{
						var toyTypes = db.QueryMultiple<int> ("SELECT DISTINCT `toy_type` FROM `toy` ORDER BY `toy_type`;");
						CodeCollection[] loaded = new CodeCollection[toyTypes.Length];

						for (int i = 0; i < toyTypes.Length; i++)
						{
							ToyType toyType = (ToyType)toyTypes [i];
							// Each type's codes are stored as Base32 strings and decoded with
							// ToyDatabase.StringToCode32.
							string[] encodedToyCodes = db.QueryMultiple<string>(string.Format("SELECT `code` FROM `toy` WHERE `toy_type` = {0};", (int)toyType));
							uint[] codes = ConvertToyCodes (encodedToyCodes);
							loaded [i] = new CodeCollection (toyType, codes);
						}

						// Published only when complete, so a search never sees a half-filled array.
						collections = loaded;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException (e);
			}
		}

		private static uint[] ConvertToyCodes (string[] toyCodes)
		{
			uint[] codes = new uint[toyCodes.Length];

			for (int i = 0; i < toyCodes.Length; i++)
			{
				codes[i] = ToyDatabase.StringToCode32 (toyCodes[i]);
			}

			// Sorting is what makes the Array.BinarySearch in ContainsCode valid.
			Array.Sort (codes);
			return codes;
		}

#endregion
	}
}
