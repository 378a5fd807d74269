using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    //Message used to send the download_prepare message for configuration level
    internal class RsiDownloadPrepare : RsiMessageProc
    {
        /// <summary>
        /// Request code 16 selects download prepare.
        /// </summary>
        private const byte ISA_RQ_DWN_PREP		= 16; //0x10

        private byte reservedByte;
        private uint configSize;
        private uint maxPacketSize;

        public uint ConfigSize { get { return configSize; } set { configSize = value; } }
        public uint MaxPacketSize { get { return maxPacketSize; } }

        public RsiDownloadPrepare()
        {
            requestCode = ISA_RQ_DWN_PREP;
            // Counted size for this request; keep in step with the six-byte body.
            requestSize = 27; //# of bytes sent

            reservedByte = 0;
            configSize = 0;
            maxPacketSize = 0;
        }

        /// <summary>
        /// Send the download_prepare message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <param name="theConfigSizeToDownload">the configuration size in byte to download</param>
        /// <returns>True if success or False</returns>
        public bool SendDownloadPrepare(Stream theNetStream, 
            BinaryReader br,
            uint theConfigSizeToDownload, 
            ushort destResNumber, 
            ushort rsiChannel)
        {
            try
            {
                bool functionReturnValue = true;

                // Cleared so only a new reply sets the packet size used for the following
                // download.
                maxPacketSize = 0;
                configSize = theConfigSizeToDownload;

                //send the message
                functionReturnValue = SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadPrepare : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadPrepare : Exception ", ex);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        //-------------------------------------------
        // PROTECTED and PRIVATE Functions
        //-------------------------------------------

        /// <summary>
        /// Build the body serializing structure (not in network order)
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Body layout: two reserved zero bytes, then the 4-byte configuration size.
            bw.Write(reservedByte);
            bw.Write(reservedByte);

            if (System.BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(configSize);
            }
            else
            {
                bw.Write(configSize);
            }
        }

        /// <summary>
        /// Read the body of the message from the network which is not in the right order
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // Reply layout: two reserved bytes, configuration size, then the controller's maximum
            // packet size.
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();

            if (System.BitConverter.IsLittleEndian)
            {
                configSize = br.ReadLittleEndianUInt32();
            }
            else
            {
                configSize = br.ReadUInt32();
            }

            if(System.BitConverter.IsLittleEndian)
            {
                maxPacketSize = br.ReadLittleEndianUInt32();
            }
            else
            {
                maxPacketSize = br.ReadUInt32();
            }
        }
    }
}
