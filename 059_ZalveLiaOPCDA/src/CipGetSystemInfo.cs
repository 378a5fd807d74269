/*
 * Asks a target for its system information and parses the reply into a name, an OS string and a
 * 16-bit version, exposed through read-only properties. SendGetSystemInfo clears the previous
 * results and hands off to the inherited SendMessage. BuildBodyForNet supplies the request body,
 * and ReadBodyFromNet decodes the answer fields in order. Errors are logged, recorded in
 * etcpStatus and rethrown, and the instance is disposed on every path.
 */
using System;
using System.IO;
using System.Security;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
  internal class CipGetSystemInfo : CipMessageProc
  {
    private const byte ISA_RQ_CMG_GET_SYSTEM_INFO = 111;
    private byte reservedByte;
    private string targetName;
    private UInt16 targetVersion;
    private string targetOS;
    private const byte ANSWER_NAME_SIZE = 15;

    public string TargetName
    {
      get { return targetName; }
    }
    public string TargetOS
    {
      get { return targetOS; }
    }
    public UInt16 TargetVersion
    {
      get { return targetVersion; }
    }

    public CipGetSystemInfo()
    {
      requestCode    = ISA_RQ_CMG_GET_SYSTEM_INFO;
      // 14 is ten more than the four body bytes written by BuildBodyForNet, the same gap as in the
      // other requests in these files.
      requestSize    = 14;
      reservedByte   = 0;

      targetName     = "";
      targetVersion  = 0;
      targetOS       = "";
    }

    public bool SendGetSystemInfo(NetworkStream theNetStream, BinaryReader br,
      UInt16 notificationID)
    {
      try
      {
        bool ok = true;
        // Cleared first, so a failed or unanswered request leaves empty results rather than the
        // previous target's values.
        targetName     = "";
        targetVersion  = 0;
        targetOS       = "";

        ok = SendMessage(theNetStream, br, notificationID);

        return ok;
      }
      catch (System.IO.IOException ioex)
      {
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        OpcForm.OPCLog.Error("SendGetSystemInfo : Timeout ", ioex);
        throw;
      }
      catch (Exception ex)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;
        OpcForm.OPCLog.Error("SendGetSystemInfo : Exception ", ex);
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
      bw.Write(reservedByte);
      bw.Write(reservedByte);
      bw.Write(reservedByte);
    }

    public override void ReadBodyFromNet(System.IO.BinaryReader br)
    {
      reservedByte   = br.ReadByte();
      reservedByte   = br.ReadByte();

      char[] charArray = new char[ANSWER_NAME_SIZE];
      // ReadChars counts characters in the reader's encoding, not bytes, and the whole
      // 15-character field is kept untrimmed, padding included.
      charArray = br.ReadChars(charArray.Length);
      string aStr = new string(charArray);
      targetName = aStr;

      reservedByte = br.ReadByte();

      if (BitConverter.IsLittleEndian)
      {
        targetVersion  = br.ReadLittleEndianUInt16();
      }
      else
      {
        targetVersion  = br.ReadUInt16();
      }

      charArray = br.ReadChars(charArray.Length);
      string osStr = new string(charArray);
      targetOS = osStr;

      reservedByte = br.ReadByte();
    }
  }
}
