/*
 * Presents one peer I/O enum drive parameter as a typed DpiTorrozaIoPeerConfig value. Every read,
 * write, parse and validate call goes to the parameter's internal or scaled value, and the raw
 * unsigned result is converted back into an enum paired with its display text. Asynchronous calls
 * wrap the caller's token and callback in an UpdateToken; the private callbacks unwrap it so the
 * caller gets back its own token. UpdateValue, which the constructor also calls, stores LastRead
 * and raises a data-read event through the owner's owner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Exposes one peer I/O enum parameter as a typed choice of data source; reads and writes pass
    /// through the underlying drive parameter and are converted to and from DpiTorrozaIoPeerConfig.
    /// </summary>
    internal class DpiTorrozaPeerIoValue : IDpiTorrozaPeerIoValue
    {
        /// <summary>
        /// The peer I/O object this value belongs to; its own Owner is the module used as
        /// EventSource and cast to ModuleData when raising events.
        /// </summary>
        public IDpiTorrozaPeerIo Owner { get; private set; }
        public IDpiParameterInstanceEnum Parameter { get; private set; }
        /// <summary>
        /// When true, the network choices are left out of GetLegalValues.
        /// </summary>
        public bool IsToDrive { get; private set; }
        public DpiTorrozaPeerIoValue(IDpiTorrozaPeerIo owner, IDpiParameterInstanceEnum parameter, bool isToDrive)
        {
            this.Owner = owner;
            this.Parameter = parameter;
            this.IsToDrive = isToDrive;
            // Seeding from the parameter's last read value means LastRead is set, and one
            // data-read event is raised, before the object is returned.
            var lastread = parameter.InternalValue.LastRead;
            this.UpdateValue(lastread.Value_Data.GetUIntToWrite(), lastread.UtcTimeStamp);
        }
#region IDpiTorrozaPeerIoValue Members
        /// <summary>
        /// Returns 5 entries (CommandReference and ToDriveA to D) for a to-drive value, or 9 when
        /// the ToNetworkA to D choices are added. The entries describe choices, not readings, so
        /// each carries DateTime.MinValue as its timestamp.
        /// </summary>
        public List<PeerTorrozaIoValueInfo> GetLegalValues()
        {
            List<PeerTorrozaIoValueInfo> ret = new List<PeerTorrozaIoValueInfo>();
            ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.CommandReference, DateTime.MinValue));
            ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToDriveA, DateTime.MinValue));
            ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToDriveB, DateTime.MinValue));
            ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToDriveC, DateTime.MinValue));
            ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToDriveD, DateTime.MinValue));
            if (!this.IsToDrive)
            {
                ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToNetworkA, DateTime.MinValue));
                ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToNetworkB, DateTime.MinValue));
                ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToNetworkC, DateTime.MinValue));
                ret.Add((PeerTorrozaIoValueInfo)this.GetFullData(DpiTorrozaIoPeerConfig.ToNetworkD, DateTime.MinValue));
            }
            return ret;
        }

        /// <summary>
        /// Casts the raw value to the enum and builds the display data. It then replaces LastRead
        /// and raises the event with a success result. Owner.Owner must be a ModuleData, or the
        /// cast throws.
        /// </summary>
        public void UpdateValue(uint value, DateTime timestamp)
        {
            var result = GetFullData((DpiTorrozaIoPeerConfig)value, timestamp);
            this.LastRead = result;
            ((ModuleData)this.Owner.Owner).FireDataRead(new DataChangingDatum(result, this, ResultInfo.GetSuccessResult()));
        }
        
#endregion
        /// <summary>
        /// On failure the data is left null, but the result info, user token and receive time are
        /// still passed through. Unlike UpdateValue, this neither changes LastRead nor raises an
        /// event.
        /// </summary>
        private ResponseMessage<KindredData<PeerTorrozaIoValueInfo>> InterpretRead(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            KindredData<PeerTorrozaIoValueInfo> data = null;
            if (response.ResultInfo.IsSuccess)
            {
                data = GetFullData((DpiTorrozaIoPeerConfig)response.ResponseData.Value_Data.GetUIntToWrite(), response.ReceiveTimeStamp);
            }
            return new ResponseMessage<KindredData<PeerTorrozaIoValueInfo>>(response.UserToken, response.ResultInfo, data, response.ReceiveTimeStamp);
        }
        /// <summary>
        /// Reuses the read conversion, then repacks its enum, string, real and integer fields as
        /// the write result type.
        /// </summary>
        private ResponseMessage<KindredData<DpiTorrozaIoPeerConfig>> InterpretWrite(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            var interp = InterpretRead(response);
            KindredData<DpiTorrozaIoPeerConfig> data = null;
            if (interp.ResultInfo.IsSuccess)
            {
                var i = interp.ResponseData;
                data = new KindredData<DpiTorrozaIoPeerConfig>(i.UtcTimeStamp, i.Value_Data.Value, i.Value_String, i.Value_Real, i.Value_Integer);
            }
            return new ResponseMessage<KindredData<DpiTorrozaIoPeerConfig>>(interp.UserToken, interp.ResultInfo, data, interp.ReceiveTimeStamp);
        }
        /// <summary>
        /// The label comes from the parameter's own enum text table, keyed by the value cast to
        /// byte. If no entry exists, the enum member name is used; the reassignment is needed
        /// because a failed TryGetValue sets name to null. For example, value 2 with table text
        /// "Foo" becomes the display text "2 - Foo", with 2 as both the real and the integer value.
        /// </summary>
        private KindredData<PeerTorrozaIoValueInfo> GetFullData(DpiTorrozaIoPeerConfig value, DateTime timestamp)
        {
            var name = value.ToString();
            if (!this.Parameter.EnumValues.TryGetValue((byte)value, out name))
                name = value.ToString();

            var val = new PeerTorrozaIoValueInfo(value, ((int)value).ToString() + " - " + name, name);
            return new KindredData<PeerTorrozaIoValueInfo>(timestamp, val, name, (double)value, (decimal)value);
        }
        /// <summary>
        /// The token was wrapped by BeginRead. Putting back the caller's original token here means
        /// the callback never sees the wrapper, and a null callback is skipped.
        /// </summary>
        private void ReadCallback(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            var retrievedResponse = InterpretRead(response);
            UpdateToken<PeerTorrozaIoValueInfo> updateinfo = (UpdateToken<PeerTorrozaIoValueInfo>) response.UserToken;
            retrievedResponse.UserToken = updateinfo.UserToken;
            if (updateinfo.Callback.IsNotNull())
                updateinfo.Callback(retrievedResponse);
        }

#region IDpiTorrozaPeerIoValue Members

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<PeerTorrozaIoValueInfo>> callback)
        {
            // ReadCallback converts the parameter-level response before the caller's callback
            // runs.
            this.Parameter.InternalValue.BeginRead(priority, new UpdateToken<PeerTorrozaIoValueInfo>(userToken, callback), ReadCallback);
        }

        /// <summary>
        /// Blocks on the parameter read and converts the result, but does not update LastRead.
        /// </summary>
        public ResponseMessage<KindredData<PeerTorrozaIoValueInfo>> SynchronousRead(MessagePriority priority)
        {
            var retrieved = this.Parameter.InternalValue.SynchronousRead(priority);
            return this.InterpretRead(retrieved);
        }

        public KindredData<PeerTorrozaIoValueInfo> LastRead { get; private set; }

        KindredData IChangingValue.LastRead
        {
            [DebuggerStepThrough]
            get { return this.LastRead; }
        }

        /// <summary>
        /// The same module object that UpdateValue fires its events on.
        /// </summary>
        public IEventSource EventSource
        {
            [DebuggerStepThrough]
            get { return this.Owner.Owner; }
        }

        /// <summary>
        /// Adapts an untyped callback to the typed overload. A null callback stays null, and
        /// ReadCallback then skips it.
        /// </summary>
        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            this.BeginRead(priority, userToken, callback.IsNull() ? null : new Response<KindredData<PeerTorrozaIoValueInfo>>(r => callback(r)));
        }

        public CanWorkResult CanRead()
        {
            return this.Parameter.InternalValue.CanRead();
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return this.SynchronousRead(priority);
        }

#endregion

#region IWritableValue<DpiTorrozaIoPeerConfig> Members

        /// <summary>
        /// The enum is encoded as its unsigned number using the parameter's descriptor before
        /// writing. WriteCallback converts the response back.
        /// </summary>
        public void BeginWrite(DpiTorrozaIoPeerConfig data, MessagePriority priority, object userToken, Response<KindredData<DpiTorrozaIoPeerConfig>> callback)
        {
            var param = DpiParameterData.Create((uint)data, this.Parameter.Descriptor);
            this.Parameter.InternalValue.BeginWrite(param, priority, new UpdateToken<DpiTorrozaIoPeerConfig>(userToken, callback), WriteCallback);
        }
        /// <summary>
        /// Mirrors ReadCallback: restores the caller's token, converts the response to the enum
        /// type, and calls back only if a callback was given.
        /// </summary>
        private void WriteCallback(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            var updateinfo = (UpdateToken<DpiTorrozaIoPeerConfig>)response.UserToken;
            var retrievedResponse = this.InterpretWrite(response);
            retrievedResponse.UserToken = updateinfo.UserToken;
                if (updateinfo.Callback.IsNotNull())
                    updateinfo.Callback(retrievedResponse);
        }
        public CanWorkResult CanWrite()
        {
            return this.Parameter.InternalValue.CanWrite();
        }

        public ResponseMessage<KindredData<DpiTorrozaIoPeerConfig>> SynchronousWrite(DpiTorrozaIoPeerConfig data, MessagePriority priority)
        {
            var param = DpiParameterData.Create((uint)data, this.Parameter.Descriptor);
            ResponseMessage<KindredData<DpiParameterData>> retrieved = this.Parameter.InternalValue.SynchronousWrite(param, priority);
            return this.InterpretWrite(retrieved);
        }

        /// <summary>
        /// Parsing is left to the parameter's scaled value, so text is accepted in whatever form
        /// that parser allows. On success the integer field is cast to the enum; on failure data
        /// stays null and the failing result is returned.
        /// </summary>
        public ResultInfo TryParse(string strData, out KindredData<DpiTorrozaIoPeerConfig> data)
        {
            data = null;
            KindredData<DpiParameterData> param;
            ResultInfo ret = this.Parameter.ScaledValue.TryParse(strData, out param);
            if (ret.IsSuccess)
            {
                var a = (DpiTorrozaIoPeerConfig)param.Value_Integer;
                data = new KindredData<DpiTorrozaIoPeerConfig>(param.UtcTimeStamp, a, param.Value_String, param.Value_Real, param.Value_Integer);
            }
            return ret;
        }

        /// <summary>
        /// Validates the encoded value with the parameter. It returns the value carried in the
        /// validation response, cast back to the enum, along with that response's timestamp, result
        /// and token.
        /// </summary>
        public ValidateResponse<DpiTorrozaIoPeerConfig> Validate(DpiTorrozaIoPeerConfig data)
        {
            var response = this.Parameter.InternalValue.Validate(DpiParameterData.Create((uint)data, this.Parameter.Descriptor));
            return new ValidateResponse<DpiTorrozaIoPeerConfig>((DpiTorrozaIoPeerConfig)response.ResponseData.GetUIntToWrite())
            {
                ReceiveTimeStamp = response.ReceiveTimeStamp,
                ResultInfo = response.ResultInfo,
                UserToken = response.UserToken,
            };
        }

#endregion
    }
}
