/*
 * Resolves 32-bit toy codes to toy types and converts codes to and from Base32 strings. GetToy
 * caches results under a lock. On a cache miss it searches debug registrations first, then
 * OnlineToyDatabase, then a compressed offline chunk loaded from Unity Resources. Only one offline
 * chunk is kept in memory at a time, and it is replaced when a code falls in a different chunk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Toys.Internal;
using Ionic.Zlib;

namespace Toys
{
	[Preserve]
	public static class ToyDatabase
	{
		#region Internal

		private static object syncObject = new object ();

		private static Dictionary<uint, ToyType> cache = new Dictionary<uint, ToyType>();
		private static Dictionary<uint, ToyType> debugToys = new Dictionary<uint, ToyType>();

		private static string binaryDirPath = "OfflineToyDatabase";
		private static int currentChunkIndex = -1;
		private static MemoryStream currentChunkStream = null;

		public static string Code32ToString (uint code, bool limitSix)
		{
			// BitConverter produces the bytes in the machine's byte order before Base32 encoding.
			return Base32.GetStringFromBase32 (BitConverter.GetBytes(code), limitSix);
		}

		public static uint StringToCode32 (string encodedCode)
		{
			Byte[] bytes = Base32.GetBytesFromBase32 (encodedCode);
			// Only the first four decoded bytes form the code; longer results are truncated.
			int length = UnityEngine.Mathf.Min(4, bytes.Length);
			var buffer = new byte[length];
			for (int i = 0; i < length; i++)
			{
				buffer [i] = bytes [i];
			}
			return BitConverter.ToUInt32 (buffer, 0);
		}

		[Preserve]
		public static ToyType GetToy (string code)
		{
			// Codes given as strings are always looked up in legacy mode.
			return GetToy (StringToCode32 (code), true);
		}

		[Preserve]
		public static ToyType GetToy (uint code, bool legacy = false, bool ignoreCache = false)
		{
			lock (syncObject)
			{
				// Legacy lookups clear the top two bits; the cache is read and written under the
				// same code.
				if (legacy)
				{
					code = code & 0x3FFFFFFFu;
				}

				// Misses are cached as UNDEFINED too. A debug toy or download added later is
				// therefore seen for that code only with ignoreCache, which also refreshes the
				// cache entry.
				if (cache.ContainsKey (code) && !ignoreCache)
				{
					return cache [code];
				}

				ToyType resultType = ToyType.UNDEFINED;
				
				SearchToy (code, legacy, out resultType);
				
				cache [code] = resultType;
				
				return resultType;
			}
		}

		private static bool SearchToy (string toyCode, out ToyType toyType)
		{
			return SearchToy (StringToCode32 (toyCode), true, out toyType);
		}
		
		private static bool SearchToy (uint toyCode, bool legacy, out ToyType toyType)
		{
			// Debug toys are kept and looked up by their low 30 bits.
			if (debugToys.TryGetValue (toyCode & 0x3FFFFFFFu, out toyType))
			{
				return true;
			}

			if (OnlineToyDatabase.SearchToy(toyCode, legacy, out toyType))
			{
				return true;
			}
			
			toyType = ToyType.UNDEFINED;
			
			// Bits 20 to 27 choose the chunk: code 0x12345678 gives 0x23, which is 35, so the
			// chunk loaded is toys_35.
			byte chunkIndex = (byte)((toyCode >> 20) & 0xFF);
			
			LoadBinaryChunk (chunkIndex);
			
			bool found = false;
			
			if (currentChunkStream != null)
			{
				byte[] lengthBuffer = new byte[4];
				// The first four bytes come before the deflate data and are skipped. The reader
				// then sees an Int32 type count and, for each type, a type byte, a count byte of
				// at most 255, and that many UInt32 codes.
				currentChunkStream.Seek (0, SeekOrigin.Begin);
				currentChunkStream.Read (lengthBuffer, 0, 4);

				// The final true leaves the cached MemoryStream open, so later lookups can rewind
				// and reuse it.
				using (DeflateStream decompressStream = new DeflateStream(currentChunkStream, CompressionMode.Decompress, CompressionLevel.BestCompression, true))
				{
					using (var reader = new BinaryReader (decompressStream))
					{
						int typesCount = reader.ReadInt32 ();
						
						for (int i = 0; i < typesCount; i++)
						{
							ToyType currentType = (ToyType)reader.ReadByte ();
							int codesInChunk = reader.ReadByte ();
							
							for (int j = 0; j < codesInChunk; j++)
							{
								uint readCode = reader.ReadUInt32 ();
								
								if (legacy)
								{
									readCode = readCode & 0x3FFFFFFFu;
								}
								
								if (readCode == toyCode)
								{
									found = true;
									toyType = currentType;
									break;
								}
							}
							
							if (found) { break; }
						}
					}
				}
			}
			
			return found;
		}

		private static void LoadBinaryChunk (byte chunkIndex)
		{
			// A missing asset still records the index with a null stream, so later lookups in that
			// chunk skip the search without trying to load it again.
			if (currentChunkIndex != chunkIndex)
			{
				if (currentChunkStream != null)
				{
					currentChunkStream.Close ();
					currentChunkStream.Dispose ();
					currentChunkStream = null;
				}
				
				currentChunkIndex = chunkIndex;
				
				string chunkName = string.Format ("toys_{0}", currentChunkIndex);
				
				UnityEngine.TextAsset chunkFile = UnityEngine.Resources.Load (binaryDirPath + "/" + chunkName) as UnityEngine.TextAsset;
				
				if (chunkFile != null)
				{
					currentChunkStream = new MemoryStream (chunkFile.bytes);
					UnityEngine.Resources.UnloadAsset (chunkFile);
				}
				else
				{
					UnityEngine.Debug.LogWarning("Unable to find offline binary toy database chunk index " + chunkIndex);
				}
			}
		}

		internal static bool RegisterDebugToy (ToyType toyType, string toyCode)
		{
			uint code = StringToCode32 (toyCode);
			return RegisterDebugToy (toyType, code);
		}

		internal static bool RegisterDebugToy (ToyType toyType, uint toyCode)
		{
			// The first registration for a code (its low 30 bits) wins; later ones return false.
			toyCode = toyCode & 0x3FFFFFFFu;
			if (!debugToys.ContainsKey (toyCode))
			{
				debugToys.Add (toyCode, toyType);
				return true;
			}
			return false;
		}

		#endregion
	}
}
