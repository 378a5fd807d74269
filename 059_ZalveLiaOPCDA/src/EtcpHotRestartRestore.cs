using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// The ETCP_Hot_restart_restore message.
    /// </summary>
    internal class EtcpHotRestartRestore : EtcpMessageProc
    {
        /// <summary>
        /// Request code 49 identifies the hot restart restore request to the controller.
        /// </summary>
        private const byte ISA_RQ_HOT_REALIZE	= 49;  //0x31;

        private bool safeRestore;
        private uint errorInfo;

        public bool SafeRestore { get { return safeRestore; } set { safeRestore = value; } }
        public uint ErrorInfo { get { return errorInfo; } }

        public EtcpHotRestartRestore()
        {
            requestCode			= ISA_RQ_HOT_REALIZE;
            // Counted request size; with a one-byte body this must stay in step with
            // BuildBodyForNet.
            requestSize			= 11; //count the #bytes sent
            // Defaults to the safe restore until a send supplies its own flag.
            safeRestore			= true;
        }

        /// <summary>
        /// Send the Etcp_Hot_restart_restore message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <returns>True if success or False</returns>
        public bool SendHotRestartRestore(NetworkStream theNetStream, 
            BinaryReader br,
            bool theSafeFlag,
            ushort notificationID)
        {
            try
            {
                bool functionReturnValue = true;

                safeRestore = theSafeFlag;
                // Cleared before sending so a failed exchange does not report the previous reply's
                // error info.
                errorInfo		= 0;

                // send the Hot_restart_restore message 
                functionReturnValue = SendMessage(theNetStream, br, notificationID);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendHotRestartRestore : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendHotRestartRestore : Exception ", ex);
                throw;
            }
            finally
            {
                // Disposes the message whether the send returned or threw.
                Dispose();
            }
        }

        /// <summary>
        /// Build the body serializing structure
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // BinaryWriter writes a bool as a single byte, 1 for true and 0 for false.
            bw.Write(safeRestore); //a Bool is 1 byte long
        }

        /// <summary>
        /// Read the rest of the items from the stream
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply body is only the 4-byte error info word.
            if (System.BitConverter.IsLittleEndian)
            {
                errorInfo = br.ReadLittleEndianUInt32();
            }
            else
            {
                errorInfo = br.ReadUInt32();
            }
        }
    }
}
