/*
 * Exposes a drive's write-protect password as a readable, writable and configurable ushort value.
 * Reads and writes go through the owner's Translator: each async call wraps the caller's token and
 * callback in an UpdateToken, and the matching ReadCallback or WriteCallback unpacks it, turns the
 * raw ushort into a KindredData and passes it to the base class. For configuration files the value
 * is encoded into, and decoded from, a config piece keyed by the translator's password read
 * message. It can also be saved as DpiParameterConfigData. IsSupported stays false until
 * Initialize runs.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.StdDrive.DPI.Config;
    using BRIROTO.StdDrive.DPI.Properties;
    using ElnoVan;
    using System;
    using System.Linq;

    internal class DpiWriteProtectPasswordValue : BasicReadWrite<ushort>, IDpiWriteProtectPasswordValue, IReadableValue<ushort>, IChangingValue<ushort>, IReadableValue, IWritableValue<ushort>, IConfigValue, IGraphableInteger, ITrendable, IChangingValue, IUpdateValue, IDpiConfigWritableValue
    {
        private DpiParameterClass m_owner;

        public DpiWriteProtectPasswordValue(DpiParameterClass owner) : base(owner)
        {
            this.m_owner = owner;
        }

        internal void Initialize()
        {
            // Peripherals never support the password; other devices support it unless the
            // PasswordObj bit is set in their constant options.
            if (this.m_owner.DeviceInfo.SupportBits.IsPeripheral)
            {
                this.IsSupported = false;
            }
            else
            {
                this.IsSupported = !this.m_owner.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.PasswordObj);
            }
        }

        public override ResultInfo TryParse(string strData, out KindredData<ushort> data)
        {
            // Null is treated as empty and other input is trimmed, so " 42 " parses to 42. An
            // empty string, "-1" or "70000" fails ushort.TryParse and returns a parse error with
            // data set to null.
            if (strData == null)
            {
                strData = string.Empty;
            }
            else
            {
                strData = strData.Trim();
            }
            if (ushort.TryParse(strData, out ushort num))
            {
                data = this.GetFullData(num, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            data = null;
            return new ResultInfo(new ResultInfoErrorText(Resources.UnableToParse, string.Format(Resources.NotValidNumber, strData)));
        }

        public override ValidateResponse<ushort> Validate(ushort data)
        {
            // Only values above the owner's MaximumPasswordValue fail; a value equal to the
            // maximum passes.
            if (data > this.m_owner.MaximumPasswordValue)
            {
                return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Failed, new ResultInfoErrorText(Resources.PasswordOutOfRange_Header, string.Format(Resources.BeyondMax, data.ToString(), this.m_owner.MaximumPasswordValue.ToString()))));
            }
            return new ValidateResponse<ushort>(data);
        }

        protected override void AsyncWrite(ushort data, MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            // The caller's token and callback travel inside an UpdateToken as the request's user
            // token, so WriteCallback can recover them when the translator answers.
            this.m_owner.Translator.WriteWriteProtectPassword(this.m_owner.Port.Number, this.m_owner.IsVirtualDevice, data, new UpdateToken<ushort>(userToken, callback), priority, new Response<ushort>(this.WriteCallback));
        }

        private void WriteCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> message = new ResponseMessage<KindredData<ushort>>(response);
            // The copied message would otherwise still carry the UpdateToken, so the caller's own
            // token is put back before the reply is passed on.
            message.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                message.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure ResponseData is left unset and only the error header is replaced.
                message.ResultInfo.ErrorMessage.Header = Resources.CantWriteDpiWriteProtectPassword_Header;
            }
            base.WriteHandled(message, token.Callback);
        }

        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            // The same ushort fills the value, its text form and the two further slots of the
            // KindredData.
            return new KindredData<ushort>(timeStamp, data, data.ToString(), data, data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            this.m_owner.Translator.ReadWriteProtectPassword(this.m_owner.Port.Number, this.m_owner.IsVirtualDevice, new UpdateToken<ushort>(userToken, callback), priority, new Response<ushort>(this.ReadCallback));
        }

        private void ReadCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> message = new ResponseMessage<KindredData<ushort>>(response);
            message.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                message.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // Same unpacking as WriteCallback, with a read-specific error header on failure.
                message.ResultInfo.ErrorMessage.Header = Resources.CantReadDpiWriteProtectPassword_Header;
            }
            base.ReadHandled(message, token.Callback);
        }

        public bool IsSupported { get; private set; }

        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public DataUsage DataUsage
        {
            get
            {
                return DataUsage.Configuration;
            }
        }

        public IDpiParameterClass Owner
        {
            get
            {
                return this.m_owner;
            }
        }

        public IReadableValue ReadSource
        {
            get
            {
                return this;
            }
        }

        public DpiConfigId GetConfigId()
        {
            // The id is the translator's password read message cast to DpiConfigId; GetConfigPart
            // and ApplyValue both use it as the piece's key.
            return (DpiConfigId)DpiParameterDpiTranslator.MessageReadWriteProtectPassword(this.m_owner.Port.Number, this.m_owner.IsVirtualDevice, MessagePriority.Configuration);
        }

        public DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            ushort value_Data = this.LastRead.Value_Data;
            DpiConfigId configId = this.GetConfigId();
            // A zero password is left out of the config unless defaults are wanted or the parsed
            // data already holds this id; any nonzero value is always written.
            if (!includeDefaultData && (value_Data == 0) && !requiredData.Contains(configId))
            {
                return null;
            }
            return new DpiConfigDataPiece(configId, DpiParameterDpiTranslator.GetBytesForPasswordValue(value_Data), Resources.DownloadingPassword, Resources.CantWriteDpiWriteProtectPassword_Header);
        }

        public ResultInfo ApplyValue(bool resetToDefaultByDefault, DpiConfigParsedData parsedData)
        {
            DpiConfigDataPiece piece;
            DpiConfigId configId = this.GetConfigId();
            if (parsedData.TryGetDataPiece(configId, out piece))
            {
                // A decoding failure is returned as is and leaves LastRead unchanged.
                ResponseMessage<ushort> dataForPasswordValue = DpiParameterDpiTranslator.GetDataForPasswordValue(piece.Data.ToArray<byte>());
                if (!dataForPasswordValue.ResultInfo.IsSuccess)
                {
                    return dataForPasswordValue.ResultInfo;
                }
                this.LastRead = this.GetFullData(dataForPasswordValue.ResponseData, parsedData.UtcTimeStamp);
            }
            else if (resetToDefaultByDefault)
            {
                this.LastRead = this.GetFullData(0, parsedData.UtcTimeStamp);
            }
            return ResultInfo.GetSuccessResult();
        }

        internal void SetLastRead(ushort value, DateTime timestamp)
        {
            this.LastRead = this.GetFullData(value, timestamp);
        }

        public object SaveValueAsConfigData(KindredData d)
        {
            // Only Password is filled in. The cast throws InvalidCastException when d is another
            // kind of KindredData, and a null d fails at the Value_Data access.
            KindredData<ushort> data = (KindredData<ushort>)d;
            DpiParameterConfigData data2 = new DpiParameterConfigData {
                Password = new ushort?(data.Value_Data)
            };
            data2.UpdateMelvizaData(Owner, true);
            return data2;
        }
    }
}
