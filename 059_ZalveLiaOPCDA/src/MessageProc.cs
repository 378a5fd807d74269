using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ETCP frame header, 8 bytes: command code, reserved byte, notification ID (2), message length (4) counting the
  /// header itself.
  /// </summary>
  internal class EtcpCommonHeader : IEtcpHeaderSerialization
  {
    /// <summary>
    /// This is a byte count, not a bit count: it is the header length that goes into the frame
    /// length.
    /// </summary>
    public const uint BITSIZE = 8;

    byte commandCode;
    uint messageLength;
    ushort notificationID;

    public byte CommandCode { get { return commandCode; } }
    public uint MessageLength { get { return messageLength; } set { messageLength = value; } }
    public ushort NotificationID { get { return notificationID; } }

    public EtcpCommonHeader(ushort notifID) : this(0, 0, notifID) { }

    public EtcpCommonHeader(byte command, uint msgSize, ushort notifID)
    {
      commandCode = command;
      messageLength = msgSize;
      notificationID = notifID;
    }

    public void BuildHeaderForNet(BinaryWriter bw)
    {
      bw.Write(commandCode);
      bw.Write((byte)0);
      if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt16(notificationID); else bw.Write(notificationID);
      if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(messageLength); else bw.Write(messageLength);
    }

    public void ReadHeaderFromNet(BinaryReader br)
    {
      commandCode = br.ReadByte();
      // The reserved byte is read and dropped so that the following fields stay at their offsets.
      br.ReadByte();
      notificationID = BitConverter.IsLittleEndian ? br.ReadLittleEndianUInt16() : br.ReadUInt16();
      messageLength = BitConverter.IsLittleEndian ? br.ReadLittleEndianUInt32() : br.ReadUInt32();
    }
  }

  /// <summary>The CIP driver carries the same IXL frame header as ETCP.</summary>
  internal class CipCommonHeader : EtcpCommonHeader, ICipHeaderSerialization
  {
    public CipCommonHeader(ushort notifID) : base(notifID) { }
    public CipCommonHeader(byte command, uint msgSize, ushort notifID) : base(command, msgSize, notifID) { }
  }

  /// <summary>
  /// Base of the ETCP request messages: sends header and body, then reads the answer header (request code +
  /// EtcpAnswerCode), the generic answer part (error number, return check, integrity flag) and the message's own body.
  /// </summary>
  internal abstract class EtcpMessageProc : IEtcpBodySerialization, IDisposable
  {
    public const byte EtcpAnswerCode = 0x80;
    /// <summary>Generic answer code: an error answer holding only the generic part.</summary>
    public const byte GENERIC_MSG_PROC_ANS = 0xFF;
    /// <summary>
    /// 8 header bytes plus 2 more gives 10.
    /// </summary>
    public const uint MSG_FIXED_HEADER_SIZE = EtcpCommonHeader.BITSIZE + 2;
    public const uint SIZEOF_CIP_MSG_HEADERPART = MSG_FIXED_HEADER_SIZE;
    /// <summary>
    /// 10 plus 3 gives 13.
    /// </summary>
    public const uint ETCP_SYS_CTRL_REQ_SIZE = MSG_FIXED_HEADER_SIZE + 3;

    protected byte requestCode;
    protected uint requestSize;
    protected uint answerSize;
    protected uint errNo;
    protected IsaReturnedCheck retCheck;
    protected EtcpError etcpStatus;
    protected MemoryStream txMemStream;

    public uint ErrNo { get { return errNo; } }
    public IsaReturnedCheck RetCheck { get { return retCheck; } }
    public EtcpError EtcpStatus { get { return etcpStatus; } }
    public uint RequestSize { get { return requestSize; } }

    public abstract void BuildBodyForNet(BinaryWriter bw);
    public abstract void ReadBodyFromNet(BinaryReader br);

    /// <summary>Writes the frame into a memory stream: header, then body; the length counts both.</summary>
    public MemoryStream BuildMessageForNet(ushort notificationID)
    {
      MemoryStream body = new MemoryStream();
      BuildBodyForNet(new BinaryWriter(body));
      MemoryStream ms = new MemoryStream();
      BinaryWriter bw = new BinaryWriter(ms);
      // The length field counts the 8 header bytes plus the body, so a 6-byte body gives a length
      // of 14.
      new EtcpCommonHeader(requestCode, EtcpCommonHeader.BITSIZE + (uint)body.Length, notificationID).BuildHeaderForNet(bw);
      bw.Write(body.ToArray());
      return ms;
    }

    public bool SendMessage(Stream theNetStream, BinaryReader br, ushort notificationID)
    {
      // Results from a previous send are reset so they do not leak into this one.
      errNo = 0;
      retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
      etcpStatus = EtcpError.Etcp_Err_OK;
      txMemStream = BuildMessageForNet(notificationID);
      theNetStream.Write(txMemStream.ToArray(), 0, (int)txMemStream.Length);
      return ReadAnswer(br);
    }

    /// <summary>Reads the answer: false with etcpStatus set when the code, error number or return check says so.</summary>
    public bool ReadAnswer(BinaryReader br)
    {
      EtcpCommonHeader rx = new EtcpCommonHeader(0);
      rx.ReadHeaderFromNet(br);
      EtcpGenericAnswerBody generic = new EtcpGenericAnswerBody();
      generic.ReadBodyFromNet(br);
      errNo = generic.ErrNo;
      retCheck = generic.Rc_Trc;
      answerSize = rx.MessageLength;
      // The answer code is the request code plus 0x80, wrapped to a byte, so request 0x05 expects
      // answer 0x85.
      if (rx.CommandCode != (byte)(requestCode + EtcpAnswerCode))
      {
        etcpStatus = rx.CommandCode == GENERIC_MSG_PROC_ANS ? EtcpError.Etcp_Err_RxGenericError : EtcpError.Etcp_Err_RxBadAnswerCode;
        // Drains the rest of the frame past the header and the generic part so the next read
        // starts on a frame boundary. If MessageLength is below 14, the unsigned subtraction
        // wraps, and Skip rejects the result.
        Skip(br, rx.MessageLength - MSG_FIXED_HEADER_SIZE - 4);
        return false;
      }
      if (errNo != 0 || retCheck != IsaReturnedCheck.ISA_RC_SUCCESSFUL)
      {
        // A nonzero error number takes precedence over the return check when setting the status.
        etcpStatus = errNo != 0 ? EtcpError.Etcp_Err_RxGenericError : EtcpError.Etcp_Err_RxBadRetCheck;
        Skip(br, rx.MessageLength - MSG_FIXED_HEADER_SIZE - 4);
        return false;
      }
      ReadBodyFromNet(br);
      return true;
    }

    static void Skip(BinaryReader br, uint count)
    {
      // Skip does nothing for a count of 0 or of 1 MiB (0x100000) and above, which also absorbs a
      // wrapped subtraction.
      if (count > 0 && count < 0x100000) br.ReadBytes((int)count);
    }

    public void Dispose()
    {
      if (txMemStream != null)
      {
        txMemStream.Close();
        txMemStream = null;
      }
    }
  }

  /// <summary>The CIP messages are IXL frames of the same layout, sent through the CIP driver.</summary>
  internal abstract class CipMessageProc : EtcpMessageProc, ICipBodySerialization
  {
    /// <summary>
    /// This hides rather than overrides the base method, so the null-stream path runs only when
    /// called through a CipMessageProc reference.
    /// </summary>
    public new bool SendMessage(Stream theNetStream, BinaryReader br, ushort notificationID)
    {
      // A null stream sends the frame through IDeviceConnect instead of writing it directly.
      if (theNetStream != null) return base.SendMessage(theNetStream, br, notificationID);
      errNo = 0;
      retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
      etcpStatus = EtcpError.Etcp_Err_OK;
      txMemStream = BuildMessageForNet(notificationID);
      BinaryReader answer;
      if (!IDeviceConnect.SendIXLMessage(notificationID, txMemStream, out answer))
      {
        // A failed driver send is reported as a timeout, and no answer is read.
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        return false;
      }
      return ReadAnswer(answer);
    }
  }

  /// <summary>
  /// Base of the RSI (serial) messages: RsiCommonHeader, body, 4-byte body checksum; the answer's body is buffered
  /// in brMS and checked before it is decoded.
  /// </summary>
  internal abstract class RsiMessageProc : IRsiBodySerialization, IDisposable
  {
    public const byte RsiAnswerCode = 0x80;
    public const byte GENERIC_MSG_PROC_ANS = 0xFF;
    public const uint MSG_FIXED_HEADER_SIZE = RsiCommonHeader.RSI_HEADER_SIZE;

    protected byte requestCode;
    protected uint requestSize;
    protected uint answerSize;
    protected uint errNo;
    protected IsaReturnedCheck retCheck;
    protected RsiError rsiStatus;
    protected BinaryReader brMS;
    protected MemoryStream txMemStream;

    public uint ErrNo { get { return errNo; } }
    public IsaReturnedCheck RetCheck { get { return retCheck; } }
    public RsiError RsiStatus { get { return rsiStatus; } }

    public abstract void BuildBodyForNet(BinaryWriter bw);
    public abstract void ReadBodyFromNet(BinaryReader br);

    public static uint ComputeTxBodyChecksum(MemoryStream theStream)
    {
      // The header bytes are excluded, so only the body is summed.
      return Sum(theStream.ToArray(), RsiCommonHeader.RSI_HEADER_SIZE, (int)theStream.Length);
    }

    public static uint ComputeRxBodyChecksum(MemoryStream theStream)
    {
      return Sum(theStream.ToArray(), 0, (int)theStream.Length);
    }

    static uint Sum(byte[] bytes, int from, int to)
    {
      uint sum = 0;
      // Sums bytes with unsigned wraparound, so 0x10, 0x20, 0xFF give 0x12F.
      for (int i = from; i < to; i++) sum += bytes[i];
      return sum;
    }

    public bool SendMessage(Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
    {
      errNo = 0;
      retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
      rsiStatus = RsiError.Rsi_Err_OK;
      MemoryStream body = new MemoryStream();
      BuildBodyForNet(new BinaryWriter(body));
      txMemStream = new MemoryStream();
      BinaryWriter bw = new BinaryWriter(txMemStream);
      // The length counts the header, the body and the 4 checksum bytes.
      new RsiCommonHeader(requestCode, RsiCommonHeader.RSI_HEADER_SIZE + (uint)body.Length + 4, destResNumber, rsiChannel).BuildHeaderForNet(bw);
      bw.Write(body.ToArray());
      // Computed before the checksum is written, so the checksum does not include its own bytes.
      uint sum = ComputeTxBodyChecksum(txMemStream);
      if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(sum); else bw.Write(sum);
      theNetStream.Write(txMemStream.ToArray(), 0, (int)txMemStream.Length);

      RsiCommonHeader rx = new RsiCommonHeader();
      rx.ReadHeaderFromNet(br);
      answerSize = rx.MessageLength;
      // A checksum failure does not stop the read, so the body and checksum are still consumed and
      // the stream stays aligned.
      if (!rx.IsRxHeaderChecksumOK) rsiStatus = RsiError.Rsi_Err_BadHeaderChecksum;
      // Clamped to 0 when the length does not exceed header plus checksum, which avoids unsigned
      // underflow.
      uint bodyLength = rx.MessageLength > RsiCommonHeader.RSI_HEADER_SIZE + 4 ? rx.MessageLength - RsiCommonHeader.RSI_HEADER_SIZE - 4 : 0;
      MemoryStream rxBody = new MemoryStream(br.ReadBytes((int)bodyLength));
      uint rxSum = BitConverter.IsLittleEndian ? br.ReadLittleEndianUInt32() : br.ReadUInt32();
      if (ComputeRxBodyChecksum(rxBody) != rxSum) rsiStatus = RsiError.Rsi_Err_BadBodyChecksum;
      brMS = new BinaryReader(rxBody);
      // A wrong answer code replaces any checksum status. A generic answer is still decoded from
      // the buffered body.
      if (rx.CommandCode != (byte)(requestCode + RsiAnswerCode))
      {
        if (rx.CommandCode == GENERIC_MSG_PROC_ANS)
        {
          RsiGenericAnswerBody generic = new RsiGenericAnswerBody();
          generic.ReadBodyFromNet(brMS);
          errNo = generic.ErrNo;
          retCheck = generic.Rc_Trc;
          rsiStatus = RsiError.Rsi_Err_RxGenericError;
        }
        else
        {
          rsiStatus = RsiError.Rsi_Err_RxBadAnswerCode;
        }
        return false;
      }
      // A header or body checksum failure fails the call even when the answer code matches.
      if (rsiStatus != RsiError.Rsi_Err_OK) return false;
      ReadBodyFromNet(brMS);
      return true;
    }

    public void Dispose()
    {
      if (txMemStream != null)
      {
        txMemStream.Close();
        txMemStream = null;
      }
    }
  }
}
