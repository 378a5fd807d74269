// RSI form of EtcpDownloadOptionalModuleInit (etcpDownloadOptionalModuleInit.cs): the same request, sent over the RSI link.
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Opens an optional-module download by announcing its total size. The answer gives the largest
    /// chunk the controller accepts per packet.
    /// </summary>
    class RsiDownloadOptionalModuleInit : RsiMessageProc
    {
        const byte ISA_RQ_DWN_OPMD_INIT = 20; /** Request code of Download Optional Module Init:code 20 (0x14  */
        /* command code for the Download of Optional Module*/
        const byte ISA_DSA_RESSYM = 1; /** Symbol File            */
        const byte ISA_DSA_RESUDAT = 2; /** CDECL; User PLID Driver*/
        const byte ISA_DSA_RESEZS = 3; /** EZ Script resource.    */

        #region class data
        byte reservedByte;
        byte moduleType;
        uint moduleSize;

        uint maxPacketSize;
        #endregion

        #region class properties
        public byte ModuleType
        {
            set { moduleType = value; }
            get {return moduleType;}
        }

        public uint MaxPacketSize
        {
            get { return maxPacketSize; }
        }
        #endregion

        public RsiDownloadOptionalModuleInit()
        {
            this.requestCode = ISA_RQ_DWN_OPMD_INIT;
            this.requestSize = 16; /* Request Size of DownloadOptionalModuleInit : 16Bytes */
            reservedByte = 0;
            moduleType = ISA_DSA_RESSYM;
            moduleSize = 0;
        }

        public bool SendDownloadOptionalModuleInit(System.IO.Stream theNetStream, BinaryReader br, uint theModuleSizeToDownload, ushort destResNumber, ushort rsiChannel)
        {
            try
            {
                bool bRetVal = true;

                // Cleared first, so MaxPacketSize reads 0 unless an answer was actually parsed.
                maxPacketSize = 0;
                moduleSize = theModuleSizeToDownload;

                bRetVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadOptionalModuleInit : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadOptionalModuleInit : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }

        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            bw.Write(this.moduleType);

            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(moduleSize);
            else
                bw.Write(moduleSize);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            this.reservedByte = br.ReadByte();
            this.moduleType = br.ReadByte();
            if (BitConverter.IsLittleEndian == true)
            this.moduleSize = br.ReadLittleEndianUInt32();
            else
                this.moduleSize = br.ReadUInt32();

            // The caller should keep each EtcpDownloadOptionalModulePacket chunk at or below this
            // value.
            if (BitConverter.IsLittleEndian == true)
            this.maxPacketSize = br.ReadLittleEndianUInt32();
            else
                this.maxPacketSize = br.ReadUInt32();

        }
    }
}
