using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using HexUtils = Utils.HexUtils;
using HashUtils = Utils.HashUtils;

namespace LibraryContent {
	/// <summary>
	/// Keeps content files under a hashed path below the persistent data folder, with an index file
	/// that maps each stored file to its asset ID, version, CRC32, size and last use. Every public
	/// member except the constructor needs Initialize to have returned StatusOK first, and returns
	/// early otherwise.
	/// </summary>
	internal class ContentCacheStorage {
		public enum IOStatus {
			StatusUnknown = 0,
			StatusMissing,
			StatusNoReadAccess,
			StatusNoWriteAccess,
			StatusOK
		}

		private static string IndexFile						= "index.dat";
		private string storageLocation						= "Cache/Content";
		/// <summary>
		/// 1024 * 1024 * 256 = 268435456 bytes. Setting StorageSizeLimit evicts at once down to the
		/// new limit.
		/// </summary>
		private long storageSizeLimit						= 1024 * 1024 * 256;			// 256 MB.

		private IOStatus status;
		private ContentCacheIndex index;

		private string CacheStoragePath {
			get { return Path.GetFullPath(Path.Combine(Application.persistentDataPath, storageLocation)); }
		}

		private string IndexFilePath {
			get { return Path.Combine(CacheStoragePath, ContentCacheStorage.IndexFile); }
		}

		public IOStatus Status {
			get { return this.status; }
		}

		public bool IsInitialized {
			get { return (this.Status != IOStatus.StatusUnknown); }
		}

		public bool IsAvailable {
			get { return (this.status == IOStatus.StatusOK); }
		}

		public long StorageSizeLimit {
			get { return storageSizeLimit; }
			set {
				storageSizeLimit = value;
				// Lowering the limit below current use evicts the difference right away; raising
				// it evicts nothing. Before initialization there is no index, and the limit is
				// only kept.
				if (this.IsAvailable) { EvictForStorageSize(value); }
			}
		}
			
		public ContentCacheStorage (string storageLocation) {
			this.storageLocation = storageLocation;
		}

		/// <summary>
		/// Writes, reads back and deletes a probe file, so a folder that exists but cannot be
		/// written or read is reported as such and not as OK.
		/// </summary>
		private IOStatus TestStorageLocationIO () {
			// Test that we can access the storage location.
			string storagePath = CacheStoragePath;
			if (!Directory.Exists(storagePath)) { return IOStatus.StatusMissing; }

			// Test that we have read and write access
			// to the data currently in storage.
			string ioTestPath = Path.Combine(storagePath, "CACHE_IO_TEST");

			try {
				File.WriteAllText(ioTestPath, "IO_TEST");
			} catch (Exception e) {
				Debug.LogError("Cache: Exception testing IO write.");
                Debug.LogException(e);
				return IOStatus.StatusNoWriteAccess;
			}

			try {
				string readStr = File.ReadAllText(ioTestPath);
				File.Delete(ioTestPath);

				// A read that succeeds but returns other text is still treated as no read access.
				if (!String.Equals("IO_TEST", readStr)) { 
					return IOStatus.StatusNoReadAccess; 
				}
			} catch (Exception e) {
				Debug.LogError("Cache: Exception testing IO read.");
                Debug.LogException(e);
				return IOStatus.StatusNoReadAccess;
			}

			return IOStatus.StatusOK;
		}

