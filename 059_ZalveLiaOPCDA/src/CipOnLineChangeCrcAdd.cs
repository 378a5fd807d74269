/*
 * Sends a request carrying a 32-bit delta CRC to the target and expects no answer body.
 * SendOnLineChangeCrcAdd stores the CRC, calls the inherited SendMessage and disposes the instance
 * afterward. BuildBodyForNet writes two fixed bytes followed by the CRC.
 */
using System;
using System.IO;
using System.Security;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
  internal class CipOnLineChangeCrcAdd : CipMessageProc
  {
    private const byte ISA_RQ_DWNMDF_RDBCRCADD = 46;
    private byte reservedByte1;
    private byte reservedByte2;
    private uint deltaCRC;

    public uint DeltaCRC
    {
      get { return deltaCRC; }
      set { deltaCRC = value; }
    }

    public CipOnLineChangeCrcAdd()
    {
      requestCode    = ISA_RQ_DWNMDF_RDBCRCADD;
      requestSize    = 16;
      reservedByte1  = 0;
      reservedByte2  = 1;
      deltaCRC       = 0;
    }

    public bool SendOnLineChangeCrcAdd(NetworkStream theNetStream, BinaryReader br,
      uint theDeltaCRC, UInt16 notificationID)
    {
      try
      {
        bool ok = true;
        // Stored before SendMessage so that the body built for this request carries the caller's
        // value.
        deltaCRC = theDeltaCRC;

        ok = SendMessage(theNetStream, br, notificationID);

        return ok;
      }
      catch (System.IO.IOException ioex)
      {
        // An IOException is reported as a timeout and any other exception as a system exception;
        // both are rethrown.
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        OpcForm.OPCLog.Error("SendOnLineChangeCrcAdd : Timeout ", ioex);
        throw;
      }
      catch (Exception ex)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;
        OpcForm.OPCLog.Error("SendOnLineChangeCrcAdd : Exception ", ex);
        throw;
      }
      finally
      {
        Dispose();
      }
    }

    public override void BuildBodyForNet(System.IO.BinaryWriter bw)
    {
      bw.Write(reservedByte1);
      bw.Write(reservedByte2);
      // The CRC writer is chosen by host byte order. The body totals 6 bytes, ten short of
      // requestSize 16.
      if (BitConverter.IsLittleEndian)
      {
        bw.WriteLittleEndianUInt32(deltaCRC);
      }
      else
      {
        bw.Write(deltaCRC);
      }
    }

    public override void ReadBodyFromNet(System.IO.BinaryReader br)
    {
      // No answer
    }
  }
}
