using System.Text;

namespace ElnoVan
{
    /// <summary>
    /// Establishes a text encoding mechanism that can support either UCS2 or any single
    /// byte encoding where the characters defined in one code page can also be stored
    /// in just one byte as is really common for data communication
    /// </summary>
    public abstract class OtherEncoding : Encoding
    {
        /// <summary>
        /// Shared instance of the UCS2 encoding
        /// </summary>
        public static OtherEncoding UCS2 { get; private set; }

        /// <summary>
        /// Gets a shared instance of the WestEurope encoding (which is a subset of Unicode only valid
        /// for WestEurope languages)
        /// </summary>
        public static OtherEncoding WestEurope { get; private set; }

        /// <summary>
        /// The character used when an object can't be encoded
        /// </summary>
        protected static char UnknownChar { get; private set; }

        /// <summary>
        /// UnknownChar is assigned before the instances are created so the encoders can use it.
        /// </summary>
        static OtherEncoding()
        {
            UnknownChar = '?';
            UCS2 = new Ucs2Encoding();
            WestEurope = new WestEuropeEncoding();
        }

        /// <summary>
        /// Checks if a given character array can be encoded using this encoding
        /// </summary>
        /// <param name="chars">The characters to encode</param>
        /// <param name="index">The index of the first entry to check</param>
        /// <param name="count">The number of entries to check</param>
        /// <returns>True if this encoding can be used with those characters, false if not</returns>
        /// <remarks>This can be useful for checking if data should be left as UCS2 or attempt to be encoded
        /// for more efficient transmission using the one byte per symbol schemes</remarks>
        public abstract bool MeetsEncoding(char[] chars, int index, int count);

        /// <summary>
        /// Checks if a string can be encoded by this encoding
        /// </summary>
        /// <param name="value">The string to encode</param>
        /// <returns>True if this encoding can be used with that string, false if not</returns>
        /// <remarks>This can be useful for checking if data should be left as UCS2 or attempt to be encoded
        /// for more efficient transmission using the one byte per symbol schemes</remarks>
        public virtual bool MeetsEncoding(string value)
        {
            // Throws if value is null, because ToCharArray is called on it.
            return MeetsEncoding(value.ToCharArray(), 0, value.Length);
        }

        /// <summary>
        /// Checks if a given byte array can be decoded using this encoding. Technically
        /// since all of the encodings are sure to accept any byte value, this is entirely
        /// unneccessary except to provide compatibility with the character version
        /// </summary>
        /// <param name="data">The data to check</param>
        /// <param name="index">The index of the first entry to check</param>
        /// <param name="count">The number of entries to check</param>
        /// <returns>True if this encoding can be used with those characters, false if not</returns>
        public abstract bool MeetsEncoding(byte[] data, int index, int count);
    }

    /// <summary>
    /// Custom UCS2 encoding that can handle instances where Surrogate pairs are split
    /// within the string. This can be the result of simple Mid operations on fixed width
    /// strings
    /// </summary>
    class Ucs2Encoding : OtherEncoding
    {
        /// <summary>
        /// When overridden in a derived class, calculates the number of bytes produced by encoding a set of characters from the specified character array.
        /// </summary>
        /// <param name="chars">The character array containing the set of characters to encode.</param>
        /// <param name="index">The index of the first character to encode.</param>
        /// <param name="count">The number of characters to encode.</param>
        /// <returns>The number of bytes produced by encoding the specified characters.</returns>
        public override int GetByteCount(char[] chars, int index, int count)
        {
            // Every UTF-16 code unit becomes exactly two bytes, including a surrogate that is
            // replaced by UnknownChar.
            return count * 2;
        }

