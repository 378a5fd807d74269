/*
 * Sends an I/O lock request, request code 35, for one VA through RsiMessageProc, addressed by
 * destination resource and channel. SendIoLock stores the VA and calls SendMessage.
 * BuildBodyForNet writes a reserved zero byte and the 32-bit VA, five bytes in all, and no reply
 * body is read. Errors set rsiStatus, are logged and rethrown, and Dispose runs in finally.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class RsiIoLock : RsiMessageProc
    {
        const byte ISA_RQ_IO_LOCK = 35;

        private byte reservedByte;
        private UInt32 ioVA;

        public RsiIoLock() : base()
        {
            requestCode = ISA_RQ_IO_LOCK;
            requestSize = 26;
            reservedByte = 0;
        }

        public bool SendIoLock(Stream theNetStream, BinaryReader br, UInt32 theVA, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool retVal = true;

                // BuildBodyForNet writes this field, so it is set before SendMessage.
                ioVA = theVA;
                retVal &= SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return retVal;
            }
            catch (IOException e)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoLock : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {   
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoLock : Exception ", e);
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
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(ioVA);
            else bw.Write(ioVA);
        }
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
