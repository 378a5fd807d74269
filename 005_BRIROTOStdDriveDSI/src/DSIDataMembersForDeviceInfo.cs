/*
 * Reads three device-info values (firmware build number, language and ADC config signature)
 * through the owner's DevInfoTranslator on the owner's Port. Each AsyncRead packs the caller's
 * token and callback into a ValuePair and passes it as the request's user token. ReadCallback
 * unpacks the pair, wraps a successful raw value in KindredData and hands the result to
 * ReadHandled with the caller's token restored. The signature value also ties its LastRead to the
 * owner's NVSCRC, and the language value can be set locally through SetLastRead_FireEvent.
 */
using System;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
#pragma warning disable 0108
namespace BRIROTO.StdDrive.DSI
{
    internal class DsiFirmwareBuild : BasicReadableValue<ushort>, IDsiFirmwareBuild
    {
        DsiDeviceInfo m_owner;
        public DsiFirmwareBuild(DsiDeviceInfo owner) : base(owner) {
            m_owner = owner;
        }

        public IDsiDeviceInfo Owner {
            get { return m_owner; }
        }

        /// <summary>
        /// The number is passed as the data and again as the last argument, and its text is its
        /// decimal form, so 1234 prints as "1234".
        /// </summary>
        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp) {
            return new KindredData<ushort>(timeStamp, data, data.ToString(), data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback) {
            // The translator is given this class's ReadCallback, and the ValuePair travels with
            // the request so that callback can recover the caller's token and callback.
            m_owner.DevInfoTranslator.ReadFirmwareBuildNumber(m_owner.Port, new ValuePair<object, Response<KindredData<ushort>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<ushort> response) {
            // This cast holds only if the translator hands back the same user token that AsyncRead
            // gave it.
            ValuePair<object, Response<KindredData<ushort>>> handling = (ValuePair<object, Response<KindredData<ushort>>>)response.UserToken;
            ResponseMessage<KindredData<ushort>> newResp = new ResponseMessage<KindredData<ushort>>(response);
            newResp.UserToken = handling.Value1;
            // Only a successful read fills ResponseData, but ReadHandled runs on both outcomes.
            if (response.ResultInfo.IsSuccess)
                newResp.ResponseData = new KindredData<ushort>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData.ToString(), response.ResponseData);
            ReadHandled(newResp, handling.Value2);
        }
        public string GetPrintedValue(decimal value) { return value.ToString(); }
        #region IGraphableInteger Members
        public DataUsage DataUsage { get { return DataUsage.ReadOnly; } }
        public IReadableValue ReadSource { get { return this; } }
        #endregion
    }

    internal class DsiLanguageRead: BasicReadableValue<StdDrvLanguage>, IDsiLanguage {
        DsiDeviceInfo m_owner;
        public DsiLanguageRead(DsiDeviceInfo owner)
            : base(owner) {
            m_owner = owner;
            // Before any read, LastRead is 0xff with DateTime.MinValue as its time stamp, and
            // GetFullData prints that as Resources.UnknownLanguage.
            this.LastRead = GetFullData((StdDrvLanguage)0xff, DateTime.MinValue);
        }

        public IDsiDeviceInfo Owner {
            get { return m_owner; }
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<StdDrvLanguage>> callback) {
            m_owner.DevInfoTranslator.ReadLanguage(m_owner.Port, new ValuePair<object, Response<KindredData<StdDrvLanguage>>>(userToken, callback), priority, ReadCallback);
        }

        protected override KindredData<StdDrvLanguage> GetFullData(StdDrvLanguage data, DateTime timeStamp) {
            string printedVal = data.ToString();
            // Both 0xff and any value not defined in StdDrvLanguage print as the unknown-language
            // text instead of a bare number such as "255".
            if (data == (StdDrvLanguage)0xff || !Enum.IsDefined(typeof(StdDrvLanguage), data)) {
                printedVal = Resources.UnknownLanguage;
            }
            return new KindredData<StdDrvLanguage>(timeStamp, data, printedVal, (byte)data);
        }

        private void ReadCallback(ResponseMessage<StdDrvLanguage> response) {
            ValuePair<object, Response<KindredData<StdDrvLanguage>>> handling = (ValuePair<object, Response<KindredData<StdDrvLanguage>>>)response.UserToken;
            ResponseMessage<KindredData<StdDrvLanguage>> newResp = new ResponseMessage<KindredData<StdDrvLanguage>>(response);
            newResp.UserToken = handling.Value1;
            if (response.ResultInfo.IsSuccess) {
                newResp.ResponseData = new KindredData<StdDrvLanguage>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData.ToString(), (byte)response.ResponseData);
            }
            ReadHandled(newResp, handling.Value2);
        }

