/*
 * Sends a request that removes one debug breakpoint, identified by POU number and step ID, from a
 * target resource. SendDebugRemoveBreakpoint stores the breakpoint for BuildBodyForNet to
 * serialize, and the reply has no body to parse.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  class RsiDebugRemoveBreakpoint : RsiMessageProc
  {
    const byte ISA_RQ_DBG_BKP_REM = 0x36;  // code for Debug Remove Breakpoint

    private byte reservedByte;
    private Str_breakpoint breakpointToRemove;

    public RsiDebugRemoveBreakpoint ()
    {
      requestCode = ISA_RQ_DBG_BKP_REM;
      // 28 is 21 plus 7 body bytes: one reserved byte, a 16-bit POU number and a 32-bit step ID.
      requestSize = 28;

      reservedByte = 0;
      breakpointToRemove.pouNumber = 0;
      breakpointToRemove.stepID = 0;
    }

    public bool SendDebugRemoveBreakpoint (Stream theNetStream, BinaryReader br, Str_breakpoint theBreakpoint, ushort destResNumber, ushort rsiChannel)
    {
      bool rsiSuccess = true;
      try {
        // Stored before sending, because BuildBodyForNet reads this field, not the argument.
        breakpointToRemove = theBreakpoint;

        rsiSuccess = SendMessage (theNetStream, br, destResNumber, rsiChannel);

        return rsiSuccess;
      }
      catch ( System.IO.IOException ioEx ) {

        // An IOException is reported as a timeout and anything else as a system error; both are
        // logged and rethrown, and Dispose runs on every path.
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error ("SendDebugRemoveBreakpoint : Timeout ", ioEx);
        throw;
      }
      catch ( Exception sysEx ) {

        rsiStatus = RsiError.Rsi_Err_SystemException;
        OpcForm.OPCLog.Error ("SendDebugRemoveBreakpoint : Exception ", sysEx);
        throw;
      }
      finally {
        Dispose ();
      }
    }

    public override void BuildBodyForNet (BinaryWriter bw)
    {
      bw.Write (reservedByte);
      if ( BitConverter.IsLittleEndian == true ) {
        bw.WriteLittleEndianUInt16 (breakpointToRemove.pouNumber);
        bw.WriteLittleEndianUInt32 (breakpointToRemove.stepID);
      }
      else {
        bw.Write (breakpointToRemove.pouNumber);
        bw.Write (breakpointToRemove.stepID);
      }
    }

    public override void ReadBodyFromNet (BinaryReader br)
    {
      // read nothing
    }
  }

}
