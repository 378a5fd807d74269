#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpConnectAnswerFrame.
    /// </summary>
    internal class EtcpConnectAnswerFrame : IEtcpBodySerialization 
	{
		/// <summary>
		/// This is read only to step past the first 4 bytes, and its value is never exposed.
		/// </summary>
		uint nullDword;
		uint dialogVersion;

		public uint DialogVersion
		{
			get { return dialogVersion; } 
		}

		public EtcpConnectAnswerFrame()
        {
        }

        /* IEtcpByteConvertion Interface */
		public void BuildBodyForNet(BinaryWriter bw)
		{
		}

		/// <summary>
		/// The body is two 4-byte words, and the second one is the dialog version.
		/// </summary>
		public void ReadBodyFromNet(BinaryReader br)
		{
			// the UDT LE header is already received.

			if (BitConverter.IsLittleEndian) 
			{
				nullDword = br.ReadLittleEndianUInt32();	// 4 bytes
			}
			else 
			{
				nullDword = br.ReadUInt32();	// 4 bytes
			}
			if (BitConverter.IsLittleEndian) 
			{
				dialogVersion = br.ReadLittleEndianUInt32();	// 4 bytes
			}
			else 
			{
				dialogVersion = br.ReadUInt32();	// 4 bytes
			}

			// the UDT LE header since will be read in the base.
		}
    }
}
