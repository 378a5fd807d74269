namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  /// <summary>
  /// Read/write value for a port's logic-mask-active setting.
  /// </summary>
  internal class DpiLogicMaskActiveValue : BRIROTO.DataModel.BasicReadWrite<PortMask>, IDpiLogicMaskActiveValue
  {
    private DpiPeripheralPortClass m_owner;
    public IDpiPeripheralPortClass Owner
    {
      get { return m_owner; }
    }

    #region Private Fields...
    private bool m_isSupported;
    #endregion
    #region Properties...
    public bool IsSupported { get { return m_isSupported; } }
    #endregion

    #region Constructors...
    public DpiLogicMaskActiveValue(DpiPeripheralPortClass owner)
      : base(owner)
    {
      m_owner = owner;
    }

    /// <summary>
    /// Must run after the owner's device info is available. Supported only when the port is
    /// supported and the device reports the SecurityAware option bit.
    /// </summary>
    internal void Initialize()
    {
      m_isSupported = m_owner.IsSupported && 
                      ElnoVan.EnumHelper.IsBitSetUInt64(m_owner.DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.SecurityAware);
    }
    #endregion
    #region Parse/Validate...
    /// <summary>
    /// Input is "ports,key" in hex, for example "0006,A5". The key must equal the Key the parsed
    /// mask computes, so a mistyped mask is rejected.
    /// </summary>
    public override BRIROTO.BasicObjects.ResultInfo TryParse(string strData, out BRIROTO.BasicObjects.KindredData<PortMask> data)
    {
      PortMask logicMaskActive = new PortMask();
      try
      {
        // Separate the string based on ","
        string[] stringSplit = strData.Split(new char[] { ',' });
        logicMaskActive.Ports = (PortMaskFlags)System.UInt16.Parse(stringSplit[0], System.Globalization.NumberStyles.HexNumber);

        if (logicMaskActive.Key != System.Byte.Parse(stringSplit[1], System.Globalization.NumberStyles.HexNumber))
        {
          data = new BRIROTO.BasicObjects.KindredData<PortMask>(null, strData);
          return new BRIROTO.BasicObjects.ResultInfo(new BRIROTO.BasicObjects.ResultInfoErrorText(BRIROTO.StdDrive.DPI.Properties.Resources.CantReadLogicMaskActive_Header,
                                                                                                BRIROTO.StdDrive.DPI.Properties.Resources.CantReadLogicMaskActiveKey_Message));
        }
      }
      catch (System.Exception ex)
      {
        data = new BRIROTO.BasicObjects.KindredData<PortMask>(null, strData);
        return new BRIROTO.BasicObjects.ExceptionResult(ex);
      }

      // Create our data return value...
      data = new BRIROTO.BasicObjects.KindredData<PortMask>(logicMaskActive, strData);
      return BRIROTO.BasicObjects.ResultInfo.GetSuccessResult();
    }

    /// <summary>
    /// Validation is a pass-through, so every mask that parses is accepted.
    /// </summary>
    public override BRIROTO.BasicObjects.ValidateResponse<PortMask> Validate(PortMask data)
    {
      // Right now, any mask is alright...
      return new BRIROTO.BasicObjects.ValidateResponse<PortMask>(data);
    }
    #endregion

    #region Implementation of the abstract methods...
    protected override void AsyncWrite(PortMask data, BRIROTO.BasicObjects.MessagePriority priority,
                                       object userToken, BRIROTO.BasicObjects.Response<BRIROTO.BasicObjects.KindredData<PortMask>> callback)
    {
      // Ask the translator to write the data...
      m_owner.Translator.WriteLogicMaskActive(data, new BRIROTO.BasicObjects.UpdateToken<PortMask>(userToken, callback),
                                              priority, WriteCallback);
    }

    /// <summary>
    /// Mirrors ReadCallback but uses the write-failure header. The caller's token is restored
    /// before WriteHandled completes the request.
    /// </summary>
    private void WriteCallback(BRIROTO.BasicObjects.ResponseMessage<PortMask> response)
    {
      BRIROTO.BasicObjects.UpdateToken<PortMask> token = (BRIROTO.BasicObjects.UpdateToken<PortMask>)response.UserToken;
      // Great, we written it..create new update token, etc...
      BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<PortMask>> newResponse
            = new BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<PortMask>>(response);
      // Set the origial user token back onto the response...
      newResponse.UserToken = token.UserToken;
      // If we have actual data..the response will be good, so we'll build up a full datapack..
      // which will update the view's stored data...
      if (response.ResultInfo.IsSuccess)
        newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      else
        // Tack on the standard header information about failure...
        newResponse.ResultInfo.ErrorMessage.Header = BRIROTO.StdDrive.DPI.Properties.Resources.CantWriteLogicMaskActive_Header;
      // Complete it...
      WriteHandled(newResponse, token.Callback);
    }

    protected override BRIROTO.BasicObjects.KindredData<PortMask> GetFullData(PortMask data, System.DateTime timeStamp)
    {
      return new BRIROTO.BasicObjects.KindredData<PortMask>(timeStamp, data, data.ToString());
    }

    protected override void AsyncRead(BRIROTO.BasicObjects.MessagePriority priority, object userToken, 
                                      BRIROTO.BasicObjects.Response<BRIROTO.BasicObjects.KindredData<PortMask>> callback)
    {
      // Ask the translator to read the data...
      m_owner.Translator.ReadLogicMaskActive(new BRIROTO.BasicObjects.UpdateToken<PortMask>(userToken, callback),
                                              priority, ReadCallback);
    }

    private void ReadCallback(BRIROTO.BasicObjects.ResponseMessage<PortMask> response)
    {
      BRIROTO.BasicObjects.UpdateToken<PortMask> token = (BRIROTO.BasicObjects.UpdateToken<PortMask>)response.UserToken;
      // Great, we read it..create new update token, etc...
      BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<PortMask>> newResponse
            = new BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<PortMask>>(response);
      // Set the origial user token back onto the response...
      newResponse.UserToken = token.UserToken;
      // If we have actual data..the response will be good, so we'll build up a full datapack..
      // which will update the view's stored data...
      if (response.ResultInfo.IsSuccess)
        newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      else
        // Tack on the standard header information about failure...
        newResponse.ResultInfo.ErrorMessage.Header = BRIROTO.StdDrive.DPI.Properties.Resources.CantReadLogicMaskActive_Header;
      
      ReadHandled(newResponse, token.Callback);
    }
    #endregion
  }
}
