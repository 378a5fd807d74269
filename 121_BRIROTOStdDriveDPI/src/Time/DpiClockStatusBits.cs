/*
 * Reads a timer's clock status flags from the drive asynchronously and keeps the latest value.
 * AsyncRead sends the port number, virtual-device flag and timer instance to the translator,
 * wrapping the caller's token and callback in an UpdateToken. ReadCallback unwraps that token,
 * InterpretRead turns the raw flags into timestamped data with a text form, and ReadHandled in the
 * base class completes the request. Storing a LastRead whose flags differ from the stored ones
 * reports a configuration change to the device info.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Properties;


namespace BRIROTO.StdDrive.DPI.Time
{
    internal class DpiClockStatusBits : BasicReadableValue<DpiClockStatusOptions>, IDpiClockStatusBits
    {
        /// <summary>
        /// The timer these flags belong to; through it and its owner the reads reach the
        /// translator, port number and virtual-device flag.
        /// </summary>
        private readonly DpiTimer m_owner;

        internal DpiClockStatusBits(DpiTimer owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
            // Assigning through base bypasses the overriding setter, so construction raises no
            // change notice; the NoStatus start value gives the first comparison something to
            // compare against.
            base.LastRead = new KindredData<DpiClockStatusOptions>(DateTime.MinValue, DpiClockStatusOptions.NoStatus,
                                                                   string.Empty);
        }

        public IDpiTimer Owner
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Goes through the overriding setter, so a changed flag value also raises the
        /// configuration change.
        /// </summary>
        internal void SetLastRead(KindredData<DpiClockStatusOptions> lastRead)
        {
            LastRead = lastRead;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken,
                                          Response<KindredData<DpiClockStatusOptions>> callback)
        {
            m_owner.m_owner.Translator.ReadClockStatusBits(m_owner.Owner.Port.Number, m_owner.Owner.IsVirtualDevice,
                                                           m_owner.TimerInstance,
                                                           new UpdateToken<DpiClockStatusOptions>(userToken, callback),
                                                           priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DpiClockStatusOptions> response)
        {
            UpdateToken<DpiClockStatusOptions> tokenInfo =
                (UpdateToken<DpiClockStatusOptions>)response.UserToken;
            ReadHandled(InterpretRead(tokenInfo.UserToken, response), tokenInfo.Callback);
        }

        public override KindredData<DpiClockStatusOptions> LastRead
        {
            get { return base.LastRead; }
            set
            {
                // The lock keeps the comparison and the store together, so two concurrent updates
                // cannot both compare against the same old value.
                lock (this)
                {
                    // Only the flag value is compared, so a re-read with the same flags refreshes
                    // the timestamp without a notice.
                    if (base.LastRead.Value_Data != value)
                    {
                        Owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                    }
                    base.LastRead = value;
                }
            }
        }

        protected override KindredData<DpiClockStatusOptions> GetFullData(DpiClockStatusOptions data, DateTime timeStamp)
        {
            // The text form is the enum's ToString, for example "NoStatus" for the start value.
            return new KindredData<DpiClockStatusOptions>(timeStamp, data, data.ToString());
        }

        private ResponseMessage<KindredData<DpiClockStatusOptions>> InterpretRead(object userToken,
                                                                              ResponseMessage<DpiClockStatusOptions>
                                                                                  response)
        {
            ResponseMessage<KindredData<DpiClockStatusOptions>> interpretedResponse =
                new ResponseMessage<KindredData<DpiClockStatusOptions>>(response);
            interpretedResponse.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
            {
                interpretedResponse.ResponseData = GetFullData(response.ResponseData,
                                                               response.ReceiveTimeStamp);
            }
            else
            {
                // On failure ResponseData is left unset and the error header is the resource
                // format string filled with the port number.
                interpretedResponse.ResultInfo.ErrorMessage.Header = String.Format(
                    Resources.CantGetClockStatustBits_Header, m_owner.Owner.Port.Number);
            }
            return interpretedResponse;
        }
    }
}
