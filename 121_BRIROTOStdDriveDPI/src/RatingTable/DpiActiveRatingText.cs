using System;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.RatingTable {
  /// <summary>
  /// Read-only descriptive rating text. Setting a different value also rewrites the device
  /// description.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [Guid("BE7780F6-3AC8-4fcb-ABC3-BC97AD7DBC5D")]
  [ProgId("BRIROTO.StdDataDPI.DpiRatingTable.ActiveRatingText")]
  internal class DpiActiveRatingText : BasicReadableValue<string>, IDpiActiveRatingText {
    private DpiRatingTable m_owner;
    /// <summary>
    /// The device that this data is associated with.
    /// </summary>
    public IDpiRatingTable Owner { get { return m_owner; } }

    /// <summary>
    /// Sets the internal copy of the storage data.
    /// </summary>
    /// <param name="lastRead">Storage data value.</param>
    internal void SetLastRead(KindredData<string> lastRead) {
      // Goes through the LastRead override, so a different text updates the device description
      // here too.
      LastRead = lastRead;
    }

    public DpiActiveRatingText(DpiRatingTable owner) : base(owner) {
      m_owner = owner;
    }

    /// <summary>
    /// Returns the Kindred Data object parsed from the raw data.
    /// </summary>
    /// <param name="data">The raw data to parse.</param>
    /// <param name="timeStamp">The timestamp of the data value.</param>
    protected override KindredData<string> GetFullData(string data, DateTime timeStamp) {
      // ToString on a string returns the same text. A null data value would throw here.
      return new KindredData<string>(timeStamp, data, data.ToString());
    }
    /// <summary>
    /// Start an asynchronous read for this data object.
    /// </summary>
    /// <param name="priority">The priority to use when processing the reads and writes used in this operation.</param>
    /// <param name="userToken">The token to pass back to the caller when the callback is invoked.</param>
    /// <param name="callback">The delegate to invoke when the read completes.</param>
    protected override void AsyncRead(MessagePriority priority, object userToken, BasicObjects.Response<KindredData<string>> callback) {
      m_owner.Translator.ReadActiveRatingText(m_owner.Port.Number, m_owner.IsVirtualDevice,
                             new UpdateToken<string>(userToken, callback), priority, ReadCallback);
    }
    /// <summary>
    /// Callback sent from the DataLink.
    /// </summary>
    /// <param name="response">The response message containing either the response or error information.</param>
    private void ReadCallback(ResponseMessage<string> response) {
      // Valid only because AsyncRead always supplies an UpdateToken<string> as the token.
      UpdateToken<string> upToken = (UpdateToken<string>)response.UserToken;
      ResponseMessage<KindredData<string>> modResponse = new ResponseMessage<KindredData<string>>(response);
      modResponse.UserToken = upToken.UserToken;
      // On failure only the error header is set, and the caller is still called back.
      if (response.ResultInfo.IsSuccess)
        modResponse.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      else
        modResponse.ResultInfo.ErrorMessage.Header = Resources.CantReadActiveRatingText_Header;
      ReadHandled(modResponse, upToken.Callback);
    }
    /// <summary>
    /// Whenever the rating value changes, set the device description to include the rating.
    /// </summary>
    public override KindredData<string> LastRead {
      get {
        return base.LastRead;
      }
      set {
        // base.LastRead must already be non-null before the first set. The description is
        // rewritten only when the text actually differs, so an equal value causes no description
        // update.
        if (base.LastRead.Value_Data != (string)value) {
          // Owner is cast to IDpiModuleData, which throws if the rating table does not implement
          // it. Device info of any other type is skipped without error.
          var deviceInfoClass = Owner.DeviceInfo as DpiDeviceInfoClass;
          if (deviceInfoClass != null) {
            deviceInfoClass.UpdateDeviceDescriptionForRatingChange(value.Value_Data);
          }
        }
        // The new value is stored even when the description could not be updated.
        base.LastRead = value;
      }
    }
  }
}