        /// <summary>
        /// Stores a language without reading the device, using the caller's time stamp, then raises
        /// the owner's FireDataRead with a success result so listeners see it like a completed
        /// read.
        /// </summary>
        internal void SetLastRead_FireEvent(StdDrvLanguage lang, DateTime timestamp) {
            KindredData<StdDrvLanguage> newLang = GetFullData(lang, timestamp);
            this.LastRead = newLang;
            m_owner.FireDataRead(new DataChangingDatum(newLang, this, ResultInfo.GetSuccessResult()));
        }

        public string GetPrintedValue(decimal value) {
            // Values outside 0–255 print as plain numbers, so 300 prints as "300". Other values
            // are cast to byte, which drops the fraction (3.7 becomes 3), and then to the enum.
            if (value < 0 || value > 255)
                return value.ToString();
            return ((StdDrvLanguage)(byte)value).ToString();
        }

        #region IGraphableInteger Members
        public DataUsage DataUsage { get { return DataUsage.ReadOnly; } }
        public IReadableValue ReadSource { get { return this; } }
        #endregion
    }

    internal class DsiAdcConfigSignatureValue : BasicReadableValue<Guid>, IDsiAdcConfigSignatureValue {
        DsiDeviceInfo m_owner;
        /// <summary>
        /// SetInvalidSignature ignores calls until this is true.
        /// </summary>
        internal bool InitDone = false;

        #region Constructors / Init
        public DsiAdcConfigSignatureValue(DsiDeviceInfo owner)
            : base(owner) {
            m_owner = owner;
            // IsValid starts false and turns true on the first assignment to LastRead.
            IsValid = false;
        }
        #endregion
        public IDsiDeviceInfo Owner {
            get { return m_owner; }
        }

        public bool IsValid { get; private set; }

        /// <summary>
        /// This uses only cached LastRead values. It needs the ExtendedSupportBits flag in
        /// SupportBits and the AdcConfigSignature flag in ExtendedSupportBits.
        /// </summary>
        public bool IsSupported {
            get {
                return (EnumHelper.IsBitSetUInt16(m_owner.SupportBits.LastRead.Value_Data, DsiSupportBits.ExtendedSupportBits) && EnumHelper.IsBitSetUInt16(m_owner.ExtendedSupportBits.LastRead.Value_Data, DsiExtendedSupportBits.AdcConfigSignature));
            }
        }

        public override KindredData<Guid> LastRead {
            get {
                return base.LastRead;
            }
            set {
                // Only a changed value stamped later than the NVSCRC's last read invalidates the
                // checksum and marks the node dirty. An equal or older value is stored without
                // that.
                if (base.LastRead.Value_Data != value && value.UtcTimeStamp > Owner.NVSCRC.LastRead.UtcTimeStamp) {
                    Owner.NVSCRC.SetInvalidChecksum();
                    Owner.Node.IsDirty = true;
                }
                // This lock is shared with SetInvalidSignature, so storing the value and setting
                // IsValid cannot interleave with an invalidation. The checksum step above runs
                // outside the lock.
                lock (this)
                {
                    base.LastRead = value;
                    IsValid = true;
                }
            }
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<Guid>> callback) {
            m_owner.DevInfoTranslator.ReadAdcCfgSig(m_owner.Port, new ValuePair<object, Response<KindredData<Guid>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<Guid> response) {
            ValuePair<object, Response<KindredData<Guid>>> handling = (ValuePair<object, Response<KindredData<Guid>>>)response.UserToken;
            ResponseMessage<KindredData<Guid>> newResp = new ResponseMessage<KindredData<Guid>>(response);
            newResp.UserToken = handling.Value1;
            if (response.ResultInfo.IsSuccess)
                newResp.ResponseData = new KindredData<Guid>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData.ToString());
            ReadHandled(newResp, handling.Value2);
        }

        private ResponseMessage<KindredData<Guid>> InterpretRead(object userToken, ResponseMessage<Guid> response) {
            ResponseMessage<KindredData<Guid>> newResp = new ResponseMessage<KindredData<Guid>>(response);
            newResp.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
                newResp.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                newResp.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetAdcSig_Header, m_owner.Port);
            return newResp;
        }

        protected override KindredData<Guid> GetFullData(Guid data, DateTime timeStamp) {
            return new KindredData<Guid>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// After InitDone, this clears IsValid until the next assignment to LastRead sets it again.
        /// </summary>
        internal void SetInvalidSignature() {
        	lock (this)
        	{
        		if (InitDone)
        			IsValid = false;
        	}
        }
    }
}
