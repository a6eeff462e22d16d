using System;
using System.IO;
using UnityEngine;

namespace LibraryContent {
	/// <summary>
	/// The ContentCache is a centerpiece of the Content load and
	/// playback framework that allows for controling and managing
	/// downloaded content files.
	/// </summary>
	/// <remarks>
	/// Since the ContentCache interacts with the local file system
	/// on the device, it should be used sparsely and only in
	/// situations where you have initially configured the cache.
	/// </remarks>

	public sealed class ContentCache {
		private	const string StorageLocation		= "Cache/Content";
		private const string AndroidJarPathPrefix	= "jar:";

		internal const string BundledContentFileDirectory		= "BundledAssetFiles";
		internal const string BundledContentFileNameFormat		= "{0}_{1}.data";

		/// <summary>
		/// Each ContentCache owns its own storage object, built with a fixed relative location
		/// below the persistent data folder.
		/// </summary>
		private ContentCacheStorage storage = new ContentCacheStorage(StorageLocation);

		/// <value>Maximum number of bytes to consume in the Content Cache.</value>
		public long CacheSizeLimit {
			get { return storage.StorageSizeLimit; }
			set { storage.StorageSizeLimit = value; }
		}

		// Internal constructor.
		internal ContentCache () {}

		/// <summary>Initialize the underlying content storage</summary>
		/// <remarks>
		/// To allow for more explicit control of the initialization
		/// process/order, the Initialization of the content storage
		/// is left to the library consumer.
		/// </remarks>

		public void InitializeStorage () {
			// Once Initialize has run, any status except StatusUnknown counts as initialized, so a
			// failed initialization is not retried.
			if (this.storage.IsInitialized) { return; }

			ContentCacheStorage.IOStatus status = this.storage.Initialize();
			if (status != ContentCacheStorage.IOStatus.StatusOK) {
				Debug.LogFormat("ContentCache: Couldn't initialize content storage ({0}).", status);
			}
		}

		/// <summary>Check if an asset is available in the cache.</summary>
		/// <remarks>
		/// Checks if an asset file is available in the cache. It also
		/// checking for a application bundled version of the asset.
		/// </remarks>
		public bool AssetIsAvailable (Database.AssetFile assetFile) {
			if (assetFile == null) { throw new System.ArgumentNullException("assetFile"); }

			// First, test if we have an bundled file version available.
			if (this.AssetFileAvailableLocally(assetFile)) {
				return true;
			}
			
			// ... then, test if we have it in the cache.
			if (!storage.IsAvailable) { return false; }
			return storage.HasFileForAsset(assetFile.ID, assetFile.Version);
		}

		/// <summary>Add an asset file object to the cache.</summary>
		public bool AddAssetFile (Database.AssetFile assetFile, string filePath, bool verifyIntegrity = false) {
			if (assetFile == null) { throw new System.ArgumentNullException("assetFile"); }
			if (!storage.IsAvailable) { return false; }

			// Checking the CRC is optional. Without the check, a corrupt file is stored with
			// whatever CRC it actually has.
			if (verifyIntegrity) {
				uint fileCrc = Utils.CRC.ComputeFileCRC32(filePath);

				if (fileCrc != assetFile.CRC) {
					Debug.LogErrorFormat("The downloaded asset file {0} (version {1}) does not have a matching CRC ({2} != {3}).", assetFile.ID, assetFile.Version, fileCrc, assetFile.CRC);
					return false;
				}
			}
			
			storage.Commit(filePath, assetFile.ID, assetFile.Version);
			// Saved at once: at the next start, files missing from the saved index are deleted.
			storage.SavePersistentIndex();

			// True only means the CRC check passed and Commit was called. Commit can still fail on
			// space or IO, and it reports that only in the log.
			return true;
		}

