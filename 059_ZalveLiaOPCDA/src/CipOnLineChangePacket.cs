/*
 * Sends one request that carries a slice of delta data together with its id and byte offset, on
 * top of the CipMessageProc send path. SendOnLineChangePacket copies its arguments into fields,
 * sets requestSize from the data length and calls SendMessage. The BuildBodyForNet override
 * serializes those fields, and ReadBodyFromNet parses the reply fields back into them, so the
 * fields must be filled before the send.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    class CipOnLineChangePacket : CipMessageProc
    {
        private const byte ISA_RQ_DWNMDF_DLT_PKT = 32;
        private byte reservedByte;
        private ushort deltaID;
        private uint deltaPacketOffset;
        private uint deltaPacketSize;
        private byte[] deltaPacketData;
        /// <summary>
        /// Fixes the request code and zeroes the header fields. deltaPacketData stays null until
        /// SendOnLineChangePacket assigns it, and BinaryWriter.Write throws on a null array, so
        /// BuildBodyForNet needs a prior call to SendOnLineChangePacket.
        /// </summary>
        public CipOnLineChangePacket()
        {
            this.requestCode = ISA_RQ_DWNMDF_DLT_PKT;
            reservedByte = 0;
            deltaID = 0;
            deltaPacketSize = 0;
            deltaPacketOffset = 0;
            
        }
        /// <summary>
        /// Returns SendMessage's result. A null theDeltaPacketData throws at the Length read and
        /// lands in the general catch. Both catches record a status in etcpStatus, log and rethrow.
        /// Dispose runs in finally after success and after failure alike.
        /// </summary>
        public bool SendOnLineChangePacket(NetworkStream theNetStream,
                                          BinaryReader br, 
                                          ushort theDeltaID,
                                          uint theDeltaPacketOffset,
                                          byte[] theDeltaPacketData,
                                          ushort notificationID)

        {
            try
            {

                bool retValue = true;
                this.deltaID = theDeltaID;
                this.deltaPacketData = theDeltaPacketData;
                this.deltaPacketSize = (uint)theDeltaPacketData.Length;
                this.deltaPacketOffset = theDeltaPacketOffset;
                //also update the requestSize
                requestSize = 12;
                requestSize += 8;  //deltaPacketSize + deltaPacketOffset are UINT32=8bytes
                // Worked example: 100 data bytes give requestSize 12 + 8 + 100 + 1 = 121.
                requestSize += deltaPacketSize;
                requestSize++;     //end of packet
                retValue = SendMessage(theNetStream, br, notificationID);
                return (retValue);
            }
            catch (IOException e)
            {
                // Any IOException during the exchange is recorded as a timeout before being
                // rethrown.
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangePacket : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangePacket : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// Writes the body in this order: reserved byte, deltaID as a UInt16, deltaPacketSize and
        /// deltaPacketOffset as UInt32 values, then the raw data bytes. On little-endian hosts each
        /// number goes through the WriteLittleEndian helpers; on other hosts plain
        /// BinaryWriter.Write is used.
        /// </summary>
        public override void BuildBodyForNet(System.IO.BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(this.deltaID);
            else
                bw.Write(this.deltaID);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(this.deltaPacketSize);
            else
                bw.Write(this.deltaPacketSize);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(this.deltaPacketOffset);
            else
                bw.Write(this.deltaPacketOffset);
            bw.Write(this.deltaPacketData);
        }
        /// <summary>
        /// Reads deltaID, deltaPacketSize and deltaPacketOffset from the reply in that order. No
        /// reserved byte and no data bytes are consumed here.
        /// </summary>
        public override void ReadBodyFromNet(System.IO.BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
                this.deltaID = br.ReadLittleEndianUInt16();
            else
                this.deltaID = br.ReadUInt16();
            if (BitConverter.IsLittleEndian)
                this.deltaPacketSize = br.ReadLittleEndianUInt32();
            else
                this.deltaPacketSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.deltaPacketOffset = br.ReadLittleEndianUInt32();
            else
                this.deltaPacketOffset = br.ReadUInt32();
        }
    }
}
