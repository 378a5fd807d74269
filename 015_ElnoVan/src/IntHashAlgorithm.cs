/*
 * Computes a 32-bit table-driven CRC over bytes and returns it as an int. Every overload ends in
 * the IList<byte> version: ints become their BitConverter bytes, and objects become the bytes of
 * their GetHashCode values. The static constructor fills the 256-entry table that this version
 * reads.
 */
namespace ElnoVan
{
	#region Using Directives

	using System;
	using System.Collections.Generic;

	#endregion

	public static class IntHashAlgorithm
	{
		private const int PolynomialWidth = 32;
		private const int Polynomial = 0x04C11DB7;
		public const int DefaultInitValue = 0;
		private const bool ReflectInput = true;
		private const uint XorToOutput = 0xffffffff;

		private static int[] s_crcTable;

		#region static IntHashAlgorithm()...

		static IntHashAlgorithm()
		{
			s_crcTable = new int[256];

			int tableEntry;
			int bitReverser;

			// widthMask is the top bit, 1 << 31, tested before each shift.
			int widthMask = BitMask(PolynomialWidth - 1);
			for (int dividend = 0; dividend < s_crcTable.Length; dividend++)
			{
				bitReverser = dividend;
				// Each index is bit-reversed first and the result is reversed back, which builds
				// the table for the reflected, low-bit-first form.
				bitReverser = Reflect(bitReverser, 8);

				tableEntry = bitReverser << (PolynomialWidth - 8);
				for (int remainder = 0; remainder < 8; remainder++)
				{
					if ((tableEntry & widthMask) != 0)
					{
						tableEntry = (tableEntry << 1) ^ Polynomial;
					}
					else
					{
						tableEntry <<= 1;
					}
				}
				tableEntry = Reflect(tableEntry, PolynomialWidth);
				s_crcTable[dividend] = tableEntry & MakeMask(PolynomialWidth);
			}
		}

		#endregion

		public static int GetHashCode(params byte[] data)
		{
			return GetHashCode(data, 0);
		}

		public static int GetHashCode(System.Collections.Generic.IList<byte> data)
		{
			return GetHashCode(data, 0);
		}

		public static int GetHashCode(byte[] data, int initValue)
		{
			return GetHashCode((System.Collections.Generic.IList<byte>)data, initValue);
		}

		public static int GetHashCode(IList<byte> data, int initValue)
		{
			// Empty data with initValue 0 starts at 0xffffffff and ends at 0xffffffff ^ -1 = 0.
			var output = (uint)(initValue ^ XorToOutput);

			for (int index = 0; index < data.Count; index++)
			{
				// The low byte of the running value, mixed with the next input byte, picks the
				// table entry; the rest of the value is shifted down by 8.
				output = (uint)(s_crcTable[(output ^ data[index]) & 0xff] ^ ((output >> 8) & 0xffffff));
			}

			return ((int)output ^ -1);
		}

		public static int GetHashCode(params int[] values)
		{
			return GetHashCode(values, 0);
		}

		public static int GetHashCode(int[] values, int initValue)
		{
			var data = new List<byte>(values.Length * 4);

			foreach (var value in values)
			{
				// The bytes follow the machine's byte order.
				data.AddRange(BitConverter.GetBytes(value));
			}

			return GetHashCode(data, initValue);
		}

		public static int GetHashCode(params object[] objects)
		{
			return GetHashCode(objects, 0);
		}

		public static int GetHashCode(object[] objects, int initValue)
		{
			var data = new List<byte>(objects.Length * 4);

			foreach (var value in objects)
			{
				// Null entries add no bytes, so {null, x} hashes the same as {x}.
				if (ReferenceEquals(value, null) == false)
				{
					data.AddRange(BitConverter.GetBytes(value.GetHashCode()));
				}
			}

			return GetHashCode(data, initValue);
		}

		static int BitMask(int x)
		{
			return 1 << x;
		}

		static int Reflect(int value, int width)
		{
			int tmp = value;
			// Reverses the low width bits and keeps the higher bits; Reflect(1, 8) is 128.
			for (int bitIndex = 0; bitIndex < width; bitIndex++)
			{
				if ((tmp & 1) != 0)
					value = value | BitMask(width - 1 - bitIndex);
				else
					value = value & ~(BitMask(width - 1 - bitIndex));
				tmp >>= 1;
			}

			return value;
		}

		static int MakeMask(int orders)
		{
			return (int)((((1L << (orders - 1)) - 1L) << 1) | 1L);
		}
	}
}