		/// <summary>Add an asset file object to the cache.</summary>
		public bool AddAssetFile (Database.AssetFile assetFile, byte[] fileData, bool verifyIntegrity = false) {
			if (assetFile == null) { throw new System.ArgumentNullException("assetFile"); }
			if (!storage.IsAvailable) { return false; }

			if (verifyIntegrity) {
				uint fileCrc = Utils.CRC.ComputeCRC32(fileData);

				if (fileCrc != assetFile.CRC) {
					Debug.LogErrorFormat("The downloaded asset file {0} (version {1}) does not have a matching CRC ({2} != {3}).", assetFile.ID, assetFile.Version, fileCrc, assetFile.CRC);
					return false;
				}
			}
			
			storage.Commit(fileData, assetFile.ID, assetFile.Version);
			storage.SavePersistentIndex();

			return true;
		}

		/// <summary>Returns the file path of a content asset file.</summary>
		public string GetAssetFile (Database.AssetFile assetFile, bool updateUsedTime = false) {
			// Find path for asset file and return path.
			if (assetFile == null) { throw new System.ArgumentNullException("assetFile"); }
			string filePath = null;

			// If we have a bundled file version, return the local file path.
			if (this.AssetFileAvailableLocally(assetFile)) {
				filePath = GetLocallyBundledAssetFilePath(assetFile);
			}
			
			// If we have a cached file version, return the local file path.
			if (storage.IsAvailable && storage.HasFileForAsset(assetFile.ID, assetFile.Version)) {
				filePath = storage.GetFile(assetFile.ID, assetFile.Version, updateUsedTime);
			}

			return filePath;
		}

		/// <summary>Evict an asset file from the cache.</summary>
		public void EvictAssetFile (Database.AssetFile assetFile) {
			// Evict any asset file from the cache if found.
			if (assetFile == null) { throw new System.ArgumentNullException("assetFile"); }
			if (!storage.IsAvailable) { return; }

			// Evicts every cached version of the asset ID, not only assetFile.Version. Bundled
			// copies are not affected.
			storage.Evict(assetFile.ID);
		}

		/// <summary>Evict all data from the cache.</summary>
		public void Purge () {
			// Remove all data from the cache.

			if (!storage.IsAvailable) { return; }
				
			storage.Purge();
		}

		/// <summary>Save an index of the cache contents.</summary>
		public void SaveIndex () {
			// HMMM: This is a very weak exposure of this methodology to the
			// outside of the library since the way we want to think about it
			// would be to just call "SaveIndexIfDirty" on all events
			// that would affect the state of the index. However, after quite
			// a bit of thinking on this, we decided to let the library consumer
			// do this "as often as suitable" since it will cast a potential
			// performance hit on the system, and this way, we allow for more
			// optimizations than deciding on when to save.
			// AddAssetFile saves it too, since a file missing from the saved index
			// is deleted at the next start.

			if (!storage.IsAvailable) { return; }

			storage.SavePersistentIndex();
		}

		private bool AssetFileAvailableLocally (Database.AssetFile assetFile) {
			if (assetFile == null) { throw new System.ArgumentNullException("assetFile"); }

			string localFilePath = ContentCache.GetLocallyBundledAssetFilePath(assetFile);

			// Because on Android, the files are located in the APK archive which we have to access
			// using the Java Asset Manager object, we need to check for the existence of the
			// file in a different way.
			if (Application.platform == RuntimePlatform.Android && localFilePath.StartsWith(ContentCache.AndroidJarPathPrefix)) {
				return CalmAndroid.AndroidAssets.FileExists(localFilePath);
			}

			return File.Exists(localFilePath);
		}

		private static string GetLocallyBundledAssetFilePath (Database.AssetFile assetFile) {
			// Create full path to local file.			
			if (assetFile == null) { throw new System.ArgumentNullException("assetFile"); }

			var directory = Path.Combine(Application.streamingAssetsPath, ContentCache.BundledContentFileDirectory);
			// For example, ID 12 and version 3 give the file name "12_3.data".
			var fileName = string.Format(ContentCache.BundledContentFileNameFormat, assetFile.ID, assetFile.Version);

			return Path.Combine(directory, fileName);
		}
	}
}
