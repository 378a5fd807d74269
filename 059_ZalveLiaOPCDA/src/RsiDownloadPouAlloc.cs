/*
 * Sends a body-less POU allocation download request to a target resource and reads no reply body.
 * SendDownloadPouAlloc returns the send result, marks an IOException as a timeout and other
 * exceptions as system errors before rethrowing, and always disposes afterwards.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  class RsiDownloadPouAlloc : RsiMessageProc
  {
    const byte ISA_RQ_DWN_POU_ALLOC = 0x12;   // message code for POU download request
    public RsiDownloadPouAlloc ()
    {
      requestCode = ISA_RQ_DWN_POU_ALLOC;
      // With no body bytes the request size stays at 21.
      requestSize = 21;

    }
    public bool SendDownloadPouAlloc (Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
    {
      bool rsiSuccess = true;
      try {

        rsiSuccess = SendMessage (theNetStream, br, destResNumber, rsiChannel);

        return rsiSuccess;

      }
      catch ( System.IO.IOException ioEx ) {

        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error ("SendDownloadPouAlloc : Timeout ", ioEx);
        throw;
      }
      catch ( Exception sysEx ) {

        rsiStatus = RsiError.Rsi_Err_SystemException;
        OpcForm.OPCLog.Error ("SendDownloadPouAlloc : Exception ", sysEx);
        throw;
      }
      finally {
        Dispose ();
      }


    }
    public override void BuildBodyForNet (System.IO.BinaryWriter bw)
    {
    }

    public override void ReadBodyFromNet (System.IO.BinaryReader br)
    {
    }
  }

}
