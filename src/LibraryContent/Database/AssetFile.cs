namespace LibraryContent.Database
{
	/// <summary>
	/// A downloadable file of content: its ID, its version and the CRC-32 of its bytes.
	/// </summary>
	public class AssetFile
	{
		private int id;
		private int version;
		private uint crc;

		/// <summary>The asset file ID.</summary>
		public int ID { get { return id; } }

		/// <summary>The version of the file; a new version replaces the bytes of the same ID.</summary>
		public int Version { get { return version; } }

		/// <summary>The CRC-32 of the file's bytes.</summary>
		public uint CRC { get { return crc; } }

		public AssetFile(int id, int version, uint crc)
		{
			this.id = id;
			this.version = version;
			this.crc = crc;
		}
	}
}
