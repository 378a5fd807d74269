/*
 * Reads, writes, validates and applies as configuration the user text of a DPI device at one port
 * or the integrated network. Each operation chooses between an international (Unicode) message set
 * and a plain one using a flag that Initialize takes from the owner's extended support bits, so
 * Initialize must run before the value is used. Reads and writes go through the owner's translator
 * with an UpdateToken wrapping the caller's token and callback; the callbacks unwrap it, convert
 * the response with InterpretRead or InterpretWrite, and hand it to the base class. Changes of
 * LastRead from I/O, ApplyValue or SetLastRead all pass through the overridden setter, which
 * notifies the owner.
 */
namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    using System;
    using System.Linq;
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.StdDrive.DPI.Config;
    using BRIROTO.StdDrive.DPI.Properties;
    using ElnoVan;

    //Note that there is no concept of a Default UserText that a Drive will reset to through normal use.  However,
    //  we treat it as if there is, so as to allow more user-friendly UserText writes.

    /// <summary>Represents the UserText value on a DPI device at a specified port, or the integrated network.</summary>
    internal class DpiUserTextValue : BasicReadWrite<string>, IDpiUserTextValue
    {
        /// <summary>
        /// Parent device: the source of the port number, virtual-device flag, translator and
        /// support bits, and the receiver of change notices.
        /// </summary>
        private DpiDeviceInfoClass m_owner;
        /// <summary>
        /// True when the device uses international user text; it stays false until Initialize sets
        /// it, so calls made before then take the plain path.
        /// </summary>
        private bool m_isUnicode;

        /// <summary>Initializes a new instance of the <see cref="DpiUserTextValue"/> class.</summary>
        /// <param name="owner">The parent DPI Device Info.</param>
        public DpiUserTextValue(DpiDeviceInfoClass owner)
            : base(owner)
        {
            m_owner = owner;
            // Starts with an empty value at DateTime.MinValue, so GetConfigPart and the LastRead
            // setter have a non-null string to work with before any read.
            base.LastRead = new KindredData<string>(DateTime.MinValue, String.Empty, String.Empty);
        }

        /// <summary>
        /// Reads the mode once from the last read extended support bits; if those bits change
        /// later, this must be called again for the new mode to take effect.
        /// </summary>
        public void Initialize()
        {
            //The drive should be at full communication by now, so we can tell what mode it should be in.
            m_isUnicode = DpiInterpreter.IsUnicode(m_owner.ExtendedSupportBits.LastRead.Value_Data);
        }

        /// <summary>Returns the IDpiDeviceInfo Interface for the Drive this DpiUserTextValue is associated with</summary>
        public IDpiDeviceInfoClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        #region Implement MELVIZASubComposite
        /// <summary>This Value Object is only used for I/O, since it isn't saved anywhere.</summary>
        public DataUsage DataUsage
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return DataUsage.IoOnly; }
        }

        /// <summary>The value that is read from (this value itself).</summary>
        public IReadableValue ReadSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this; }
        }
        #endregion

        #region Overrides of BasicReadWrite<KindredData<string>>
        protected override void AsyncRead(MessagePriority priority, object userToken,
            Response<KindredData<string>> callback)
        {
            // The message family must match the one used by AsyncWrite, GetConfigId and
            // InterpretPiece, since all of them follow the same flag.
            if (m_isUnicode)
            {
                m_owner.Translator.ReadIntrntnlUserText(m_owner.Port.Number, m_owner.IsVirtualDevice,
                    new UpdateToken<string>(userToken, callback), priority, ReadCallback);
            }
            else
            {
                m_owner.Translator.ReadUserText(m_owner.Port.Number, m_owner.IsVirtualDevice,
                    new UpdateToken<string>(userToken, callback), priority, ReadCallback);
            }
        }

        private void ReadCallback(ResponseMessage<string> response)
        {
            // The cast relies on AsyncRead having passed an UpdateToken<string>; it recovers the
            // caller's own token and callback.
            UpdateToken<string> ut = (UpdateToken<string>)response.UserToken;
            ReadHandled(InterpretRead(ut.UserToken, response), ut.Callback);
        }

        /// <summary>Sets a new value for the info.</summary>
        protected override void AsyncWrite(string data, MessagePriority priority, object userToken,
            Response<KindredData<string>> callback)
        {
            // A null write is sent as an empty string, the same way TryParse and Validate treat
            // null.
            if (ReferenceEquals(data, null)) { data = String.Empty; }   //We'll treat that as a blank write.
            if (m_isUnicode)
            {
                m_owner.Translator.WriteIntrntnlUserText(m_owner.Port.Number, m_owner.IsVirtualDevice, data,
                    new UpdateToken<string>(userToken, callback), priority, WriteCallback);
            }
            else
            {
                m_owner.Translator.WriteUserText(m_owner.Port.Number, m_owner.IsVirtualDevice, data,
                    new UpdateToken<string>(userToken, callback), priority, WriteCallback);
            }
        }

        private void WriteCallback(ResponseMessage<string> response)
        {
            UpdateToken<string> ut = (UpdateToken<string>)response.UserToken;
            WriteHandled(InterpretWrite(ut.UserToken, response), ut.Callback);
        }

        /// <summary>
        /// The text fills both values of the KindredData; no other conversion happens.
        /// </summary>
        protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
        {
            return new KindredData<string>(timeStamp, data, data);
        }

        #endregion

        #region Implement DFReadableValueDriveSource<string>
        /// <summary>
        /// Parsing never fails: any string, with null taken as empty, is accepted and stamped with
        /// the current UTC time; length and characters are checked only by Validate.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<string> data)
        {
            if (ReferenceEquals(strData, null)) { strData = String.Empty; } //We'll treat that as a blank write.
            data = GetFullData(strData, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<string> Validate(string data)
        {
            if (ReferenceEquals(data, null)) { data = string.Empty; } //We'll treat that as a blank write.
            // Length is counted in .NET characters in either mode, so 16 characters pass and 17
            // give the too-long error.
            if (data.Length > 16)
            {
                return new ValidateResponse<string>(
                    new ValidateResultInfo(ValidateResult.Error,
                        new ResultInfoErrorText(Resources.StringTooLong_Header,
                            String.Format(Resources.StringTooLong_Message, 16))));
            }

            // International mode accepts any characters within the length limit.
            if (m_isUnicode) { return new ValidateResponse<string>(data); }

            // Plain mode also requires every character to fit the West European encoding;
            // otherwise the bad-character error is returned.
            if (!OtherEncoding.WestEurope.MeetsEncoding(data))
            {
                return new ValidateResponse<string>(
                    new ValidateResultInfo(ValidateResult.Error,
                        new ResultInfoErrorText(Resources.BadCharacter_Header,
                            Resources.BadCharacter_Message)));
            }

            return new ValidateResponse<string>(data);
        }
        #endregion

        #region Implement DFReadValueBasic<string>
        /// <summary>The last value read; notifies the owner when the configured value changes.</summary>
        public override KindredData<string> LastRead
        {
            get { return base.LastRead; }
            protected set
            {
                // The owner is notified, with the new value's timestamp, before the value is
                // stored, and only when the comparison finds a difference.
                if (base.LastRead.Value_Data != value) { Owner.ConfigValueChanged(value.UtcTimeStamp); }
                base.LastRead = value;
            }
        }
        #endregion

        #region Interpreting Step Results (creating DataManagerResponses from StepResults)
        private ResponseMessage<KindredData<string>> InterpretRead(object userToken, ResponseMessage<string> response)
        {
            ResponseMessage<KindredData<string>> result = new ResponseMessage<KindredData<string>>(response);
            result.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                // Read text is passed through TrimNullWhite before it is stored; text echoed back
                // by InterpretWrite is not.
                result.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(), response.ReceiveTimeStamp);
            }
            else
            {
                // On failure no data is set, and the error header is replaced with one that names
                // the port.
                result.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetUserText_Header,
                    Owner.Port.Number);
            }
            return result;
        }
        private ResponseMessage<KindredData<string>> InterpretWrite(object userToken, ResponseMessage<string> response)
        {
            ResponseMessage<KindredData<string>> result = new ResponseMessage<KindredData<string>>(response);
            result.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                result.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                result.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantSetUserText_Header,
                    Owner.Port.Number);
            }
            return result;
        }
        #endregion

        #region Handle DPI Configuration - Apply Value
        public DpiConfigId GetConfigId()
        {
            // The id comes from the translator's message for the current mode, so pieces stored
            // under one mode are not found by the other.
            if (m_isUnicode)
            {
                return (DpiConfigId)DpiDeviceInfoDpiTranslator.MessageIntrntnlUserText(m_owner.Port.Number,
                    m_owner.IsVirtualDevice, MessagePriority.Normal);
            }

            return (DpiConfigId)DpiDeviceInfoDpiTranslator.MessageUserText(m_owner.Port.Number,
                m_owner.IsVirtualDevice, MessagePriority.Normal);
        }

        public DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            string mdlValue = LastRead.Value_Data;
            DpiConfigId configId = GetConfigId();
            DpiConfigDataPiece original = null;

            // Nothing is produced only when defaults are excluded, the parsed data has no piece
            // for this id and the current text is blank. For example, LastRead "" with
            // includeDefaultData false and no stored piece returns null, while the same text with
            // a stored piece still yields bytes.
            if (!includeDefaultData && !requiredData.TryGetDataPiece(configId, out original)
                && (mdlValue.TrimNullWhite() == string.Empty))
            {
                return null;
            }

            byte[] bytes;
            if (m_isUnicode)
            {
                // In international mode the bytes of an existing piece are passed to the
                // translator along with the text; plain mode builds the bytes from the text alone.
                bytes = ReferenceEquals(original, null)
                    ? DpiDeviceInfoDpiTranslator.GetBytesForIntrntnlUserText(mdlValue)
                    : DpiDeviceInfoDpiTranslator.GetBytesForIntrntnlUserText(mdlValue, original.Data.ToArray());
            }
            else
            {
                bytes = DpiDeviceInfoDpiTranslator.GetBytesForUserText(mdlValue);
            }
            return new DpiConfigDataPiece(configId, bytes, Resources.DownloadingUserText,
                string.Format(Resources.CantSetUserText_Header, Owner.Port.Number));
        }

        public ResultInfo ApplyValue(bool resetToDefaultByDefault, DpiConfigParsedData parsedData)
        {
            DpiConfigDataPiece dataPiece;
            DpiConfigId configId = GetConfigId();
            // With no piece, the value is cleared only when resetToDefaultByDefault is set, with
            // empty text standing in as the default; otherwise it is left as is. Either way,
            // success is returned.
            if (parsedData.TryGetDataPiece(configId, out dataPiece))
            {
                ResponseMessage<string> paresedResponse = InterpretPiece(dataPiece);
                if (!paresedResponse.ResultInfo.IsSuccess)
                {
                    // When the owner flags its user text configuration as bad, every piece stored
                    // for this id is tried in turn and the first one that decodes is used. If none
                    // decodes, the last failure is returned and LastRead is left untouched.
                    if (m_owner.BadCfgUserText)
                    {
                        foreach (DpiConfigDataPiece otherPiece in parsedData.GetAllDataPieces(configId))
                        {
                            paresedResponse = InterpretPiece(otherPiece);
                            if (paresedResponse.ResultInfo.IsSuccess) { break; }
                        }
                    }
                    if (!paresedResponse.ResultInfo.IsSuccess) { return paresedResponse.ResultInfo; }
                }
                // Stamped with the parsed data's time; the setter notifies the owner.
                LastRead = GetFullData(paresedResponse.ResponseData, parsedData.UtcTimeStamp);
            }
            else if (resetToDefaultByDefault)
            {
                LastRead = GetFullData(string.Empty, parsedData.UtcTimeStamp);
            }
            return ResultInfo.GetSuccessResult();
        }

        private ResponseMessage<string> InterpretPiece(DpiConfigDataPiece dataPiece)
        {
            // Decoding follows the same mode flag that GetConfigPart uses for encoding.
            if (m_isUnicode)
            {
                return DpiDeviceInfoDpiTranslator.GetDataForIntrntnlUserText(dataPiece.Data.ToArray());
            }

            return DpiDeviceInfoDpiTranslator.GetDataForUserText(dataPiece.Data.ToArray());
        }
        #endregion

        /// <summary>
        /// Goes through the LastRead setter, so the owner gets a change notice as with any other
        /// update.
        /// </summary>
        internal void SetLastRead(string userText, DateTime timestamp)
        {
            LastRead = GetFullData(userText, timestamp);
        }

        public object SaveValueAsConfigData(KindredData d)
        {
            // The cast throws if d is not a KindredData<string>.
            KindredData<string> data = (KindredData<string>)d;

            DpiDeviceInfoConfigData result = new DpiDeviceInfoConfigData() { UserText = data.Value_Data };
            result.UpdateMelvizaData(Owner, true);
            return result;
        }
    }
}
