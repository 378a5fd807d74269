/*
 * Sends a request carrying a POU number and step ID, taken from a Str_breakpoint, and reads no
 * reply body. SendDebugSetBreakpoint stores the breakpoint in a field and then calls SendMessage,
 * and BuildBodyForNet writes the body from that field rather than from the argument.
 */
using System;
using System.IO;
using System.Net.Sockets;


namespace ZalveLia.OPC.DA
{
    class CipDebugSetBreakpoint : CipMessageProc
    {
        private const byte ISA_RQ_DBG_BKP_SET = 53;     // dbg_set_breakpoint

        private byte reservedByte;  // Reserved for align on Dword
        private Str_breakpoint breakpointToSet;

        #region Constructor

        /// <summary>
        /// The constructor of the class.
        /// This message is send only required by Change of Breakpoint action
        /// </summary>
        public CipDebugSetBreakpoint()
        {
            requestCode = ISA_RQ_DBG_BKP_SET;
            // 17 is ten more than the seven body bytes BuildBodyForNet writes: one reserved byte,
            // a two-byte POU number and a four-byte step ID.
            requestSize = (uint)17L;

            reservedByte = 0;
            breakpointToSet.pouNumber = 0;
            breakpointToSet.stepID = 0;
        }
        #endregion

        /// <summary>
        /// CipDebugSetBreakpoint. 
        /// </summary>
        public bool SendDebugSetBreakpoint(NetworkStream theNetStream, BinaryReader br,
                                         Str_breakpoint theBreakpoint, UInt16 notificationID)
        {
            try
            {
                bool commTest = true;

                // Must be stored before SendMessage, since the body is built from this field.
                breakpointToSet = theBreakpoint;

                commTest = SendMessage(theNetStream, br, notificationID);

                return commTest;
            }
            catch (IOException excpt)
            {
                // IO failures are recorded as a timeout and other exceptions as a system error;
                // both are logged and rethrown, so the caller gets the exception rather than a
                // false result.
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDebugSetBreakpoint : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDebugSetBreakpoint : Exception ", exp);
                throw;
            }
            finally
            {
                // Runs on every exit, including the rethrow paths.
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);

            // Both branches write the POU number before the step ID; this order must match the
            // seven bytes counted in requestSize.
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt16(breakpointToSet.pouNumber);
                bw.WriteLittleEndianUInt32(breakpointToSet.stepID);
            }
            else
            {
                bw.Write(breakpointToSet.pouNumber);
                bw.Write(breakpointToSet.stepID);
            }
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // no body
        }
    }
}
