#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpDownloadConfigPacket.
    /// </summary>
    internal class EtcpDownloadConfigPacket : EtcpMessageProc
    {
        private const byte ISA_RQ_DWN_CONF_PKT = 17;

        byte reservedByte;
        uint configPacketOffset;
        uint configPacketSize;
        byte[] configPacketData;

        public EtcpDownloadConfigPacket()
        {		
			requestCode       = ISA_RQ_DWN_CONF_PKT;// the request code for our task.
			reservedByte      = 0;		// 1 byte reserved
			configPacketSize  = 0;       //  4 bytes configPacketSize
			configPacketOffset= 0;		// 4 bytes configPacketOffset
        }

		/// <summary>
		/// Sends one chunk of configuration data at the given offset. A null array throws when its
		/// length is taken and is logged as a system exception.
		/// </summary>
		public bool SendDownloadConfigPacket(
			NetworkStream theNetStream, 
			BinaryReader br,
            uint cfgPacketOffset,
            byte[] cfgPacketData,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
				configPacketData    = cfgPacketData;
	            configPacketSize    = (uint)cfgPacketData.Length;
                configPacketOffset  = cfgPacketOffset;
                // The body is 11 bytes plus the data, three single bytes and two 4-byte fields.
                // For 256 data bytes, requestSize is MSG_FIXED_HEADER_SIZE + 267.
                requestSize = MSG_FIXED_HEADER_SIZE + 2;		// the size of the fix header plus 2 bytes.
                requestSize += 4 + 4;	                        // plus the packet size and offset.
                requestSize += configPacketSize;
                requestSize += 1;
            	result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadConfigPacket : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadConfigPacket : Exception ", ex);
				throw;
			}
			finally 
			{
				Dispose();
			}
		}


        /* IEtcpByteConvertion Interface */
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Three reserved bytes precede size and offset in the request, but the reply read
            // below has only two.
            bw.Write(reservedByte);             // 1 reserved byte
            bw.Write(reservedByte);             // 1 reserved byte
            bw.Write(reservedByte);             // 1 reserved byte
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(	    // 4 bytes size UInt32
					configPacketSize			// 4 bytes configPacketSize
					);
			}
			else 
			{
				bw.Write(	                    // 4 bytes size UInt32
					configPacketSize			// 4 bytes configPacketSize
					);
			}
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(	    // 4 bytes offset UInt32
					configPacketOffset			// 4 bytes configPacketOffset
					);
			}
			else 
			{
				bw.Write(	                    // 4 bytes offset UInt32
					configPacketOffset			// 4 bytes configPacketOffset
					);
			}
			// The raw data follows with no length prefix other than the size field above.
			bw.Write(configPacketData);
        }

        /// <summary>
        /// Reading the reply overwrites size and offset with the values returned.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            reservedByte = br.ReadByte();       //1 byte reserved
            reservedByte = br.ReadByte();       //1 byte reserved
			if (BitConverter.IsLittleEndian) 
			{
				configPacketSize = 				//4 bytes configPacketSize
					br.ReadLittleEndianUInt32();
			}
			else 
			{
				configPacketSize = 				//4 bytes configPacketSize
					br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) 
			{
				configPacketOffset = 			//4 bytes configPacketOffset
					br.ReadLittleEndianUInt32();
			}
			else 
			{
				configPacketOffset = 			//4 bytes configPacketOffset
					br.ReadUInt32();
			}
        }
    }
}
