// ETCP form of CipDownloadLink (CipDownloadLink.cs): the same request, sent over the ETCP link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Links a downloaded application; SaveOptions says which parts the resource keeps.
    /// </summary>
    class EtcpDownloadLink : EtcpMessageProc
    {
        private const byte ISA_RQ_DWN_LINK = 0x17;  // DownLoad Link ( Manager configuration, create/destroy the Resource objects )
        // Enumeration
        private const uint ISA_SPC_RESCODE_SAVE = 1; // Download Resource Code
        /// <summary>
        /// Options are bit flags and may be combined with OR.
        /// </summary>
        private const uint ISA_SPC_RESMDF_SAVE  = 2; // Download Resource Modify
        private const uint ISA_SPC_RESSYM_SAVE  = 4; // Download Resource Symbols
        /// <summary>
        /// Code plus modify, without symbols: 1 | 2 = 3.
        /// </summary>
        private const uint ISA_SPC_RESALLSAVE   = (ISA_SPC_RESCODE_SAVE | ISA_SPC_RESMDF_SAVE);
        // ARGS options for rsi_link
        private uint saveOptions;

        public uint SaveOptions
        {
            get
            {
                return saveOptions;
            }
            set
            {
                saveOptions = value;
            }
        }
#region Constructor

        /// <summary>
        /// The constructor of the class.
        /// default save code only
        /// </summary>
        public EtcpDownloadLink()
        {
            requestCode = ISA_RQ_DWN_LINK;
            requestSize = (uint)14L;
            // Defaults to saving the code only.
            saveOptions = ISA_SPC_RESCODE_SAVE;
        }

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        /// <param name="saveOpt">Save options.</param>
        public EtcpDownloadLink(uint saveOpt)
        {
            requestCode = ISA_RQ_DWN_LINK;
            // Fixed size: header plus a 32-bit save options word.
            requestSize = (uint)14L;
            saveOptions = saveOpt;
        }
#endregion 

        /// <summary>
        /// EtcpDownloadLink. 
        /// </summary>
        public bool SendDownloadLink(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            try
            {
                bool commTest = true;

                commTest = SendMessage(theNetStream, br, notificationID);

                return commTest;
            }
            catch (IOException excpt)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadLink : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadLink : Exception ", exp);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(saveOptions);
            }
            else
            {
                bw.Write(saveOptions);
            }
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply echoes a 32-bit options word that overwrites SaveOptions.
            if (BitConverter.IsLittleEndian)
            {
                SaveOptions = br.ReadLittleEndianUInt32();
            }
            else
            {
                SaveOptions = br.ReadUInt32();
            }
        }
    }
}
