namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// Used for transmitting message responses from CIP layers up to the DLX plugin.
    /// </summary>
    public class MessageResponseData
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageResponseData"/> class.
        /// </summary>
        private MessageResponseData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageResponseData"/> class.
        /// </summary>
        /// <param name="msgId">The message id.</param>
        /// <param name="status">The status of this response.</param>
        /// <param name="respSize">The length of the byte array for the response data.</param>
        /// <param name="respData">The response data.</param>
        /// <param name="cipGenErrCode">The general CIP error code.</param>
        /// <param name="cipAddErrCode">The CIP additional error code.</param>
        /// <param name="errString">The error string.</param>
        public MessageResponseData(uint msgId, uint status, byte respSize, byte[] respData, ushort cipGenErrCode, ushort cipAddErrCode, string errString)
        {
            // Every value is stored exactly as passed, with no checks, so consumers must validate
            // it themselves.
            this.MessageId = msgId;
            this.Status = status;
            // ResponseDataSize is a byte and is not compared with respData.Length, so the two can
            // disagree and neither a null array nor a length above 255 is rejected here.
            this.ResponseDataSize = respSize;
            // The array reference is kept as given rather than copied, so changes the caller makes
            // to it afterwards show through ResponseData.
            this.ResponseData = respData;
            // The CIP general and additional codes are carried separately from Status, so a caller
            // reading only Status can miss the CIP error detail.
            this.CipGenErrCode = cipGenErrCode;
            this.CipAddErrCode = cipAddErrCode;
            this.ErrString = errString;
        }

        #endregion
        #region Properties
        /// <summary>
        /// Gets the Message Identifier.
        /// </summary>
        /// <value>Message Id</value>
        public uint MessageId { get; private set; }

        /// <summary>
        /// Gets the message response status.
        /// </summary>
        /// <value>Status</value>
        public uint Status { get; private set; }

        /// <summary>
        /// Gets the Response Data Bytes.
        /// </summary>
        /// <value>Response Data Size.</value>
        public byte ResponseDataSize { get; private set; }

        /// <summary>
        /// Gets the Response data.
        /// </summary>
        /// <value>Response Data</value>
        public byte[] ResponseData { get; private set; }

        /// <summary>
        /// Gets the CIP general error code.
        /// </summary>
        /// <value>General Error Code.</value>
        public ushort CipGenErrCode { get; private set; }

        /// <summary>
        /// Gets the CIP additional error code.
        /// </summary>
        /// <value>Additional Error Code.</value>
        public ushort CipAddErrCode { get; private set; }

        /// <summary>
        /// Gets the error string.
        /// </summary>
        /// <value>Error String.</value>
        public string ErrString { get; private set; }

        #endregion
    }
}
