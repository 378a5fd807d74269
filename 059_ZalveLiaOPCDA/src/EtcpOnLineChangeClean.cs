/*
 * Sends a request with a fixed code and a requestSize of 10, adds no body bytes and parses nothing
 * from the reply. The result is only what SendMessage returns. Errors follow the same pattern as
 * the other request classes: a status is recorded, the error is logged and rethrown, and Dispose
 * runs in finally.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    class EtcpOnLineChangeClean : EtcpMessageProc
    {
        private const byte ISA_RQ_DWNMDF_CLEAN = 0x21;
        public EtcpOnLineChangeClean()
        {
            this.requestCode = ISA_RQ_DWNMDF_CLEAN;
            this.requestSize = 10;
        }
        public bool SendOnLineChangeClean(NetworkStream theNetStream,
                                          BinaryReader br,
                                          ushort notificationID)
        
        {
            try
            {

                bool retValue = true;
                retValue = SendMessage(theNetStream, br, notificationID);
                return (retValue);
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangeClean : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangeClean : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// Left empty, so nothing beyond what SendMessage itself frames is written for this
        /// request.
        /// </summary>
        public override void BuildBodyForNet(System.IO.BinaryWriter bw)
        {
            
        }
        /// <summary>
        /// Left empty because this request has no reply fields to store.
        /// </summary>
        public override void ReadBodyFromNet(System.IO.BinaryReader br)
        {
            
        }
    }
}
