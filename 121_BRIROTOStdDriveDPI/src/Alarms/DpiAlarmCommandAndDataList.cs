/*
 * Provides the two owner-bound values of DpiAlarms: a writable alarm command and a readable alarm
 * data list. Both pack the caller's token and callback into a wrapper passed to the translator.
 * Their handlers unwrap it, wrap successful data with the receive timestamp, and finish through
 * WriteHandled or ReadHandled. The command also parses text into a DpiAlarmService and validates
 * it, allowing only the two clear services or zero. It replaces a hard-error CanWrite result with
 * a message saying the device must be online.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.DataModel.UseComm.CCM;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.DataModel.Storage;
using ElnoVan.Serialization;

namespace BRIROTO.StdDrive.DPI.Alarms
{
    /// <summary>
    /// Class to hold a single Cmd code (read from or write to)
    /// </summary>
    internal class DpiAlarmCommand : DataModel.BasicWritableValue<DpiAlarmService>, IDpiAlarmCommand
    {
        #region VARIABLES
        private DpiAlarms m_owner;
        #endregion

        #region PROPERTIES
        public IDpiAlarms Owner { [DebuggerStepThrough] get { return m_owner; } }
        #endregion

        #region INTERNALS
        public DpiAlarmCommand(DpiAlarms owner) : base(owner) { m_owner = owner; }

        // abstract
        protected override void AsyncWrite(DpiAlarmService data, MessagePriority priority, Object userToken, Response<KindredData<DpiAlarmService>> callback)
        {
            // ValuePair keeps the caller's token as Value1 and the callback as Value2, and
            // WriteHandler unpacks them in that order.
            m_owner.Translator.WriteAlarmCommand(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new ValuePair<Object, Response<KindredData<DpiAlarmService>>>(userToken, callback), priority, WriteHandler);
        }
        // abstract
        protected override KindredData<DpiAlarmService> GetFullData(DpiAlarmService data, DateTime timeStamp)
        {
            // The full data carries the enum's name as text and its numeric value cast to a Byte.
            return new KindredData<DpiAlarmService>(timeStamp, data, data.ToString(), (Byte)data);
        }

        // overriden
        public override ResultInfo TryParse(String strData, out KindredData<DpiAlarmService> data)
        {
            DpiAlarmService v;
            if( EnumHelper.TryParseValueEnum<DpiAlarmService>(strData, out v) )
            {
                // Parsed text has no device response, so it is stamped with the current UTC time.
                data = GetFullData(v, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            // On a failed parse, data is null and the error names the unparsed string.
            data = null;
            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Format(Properties.Resources.UnknownFaultService_Message, strData)));
        }
        // overriden
        public override ValidateResponse<DpiAlarmService> Validate(DpiAlarmService data)
        {
            // Zero is accepted along with the two clear services. Any other value, even a defined
            // enum member, is returned as IsNotValidated.
            if( data == DpiAlarmService.ClearAlarmQueue || data == DpiAlarmService.ClearAlarms || data == 0 )
            {
                return new ValidateResponse<DpiAlarmService>(data);
            }
            return new ValidateResponse<DpiAlarmService>(new ValidateResultInfo(ValidateResult.IsNotValidated, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Format(Properties.Resources.UnknownAlarmService_Message, data.ToString()))));
        }
        // overidden
        public override CanWorkResult CanWrite()
        {
            CanWorkResult cwr = base.CanWrite();
            // Only HardError is replaced with the "need online" message. Every other base result
            // passes through unchanged.
            if( cwr.CanWork == CanWork.HardError ) { cwr = new CanWorkResult(new ResultInfoErrorText(CommonStrings.Header_CommError(), Properties.Resources.NeedOnline)); }
            return cwr;
        }
        private void WriteHandler(ResponseMessage<DpiAlarmService> response)
        {
            ValuePair<Object, Response<KindredData<DpiAlarmService>>> userToken = (ValuePair<Object, Response<KindredData<DpiAlarmService>>>)response.UserToken;
            ResponseMessage<KindredData<DpiAlarmService>> MyResponse = new ResponseMessage<KindredData<DpiAlarmService>>(response);

            MyResponse.UserToken = userToken.Value1;
            // On failure the translator's error is passed on as is, with no header change and no
            // ResponseData.
            if( MyResponse.ResultInfo.IsSuccess ) { MyResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp); }
            WriteHandled(MyResponse, userToken.Value2);
        }
        #endregion
    }

    /// <summary>
    /// Class to hold the query object
    /// </summary>
    internal class DpiAlarmDataList : DataModel.BasicReadableValue<Dictionary<UInt16, UInt16>>, IDpiAlarmDataList
    {
        #region VARIABLE
        private DpiAlarms m_owner;
        #endregion

        #region PROPERTIES
        public IDpiAlarms Owner { [DebuggerStepThrough] get { return m_owner; } }
        #endregion

        #region PROTECTED DOES
        protected override KindredData<Dictionary<UInt16, UInt16>> GetFullData(Dictionary<UInt16, UInt16> data, DateTime timeStamp)
        {
            return new KindredData<Dictionary<UInt16, UInt16>>(timeStamp, data);
        }
        protected override void AsyncRead(MessagePriority priority, Object userToken, Response<KindredData<Dictionary<UInt16, UInt16>>> callback)
        {
            // The UpdateToken bundles the caller's token and callback so that ReadCallback can
            // recover both.
            m_owner.Translator.ReadAlarmDataList(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<Dictionary<UInt16, UInt16>>(userToken, callback), priority, ReadCallback);
        }
        #endregion

        #region INTERNALS
        public DpiAlarmDataList(DpiAlarms owner) : base(owner) { m_owner = owner; }
        /// <summary>
        /// Keys and values of the dictionary are passed through as read; no lookup against
        /// parameters is done here, unlike during initialization.
        /// </summary>
        private void ReadCallback(ResponseMessage<Dictionary<UInt16, UInt16>> response)
        {
            UpdateToken<Dictionary<UInt16, UInt16>> userToken = (UpdateToken<Dictionary<UInt16, UInt16>>)response.UserToken;
            ResponseMessage<KindredData<Dictionary<UInt16, UInt16>>> resp = new ResponseMessage<KindredData<Dictionary<UInt16, UInt16>>>(response);
            resp.UserToken = userToken.UserToken;
            if( response.ResultInfo.IsSuccess )
            {
                resp.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // Failures reuse the same error header resource as the full-info read.
                resp.ResultInfo.ErrorMessage.Header = Properties.Resources.CantReadReadFull_Header;
            }
            ReadHandled(resp, userToken.Callback);
        }
        #endregion
    }
}
