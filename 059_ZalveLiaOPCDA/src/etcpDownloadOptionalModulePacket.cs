/*
 * Sends one chunk of an optional module download and reads back its header.
 * SendDownloadOptionalModulePacket stores the chunk, its length as packetSize and its offset,
 * computes requestSize and calls the inherited SendMessage, disposing the instance afterwards.
 * ModuleType is taken from the property and defaults to the symbol file code. BuildBodyForNet
 * writes two reserved bytes, the type, size, offset and chunk; ReadBodyFromNet reads one reserved
 * byte, the type, size and offset from the answer.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class EtcpDownloadOptionalModulePacket : EtcpMessageProc
    {
        const byte ISA_RQ_DWN_OPMD_PKT = 21; /** Request Code of Down_OptMod_Pkt: Code 21 (0x15)  */
        /* command code for the Download of Optional Module*/
        const byte ISA_DSA_RESSYM = 1; /** Symbol File            */
        const byte ISA_DSA_RESUDAT = 2; /** CDECL User PLID Driver */
        const byte ISA_DSA_RESEZS = 3; /** EZ Script resource.   */

        #region class data
        byte reservedByte;
        byte moduleType;

        uint packetOffset;
        uint packetSize;

        /// <summary>
        /// A reference to the caller's array, not a copy; changes made to it before the body is
        /// written are sent.
        /// </summary>
        byte[] packetData;

        #endregion

        #region class properitis
        public byte ModuleType
        {
            set { moduleType = value; }
            get { return moduleType; }
        }

        /// <summary>
        /// Replaced with the chunk length on each send and with the answer's value on each read, so
        /// a value set here does not survive a send.
        /// </summary>
        public UInt32 PacketSize
        {
            set { packetSize = value; }
            get { return packetSize;}
        }

        public UInt32 PacketOffset
        {
            set { packetOffset = value; }
            get { return packetOffset; }
        }
        #endregion

        /** @brief constructor*/
        public EtcpDownloadOptionalModulePacket()
        {
            
            this.requestCode = ISA_RQ_DWN_OPMD_PKT;
            reservedByte = 0;
            packetOffset = 0;
            packetSize = 0;
            moduleType = ISA_DSA_RESSYM;
        }

        public bool SendDownloadOptionalModulePacket(NetworkStream theNetStream, BinaryReader br, uint modPacketOffset, byte[] modPacketData, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;
                this.packetData = modPacketData;
                // A null modPacketData throws here; the general handler logs it, records a system
                // exception status and rethrows.
                packetSize = (uint)modPacketData.Length;
                packetOffset = modPacketOffset;

                // The total is 21 plus the chunk length (11 + 1 + 8 + n + 1); for example, a
                // 1024-byte chunk gives 1045.
                this.requestSize = 11;

                this.requestSize += 1;                      /* optional module type          :  1Byte */
                this.requestSize += 8;                      /* size and offset of the packet :  8Bytes */
                this.requestSize += packetSize;     /* the applied pkt               :  n Bytes */

                /* number of the packet calculated at runtime  */
                this.requestSize += 1;                      /* Event Password                :  1 Byte */

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadOptionalModulePacket : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadOptionalModulePacket : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// The body is 11 + n bytes: two reserved bytes, the type, the size (4), the offset (4) and
        /// the chunk.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);    /* reserved bitty bucket */
            bw.Write(this.reservedByte);    /* reserved bitty bucket */
            bw.Write(this.moduleType);

            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(packetSize);
            else
                bw.Write(packetSize);

            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(packetOffset);
            else
                bw.Write(packetOffset);

            bw.Write(packetData);
        }

        /// <summary>
        /// The answer has a single reserved byte before the type, unlike the two in the request;
        /// the type, size and offset read here replace the values on this instance.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            reservedByte = br.ReadByte();    /* reserved bitty bucket */
            this.moduleType = br.ReadByte();

            if (BitConverter.IsLittleEndian == true)
            packetSize = br.ReadLittleEndianUInt32();
            else
                packetSize = br.ReadUInt32();

            if (BitConverter.IsLittleEndian == true)
            packetOffset = br.ReadLittleEndianUInt32();
            else
                packetOffset = br.ReadUInt32();
        }
    }
}
