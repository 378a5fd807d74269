/*
 * Sets a debugger breakpoint on the controller, given as a POU number and a step ID.
 * SendDebugSetBreakpoint stores the breakpoint and calls the inherited SendMessage with a fixed
 * request size. BuildBodyForNet writes a reserved byte, then the POU number and step ID, and no
 * reply fields are parsed.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class EtcpDebugSetBreakpoint : EtcpMessageProc
    {
        private const byte ISA_RQ_DBG_BKP_SET = 0x35;

        #region Fields creation

        private byte reservedByte;                              // Reserved and should be set to 0.
        private Str_breakpoint breakpointToSet;                 // breakpoint to set.

        #endregion

        public EtcpDebugSetBreakpoint()
        {
            requestCode = ISA_RQ_DBG_BKP_SET;
            requestSize = EtcpMessageCode.ETCP_DBG_BKP_SET_REQ_SIZE;
            reservedByte = 0;
            // Both parts start at 0 until a send supplies the real breakpoint.
            breakpointToSet.pouNumber = 0;
            breakpointToSet.stepID = 0;
        }

        public bool SendDebugSetBreakpoint(NetworkStream theNetStream, BinaryReader br, Str_breakpoint theBreakpoint, UInt16 notificationID)
        {
            try
            {
                bool bResponse = true;
                // Stored before SendMessage so the body written during this send uses this
                // breakpoint.
                breakpointToSet = theBreakpoint;

                bResponse = SendMessage(theNetStream, br, notificationID);
                return bResponse;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDebugSetBreakpoint : Timeout ", ex);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDebugSetBreakpoint : Exception ", e);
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
            bw.Write(reservedByte);
            /* data always sent little endian */
            if (System.BitConverter.IsLittleEndian)
            {
                // On a little-endian host these helpers reverse the byte order, giving 2 bytes and
                // then 4 bytes after the reserved byte. POU 2 with step 0x10 becomes 00, then 00
                // 02, then 00 00 00 10, seven body bytes in all.
                bw.WriteLittleEndianUInt16(breakpointToSet.pouNumber);
                bw.WriteLittleEndianUInt32(breakpointToSet.stepID);
            }
            else
            {
                bw.Write(breakpointToSet.pouNumber);
                bw.Write(breakpointToSet.stepID);
            }
        }

        #endregion

        #region EtcpMessageProc Implementation

        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
        #endregion

    }
}
