/*
 * Reads and writes the owner's user-definable text, choosing the Unicode or the plain translator
 * request by the device's Unicode setting. It also parses and validates text before it is written.
 * Reads and writes are refused when the owner is unsupported, or when the connection is not wholly
 * offline and another module is connected to the node. Each change in the stored text's value
 * tells the device info that configuration changed, and the text can be saved into a config data
 * object.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DSI
{
    internal class DpiUserText : BasicReadWrite<string>, IDsiUserText
    {
        DsiDpiExtensions m_owner;

        public DpiUserText(DsiDpiExtensions owner)
            : base(owner)
        {
            m_owner = owner;
            // Assigning through base.LastRead runs the base setter, not the override below, so
            // seeding an empty value here raises no configuration-change notification.
            base.LastRead = new KindredData<string>(DateTime.MinValue, string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns false when the owner is unsupported. The connected-module check is skipped only
        /// when ignoreOfflineComm is true and the connection is wholly offline. Otherwise a
        /// connected module that is not the owner's Owner blocks use, and having no connected
        /// module allows it.
        /// </summary>
        public bool CanUse(bool ignoreOfflineComm)
        {
            if (!Owner.Supported)
                return false;

            if (!ignoreOfflineComm || !Owner.Connection.IsWhollyOffline())
            {
                if (Owner.Node.ConnectedModule.IsNotNull() && !Owner.Node.ConnectedModule.RefEquals(Owner.Owner))
                    return false;
            }

            return true;
        }

        public override CanWorkResult CanRead()
        {
            // Passes true, so a wholly offline connection allows reading whatever module is
            // connected; the same holds for CanWrite.
            if (!CanUse(true))
                return new CanWorkResult(new ResultInfoErrorText());

            return base.CanRead();
        }

        public override CanWorkResult CanWrite()
        {
            if (!CanUse(true))
                return new CanWorkResult(new ResultInfoErrorText());

            return base.CanWrite();
        }

        /// <summary>
        /// Version of LastRead that can be set by descendant classes to allow for eventing.
        /// </summary>
        internal void SetLastRead(KindredData<string> lastRead)
        {
            // Assigns through the overriding property, so ConfigValueChanged is raised when the
            // text differs.
            LastRead = lastRead;
        }

        public IDsiDpiExtensions Owner
        {
            get { return m_owner; }
        }

        public override KindredData<string> LastRead
        {
            get
            {
                return base.LastRead;
            }

            protected set
            {
                // The lock turns reading the old value, storing the new one and comparing them
                // into one step, so two concurrent sets cannot both compare against the same old
                // value. Notification uses the new value's UTC timestamp.
                lock (this)
                {
                    KindredData<string> old = base.LastRead;
                    base.LastRead = value;

                    if (old.Value_Data != value.Value_Data)
                        m_owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                }
            }
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
        {
            if (m_owner.DeviceInfo.Unicode)
                m_owner.DsiDpiExtensionsTranslator.ReadInternationalUserDefinableText(m_owner.Port, new ValuePair<object, Response<KindredData<string>>>(userToken, callback), priority, ReadCallback);
            else
                m_owner.DsiDpiExtensionsTranslator.ReadUserDefinableText(m_owner.Port, new ValuePair<object, Response<KindredData<string>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<string> response)
        {
            ValuePair<object, Response<KindredData<string>>> all = (ValuePair<object, Response<KindredData<string>>>)response.UserToken;
            ResponseMessage<KindredData<string>> message = new ResponseMessage<KindredData<string>>(response);
            message.UserToken = all.Value1;

            // On failure the error header is filled in with the owner's port, and the message
            // still goes to ReadHandled.
            if (response.ResultInfo.IsSuccess)
                message.ResponseData = new KindredData<string>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData);
            else
                message.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantUpldUserText_Header, Owner.Port);

            base.ReadHandled(message, all.Value2);
        }

        protected override void AsyncWrite(string data, MessagePriority priority, object userToken, Response<KindredData<string>> callback)
        {
            // A null text is sent as an empty string.
            if (data == null)
                data = string.Empty;

            if (m_owner.DeviceInfo.Unicode)
                m_owner.DsiDpiExtensionsTranslator.WriteInternationalUserDefinableText(m_owner.Port, data, new ValuePair<object, Response<KindredData<string>>>(userToken, callback), priority, WriteCallback);
            else
                m_owner.DsiDpiExtensionsTranslator.WriteUserDefinableText(m_owner.Port, data, new ValuePair<object, Response<KindredData<string>>>(userToken, callback), priority, WriteCallback);
        }

        private void WriteCallback(ResponseMessage<string> response)
        {
            ValuePair<object, Response<KindredData<string>>> all = (ValuePair<object, Response<KindredData<string>>>)response.UserToken;
            ResponseMessage<KindredData<string>> message = new ResponseMessage<KindredData<string>>(response);
            message.UserToken = all.Value1;

            // Mirrors ReadCallback, but a failure gets the download header and the message goes to
            // WriteHandled.
            if (response.ResultInfo.IsSuccess)
                message.ResponseData = new KindredData<string>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData);
            else
                message.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantDwnldUserText_Header, Owner.Port);

            base.WriteHandled(message, all.Value2);
        }

        protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
        {
            return new KindredData<string>(timeStamp, data, data);
        }

        public override ResultInfo TryParse(string strData, out KindredData<string> data)
        {
            if (strData == null)
                strData = string.Empty;

            // Any string parses successfully: null becomes empty and the timestamp is the current
            // UTC time. Encoding and length are checked separately by Validate.
            data = new KindredData<string>(DateTime.UtcNow, strData, strData);
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<string> Validate(string data)
        {
            if (ReferenceEquals(data, null))
                data = string.Empty;

            // On a non-Unicode device the text must meet the WestEurope encoding or it is an
            // error. This check runs before the length check, so text that fails both reports only
            // the encoding error.
            if (!Owner.DeviceInfo.Unicode && !OtherEncoding.WestEurope.MeetsEncoding(data))
                return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.Error, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.InvalidUserText_Message, new string[] { Resources.InvalidUserText_CauseA_1 }, null)));

            // More than 16 characters is only a warning. For example, a 20-character text on a
            // Unicode device gets past the encoding check and returns this warning.
            if (data.Length > 16)
                return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.Warning, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.InvalidUserText_Message, new string[] { Resources.InvalidUserText_CauseB_1 }, null)));
            
            return new ValidateResponse<string>(data);
        }

        public DataUsage DataUsage
        {
            get { return DataUsage.Used; }
        }

        #region Config Read and Write Support

        public IReadableValue ReadSource
        {
            get { return this; }
        }

        /// <summary>
        /// The argument must be a KindredData&lt;string&gt; or the cast throws. The text is trimmed
        /// with TrimNullWhite before it is stored, and UpdateMelvizaData is then called on the new
        /// config object with the owner and true.
        /// </summary>
        public object SaveValueAsConfigData(KindredData d)
        {
            KindredData<string> data = (KindredData<string>)d;
            DsiDpiExtensionsConfigDataV2 configData = new DsiDpiExtensionsConfigDataV2()
            {
                UserText = data.Value_Data.TrimNullWhite()
            };

            configData.UpdateMelvizaData(Owner, true);
            return configData;
        }
        #endregion
    }
}
