/*
 * Exposes a peripheral port's reference and feedback information as a read-only value. AsyncRead
 * asks the owner's Translator to read it, wrapping the caller's token and callback in an
 * UpdateToken. ReadCallback unwraps that token and rebuilds the response, either as timestamped
 * KindredData or with a failure header. It then passes the result to ReadHandled with the caller's
 * original callback.
 */
namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
  internal class DpiClassReferenceAndFeedbackValue : BRIROTO.DataModel.BasicReadableValue<ReferenceAndFeedbackInformation>, IDpiClassReferenceAndFeedbackValue
  {
    private DpiPeripheralPortClass m_owner;
    public IDpiPeripheralPortClass Owner
    {
      get { return m_owner; }
    }

    public DpiClassReferenceAndFeedbackValue(DpiPeripheralPortClass owner)
     : base(owner)
    {
      // The owner is kept as the concrete class because its Translator is needed. Owner exposes it
      // only through the interface.
      m_owner = owner;

      // Set it to the union of everything...uninitted stuff.
      this.LastRead  = new BRIROTO.BasicObjects.KindredData<ReferenceAndFeedbackInformation>(System.DateTime.MinValue,
                                                          new ReferenceAndFeedbackInformation(ReferenceDescriptorFlags.None,
                                                                                              0, 0, 0, 1, 1, 1, 0, string.Empty,
                                                                                              FeedbackDescriptorFlags.None,
                                                                                              0, 0, 1, 1, 1, 0, string.Empty)); 
    }

    #region Implementation of the abstract methods...
    /// <summary>
    /// The display text of the value is data.ToString().
    /// </summary>
    protected override BRIROTO.BasicObjects.KindredData<ReferenceAndFeedbackInformation> GetFullData(ReferenceAndFeedbackInformation data, System.DateTime timeStamp)
    {
      return new BRIROTO.BasicObjects.KindredData<ReferenceAndFeedbackInformation>(timeStamp, data, data.ToString());
    }

    protected override void AsyncRead(BRIROTO.BasicObjects.MessagePriority priority,
                                      object userToken, BRIROTO.BasicObjects.Response<BRIROTO.BasicObjects.KindredData<ReferenceAndFeedbackInformation>> callback)
    {
      // ReadCallback is the translator's completion. The UpdateToken carries the caller's token
      // and callback through the read.
      this.m_owner.Translator.ReadReferenceAndFeedbackInformation(new BRIROTO.BasicObjects.UpdateToken<ReferenceAndFeedbackInformation>(userToken, callback),
                                                                  priority, ReadCallback);
    }
    #endregion

    private void ReadCallback(BRIROTO.BasicObjects.ResponseMessage<ReferenceAndFeedbackInformation> response)
    {
      // The cast depends on UserToken being the UpdateToken built in AsyncRead.
      BRIROTO.BasicObjects.UpdateToken<ReferenceAndFeedbackInformation> token = (BRIROTO.BasicObjects.UpdateToken<ReferenceAndFeedbackInformation>)response.UserToken;
      // Great, we read it..create new update token, etc...
      BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<ReferenceAndFeedbackInformation>> newResponse
            = new BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<ReferenceAndFeedbackInformation>>(response);
      // Set the origial user token back onto the response...
      newResponse.UserToken = token.UserToken;
      // If we have actual data..the response will be good, so we'll build up a full datapack..
      // which will update the view's stored data...
      if (response.ResultInfo.IsSuccess)
        newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      else
        // Tack on the standard header information about failure...
        newResponse.ResultInfo.ErrorMessage.Header = BRIROTO.StdDrive.DPI.Properties.Resources.CantReadReferenceAndFeedbackInformation_Header;
      
      // Called on both success and failure. On failure, ResponseData is not set here and only the
      // error header is added.
      ReadHandled(newResponse, token.Callback);     
    }
  }
}
