using System;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.RatingTable {
  /// <summary>
  /// Firmware rating code read from the drive as an unsigned 32-bit value. It has no write path
  /// here.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [Guid("F9F15139-0711-4c9e-AC18-8243AB17FBE1")]
  [ProgId("BRIROTO.StdDataDPI.DpiRatingTable.RatingCode")]
  internal class DpiRatingCode : BasicReadableValue<uint>, IDpiRatingCode {
    private DpiRatingTable m_owner;
    /// <summary>
    /// The device that this data is associated with.
    /// </summary>
    public IDpiRatingTable Owner { get { return m_owner; } }

    /// <summary>
    /// Sets the internal copy of the firmware rating code data.
    /// </summary>
    /// <param name="lastRead">Firmware rating code data.</param>
    internal void SetLastRead(KindredData<uint> lastRead) {
      // Stores directly, with no change detection or notification from this class.
      LastRead = lastRead;
    }

    public DpiRatingCode(DpiRatingTable owner) : base(owner) {
      m_owner = owner;
    }

    /// <summary>
    /// Returns the Kindred Data object parsed from the raw data.
    /// </summary>
    /// <param name="data">The raw data to parse.</param>
    /// <param name="timeStamp">The timestamp of the data value.</param>
    protected override KindredData<uint> GetFullData(uint data, DateTime timeStamp) {
      // The text form is the decimal number. For example, 1234 gives "1234".
      return new KindredData<uint>(timeStamp, data, data.ToString());
    }
    /// <summary>
    /// Start an asynchronous read for this data object.
    /// </summary>
    /// <param name="priority">The priority to use when processing the reads and writes used in this operation.</param>
    /// <param name="userToken">The token to pass back to the caller when the callback is invoked.</param>
    /// <param name="callback">The delegate to invoke when the read completes.</param>
    protected override void AsyncRead(MessagePriority priority, object userToken, BasicObjects.Response<KindredData<uint>> callback) {
      m_owner.Translator.ReadDeviceRatingCode(m_owner.Port.Number, m_owner.IsVirtualDevice,
                             new UpdateToken<uint>(userToken, callback), priority, ReadCallback);
    }
    /// <summary>
    /// Callback sent from the DataLink.
    /// </summary>
    /// <param name="response">The response message containing either the response or error information.</param>
    private void ReadCallback(ResponseMessage<uint> response) {
      // The cast holds only because AsyncRead always passes an UpdateToken<uint> as the token.
      UpdateToken<uint> upToken = (UpdateToken<uint>)response.UserToken;
      ResponseMessage<KindredData<uint>> modResponse = new ResponseMessage<KindredData<uint>>(response);
      modResponse.UserToken = upToken.UserToken;
      if (response.ResultInfo.IsSuccess)
        modResponse.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);
      else
        modResponse.ResultInfo.ErrorMessage.Header = Resources.CantReadRatingCode_Header;
      // Called on success and failure alike, so the caller's callback always runs once the reply
      // arrives.
      ReadHandled(modResponse, upToken.Callback);
    }
  }
}
