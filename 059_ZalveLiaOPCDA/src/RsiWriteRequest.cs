using System;
using System.Collections;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// RSI form of the write request: the variable list of CipWriteRequest (VA, type, element count, value), framed for
  /// the serial link. The answer's quality is set on every variable.
  /// </summary>
  internal class RsiWriteRequest : RsiMessageProc
  {
    private const byte INL_ISXL_WRITE_QUE = 2;
    private ICollection values;
    private bool flagVA;

    public RsiWriteRequest()
    {
      this.requestCode = INL_ISXL_WRITE_QUE;
      this.requestSize = RsiCommonHeader.RSI_HEADER_SIZE;
    }

    /// <param name="theFlagVA">as targetLockable in CipWriteRequest: the VA is sent with its top bit set</param>
    public bool SendRequest(Stream theNetStream, BinaryReader br, Hashtable theRequestList, bool theFlagVA,
      ushort destResNumber, ushort rsiChannel)
    {
      values = theRequestList.Values;
      flagVA = theFlagVA;
      // This starts as a communication failure, so if SendMessage throws, the finally block marks
      // every variable with that quality.
      Softing.OPCToolbox.EnumQuality quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_COMM_FAILURE;
      try
      {
        bool result = SendMessage(theNetStream, br, destResNumber, rsiChannel);
        // A completed exchange that returns false marks the variables as a device failure.
        quality = result ? Softing.OPCToolbox.EnumQuality.OPC_QUALITY_GOOD : Softing.OPCToolbox.EnumQuality.OPC_QUALITY_DEVICE_FAILURE;
        return result;
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("RsiWriteRequest : Timeout ", e);
        // The exception is rethrown after logging. The finally block still sets the quality and
        // disposes.
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;
        OpcForm.OPCLog.Error("RsiWriteRequest : Exception ", e);
        throw;
      }
      finally
      {
        // This runs on success, on a false result and on an exception, so every variable ends with
        // the quality of this exchange.
        foreach (ReadWriteRequest item in values)
        {
          item.Quality = quality;
        }
        Dispose();
      }
    }

    public override void BuildBodyForNet(BinaryWriter bw)
    {
      // The count goes out as 16 bits, so the cast truncates any count above 65535.
      bw.WriteLittleEndianUInt16((ushort)values.Count);
      foreach (ReadWriteRequest item in values)
      {
        // With the flag set, the top bit is ORed in: VA 0x00001234 is sent as 0x80001234.
        bw.WriteLittleEndianUInt32(flagVA ? item.VA | 0x80000000 : item.VA);
        bw.Write((byte)item.Type);
        // The element count is always 1, so each variable is written as a single element.
        bw.WriteLittleEndianUInt32(1);
        // A type with no case below writes no value bytes after its count.
        switch (item.Type)
        {
          case IsaVariableIXLSimpleType.IsaBool: bw.Write(item.ValueBool); break;
          case IsaVariableIXLSimpleType.IsaSint: bw.Write(item.ValueSbyte); break;
          case IsaVariableIXLSimpleType.IsaUsint: bw.Write(item.ValueByte); break;
          case IsaVariableIXLSimpleType.IsaInt: bw.WriteLittleEndianInt16(item.ValueInt16); break;
          case IsaVariableIXLSimpleType.IsaUint: bw.WriteLittleEndianUInt16(item.ValueUInt16); break;
          case IsaVariableIXLSimpleType.IsaDint: bw.WriteLittleEndianInt32(item.ValueInt32); break;
          case IsaVariableIXLSimpleType.IsaTime:
          case IsaVariableIXLSimpleType.IsaDate:
          case IsaVariableIXLSimpleType.IsaUdint: bw.WriteLittleEndianUInt32(item.ValueUInt32); break;
          case IsaVariableIXLSimpleType.IsaReal: bw.WriteLittleEndianFloat(item.ValueFloat); break;
          case IsaVariableIXLSimpleType.IsaLint: bw.WriteLittleEndianInt64(item.ValueInt64); break;
          case IsaVariableIXLSimpleType.IsaUlint: bw.WriteLittleEndianUInt64(item.ValueUInt64); break;
          case IsaVariableIXLSimpleType.IsaLreal: bw.WriteLittleEndianDouble(item.ValueDouble); break;
          // A null Value reaches here as an empty string and is written with length 0. The length
          // is cast to a byte, so it is written modulo 256.
          case IsaVariableIXLSimpleType.IsaString:
            string s = item.ValueString;
            bw.Write((byte)s.Length);
            bw.Write((byte)s.Length);
            bw.Write(s.ToCharArray());
            bw.Write((byte)0);
            break;
        }
      }
      bw.Write((byte)0xAA);
    }

    public override void ReadBodyFromNet(BinaryReader br)
    {
      RsiGenericAnswerBody answer = new RsiGenericAnswerBody();
      answer.ReadBodyFromNet(br);
      // Only the generic answer's error number and return check are kept. No per-variable result
      // is read.
      errNo = answer.ErrNo;
      retCheck = answer.Rc_Trc;
    }
  }
}