		/// <summary>
		/// Makes the index and the folder agree both ways: entries whose file is gone or has a
		/// wrong CRC32 leave the index, and files that no index entry points to are deleted from
		/// disk. The index file itself is taken off the deletion list first, so it survives.
		/// </summary>
		private void FileIndexIntegrityCheck () {
			// File index integrity check between cache and file directory.

			// Gather up all the files for removal, like a game of UNDO!
			List<string> diskFiles = new List<string>(Directory.GetFiles(CacheStoragePath, "*", SearchOption.AllDirectories));
			diskFiles.Remove(this.IndexFilePath);

			// Iterate all indexed files, removing them from the removal
			// list if they're present and valid on disk and queue up the
			// files that fail the check for removal from the index.
			List<ContentCacheIndex.IndexedFileInformation> filesToRemove = new List<ContentCacheIndex.IndexedFileInformation>();

			foreach (var file in this.index.GetAllFiles()) {
				string diskFile = Path.Combine(CacheStoragePath, file.CachePath);

				bool fileExists = File.Exists(diskFile);
				bool crcMatches = false;

				if (fileExists) {
					// Every indexed file is read in full to compute its CRC32, so this costs time
					// in proportion to the cache size.
					crcMatches = (Utils.CRC.ComputeFileCRC32(diskFile) == file.Crc);
				}

				if (fileExists && crcMatches) {
					// The path is built the same way as the paths returned by Directory.GetFiles;
					// if the two spellings differed, a valid file would stay on the deletion list
					// and be deleted.
					diskFiles.Remove(diskFile);
				} else {
					Debug.LogFormat("Cache: File integrity check failed {0}.", diskFile);
					filesToRemove.Add(file);
				}
			}

			// Remove the indexed files in the list.
			for (int i = 0; i < filesToRemove.Count; i++) {
				this.index.RemoveFile(filesToRemove[i]);
			}

			// Clear out the removal list.
			filesToRemove.Clear();

			// Remove all the remaining files as they have no corresponding entry
			// in the index file and are unusable for us.
			for (int i = 0; i < diskFiles.Count; i++) {
				Debug.LogFormat("Cache: Deleting file {0} because it's not indexed.", diskFiles[i]);
				try {
					File.Delete(diskFiles[i]);
				} catch (Exception e) {
					Debug.LogErrorFormat("Cache: Couldn't delete file {0}.", diskFiles[i]);
					Debug.LogException(e);
				}
			}
		}

		/// <summary>
		/// Evicts in the order given by SortFilesForEviction until at least evictSize bytes are
		/// freed, so it may free more. For example, with files of 40, 30 and 50 bytes and evictSize
		/// 60, the first two go, which frees 70.
		/// </summary>
		private long EvictSizeInBytes (long evictSize) {
			// Sort content for eviction.
			List<ContentCacheIndex.IndexedFileInformation> files = ContentCacheIndex.SortFilesForEviction(this.index.GetAllFiles());

			// Evict files from list until we've evicted evictSize bytes.
			List<string> removeFiles = new List<string>();
			long evictedBytes = 0;

			foreach (var file in files) {
				// Several index entries can share one CachePath when the same ID and CRC were
				// committed under different versions. Each path is counted and deleted once.
				if (!removeFiles.Contains(file.CachePath)) {
					Debug.LogFormat("Cache: Evicting file {0} of size {1} ({2}).", file.CachePath, file.FileSize, file.UsedTime);
					removeFiles.Add(file.CachePath);
					evictedBytes += file.FileSize;
				}

				// We've evicted enough, stop eviction.
				if (evictedBytes >= evictSize) { break; }
			}

			// Remove the files from disk and then the index.
			for (int i = 0; i < removeFiles.Count; i++) {
				string fileName = removeFiles[i];
				string path = Path.Combine(CacheStoragePath, fileName);

				try {
					File.Delete(path);
				} catch (Exception e) {
					Debug.LogErrorFormat("Cache: Error deleting {0}.", path);
					Debug.LogException(e);
					// On the first failed delete it stops and returns 0. Files deleted before the
					// failure are already gone from disk and the index, so the return value
					// understates what was freed.
					return 0;
				}

				// Only remove from index if deletion from disk was successful.
				this.index.RemoveFile(fileName);
			}

			return evictedBytes;
		}

		private void EvictForStorageSize (long maxStorageSize) {
			long currentUsedStorage = this.index.UsedStorageSize();
		
			if (currentUsedStorage > maxStorageSize) {
				EvictSizeInBytes(currentUsedStorage - maxStorageSize);
			}
		}

