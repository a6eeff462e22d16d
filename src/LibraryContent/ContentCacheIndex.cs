using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LibraryContent {
	/// <summary>
	/// The in-memory index of the content cache: one entry per cached asset file version, with
	/// the stored file's relative path, size, CRC-32 and last use. Every change marks the index
	/// as modified, so the storage knows to save it.
	/// </summary>
	internal class ContentCacheIndex {
		private const int FormatVersion = 1;

		/// <summary>
		/// One cached asset file version. Several entries share a CachePath when the same ID and
		/// CRC were committed under different versions.
		/// </summary>
		internal class IndexedFileInformation {
			private ContentCacheIndex owner;
			private DateTime usedTime;

			public int FileID { get; private set; }
			public int Version { get; private set; }
			public string CachePath { get; private set; }
			public long FileSize { get; private set; }
			public uint Crc { get; private set; }

			/// <summary>The last use (UTC); setting it marks the index as modified.</summary>
			public DateTime UsedTime {
				get { return usedTime; }
				set {
					usedTime = value;
					owner.HasBeenModified = true;
				}
			}

			public IndexedFileInformation (ContentCacheIndex owner, int fileID, string cachePath, long fileSize, int version, uint crc, DateTime usedTime) {
				this.owner = owner;
				this.FileID = fileID;
				this.CachePath = cachePath;
				this.FileSize = fileSize;
				this.Version = version;
				this.Crc = crc;
				this.usedTime = usedTime;
			}
		}

		private List<IndexedFileInformation> files = new List<IndexedFileInformation>();

		/// <value>Whether the index changed since it was loaded or saved.</value>
		public bool HasBeenModified { get; set; }

		/// <summary>Writes the index as bytes that LoadFromData reads back.</summary>
		public byte[] Serialize () {
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream)) {
				writer.Write(FormatVersion);
				writer.Write(files.Count);
				foreach (var file in files) {
					writer.Write(file.FileID);
					writer.Write(file.Version);
					writer.Write(file.Crc);
					writer.Write(file.FileSize);
					writer.Write(file.CachePath);
					writer.Write(file.UsedTime.ToBinary());
				}
				writer.Flush();
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Replaces the entries with those in data; false, with the index left empty, when data is
		/// null or not an index.
		/// </summary>
		public bool LoadFromData (byte[] data) {
			files.Clear();
			if (data == null) { return false; }

			try {
				using (var reader = new BinaryReader(new MemoryStream(data))) {
					if (reader.ReadInt32() != FormatVersion) { return false; }
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++) {
						int fileID = reader.ReadInt32();
						int version = reader.ReadInt32();
						uint crc = reader.ReadUInt32();
						long fileSize = reader.ReadInt64();
						string cachePath = reader.ReadString();
						DateTime usedTime = DateTime.FromBinary(reader.ReadInt64());
						files.Add(new IndexedFileInformation(this, fileID, cachePath, fileSize, version, crc, usedTime));
					}
				}
			} catch (Exception) {
				files.Clear();
				return false;
			}

			HasBeenModified = false;
			return true;
		}

		public bool Contains (int fileID) {
			return files.Exists(f => f.FileID == fileID);
		}

		public bool Contains (int fileID, int version) {
			return GetFile(fileID, version) != null;
		}

		public bool Contains (int fileID, uint crc) {
			return files.Exists(f => f.FileID == fileID && f.Crc == crc);
		}

		public void AddFile (int fileID, string cachePath, long fileSize, int version, uint crc, DateTime usedTime) {
			files.Add(new IndexedFileInformation(this, fileID, cachePath, fileSize, version, crc, usedTime));
			HasBeenModified = true;
		}

		/// <summary>A copy of the list of all entries.</summary>
		public List<IndexedFileInformation> GetAllFiles () {
			return new List<IndexedFileInformation>(files);
		}

		/// <summary>A copy of the list of the ID's entries, so the index may change while it is walked.</summary>
		public List<IndexedFileInformation> GetFiles (int fileID) {
			return files.FindAll(f => f.FileID == fileID);
		}

		public IndexedFileInformation GetFile (int fileID, int version) {
			return files.Find(f => f.FileID == fileID && f.Version == version);
		}

		/// <summary>The ID's entry with the highest version, or null.</summary>
		public IndexedFileInformation GetLatestVersionFile (int fileID) {
			IndexedFileInformation latest = null;
			foreach (var file in files) {
				if (file.FileID == fileID && (latest == null || file.Version > latest.Version)) {
					latest = file;
				}
			}
			return latest;
		}

		public void RemoveFile (IndexedFileInformation file) {
			if (files.Remove(file)) { HasBeenModified = true; }
		}

		/// <summary>Removes every entry stored at the cache path.</summary>
		public void RemoveFile (string cachePath) {
			if (files.RemoveAll(f => f.CachePath == cachePath) > 0) { HasBeenModified = true; }
		}

		public void Clear () {
			files.Clear();
			HasBeenModified = true;
		}

		/// <summary>The bytes the stored files take, counting a shared path once.</summary>
		public long UsedStorageSize () {
			long size = 0;
			var paths = new HashSet<string>();
			foreach (var file in files) {
				if (paths.Add(file.CachePath)) { size += file.FileSize; }
			}
			return size;
		}

		/// <summary>The entries in eviction order: least recently used first.</summary>
		public static List<IndexedFileInformation> SortFilesForEviction (List<IndexedFileInformation> files) {
			return files.OrderBy(f => f.UsedTime).ToList();
		}
	}
}
