/*
 * Reads, writes and caches the 16-bit number of one password instance, and ties it into the drive
 * configuration system. Device access is asynchronous: AsyncRead and AsyncWrite wrap the caller's
 * token and callback in an UpdateToken, and the matching callback unwraps them. It then turns the
 * raw reply into KindredData and adds a header naming the port and access level text if the call
 * failed. For configuration, the value is identified by its read message. GetConfigPart produces
 * bytes for download, ApplyValue loads bytes into LastRead, and SaveValueAsConfigData places the
 * value in a password list at the position of its instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElnoVan;
using BRIROTO.BasicObjects;

using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Password
{
    class DpiPasswordValue : BasicReadWrite<ushort>, IDpiPasswordValue, IDpiConfigWritableValue
    {
        private DpiPasswordInstance m_owner;

        public IDpiPasswordInstance Owner { get { return m_owner; } }

        /// <summary>
        /// The base class gets the owning DpiPassword, not the instance.
        /// </summary>
        public DpiPasswordValue(DpiPasswordInstance owner) 
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        #region Read/Write

        /// <summary>
        /// Accepts only decimal text in the ushort range: "1234" parses, while "abc" or "70000"
        /// returns a not-a-number error and leaves data null.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<ushort> data)
        {
            data = null;
            ushort shortData;
            if (!ushort.TryParse(strData, out shortData))
                return new ResultInfo(CommonStrings.NotANumberError(strData));

            data = new KindredData<ushort>(shortData, shortData.ToString(), (decimal)shortData);
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<ushort> Validate(ushort data)
        {
            // Every ushort is accepted unchanged.
            return new ValidateResponse<ushort>(data);
        }

        protected override void AsyncWrite(ushort data, MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            // The caller's token and callback travel inside an UpdateToken, so WriteCallback can
            // return them to the right caller.
            m_owner.m_owner.Translator.WritePasswordValue(m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.Instance, 
                data, new UpdateToken<ushort>(userToken, callback), priority, WriteCallback);
        }

        private void WriteCallback(ResponseMessage<ushort> response)
        {
            var token = (UpdateToken<ushort>)response.UserToken;

            // The new response keeps the original result info, but its token is replaced by the
            // caller's own token.
            var revisedResponse = new ResponseMessage<KindredData<ushort>>(response);
            revisedResponse.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
                revisedResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                revisedResponse.ResultInfo.ErrorMessage.Header = 
                    string.Format(Resources.CantWritePasswordValue_Header, m_owner.m_owner.Port.Number, m_owner.AccessLevelText);

            WriteHandled(revisedResponse, token.Callback);
        }

        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            // Each form of the value holds the same number: as ushort, as decimal text and as
            // decimal.
            return new KindredData<ushort>(timeStamp, data, data.ToString(), (decimal)data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            m_owner.m_owner.Translator.ReadPasswordValue(m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.Instance, 
                new UpdateToken<ushort>(userToken, callback), priority, ReadCallback);
        }

        /// <summary>
        /// Mirrors WriteCallback, but uses the read error header and ReadHandled.
        /// </summary>
        private void ReadCallback(ResponseMessage<ushort> response)
        {
            var token = (UpdateToken<ushort>)response.UserToken;
            var revisedResponse = new ResponseMessage<KindredData<ushort>>(response);
            revisedResponse.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
                revisedResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                revisedResponse.ResultInfo.ErrorMessage.Header = 
                    string.Format(Resources.CantReadPasswordValue_Header, m_owner.m_owner.Port.Number, m_owner.AccessLevelText);

            ReadHandled(revisedResponse, token.Callback);
        }

        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        #endregion

        #region IDpiConfigWritableValue Members

        public DataUsage DataUsage { get { return DataUsage.TransmitOption; } }

        public IReadableValue ReadSource { get { return this; } }

        public DpiConfigId GetConfigId()
        {
            // The read request message serves as the configuration id, so GetConfigPart,
            // ApplyValue and UploadMissingConfigData all find this password by the same class
            // 0x12, instance and attribute 0x01 path.
            return (DpiConfigId)DpiPasswordDpiTranslator.MessageReadPasswordValue(
                m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.Instance, MessagePriority.MedLow);
        }

        public DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            ushort password = LastRead.Value_Data;
            DpiConfigId id = GetConfigId();

            // A zero password is left out unless defaults are requested or the required data asks
            // for it. For example, 0 with includeDefaultData false and no required entry gives
            // null, while 1234 always gives a two-byte piece.
            if (!includeDefaultData && password == 0 && !requiredData.Contains(id))
                return null;

            byte[] data = DpiPasswordDpiTranslator.GetBytesForPasswordValue(password);
            return new DpiConfigDataPiece(id, data, 
                String.Format(Resources.DownloadingXYZPassword, m_owner.AccessLevelText),
                String.Format(Resources.CantWritePasswordValue_Header, m_owner.m_owner.Port.Number, m_owner.AccessLevelText));
        }

        public ResultInfo ApplyValue(bool resetToDefaultByDefault, DpiConfigParsedData parsedData)
        {
            DpiConfigDataPiece password;
            DpiConfigId id = GetConfigId();
            // The stored bytes must be exactly two long. Any other length returns the error, and
            // LastRead is left unchanged.
            if (parsedData.TryGetDataPiece(id, out password))
            {
                ResponseMessage<ushort> response = 
                    DpiPasswordDpiTranslator.GetDataForPasswordValue(password.Data.ToArray());
                if (!response.ResultInfo.IsSuccess)
                    return response.ResultInfo;
                LastRead = GetFullData(response.ResponseData, parsedData.UtcTimeStamp);
            }
            else if (resetToDefaultByDefault)
            {
                LastRead = GetFullData(0, parsedData.UtcTimeStamp);
            }

            return ResultInfo.GetSuccessResult();
        }

        #endregion

        internal void SetLastRead(ushort value, DateTime timestamp)
        {
            LastRead = GetFullData(value, timestamp);
        }

        #region ISaveAsConfigData Members

        public object SaveValueAsConfigData(KindredData d)
        {
            var value = (KindredData<ushort>)d;
            // Store password value in passwords array at this value's instance.
            // Fill anything that comes before with nothing (first password into array should be 1)
            var ret = new DpiPasswordConfigData() { Passwords = new List<ushort?>() };
            // For instance 3, two nulls are added first, so the value ends up at index 2.
            for (int ix = 1; ix < Owner.Instance; ix++)
                ret.Passwords.Add(null);

            ret.Passwords.Add(value.Value_Data);
            ret.UpdateMelvizaData(Owner.Owner, true);
            return ret;
        }

        #endregion
    }
}
