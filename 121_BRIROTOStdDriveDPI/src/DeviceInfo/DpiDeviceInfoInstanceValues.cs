/*
 * Provides the readable values for one component instance of the device information object: change
 * number, flash object count, name and revision. Each value's AsyncRead asks the device
 * information class's Translator for one field, addressed by port number, virtual-device flag and
 * component instance, and wraps the caller's token and callback in an update token. ReadCallback
 * unwraps that token, InterpretRead turns the raw reply into a KindredData response or adds an
 * error header, and ReadHandled delivers it. Reading the flash count is also what rebuilds the
 * owner's FlashObjects list, after a second, synchronous read of the first flash object instance.
 */
using System;
using System.Linq;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    /// <summary>
    /// Change number value from device information device object
    /// </summary>
    internal class DpiChangeNumberValue : BasicReadableValue<Byte>, IDpiChangeNumberValue
    {
        #region Local Data
        /// <summary>
        /// Device information device instance
        /// </summary>
        private DpiDeviceInfoInstance m_owner;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiChangeNumberValue(DpiDeviceInfoInstance owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        #region BasicReadableValue implementation

        /// <summary>
        /// Starts the change-number read for this component instance. The UpdateToken carries both
        /// the caller's token and its callback, because the translator hands back only this one
        /// UserToken and ReadCallback has to recover both from it.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<Byte>> callback)
        {
            m_owner.m_owner.Translator.ReadComponentChangeNum(
                m_owner.m_owner.Port.Number,
                m_owner.m_owner.IsVirtualDevice,
                m_owner.ComponentInstance,
                new UpdateToken<Byte>(userToken, callback),
                priority,
                ReadCallback);
        }

        private void ReadCallback(ResponseMessage<Byte> response)
        {
            // The cast holds only while AsyncRead passes an UpdateToken<Byte>. The response's
            // UserToken is that wrapper, not the caller's own token.
            UpdateToken<Byte> tokenCopy = (UpdateToken<Byte>)response.UserToken;
            // InterpretRead puts the caller's original token back on the converted message before
            // ReadHandled passes it to the saved callback.
            ReadHandled(InterpretRead(tokenCopy.UserToken, response), tokenCopy.Callback);
        }

        #region IDpiChangeNumberValue Members

        /// <summary>
        /// Owner device information instance
        /// </summary>
        public IDpiDeviceInfoInstance Owner { get { return m_owner; } }

        #endregion IDpiChangeNumberValue Members

        #region IDpiRevisionValue Members

        /// <summary>
        /// Formats with the default decimal ToString, so 12m prints as "12", and the decimal
        /// separator follows the current culture.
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

        protected override KindredData<Byte> GetFullData(Byte data, DateTime timeStamp)
        {
            // For a change number of 7, this yields timestamp, 7, display text "7" and 7 again.
            return new KindredData<Byte>(timeStamp, data, data.ToString(), data);
        }

        #endregion BasicReadableValue Required Overrides

        /// <summary>
        /// Interprets the change number value/read.
        /// </summary>
        /// <param name="userToken">User token</param>
        /// <param name="response">Change number response message.</param>
        /// <returns>Translated component change number response message.</returns>
        private ResponseMessage<KindredData<Byte>> InterpretRead(object userToken, ResponseMessage<Byte> response)
        {
            // The converted message is built from the raw response. ResponseData is set below only
            // on success; on failure only the error header is changed.
            ResponseMessage<KindredData<Byte>> retVal = new ResponseMessage<KindredData<byte>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure, the header is formatted with the port and component instance, and
                // ResponseData stays unset.
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetComponenChangeNum_Header, m_owner.m_owner.Port, m_owner.ComponentInstance);
            }
            return retVal;
        }

        #endregion Interface Members
    }

    /// <summary>
    /// Implements flash object count value
    /// </summary>
    internal class DpiFlashInstanceCountValue : BasicReadableValue<UInt16>, IDpiFlashInstanceCountValue
    {
        #region Local Data
        /// <summary>
        /// Device information device instance
        /// </summary>
        private DpiDeviceInfoInstance m_owner;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiFlashInstanceCountValue(DpiDeviceInfoInstance owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        #region BasicReadableValue implementation

        /// <summary>
        /// Reading the count is a two-step operation: this asynchronous read gets the number of
        /// flash objects, and InterpretRead then adds a synchronous read of the first flash object
        /// instance.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<UInt16>> callback)
        {
            // A DpiUpdateToken is used here instead of UpdateToken because it also carries the
            // priority, which InterpretRead needs for the follow-up first-flash read.
            m_owner.m_owner.Translator.ReadNumberOfFlashObjects(
                m_owner.m_owner.Port.Number,
                m_owner.m_owner.IsVirtualDevice,
                m_owner.ComponentInstance,
                new DpiUpdateToken<UInt16>(userToken, callback, priority),
                priority,
                ReadCallback);
        }

        /// <summary>
        /// The translator answers with a byte count even though the value type is UInt16. The byte
        /// is widened when it reaches GetFullData and UpdateFlashObjectList.
        /// </summary>
        private void ReadCallback(ResponseMessage<Byte> response)
        {
            // This cast must match the DpiUpdateToken<UInt16> created in AsyncRead. A plain
            // UpdateToken here would fail the cast.
            DpiUpdateToken<UInt16> tokenCopy = (DpiUpdateToken<UInt16>)response.UserToken;
            ReadHandled(InterpretRead(response, tokenCopy.UserToken, tokenCopy.Priority), tokenCopy.Callback);
        }

        #region IDpiFlashInstanceCountValue Members

        /// <summary>
        /// Owner device information instance
        /// </summary>
        public IDpiDeviceInfoInstance Owner { get { return m_owner; } }

        #endregion IDpiFlashInstanceCountValue Members

        #region IDpiRevisionValue Members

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

        protected override KindredData<UInt16> GetFullData(UInt16 data, DateTime timeStamp)
        {
            return new KindredData<UInt16>(timeStamp, data, data.ToString(), data);
        }

        #endregion BasicReadableValue Required Overrides

        /// <summary>
        /// Interprets the flash instance count value/read.
        /// </summary>
        /// <param name="numFlashObjResponse">Number of flash object response message.</param>
        /// <param name="userToken">User token</param>
        /// <returns>Translated flash instance count response message.</returns>
        private ResponseMessage<KindredData<UInt16>> InterpretRead(ResponseMessage<byte> numFlashObjResponse, object userToken, MessagePriority priority)
        {
            ResponseMessage<KindredData<UInt16>> retVal = new ResponseMessage<KindredData<ushort>>(numFlashObjResponse);
            retVal.UserToken = userToken;
            // If the count read failed, the method returns before the first-flash read, so
            // FlashObjects keeps whatever it held before.
            if (!retVal.ResultInfo.IsSuccess)
            {
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetComponenNumFlash_Header, m_owner.m_owner.Port.Number, m_owner.ComponentInstance);
                return retVal;
            }

            // This second read returns its response directly instead of through a callback. It
            // uses the same priority as the original request and fetches the instance number of
            // this component's first flash object.
            ResponseMessage<ushort> firstFlashResponse = m_owner.m_owner.Translator.ReadFirstFlashObjectInstance(
                m_owner.m_owner.Port.Number, 
                m_owner.m_owner.IsVirtualDevice,
                m_owner.ComponentInstance,
                priority);

            if (!firstFlashResponse.ResultInfo.IsSuccess)
            {
                // The first-flash result replaces the count's result info, so the caller sees the
                // second read's failure. The count is discarded and the flash list is left
                // unchanged.
                retVal.ResultInfo = firstFlashResponse.ResultInfo;
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetComponenFirstFlash_Header, m_owner.m_owner.Port.Number, m_owner.ComponentInstance);
                return retVal;
            }

            // The value is timestamped with the count reply's receive time, not the first-flash
            // reply's.
            retVal.ResponseData = GetFullData(numFlashObjResponse.ResponseData, numFlashObjResponse.ReceiveTimeStamp);
            // Renumbers the flash list as a consecutive run starting at the first instance. For a
            // count of 3 and a first instance of 5, the list holds instances 5, 6 and 7. Existing
            // objects are reused in order and renumbered, surplus ones are dropped, and missing
            // ones are created. A count of 0 empties the list.
            m_owner.UpdateFlashObjectList(numFlashObjResponse.ResponseData, firstFlashResponse.ResponseData);
            return retVal;
        }

        #endregion Interface Members
    }

    /// <summary>
    /// Implements component name value.
    /// </summary>
    internal class DpiNameValue : BasicReadableValue<String>, IDpiNameValue
    {
        #region Local Data
        /// <summary>
        /// Device Information instance
        /// </summary>
        private DpiDeviceInfoInstance m_owner;

        /// <summary>
        /// Flag, if true use internationalized name read, false otherwise.
        /// </summary>
        private Boolean m_isUnicode;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiNameValue(DpiDeviceInfoInstance owner)
            : base(owner.m_owner)
        {
            // m_owner must be assigned before Initialize runs, because Initialize reads through
            // it.
            m_owner = owner;
            Initialize();
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        private void Initialize()
        {
            // The choice between the Unicode and plain name read is made once, at construction,
            // from the last-read extended support bits of the device information class. A later
            // read of those bits does not change which request AsyncRead sends.
            m_isUnicode = DpiInterpreter.IsUnicode(m_owner.Owner.ExtendedSupportBits.LastRead.Value_Data);
        }

        #region BasicReadableValue implementation

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<String>> callback)
        {
            // Both branches pass the same token shape and the same ReadCallback, so only the
            // request sent to the device differs.
            if (m_isUnicode)
            {
                m_owner.m_owner.Translator.ReadIntrntnlComponentName(
                    m_owner.m_owner.Port.Number,
                    m_owner.m_owner.IsVirtualDevice,
                    m_owner.ComponentInstance,
                    new UpdateToken<String>(userToken, callback),
                    priority,
                    ReadCallback);
            }
            else
            {
                m_owner.m_owner.Translator.ReadComponentName(
                    m_owner.m_owner.Port.Number,
                    m_owner.m_owner.IsVirtualDevice,
                    m_owner.ComponentInstance,
                    new UpdateToken<String>(userToken, callback),
                    priority,
                    ReadCallback);
            }
        }

        private void ReadCallback(ResponseMessage<String> response)
        {
            // As with the other values, the cast depends on AsyncRead having wrapped the caller's
            // token in an UpdateToken<String>.
            UpdateToken<String> tokenCopy = (UpdateToken<String>)response.UserToken;
            ReadHandled(InterpretRead(tokenCopy.UserToken, response), tokenCopy.Callback);
        }

        #region IDpiNameValue Members

        /// <summary>
        /// Owner device information instance
        /// </summary>
        public IDpiDeviceInfoInstance Owner { get { return m_owner; } }

        #endregion IDpiNameValue Members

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
            // A name has no numeric form, so only the timestamp, the value and the display text
            // are supplied.
            return new KindredData<String>(timeStamp, data, data);
        }

        #endregion BasicReadableValue Required Overrides

        /// <summary>
        /// Interprets the component name value/read.
        /// </summary>
        /// <param name="userToken">User token</param>
        /// <param name="response">Name response message.</param>
        /// <returns>Translated component name response message.</returns>
        private ResponseMessage<KindredData<String>> InterpretRead(object userToken, ResponseMessage<String> response)
        {
            ResponseMessage<KindredData<String>> retVal = new ResponseMessage<KindredData<String>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                // The raw name goes through TrimNullWhite before it becomes both the value and the
                // display text, so what is stored is the trimmed form.
                retVal.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(), response.ReceiveTimeStamp); 
            }
            else
            {
                // On failure, the error header names the port number and component instance, and
                // ResponseData stays unset.
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetComponenName_Header, m_owner.m_owner.Port.Number, m_owner.ComponentInstance);
            }
            return retVal;
        }
 
        #endregion Interface Members
    }

    /// <summary>
    /// Implements revision value.
    /// </summary>
    internal class DpiRevisionValue : BasicReadableValue<Version>, IDpiRevisionValue 
    {
        #region Local Data
        /// <summary>
        /// Device Information instance
        /// </summary>
        private DpiDeviceInfoInstance m_owner;
        #endregion Local Data

        /// <summary>
        /// Constructor
        /// </summary>
        public DpiRevisionValue(DpiDeviceInfoInstance owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        #region BasicReadableValue implementation

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<Version>> callback)
        {
            // Unlike the flash revision value, which follows up with a build-number read, the
            // component revision is a single read with a plain UpdateToken, since InterpretRead
            // needs no priority.
            m_owner.m_owner.Translator.ReadComponentRevision(
                m_owner.m_owner.Port.Number,
                m_owner.m_owner.IsVirtualDevice,
                m_owner.ComponentInstance,
                new UpdateToken<Version>(userToken, callback),
                priority,
                ReadCallback);
        }

        private void ReadCallback(ResponseMessage<Version> response)
        {
            UpdateToken<Version> tokenCopy = (UpdateToken<Version>)response.UserToken;
            ReadHandled(InterpretRead(tokenCopy.UserToken, response), tokenCopy.Callback);
        }

        #region IDpiRevisionValue Members

        /// <summary>
        /// Owner device information instance
        /// </summary>
        public IDpiDeviceInfoInstance Owner { get { return m_owner; } }

        #endregion IDpiRevisionValue Members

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
            // The display text is Major, a dot, then Minor padded to three digits, so Version(2,
            // 5) shows as "2.005". Build and Revision are never shown.
            return new KindredData<Version>(timeStamp, data, data.Major + "." + data.Minor.ToString("D3"));
        }

        #endregion BasicReadableValue Required Overrides

        /// <summary>
        /// Interprets the component revision value/read.
        /// </summary>
        /// <param name="userToken">User token</param>
        /// <param name="response">Revision response message.</param>
        /// <returns>Translated component revision response message.</returns>
        private ResponseMessage<KindredData<Version>> InterpretRead(object userToken, ResponseMessage<Version> response)
        {
            ResponseMessage<KindredData<Version>> retVal = new ResponseMessage<KindredData<Version>>(response);
            retVal.UserToken = userToken;
            // On success, the received Version is passed through unchanged, and only the display
            // string is derived from it.
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure, the header is formatted with the port number and component instance,
                // and no ResponseData is attached.
                retVal.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetComponenRev_Header, m_owner.m_owner.Port.Number, m_owner.ComponentInstance);
            }
            return retVal;
        }


        #endregion Interface Members
    }

}
