using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{

  /// <summary>Hold or define the first tech support text line.</summary>
  /// <display_name>Tech Support Text Line 1</display_name>
  /// <detail_path>Diagnostic/DeviceInformation</detail_path>
  /// <see_also>This value is defined as BRIROTO.StdDrive.DPI.DeviceInfo.DpiTechSupportText1Value in the source code.</see_also>
  internal class DpiTechSupportText1Value : BasicReadWrite<string>, IDpiTechSupportTextValue
  {
    protected DpiDeviceInfoClass m_owner;
    bool m_isSupported;

    public DpiTechSupportText1Value(DpiDeviceInfoClass owner)
      : base(owner)
    {
      m_owner = owner;
    }

    public void Initialize()
    {
      m_isSupported = EnumHelper.IsBitSetUInt64(m_owner.SupportBits.ConstantOptions, DpiProductSupportOptions.TechSupportLine_1_2);
    }

    protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
    {
      // The delegate returned by the virtual GetAsyncRead decides which line is read, and
      // ReadCallback receives the reply.
      GetAsyncRead()(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<string>(userToken, callback), priority, ReadCallback);
    }

    void ReadCallback(ResponseMessage<string> response)
    {
      UpdateToken<string> tok = (UpdateToken<string>)response.UserToken;
      ReadHandled(InterpretRead(tok.UserToken, response), tok.Callback);
    }

    protected override void AsyncWrite(string data, MessagePriority priority, object userToken, Response<KindredData<string>> callback)
    {
      // The text is sent as given; the length and character checks are expected to have passed
      // through Validate before this point.
      GetAsyncWrite()(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<string>(userToken, callback), priority, WriteCallback);
    }

    void WriteCallback(ResponseMessage<string> response)
    {
      UpdateToken<string> tok = (UpdateToken<string>)response.UserToken;
      WriteHandled(InterpretWrite(tok.UserToken, response), tok.Callback);
    }

    protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
    {
      return new KindredData<string>(timeStamp, data, data);
    }

    public override ResultInfo TryParse(string strData, out KindredData<string> data)
    {
      // Any string parses here, stamped with the current UTC time; the length and character limits
      // are enforced in Validate instead.
      data = new KindredData<string>(DateTime.UtcNow, strData, strData);
      return ResultInfo.GetSuccessResult();
    }

    public override ValidateResponse<string> Validate(string data)
    {
      if (data == null)
      {
        // A null text is treated as empty, so clearing a line passes both checks and the empty
        // string is what the response carries.
        data = string.Empty;
      }

      // Length is counted in characters against TECH_SUPPORT_TEXT_LENGTH_MAX; a string exactly
      // that long passes, and one character longer is rejected as Unacceptable.
      if (data.Length > DpiDeviceInfoClass.TECH_SUPPORT_TEXT_LENGTH_MAX)
      {
        return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.Unacceptable, new ResultInfoErrorText(Properties.Resources.StringTooLong_Header, string.Format(Properties.Resources.StringTooLong_Message, DpiDeviceInfoClass.TECH_SUPPORT_TEXT_LENGTH_MAX))));
      }
      // Every character must be representable in the West European encoding, so a string of
      // acceptable length is still rejected if any character falls outside it.
      if (!OtherEncoding.WestEurope.MeetsEncoding(data))
      {
        return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.Unacceptable, new ResultInfoErrorText(Properties.Resources.BadCharacter_Header, Properties.Resources.BadCharacter_Message)));
      }
      return new ValidateResponse<string>(data);
    }

    /// <summary>Gets the management/owner object for this value.</summary>
    public IDpiDeviceInfoClass Owner { get { return m_owner; } }
    public bool IsSupported { get { return m_isSupported; } }
    public DataUsage DataUsage { get { return DataUsage.SaveLogFooter; } }
    public IReadableValue ReadSource { get { return this; } }

    protected virtual AsyncReadDel GetAsyncRead()
    {
      return m_owner.Translator.ReadTechSupport1;
    }

    protected virtual AsyncWriteDel GetAsyncWrite()
    {
      return m_owner.Translator.WriteTechSupport1;
    }

    public override CanWorkResult CanRead()
    {
      if (!m_isSupported)
      {
        return new CanWorkResult(new ResultInfoErrorText(Properties.Resources.NotSupported_Header, Properties.Resources.TechSptTextNotSupport_Msg));
      }
      return base.CanRead();
    }

    public override CanWorkResult CanWrite()
    {
      if (!m_isSupported)
      {
        return new CanWorkResult(new ResultInfoErrorText(Properties.Resources.NotSupported_Header, Properties.Resources.TechSptTextNotSupport_Msg));
      }
      return base.CanWrite();
    }

    ResponseMessage<KindredData<string>> InterpretRead(object userToken, ResponseMessage<string> response)
    {
      ResponseMessage<KindredData<string>> ret = new ResponseMessage<KindredData<string>>(response);
      ret.UserToken = userToken;

      if (response.ResultInfo.IsSuccess)
      {
        // Text that is read goes through TrimNullWhite before it is stored, while the write reply
        // below is stored as received.
        ret.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(), response.ReceiveTimeStamp);
      }
      else
      {
        // ReadError is virtual, so the header names the correct line, and the port number fills
        // its format placeholder.
        ret.ResultInfo.ErrorMessage.Header = string.Format(ReadError, m_owner.Port.Number);
      }

      return ret;
    }

    ResponseMessage<KindredData<string>> InterpretWrite(object userToken, ResponseMessage<string> response)
    {
      ResponseMessage<KindredData<string>> ret = new ResponseMessage<KindredData<string>>(response);
      ret.UserToken = userToken;

      if (response.ResultInfo.IsSuccess)
      {
        ret.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      }
      else
      {
        ret.ResultInfo.ErrorMessage.Header = string.Format(WriteError, m_owner.Port.Number);
      }

      return ret;
    }

    protected virtual string ReadError
    {
      get { return Properties.Resources.CantGetTechText1_Header; }
    }
    protected virtual string WriteError
    {
      get { return Properties.Resources.CantSetTechText1_Header; }
    }

    /// <summary>
    /// The translator's tech support read and write methods must have these signatures so that they
    /// can be returned as these delegates.
    /// </summary>
    protected delegate void AsyncReadDel(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback);
    protected delegate void AsyncWriteDel(byte portNumber, bool virtualPort, string supportText, object userToken, MessagePriority priority, Response<string> callback);
  }

  /// <summary>Hold or define the second tech support text line.</summary>
  /// <display_name>Tech Support Text Line 2</display_name>
  /// <detail_path>Diagnostic/DeviceInformation</detail_path>
  /// <see_also>This value is defined as BRIROTO.StdDrive.DPI.DeviceInfo.DpiTechSupportText2Value in the source code.</see_also>
  internal class DpiTechSupportText2Value : DpiTechSupportText1Value
  {
    public DpiTechSupportText2Value(DpiDeviceInfoClass owner)
      : base(owner)
    {
    }

    protected override AsyncReadDel GetAsyncRead()
    {
      return m_owner.Translator.ReadTechSupport2;
    }

    protected override AsyncWriteDel GetAsyncWrite()
    {
      return m_owner.Translator.WriteTechSupport2;
    }

    protected override string ReadError 
    {
      get { return Properties.Resources.CantGetTechText2_Header; }
    }

    protected override string WriteError
    {
      get { return Properties.Resources.CantSetTechText2_Header; }
    }
  }
}