        /// <summary>
        /// When overridden in a derived class, encodes a set of characters from the specified character array into the specified byte array.
        /// </summary>
        /// <param name="chars">The character array containing the characters to encode.</param>
        /// <param name="charIndex">The index of the first character to encode.</param>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <param name="data">The byte array to contain the resulting sequence of bytes.</param>
        /// <param name="byteIndex">The index at which to start writing the resulting sequence of bytes.</param>
        /// <returns>The actual number of bytes written into bytes.</returns>
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] data, int byteIndex)
        {
            // byteIndex is moved back by one so the pre-increment writes start at the caller's
            // index.
            int charEndIndex = charIndex + charCount;
            byteIndex--;
            char c;
            for (int i = charIndex; i < charEndIndex; i++)
            {
                c = chars[i];
                // A mask of 0xF800 equal to 0xD800 catches any surrogate in D800 to DFFF. A lone
                // half of a pair cannot be written as UCS2, so it becomes UnknownChar.
                if ((c & 0xF800) == 0xD800)
                    c = UnknownChar;
                // Bytes are written little-endian, low byte first; 'A' (0x0041) becomes 41 00.
                data[++byteIndex] = (byte)c;
                data[++byteIndex] = (byte)(c >> 8);
            }
            
            return charCount * 2;
        }

        /// <summary>
        /// When overridden in a derived class, calculates the number of characters resulting from decoding a sequence of bytes from the specified byte array.
        /// </summary>
        /// <param name="data">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="index">The index of the first byte to decode.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <returns>
        /// The number of characters produced by decoding the specified sequence of bytes.
        /// </returns>
        public override int GetCharCount(byte[] data, int index, int count)
        {
            // A trailing odd byte is ignored; 5 bytes decode to 2 characters.
            return count / 2;
        }

        /// <summary>
        /// When overridden in a derived class, decodes a sequence of bytes from the specified byte array into the specified character array.
        /// </summary>
        /// <param name="data">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="byteIndex">The index of the first byte to decode.</param>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <param name="chars">The character array to contain the resulting set of characters.</param>
        /// <param name="charIndex">The index at which to start writing the resulting set of characters.</param>
        /// <returns>
        /// The actual number of characters written into chars.
        /// </returns>
        public override int GetChars(byte[] data, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            // The end is set one byte short so the loop never reads a high byte past the range,
            // which also drops any trailing odd byte.
            int endIndex = byteIndex + byteCount - 1;
            charIndex--;
            for (int i = byteIndex; i < endIndex; i += 2)
            {
                // The high byte is tested because, in little-endian order, it carries the
                // surrogate range D8 to DF.
                if ((data[i + 1] & 0xF8) == 0xD8)
                    chars[++charIndex] = UnknownChar;
                else
                    chars[++charIndex] = (char)(data[i] | data[i + 1] << 8);
            }
            return byteCount / 2;
        }

        /// <summary>
        /// When overridden in a derived class, calculates the maximum number of bytes produced by encoding the specified number of characters.
        /// </summary>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <returns>
        /// The maximum number of bytes produced by encoding the specified number of characters.
        /// </returns>
        public override int GetMaxByteCount(int charCount)
        {
            return charCount * 2;
        }

        /// <summary>
        /// When overridden in a derived class, calculates the maximum number of characters produced by decoding the specified number of bytes.
        /// </summary>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <returns>
        /// The maximum number of characters produced by decoding the specified number of bytes.
        /// </returns>
        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount / 2;
        }

        /// <summary>
        /// Overridden to verify that the contents of the array contain the proper UCS2 sequencing
        /// </summary>
        /// <param name="chars">The characters to encode</param>
        /// <param name="index">The index of the first entry to check</param>
        /// <param name="count">The number of entries to check</param>
        /// <returns>True if this encoding can be used with those characters, false if not</returns>
        public override bool MeetsEncoding(char[] chars, int index, int count)
        {
            // count becomes the exclusive end index of the range to check.
            count += index;
            for (int i = index; i < count; i++)
                if ((chars[i] & 0xF800) == 0xD800)
                    return false;

            return true;
        }

        /// <summary>
        /// Checks if a given byte array can be decoded using this encoding.
        /// </summary>
        /// <param name="data">The data to check</param>
        /// <param name="index">The index of the first entry to check</param>
        /// <param name="count">The number of entries to check</param>
        /// <returns>True if this encoding can be used with those characters, false if not</returns>
        public override bool MeetsEncoding(byte[] data, int index, int count)
        {
            // Same end adjustment as in GetChars, so data[i + 1] stays inside the range.
            count += index - 1;
            for (int i = index; i < count; i += 2)
                if ((data[i + 1] & 0xF8) == 0xD8)
                    return false;

            return true;
        }
    }

    /// <summary>
    /// Custom WestEurope single byte encoding
    /// </summary>
    class WestEuropeEncoding : OtherEncoding
    {
        /// <summary>
        /// This internal encoding is used to do the actual conversions between a
        /// WestEurope byte stream and unicode characters
        /// </summary>
        private Encoding m_westEuropeEncoding = Encoding.GetEncoding(28591);

        /// <summary>
        /// Overridden to check if the characters can be represented in a byte each
        /// </summary>
        /// <param name="chars">The characters to encode</param>
        /// <param name="index">The index of the first entry to check</param>
        /// <param name="count">The number of entries to check</param>
        /// <returns>True if this encoding can be used with those characters, false if not</returns>
        public override bool MeetsEncoding(char[] chars, int index, int count)
        {
            count += index;
            for (int i = index; i < count; i++)
                if ((chars[i] & 0xFF00) != 0)
                    return false;

            return true;
        }

        /// <summary>
        /// Checks if a given byte array can be decoded using this encoding.
        /// </summary>
        /// <param name="data">The data to check</param>
        /// <param name="index">The index of the first entry to check</param>
        /// <param name="count">The number of entries to check</param>
        /// <returns>True if this encoding can be used with those characters, false if not</returns>
        public override bool MeetsEncoding(byte[] data, int index, int count)
        {
            // Every byte value maps to a character, so any data can be decoded.
            return true;
        }

        /// <summary>
        /// When overridden in a derived class, calculates the number of bytes produced by encoding a set of characters from the specified character array.
        /// </summary>
        /// <param name="chars">The character array containing the set of characters to encode.</param>
        /// <param name="index">The index of the first character to encode.</param>
        /// <param name="count">The number of characters to encode.</param>
        /// <returns>The number of bytes produced by encoding the specified characters.</returns>
        public override int GetByteCount(char[] chars, int index, int count)
        {
            return m_westEuropeEncoding.GetByteCount(chars, index, count);
        }

        /// <summary>
        /// When overridden in a derived class, encodes a set of characters from the specified character array into the specified byte array.
        /// </summary>
        /// <param name="chars">The character array containing the characters to encode.</param>
        /// <param name="charIndex">The index of the first character to encode.</param>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <param name="data">The byte array to contain the resulting sequence of bytes.</param>
        /// <param name="byteIndex">The index at which to start writing the resulting sequence of bytes.</param>
        /// <returns>The actual number of bytes written into bytes.</returns>
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] data, int byteIndex)
        {
            return m_westEuropeEncoding.GetBytes(chars, charIndex, charCount, data, byteIndex);
        }

        /// <summary>
        /// When overridden in a derived class, calculates the number of characters resulting from decoding a sequence of bytes from the specified byte array.
        /// </summary>
        /// <param name="data">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="index">The index of the first byte to decode.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <returns>
        /// The number of characters produced by decoding the specified sequence of bytes.
        /// </returns>
        public override int GetCharCount(byte[] data, int index, int count)
        {
            return m_westEuropeEncoding.GetCharCount(data, index, count);
        }

        /// <summary>
        /// When overridden in a derived class, decodes a sequence of bytes from the specified byte array into the specified character array.
        /// </summary>
        /// <param name="data">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="byteIndex">The index of the first byte to decode.</param>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <param name="chars">The character array to contain the resulting set of characters.</param>
        /// <param name="charIndex">The index at which to start writing the resulting set of characters.</param>
        /// <returns>
        /// The actual number of characters written into chars.
        /// </returns>
        public override int GetChars(byte[] data, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            return m_westEuropeEncoding.GetChars(data, byteIndex, byteCount, chars, charIndex);
        }

        /// <summary>
        /// When overridden in a derived class, calculates the maximum number of bytes produced by encoding the specified number of characters.
        /// </summary>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <returns>
        /// The maximum number of bytes produced by encoding the specified number of characters.
        /// </returns>
        public override int GetMaxByteCount(int charCount)
        {
            return m_westEuropeEncoding.GetMaxByteCount(charCount);
        }

        /// <summary>
        /// When overridden in a derived class, calculates the maximum number of characters produced by decoding the specified number of bytes.
        /// </summary>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <returns>
        /// The maximum number of characters produced by decoding the specified number of bytes.
        /// </returns>
        public override int GetMaxCharCount(int byteCount)
        {
            return m_westEuropeEncoding.GetMaxCharCount(byteCount);
        }
    }
}
