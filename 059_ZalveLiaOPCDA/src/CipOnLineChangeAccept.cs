using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Online change accept request defines if the download will keep
    /// debugging tables and variable names
    /// </summary>
    internal class CipOnLineChangeAccept : CipMessageProc
    {
        // ISa_RQ_DwnMdf_Dlt_Accept
        private const Byte ISA_RQ_DWNMDF_DLT_ACCEPT = 0x22;

        // Save Options
        // IL - IR code
        private const UInt32 ISA_SPC_RESCODE_SAVE = 0x1;
        // Modification file
        private const UInt32 ISA_SPC_RESMDF_SAVE = 0x2;
        // Symbol Table
        private const UInt32 ISA_SPC_RESSYM_SAVE = 0x4;
        // code and modification file
        private const UInt32 ISA_SPC_RESALLSAVE = 0x3;

        // attributes
        private UInt32 saveOptions;

        /// <summary>
        /// A bit mask built from the ISA_SPC_* flags; for example code plus modification file is
        /// 0x1 | 0x2 = 0x3.
        /// </summary>
        public UInt32 SaveOptions
        {
            get { return saveOptions; }
            set { saveOptions = value; }
        }

        /// <summary>
        /// Constructor: set server code and size for message.
        /// </summary>
        public CipOnLineChangeAccept()
        {
            // Body is just the 32-bit save options.
            requestCode = ISA_RQ_DWNMDF_DLT_ACCEPT;
            requestSize = 14;
            // By default only the modification file is saved.
            saveOptions = ISA_SPC_RESMDF_SAVE;
        }
        public CipOnLineChangeAccept(UInt32 saveOpt)
        {
            requestCode = ISA_RQ_DWNMDF_DLT_ACCEPT;
            requestSize = 14;
            saveOptions = saveOpt;
        }

        /// <summary>
        /// Send Online change accept message.
        /// </summary>
        /// <param name="theNetStream">Network Stream</param>
        /// <param name="br">binary reader</param>
        /// <param name="notificationID">Notification ID</param>
        /// <returns>True if everything went fine</returns>
        public bool SendOnLineChangeAccept(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            Boolean bAnswer = true;

            try
            {
                // SendMessage builds the body from saveOptions and decodes the reply through
                // ReadBodyFromNet.
                bAnswer = base.SendMessage(theNetStream, br, notificationID);
                return bAnswer;
            }
            catch (IOException ioe)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangeAccept : Timeout ", ioe);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangeAccept : Exception ", e);
                throw;
            }
            finally
            {
                // Disposed on every path, so a new instance is needed for each accept.
                this.Dispose();
            }
        }

        /// <summary>
        /// Body formating to network stream
        /// </summary>
        /// <param name="bw">Binary writer</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(saveOptions);
            else
                bw.Write(saveOptions);
        }

        /// <summary>
        /// Body decoding from network stream
        /// </summary>
        /// <param name="br">Binary reader</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The target echoes the options back, and the reply overwrites the value that was
            // sent.
            if (BitConverter.IsLittleEndian)
                SaveOptions = br.ReadLittleEndianUInt32();
            else
                SaveOptions = br.ReadUInt32();
        }
    }
}
