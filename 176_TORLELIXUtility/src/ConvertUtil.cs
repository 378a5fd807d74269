using System;
using System.Collections.Generic;
using System.Globalization;

namespace TORLELIX.Utility
{
    /// <summary>
    /// Conversions of the text values found in definitions and arguments.
    /// </summary>
    public static class ConvertUtil
    {
        /// <summary>
        /// Parses a decimal number; text that is not a number gives 0.
        /// </summary>
        public static int IntParse(string value)
        {
            int result;
            return StringToNumber(value, out result) ? result : 0;
        }

        /// <summary>
        /// Parses decimal text or hexadecimal text with a "0x" prefix.
        /// </summary>
        public static bool StringToNumber(string value, out int result)
        {
            result = 0;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            string text = value.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
            }
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Byte form of StringToNumber; the value is left as it was when the text is no byte.
        /// </summary>
        public static bool StringToNumber(string value, ref byte result)
        {
            int number;
            if (StringToNumber(value, out number) && number >= byte.MinValue && number <= byte.MaxValue)
            {
                result = (byte)number;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits comma-separated "true"/"false" text into values; unreadable entries take the default.
        /// </summary>
        public static List<bool> ConvertStringToBools(string value, bool defaultValue)
        {
            List<bool> result = new List<bool>();
            if (string.IsNullOrWhiteSpace(value))
            {
                return result;
            }
            foreach (string part in value.Split(','))
            {
                bool b;
                result.Add(bool.TryParse(part.Trim(), out b) ? b : defaultValue);
            }
            return result;
        }

        /// <summary>
        /// High byte first.
        /// </summary>
        public static byte[] ToBigEndianBytes(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)(value & 0xFF) };
        }
    }
}
