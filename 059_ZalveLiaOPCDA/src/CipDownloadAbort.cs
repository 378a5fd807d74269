using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for CipDownloadAbort.
    /// </summary>
    internal class CipDownloadAbort : CipMessageProc
    {
        // ISA CIP MESSAGE CODE
        private const byte ISA_RQ_DWN_ABORT = 22;		// Link download abort request packets

        // FONCTIONS
        public CipDownloadAbort()
        {
            requestCode = ISA_RQ_DWN_ABORT;
            // The request code alone tells the engine to abort, so the body is empty in both
            // directions.
            requestSize = SIZEOF_CIP_MSG_HEADERPART;   // No payload only Message header
        }

        //  Send EtcpDownloadAbort (ZalveLia JSO Request)
        public bool SendDownloadAbort(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            try
            {

                bool returnValue = true;

                returnValue = base.SendMessage(theNetStream, br, notificationID);

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadAbort : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadAbort : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
