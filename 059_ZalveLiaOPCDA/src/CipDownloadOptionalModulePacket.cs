#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for CipDownloadOptionalModulePacket.
    /// </summary>
    internal class CipDownloadOptionalModulePacket: CipMessageProc
    {
        /// <summary>
        /// ISA_DSA_RESSYM is the module type a new instance sends until ModuleType is set.
        /// </summary>
        private const byte ISA_RQ_DWN_OPMD_PKT  = 21;
        private const byte ISA_DSA_RESSYM       = 1;
        private const byte ISA_DSA_RESUDAT      = 2;
        private const byte ISA_DSA_RESEZS       = 3;
        
		byte reservedByte;
		byte moduleType;
		uint packetOffset;
		uint packetSize;
		byte[] packetData;

        public byte ModuleType
        {
            get { return moduleType; }
            set { moduleType = value; }
        }

        public uint PacketSize
        {
            get { return packetSize; }
            set { packetSize = value; }
        }
        
        public uint PacketOffset
        {
            get { return packetOffset; }
            set { packetOffset = value; }
        }
        
        public CipDownloadOptionalModulePacket()
        {		
            // the request code for our task.
			requestCode       = ISA_RQ_DWN_OPMD_PKT;
			
			// data to send
			reservedByte      = 0;   // 1 byte reserved
            moduleType        = ISA_DSA_RESSYM; // 1 byte module type
			packetOffset      = 0;   // 4 bytes configPacketOffset
			packetSize        = 0;   // 4 bytes configPacketSize
        }
		
		/// <summary>
		/// Sends one chunk of module data at the given offset. The size comes from the array
		/// length, so a null array throws before anything is sent and is logged as a system
		/// exception.
		/// </summary>
		public bool SendDownloadOptionalModulePacket(
			NetworkStream theNetStream, 
			BinaryReader br,
            uint modPacketOffset,
            byte[] modPacketData,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
				packetData = modPacketData;
                packetSize = (uint)modPacketData.Length;
                packetOffset = modPacketOffset;
		        
                // The body is 11 bytes plus the data. For 100 data bytes, requestSize is
                // MSG_FIXED_HEADER_SIZE + 111. This matches the three single bytes, two 4-byte
                // fields and data written by BuildBodyForNet.
                requestSize = MSG_FIXED_HEADER_SIZE + 1;// the size of the fix header plus a reserved byte.
                requestSize++;                      // reservedByte
                requestSize += 4 + 4;               //   4 bytes packetSize and 4 bytes packetOffset
                requestSize += packetSize;          //   the packet data
                requestSize++;                      // reservedByte
            	result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				// An IOException from the stream is reported as a timeout. Either way the
				// exception is rethrown after logging.
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDownloadOptionalModulePacket : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadOptionalModulePacket : Exception ", ex);
				throw;
			}
			finally 
			{
				// Dispose runs after every send, whether it succeeded or threw.
				Dispose();
			}
		}

		/* IEtcpByteConvertion Interface */
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);             // 1 byte reserved
            bw.Write(reservedByte);             // 1 byte reserved
            bw.Write(moduleType);               // 1 byte moduleType
			// Size goes before offset, and ReadBodyFromNet expects the same order.
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(	// 4 bytes size UInt32
					packetSize			// 4 bytes configPacketSize
					);
			}
			else 
			{
				bw.Write(	// 4 bytes size UInt32
					packetSize			// 4 bytes configPacketSize
					);
			}
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(	// 4 bytes offset UInt32
					packetOffset			// 4 bytes configPacketOffset
					);
			}
			else 
			{
				bw.Write(	// 4 bytes offset UInt32
					packetOffset			// 4 bytes configPacketOffset
					);
			}
			// The data has no terminator. Its length is known only from the size field written
			// above.
			bw.Write(packetData);
        }

        /// <summary>
        /// The reply body has one reserved byte before the module type, one fewer than the request
        /// body.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            reservedByte  = br.ReadByte();  // 1 byte reserved
            moduleType    = br.ReadByte();  // 1 byte moduleType
			if (BitConverter.IsLittleEndian) 
			{
				packetSize = 				//4 bytes configPacketSize
					br.ReadLittleEndianUInt32();
			}
			else 
			{
				packetSize = 				//4 bytes configPacketSize
					br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) 
			{
				packetOffset = 			//4 bytes configPacketOffset
					br.ReadLittleEndianUInt32();
			}
			else 
			{
				packetOffset = 			//4 bytes configPacketOffset
					br.ReadUInt32();
			}
        }
    }
}
