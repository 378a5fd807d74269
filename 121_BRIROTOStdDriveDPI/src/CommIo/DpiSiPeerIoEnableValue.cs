using System.Diagnostics;
using BRIROTO.StdDrive.DPI.Main;
using b = BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Logic;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// An instance of a SI DPI communications object.  There can be more than one in a module instance.
    /// </summary>
    internal class DpiSiPeerIoEnableValue : IDpiSiPeerIoEnableValue
    {
        /// <summary>
        /// Its Owner is cast to DataManager when events are raised, so it must be one.
        /// </summary>
        public IDpiSiPeerIo Owner { get; private set; }

        public IDpiParameterInstanceEnum Parameter { get; private set; }

        public DpiSiPeerIoEnableValue(IDpiSiPeerIo owner
            , IDpiParameterInstanceEnum parameter)
        {
            this.Owner = owner;
            this.Parameter = parameter;

            // Seeds LastRead from the parameter so that the value is defined as soon as the
            // constructor returns.
            var lr = parameter.InternalValue.LastRead;
            this.UpdateValue(lr.Value_Data.GetUIntToWrite(), lr.UtcTimeStamp);
        }

        /// <summary>
        /// Update the current value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="timestamp"></param>
        public void UpdateValue(uint value, System.DateTime timestamp)
        {
            // The raw number is cast straight to the enum; numbers with no named member still pass
            // through.
            var fd = GetFullData((DpiSiPeerIoEnable)value, timestamp);
            this.LastRead = fd;
            ((DataManager)this.Owner.Owner).FireDataRead(
                new BRIROTO.BasicObjects.DataChangingDatum(fd, this
                , BRIROTO.BasicObjects.ResultInfo.GetSuccessResult()));
        }

        /// <summary>
        /// Convert parameter to custom target data type
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private b.ResponseMessage<b.KindredData<DpiSiPeerIoEnable>> InterpretResponse(
                            b.ResponseMessage<b.KindredData<DpiParameterData>> response)
        {
            b.KindredData<DpiSiPeerIoEnable> fdata = null;
            if (response.ResultInfo.IsSuccess)
            {
                fdata = GetFullData((DpiSiPeerIoEnable)response.ResponseData.Value_Data.GetUIntToWrite()
                                            , response.ReceiveTimeStamp);
            }
            return new b.ResponseMessage<b.KindredData<DpiSiPeerIoEnable>>(
                response.UserToken, response.ResultInfo, fdata, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Convert raw data to full custom target data type
        /// </summary>
        /// <param name="value"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private b.KindredData<DpiSiPeerIoEnable> GetFullData(DpiSiPeerIoEnable value
                                            , System.DateTime timestamp)
        {
            string text;
            // Uses the parameter's enum text for the display string; a value missing from that
            // table falls back to the enum's own name or number.
            if(!this.Parameter.EnumValues.TryGetValue((byte)value, out text))
            {
                text = value.ToString();
            }
            return new b.KindredData<DpiSiPeerIoEnable>(timestamp, value
                , text, (double)value, (decimal)value);
        }

        /// <summary>
        /// Intercepted callback from parameter operation
        /// </summary>
        /// <param name="response"></param>
        private void ReadWriteCallback(
                            b.ResponseMessage<b.KindredData<DpiParameterData>> response)
        {
            var fresponse = InterpretResponse(response);

            // Pairs with the UpdateToken built in BeginRead and BeginWrite; any other token type
            // makes this cast throw.
            var utoken = (b.UpdateToken<DpiSiPeerIoEnable>)response.UserToken;
            fresponse.UserToken = utoken.UserToken;
            if (utoken.Callback.IsNotNull())
                utoken.Callback(fresponse);
        }

        /// <summary>
        /// Perform an asynchronous read
        /// </summary>
        /// <param name="priority"></param>
        /// <param name="userToken"></param>
        /// <param name="callback"></param>
        public void BeginRead(b.MessagePriority priority, object userToken
                                , b.Response<b.KindredData<DpiSiPeerIoEnable>> callback)
        {
            // Always goes to the drive parameter; this value has no local-only mode.
            this.Parameter.InternalValue
                .BeginRead(priority, new b.UpdateToken<DpiSiPeerIoEnable>(userToken, callback)
                            , new b.Response<b.KindredData<DpiParameterData>>(ReadWriteCallback));
        }

        /// <summary>
        /// Perform a synchronous read
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public b.ResponseMessage<b.KindredData<DpiSiPeerIoEnable>> SynchronousRead(b.MessagePriority priority)
        {
            return InterpretResponse(
                this.Parameter.InternalValue.SynchronousRead(priority));
        }


        /// <summary>
        /// Current parameter value under lock
        /// </summary>
        public b.KindredData<DpiSiPeerIoEnable> LastRead { get; private set; }

        /// <summary>
        /// Current parameter value
        /// </summary>
        b.KindredData b.IChangingValue.LastRead { [DebuggerStepThrough]get { return this.LastRead; } }

        /// <summary>
        /// Source of events
        /// </summary>
        public b.IEventSource EventSource { [DebuggerStepThrough]get { return this.Owner.Owner; } }

        /// <summary>
        /// Perform an asynchronous read
        /// </summary>
        /// <param name="priority"></param>
        /// <param name="userToken"></param>
        /// <param name="callback"></param>
        public void BeginRead(b.MessagePriority priority, object userToken, b.Response callback)
        {
            this.BeginRead(priority, userToken
                            , callback.IsNull()
                                ? null
                                : new b.Response<b.KindredData<DpiSiPeerIoEnable>>(
                                    (r) => callback(r)));
        }

        /// <summary>
        /// Testner whether reading is possible for the given conditions
        /// </summary>
        /// <returns></returns>
        public b.CanWorkResult CanRead()
        {
            return this.Parameter.InternalValue.CanRead();
        }

        /// <summary>
        /// Perform a synchronous read
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        b.ResponseMessage b.IReadableValue.SynchronousRead(b.MessagePriority priority)
        {
            return this.SynchronousRead(priority);
        }

        /// <summary>
        /// Perform an asynchronous write
        /// </summary>
        /// <param name="data"></param>
        /// <param name="priority"></param>
        /// <param name="userToken"></param>
        /// <param name="callback"></param>
        public void BeginWrite(DpiSiPeerIoEnable data, b.MessagePriority priority, object userToken
                                , b.Response<b.KindredData<DpiSiPeerIoEnable>> callback)
        {
            var fdata = DpiParameterData.Create((uint)data, Parameter.Descriptor);
            this.Parameter.InternalValue
                .BeginWrite(fdata, priority
                            , new b.UpdateToken<DpiSiPeerIoEnable>(userToken, callback)
                            , new b.Response<b.KindredData<DpiParameterData>>(ReadWriteCallback));
        }


        /// <summary>
        /// Tester whether writing is possible for the given conditions
        /// </summary>
        /// <returns></returns>
        public b.CanWorkResult CanWrite()
        {
            return this.Parameter.InternalValue.CanWrite();
        }


        /// <summary>
        /// Perform a synchronous write
        /// </summary>
        /// <param name="data"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public b.ResponseMessage<b.KindredData<DpiSiPeerIoEnable>> SynchronousWrite(DpiSiPeerIoEnable data
                                            , b.MessagePriority priority)
        {
            var fdata = DpiParameterData.Create((uint)data, Parameter.Descriptor);
            var rel = this.Parameter.InternalValue
                        .SynchronousWrite(fdata, priority);
            return InterpretResponse(rel);
        }

        /// <summary>
        /// Parse a string into the target value type
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public b.ResultInfo TryParse(string strData, out b.KindredData<DpiSiPeerIoEnable> data)
        {
            data = null;
            DpiSiPeerIoEnable dat;
            b.KindredData<DpiParameterData> rel;
            // Parsing goes through the scaled value, so text accepted there, such as an enum name,
            // also works here.
            var ri = this.Parameter.ScaledValue.TryParse(strData, out rel);
            if (ri.IsSuccess)
            {
                // The integer from the parameter is cast to the enum without a range check.
                dat = (DpiSiPeerIoEnable)rel.Value_Integer;
                data = new b.KindredData<DpiSiPeerIoEnable>(rel.UtcTimeStamp, dat
                                                    , rel.Value_String, rel.Value_Real
                                                    , rel.Value_Integer);
            }

            return ri;
        }

        /// <summary>
        /// Test data for validity
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public b.ValidateResponse<DpiSiPeerIoEnable> Validate(DpiSiPeerIoEnable data)
        {
            var v = this.Parameter.InternalValue
                            .Validate(DpiParameterData.Create((uint)data
                                        , Parameter.Descriptor));
            // Returns the value the parameter validated, which can differ from the data passed in.
            return new b.ValidateResponse<DpiSiPeerIoEnable>((DpiSiPeerIoEnable)v.ResponseData.GetUIntToWrite())
                            {
                                ReceiveTimeStamp = v.ReceiveTimeStamp
                                , ResultInfo = v.ResultInfo
                                , UserToken = v.UserToken
                            };
        }

    }
}
