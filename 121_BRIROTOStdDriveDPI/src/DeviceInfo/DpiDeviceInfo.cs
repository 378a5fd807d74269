using System;
using System.Linq;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.AddIns;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    /// <summary>
    /// Implementation of the flash object instance from the device information object.
    /// </summary>
    internal class DpiFlashInstance : IDpiFlashInstance
    {
        #region Local Data
        /// <summary>
        /// Device information object instance
        /// </summary>
        internal DpiDeviceInfoInstance m_owner;

        /// <summary>
        /// Flash object instance name
        /// </summary>
        private DpiFlashInstanceNameValue m_flashName;

        /// <summary>
        /// Flash object instance revision
        /// </summary>
        private DpiFlashInstanceRevisionValue m_flashRevision;

        /// <summary>
        /// Flash object instance checksum
        /// </summary>
        private DpiFlashInstanceChecksumValue m_flashChecksum;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiFlashInstance(DpiDeviceInfoInstance owner, ushort instance)
        {
            // The owner and instance must be set before the value objects are built. Their
            // constructors reach the device through this object, and the name value also reads the
            // owner's extended support bits.
            m_owner = owner;
            FlashObjectInstance = instance;

            m_flashName = new DpiFlashInstanceNameValue(this);
            m_flashRevision = new DpiFlashInstanceRevisionValue(this);
            m_flashChecksum = new DpiFlashInstanceChecksumValue(this);
        }

        #region Interface Implementation

        #region IDpiFlashInstance Members

        /// <summary>
        /// Device Information component
        /// </summary>
        public IDpiDeviceInfoInstance Component { get { return m_owner; } }

        /// <summary>
        /// Flash object instance
        /// </summary>
        public ushort FlashObjectInstance { get; set; }

        /// <summary>
        /// Flash object instance name value
        /// </summary>
        public IDpiFlashInstanceNameValue Name { get { return m_flashName; } }

        /// <summary>
        /// Flash object instance revision value
        /// </summary>
        public IDpiFlashInstanceRevisionValue Revision { get { return m_flashRevision; } }

        /// <summary>
        /// Flash object instance checksum value
        /// </summary>
        public IDpiFlashInstanceChecksumValue Checksum { get { return m_flashChecksum; } }

        #endregion IDpiFlashInstance Members

        #endregion Interface Implementation
    }

    /// <summary>
    /// Implementation of flash object checksum value from flash object instance.
    /// </summary>
    internal class DpiFlashInstanceChecksumValue : BasicReadableValue<UInt16>, IDpiFlashInstanceChecksumValue
    {
        #region Local Data
        /// <summary>
        /// Flash object instance
        /// </summary>
        private DpiFlashInstance m_owner;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiFlashInstanceChecksumValue(DpiFlashInstance owner)
            : base(owner.m_owner.m_owner)
        {
            m_owner = owner;
        }

        #region BasicReadableValue implementation

        /// <summary>
        /// The caller's token and callback are wrapped in an UpdateToken so that ReadCallback can
        /// recover both when the translator answers.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<UInt16>> callback)
        {
            m_owner.m_owner.m_owner.Translator.ReadFlashChecksum(
                m_owner.m_owner.m_owner.Port.Number,
                m_owner.m_owner.m_owner.IsVirtualDevice,
                m_owner.FlashObjectInstance,
                new UpdateToken<UInt16>(userToken, callback),
                priority,
                ReadCallback);
        }

        /// <summary>
        /// This undoes the wrapping done in AsyncRead. The caller's own token goes back on the
        /// result, and the caller's callback receives it through ReadHandled.
        /// </summary>
        private void ReadCallback(ResponseMessage<UInt16> response)
        {
            UpdateToken<UInt16> tokenCopy = (UpdateToken<UInt16>)response.UserToken;
            ReadHandled(InterpretRead(tokenCopy.UserToken, response), tokenCopy.Callback);
        }

        #region IDpiFlashInstanceChecksumValue Members

        /// <summary>
        /// Owner flash object instance
        /// </summary>
        public IDpiFlashInstance Owner { get { return m_owner; } }

        #endregion IDpiFlashInstanceChecksumMembers

        #region IDpiRevisionValue Members

        /// <summary>
        /// Formats a numeric checksum with the current culture's default formatting, with no
        /// padding and no hex.
        /// </summary>
        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        #endregion

        #region IReadableValue Members

        /// <summary>
        /// Data usage, in this case defaults to trendable
        /// </summary>
        public DataUsage DataUsage { get { return DataUsage.Trendable; } }

        /// <summary>
        /// Reload source, in this case this object
        /// </summary>
        public IReadableValue ReadSource { get { return this; } }

        #endregion IReadableValue Members

        #region BasicReadableValue Required Overrides

        /// <summary>
        /// The checksum is passed both as display text and as the numeric value, which lets it be
        /// trended.
        /// </summary>
        protected override KindredData<UInt16> GetFullData(UInt16 data, DateTime timeStamp)
        {
            return new KindredData<UInt16>(timeStamp, data, data.ToString(), data);
        }

        #endregion BasicReadableValue Required Overrides

        /// <summary>
        /// Interprets the flash object instance checksum value/read.
        /// </summary>
        /// <param name="userToken">User token</param>
        /// <param name="response">Checksum response message.</param>
        /// <returns>Translated flash checksum response message.</returns>
        private ResponseMessage<KindredData<UInt16>> InterpretRead(object userToken, ResponseMessage<UInt16> response)
        {
            // The result starts as a copy of the response, so it carries the same success or
            // failure info. Only the data or the error header is filled in below.
            ResponseMessage<KindredData<UInt16>> retVal = new ResponseMessage<KindredData<ushort>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure, no data is set. The header names the port number and flash instance
                // so the user can tell which image failed.
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetFlashChecksum_Header, m_owner.m_owner.m_owner.Port.Number, m_owner.FlashObjectInstance);
            }
            return retVal;
        }

        #endregion Interface Implementation
    }

    /// <summary>
    /// Implements flash object instance name value.
    /// </summary>
    internal class DpiFlashInstanceNameValue : BasicReadableValue<string>, IDpiFlashInstanceNameValue
    {
        #region Local Data
        /// <summary>
        /// Flash object instance
        /// </summary>
        private DpiFlashInstance m_owner;

        /// <summary>
        /// Flag, if true use internationalized name read, false otherwise.
        /// </summary>
        private Boolean m_isUnicode;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiFlashInstanceNameValue(DpiFlashInstance owner)
            : base(owner.m_owner.m_owner)
        {
            // The owner must be assigned before Initialize, because Initialize reads the device
            // through it.
            m_owner = owner;
            Initialize();
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        private void Initialize()
        {
            // The choice between the internationalized and plain name read is made once, here,
            // from the last read of the extended support bits. A later change to those bits has no
            // effect on an existing instance.
            m_isUnicode = DpiInterpreter.IsUnicode(m_owner.m_owner.Owner.ExtendedSupportBits.LastRead.Value_Data);
        }

        #region BasicReadableValue implementation

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<String>> callback)
        {
            // Both branches return to the same ReadCallback. Only the translator request differs.
            if (m_isUnicode)
            {
                m_owner.m_owner.m_owner.Translator.ReadIntrntnlFlashName(
                    m_owner.m_owner.m_owner.Port.Number,
                    m_owner.m_owner.m_owner.IsVirtualDevice,
                    m_owner.FlashObjectInstance,
                    new UpdateToken<String>(userToken, callback),
                    priority,
                    ReadCallback);
            }
            else
            {
                m_owner.m_owner.m_owner.Translator.ReadFlashName(
                    m_owner.m_owner.m_owner.Port.Number,
                    m_owner.m_owner.m_owner.IsVirtualDevice,
                    m_owner.FlashObjectInstance,
                    new UpdateToken<String>(userToken, callback),
                    priority,
                    ReadCallback);
            }
        }

        private void ReadCallback(ResponseMessage<String> response)
        {
            UpdateToken<String> tokenCopy = (UpdateToken<String>)response.UserToken;
            ReadHandled(InterpretRead(tokenCopy.UserToken, response), tokenCopy.Callback);
        }

        #region IDpiFlashInstanceNameMembers

        /// <summary>
        /// Owner flash object instance
        /// </summary>
        public IDpiFlashInstance Owner { get { return m_owner; } }

        #endregion IDpiFlashInstanceNameMembers

        #region IReadableValue Members

        /// <summary>
        /// Data usage, in this case defaults to display only
        /// </summary>
        public DataUsage DataUsage { get { return DataUsage.Changing; } }

        /// <summary>
        /// Reload source, in this case this object
        /// </summary>
        public IReadableValue ReadSource { get { return this; } }

        #endregion IReadableValue Members

        #region BasicReadableValue Required Overrides

        protected override KindredData<String> GetFullData(String data, DateTime timeStamp)
        {
            return new KindredData<String>(timeStamp, data, data);
        }

        #endregion BasicReadableValue Required Overrides

        /// <summary>
        /// Interprets the flash object instance name value/read.
        /// </summary>
        /// <param name="userToken">User token</param>
        /// <param name="response">Name response message.</param>
        /// <returns>Translated flash object instance name response message.</returns>
        private ResponseMessage<KindredData<String>> InterpretRead(object userToken, ResponseMessage<String> response)
        {
            ResponseMessage<KindredData<String>> retVal = new ResponseMessage<KindredData<String>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                // The device name can carry trailing nulls and spaces, so it is trimmed before
                // display.
                retVal.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(), response.ReceiveTimeStamp);
            }
            else
            {
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetFlashName_Header, m_owner.m_owner.m_owner.Port, m_owner.FlashObjectInstance);
            }
            return retVal;
        }

        #endregion Interface Members
    }

    /// <summary>
    /// Implements flash object instance revision value.
    /// </summary>
    internal class DpiFlashInstanceRevisionValue : BasicReadableValue<Version>, IDpiFlashInstanceRevisionValue
    {
        #region Local Data
        /// <summary>
        /// Flash object instance
        /// </summary>
        private DpiFlashInstance m_owner;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiFlashInstanceRevisionValue(DpiFlashInstance owner)
            : base(owner.m_owner.m_owner)
        {
            m_owner = owner;
        }

        #region BasicReadableValue implementation

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<Version>> callback)
        {
            // A DpiUpdateToken is used because it also carries the priority. InterpretRead needs
            // that priority for the follow-up build number read.
            m_owner.m_owner.m_owner.Translator.ReadFlashRevision(
                m_owner.m_owner.m_owner.Port.Number,
                m_owner.m_owner.m_owner.IsVirtualDevice,
                m_owner.FlashObjectInstance,
                new DpiUpdateToken<Version>(userToken, callback, priority),
                priority,
                ReadCallback);
        }

        private void ReadCallback(ResponseMessage<Version> response)
        {
            DpiUpdateToken<Version> tokenCopy = (DpiUpdateToken<Version>)response.UserToken;
            // The priority saved in the token is passed on so that the build number read runs at
            // the same priority as the revision read.
            ReadHandled(InterpretRead(response, tokenCopy.UserToken, tokenCopy.Priority), tokenCopy.Callback);
        }

        #region IDpiFlashInstanceRevisionMembers

        /// <summary>
        /// Owner flash object instance
        /// </summary>
        public IDpiFlashInstance Owner { get { return m_owner; } }

        #endregion IDpiFlashInstanceRevisionMembers

        #region IReadableValue Members

        /// <summary>
        /// Data usage, in this case defaults to display only
        /// </summary>
        public DataUsage DataUsage { get { return DataUsage.Changing; } }

        /// <summary>
        /// Reload source, in this case this object
        /// </summary>
        public IReadableValue ReadSource { get { return this; } }

        #endregion IReadableValue Members

        #region BasicReadableValue Required Overrides

        protected override KindredData<Version> GetFullData(Version data, DateTime timeStamp)
        {
            // Minor is padded to three digits and build to two. For example, Version(2, 5, 7)
            // shows as "2.005.07".
            string stringValue = data.Major + "." + data.Minor.ToString("D3");
            // A Version built from major and minor only has Build equal to -1. Such a value shows
            // as "2.005", without a build part.
            if (data.Build >= 0)
            {
                stringValue += "." + data.Build.ToString("D2");
            }

            return new KindredData<Version>(timeStamp, data, stringValue);
        }

        #endregion BasicReadableValue Required Overrides

        /// <summary>
        /// Interprets the flash object instance revision value/read.
        /// </summary>
        /// <param name="verResponse">Revision response message.</param>
        /// <param name="userToken">User token</param>
        /// <returns>Translated revision response message.</returns>
        private ResponseMessage<KindredData<Version>> InterpretRead(ResponseMessage<Version> verResponse, object userToken, MessagePriority priority)
        {
            // The result takes the revision response's success info. The build read below can
            // still turn it into a failure.
            ResponseMessage<KindredData<Version>> retVal = new ResponseMessage<KindredData<Version>>(verResponse);
            retVal.UserToken = userToken;
            if (!retVal.ResultInfo.IsSuccess)
            {
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetFlashRev_Header, m_owner.m_owner.m_owner.Port.Number, m_owner.FlashObjectInstance);
                return retVal;
            }

            // This is a synchronous second request made inside the revision callback, so the
            // callback waits for the build number before it completes.
            ResponseMessage<UInt16> buildResponse = m_owner.m_owner.m_owner.Translator.ReadFlashBuildNum(
                m_owner.m_owner.m_owner.Port.Number,
                m_owner.m_owner.m_owner.IsVirtualDevice,
                m_owner.FlashObjectInstance,
                priority);

            if (!buildResponse.ResultInfo.IsSuccess)
            {
                // A failure reported as DpiResultInfo is tolerated. In that case the revision is
                // kept without a build number and the read still succeeds. Any other failure fails
                // the whole revision read.
                if (!(buildResponse.ResultInfo is DpiResultInfo))
                {
                    retVal = new ResponseMessage<KindredData<Version>>(buildResponse);
                    retVal.UserToken = userToken;
                    retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetFlashBuildNum_Header, m_owner.m_owner.m_owner.Port.Number, m_owner.FlashObjectInstance);
                    return retVal;
                }
            }
            else
            {
                // The 16-bit build number always fits in the Version's int build part. For
                // example, revision 2.5 with build 7 becomes 2.5.7.
                verResponse.ResponseData = new Version(verResponse.ResponseData.Major, verResponse.ResponseData.Minor, buildResponse.ResponseData);
            }

            // The timestamp comes from the build response, which is the later of the two reads.
            retVal.ResponseData = GetFullData(verResponse.ResponseData, buildResponse.ReceiveTimeStamp);
            return retVal;
        }

        #endregion Interface Members
    }
}
