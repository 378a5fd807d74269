/*
 * Sends a time service command, such as clearing all timers, to the device that owns it. The
 * inherited write pipeline calls AsyncWrite, which passes the command and the owner's port and
 * virtual flag to the translator. The translator answers through WriteHandler, which rebuilds the
 * typed response and hands it back with WriteHandled. Validate admits only ClearAllTimers or the
 * enum's default value, and TryParse turns text into a command using the same data wrapping as
 * replies.
 */
using System;
using System.Diagnostics;

using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.Time;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
    internal class DpiTimeCommandWrite : DataModel.BasicWritableValue<DpiTimeService>, IDpiTimeCommandWrite
    {
        private DpiTime m_owner;

        public DpiTimeCommandWrite(DpiTime owner)
            :
            base(owner)
        {
            m_owner = owner;
        }

        #region IDpiTimeCommandWrite Members

        public IDpiTime Owner
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }

        #endregion

        /// <summary>
        /// The caller's token and callback are packed into one ValuePair so WriteHandler can
        /// recover both from the single user token the translator returns.
        /// </summary>
        protected override void AsyncWrite(DpiTimeService data, MessagePriority priority, object userToken, Response<KindredData<DpiTimeService>> callback)
        {
            m_owner.Translator.ExecuteTimeCommandWriteService(m_owner.Port.Number, m_owner.IsVirtualDevice, data,
                                                              new ValuePair<object, Response<KindredData<DpiTimeService>>>(userToken, callback), priority, 
                                                              WriteHandler);
        }

        protected override KindredData<DpiTimeService> GetFullData(DpiTimeService data, DateTime timeStamp)
        {
            // The wrapped data carries the command, its name as text and its numeric enum value as
            // a decimal.
            return new KindredData<DpiTimeService>(timeStamp, data, data.ToString(), (decimal)data);
        }

        public override ResultInfo TryParse(string strData, out KindredData<DpiTimeService> data)
        {
            DpiTimeService value;
            if (strData.TryParseValueEnum<DpiTimeService>(out value))
            {
                // A parsed command is stamped with the current UTC time, because no device reply
                // exists yet.
                data = GetFullData(value, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            data = null;
            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(Resources.UnknownTimeService_Message, strData)));
        }

        public override ValidateResponse<DpiTimeService> Validate(DpiTimeService data)
        {
            // Any command other than ClearAllTimers or the default value yields a Failure result
            // whose message names the rejected command.
            if (data != DpiTimeService.ClearAllTimers && data != default(DpiTimeService))
            {
                string message = string.Format(Resources.UnknownTimeService_Message, data.ToString());
                ResultInfoErrorText error = new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), message);
                return new ValidateResponse<DpiTimeService>(new ValidateResultInfo(ValidateResult.Failure, error));
            }

            return new ValidateResponse<DpiTimeService>(data);
        }

        #region Response Handlers

        private void WriteHandler(ResponseMessage<DpiTimeService> response)
        {
            ValuePair<object, Response<KindredData<DpiTimeService>>> realToken = (ValuePair<object, Response<KindredData<DpiTimeService>>>)response.UserToken;
            ResponseMessage<KindredData<DpiTimeService>> realResponse = new ResponseMessage<KindredData<DpiTimeService>>(response);
            // Value1 of the packed pair is the caller's original token and Value2 its callback; on
            // failure ResponseData is left unset and only the result info travels back.
            realResponse.UserToken = realToken.Value1;
            if (realResponse.ResultInfo.IsSuccess)
            {
                realResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }

            base.WriteHandled(realResponse, realToken.Value2);
        }

        #endregion
    }
}
