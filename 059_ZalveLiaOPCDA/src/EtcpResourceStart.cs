// Start form of EtcpResourceStop (ZalveLia.protocol.tcp.common_EtcpMessages.cs); the request code is the one of RsiResourceStart.
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Resource start request. Only the request code and the fixed request size of 10 set here
    /// differ from the base message handling.
    /// </summary>
    class EtcpResourceStart : EtcpMessageProc {
        private const byte ISA_RQ_CTL_RESSTART = 0x18;

        public EtcpResourceStart() {
            requestCode = ISA_RQ_CTL_RESSTART;
            requestSize = 10;
        }
        /// <summary>
        /// Returns the result of SendMessage. An IOException sets etcpStatus to timeout and any
        /// other exception sets it to system exception. Both are logged and rethrown.
        /// </summary>
        public bool SendResourceStart(NetworkStream theNetStream, BinaryReader br, ushort notificationID)
        {
            try {
                bool returnResult = true;

                returnResult = SendMessage(theNetStream, br, notificationID);

                return returnResult;
            } catch (IOException e) {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceStart : Timeout ", e);
                throw;
            } catch (Exception e) {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceStart : Exception ", e);
                throw;
            } finally {
                // This runs on every path, so the instance is disposed after its single send,
                // whether the send succeeded or threw.
                Dispose();
            }
        }

        #region Overrided from ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw) { }   // ERROR : This method is not used
        public override void ReadBodyFromNet(BinaryReader br) { } // ERROR : This method is not used
        #endregion

    }
}
