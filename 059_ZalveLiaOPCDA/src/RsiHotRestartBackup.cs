/*
 * Sends a hot-restart backup request with an empty body and reads nothing back.
 * SendHotRestartBackup returns the send result, records a timeout status for an IOException and a
 * system-error status for other exceptions, logs and rethrows them, and disposes the message in
 * every case.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
  class RsiHotRestartBackup : RsiMessageProc
  {
    const byte ISA_RQ_HOT_BACKUP = 0x2f; // message code of this req
    public RsiHotRestartBackup ()
    {
      requestCode = ISA_RQ_HOT_BACKUP;
      // 21 is the size with an empty body, since both body methods write and read nothing.
      requestSize = 21;
    }

    public bool SendHotRestartBackup (Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
    {
      bool rsiSuccess = true;
      try {

        rsiSuccess = SendMessage (theNetStream, br, destResNumber, rsiChannel);

        return rsiSuccess;
      }
      catch ( System.IO.IOException ioEx ) {

        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error ("SendHotRestartBackup : Timeout ", ioEx);
        throw;
      }
      catch ( Exception sysEx ) {

        rsiStatus = RsiError.Rsi_Err_SystemException;
        OpcForm.OPCLog.Error ("SendHotRestartBackup : Exception ", sysEx);
        throw;
      }
      finally {
        Dispose ();
      }
    }

    public override void BuildBodyForNet (BinaryWriter bw)
    {
    }

    public override void ReadBodyFromNet (BinaryReader br)
    {
    }
  }

}
