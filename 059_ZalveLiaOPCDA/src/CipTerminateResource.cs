/*
 * Asks the controller kernel to terminate one resource, identified by number.
 * SendTerminateResource stores the number and calls the inherited SendMessage with a fixed request
 * size. BuildBodyForNet writes a zero byte followed by the 16-bit number, and no reply fields are
 * parsed.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class CipTerminateResource:CipMessageProc
    {
        private const byte  ISA_RQ_CMG_KER_TERMINATE	= 0x51;		/* Terminate a resource within the kernel						*/


        #region Fields creation
        private byte retCode;                               // should be set to 0
        private UInt16 resourceNumber;                      // Number of resource to terminate
        #endregion

        public CipTerminateResource():base()
        {
            this.requestCode = ISA_RQ_CMG_KER_TERMINATE;
            this.requestSize = ETCP_SYS_CTRL_REQ_SIZE;
            this.retCode = 0;
        }

        public bool SendTerminateResource(NetworkStream theNetStream, BinaryReader br, UInt16 resNumber, UInt16 notificationID)
        {
            try
            {
                bool bResponse = true;

                // Must be set before SendMessage so that the body written for this request carries
                // this call's number.
                resourceNumber = resNumber;

                bResponse = SendMessage(theNetStream, br, notificationID);
                return bResponse;
            }
            catch (System.IO.IOException ex)
            {
                // An IOException during the send is recorded as a timeout; any other exception is
                // recorded as a system exception. Both are logged and rethrown.
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendTerminateResource : Timeout ", ex);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendTerminateResource : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        #region EtcpMessageProc Implementation

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            //reserved byte
            bw.Write(this.retCode);

            // On a little-endian host the bytes are reversed, so resource 5 is written as 0x00
            // then 0x05, after the single zero byte.
            if (System.BitConverter.IsLittleEndian) { bw.WriteLittleEndianUInt16(resourceNumber); }
            else { bw.Write(resourceNumber); }
        }

        #endregion

        #region EtcpMessageProc Implementation

        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
        #endregion

    }
}
