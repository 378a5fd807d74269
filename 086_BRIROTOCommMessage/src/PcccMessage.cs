/*
 * Holds a PCCC command byte and a data buffer, with builders that overwrite both for a typed read,
 * a typed write and an identify-host request. Each builder clears the buffer first, so calling one
 * after another replaces rather than appends. Data exposes the buffer as a copy, and both the log
 * text and ToString render its bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.Comm.Message
{
    [Guid("0427e9c9-ce3e-4f41-917d-ba48ea0358c7")]
    public class PcccMessage : OnlineMessage
    {
        private List<byte> m_dataBuffer = new List<byte>();

        public byte CMD { get; set; }
        public byte[] Data
        {
            // ToArray returns a new array, so edits to the result never reach the buffer.
            get { return m_dataBuffer.ToArray(); }
            set
            {
                // Clearing comes first, so a null value leaves the buffer empty when AddRange
                // throws.
                m_dataBuffer.Clear();
                m_dataBuffer.AddRange(value);
            }
        }

        /// <summary>
        /// For address "X1" and 5 elements the buffer becomes 68 00 00 05 00 00 24 58 31 00 05 00.
        /// That is seven leading bytes, one byte per character, a zero terminator, the count again
        /// and a trailing zero.
        /// </summary>
        public void MakeTypedReadNFileMessage(string asciiAddress, byte numberOfElements)
        {
            if (asciiAddress == null)
            {
                throw new ArgumentNullException("asciiAddress");
            }

            m_dataBuffer.Clear();

            CMD = 0x0F;

            m_dataBuffer.Add(0x68); // Typed Read N
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(numberOfElements);
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(0x24); // ASCII indicator '$'
            foreach (char singleChar in asciiAddress)
            {
                // The cast keeps only the low 8 bits of each char, so non-ASCII characters are
                // truncated.
                m_dataBuffer.Add((byte)singleChar);
            }
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(numberOfElements);
            m_dataBuffer.Add(0x00);
        }

        public void MakeTypedWriteNFileMessage(string asciiAddress, short[] data)
        {
            if (asciiAddress == null)
            {
                throw new ArgumentNullException("asciiAddress");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            m_dataBuffer.Clear();

            CMD = 0x0F;

            m_dataBuffer.Add(0x67); // Typed Write N
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add((byte)data.Length);
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(0x24); // ASCII indicator '$'
            foreach (char singleChar in asciiAddress)
            {
                m_dataBuffer.Add((byte)singleChar);
            }
            m_dataBuffer.Add(0x00);
            m_dataBuffer.Add(0x99); // Data type:16-bit signed integer (array data type)
            m_dataBuffer.Add(0x09); // Data size indicator (16-bit)
            // Three values give 0x07; past 127 values the result exceeds a byte and wraps modulo
            // 256.
            m_dataBuffer.Add((byte)(data.Length * 2 + 1)); // Data size (16-bit)

            m_dataBuffer.Add(0x42); // Data ID indicator

            foreach (Int16 singleInt16 in data)
            {
                // BitConverter uses the machine's byte order, so on little-endian hosts 0x0102 is
                // written as 02 01.
                m_dataBuffer.AddRange(BitConverter.GetBytes(singleInt16));
            }
        }

        public void MakeIdentifyHostMessage()
        {
            m_dataBuffer.Clear();

            CMD = 0x06;

            m_dataBuffer.Add(0x03);
        }

        protected override string LoggingMessage
        {
            get
            {
                var dataBuilder = new StringBuilder();
                dataBuilder.AppendFormat(CultureInfo.InvariantCulture, "Cmd: {0}; Send: ", CMD.ToString("X2", CultureInfo.InvariantCulture));
                // Data returns a fresh copy on each access; more than 15 bytes are rendered with a
                // limit of 15 and followed by "...".
                if (Data == null || Data.Length == 0)
                {
                    dataBuilder.Append("No Data");
                }
                else if (Data.Length > 15)
                {
                    dataBuilder.AppendFormat("{0}...", Data.ToByteString(15));
                }
                else
                {
                    dataBuilder.Append(Data.ToByteString());
                }
                return dataBuilder.ToString();
            }
        }

        public override string ToString()
        {
            // CMD prints in decimal here, so command 0x0F shows as "PCCC 15::".
            return string.Format(CultureInfo.InvariantCulture, "PCCC {0}::{1}", CMD, Data.ToByteString(6));
        }
    }
}
