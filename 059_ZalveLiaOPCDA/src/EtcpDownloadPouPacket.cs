// ETCP form of CipDownloadPouPacket (cipDownloadPouPacket.cs): the same request, sent over the ETCP link.
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Sends one chunk of a POU at a byte offset. The request size grows with the chunk.
    /// </summary>
    class EtcpDownloadPouPacket : EtcpMessageProc
    {
        const byte ISA_RQ_DWN_POU_PKT = 0x13; /** Request Code of DownloadPouPacket: Code 19 (0x13)  */
        #region class data
        byte reservedByte;
        UInt16 pouNumber;
        uint pouPacketSize;
        uint pouPacketOffset; // in bytes
        byte[] pouPacketData;
        #endregion

        #region class properties
        public UInt16 PouNumber
        {
            set { pouNumber = value; }
            get { return pouNumber; }
        }

        public uint PouPacketSize
        {
            set { pouPacketSize = value; }
            get {return pouPacketSize;}
        }

        public uint PouPacketOffset
        {
            set { pouPacketOffset = value; }
            get { return pouPacketOffset; }
        }
        #endregion

        public EtcpDownloadPouPacket()
        {
            this.requestCode = ISA_RQ_DWN_POU_PKT;
            reservedByte = 0;
            pouPacketSize = 0;
            pouPacketOffset = 0;
        }

        public bool SendDownloadPouPacket(NetworkStream theNetStream, BinaryReader br,
            UInt16 thePouNumber, uint thePouPacketOffset, byte[] thePouPacketData, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;
                this.pouNumber = thePouNumber;
                // The size comes from the array length so that it matches the data written. A null
                // array throws and is logged.
                pouPacketSize = (uint)thePouPacketData.Length;
                pouPacketOffset = thePouPacketOffset;
                this.pouPacketData = thePouPacketData;

                this.requestSize = 10;

                this.requestSize += 2;                      /* pou number                    :  2Bytes */
                this.requestSize += 8;                      /* size and offset of the packet :  8Bytes */
                // Example: a 200-byte chunk gives 10 + 2 + 8 + 200 + 1 = 221 bytes.
                this.requestSize += pouPacketSize;          /* the applied pkt               :  n Bytes */

                /* number of the packet calculated at runtime  */
                this.requestSize += 1;                      /* Event Password                :  1 Byte */

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadPouPacket : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadPouPacket : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Field order is the POU number, the size, the offset, then the data, which must agree
        /// with the request-size sum.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);    /* reserved bitty bucket */
            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt16(PouNumber);
            else
                bw.Write(PouNumber);
            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(pouPacketSize);
            else
                bw.Write(pouPacketSize);
            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(pouPacketOffset);
            else
                bw.Write(pouPacketOffset);
            bw.Write(pouPacketData);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian == true)
                PouNumber = br.ReadLittleEndianUInt16();
            else
                PouNumber = br.ReadUInt16();
            if (BitConverter.IsLittleEndian == true)
                pouPacketSize = br.ReadLittleEndianUInt32();
            else
                pouPacketSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian == true)
                    pouPacketOffset = br.ReadLittleEndianUInt32();
            else
                    pouPacketOffset = br.ReadUInt32();
        }
    }
}
