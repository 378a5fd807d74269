// Stand-in for Softing's OPC toolbox (.NET layer over the native OTB and DCOM): result codes, qualities and values.
using System;

namespace Softing.OPCToolbox
{
  public enum EnumResultCode : int
  {
    S_OK = 0,
    S_FALSE = 1,
    E_FAIL = unchecked((int)0x80004005),
    E_INVALIDARG = unchecked((int)0x80070057),
    E_BADTYPE = unchecked((int)0xC0040004),
    E_INVALIDITEMID = unchecked((int)0xC0040008),
    E_OPC_INVALID_PID = unchecked((int)0xC0040203),
    E_RESOURCEUNAVAILABLE = unchecked((int)0x800700AA),
    E_WRONGVARTYPE = unchecked((int)0x80020005)
  }

  public class ResultCode
  {
    public static bool SUCCEEDED(int result) { return result >= 0; }
  }

  /// <summary>OPC quality bits; the old and new names share values.</summary>
  public enum EnumQuality : ushort
  {
    BAD = 0x00, NON_SPECIFIC = 0x00,
    BAD_CONFIG_ERROR = 0x04, CONFIG_ERROR = 0x04, OPC_QUALITY_CONFIG_ERROR = 0x04,
    BAD_DEVICE_FAILURE = 0x0C, OPC_QUALITY_DEVICE_FAILURE = 0x0C,
    BAD_COMM_FAILURE = 0x18, COMM_FAILURE = 0x18, OPC_QUALITY_COMM_FAILURE = 0x18,
    BAD_OUT_OF_SERVICE = 0x1C, OUT_OF_SERVICE = 0x1C,
    BAD_WAITING_FOR_INITIAL_DATA = 0x20,
    UNCERTAIN_LAST_USABLE = 0x44, UNCERTAIN_LAST_USABLE_VALUE = 0x44,
    UNCERTAIN_SUB_NORMAL = 0x58,
    GOOD = 0xC0, OPC_QUALITY_GOOD = 0xC0
  }

  public enum EnumAccessRights : byte
  {
    READABLE = 1,
    READWRITEABLE = 3
  }

  public class ValueData
  {
    public ValueData(object data) { Data = data; }
    public object Data { get; set; }
  }

  public class ValueQT : ValueData
  {
    public ValueQT(object data, EnumQuality quality, DateTime timeStamp) : base(data)
    {
      Quality = quality;
      TimeStamp = timeStamp;
    }
    public EnumQuality Quality { get; set; }
    public DateTime TimeStamp { get; set; }
    public override string ToString() { return Data + " (" + Quality + ", " + TimeStamp.ToString("o") + ")"; }
  }
}
