using System;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.RatingTable {
  /// <summary>
  /// Rating options value for the drive, held as a single byte. A change read from the drive
  /// refreshes the rating text and the rating in use on the owner.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [Guid("94D56676-912F-4c95-B09A-3A5D907EDBE1")]
  [ProgId("BRIROTO.StdDataDPI.DpiRatingTable.ActiveRatingOptions")]
  internal class DpiActiveRatingOptions : BasicReadWrite<byte>, IDpiActiveRatingOptions {
    private DpiRatingTable m_owner;
    /// <summary>
    /// The device that this data is associated with.
    /// </summary>
    public IDpiRatingTable Owner { get { return m_owner; } }

    /// <summary>
    /// The value applied when the configuration is reset to default.
    /// </summary>
    public byte DefaultValue { get; internal set; }

    /// <summary>
    /// Sets the internal copy of the last read value.
    /// </summary>
    /// <param name="lastRead">Active data value.</param>
    internal void SetLastRead(KindredData<byte> lastRead) {
      // Cached without a change check, so nothing is fired to the owner here. The text is
      // refreshed only while some connection is up, since a read while wholly offline cannot
      // complete.
      LastRead = lastRead;
      // Notify the rating text of the update.
      if (!Owner.Connection.IsWhollyOffline())
        Owner.ActiveRatingText.BeginRead(MessagePriority.Low, null, null);
    }
    /// <summary>
    /// Sets the internal copy of the last read value.
    /// </summary>
    /// <param name="ratingOption">Active data value.</param>
    /// <param name="timestamp">Timestamp of data value.</param>
    internal void SetLastRead(byte ratingOption, DateTime timestamp) {
      // Same as the overload above, but the raw byte is wrapped first with the given timestamp.
      LastRead = GetFullData(ratingOption, timestamp);
      // Notify the rating text of the update.
      if (!Owner.Connection.IsWhollyOffline())
        Owner.ActiveRatingText.BeginRead(MessagePriority.Low, null, null);
    }

    public DpiActiveRatingOptions(DpiRatingTable owner) : base(owner) {
      m_owner = owner;
    }

    /// <summary>
    /// Attempts to translate the string into a valid data.
    /// </summary>
    /// <param name="strData">The string data to parse.</param>
    /// <param name="data">If the parse was a success, this is set. Otherwise, this value is set to default.</param>
    public override ResultInfo TryParse(string strData, out KindredData<byte> data) {
      byte packedData;
      // Only a plain decimal integer from 0 to 255 parses. Anything else, including an empty or
      // null string or a value such as 256, fails and leaves data null.
      if (byte.TryParse(strData, out packedData)) {
        data = GetFullData(packedData, DateTime.UtcNow);
        return ResultInfo.GetSuccessResult();
      } else {
        data = null;
        return new ResultInfo(new ResultInfoErrorText());
      }
    }

    /// <summary>
    /// Validates a rating options value; every value is accepted.
    /// </summary>
    /// <param name="data">The rating options data.</param>
    public override ValidateResponse<byte> Validate(byte data) {
      return new ValidateResponse<byte>(data);
    }

    /// <summary>
    /// Write the packed rating data to the drive.
    /// </summary>
    /// <param name="data">The data to transfer.</param>
    /// <param name="priority">The priority to use when processing the reads and writes used in this operation.</param>
    /// <param name="userToken">The token to pass back to the caller when the callback is invoked.</param>
    /// <param name="callback">The delegate to invoke when the write completes.</param>
    protected override void AsyncWrite(byte data, MessagePriority priority, object userToken, BasicObjects.Response<KindredData<byte>> callback) {
      // The write goes out with our own WriteCallback. The caller's token and callback travel
      // inside the UpdateToken so they can be restored on the reply.
      m_owner.Translator.WriteActiveRatingOptions(m_owner.Port.Number, m_owner.IsVirtualDevice, data,
                                    new UpdateToken<byte>(userToken, callback), priority, WriteCallback);
    }
    /// <summary>
    /// Callback sent from the DataLink.
    /// </summary>
    /// <param name="response">The response message containing either the response or error information.</param>
    private void WriteCallback(ResponseMessage<byte> response) {
      // This cast holds only because AsyncWrite always passes an UpdateToken<byte> as the token.
      UpdateToken<byte> upToken = (UpdateToken<byte>)response.UserToken;
      ResponseMessage<KindredData<byte>> modResponse = new ResponseMessage<KindredData<byte>>(response);
      // Hand the caller back its own token, not the wrapper.
      modResponse.UserToken = upToken.UserToken;
      if (response.ResultInfo.IsSuccess) {
        // After a successful write the drive's text may differ, so it is re-read at low priority.
        // The write completion does not wait for that read.
        modResponse.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);
        // Notify the rating text of the update.
        if (!Owner.Connection.IsWhollyOffline())
          Owner.ActiveRatingText.BeginRead(MessagePriority.Low, null, null);
      } else
        modResponse.ResultInfo.ErrorMessage.Header = Resources.CantWriteActiveRatingOptions_Header;
      // Runs on both success and failure, so the caller's callback is always invoked.
      WriteHandled(modResponse, upToken.Callback);
    }
    /// <summary>
    /// Returns the Kindred Data object parsed from the raw data.
    /// </summary>
    /// <param name="data">The raw data to parse.</param>
    /// <param name="timeStamp">The timestamp of the data value.</param>
    protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp) {
      // The same byte is exposed as text, double and decimal. For example, 12 gives "12", 12.0 and
      // 12m.
      return new KindredData<byte>(timeStamp, data, data.ToString(), data, data);
    }
    /// <summary>
    /// Start an asynchronous read for this data object.
    /// </summary>
    /// <param name="priority">The priority to use when processing the reads and writes used in this operation.</param>
    /// <param name="userToken">The token to pass back to the caller when the callback is invoked.</param>
    /// <param name="callback">The delegate to invoke when the read completes.</param>
    protected override void AsyncRead(MessagePriority priority, object userToken, BasicObjects.Response<KindredData<byte>> callback) {
      m_owner.Translator.ReadActiveRatingOptions(m_owner.Port.Number, m_owner.IsVirtualDevice,
                                    new UpdateToken<byte>(userToken, callback), priority, ReadCallback);
    }
    /// <summary>
    /// Callback sent from the DataLink.
    /// </summary>
    /// <param name="response">The response message containing either the response or error information.</param>
    private void ReadCallback(ResponseMessage<byte> response) {
      // The cast relies on AsyncRead always wrapping the caller's token in an UpdateToken<byte>.
      UpdateToken<byte> upToken = (UpdateToken<byte>)response.UserToken;
      ResponseMessage<KindredData<byte>> modResponse = new ResponseMessage<KindredData<byte>>(response);
      modResponse.UserToken = upToken.UserToken;
      if (response.ResultInfo.IsSuccess)
        modResponse.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      else
        modResponse.ResultInfo.ErrorMessage.Header = Resources.CantReadActiveRatingOptions_Header;
      ReadHandled(modResponse, upToken.Callback);
    }

    /// <summary>
    /// Generates the option code required to download the active rating options.
    /// </summary>
    public DpiConfigId GetConfigId() {
      // The id used to tag this value in configuration data is the read message for the rating
      // options.
      return (DpiConfigId)DpiRatingTableDpiTranslator.MessageReadActiveRatingOptions(m_owner.Port.Number, m_owner.IsVirtualDevice, MessagePriority.Low);
    }
    /// <summary>
    /// Produces the configuration data for this part.
    /// </summary>
    public DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData, bool includeDefaultData) {
      // Saves the cached value, so LastRead must hold data before a configuration is produced.
      // requiredData and includeDefaultData play no part here.
      return new DpiConfigDataPiece(GetConfigId(), LastRead.Value_Data, Resources.DownloadingRatingOptions, Resources.CantWriteActiveRatingOptions_Header);
    }
    /// <summary>
    /// Reads the configuration data and applies it to the memory in the device.
    /// </summary>
    /// <param name="resetToDefaultByDefault">Whether to reset all the settings for this part to the default value before applying any configuration file changes.</param>
    /// <param name="parsedData">Parsed configuration file information that contains the updated values.</param>
    public ResultInfo ApplyValue(bool resetToDefaultByDefault, DpiConfigParsedData parsedData) {
      DpiConfigId optionCode = GetConfigId();
      DpiConfigDataPiece activeRatingOptions;
      if (parsedData.TryGetDataPiece(optionCode, out activeRatingOptions)) {
        // Only the first byte of the stored piece is used, so the piece must hold at least one
        // byte.
        LastRead = GetFullData(activeRatingOptions.Data[0], parsedData.UtcTimeStamp);
      } else if (resetToDefaultByDefault)
        LastRead = GetFullData(DefaultValue, parsedData.UtcTimeStamp);
      // When the piece is missing and no reset is requested, the cache stays as it was. The result
      // is always reported as success.
      return ResultInfo.GetSuccessResult();
    }
    /// <summary>
    /// Updates the cache after a read. When the read value differs from the
    /// cached one, the rating in use on the device is updated as well and the
    /// owner reports the resulting changes.
    /// </summary>
    protected override void OnReadDone(ResponseMessage<KindredData<byte>> readResponse, BasicObjects.Response<KindredData<byte>> callback, DataChangingInfo readData) {
      // determine if this read is a change...
      ResultInfo ri = readResponse.ResultInfo;
      bool isChange = false;
      // Compared before base.OnReadDone replaces LastRead, because after that call old and new
      // would always match. A failed read never counts as a change.
      if (ri.IsSuccess && (readResponse.ResponseData.Value_Data != LastRead.Value_Data)) {
        isChange = true;
      }

      // Update the cache copy and notify all the listeners...
      base.OnReadDone(readResponse, callback, readData);

      // Reset the rating in use on the device as well.
      if (isChange) {
        // The owner's follow-up changes use the drive's receive time, so they share a timestamp
        // with the read that caused them.
        var changes = m_owner.UpdateRatingChanged(readResponse.ReceiveTimeStamp);
        m_owner.FireDataRead(new DataChangingInfo(changes));
      }
    }
    /// <summary>
    /// Wraps the options in the owner's rating table configuration object. d must be a
    /// KindredData&lt;byte&gt;, or the cast throws.
    /// </summary>
    public object SaveValueAsConfigData(KindredData d) {
      KindredData<byte> ratingOptions = (KindredData<byte>)d;
      DpiRatingTableConfigData ratingOptionsConfig = new DpiRatingTableConfigData {
        RatingOptions = ratingOptions.Value_Data,
      };
      ratingOptionsConfig.UpdateMelvizaData(Owner, true);
      return ratingOptionsConfig;
    }
  }
}
