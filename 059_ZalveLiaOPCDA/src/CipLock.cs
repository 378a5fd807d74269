/*
 * Sends a request naming a memory region by a four-byte address and a four-byte size, and reads no
 * reply body. SendIoLockEnh copies both arguments into fields, and BuildBodyForNet writes a
 * reserved byte followed by them.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    class CipLock : CipMessageProc
    {
        private const byte ISA_RQ_IO_LOCK_ENH = 0x3E;   //    // enhanced lock I/O in RAM

        private byte reservedByte; 
        private UInt32 varVA;
        private UInt32 varSize;

        #region Constructor

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        public CipLock()
        {
            requestCode = ISA_RQ_IO_LOCK_ENH;
          
            // 19 is ten more than the nine body bytes: one reserved byte, the address and the
            // size.
            requestSize = (uint)19L;

            reservedByte = 0;

            varVA = 0;
            varSize = 0;
        }
        #endregion

        /// <summary>
        ///  CipLock
        /// </summary>
        public bool SendIoLockEnh(NetworkStream theNetStream, BinaryReader br,
                                  UInt32 theVA, UInt32 theSize, UInt16 notificationID)
        {
            try
            {
                bool commTest = true;

                // These must be set before SendMessage; the body is built from the fields, not
                // from the arguments.
                varVA = theVA;
                varSize = theSize;

                commTest = SendMessage(theNetStream, br, notificationID);

                return commTest;
            }
            catch (IOException excpt)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoLockEnh : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoLockEnh : Exception ", exp);
                throw;
            }
            finally
            {
                // Runs on every exit, including after a caught exception is rethrown.
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(varVA);
            }
            else
            {
                bw.Write(varVA);
            }
            // The size follows the address; swapping them would change what the receiver reads.
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(varSize);
            }
            else
            {
                bw.Write(varSize);
            }
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            
        }
    }
}
