/*
 * Reads the descriptor option bits of one timer instance from the device. Its base class is bound
 * to the DpiTime owner, while m_owner keeps the DpiTimer so the timer instance number can be sent.
 * AsyncRead asks the translator for the bits, ReadCallback unpacks the update token, and
 * InterpretRead wraps the reply before ReadHandled stores it. Storing a changed value tells the
 * device info that configuration changed.
 */
using System.Diagnostics;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Time
{
    class DpiTimerDescriptorBits : DataModel.BasicReadableValue<DpiTimerDescriptorOptions>, IDpiTimerDescriptor
    {
        private DpiTimer m_owner;

        public DpiTimerDescriptorBits(DpiTimer owner)
            :
            base(owner.m_owner)
        {
            m_owner = owner;
        }

        public IDpiTimer Owner
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// Lets DpiTimer code set the stored value directly without a device read; it still passes
        /// through the LastRead setter below.
        /// </summary>
        [DebuggerStepThrough]
        internal void SetLastRead(KindredData<DpiTimerDescriptorOptions> lastRead)
        {
            LastRead = lastRead;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiTimerDescriptorOptions>> callback)
        {
            // The UpdateToken bundles the caller's token and callback, and ReadCallback casts the
            // user token straight back to that type.
            m_owner.m_owner.Translator.ReadTimerDescriptorBits(Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.TimerInstance,
                                                               new UpdateToken<DpiTimerDescriptorOptions>(userToken, callback),  priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DpiTimerDescriptorOptions> response)
        {
            var updateToken = (UpdateToken<DpiTimerDescriptorOptions>)response.UserToken;

            base.ReadHandled(InterpretRead(updateToken.UserToken, response), updateToken.Callback);
        }

        public override KindredData<DpiTimerDescriptorOptions> LastRead
        {
            [DebuggerStepThrough]
            get
            {            
                return base.LastRead;
            }
            set 
            {
                // The comparison and store happen under one lock, so a change notification always
                // matches the value that is then stored.
                lock (this)
                {
                    if (base.LastRead.Value_Data != (DpiTimerDescriptorOptions)value)
                    {
                        // Only a value different from the stored one reports a configuration
                        // change, timestamped with the new value's UTC time.
                        Owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                    }

                    base.LastRead = value;
                }
            }
        }

        protected override KindredData<DpiTimerDescriptorOptions> GetFullData(DpiTimerDescriptorOptions data, System.DateTime timeStamp)
        {
            return new KindredData<DpiTimerDescriptorOptions>(timeStamp, data, data.ToString());
        }

        #region Response Intepreters

        private ResponseMessage<KindredData<DpiTimerDescriptorOptions>> InterpretRead(object userToken, ResponseMessage<DpiTimerDescriptorOptions> response)
        {
            ResponseMessage < KindredData < DpiTimerDescriptorOptions >> realResponse = new ResponseMessage < KindredData < DpiTimerDescriptorOptions >>(response);
            realResponse.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
            {
                realResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure the error header is replaced with a resource text that includes the
                // owning device's port number.
                realResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetClockOptionsBits_Header, m_owner.Owner.Port.Number);
            }

            return realResponse;
        }

        #endregion
    }
}
