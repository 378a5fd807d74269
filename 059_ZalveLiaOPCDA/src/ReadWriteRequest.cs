using System;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// One variable of a read or write exchanged with a target: its address, size and IXL type, and the value with
  /// quality and time stamp. The typed accessors convert the value to the type the protocol writes.
  /// </summary>
  public class ReadWriteRequest
  {
    public ReadWriteRequest(IsaVariableIXLSimpleType type, ushort resourceNumber = 0)
    {
      Type = type;
      ResourceNumber = resourceNumber;
      // A new request counts as waiting for its first data, so a value that was never read or
      // written is not reported as good.
      Quality = EnumQuality.BAD_WAITING_FOR_INITIAL_DATA;
      // The time stamp is kept in UTC.
      Timestamp = DateTime.UtcNow;
    }

    public ReadWriteRequest(byte type) : this((IsaVariableIXLSimpleType)type) { }

    public uint VA { get; set; }
    public uint Size { get; set; }
    public IsaVariableIXLSimpleType Type { get; set; }
    public EnumQuality Quality { get; set; }
    public DateTime Timestamp { get; set; }
    public DateTime LockTimestamp { get; set; }
    public object Value { get; set; }
    public bool IsLocked { get; set; }
    public bool IsRequestPending { get; set; }
    public ushort ResourceNumber { get; set; }
    public bool IsDualKeyStyle { get; set; }

    /// <summary>
    /// Each getter converts Value on every read, so a boxed value of another type is converted. A
    /// null Value gives zero or false. A value out of the target range throws OverflowException.
    /// Each setter replaces Value with the new type.
    /// </summary>
    public bool ValueBool { get { return Convert.ToBoolean(Value); } set { Value = value; } }
    public sbyte ValueSbyte { get { return Convert.ToSByte(Value); } set { Value = value; } }
    public byte ValueByte { get { return Convert.ToByte(Value); } set { Value = value; } }
    public short ValueInt16 { get { return Convert.ToInt16(Value); } set { Value = value; } }
    public ushort ValueUInt16 { get { return Convert.ToUInt16(Value); } set { Value = value; } }
    public int ValueInt32 { get { return Convert.ToInt32(Value); } set { Value = value; } }
    public uint ValueUInt32 { get { return Convert.ToUInt32(Value); } set { Value = value; } }
    public long ValueInt64 { get { return Convert.ToInt64(Value); } set { Value = value; } }
    public ulong ValueUInt64 { get { return Convert.ToUInt64(Value); } set { Value = value; } }
    public float ValueFloat { get { return Convert.ToSingle(Value); } set { Value = value; } }
    public double ValueDouble { get { return Convert.ToDouble(Value); } set { Value = value; } }
    public string ValueString { get { return Convert.ToString(Value); } set { Value = value; } }
  }
}
