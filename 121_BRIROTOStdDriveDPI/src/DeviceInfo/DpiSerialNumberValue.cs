using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{

  /// <summary>Holds or defines the device serial number.</summary>
  /// <display_name>Device Serial Number</display_name>
  /// <detail_path>Diagnostic/DeviceInformation</detail_path>
  /// <see_also>This value is defined as BRIROTO.StdDrive.DPI.DeviceInfo.DpiSerialNumberValue in the source code.</see_also>
  internal class DpiSerialNumberValue : BasicReadableValue<uint>, IDpiSerialNumberValue
  {
    DpiDeviceInfoClass m_owner;
    bool m_isSupported;

    /// <summary>Initializes a new instance of the DpiSerialNumberValue class.</summary>
    /// <param name="owner">The object that controls information about the drive.</param>
    public DpiSerialNumberValue(DpiDeviceInfoClass owner)
      : base(owner)
    {
      m_owner = owner;
    }

    public void Initialize()
    {
      // Support is fixed from the support bits at Initialize; calling CanRead before Initialize
      // reports not supported.
      m_isSupported = EnumHelper.IsBitSetUInt64(m_owner.SupportBits.ConstantOptions, DpiProductSupportOptions.DeviceSerialNumber);
    }

    protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<uint>> callback)
    {
      m_owner.Translator.ReadSerialNumber(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<uint>(userToken, callback), priority, ReadCallback);
    }

    void ReadCallback(ResponseMessage<uint> response)
    {
      UpdateToken<uint> tok = (UpdateToken<uint>)response.UserToken;
      ReadHandled(InterpretRead(tok.UserToken, response), tok.Callback);
    }

    /// <summary>Gets the management/owner object for this value.</summary>
    public IDpiDeviceInfoClass Owner { get { return m_owner; } }
    /// <summary>
    /// Read-only, unlike the checksum, because support comes only from the device's support bits.
    /// </summary>
    public bool IsSupported { get { return m_isSupported; } }

    /// <summary>Converts an internal value to a value to display.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The displayable value.</returns>
    public string GetPrintedValue(decimal value)
    {
      return value.ToString();
    }

    public DataUsage DataUsage { get { return DataUsage.SaveToFile; } }
    public IReadableValue ReadSource { get { return this; } }

    public override CanWorkResult CanRead()
    {
      if (!IsSupported)
      {
        // Returning early keeps unsupported devices from sending the read request at all.
        return new CanWorkResult(new ResultInfoErrorText(Properties.Resources.NotSupported_Header, Properties.Resources.SerianNumNotSupport_Msg));
      }
      return base.CanRead();
    }

    protected override KindredData<uint> GetFullData(uint data, DateTime timeStamp)
    {
      return new KindredData<uint>(timeStamp, data, data.ToString(), (decimal)data);
    }

    ResponseMessage<KindredData<uint>> InterpretRead(object userToken, ResponseMessage<uint> response)
    {
      ResponseMessage<KindredData<uint>> ret = new ResponseMessage<KindredData<uint>>(response);
      ret.UserToken = userToken;

      if (response.ResultInfo.IsSuccess)
      {
        ret.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      }
      else
      {
        // The failure header is formatted with the port number so the user can tell which device
        // failed.
        ret.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantGetSerialNum_Header, m_owner.Port.Number);
      }

      return ret;
    }
  }
}
