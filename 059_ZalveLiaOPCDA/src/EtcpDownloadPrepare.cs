using System;
using System.IO;
using System.Net.Sockets;


namespace ZalveLia.OPC.DA
{
    #region Download Prepeare Messages
    /// <summary>
    /// Download Prepeare Message preparation
    /// <br>Object contains Body of a OPC->ET-TCP message asking a TCP/IP target to prepare for Downloading</br>
    /// <br>the ZalveLia LL IL application. It also decodes the ET-Tcp acknowledged message from the target.</br>
    /// </summary>
    internal class EtcpDownloadPrepare : EtcpMessageProc
    {
        /// <summary>
        /// Request code sent to the target to prepare a download.
        /// </summary>
        private const byte ISA_RQ_DWN_PREP = 0x10;

        // attributes
        private byte reservedByte;
        private UInt32 configSize;
        private UInt32 maxPacketSize;

        // Properties Read/Write
        public UInt32 ConfigSize
        {
            get { return configSize; }
            set { configSize = value; }
        }

        // Properties read only
        public UInt32 MaxPacketSize { get { return maxPacketSize; } }

        // public methods
        // the constructor
        public EtcpDownloadPrepare()
        {
            requestCode = ISA_RQ_DWN_PREP;
            // Body is two reserved bytes followed by the 32-bit configuration size.
            requestSize = 16;
            reservedByte = 0x00;
            configSize = 0;
            maxPacketSize = 0;
        }

        /// <summary>
        /// This call formats an Download preparation request and reads back the answer.
        /// </summary>
        /// <param name="theNetStream">NetWork Stream</param>
        /// <param name="br">Binary Reader</param>
        /// <param name="theConfigSizeToDownload">Size of the configuration to download</param>
        /// <param name="notificationID">Notification id</param>
        /// <returns>TRUE if function success</returns>
        public bool SendDownloadPrepare(NetworkStream theNetStream, BinaryReader br, UInt32 theConfigSizeToDownload, UInt16 notificationID)
        {
            Boolean bAnswer = true;
            // Reset so a failed call reports no packet size instead of the previous one.
            maxPacketSize = 0;
            // The size passed in is what gets sent; the reply then overwrites configSize with the
            // value the target echoes.
            configSize = theConfigSizeToDownload;

            try
            {
                bAnswer = base.SendMessage(theNetStream, br, notificationID);
                return bAnswer;
            }
            catch (IOException ioe)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadPrepare : Timeout ", ioe);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadPrepare : Exception ", e);
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Body creation for object message
        /// </summary>
        /// <param name="bw">Binary Writer</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(configSize);
            else
                bw.Write(configSize);
        }

        /// <summary>
        /// Body of download preparation return message decode
        /// </summary>
        /// <param name="br">Binary reader</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply starts with two reserved bytes that are skipped.
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();
            if (BitConverter.IsLittleEndian)
                configSize = br.ReadLittleEndianUInt32();
            else
                configSize = br.ReadUInt32();
            // The largest packet the target accepts for the following download transfer.
            if (BitConverter.IsLittleEndian)
                maxPacketSize = br.ReadLittleEndianUInt32();
            else
                maxPacketSize = br.ReadUInt32();
        }
    }
    #endregion
}
