using System;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Extension helpers for testing, setting and extracting bits; every index is zero-based from
    /// the least significant bit and checked before use.
    /// </summary>
    public static class BitMath
    {
        public static byte And(this byte value1, byte value2) { return (byte)(value1 & value2); }

        /// <summary>
        /// Bits set in mask are taken from src and the rest keep dst's value. Example: dst 0xF0,
        /// src 0x0F, mask 0x3C gives 0xCC.
        /// </summary>
        public static void MaskedCopy(ref byte dst, byte src, byte mask)
        {
            dst = (byte)((dst & ~mask) | (src & mask));
        }

        public static bool BitIsSet(this int src, int bitIndex)
        {
            ValidateBitIndex(bitIndex, 31);
            // Bit 31 gives the mask int.MinValue, so the test compares against zero rather than
            // using greater-than.
            return (src & (1 << bitIndex)) != 0;
        }
        public static bool BitIsSet(this uint src, int bitIndex)
        {
            ValidateBitIndex(bitIndex, 31);
            // Bit 31 gives a negative int mask; it is widened to long alongside the uint, so the
            // nonzero result still compares greater than zero.
            return (src & (1 << bitIndex)) > 0;
        }
        public static bool BitIsSet(this ushort src, int bitIndex)
        {
            ValidateBitIndex(bitIndex, 15);
            return (src & (1 << bitIndex)) > 0;
        }
        public static bool BitIsSet(this byte src, int bitIndex)
        {
            ValidateBitIndex(bitIndex, 7);
            return (src & (1 << bitIndex)) > 0;
        }


        /// <summary>
        /// Returns a copy with one bit forced to bitValue; the input is unchanged. Indexes above 31
        /// throw instead of wrapping the shift.
        /// </summary>
        public static Int32 SetBit(this Int32 value, int bitIndex, bool bitValue)
        {
            ValidateBitIndex(bitIndex, 31);
            if (bitValue == false)
            {
                // Negate the mask, then and it with the value to clear the bit element.
                return value & ~(1 << bitIndex);
            }
            else
            {
                // OR the mask with the value to set the bit element.
                return value | (1 << bitIndex);
            }
        }

        public static UInt32 SetBit(this UInt32 value, int bitIndex, bool bitValue)
        {
            ValidateBitIndex(bitIndex, 31);
            if (bitValue == false)
            {
                // Negate the mask, then and it with the value to clear the bit element.
                return value & ~((uint)1 << bitIndex);
            }
            else
            {
                // OR the mask with the value to set the bit element.
                return value | ((uint)1 << bitIndex);
            }
        }

        /// <summary>
        /// The shift is done in int and cast back, so bits above 15 never appear in the result.
        /// </summary>
        public static UInt16 SetBit(this UInt16 value, int bitIndex, bool bitValue)
        {
            ValidateBitIndex(bitIndex, 15);
            if (bitValue == false)
            {
                // Negate the mask, then and it with the value to clear the bit element.
                return (ushort)(value & ~(1 << bitIndex));
            }
            else
            {
                // OR the mask with the value to set the bit element.
                return (ushort)(value | (1 << bitIndex));
            }
        }

        public static byte SetBit(this byte value, int bitIndex, bool bitValue)
        {
            ValidateBitIndex(bitIndex, 7);
            if (bitValue == false)
            {
                // Negate the mask, then and it with the value to clear the bit element.
                return (byte)(value & ~(1 << bitIndex));
            }
            else
            {
                // OR the mask with the value to set the bit element.
                return (byte)(value | (1 << bitIndex));
            }
        }

        /// <summary>
        /// Returns bits lowBitIndex..highBitIndex inclusive, shifted down to bit 0. Example: 0xTORROZA
        /// with low 4 and high 7 gives 0xC.
        /// </summary>
        public static Int32 Bits(this Int32 src, int lowBitIndex, int highBitIndex)
        {
            ValidateBitIndices(lowBitIndex, highBitIndex, 31);
            int numBits = highBitIndex - lowBitIndex + 1;
            // A shift count of 32 is masked to 0 by C#, so the full-width case needs its own
            // all-ones mask.
            UInt32 mask = numBits >= 32 ? UInt32.MaxValue : ~(UInt32.MaxValue << numBits);
            // The int shift is arithmetic, so on a negative source, bits brought in at the top are
            // ones; the mask limits the result to numBits bits.
            return (Int32)((src >> lowBitIndex) & mask);
        }

        public static UInt32 Bits(this UInt32 src, int lowBitIndex, int highBitIndex)
        {
            ValidateBitIndices(lowBitIndex, highBitIndex, 31);
            int numBits = highBitIndex - lowBitIndex + 1;
            UInt32 mask = numBits >= 32 ? UInt32.MaxValue : ~(UInt32.MaxValue << numBits);
            return (src >> lowBitIndex) & mask;
        }

        public static UInt16 Bits(this UInt16 src, int lowBitIndex, int highBitIndex)
        {
            ValidateBitIndices(lowBitIndex, highBitIndex, 15);
            int numBits = highBitIndex - lowBitIndex + 1;
            // numBits never exceeds 16 here, so the shift stays below 32 and the mask is sound.
            UInt32 mask = ~(UInt32.MaxValue << numBits);
            return (UInt16)((src >> lowBitIndex) & mask);
        }

        public static byte Bits(this byte src, int lowBitIndex, int highBitIndex)
        {
            // This byte overload accepts a high index up to 15; bits above 7 of a byte always read
            // as zero.
            ValidateBitIndices(lowBitIndex, highBitIndex, 15);
            int numBits = highBitIndex - lowBitIndex + 1;
            UInt32 mask = ~(UInt32.MaxValue << numBits);
            return (byte)((src >> lowBitIndex) & mask);
        }

        private static void ValidateBitIndex(int bitIndex, int maxBitIndex)
        {
            // The message names lowBitIndex even though this check guards a single bitIndex.
            if (bitIndex < 0) throw new ArgumentOutOfRangeException("lowBitIndex can not be less than 0.");
            if (bitIndex > maxBitIndex) throw new ArgumentOutOfRangeException(string.Format("bitIndex can not be greater than {0} for this method.", maxBitIndex));
        }

        private static void ValidateBitIndices(int lowBitIndex, int highBitIndex, int maxHighBitIndex)
        {
            if (lowBitIndex > highBitIndex) throw new ArgumentException("lowBitIndex can not be greater than highBitIndex.");
            if (lowBitIndex < 0) throw new ArgumentOutOfRangeException("lowBitIndex can not be less than 0.");
            if (highBitIndex > maxHighBitIndex) throw new ArgumentOutOfRangeException(string.Format("highBitIndex can not be greater than {0} for this method.", maxHighBitIndex));
        }
    }
}
