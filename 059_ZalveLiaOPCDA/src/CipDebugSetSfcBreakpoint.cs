/*
 * Sends a request with a breakpoint type and the four-byte address of an SFC step or transition,
 * and reads no reply body. SendDebugSetSfcBreakpoint stores both arguments in fields before
 * calling SendMessage, and BuildBodyForNet writes them from those fields.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    class CipDebugSetSfcBreakpoint : CipMessageProc
    {
        private const byte ISA_RQ_BKPSFC_SET = 0x2B;    // dbg_set_sfc_bkp

        private byte reservedByte;  
        private UInt32 stepOrTransitionVa;
        private IsaSfcBreakpointType breakpointType;

        #region Constructor

        /// <summary>
        /// The constructor of the class.
        /// This message is send only required by Change of Breakpoint action
        /// </summary>
        public CipDebugSetSfcBreakpoint()
        {
            requestCode = ISA_RQ_BKPSFC_SET;
            // 17 is ten more than the seven body bytes: two reserved bytes, one type byte and the
            // four-byte address.
            requestSize = (uint)17L;

            reservedByte = 0;
            stepOrTransitionVa = 0;
            // Stays the default until a send stores the caller's type.
            breakpointType = IsaSfcBreakpointType.IsaSfcBreakpointUnknown;
        }

        public bool SendDebugSetSfcBreakpoint(NetworkStream theNetStream, BinaryReader br,
                                      IsaSfcBreakpointType theBreakpointType, UInt32 theBreakpointVA,
                                      UInt16 notificationID)
        {
            try
            {
                bool commTest = true;
                
                // Set before SendMessage because the body is built from the fields, not the
                // arguments.
                stepOrTransitionVa = theBreakpointVA;
                breakpointType = theBreakpointType;

                commTest = SendMessage(theNetStream, br, notificationID);

                return commTest;
            }
            catch (IOException excpt)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDebugSetSfcBreakpoint : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDebugSetSfcBreakpoint : Exception ", exp);
                throw;
            }
            finally
            {
                // Dispose runs on every path, including after either catch block rethrows.
                Dispose();
            }
        }
        #endregion

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            // The reserved byte is written twice; dropping one would shift the type and the
            // address and no longer fill the seven bytes counted in requestSize.
            bw.Write(reservedByte);
            // The enum is narrowed to one byte, so only its low eight bits are sent.
            bw.Write((byte)breakpointType);
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(stepOrTransitionVa);
            }
            else
            {
                bw.Write(stepOrTransitionVa);
            }
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // no body
        }
    }
}
