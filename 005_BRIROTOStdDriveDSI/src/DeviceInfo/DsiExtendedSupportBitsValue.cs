using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI.DeviceInfo
{
    /// <summary>
    /// Reads the "DSI" 0C05h IDD Extended Support Bits
    /// Bit 3 determines if Non-need reset parameters (group F0) are supported by one of the
    /// DSI DLL files.
    /// </summary>
    internal class DsiExtendedSupportBitsValue :
        BasicReadableValue<DsiExtendedSupportBits>, IDsiExtendedSupportBits
    {
        /// <summary>
        /// DSI device info subcomponent object.
        /// </summary>
        private DsiDeviceInfo m_owner;

        /// <summary>
        /// Creates a sub-component object for DSI parameter 0x0c05.
        /// </summary>
        /// <param name="owner">Owner (primary/parent component).</param>
        public DsiExtendedSupportBitsValue(DsiDeviceInfo owner)
            : base(owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Initializes the value only, without reading from the device (useful only in limiting scenarios).
        /// </summary>
        /// <param name="value">Value to initialize with.</param>
        internal void SetInitValue(DsiExtendedSupportBits value)
        {
            // DateTime.MinValue as the timestamp marks a value that was set locally and never
            // received from the device.
            LastRead = this.GetFullData(value, DateTime.MinValue);
        }

        /// <summary>
        /// Sends the same bits out as text, float and int; the cast through ushort gives the
        /// numeric value of the flags.
        /// </summary>
        protected override KindredData<DsiExtendedSupportBits> GetFullData(DsiExtendedSupportBits data, DateTime timeStamp)
        {
            return new KindredData<DsiExtendedSupportBits>(
                timeStamp,
                data,
                data.ToString(),
                (float)(ushort)data,
                (int)(ushort)data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DsiExtendedSupportBits>> callback)
        {
            // The caller's token and callback are wrapped so ReadCallback can find them again when
            // the device answers asynchronously.
            m_owner.DevInfoTranslator.ReadExtendedSupportBits(
                m_owner.Port,
                new UpdateToken<DsiExtendedSupportBits>(userToken, callback),
                priority,
                ReadCallback);
        }

        private void ReadCallback(ResponseMessage<DsiExtendedSupportBits> response)
        {
            UpdateToken<DsiExtendedSupportBits> token = (UpdateToken<DsiExtendedSupportBits>)response.UserToken;

            // Keeps the device's receive timestamp and result info, so a failed read is passed on
            // instead of being hidden.
            this.ReadHandled(
                new ResponseMessage<KindredData<DsiExtendedSupportBits>>(
                    token.UserToken,
                    response.ResultInfo,
                    this.GetFullData(response.ResponseData, response.ReceiveTimeStamp),
                    response.ReceiveTimeStamp),
                token.Callback);
        }

        #region IDsiExtendedSupportBits Members

        public IDsiDeviceInfo Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        public string GetPrintedValue(decimal value)
        {
            // Checked before the cast because a decimal outside 0..255 throws when cast to byte.
            if (value < byte.MinValue || value > byte.MaxValue) // avoid throwing invalid cast in byte cast from decimal
            {
                return value.ToString(); // Ignore special format if value is out of range
            }

            // A value inside the range is shown by flag names through the enum's ToString.
            return ((DsiExtendedSupportBits)(byte)value).ToString();
        }

        #endregion

        public DataUsage DataUsage
        {
            get { return DataUsage.Status; }
        }

        public IReadableValue ReadSource
        {
            get { return this; }
        }
    }
}
