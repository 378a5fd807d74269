/*
 * Sends an I/O unlock request for one variable address to the target. SendIoUnlock stores the
 * address and sends it through the base SendMessage. On failure it sets a status code, logs and
 * rethrows, and it calls Dispose in every case. The answer body is not parsed.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpIoUnlock.
    /// </summary>
    internal class EtcpIoUnlock : EtcpMessageProc
    {
        // ISA RSI MESSAGE CODE
        private const byte ISA_RQ_IO_UNLOCK = 36;		// UnLock
        private const byte QUESTION_SIZE = 15;
        private const byte ANSWER_SIZE = 11;

        // ISA VARIABLES
        // Request packet
        private byte reservedByte;
        private UInt32 ioVA;

        // FONCTIONS
        public EtcpIoUnlock()
        {
            requestCode = ISA_RQ_IO_UNLOCK;
            // A fixed 15 bytes. The body written below is 5 of them: one reserved byte and the
            // four-byte address.
            requestSize = QUESTION_SIZE;
            reservedByte = 0;
        }

        // Send EtcpIoUnlock...
        public bool SendIoUnlock(NetworkStream theNetStream, BinaryReader br,
                                        UInt32 theVA, UInt16 notificationID)
        {
            try
            {
                bool returnValue = true;

                ioVA = theVA;
                returnValue = base.SendMessage(theNetStream, br, notificationID);

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                // An IOException is recorded as a timeout before it is logged. Any other exception
                // is recorded as a system exception by the next handler, and both are rethrown.
                OpcForm.OPCLog.Error("SendIoUnlock : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoUnlock : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, ioVA); else
                bw.Write(ioVA);
        }

        /// <summary>
        /// Left empty: nothing is read from the answer body, so the caller's only result is
        /// SendMessage's boolean.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }

    }
}
