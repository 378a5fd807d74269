/*
 * Opens a configuration download by telling the controller how many bytes will follow and reading
 * back the largest packet size it reports. SendDownloadPrepare clears maxPacketSize, stores the
 * size and hands the stream to the inherited SendMessage, then disposes the instance.
 * BuildBodyForNet writes the size, and ReadBodyFromNet fills MaxPacketSize from the answer.
 */
using System;
using System.Net.Sockets;
using System.IO;
//-----------------------------------------------------------------------------

namespace ZalveLia.OPC.DA
{
    class CipDownloadPrepare : CipMessageProc
    {
        const byte ISA_RQ_DWN_PREP = 0x10; /** Download_Prepare operation code : 16  (0x10) */
        #region class data
        byte reservedByte;
        uint configSize;
        /// <summary>
        /// The limit reported by the controller; it stays 0 until an answer has been read.
        /// </summary>
        uint maxPacketSize;
        #endregion

        #region class properties
        public UInt32 ConfigSize
        {
            set { configSize = value; }
            get { return configSize;}
        }

        public UInt32 MaxPacketSize
        {
            get { return maxPacketSize;}
        }
        #endregion

        /** @brief constructor */
        public CipDownloadPrepare()
        {
            this.requestCode = ISA_RQ_DWN_PREP;
            // A fixed size, because the body has no variable part.
            this.requestSize = 16; /* Request Size of Download_Prepare : 16Bytes */
            this.reservedByte = 0;
            this.configSize = 0;
            this.maxPacketSize = 0;
        }

        public bool SendDownloadPrepare(NetworkStream theNetStream, BinaryReader br,
            uint theConfigSizeToDownload, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;
                // Cleared first, so an exchange that fails before an answer is read leaves 0
                // rather than the previous answer's limit.
                this.maxPacketSize = 0;
                this.configSize = theConfigSizeToDownload;

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadPrepare : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadPrepare : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Two reserved bytes, then the 4-byte configuration size: 6 bytes of body.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            bw.Write(this.reservedByte);
            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(this.configSize);
            else
                bw.Write(this.configSize);
        }

        /// <summary>
        /// Mirrors the request layout: two reserved bytes and the size are read back before the
        /// 4-byte packet limit, so configSize is replaced by the controller's echo.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            this.reservedByte = br.ReadByte();
            this.reservedByte = br.ReadByte();
            if (BitConverter.IsLittleEndian == true)
            this.configSize = br.ReadLittleEndianUInt32();
            else
                this.configSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian == true)
            this.maxPacketSize = br.ReadLittleEndianUInt32();
            else
                this.maxPacketSize = br.ReadUInt32();
        }
    }
}
//-----------------------------------------------------------------------------
