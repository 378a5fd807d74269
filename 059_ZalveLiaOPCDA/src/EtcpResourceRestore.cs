// ETCP form of CipResourceRestore (ZalveLia.protocol.tcp.cip_CipMessage.cs): the same request, sent over the ETCP link.
using System.Net.Sockets;
using System;
using System.IO;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Resource restore sends header only (size 10) with an empty body; the shared send path sets
    /// etcpStatus, logs and rethrows on failure.
    /// </summary>
    class EtcpResourceRestore : EtcpMessageProc {
        private const byte ISA_RQ_CTL_RESRESTORE = 0x1b;

        public EtcpResourceRestore() {
            requestCode = ISA_RQ_CTL_RESRESTORE;
            requestSize = 10;
        }
        public bool SendResourceRestore(NetworkStream theNetStream, BinaryReader br, ushort notificationID) {
            try {
                bool returnResult = true;

                // Send the request
                returnResult = SendMessage(theNetStream, br, notificationID);

                return returnResult;
            } catch (IOException e) {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceRestore : Timeout ", e);
                throw;
            } catch (Exception e) {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceRestore : Exception ", e);
                throw;
            } finally {
                Dispose();
            }
        }
        #region Overrided from ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw) { } // ERROR : This method is not used
        public override void ReadBodyFromNet(BinaryReader br) { } // ERROR : This method is not used
        #endregion
    }
}
