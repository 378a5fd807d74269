/*
 * Sends an unlock request for a variable given by varVA and its size. SendIoUnlockEnh stores the
 * two values and calls the inherited SendMessage, disposing the instance afterwards.
 * BuildBodyForNet writes a reserved byte followed by the two 32-bit values, and the answer body is
 * not read.
 */
using System;
using System.Net.Sockets;
using System.IO;
//-----------------------------------------------------------------------------

namespace ZalveLia.OPC.DA
{
    class CipUnlock : CipMessageProc
    {
        const byte ISA_RQ_IO_UNLOCK_ENH = 0x3f; /** Request Code of ISA_RQ_IO_UNLOCK_ENH(unlock for HMI2.3)  :  code 63 (0x3f) */
        #region class data
        byte reservedByte;
        uint varVA;
        uint varSize;
        #endregion
        public CipUnlock()
        {
            this.requestCode = ISA_RQ_IO_UNLOCK_ENH;
            // A fixed size, because the body is always 9 bytes: the reserved byte and two 4-byte
            // values.
            this.requestSize = 19; /* Request Size of  ISA_RQ_IO_UNLOCK_ENH : 19Bytes */
            reservedByte = 0;
        }
        public bool SendIoUnlockEnh(NetworkStream theNetStream, BinaryReader br, 
            uint theVA, uint theSize, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;
                this.varVA = theVA;
                this.varSize = theSize;

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                // The status is set before the rethrow, so callers that inspect etcpStatus can see
                // that the send timed out.
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoUnlockEnh : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoUnlockEnh : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte); /* reservedBtite */

            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(varVA);
            else
                bw.Write(varVA);

            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(varSize);
            else
                bw.Write(varSize);
        }
        /// <summary>
        /// Nothing from the answer body is kept.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {

        }
    }
}
//-----------------------------------------------------------------------------
