/*
 * Reads CIP payload fields in order with one cursor over RawData that moves forward after each
 * read of a byte, a byte run, a 16, 32 or 64-bit unsigned integer, or a length-prefixed string.
 * BigEndian sets the byte order of integers, and StringEncoding picks the string layout, of which
 * only STRING2 is decoded. Callers supply RawData through a constructor or the property, then call
 * the reads in the order the fields appear in the message. Reset rewinds the cursor to re-read the
 * same buffer, and assigning RawData does not move the cursor.
 */
using System;
using System.Text;

namespace TELVEVIO.Protocol.CIP
{
    public enum CIP_STRING_ENCODING
    {
        STRING,
        STRING2,
        STRINGN,
        SHORT_STRING
    }
    public class CIPStreamReader
    {
        /// <summary>
        /// Index of the next unread byte in RawData; each read moves it past what it consumed.
        /// </summary>
        private int position;
        public CIPStreamReader()
        {
            RawData = null;
            position = 0;
            BigEndian = false;
            StringEncoding = CIP_STRING_ENCODING.STRING2;
        }
        public CIPStreamReader(byte[] buffer)
        {
            RawData = buffer;
            position = 0;
            BigEndian = false;
            StringEncoding = CIP_STRING_ENCODING.STRING2;
        }
        public CIPStreamReader(byte[] buffer, bool bigendian)
        {
            RawData = buffer;
            position = 0;
            BigEndian = bigendian;
            StringEncoding = CIP_STRING_ENCODING.STRING2;
        }
        /// <summary>
        /// Throws IndexOutOfRangeException when the cursor is at or past the end, and the cursor
        /// does not move.
        /// </summary>
        public byte ReadByte()
        {
            byte v;
            v = RawData[position];
            position++;
            return v;
        }
        /// <summary>
        /// Returns at most the bytes that remain: with 10 bytes and position 8, ReadBytes(5)
        /// returns 2 bytes and leaves position at 10. It throws when no bytes remain, so a read
        /// that ends exactly at the buffer end succeeds but the next one fails.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            byte[] v=null;
            if (RawData.Length > position)
            {
                if (count > (RawData.Length - position)) count = RawData.Length-position;
                v = new byte[count];
                Buffer.BlockCopy(RawData, position, v, 0, count);
                position += count;
            }
            else throw new IndexOutOfRangeException();
            return v;
        }
        /// <summary>
        /// For bytes 0x12 0x34, little-endian gives 0x3412 and big-endian gives 0x1234. When fewer
        /// than 2 bytes remain, indexing throws before the cursor moves, so a failed read leaves
        /// position unchanged.
        /// </summary>
        public UInt16 ReadUInt16()
        {
            byte[] bytes = new byte[2];
            UInt16 v;
            if (BigEndian)
            {
                bytes[1] = RawData[position];
                bytes[0] = RawData[position + 1];
            }
            else
            {
                bytes[0] = RawData[position];
                bytes[1] = RawData[position + 1];
            }
            v = BitConverter.ToUInt16(bytes, 0);
            position += 2;
            return v;
        }
        /// <summary>
        /// Same scheme as ReadUInt16 over 4 bytes. In big-endian mode the first byte becomes the
        /// most significant.
        /// </summary>
        public UInt32 ReadUInt32()
        {
            byte[] bytes = new byte[4];
            UInt32 v;
            if (BigEndian)
            {
                bytes[3] = RawData[position];
                bytes[2] = RawData[position + 1];
                bytes[1] = RawData[position + 2];
                bytes[0] = RawData[position + 3];
            }
            else
            {
                bytes[0] = RawData[position];
                bytes[1] = RawData[position + 1];
                bytes[2] = RawData[position + 2];
                bytes[3] = RawData[position + 3];
            }
            v = BitConverter.ToUInt32(bytes, 0);
            position += 4;
            return v;
        }
        /// <summary>
        /// Same scheme over 8 bytes. The cursor moves only after all 8 indexes succeed.
        /// </summary>
        public UInt64 ReadUInt64()
        {
            byte[] bytes = new byte[8];
            UInt64 v;
            if (BigEndian)
            {
                bytes[7] = RawData[position];
                bytes[6] = RawData[position + 1];
                bytes[5] = RawData[position + 2];
                bytes[4] = RawData[position + 3];
                bytes[3] = RawData[position + 4];
                bytes[2] = RawData[position + 5];
                bytes[1] = RawData[position + 6];
                bytes[0] = RawData[position + 7];
            }
            else
            {
                bytes[0] = RawData[position];
                bytes[1] = RawData[position + 1];
                bytes[2] = RawData[position + 2];
                bytes[3] = RawData[position + 3];
                bytes[4] = RawData[position + 4];
                bytes[5] = RawData[position + 5];
                bytes[6] = RawData[position + 6];
                bytes[7] = RawData[position + 7];
            }
            v = BitConverter.ToUInt64(bytes, 0);
            position += 8;
            return v;
        }
        /// <summary>
        /// Only STRING2 is decoded: a UInt16 character count followed by count*2 bytes of UTF-16LE.
        /// Example: count 3 consumes 2+6 bytes. A zero count consumes 2 bytes and gives an
        /// empty string.
        /// </summary>
        public string ReadString()
        {
            string s=null;
            if (StringEncoding == CIP_STRING_ENCODING.STRING2)
            {
                // The length prefix follows BigEndian, but the characters are always decoded as
                // little-endian UTF-16.
                UInt16 length=this.ReadUInt16();
                if (length == 0) return string.Empty;
                Encoding iso = Encoding.Unicode;
                byte[] buff = new byte[length*2];
                // Buffer.BlockCopy throws if fewer than length*2 bytes remain. The cursor stays
                // just past the length prefix in that case.
                Buffer.BlockCopy(RawData, position, buff, 0, length * 2);
                s = iso.GetString(buff);
                position+=length*2;
            }
            else throw new NotImplementedException();
            return s;
        }
        public void Reset()
        {
            position = 0;
        }
        public byte[] RawData { get; set; }
        public bool BigEndian { get; set; }
        public CIP_STRING_ENCODING StringEncoding { get; set; }
    }
}
