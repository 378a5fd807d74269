/*
 * Holds three of a device's time values: the active time zone data, the active time zone ID and
 * the active time zone list index. Each is read through the owning DpiTime's Translator, using the
 * port number and the virtual-device flag. Reply callbacks unwrap the UpdateToken, wrap the raw
 * value as KindredData stamped with the receive time, and pass it on to ReadHandled or
 * WriteHandled. Only the ID can be written. A write that returns data makes the owner call
 * UpdateActiveTimeZoneListIndex. Storing a changed ID with a newer timestamp marks the owner's
 * node dirty.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Time
{
    class DpiActiveTimeZoneData : BasicReadableValue<DpiTimeZoneData>, IDpiTimeZoneData
    {
        private DpiTime m_owner;

        public DpiActiveTimeZoneData(DpiTime owner) : base(owner)
        {
            m_owner = owner;
        }

        public IDpiTime Owner { get { return m_owner; } }

        protected override KindredData<DpiTimeZoneData> GetFullData(DpiTimeZoneData data, DateTime timeStamp)
        {
            // No display string is supplied, unlike the ID and index values.
            return new KindredData<DpiTimeZoneData>(timeStamp, data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiTimeZoneData>> callback)
        {
            m_owner.Translator.ReadActiveTimeZoneData(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiTimeZoneData>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DpiTimeZoneData> response)
        {
            UpdateToken<DpiTimeZoneData> token = (UpdateToken<DpiTimeZoneData>)response.UserToken;
            ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
        }

        private ResponseMessage<KindredData<DpiTimeZoneData>> InterpretRead(object userToken, ResponseMessage<DpiTimeZoneData> response)
        {
            ResponseMessage<KindredData<DpiTimeZoneData>> retVal = new ResponseMessage<KindredData<DpiTimeZoneData>>(response);
            retVal.UserToken = userToken;

            // A failed read leaves ResponseData unset and, unlike the other values, adds no error
            // header.
            if (response.ResultInfo.IsSuccess)
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);

            return retVal;
        }


        internal void SetLastRead(KindredData<DpiTimeZoneData> kindredData, DateTime dateTime)
        {
            this.LastRead = GetFullData(kindredData, dateTime);
        }
    }

    class DpiActiveTimeZoneID : BasicReadWrite<UInt16>, IDpiActiveTimeZoneID
    {
        internal DpiTime m_owner;

        public DpiActiveTimeZoneID(DpiTime owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public IDpiTime Owner
        {
            get { return m_owner; }
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<UInt16>> callback)
        {
            // The caller's token and callback ride inside the UpdateToken until ReadCallback
            // unwraps them.
            m_owner.Translator.ReadActiveTimeZoneID(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<UInt16>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<UInt16> response)
        {
            UpdateToken<UInt16> token = (UpdateToken<UInt16>)response.UserToken;
            ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
        }

        private ResponseMessage<KindredData<UInt16>> InterpretRead(object userToken, ResponseMessage<UInt16> response)
        {
            ResponseMessage<KindredData<UInt16>> retVal = new ResponseMessage<KindredData<UInt16>>(response);
            retVal.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                retVal.ResultInfo.ErrorMessage.Header = "Can't get active time zone id.";

            return retVal;
        }

        protected override void AsyncWrite(UInt16 data, MessagePriority priority, object userToken, Response<KindredData<UInt16>> callback)
        {
            // The reply arrives in WriteCallback, which goes through InterpretWrite and then
            // WriteHandled.
            m_owner.Translator.WriteActiveTimeZoneID(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<UInt16>(userToken, callback), priority, WriteCallback); 
        }

        private void WriteCallback(ResponseMessage<UInt16> response)
        {
            UpdateToken<UInt16> token = (UpdateToken<UInt16>)response.UserToken;
            WriteHandled(InterpretWrite(token.UserToken, response), token.Callback);
        }

        protected override void OnWriteDone(ResponseMessage<KindredData<UInt16>> writeResponse, Response<KindredData<UInt16>> callback, DataChangingInfo readData)
        {
            // InterpretWrite sets ResponseData only on success, so only a successful write
            // refreshes the list index. A failed write skips the refresh but still reaches the
            // base handling.
            if (writeResponse.ResponseData.IsNotNull())
                m_owner.UpdateActiveTimeZoneListIndex();
            base.OnWriteDone(writeResponse, callback, readData);
        }

        private ResponseMessage<KindredData<UInt16>> InterpretWrite(object userToken, ResponseMessage<UInt16> response)
        {
            ResponseMessage<KindredData<UInt16>> retVal = new ResponseMessage<KindredData<UInt16>>(response);
            retVal.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                retVal.ResultInfo.ErrorMessage.Header = "Can't set active time zone id.";

            return retVal;
        }

        protected override KindredData<UInt16> GetFullData(ushort data, DateTime timeStamp)
        {
            return new KindredData<UInt16>(timeStamp, data);
        }

        public override ResultInfo TryParse(string strData, out KindredData<ushort> data)
        {
            UInt16 temp;
            // This is a plain decimal parse. "12" gives 12, while "70000" (above 65535), "-1" and
            // hex text such as "0x0C" all fail.
            if (UInt16.TryParse(strData, out temp))
            {
                // A value parsed from text is stamped with the current UTC time.
                data = GetFullData(temp, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            else
            {
                // On failure data is null, and the result carries an empty ResultInfoErrorText.
                data = null;
                return new ResultInfo(new ResultInfoErrorText());
            }
        }

        public override ValidateResponse<ushort> Validate(ushort data)
        {
            // Every ushort is accepted as it stands.
            return new ValidateResponse<ushort>(data);
        }
        
        public override KindredData<ushort> LastRead
        {
            get
            {
                return base.LastRead;
            }
            protected set
            {
                // The node is marked dirty only for a different value whose timestamp is later
                // than that of the owner's ActiveTimeZoneID cache. A changed value stamped earlier
                // is still stored, but it leaves the node clean. This check runs outside the lock.
                if (base.LastRead.Value_Data != value)
                    if (value.UtcTimeStamp > Owner.ActiveTimeZoneID.LastRead.UtcTimeStamp)
                        Owner.Node.IsDirty = true;
                lock (this)
                {
                    base.LastRead = value;
                }
            }
        }

        internal void SetLastRead(UInt16 value, DateTime timeStamp)
        {
            this.LastRead = GetFullData(value, timeStamp);
        }

        /// <summary>
        /// Builds the configuration object for a saved ID. UpdateMelvizaData is called with the owner
        /// and true before the object is returned.
        /// </summary>
        public object SaveValueAsConfigData(KindredData d)
        {
            // The cast requires d to be a KindredData<UInt16>; anything else throws
            // InvalidCastException.
            var kindredData = (KindredData<UInt16>)d;
            DpiTimeConfigData retVal = new DpiTimeConfigData { ActiveTimeZoneID = kindredData.Value_Data };
            retVal.UpdateMelvizaData(Owner, true);
            return retVal;
        }
    }

    /// <summary>
    /// This value is read-only. After a successful ID write the owner refreshes it through
    /// UpdateActiveTimeZoneListIndex.
    /// </summary>
    class DpiActiveTimeZoneListIndex : BasicReadableValue<UInt16>, IDpiActiveTimeZoneListIndex
    {
        internal DpiTime m_owner;

        public DpiActiveTimeZoneListIndex(DpiTime owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public IDpiTime Owner
        {
            get { return m_owner; }
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<UInt16>> callback)
        {
            // It is read like the ID, but it has no write path.
            m_owner.Translator.ReadActiveTimeZoneListIndex(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<UInt16>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<UInt16> response)
        {
            UpdateToken<UInt16> token = (UpdateToken<UInt16>)response.UserToken;
            ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
        }

        private ResponseMessage<KindredData<UInt16>> InterpretRead(object userToken, ResponseMessage<UInt16> response)
        {
            ResponseMessage<KindredData<UInt16>> retVal = new ResponseMessage<KindredData<UInt16>>(response);
            retVal.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                retVal.ResultInfo.ErrorMessage.Header = "Can't get active time zone list index.";

            return retVal;
        }
        
        protected override KindredData<UInt16> GetFullData(ushort data, DateTime timeStamp)
        {
            return new KindredData<UInt16>(timeStamp, data);
        }

        internal void SetLastRead(KindredData<UInt16> kindredData, DateTime dateTime)
        {
            // The cache is set through the inherited LastRead setter, and the given dateTime is
            // passed to GetFullData as the timestamp.
            LastRead = GetFullData(kindredData, dateTime);
        }
    }
}
