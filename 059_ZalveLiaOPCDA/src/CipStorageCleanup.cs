/*
 * Sends a storage cleanup request whose body is a single zero byte and expects no answer body.
 * SendStorageCleanup delegates to the inherited SendMessage. It maps an IOException to a timeout
 * status and other exceptions to a system-exception status before rethrowing, and it disposes the
 * instance afterward.
 */
using System;
using System.IO;
using System.Security;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
  class CipStorageCleanup : CipMessageProc
  {
    private const byte ISA_RQ_CMG_CLEANUP  = 90;
    private byte reservedByte;

    public CipStorageCleanup()
    {
      requestCode    = ISA_RQ_CMG_CLEANUP;
      // 11 is ten more than the one-byte body, matching the other requests here.
      requestSize    = 11;
      reservedByte   = 0;
    }

    public bool SendStorageCleanup(NetworkStream theNetStream, BinaryReader br,
      UInt16 notificationID)
    {
      try
      {
        bool ok = true;

        ok = SendMessage(theNetStream, br, notificationID);

        return ok;
      }
      catch (System.IO.IOException ioex)
      {
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        OpcForm.OPCLog.Error("SendStorageCleanup : Timeout ", ioex);
        throw;
      }
      catch (Exception ex)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;
        OpcForm.OPCLog.Error("SendStorageCleanup : Exception ", ex);
        throw;
      }
      finally
      {
        Dispose();
      }
    }

    public override void BuildBodyForNet(System.IO.BinaryWriter bw)
    {
      bw.Write(reservedByte);
    }

    public override void ReadBodyFromNet(System.IO.BinaryReader br)
    {
      // No answer
    }
  }
}
