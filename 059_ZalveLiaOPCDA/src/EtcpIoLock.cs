// ETCP form of CipIoLock (CipIoLock.cs): the same request, sent over the ETCP link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    class EtcpIoLock : EtcpMessageProc
    {
        const byte ISA_RQ_IO_LOCK = 35;

        private byte reservedByte;
        private UInt32 ioVA;

        public EtcpIoLock() : base()
        {
            requestCode = ISA_RQ_IO_LOCK;
            requestSize = 15;
            reservedByte = 0;
        }

        /// <summary>
        /// Sends one I/O lock request for the variable at theVA. Returns the result of SendMessage,
        /// and the message is disposed on every path, so each instance serves a single send.
        /// </summary>
        public bool SendIoLock(NetworkStream theNetStream, BinaryReader br, UInt32 theVA, UInt16 notificationID)
        {
            try
            {
                bool retVal = true;

                ioVA = theVA;
                retVal &= SendMessage(theNetStream, br, notificationID);
                return retVal;
            }
            catch (IOException e)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoLock : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoLock : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// The body is one reserved zero byte followed by the 32-bit variable address in
        /// little-endian order on every host.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(ioVA);
            else bw.Write(ioVA);
        }
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
