// CIP form of EtcpUploadFilePacket (OpcOnTcp.cs): the same request, sent over the CIP link.
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using log4net;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
	class CipUploadFilePacket : CipMessageProc
	{
		const byte ISA_RQ_UPLOAD = 117;
		const byte MAX_FILE_NAME = 31;

		private byte reservedByte;
		private UInt16 resourceNumber;
		private UInt32 packetSize;
		private UInt32 packetOffset;
		private byte fileIDsize;
		private string fileID;

		private UInt32 fileSize;
		private byte[] packetData;

		public string FileID
		{
			get { return fileID; }
			set { fileID = value; }
		}

		public UInt16 ResourceNumber
		{
			get { return resourceNumber; }
			set { resourceNumber = value; }
		}
		public UInt32 PacketSize
		{
			get { return packetSize; }
			set { packetSize = value; }
		}
		public UInt32 PacketOffset
		{
			get { return packetOffset; }
			set { packetOffset = value; }
		}
		public UInt32 FileSize
		{
			get { return fileSize; }
		}
		public byte[] FileData
		{
			get { return packetData; }
		}

		public CipUploadFilePacket()
			: base()
		{
			this.requestCode = ISA_RQ_UPLOAD;
			this.reservedByte = 0;
			this.resourceNumber = 1;
			this.packetSize = 0;
			this.packetOffset = 0;
			this.fileID = "";
			this.fileIDsize = 0;
			this.fileSize = 0;
		}

		/// <summary>
		/// Sends one upload request for a slice of a file and reads the reply into this object.
		/// Returns false without sending anything when the file ID is longer than MAX_FILE_NAME.
		/// The object is disposed when the call returns, whether it succeeded or threw, so use a
		/// new instance for each request.
		/// </summary>
		public bool SendUploadFilePacket (System.Net.Sockets.NetworkStream theNetStream, BinaryReader br, 
										  UInt16 theResNumber, string theFileID, UInt32 theFilePacketSize, 
										  UInt32 theFilePacketOffset, UInt16 notificationID)
		{
			try
			{
				bool ok = true;

				// This check keeps the length within a byte for the fileIDsize field. A
				// 31-character name is still accepted.
				if ( theFileID.Length > MAX_FILE_NAME )
				{
					return false;
				}

				this.fileID = theFileID;
				this.fileIDsize = (byte) theFileID.Length ;
				this.packetSize = theFilePacketSize;
				this.packetOffset = theFilePacketOffset;
				this.resourceNumber = theResNumber;
				// The buffer is sized to the requested slice before sending. ReadBodyFromNet uses
				// its length as the upper bound for the data the reply may carry.
				this.packetData = new byte[this.packetSize];
				this.fileSize = 0;

				// Ten bytes cover the common header. The rest mirrors BuildBodyForNet: reserved
				// byte, resource, size, offset, name length, name, terminator, giving 23 plus the
				// name length. A 3-character ID gives 26.
				this.requestSize = 10;
				this.requestSize += 2; // sizeof(UInt16);
				this.requestSize += 4; // sizeof(UInt32);
				this.requestSize += 4; // sizeof(UInt32);
				this.requestSize += 1; // sizeof(UInt8);
				// Each character is counted as one byte. The name must therefore hold only
				// characters the writer encodes as one byte each, or the declared size will not
				// match the bytes sent.
				this.requestSize += (UInt32)theFileID.Length;
				this.requestSize += 1; // sizeof(UInt8);
				this.requestSize += 1; // sizeof(UInt8);

				ok = this.SendMessage(theNetStream, br, notificationID);				

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendUploadFilePacket : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendUploadFilePacket : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			// The field order here is the wire layout and must match requestSize in
			// SendUploadFilePacket.
			bw.Write(this.reservedByte);

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt16(this.resourceNumber);
			} else {
				bw.Write (this.resourceNumber);
			}

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.packetSize);
			} else {
				bw.Write(this.packetSize);
			}

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.packetOffset);
			} else {
				bw.Write(this.packetOffset);
			}

			bw.Write(this.fileIDsize);
			char [] temChar = this.fileID.ToCharArray();
			bw.Write(temChar);
			// The terminator is sent after the characters. It is counted separately from
			// fileIDsize, which holds only the character count.
			bw.Write((byte)0);							// 00 for the end of the string	
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
			// Resource 
			if (BitConverter.IsLittleEndian) {
				this.resourceNumber = br.ReadLittleEndianUInt16 ();
			} else {
				this.resourceNumber = br.ReadUInt16();
			}
			
			// PacketSize
			if (BitConverter.IsLittleEndian) {
				this.packetSize = br.ReadLittleEndianUInt32 ();
			} else {
				this.packetSize  = br.ReadUInt32();
			}

			// PacketOffset
			if (BitConverter.IsLittleEndian) {
				this.packetOffset = br.ReadLittleEndianUInt32 ();
			} else {
				this.packetOffset= br.ReadUInt32();
			}

			// A reply with a packet size of zero carries the total file size instead of data. This
			// lets a caller ask for the size first and then fetch slices.
			if ( this.packetSize == 0 )
			{
				// FileSize
				if (BitConverter.IsLittleEndian) {
					this.fileSize = br.ReadLittleEndianUInt32 ();
				} else {
					this.fileSize  = br.ReadUInt32();
				}
				
			} else
			{
				// With no buffer allocated, the bound falls back to int.MaxValue. This keeps the
				// cast to int below from turning negative.
				UInt32 maxPacketSize = (this.packetData != null) ? (UInt32)this.packetData.Length : int.MaxValue;
				// A reply may not return more bytes than were requested. Oversized replies throw
				// instead of being read into a larger buffer.
				if ( this.packetSize > maxPacketSize )
				{
					throw new InvalidDataException("Upload packet size " + this.packetSize + " exceeds requested size " + maxPacketSize);
				}
				this.packetData =  br.ReadBytes((int)this.packetSize);
			}

			this.fileIDsize = br.ReadByte();
            // The number of characters read here comes from the file ID that was sent, not from
            // the fileIDsize byte just received.
            char [] tempChar = new char[this.fileID.Length];
			tempChar = br.ReadChars(tempChar.Length);

			// for the 00 at the end of the string
			br.ReadByte();		
		}
	}
}
