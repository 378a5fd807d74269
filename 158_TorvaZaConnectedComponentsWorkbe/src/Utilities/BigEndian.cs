namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
	using System;

	/// <summary>
	/// Reverses byte order; each swap is its own inverse, so it converts both to and from
	/// big-endian.
	/// </summary>
	public class BigEndian
	{
	
		/// <summary>
		/// Initializes the <see cref="BigEndian"/> class.
		/// </summary>
		static BigEndian()
		{
			
		}
	
		/// <summary>
		/// Swaps the int16. 
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns></returns>
		public static short SwapInt16(short v)
		{ 
			// Masking after the arithmetic shift drops the copied sign bits: 0x1234 gives 0x3412.
			return (short) (((v & 0xff) << 8) | ((v >> 8) & 0xff)); 
		}

		/// <summary>
		/// Swaps the U int16. 
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns></returns>
		public static ushort SwapUInt16(ushort v)
		{ 
			return (ushort) (((v & 0xff) << 8) | ((v >> 8) & 0xff)); 
		}

		/// <summary>
		/// Swaps the int32. 
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns></returns>
		public static int SwapInt32(int v)	
		{
			// Swaps the bytes in each half, then exchanges the halves: 0x12345678 gives
			// 0x78563412. The 0xffff masks stop a negative short from spreading sign bits.
			return (BigEndian.SwapInt16((short)v) & 0xffff) << 0x10 | (BigEndian.SwapInt16((short)(v >> 0x10)) & 0xffff);
		}

		/// <summary>
		/// Swaps the U int32. 
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns></returns>
		public static uint SwapUInt32(uint v)
		{
			return (uint) ((BigEndian.SwapUInt16((ushort)v) & 0xffff) << 0x10) | (BigEndian.SwapUInt16((ushort)(v >> 0x10)) & 0xffffu);
		}

		/// <summary>
		/// Swaps the int64. 
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns></returns>
		public static long SwapInt64(long v)
		{
			// Uses the same halving pattern with 32-bit halves, and the masks block sign
			// extension.
			return (BigEndian.SwapInt32((int)v) & 0xffffffffL) << 0x20 | (BigEndian.SwapInt32((int)(v >> 0x20)) & 0xffffffffL);
		}

		/// <summary>
		/// Swaps the U int64. 
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns></returns>
		public static ulong SwapUInt64(ulong v)
		{
			return ((ulong) ((BigEndian.SwapUInt32((uint)v) & 0xffffffffL) << 0x20)) | (BigEndian.SwapUInt32((uint)(v >> 0x20)) & 0xffffffffUL);
		}

		/// <summary>
		/// Swaps the single. 
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns></returns>
		public static float SwapSingle(float v)		
		{
			// Reverses the raw bytes because BitConverter has no byte swap for float; the swapped
			// bytes may not form the same number.
			byte[] vArray = BitConverter.GetBytes(v);
			byte[] array = new byte[vArray.Length];
			int i = vArray.Length;
			while (i > 0)
			{
				array[i - 1] = vArray[vArray.Length - i];
				i--;
			}
			return BitConverter.ToSingle(array, 0);
		}
	}
}
