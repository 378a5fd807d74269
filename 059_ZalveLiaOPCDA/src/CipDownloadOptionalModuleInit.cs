using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Request that opens the download of an optional module, by default the resource symbol table,
    /// and learns the largest packet size allowed.
    /// </summary>
    internal class CipDownloadOptionalModuleInit : CipMessageProc
    {
        private const byte ISA_RQ_DWN_OPMD_INIT = 0x14;
        private const byte ISA_DSA_RESSYM = 0x1;         // Resource symbol table
        private const byte ISA_DSA_RESUDAT = 0x2;         // Resource user data
        private const byte ISA_DSA_RESEZS = 0x3;         // Resource EZscript table
        private byte reservedByte;
        private byte moduleType;
        private uint moduleSize;
        private uint maxPacketSize;

        public byte ModuleType
        {
            set { moduleType = value; }
            get { return moduleType; }
        }

        public uint MaxPacketSize
        {
            get { return maxPacketSize; }
        }

        /// <summary>
        /// Constructor of the CipDownloadOptionalModuleInit Class
        /// </summary>
        public CipDownloadOptionalModuleInit()
            : base()
        {
            this.requestCode = ISA_RQ_DWN_OPMD_INIT;
            // Fixed size for the 6-byte body: reserved byte, module type and 32-bit module size.
            this.requestSize = 16;
            this.reservedByte = 0;
            this.moduleType = ISA_DSA_RESSYM;         // Resource symbol table
            this.moduleSize = 0;
        }

        /// <summary>
        /// Send the Download Optional Module Init request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="theModuleSizeToDownload">i size of the ZalveLia Resource symbol table to download</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendDownloadOptionalModuleInit(NetworkStream theNetStream, BinaryReader br, uint theModuleSizeToDownload, ushort notificationID)
        {
            try
            {
                bool status = true;

                // Cleared first so a failed request does not leave an earlier packet limit for the
                // transfer that follows.
                this.maxPacketSize = 0;
                // The module type is not set here; it keeps the value from the constructor or from
                // the ModuleType setter.
                this.moduleSize = theModuleSizeToDownload;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendDownloadOptionalModuleInit : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendDownloadOptionalModuleInit : Exception ", ex);
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Build the body of the frame
        /// </summary>
        /// <param name="bw">i BinaryWriter thar representes the body of the frame</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            bw.Write(this.moduleType);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(this.moduleSize);
            else
                bw.Write(this.moduleSize);
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply echoes reserved byte, type and size before the maximum packet size.
            this.reservedByte = br.ReadByte();
            this.moduleType = br.ReadByte();
            if (BitConverter.IsLittleEndian)
                this.moduleSize = br.ReadLittleEndianUInt32();
            else
                this.moduleSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.maxPacketSize = br.ReadLittleEndianUInt32();
            else
                this.maxPacketSize = br.ReadUInt32();
        }
    }
}
