/*
 * Presents the alarm count as a readable value whose reads go through the owner's translator.
 * AsyncRead wraps the caller's token and callback in an UpdateToken and passes ReadCallback as the
 * translator's callback. ReadCallback unwraps that token, adds the receive timestamp to the count,
 * and hands the result to ReadHandled with the original callback.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Alarms
{
  internal class NumberOfRecordedAlarms : BasicReadableValue<ushort>, IDpiNumberOfRecordedAlarms
  {
    /// <summary>
    /// Typed as DpiAlarms so AsyncRead can reach its Translator, Port and IsVirtualDevice.
    /// </summary>
    private DpiAlarms m_owner;

    public NumberOfRecordedAlarms(DpiAlarms owner)
      : base(owner)
    {
      m_owner = owner;
    }

    /// <summary>
    /// The owner of this attribute
    /// </summary>
    public IDpiAlarms Owner
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return m_owner; }
    }

    #region IReadableValue

    protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
    {
      return new KindredData<ushort>(timeStamp, data);
    }

    protected override void AsyncRead(BRIROTO.BasicObjects.MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
    {
      m_owner.Translator.ReadNumberOfRecordedAlarms(m_owner.Port.Number, m_owner.IsVirtualDevice, new BRIROTO.BasicObjects.UpdateToken<ushort>(userToken, callback), priority, new Response<ushort>(ReadCallback));
    }

    private void ReadCallback(ResponseMessage<ushort> response)
    {
      BRIROTO.BasicObjects.UpdateToken<ushort> updateToken = (BasicObjects.UpdateToken<ushort>)(response.UserToken);
      ResponseMessage<BRIROTO.BasicObjects.KindredData<ushort>> fullResponse = new ResponseMessage<BRIROTO.BasicObjects.KindredData<ushort>>(response);
      // The caller gets its own token back, not the UpdateToken wrapper that only carried it
      // through the translator.
      fullResponse.UserToken = updateToken.UserToken;
      if (response.ResultInfo.IsSuccess)
      {
        fullResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      }
      else
      {
        // On failure ResponseData is not set; only the error message header is changed.
        fullResponse.ResultInfo.ErrorMessage.Header = Resources.CantReadReadFull_Header;
      }
      base.ReadHandled(fullResponse, updateToken.Callback);
    }
    #endregion
  }

}