		private bool EnsureStorageSpaceForFile (long fileSize) {
			// Determine if the fileSize will fit without
			// eviction adhering to the storageSizeLimit. If not,
			// we do a eviction on the actual available free
			// storage space that might be less than the "limit".

			long usedStorage = this.index.UsedStorageSize();
			long availableSpace = this.storageSizeLimit - usedStorage;

			if (fileSize > availableSpace) {
				// For example, with a limit of 100, 80 used and a 30-byte file, availableSpace is
				// 20 and spaceNeeded is 10.
				long spaceNeeded = fileSize - availableSpace;

				// If we can't enough spare space, after performing a full "clean", 
				// return false because the file won't fit anyway even if we clean out
				// everything.
				if (spaceNeeded > usedStorage) {
					return false;
				}

				// Evict exactly the amount needed to fit the new file.
				EvictSizeInBytes(spaceNeeded);
				return true;
			}

			// File will fit without eviction operation.
			return true;
		}

		private static void CreateDirectoryForFile (string filePath) {
			string directory = Path.GetDirectoryName(filePath);

			if (!Directory.Exists(directory)) {
				Directory.CreateDirectory(directory);
			}
		}

		/// <summary>
		/// The relative path depends only on fileID and CRC, not on version, so versions with
		/// identical bytes share one stored file. The first two hex characters become a subfolder,
		/// which keeps the number of files in each folder smaller.
		/// </summary>
		private static string CreateRelativeIndexedFilePath (int fileID, uint crc) {
			// Make a string hash for the combination of fileID and crc.
			string hashStringRaw = String.Format("{0}-{1}", fileID, crc);

			byte[] hashBytes = HashUtils.ComputeSHA1(hashStringRaw, Encoding.UTF8);
			string hashString = HexUtils.BytesToHex(hashBytes);

			// Return the relative file path "<x>/<01ab...5d>".
			return Path.Combine(hashString.Substring(0, 2), hashString);
		}

		public IOStatus Initialize () {
			// Test if the storage location is accessible.
			this.status = TestStorageLocationIO();

			if (this.status == IOStatus.StatusMissing) {
				// Try and create directory.
				try {
					Directory.CreateDirectory(this.CacheStoragePath);
				} catch (Exception e) {
					// A failure to create the folder is reported as StatusNoReadAccess, because
					// there is no separate status for it.
					this.status = IOStatus.StatusNoReadAccess;

					Debug.LogErrorFormat("Cache: Exception creating cache directory {0}.", CacheStoragePath);
					Debug.LogException(e);

					return this.status;
				}

				// Test it again, should be fine at this point if the storage location has suitable permissions in place.
				this.status = TestStorageLocationIO();
			}

			// If the IO status of the storage location is OK, continue
			// with initialization of the cache storage.
			if (this.IsAvailable) {
				index = new ContentCacheIndex();

				// Read an possibly existing index file into memory.
				if (File.Exists(this.IndexFilePath)) {
					byte[] indexData = null;

					try {
						indexData = File.ReadAllBytes(this.IndexFilePath);
					} catch (Exception e) {
						Debug.LogErrorFormat("Cache: Couldn't read index file {0}.", this.IndexFilePath);
						Debug.LogException(e);
					}

					// When the read failed, indexData stays null and LoadFromData gets null;
					// whatever LoadFromData returns then decides whether the index is saved again
					// as empty.
					if (!index.LoadFromData(indexData)) {
						// Couldn't load the file index, create a new index, and write it.
                		index.HasBeenModified = true;
						SavePersistentIndex();
					}
				}

				// Check integrity of the index file.
				FileIndexIntegrityCheck();
			}

			return status;
		}

		public void SavePersistentIndex () {
			// Save the persistent file index.
			// The index file stores the mapping between the stored
			// files and their corresponding asset file ID and version.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return; 
			}

			if (!index.HasBeenModified) { 
				Debug.Log("Cache: The index had not been modified, so no need to re-save it.");
				return; 
			}

