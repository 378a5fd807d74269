using System;
using System.Diagnostics;
using System.Linq;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.CommIo;
using BRIROTO.StdDrive.DPI.Logic;
using BRIROTO.StdDrive.DPI.Main;
using BRIROTO.StdDrive.DPI.Parameters;
using b = BRIROTO.BasicObjects;
using p = BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// An instance of a SI DPI communications object.  There can be more than one in a module instance.
    /// </summary>
    internal class DpiSiControllerIoSizeValue : IDpiSiControllerIoSizeValue, IUpdatable
    {
        /// <summary>
        /// Owning datalink set; its Owner is cast to DataManager to raise data-read events, so it
        /// must be one.
        /// </summary>
        public IDpiSiDatalinks Owner { get; private set; }

        /// <summary>
        /// True when a drive parameter supplies the value; false means the size is kept only in
        /// LastRead on this object.
        /// </summary>
        public bool IsConfigParameterBacked { get; private set; }
        public p.IDpiParameterInstance Parameter { get; private set; }
        public p.IDpiParameterInstance DatalinkActual { get; private set; }

        /// <summary>
        /// The parameter may be null, in which case the instance is unbacked and its size is
        /// kept locally.
        /// </summary>
        public DpiSiControllerIoSizeValue(IDpiSiDatalinks owner
            , p.IDpiParameterInstanceEnum parameter, p.IDpiParameterInstance datalinkActual)
        {
            this.Owner = owner;
            this.Parameter = parameter;
            this.DatalinkActual = datalinkActual;
            // Drives every read/write branch: backed values go through the parameter, unbacked
            // ones are served locally.
            this.IsConfigParameterBacked = parameter.IsNotNull();

            // Seeds LastRead from the parameter's last known value and timestamp (or a default
            // value when unbacked), so LastRead is set before any read or write.
            if (this.IsConfigParameterBacked)
            {
                var lr = parameter.InternalValue.LastRead;
                this.UpdateValue(lr.Value_Data.GetUIntToWrite(), lr.UtcTimeStamp);
            }
            else
                this.UpdateValue(default(uint), DateTime.UtcNow);
        }

        /// <summary>
        /// Set I/O size
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public b.KindredData<uint> SetIoSize(uint size)
        {
            // A backed size may only change through a parameter write; setting it locally would
            // leave LastRead out of step with the drive.
            if (IsConfigParameterBacked)
                throw new InvalidOperationException();
            return UpdateValue(size, DateTime.UtcNow);
        }

        /// <summary>
        /// Explicit interface form; forwards to the public UpdateValue so both paths raise the same
        /// event.
        /// </summary>
        void IUpdatable.UpdateValue(uint value, DateTime timestamp)
        {
            UpdateValue(value, timestamp);
        }

        /// <summary>
        /// Update the current value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="timestamp"></param>
        public b.KindredData<uint> UpdateValue(uint value, DateTime timestamp)
        {
            b.KindredData<uint> d;
            // Builds and stores the value under the lock, so readers of LastRead never see a
            // half-updated state.
            lock (this)
            {
                d = GetFullData(value, timestamp);
                // The event fires after the lock is released, so handlers that read this value
                // back cannot deadlock on it.
                this.LastRead = d;
            }
            ((DataManager)this.Owner.Owner).FireDataRead(
                new b.DataChangingDatum(d, this, b.ResultInfo.GetSuccessResult()));
            return d;
        }

        /// <summary>
        /// Convert parameter to custom target data type
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private b.ResponseMessage<b.KindredData<uint>> InterpretResponse(
                            b.ResponseMessage<b.KindredData<DpiParameterData>> response)
        {
            // Stays null on failure; the result info is passed through unchanged, so callers must
            // check it before using the data.
            b.KindredData<uint> fdata = null;
            if (response.ResultInfo.IsSuccess)
            {
                fdata = GetFullData(response.ResponseData.Value_Data.GetUIntToWrite()
                                            , response.ReceiveTimeStamp);
            }
            return new b.ResponseMessage<b.KindredData<uint>>(
                response.UserToken, response.ResultInfo, fdata, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Convert raw data to full custom target data type
        /// </summary>
        /// <param name="value"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private b.KindredData<uint> GetFullData(uint value, DateTime timestamp)
        {
            // Integer, text, real and decimal forms all carry the same number, e.g. 4 gives "4",
            // 4.0 and 4m.
            return new b.KindredData<uint>(timestamp, value
                , value.ToString(), value, value);
        }

        /// <summary>
        /// Intercepted callback from parameter operation
        /// </summary>
        /// <param name="response"></param>
        private void ReadWriteCallback(
                            b.ResponseMessage<b.KindredData<DpiParameterData>> response)
        {
            var fresponse = InterpretResponse(response);

            // The token was wrapped as an UpdateToken<uint> by BeginRead or BeginWrite; the
            // caller's own token is unwrapped so callers get back what they passed.
            var utoken = (b.UpdateToken<uint>)response.UserToken;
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
                                , b.Response<b.KindredData<uint>> callback)
        {
            if (IsConfigParameterBacked)
            {
                Parameter.InternalValue
                    .BeginRead(priority, new b.UpdateToken<uint>(userToken, callback)
                                , new b.Response<b.KindredData<DpiParameterData>>(ReadWriteCallback));
            }
            else
            {
                // Unbacked read: no device traffic, the stored value is only re-stamped with the
                // current time and reported on another thread.
                Action<object, b.Response<b.KindredData<uint>>> act =
                    (token, call) =>
                    {
                        b.KindredData<uint> fd;
                        lock (this)
                        {
                            // The value keeps its number; only the timestamp changes, so a read
                            // always succeeds and shows as fresh.
                            fd = this.LastRead.ChangeTime(DateTime.UtcNow);
                            this.LastRead = fd;
                        }
                        ((DataManager)this.Owner.Owner)
                            .FireDataRead(new b.DataChangingDatum(fd, this
                                            , b.ResultInfo.GetSuccessResult()));

                        if (call.IsNotNull())
                            call(new b.ResponseMessage<b.KindredData<uint>>(token
                                    , b.ResultInfo.GetSuccessResult(), fd, fd.UtcTimeStamp));

                    };
                // Runs off the calling thread so the callback is asynchronous, just like the
                // parameter-backed path.
                ThreadInvoker.BeginInvoke(act, userToken, callback);
            }
        }

        /// <summary>
        /// Perform a synchronous read
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public b.ResponseMessage<b.KindredData<uint>> SynchronousRead(b.MessagePriority priority)
        {
            if (IsConfigParameterBacked)
            {
                return InterpretResponse(
                    Parameter.InternalValue.SynchronousRead(priority));
            }
            else
            {
                // Same re-stamping as the asynchronous local read, but done inline and with a null
                // user token.
                b.KindredData<uint> fd;
                lock (this)
                {
                    fd = this.LastRead.ChangeTime(DateTime.UtcNow);
                    this.LastRead = fd;
                }
                ((DataManager)this.Owner.Owner)
                    .FireDataRead(new b.DataChangingDatum(fd, this
                                    , b.ResultInfo.GetSuccessResult()));

                return new b.ResponseMessage<b.KindredData<uint>>(null
                        , b.ResultInfo.GetSuccessResult(), fd, fd.UtcTimeStamp);
            }
        }

        /// <summary>
        /// Current parameter value under lock
        /// </summary>
        public b.KindredData<uint> LastRead { get; private set; }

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
            // Adapts an untyped callback to the typed overload; a null callback stays null so no
            // wrapper is made.
            BeginRead(priority, userToken
                        , callback.IsNull()
                            ? null
                            : new b.Response<b.KindredData<uint>>(
                                (r) => callback(r)));
        }

        /// <summary>
        /// Testner whether reading is possible for the given conditions
        /// </summary>
        /// <returns></returns>
        public b.CanWorkResult CanRead()
        {
            // Always asks the parameter, even when the value is kept locally.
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
        public void BeginWrite(uint data, b.MessagePriority priority, object userToken
                                , b.Response<b.KindredData<uint>> callback)
        {
            if (IsConfigParameterBacked)
            {
                // Converts the raw size into parameter data using the parameter's descriptor
                // before sending.
                var fdata = DpiParameterData.Create(data, Parameter.Descriptor);
                Parameter.InternalValue
                    .BeginWrite(fdata, priority
                                , new b.UpdateToken<uint>(userToken, callback)
                                , new b.Response<b.KindredData<DpiParameterData>>(ReadWriteCallback));
            }
            else
            {
                Action<uint, object, b.Response<b.KindredData<uint>>> act =
                    (val, token, call) =>
                    {
                        // Uses the captured data, not the lambda argument; both hold the same
                        // value because the same data is passed to BeginInvoke.
                        b.KindredData<uint> fd = this.SetIoSize(data);

                        if (call.IsNotNull())
                            call(new b.ResponseMessage<b.KindredData<uint>>(token
                                    , b.ResultInfo.GetSuccessResult(), fd, fd.UtcTimeStamp));
                    };
                ThreadInvoker.BeginInvoke(act, data, userToken, callback);
            }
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
        public b.ResponseMessage<b.KindredData<uint>> SynchronousWrite(uint data
                                            , b.MessagePriority priority)
        {
            if (IsConfigParameterBacked)
            {
                var fdata = DpiParameterData.Create(data, Parameter.Descriptor);
                var rel = Parameter.InternalValue
                            .SynchronousWrite(fdata, priority);
                return InterpretResponse(rel);
            }
            else
            {
                // Local write cannot fail; SetIoSize raises the data-read event and returns the
                // stored value.
                var fsize = SetIoSize(data);
                return new b.ResponseMessage<b.KindredData<uint>>(
                                fsize, fsize.UtcTimeStamp);
            }
        }

        /// <summary>
        /// Parse a string into the target value type
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public b.ResultInfo TryParse(string strData, out b.KindredData<uint> data)
        {
            data = null;
            uint dat;
            b.ResultInfo ri = b.ResultInfo.GetSuccessResult();
            // Accepts only unsigned integers; negative, fractional or empty text returns the
            // invalid-value error and leaves data null.
            if (!uint.TryParse(strData, out dat))
            {
                ri = new b.ResultInfo(new b.ResultInfoErrorText(
                            CommonStrings.Header_InvalidValue()
                            , Properties.Resources.UnableToParse));
            }

            if (ri.IsSuccess)
            {
                data = new b.KindredData<uint>(DateTime.UtcNow, dat, dat.ToString()
                                                    , dat, dat);
            }

            return ri;
        }

        /// <summary>
        /// Test data for validity
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public b.ValidateResponse<uint> Validate(uint data)
        {
            // Backed values are checked against the parameter, which may change the value it
            // returns; local values are accepted as given.
            if (IsConfigParameterBacked)
            {
                var v = Parameter.InternalValue
                    .Validate(DpiParameterData.Create(data, Parameter.Descriptor));
                return new b.ValidateResponse<uint>(v.ResponseData.GetUIntToWrite())
                            {
                                ReceiveTimeStamp = v.ReceiveTimeStamp
                                , ResultInfo = v.ResultInfo
                                , UserToken = v.UserToken
                            };
            }
            else
            {
                return new b.ValidateResponse<uint>(data);
            }
        }

    }
}
