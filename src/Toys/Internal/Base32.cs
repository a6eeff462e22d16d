/*
 * Converts between bytes and a 32-character alphabet, packing each byte's bits least-significant
 * first into 5-bit symbols whose values are their index in the alphabet; decoding reverses the
 * same bit order.
 */
using System;
using System.Text;


namespace Toys.Internal
{
	internal static class Base32
	{
		private const string BASE32_VALID_CHARS = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";

		internal static string GetStringFromBase32(byte[] bytes, bool stripEnd)
		{
			StringBuilder sb = new StringBuilder((int)Math.Ceiling(((double)bytes.Length * 8) / 5));

			byte lookup;
			int offset = 5;
			int location = 0;

			while (location < bytes.Length)
			{
				// offset minus 5 is the bit in bytes[location] where the next symbol starts; above
				// 8 the symbol spills into the next byte, and at exactly 8 it ends this byte.
				if (offset > 8)
				{
					lookup = (byte)(bytes[location++] >> offset - 5);
					if (location != bytes.Length)
					{
						lookup = (byte)(lookup | ((byte)(bytes[location] << (16 - offset)) >> 3));
					}
					else if (stripEnd)
					{
						// With stripEnd, the leftover top bits of the last byte are dropped: one
						// input byte then gives one symbol instead of two.
						break;
					}

					offset -= 3;
				}
				else if (offset == 8)
				{
					lookup = (byte)(bytes[location++] >> 3);
					offset -= 3;
				}
				else
				{
					lookup = (byte)(((byte)(bytes[location] << (8 - offset))) >> 3);
					offset += 5;
				}
				
				sb.Append(BASE32_VALID_CHARS[(int)lookup]);
			}

			return sb.ToString();
		}

		internal static bool IsValidBase32(string str)
		{
			foreach (char c in str)
			{
				if (BASE32_VALID_CHARS.IndexOf(c) == -1)
					return false;
			}
			return true;
		}

		internal static byte[] GetBytesFromBase32(string str)
		{
			byte[] bytes = new byte[(int)Math.Ceiling(((double)str.Length * 5) / 8)];

			// Fewer than 3 characters must still be at least 2, or str[1] throws. Their 10 bits
			// fill the first byte and the low 2 bits of the second.
			if (str.Length < 3)
			{
				int value = BASE32_VALID_CHARS.IndexOf(str[0]) | (BASE32_VALID_CHARS.IndexOf(str[1]) << 5);
				bytes[0] = (byte)value;
				bytes[1] = (byte)(value >> 8);

				return bytes;
			}

			int range = BASE32_VALID_CHARS.IndexOf(str[0]) | (BASE32_VALID_CHARS.IndexOf(str[1]) << 5);

			int bitsHeld = 10;

			int itemsProcessed = 2;

			// Each pass emits the low 8 bits of range and refills it with symbols until 8 bits are
			// held or input ends; for 3 symbols, byte 0 holds symbol 0 and the low 3 bits of
			// symbol 1, and byte 1 holds the remaining 7 bits.
			for (int j = 0; j < bytes.Length; j++)
			{
				bytes[j] = (byte)(range);

				range >>= 8;

				bitsHeld -= 8;

				for (; bitsHeld < 8 && itemsProcessed < str.Length; bitsHeld += 5)
				{
					range = (range) | (BASE32_VALID_CHARS.IndexOf(str[itemsProcessed++]) << bitsHeld);
				}
			}

			return bytes;
		}
	}
}
