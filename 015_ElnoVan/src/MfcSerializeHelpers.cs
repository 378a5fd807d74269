namespace ElnoVan
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Reads and writes strings as the drive files' streams hold them. A BSTR is stored as a
    /// 32-bit byte count followed by that many bytes (UTF-16 text for a string). A CString is
    /// stored as MFC's CArchive writes it: a length prefix that grows from one byte to two, four
    /// or eight, after an optional 0xFF 0xFFFE marker for UTF-16 text.
    /// </summary>
    public static class MfcSerializeHelpers
    {
        public static string ReadBstr(this BinaryReader reader)
        {
            return Encoding.Unicode.GetString(ReadBstrAsByteArray(reader));
        }

        public static byte[] ReadBstrAsByteArray(this BinaryReader reader)
        {
            int length = reader.ReadInt32();
            byte[] bytes = reader.ReadBytes(length);
            if (bytes.Length != length)
                throw new EndOfStreamException();
            return bytes;
        }

        public static void WriteBstr(BinaryWriter writer, string text)
        {
            WriteByteArrayAsBstr(writer, Encoding.Unicode.GetBytes(text ?? string.Empty));
        }

        public static void WriteByteArrayAsBstr(BinaryWriter writer, byte[] bytes)
        {
            if (bytes == null)
                bytes = new byte[0];
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        public static string ReadCString(BinaryReader reader)
        {
            bool unicode = false;
            ulong length = reader.ReadByte();
            if (length == 0xFF)
            {
                length = reader.ReadUInt16();
                if (length == 0xFFFE)
                {
                    unicode = true;
                    length = reader.ReadByte();
                    if (length == 0xFF)
                        length = reader.ReadUInt16();
                }
                if (length == 0xFFFF)
                {
                    length = reader.ReadUInt32();
                    if (length == 0xFFFFFFFF)
                        length = reader.ReadUInt64();
                }
            }
            int byteCount = checked((int)length * (unicode ? 2 : 1));
            byte[] bytes = reader.ReadBytes(byteCount);
            if (bytes.Length != byteCount)
                throw new EndOfStreamException();
            return unicode ? Encoding.Unicode.GetString(bytes) : Encoding.Default.GetString(bytes);
        }
    }
}
