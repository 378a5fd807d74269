/*
 * Sends a request with an empty body and reads no reply body. SendDownloadAbort wraps SendMessage
 * in the same timeout and exception logging, rethrow and final Dispose as the other requests.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    class EtcpDownloadAbort : EtcpMessageProc
    {
        private const byte ISA_RQ_DWN_ABORT = 0x16;         //  Abort a running download

#region Constructor

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        public EtcpDownloadAbort()
        {
            requestCode = ISA_RQ_DWN_ABORT;
            // No body is written, so this size counts no body bytes; the other requests here add
            // their body length to 10.
            requestSize = (uint)10L;
        }

#endregion 


        /// <summary>
        /// EtcpDownloadAbort. 
        /// </summary>
        public bool SendDownloadAbort(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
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
                OpcForm.OPCLog.Error("SendDownloadAbort : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadAbort : Exception ", exp);
                throw;
            }
            finally
            {
                // Runs on every exit, including after a rethrow.
                Dispose();
            }
        }

        /// <summary>
        /// Writes nothing, matching the size of 10 set in the constructor.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
           
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            
        }
    }
}
