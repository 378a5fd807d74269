/*
 * Exposes a timer's clock option bits and clock option enable bits as cached values that are read
 * asynchronously. Each read goes to the device's Translator with the port number, the
 * virtual-device flag and the timer instance. The caller's token and callback travel inside an
 * UpdateToken; on reply they are unwrapped, and the raw flags become KindredData stamped with the
 * receive time before reaching ReadHandled. Storing a new LastRead compares values under a lock
 * and reports a difference to the device's DeviceInfo. The enable bits throw NotSupportedException
 * for parsing, writing and validation.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Time
{
    class DpiClockOptionsBits : BasicReadableValue<DpiClockOptions>, IDpiClockOptionsBits
    {
        /// <summary>
        /// This is the timer. The base class is given the timer's own m_owner, and reads are issued
        /// through that object's Translator.
        /// </summary>
        private DpiTimer m_owner;

        public DpiClockOptionsBits(DpiTimer owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
            // Assigning through base skips the overriding setter, so seeding NoOptions with
            // DateTime.MinValue at construction reports no configuration change.
            base.LastRead = new KindredData<DpiClockOptions>(DateTime.MinValue, DpiClockOptions.NoOptions, string.Empty);
        }

        public IDpiTimer Owner
        {
            get { return m_owner; }
        }

        internal void SetLastRead(KindredData<DpiClockOptions> lastRead)
        {
            LastRead = lastRead;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiClockOptions>> callback)
        {
            // The UpdateToken lets ReadCallback recover both the caller's token and its callback
            // once the Translator answers.
            m_owner.m_owner.Translator.ReadClockOptionsBits(Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.TimerInstance,
                new UpdateToken<DpiClockOptions>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DpiClockOptions> response)
        {
            UpdateToken<DpiClockOptions> token = (UpdateToken<DpiClockOptions>)response.UserToken;
            // InterpretRead gets the unwrapped caller token, so the response handed on carries the
            // caller's token rather than the UpdateToken.
            ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
        }
        
        public override KindredData<DpiClockOptions> LastRead
        {
            get
            {
                return base.LastRead;
            }
            set
            {
                lock (this)
                {
                    // A change is reported to DeviceInfo, with the new value's timestamp, only
                    // when the new value differs from the cached one. The compare and the store
                    // sit inside one lock on this object.
                    if (base.LastRead.Value_Data != value)
                        Owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                    base.LastRead = value;
                }
            }
        }

        protected override KindredData<DpiClockOptions> GetFullData(DpiClockOptions data, DateTime timeStamp)
        {
            // The display text is the option value's ToString.
            return new KindredData<DpiClockOptions>(timeStamp, data, data.ToString());
        }

        private ResponseMessage<KindredData<DpiClockOptions>> InterpretRead(object userToken, ResponseMessage<DpiClockOptions> response)
        {
            ResponseMessage<KindredData<DpiClockOptions>> retVal = new ResponseMessage<KindredData<DpiClockOptions>>(response);
            retVal.UserToken = userToken;

            // On failure ResponseData is left unset, and the error header is filled from a
            // resource string formatted with the port number.
            if (response.ResultInfo.IsSuccess)
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                retVal.ResultInfo.ErrorMessage.Header = string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.CantGetClockOptionsBits_Header, m_owner.Owner.Port.Number);
            return retVal;
        }
    }

    class DpiClockOptionsEnableBits : BasicReadWrite<DpiClockOptionsEnableOptions>, IDpiClockOptionsEnableBits
    {
        private DpiTimer m_owner;

        internal DpiClockOptionsEnableBits(DpiTimer owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
            // This seeding also goes through base, so a newly built object does not report a
            // configuration change.
            base.LastRead = new KindredData<DpiClockOptionsEnableOptions>(DateTime.MinValue, DpiClockOptionsEnableOptions.NoOptions, string.Empty);
        }

        public IDpiTimer Owner
        {
            get { return m_owner; }
        }

        internal void SetLastRead(KindredData<DpiClockOptionsEnableOptions> lastRead)
        {
            LastRead = lastRead;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiClockOptionsEnableOptions>> callback)
        {
            m_owner.m_owner.Translator.ReadClockOptionsEnableBits(Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.TimerInstance,
                new UpdateToken<DpiClockOptionsEnableOptions>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DpiClockOptionsEnableOptions> response)
        {
            UpdateToken<DpiClockOptionsEnableOptions> token = (UpdateToken<DpiClockOptionsEnableOptions>)response.UserToken;
            ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
        }
        
        public override KindredData<DpiClockOptionsEnableOptions> LastRead
        {
            get
            {
                return base.LastRead;
            }
            // The setter is protected here, so outside code can replace the cache only through
            // SetLastRead.
            protected set
            {
                lock (this)
                {
                    if (base.LastRead.Value_Data != value)
                        Owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                    base.LastRead = value;
                }
            }
        }

        protected override KindredData<DpiClockOptionsEnableOptions> GetFullData(DpiClockOptionsEnableOptions data, DateTime timeStamp)
        {
            return new KindredData<DpiClockOptionsEnableOptions>(timeStamp, data, data.ToString());
        }

        private ResponseMessage<KindredData<DpiClockOptionsEnableOptions>> InterpretRead(object userToken, ResponseMessage<DpiClockOptionsEnableOptions> response)
        {
            ResponseMessage<KindredData<DpiClockOptionsEnableOptions>> retVal = new ResponseMessage<KindredData<DpiClockOptionsEnableOptions>>(response);
            retVal.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                retVal.ResultInfo.ErrorMessage.Header = string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.CantGetClockOptionsEnableBits_Header, m_owner.Owner.Port.Number);
            return retVal;
        }


        public override ResultInfo TryParse(string strData, out KindredData<DpiClockOptionsEnableOptions> data)
        {
            // Any call to TryParse, AsyncWrite or Validate on the enable bits throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        protected override void AsyncWrite(DpiClockOptionsEnableOptions data, MessagePriority priority, object userToken, Response<KindredData<DpiClockOptionsEnableOptions>> callback)
        {
            throw new NotSupportedException();
        }

        public override ValidateResponse<DpiClockOptionsEnableOptions> Validate(DpiClockOptionsEnableOptions data)
        {
            throw new NotSupportedException();
        }
    }
}
