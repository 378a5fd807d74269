/*
 * Sends a cleanup request with code 90 whose body is one reserved zero byte, and reads no reply
 * body. The caller learns the outcome only from SendMessage's result, or from the rethrown
 * exception after etcpStatus is set.
 */
#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpStorageCleanup.
    /// </summary>
    internal class EtcpStorageCleanup : EtcpMessageProc
    {
        private const byte ISA_RQ_CMG_CLEANUP = 90;

        byte reservedByte;

        
        public EtcpStorageCleanup()
        {
            requestCode = ISA_RQ_CMG_CLEANUP;         // the request code for our task.
            requestSize = MSG_FIXED_HEADER_SIZE;      // minimal requestSize is the size of the fix header.
            // The one byte counted here is the reservedByte written in BuildBodyForNet, so
            // changing the body means changing this size too.
            requestSize += 1;                         // plus the reserved byte.
            reservedByte = 0;
        }

        public bool SendStorageCleanup(
            NetworkStream theNetStream,
            BinaryReader br,
            ushort notificationID
            )
        {
            try
            {
                bool result = true;
                result = SendMessage(theNetStream, br, notificationID);
                return result;
            }
            catch (IOException ex)
            {
                // An IOException is logged as a timeout before the general catch can see it. Both
                // handlers rethrow after setting etcpStatus, so callers must catch as well.
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendStorageCleanup : Timeout ", ex);
                throw;
            }
            catch (Exception ex) 
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendStorageCleanup : Exception ", ex);
                throw;
            }
            finally 
            {
                Dispose();
            }
        }


        /* IEtcpByteConvertion Interface */
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);             // 1 byte reseved
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
