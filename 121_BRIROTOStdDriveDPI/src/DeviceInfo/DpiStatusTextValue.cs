using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{

  /// <summary>Hold or define the status text.</summary>
  /// <display_name>Device Status Text</display_name>
  /// <description>This line might include the fault code and/or text of the current device status.</description>
  /// <detail_path>Diagnostic/DeviceInformation</detail_path>
  /// <see_also>This value is defined as BRIROTO.StdDrive.DPI.DeviceInfo.DpiStatusTextValue in the source code.</see_also>
  internal class DpiStatusTextValue : BasicReadableValue<string>, IDpiStatusTextValue
  {
    DpiDeviceInfoClass m_owner;
    bool m_isUnicode;

    /// <summary>Initializes a new instance of the DpiStatusTextValue class.</summary>
    /// <param name="owner">The object that controls information about the drive.</param>
    public DpiStatusTextValue(DpiDeviceInfoClass owner)
      : base(owner)
    {
      m_owner = owner;
    }

    public void Initialize()
    {
      // Decided once from the extended support bits' last read value, so those bits must have been
      // read before Initialize.
      m_isUnicode = DpiInterpreter.IsUnicode(m_owner.ExtendedSupportBits.LastRead.Value_Data);
    }

    protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
    {
      // Unicode devices use the international status text read; others use the plain text read.
      if (m_isUnicode)
      {
        m_owner.Translator.ReadIntrntnlStatusText(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<string>(userToken, callback), priority, ReadCallback);
      }
      else
      {
        m_owner.Translator.ReadStatusText(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<string>(userToken, callback), priority, ReadCallback);
      }
    }

    void ReadCallback(ResponseMessage<string> response)
    {
      UpdateToken<string> tok = (UpdateToken<string>)response.UserToken;
      ReadHandled(InterpretRead(tok.UserToken, response), tok.Callback);
    }

    /// <summary>Gets the management/owner object for this value.</summary>
    public IDpiDeviceInfoClass Owner { get { return m_owner; } }

    /// <summary>
    /// Status text is stored in the log footer rather than saved to file.
    /// </summary>
    public DataUsage DataUsage { get { return DataUsage.SaveLogFooter; } }
    public IReadableValue ReadSource { get { return this; } }

    protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
    {
      return new KindredData<string>(timeStamp, data, data);
    }

    ResponseMessage<KindredData<string>> InterpretRead(object userToken, ResponseMessage<string> response)
    {
      ResponseMessage<KindredData<string>> ret = new ResponseMessage<KindredData<string>>(response);
      ret.UserToken = userToken;

      if (response.ResultInfo.IsSuccess)
      {
        // Null padding and white space are trimmed from the reply before it is stored and shown.
        ret.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(), response.ReceiveTimeStamp);
      }
      else
      {
        ret.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantGetStatusText_Header, m_owner.Port.Number);
      }

      return ret;
    }
  }
}
