/*
 * Asks for a resource to be terminated, request code 81. The resource to stop, resNumber, is
 * separate from destResNumber and rsiChannel, which address the message. BuildBodyForNet writes a
 * one-byte field and then the 16-bit resource number, and no reply body is read. Errors set
 * rsiStatus, are logged and rethrown, and Dispose runs in finally.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class RsiTerminateResource : RsiMessageProc
    {
        const byte ISA_RQ_CMG_KER_TERMINATE = 81;

        private byte retCode;
        private UInt16 resourceNumber;

        public RsiTerminateResource()
            : base()
        {
            requestCode = ISA_RQ_CMG_KER_TERMINATE;
            requestSize = 24;
            retCode = 0;
        }

        public bool SendTerminateResource(Stream theNetStream, BinaryReader br, UInt16 resNumber, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool retVal = true;

                // BuildBodyForNet writes this field, so it must hold the target before SendMessage
                // runs.
                resourceNumber = resNumber;
                retVal &= SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return retVal;
            }
            catch (IOException e)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendTerminateResource : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendTerminateResource : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Only the constructor sets retCode, to 0, so the leading byte sent is always zero.
            bw.Write(retCode);
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt16(resourceNumber);
            else bw.Write(resourceNumber);
        }
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
