/*
 * Reinterprets the raw bits of a float as a 32-bit integer and of a double as a 64-bit integer,
 * and back again. It writes one field of an explicit-layout struct and reads the other field that
 * shares offset 0, so no numeric rounding happens: 1.0f gives 0x3F800000.
 */
namespace ElnoVan
{
	using System;
	using System.Runtime.InteropServices;

	public static class BitConvert
	{
		/// <summary>
		/// Both fields start at byte 0, so they occupy the same four bytes.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		private struct UIntFloat
		{
			[FieldOffset(0)]
			public uint Integer;
			[FieldOffset(0)]
			public float Float;
		}

		[CLSCompliant(false)]
		public static uint ToUInt32(float value)
		{
			UIntFloat uf = default(UIntFloat);
			uf.Float = value;
			return uf.Integer;
		}

		[CLSCompliant(false)]
		public static float ToSingle(uint value)
		{
			UIntFloat uf = default(UIntFloat);
			uf.Integer = value;
			return uf.Float;
		}

		public static int ToInt32(float value)
		{
			UIntFloat uf = default(UIntFloat);
			uf.Float = value;
			// In the default unchecked context the cast keeps all 32 bits, so a negative float
			// such as -1.0f yields a negative int.
			return (int)uf.Integer;
		}

		public static float ToSingle(int value)
		{
			UIntFloat uf = default(UIntFloat);
			uf.Integer = (uint)value;
			return uf.Float;
		}

		[StructLayout(LayoutKind.Explicit)]
		private struct ULongDouble
		{
			[FieldOffset(0)]
			public ulong Long;
			[FieldOffset(0)]
			public double Double;
		}

		[CLSCompliant(false)]
		public static ulong ToUInt64(double value)
		{
			ULongDouble ld = default(ULongDouble);
			ld.Double = value;
			return ld.Long;
		}

		[CLSCompliant(false)]
		public static double ToDouble(ulong value)
		{
			ULongDouble ld = default(ULongDouble);
			ld.Long = value;
			return ld.Double;
		}

		public static long ToInt64(double value)
		{
			ULongDouble ld = default(ULongDouble);
			ld.Double = value;
			return (long)ld.Long;
		}

		public static double ToDouble(long value)
		{
			ULongDouble ld = default(ULongDouble);
			ld.Long = (ulong)value;
			return ld.Double;
		}
	}
}