			try {
				// Ask the index to serialize into a byte stream.
				byte[] indexData = index.Serialize();

				// Write the index file binary to disk.
				File.WriteAllBytes(this.IndexFilePath, indexData);
				// The dirty flag is cleared only after a successful write, so a failed save is
				// tried again on the next call.
				index.HasBeenModified = false;
			} catch (Exception e) {
				Debug.LogErrorFormat("Cache: Couldn't write index file {0}.", this.IndexFilePath);
				Debug.LogException(e);
			}
		}

		public bool HasFileForAsset (int fileID) {
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return false; 
			}
			// Check if the asset file exists in storage.
			return this.index.Contains(fileID);
		}

		public bool HasFileForAsset (int fileID, int version) {
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return false; 
			}
			// Check if the asset file exists in storage.
			return this.index.Contains(fileID, version);
		}

		public void Commit (string originalFilePath, int fileID, int version) {
			// Commit an file to the content storage.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return; 
			}

			if (!File.Exists(originalFilePath)) { 
				Debug.LogErrorFormat("Cache: Commit asset file doesn't exist: {0}", originalFilePath);
				return; 
			}

			if (this.index.Contains(fileID, version)) {
				Debug.LogFormat("Cache: Commit asset file already in cache {0}.", fileID);
				return;
			}

			try {
				// The first way to check for an existing asset is by CRC32.
				// Perhaps we already have the file, just not with the wanted ID...?
				uint fileCrc = Utils.CRC.ComputeFileCRC32(originalFilePath);

				// Check for existence of the file before adding in.
				bool alreadyExistsOnDisk = this.index.Contains(fileID, fileCrc);

				long fileSize = (new FileInfo(originalFilePath)).Length;
				string indexedFilePath = CreateRelativeIndexedFilePath(fileID, fileCrc);

				// Only copy the file to disk if it is possible to ensure enough
				// free disk space. Otherwise "the cache" is kinda broken.
				if (!alreadyExistsOnDisk) {
					// Next up, test that we have der space for this countrey.
					if (!EnsureStorageSpaceForFile(fileSize)) {
						Debug.LogErrorFormat("Cache: Couldn't ensure storage space for asset file {0}.", fileID);
						return;
					}
						
					// Copy the file into the content storage.
					string destinationFile = Path.Combine(CacheStoragePath, indexedFilePath);

					// Create the directory for the file, if necessary, ignore errors.
					CreateDirectoryForFile(destinationFile);

					// File.Copy without overwrite throws if a file without an index entry already
					// sits at this path. The catch below then logs the error and adds no index
					// entry.
					File.Copy(originalFilePath, destinationFile);
				}

				// Index the file.
				index.AddFile(fileID, indexedFilePath, fileSize, version, fileCrc, System.DateTime.UtcNow);
			} catch (Exception e) {
				Debug.LogErrorFormat("Cache: Commit couldn't complete asset file {0}.", fileID);
				Debug.LogException(e);
			}
		}

		public void Commit (byte[] data, int fileID, int version) {
			// Commit an file to the content storage.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return; 
			}

			if (this.index.Contains(fileID, version)) {
				Debug.LogFormat("Cache: Commit file already in cache {0}.", fileID);
				return;
			}

			try {
				// Check for existence of the file before adding in.
				long fileSize = data.Length;
				uint fileCrc = Utils.CRC.ComputeCRC32(data);
				bool alreadyExistsOnDisk = this.index.Contains(fileID, fileCrc);

				string indexedFilePath = CreateRelativeIndexedFilePath(fileID, fileCrc);
				string destinationFile = Path.Combine(CacheStoragePath, indexedFilePath);

				// Only write to disk when the file isn't stored already.
				if (!alreadyExistsOnDisk) {
					// Next up, test that we have der space for this countrey.
					if (!EnsureStorageSpaceForFile(fileSize)) {
						Debug.LogErrorFormat("Cache: Couldn't ensure storage space for asset file {0}.", fileID);
						return;
					}
						
					// Create the directory for the file, if necessary, ignore errors.
					CreateDirectoryForFile(destinationFile);
					// WriteAllBytes overwrites any file already at the path.
					File.WriteAllBytes(destinationFile, data);
				}

				// Index the file.
				index.AddFile(fileID, indexedFilePath, fileSize, version, fileCrc, System.DateTime.UtcNow);
			} catch (Exception e) {
				Debug.LogErrorFormat("Cache: Commit couldn't complete asset file {0}.", fileID);
				Debug.LogException(e);
			}
		}

		public void Evict (int fileID) {
			// Evict a specific content file from storage.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return; 
			}

			// Check if the asset file exists in storage.
			if (!this.index.Contains(fileID)) {
				Debug.LogErrorFormat("Cache: Asset file not in index {0}.", fileID);
				return;
			}
		
			// Remove all forms of asset file.
			string cacheStoragePath = CacheStoragePath;
			// Removes every indexed version of the ID. A failed delete is logged, but the entry
			// still leaves the index; the file left behind is deleted by the next integrity check.
			IEnumerable<ContentCacheIndex.IndexedFileInformation> indexedFiles = this.index.GetFiles(fileID);

			if (indexedFiles != null) {
				// Remove all the files one by one.
				foreach (var file in indexedFiles) {
					try {
						File.Delete(Path.Combine(cacheStoragePath, file.CachePath));
					} catch (Exception e) {
						Debug.LogErrorFormat("Cache: Error evicting asset file {0}.", fileID);
						Debug.LogException(e);
					}

					this.index.RemoveFile(file);
				}
			}
		}

		public void Evict (int fileID, int version) {
			// Evict a specific content file from storage.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return; 
			}
			
			// Check if the asset file exists in storage.
			if (!this.index.Contains(fileID, version)) {
				Debug.LogErrorFormat("Cache: Asset file not in index {0}.", fileID);
				return;
			}
			
			// Remove the latest version of asset file.
			ContentCacheIndex.IndexedFileInformation indexedFile = index.GetFile(fileID, version);

			// Remove the file, unless another version with identical bytes shares its path.
			try {
				if (!this.index.GetAllFiles().Exists(f => f != indexedFile && f.CachePath == indexedFile.CachePath)) {
					File.Delete(Path.Combine(CacheStoragePath, indexedFile.CachePath));
				}
			} catch (Exception e) {
				Debug.LogErrorFormat("Cache: Error evicting asset file {0}.", fileID);
				Debug.LogException(e);
			}

			this.index.RemoveFile(indexedFile);
		}

		public void Purge () {
			// Evict all content and file data from storage.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return;
			}

			// Clearing the index first makes the integrity check treat every file on disk as
			// unindexed and delete it.
			this.index.Clear();
			FileIndexIntegrityCheck();
		}

		public string GetFile (int fileID, bool updateUsedTime = false) {
			// Get the file and path for the specified content.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return null;
			}

			string filePath = null;
			ContentCacheIndex.IndexedFileInformation indexedFile = index.GetLatestVersionFile(fileID);

			// If available, build full path to indexed file.
			if (indexedFile != null) {
				filePath = Path.Combine(CacheStoragePath, indexedFile.CachePath);

				if (updateUsedTime) {
					// Only the in-memory entry changes; the new time reaches disk only when the
					// index is next saved, and only if that change marks the index as modified.
					indexedFile.UsedTime = System.DateTime.UtcNow;
				}
			}

			return filePath;
		}

		public string GetFile (int fileID, int version, bool updateUsedTime = false) {
			// Get the file and path for the specified content.
			if (!this.IsAvailable) { 
				Debug.LogError("Cache: Not available.");
				return null;
			}

			ContentCacheIndex.IndexedFileInformation indexedFile = index.GetFile(fileID, version);
			if (indexedFile == null) { return null; }

			if (updateUsedTime) {
				indexedFile.UsedTime = System.DateTime.UtcNow;
			}

			return Path.Combine(CacheStoragePath, indexedFile.CachePath);
		}
	}
}
