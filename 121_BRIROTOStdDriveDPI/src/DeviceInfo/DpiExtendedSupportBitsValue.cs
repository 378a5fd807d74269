/*
 * Holds the drive's extended support option flags, which other device values, such as the ADC
 * signature, test to decide whether a feature is available. The value can come from two places.
 * InternalRead returns ConstantOptions, already set on this object, without contacting the drive.
 * AsyncRead asks the Translator for the bits and routes the reply through ReadCallback to
 * ReadHandled. Owner must be the DpiDeviceInfoClass whose Translator and port number are used for
 * the device request.
 */
using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    // Only difference from BasicReadable<DpiProductExtendedSupportOptions> is that internals
    // calll ReadExtendedSupportBits(). ReadExtendedSupportBits() does not have read caching.
    // So everything had to be done.
    internal class DpiExtendedSupportBitsValue : BasicReadableValue<DpiProductExtendedSupportOptions>, IDpiExtendedSupportBitsValue
    {
        DpiDeviceInfoClass m_owner = null;

        /// <summary>
        /// Owner of the Obj (parent)
        /// </summary>
        public IDpiDeviceInfoClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        public DpiExtendedSupportBitsValue(DpiDeviceInfoClass owner)
            : base(owner)
        {
            m_owner = owner;
        }

        protected override KindredData<DpiProductExtendedSupportOptions> GetFullData(DpiProductExtendedSupportOptions data, DateTime timeStamp)
        {
            // The flags become a decimal through their 64-bit value, so any combination of bits is
            // kept as one number. The text is the enum's ToString form.
            return new KindredData<DpiProductExtendedSupportOptions>(timeStamp, data, data.ToString(), (decimal)((UInt64)data));
        }

        /// <summary>
        /// Serves the stored ConstantOptions with the given timestamp. Holding LockObject makes
        /// building and storing LastRead a single step with respect to other users of that lock.
        /// </summary>
        protected override KindredData<DpiProductExtendedSupportOptions> InternalRead(DateTime utcTimeStamp)
        {
            KindredData<DpiProductExtendedSupportOptions> retVal;
            lock (LockObject)
            {
                retVal = GetFullData(ConstantOptions, utcTimeStamp);
                LastRead = retVal;
            }
            return retVal;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiProductExtendedSupportOptions>> callback)
        {
            m_owner.Translator.ReadExtendedSupportBits(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiProductExtendedSupportOptions>(userToken, callback), priority,
                 new Response<DpiProductExtendedSupportOptions>(ReadCallback));
        }

        private void ReadCallback(ResponseMessage<DpiProductExtendedSupportOptions> response)
        {
            UpdateToken<DpiProductExtendedSupportOptions> userToken = (UpdateToken<DpiProductExtendedSupportOptions>)response.UserToken;
            ResponseMessage<KindredData<DpiProductExtendedSupportOptions>> convertedResponse = new ResponseMessage<KindredData<DpiProductExtendedSupportOptions>>(response);
            convertedResponse.UserToken = userToken.UserToken;
            // The reply is converted inline here rather than in a separate helper. Failures get a
            // fixed header with no port number.
            if(response.ResultInfo.IsSuccess)
            {
                convertedResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                convertedResponse.ResultInfo.ErrorMessage.Header = Properties.Resources.CantReadExtendedSupportBits_Header;
            }
            ReadHandled(convertedResponse, userToken.Callback);
        }

        /// <summary>
        /// Set only from within the assembly. Until it is set, it holds the enum's default value,
        /// which InternalRead then reports.
        /// </summary>
        public DpiProductExtendedSupportOptions ConstantOptions { get; internal set; }

        public DataUsage DataUsage
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return DataUsage.Info; }
        }

        /// <summary>
        /// The source to read from (usually this)
        /// </summary>
        public IReadableValue ReadSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this; }
        }
    }
}
