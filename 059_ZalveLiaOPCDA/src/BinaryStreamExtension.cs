using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Despite their names, these helpers reverse the byte order on a little-endian host, so the
    /// data is read and written most significant byte first.
    /// </summary>
    public static class BinaryStreamExtension
    {
        /// <summary>
        /// 16-bit signed integer read in little Endian always de-reversed at the BinaryStream Read.
        /// Dotnet is little Endian. 
        /// SHORT = 16bit
        /// Read again the same value (not inverted) if the CPU is little Endian (non-dotnet)
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>SHORT - Signed result 16 bit</returns>
        public static Int16 ReadLittleEndianInt16(this System.IO.BinaryReader reader)
        {
            // BinaryReader always reads little-endian, so swapping the two bytes yields the
            // big-endian value: bytes 12 34 become 0x1234.
            Int16 valueinverted = reader.ReadInt16();
            Byte[] byteInverted = BitConverter.GetBytes(valueinverted);
            Byte[] byteNormal = new Byte[byteInverted.Length];
            byteNormal[0] = byteInverted[1];
            byteNormal[1] = byteInverted[0];
            return BitConverter.ToInt16(byteNormal, 0);
        }
        /// <summary>
        /// Unsigned 16-bit integer read in little Endian always de-reversed at the BinaryStream Read.
        /// Dotnet is little Endian. 
        /// WORD = UWORD =  16bit
        /// Read again the same value (not inverted) if the CPU is little Endian (non-dotnet)
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>WORD - Unsigned result 16 bit</returns>
        public static UInt16 ReadLittleEndianUInt16(this BinaryReader reader)
        {
            UInt16 valueinverted = reader.ReadUInt16();
            Byte[] byteInverted = BitConverter.GetBytes(valueinverted);
            Byte[] byteNormal = new Byte[byteInverted.Length];
            byteNormal[0] = byteInverted[1];
            byteNormal[1] = byteInverted[0];
            return BitConverter.ToUInt16(byteNormal, 0);
        }


        /// <summary>
        /// 32-bit Signed Integer read in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// "int" dotwnet or "longword" classic in Ladder or DINT in SML
        /// </summary>
        /// <param name="reader"></param>
        /// <returns> DINT 32bit Signed  </returns>
        public static Int32 ReadLittleEndianInt32(this BinaryReader reader)
        {
            // Full 4-byte reversal: bytes 01 02 03 04 become 0x01020304.
            Int32 valueinverted = reader.ReadInt32();
            Byte[] byteInverted = BitConverter.GetBytes(valueinverted);
            Byte[] byteNormal = new Byte[byteInverted.Length];
            byteNormal[0] = byteInverted[3];
            byteNormal[1] = byteInverted[2];
            byteNormal[2] = byteInverted[1];
            byteNormal[3] = byteInverted[0];
            return BitConverter.ToInt32(byteNormal, 0);
        }

        /// <summary>
        /// 32-bit Unsigned Integer read in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// "unit" in dotwnet or "dword" or "UDINT" in SML
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>DWORD 32bit Unsigned </returns>
        public static UInt32 ReadLittleEndianUInt32(this BinaryReader reader)
        {
            UInt32 valueinverted = reader.ReadUInt32();
            Byte[] byteInverted = BitConverter.GetBytes(valueinverted);
            Byte[] byteNormal = new Byte[byteInverted.Length];
            byteNormal[0] = byteInverted[3];
            byteNormal[1] = byteInverted[2];
            byteNormal[2] = byteInverted[1];
            byteNormal[3] = byteInverted[0];
            return BitConverter.ToUInt32(byteNormal, 0);
        }

        /// <summary>
        /// 64-bit Signed Integer read in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// UNOTE: LWORD and DWORD are same 64-bit in PLC-Win32
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>DWORD64 64bit Signed </returns>
        public static Int64 ReadLittleEndianInt64(this BinaryReader reader)
        {
            Int64 valueinverted = reader.ReadInt64();
            Byte[] byteInverted = BitConverter.GetBytes(valueinverted);
            Byte[] byteNormal = new Byte[byteInverted.Length];
            byteNormal[0] = byteInverted[7];
            byteNormal[1] = byteInverted[6];
            byteNormal[2] = byteInverted[5];
            byteNormal[3] = byteInverted[4];
            byteNormal[4] = byteInverted[3];
            byteNormal[5] = byteInverted[2];
            byteNormal[6] = byteInverted[1];
            byteNormal[7] = byteInverted[0];
            return BitConverter.ToInt64(byteNormal, 0);
        }

        /// <summary>
        /// 64-bit Unsigned Integer read in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// UNOTE: LWORD and DWORD are same 64-bit in PLC-Win32
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>DWORD64 64bit Unsigned </returns>
        public static UInt64 ReadLittleEndianUInt64(this BinaryReader reader)
        {
            UInt64 valueinverted = reader.ReadUInt64();
            Byte[] byteInverted = BitConverter.GetBytes(valueinverted);
            Byte[] byteNormal = new Byte[byteInverted.Length];
            byteNormal[0] = byteInverted[7];
            byteNormal[1] = byteInverted[6];
            byteNormal[2] = byteInverted[5];
            byteNormal[3] = byteInverted[4];
            byteNormal[4] = byteInverted[3];
            byteNormal[5] = byteInverted[2];
            byteNormal[6] = byteInverted[1];
            byteNormal[7] = byteInverted[0];
            return BitConverter.ToUInt64(byteNormal, 0);
        }

        /// <summary>
        /// Float read in little Endian always de-reversed at the BinaryStream Read.
        /// Dotnet is little Endian. 
        /// "float" or "real" in dotwnet or "REAL" or IEEE FLOAT in SML
        /// If the CPU is little Endian (non-dotnet) the value can't be is 
        /// converting in integer and swapped correctly
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>REAL - 32bit floating-point</returns>
        public static float ReadLittleEndianFloat(this BinaryReader reader)
        {
            // This reverses the bytes unconditionally, regardless of the host's byte order, as do
            // the double reader and the writers.
            Byte[] FloatVal = reader.ReadBytes(4);
            Byte[] byteNormal = { FloatVal[3], FloatVal[2], FloatVal[1], FloatVal[0] };
            return BitConverter.ToSingle(byteNormal, 0);
        }

        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// Double read in little Endian always de-reversed at the BinaryStream Read.
        /// Dotnet is little Endian. 
        /// "double" or "real" in dotwnet or "REAL" or IEEE FLOAT in SML
        /// If the CPU is little Endian (non-dotnet) the value can't be is 
        /// converting in integer and swapped correctly
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static double ReadLittleEndianDouble(this BinaryReader reader)
        {
            Byte[] DoubleVal = reader.ReadBytes(8);
            Byte[] byteNormal = { DoubleVal[7], DoubleVal[6], DoubleVal[5], DoubleVal[4], DoubleVal[3], DoubleVal[2], DoubleVal[1], DoubleVal[0] };
            return BitConverter.ToDouble(byteNormal, 0);
        }

        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// 16-bit signed integer write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// SHORT = 16bit
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleWord"></param>
        public static void WriteLittleEndianInt16(this BinaryWriter writer, Int16 LittleWord)
        {
            // Example: 0x1234 is written as the bytes 12 34.
            Byte[] bytes = BitConverter.GetBytes(LittleWord);
            Byte[] byteInverted = new Byte[bytes.Length];
            byteInverted[0] = bytes[1];
            byteInverted[1] = bytes[0];
            writer.Write(byteInverted);
        }
        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// Unsigned 16-bit integer write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// WORD = UWORD =  16bit
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleWord"></param>
        public static void WriteLittleEndianUInt16(this BinaryWriter writer, UInt16 LittleWord)
        {
            Byte[] bytes = BitConverter.GetBytes(LittleWord);
            Byte[] byteInverted = new Byte[bytes.Length];
            byteInverted[0] = bytes[1];
            byteInverted[1] = bytes[0];
            writer.Write(byteInverted);
        }


        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// 32-bit Signed Integer write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// "int" dotwnet or "longword" classic in Ladder or DINT in SML
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleInt"></param>
        public static void WriteLittleEndianInt32(this BinaryWriter writer, Int32 LittleInt)
        {
            Byte[] bytes = BitConverter.GetBytes(LittleInt);
            Byte[] byteInverted = new Byte[bytes.Length];
            byteInverted[0] = bytes[3];
            byteInverted[1] = bytes[2];
            byteInverted[2] = bytes[1];
            byteInverted[3] = bytes[0];
            writer.Write(byteInverted);
        }

        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// 32-bit Unsigned Integer write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// "unit" in dotwnet or "dword" or "UDINT" in SML
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleDword"></param>
        public static void WriteLittleEndianUInt32(this BinaryWriter writer, UInt32 LittleDword)
        {
            // Example: 0x01020304 is written as the bytes 01 02 03 04.
            Byte[] bytes = BitConverter.GetBytes(LittleDword);
            Byte[] byteInverted = new Byte[bytes.Length];
            byteInverted[0] = bytes[3];
            byteInverted[1] = bytes[2];
            byteInverted[2] = bytes[1];
            byteInverted[3] = bytes[0];
            writer.Write(byteInverted);
        }

        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// 64-bit Signed Integer write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// UNOTE: LWORD and DWORD are same 64-bit in PLC-Win32
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleLong"></param>
        public static void WriteLittleEndianInt64(this BinaryWriter writer, Int64 LittleLong)
        {
            Byte[] bytes = BitConverter.GetBytes(LittleLong);
            Byte[] byteInverted = new Byte[bytes.Length];
            byteInverted[0] = bytes[7];
            byteInverted[1] = bytes[6];
            byteInverted[2] = bytes[5];
            byteInverted[3] = bytes[4];
            byteInverted[4] = bytes[3];
            byteInverted[5] = bytes[2];
            byteInverted[6] = bytes[1];
            byteInverted[7] = bytes[0];
            writer.Write(byteInverted);
        }

        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// 64-bit Unsigned Integer write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) it is normal read.
        /// UNOTE: LWORD and DWORD are same 64-bit in PLC-Win32
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleUlong"></param>
        public static void WriteLittleEndianUInt64(this BinaryWriter writer, UInt64 LittleUlong)
        {
            Byte[] bytes = BitConverter.GetBytes(LittleUlong);
            Byte[] byteInverted = new Byte[bytes.Length];
            byteInverted[0] = bytes[7];
            byteInverted[1] = bytes[6];
            byteInverted[2] = bytes[5];
            byteInverted[3] = bytes[4];
            byteInverted[4] = bytes[3];
            byteInverted[5] = bytes[2];
            byteInverted[6] = bytes[1];
            byteInverted[7] = bytes[0];
            writer.Write(byteInverted);
        }

        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// Float write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) when are not inverted then goes a few integers
        /// "float" or "real" in dotwnet or "REAL" or IEEE FLOAT in SML
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleFloat"></param>
        public static void WriteLittleEndianFloat(this BinaryWriter writer, float LittleFloat)
        {
            Byte[] FloatVal = BitConverter.GetBytes(LittleFloat);
            Byte[] byteInverted = new Byte[FloatVal.Length];
            byteInverted[0] = FloatVal[3];
            byteInverted[1] = FloatVal[2];
            byteInverted[2] = FloatVal[1];
            byteInverted[3] = FloatVal[0];
            writer.Write(byteInverted);
        }

        /// <summary>
        /// Read again the same value (not inverted) in the case info the stream
        /// Double write in little Endian (dotnet). 
        /// In little Endian CPU (non-dotnet) when are not inverted then goes a few integers
        /// "double" or "real" in dotwnet or "REAL" or IEEE FLOAT in SML
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="LittleDouble"></param>
        public static void WriteLittleEndianDouble(this BinaryWriter writer, double LittleDouble)
        {
            Byte[] DoubleVal = BitConverter.GetBytes(LittleDouble);
            Byte[] byteInverted = new Byte[DoubleVal.Length];
            byteInverted[0] = DoubleVal[7];
            byteInverted[1] = DoubleVal[6];
            byteInverted[2] = DoubleVal[5];
            byteInverted[3] = DoubleVal[4];
            byteInverted[4] = DoubleVal[3];
            byteInverted[5] = DoubleVal[2];
            byteInverted[6] = DoubleVal[1];
            byteInverted[7] = DoubleVal[0];
            writer.Write(byteInverted);
        }
    }
}
