/*
 * Sends one packet of online-change data: a block of bytes placed at an offset and tagged with a
 * delta ID. SendOnLineChangePacket stores the values, works out requestSize from the data length
 * and calls the inherited SendMessage. BuildBodyForNet writes a reserved byte, the delta ID, the
 * data size, the offset and the raw data. ReadBodyFromNet parses the delta ID, size and offset
 * back into the same fields.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class EtcpOnLineChangePacket : EtcpMessageProc
    {
        private const byte ISA_RQ_DWNMDF_DLT_PKT	= 0x20;

        private byte reservedByte;                              // Reserved and should be set to 0
        private UInt16 deltaID;                                 // Delta ID not used in this process but must be sent
        private UInt32 deltaPacketOffset;                       // Data Offset
        private UInt32 deltaPacketSize;                         // Packet Data Size not including this header
        private Byte[] deltaPacketData;                         // Packet Data

        public EtcpOnLineChangePacket()
        {
            requestCode = ISA_RQ_DWNMDF_DLT_PKT;
            reservedByte = 0;
            deltaID = 0;
            deltaPacketSize = 0;
            deltaPacketOffset = 0;
        }

        public bool SendOnLineChangePacket(NetworkStream theNetStream, BinaryReader br, UInt16 theDeltaID,
            UInt32 theDeltaPacketOffset, Byte[] theDeltaPacketData, UInt16 notificationID)
        {
            try
            {
                bool bResponse = true;
                deltaID = theDeltaID;
                deltaPacketData = theDeltaPacketData;
                // A null data array throws here. The general catch records it as a system
                // exception, logs it and rethrows it.
                deltaPacketSize = (UInt32)theDeltaPacketData.Length;
                deltaPacketOffset = theDeltaPacketOffset;

                // The size grows with the data: a 100-byte packet gives 12 + 8 + 100 + 1 = 121.
                requestSize = 12;
                requestSize += 8;   /* Size of Data Offset, length and reserved byte fields */
                requestSize += deltaPacketSize;
                requestSize++;              // TerminatingByte
                bResponse = SendMessage(theNetStream, br, notificationID);
                return bResponse;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangePacket : Timeout ", ex);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangePacket : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        #region EtcpMessageProc Implementation

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            if (System.BitConverter.IsLittleEndian) { bw.WriteLittleEndianUInt16(deltaID); }
            else { bw.Write(deltaID); }
            // Size is written before offset, and ReadBodyFromNet reads them in that same order. On
            // a little-endian host each value is byte-reversed, so offset 0x200 goes out as 00 00
            // 02 00.
            if (System.BitConverter.IsLittleEndian) { bw.WriteLittleEndianUInt32(deltaPacketSize); }
            else { bw.Write(deltaPacketSize); }
            if (System.BitConverter.IsLittleEndian) { bw.WriteLittleEndianUInt32(deltaPacketOffset); }
            else { bw.Write(deltaPacketOffset); }
            bw.Write(deltaPacketData);
        }

        /// <summary>
        /// Overwrites the stored delta ID, size and offset with the parsed values and leaves the
        /// data array as it was.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (System.BitConverter.IsLittleEndian) { deltaID = br.ReadLittleEndianUInt16(); }
            else { deltaID = br.ReadUInt16(); }
            if (System.BitConverter.IsLittleEndian) { deltaPacketSize = br.ReadLittleEndianUInt32(); }
            else { deltaPacketSize = br.ReadUInt32(); }
            if (System.BitConverter.IsLittleEndian) { deltaPacketOffset = br.ReadLittleEndianUInt32(); }
            else { deltaPacketOffset = br.ReadUInt32(); }
        }

        #endregion
    }
}
