using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// Opens an RSI channel on the serial link: sends the connect request with the caller's request ID and reads the
  /// channel ID the target gives.
  /// </summary>
  internal class RsiConnect : RsiMessageProc
  {
    private const byte ISA_RQ_RSI_CONNECT = (byte)EtcpRequestCode.IsaConnect;
    private ushort requestID;
    private ushort channelID = 0xFFFF;

    public ushort ChannelID
    {
      get { return channelID; }
    }

    public RsiConnect()
    {
      this.requestCode = ISA_RQ_RSI_CONNECT;
      this.requestSize = RsiCommonHeader.RSI_HEADER_SIZE + 2 + 4;
    }

    public bool SendConnect(Stream theNetStream, BinaryReader br, ushort destResNumber, ushort theRequestID)
    {
      try
      {
        requestID = theRequestID;
        return SendMessage(theNetStream, br, destResNumber, 0);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendConnect : Timeout ", e);
        return false;
      }
      finally
      {
        Dispose();
      }
    }

    public override void BuildBodyForNet(BinaryWriter bw)
    {
      bw.WriteLittleEndianUInt16(requestID);
    }

    public override void ReadBodyFromNet(BinaryReader br)
    {
      channelID = br.ReadLittleEndianUInt16();
    }
  }
}
