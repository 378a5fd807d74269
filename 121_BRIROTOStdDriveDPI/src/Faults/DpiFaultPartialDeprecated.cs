/*
 * Exposes a DPI drive's fault operations as readable and writable values: a fault-service command,
 * a full fault-record read, and reads of the fault parameter reference, trip instance and
 * recorded-fault count. Each read or write passes the owner's port number and virtual-device flag
 * to the owner's Translator. The caller's token and callback are packed into a wrapper token and
 * unpacked again in the translator's callback. On success, the raw value is wrapped with the
 * receive timestamp before going to the base class's ReadHandled or WriteHandled.
 * DpiFaultReadFullAllInfo and FaultSource define value equality, so fault records can be compared
 * field by field.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Faults
{
    /// <summary>
    /// Writes a fault-service request (clear faults, clear the fault queue or reset the device) to
    /// the drive that owns the fault collection.
    /// </summary>
    internal class DpiFaultCommand : BasicWritableValue<DpiFaultService>, IDpiFaultCommand
    {
        private DpiFaults m_owner;
        public DpiFaultCommand(DpiFaults owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public IDpiFaults Owner { get { return m_owner; } }


        /// <summary>
        /// Only ClearFaults skips the permission check. Any other service is refused when
        /// base.CanWrite reports OnlyClearFaultsResult; in that case the refusal is posted to the
        /// callback through ThreadInvoker and nothing is sent. This check calls base.CanWrite
        /// rather than the override below, because the override collapses OnlyClearFaultsResult and
        /// the distinction would be lost.
        /// </summary>
        protected override void AsyncWrite(DpiFaultService data, MessagePriority priority, object userToken, Response<KindredData<DpiFaultService>> callback)
        {
            if (data != DpiFaultService.ClearFaults)
            {
                CanWorkResult result = base.CanWrite();
                if (result is OnlyClearFaultsResult)
                {
                    if (callback.IsNotNull())
                        ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DpiFaultService>>(result));
                    return;
                }
            }
            // This is a bit test, so any value that has the ResetDevice bit set also delays
            // reconnection: it passes the device's TestConnection and a 15-second span before the
            // write is sent.
            if (EnumHelper.IsBitSetUInt32(data, DpiFaultService.ResetDevice))
            {
                m_owner.Node.ManageConnection.DelayReconnectUntilSuccess(m_owner.DeviceInfo.TestConnection, new TimeSpan(0, 0, 15));
            }
            m_owner.Translator.WriteFaultCommand(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new ValuePair<object, Response<KindredData<DpiFaultService>>>(userToken, callback), priority, WriteHandler);
        }

        protected override KindredData<DpiFaultService> GetFullData(DpiFaultService data, DateTime timeStamp)
        {
            // The display text is the enum member name, and the numeric form is the enum's integer
            // value converted to decimal.
            return new KindredData<DpiFaultService>(timeStamp, data, data.ToString(), (decimal)(int)data);
        }

        /// <summary>
        /// On failure the data is set to null, and the error text includes the unparsed input
        /// string.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<DpiFaultService> data)
        {
            DpiFaultService val;
            if (strData.TryParseValueEnum(out val))
            {
                data = GetFullData(val, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            data = null;
            ResultInfoErrorText errorMessage = new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UnknownFaultService_Message, strData));
            return new ResultInfo(errorMessage);
        }

        /// <summary>
        /// Only the three listed services and 0 pass. Any other value, including a flag combination
        /// that does not equal one of these cases, is returned as OutOfRangeValue.
        /// </summary>
        public override ValidateResponse<DpiFaultService> Validate(DpiFaultService data)
        {
            switch (data)
            {
                case DpiFaultService.ClearFaultQueue:
                case DpiFaultService.ClearFaults:
                case DpiFaultService.ResetDevice:
                case 0:
                    return new ValidateResponse<DpiFaultService>(data);
            }
            string msg = string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UnknownFaultService_Message, data.ToString());
            ResultInfoErrorText errorMessage = new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), msg);
            return new ValidateResponse<DpiFaultService>(new ValidateResultInfo(ValidateResult.OutOfRangeValue, errorMessage));
        }

        /// <summary>
        /// A communication error is replaced by a message that the drive must be online.
        /// OnlyClearFaultsResult is reduced to an error when DisableClearFaults is set, and to
        /// DoWork otherwise. Callers therefore see writing as allowed even when only clearing is
        /// permitted; AsyncWrite makes the finer check itself.
        /// </summary>
        public override CanWorkResult CanWrite()
        {
            CanWorkResult partialResult = base.CanWrite();
            if (partialResult.CanWork == CanWork.CommunicationError)
            {
                partialResult = new CanWorkResult(new ResultInfoErrorText(CommonStrings.Header_CommError(), BRIROTO.StdDrive.DPI.Properties.Resources.NeedOnline));
            }
            var customResult = partialResult as OnlyClearFaultsResult;
            if (customResult.IsNotNull())
            {
                if (customResult.DisableClearFaults)
                    return new CanWorkResult(customResult.ErrorMessage);
                else
                    return CanWorkResult.DoWork;
            }
            return partialResult;
        }

        /// <summary>
        /// Restores the caller's token from the ValuePair built in AsyncWrite. The timestamped data
        /// is filled in only on success; on failure ResponseData stays unset.
        /// </summary>
        void WriteHandler(ResponseMessage<DpiFaultService> response)
        {
            var userValue = ((ValuePair<object, Response<KindredData<DpiFaultService>>>)response.UserToken);
            var newResult = new ResponseMessage<KindredData<DpiFaultService>>(response);
            newResult.UserToken = userValue.Value1;
            if (newResult.ResultInfo.IsSuccess)
                newResult.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            base.WriteHandled(newResult, userValue.Value2);
        }
    }

    /// <summary>
    /// Reads the complete record of one fault, identified by the owning DpiFault's Instance. The
    /// base class is built on the fault's own m_owner, not on the fault itself.
    /// </summary>
    internal class DpiFaultReadFull : BasicReadableValue<DpiFaultReadFullAllInfo>, IDpiFaultReadFull
    {
        private DpiFault m_owner;
        public DpiFaultReadFull(DpiFault owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        public IDpiFault Owner { get { return m_owner; } }
        protected override KindredData<DpiFaultReadFullAllInfo> GetFullData(DpiFaultReadFullAllInfo data, DateTime timeStamp)
        {
            return new KindredData<DpiFaultReadFullAllInfo>(timeStamp, data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiFaultReadFullAllInfo>> callback)
        {
            // Besides the instance, the read carries the IsInternational flag and a
            // TranslatorToken holding the fault-data parameter descriptors and the
            // first-instance-only flag.
            m_owner.m_owner.Translator.ReadFullAllInfo(m_owner.Owner.Port.Number, m_owner.Owner.IsVirtualDevice, m_owner.Instance, m_owner.m_owner.IsInternational, new TranslatorToken(m_owner.m_owner.FaultDataList, m_owner.m_owner.SupportsOnlyFirstInstance), new UpdateToken<DpiFaultReadFullAllInfo>(userToken, callback), priority, ReadCallback);
        }

        void ReadCallback(ResponseMessage<DpiFaultReadFullAllInfo> response)
        {
            UpdateToken<DpiFaultReadFullAllInfo> userValue = (UpdateToken<DpiFaultReadFullAllInfo>)response.UserToken;
            ResponseMessage<KindredData<DpiFaultReadFullAllInfo>> newResult = new ResponseMessage<KindredData<DpiFaultReadFullAllInfo>>(response);
            newResult.UserToken = userValue.UserToken;
            if (response.ResultInfo.IsSuccess)
                newResult.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
            {
                // On failure only the error header is overwritten; the error text from the
                // translator is kept.
                newResult.ResultInfo.ErrorMessage.Header = BRIROTO.StdDrive.DPI.Properties.Resources.CantReadReadFull_Header;
            }
            base.ReadHandled(newResult, userValue.Callback);
        }
    }

    /// <summary>
    /// Bundles the parameter descriptor table and the first-instance-only flag into a single object
    /// that the full-record read hands to the translator.
    /// </summary>
    internal class TranslatorToken
    {
        public TranslatorToken(ReadOnlyDictionary<ushort, DpiParameterDescriptor> dataList, bool supportsOnlyFirstInstance)
        {
            this.SupportsOnlyFirstInstance = supportsOnlyFirstInstance;
            this.DataList = dataList;
        }
        public bool SupportsOnlyFirstInstance { get; private set; }
        public ReadOnlyDictionary<ushort, DpiParameterDescriptor> DataList { get; private set; }
    }

    public class DpiFaultReadFullAllInfo : IDpiFaultReadFullAllInfo
    {
        public DpiFaultReadFullAllInfo() { }
        public UInt16 FaultInstance { get; internal set; }
        public UInt16 FaultCode { get; internal set; }
        public IDpiFaultSource FaultSource { get; internal set; }
        private string m_faultText;
        /// <summary>
        /// Incoming text is trimmed with TrimNullWhite, while null is stored unchanged.
        /// </summary>
        public string FaultText { get {return m_faultText; } internal set {m_faultText = value.IsNull()? value: value.TrimNullWhite(); } }
        public DpiTimerData FaultTimeStamp { get; internal set; }
        public ReadOnlySortedList<ushort, DpiParameterData> FaultData { get; internal set; }


		/// <summary>
		/// FaultInstance is left out here and in Equals, so records with the same content read from
		/// different instances hash and compare as equal. The hash chains the four fields, then the
		/// FaultData keys, then its values.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = IntHashAlgorithm.GetHashCode(FaultCode, FaultSource, FaultText, FaultTimeStamp);
			hashCode = IntHashAlgorithm.GetHashCode(FaultData.Keys, hashCode);
			hashCode = IntHashAlgorithm.GetHashCode(FaultData.Values, hashCode);
			return hashCode;
		}

		/// <summary>
		/// FaultData is compared by index, pairing Keys[i] and Values[i] on both sides. This is
		/// valid because both are sorted lists: once the counts match, equal key sets line up at
		/// the same positions.
		/// </summary>
		public override bool Equals(object obj)
		{
			DpiFaultReadFullAllInfo other = obj as DpiFaultReadFullAllInfo;
			if (ReferenceEquals(this, other)) return true;
			var isSame = other != null
				&& FaultCode == other.FaultCode
				&& Object.Equals(FaultSource, other.FaultSource)
				&& FaultText == other.FaultText
				&& Object.Equals(FaultTimeStamp, other.FaultTimeStamp)
				&& FaultData.Count == other.FaultData.Count;
			if (!isSame) return false;
			for (int i = 0; i < FaultData.Count; ++i)
			{
				if (FaultData.Keys[i] != other.FaultData.Keys[i] || !Object.Equals(FaultData.Values[i], other.FaultData.Values[i]))
					return false;
			}
			return true;
		}

    }

    /// <summary>
    /// Identifies where a fault came from by port number and device object instance; equality and
    /// hash use exactly these two fields.
    /// </summary>
    internal class FaultSource : IDpiFaultSource
    {

        public byte PortNumber { get;  internal set; }

        public byte DeviceObjectInstance { get; internal set; }

		public override bool Equals(object obj)
		{
			FaultSource other = obj as FaultSource;
			if (ReferenceEquals(this, other)) return true;
			return other.IsNotNull()
				&& this.PortNumber == other.PortNumber
				&& this.DeviceObjectInstance == other.DeviceObjectInstance;
		}

		public override int GetHashCode()
		{
			return IntHashAlgorithm.GetHashCode(PortNumber, DeviceObjectInstance);
		}
    }

    /// <summary>
    /// Reads the fault parameter reference as a ushort; the wrapped data carries only the timestamp
    /// and the raw value.
    /// </summary>
    internal class FaultParameterReference : BasicReadableValue<ushort>, IDpiFaultParameterReference
    {
        private DpiFaults m_owner;
        public FaultParameterReference(DpiFaults owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public IDpiFaults Owner { get { return m_owner; } }

        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            return new KindredData<ushort>(timeStamp, data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            // Like the other single-value reads, the caller's token and callback travel inside an
            // UpdateToken, which ReadCallback unpacks.
            m_owner.Translator.ReadFaultParameterReference(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<ushort>(userToken, callback), priority, ReadCallback);
        }

        void ReadCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> userValue = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> newResult = new ResponseMessage<KindredData<ushort>>(response);
            newResult.UserToken = userValue.UserToken;
            if (response.ResultInfo.IsSuccess)
                newResult.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
            {
                newResult.ResultInfo.ErrorMessage.Header = BRIROTO.StdDrive.DPI.Properties.Resources.CantReadReadFull_Header;
            }
            base.ReadHandled(newResult, userValue.Callback);
        }
    }


    /// <summary>
    /// Reads the fault trip instance and also serves as a numeric trend source, through DataUsage,
    /// ReadSource and GetPrintedValue.
    /// </summary>
    internal class FaultTripInstance:BasicReadableValue<ushort>, IDpiFaultTripInstance 
    {
        private DpiFaults m_owner;

        public FaultTripInstance(DpiFaults owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public IDpiFaults Owner { get { return m_owner; } }

        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            // Unlike the other ushort reads here, this supplies a text form and passes the number
            // again in both numeric slots.
            return new KindredData<ushort>(timeStamp, data, data.ToString(), data, data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            m_owner.Translator.ReadFaultTripInstance(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<ushort>(userToken, callback), priority, ReadCallback);
        }

        void ReadCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> userValue = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> newResult = new ResponseMessage<KindredData<ushort>>(response);
            newResult.UserToken = userValue.UserToken;
            if (response.ResultInfo.IsSuccess)
                newResult.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
            {
                newResult.ResultInfo.ErrorMessage.Header = BRIROTO.StdDrive.DPI.Properties.Resources.CantReadReadFull_Header;
            }
            base.ReadHandled(newResult, userValue.Callback);
        }



        /// <summary>
        /// Reported as NumberTrend; ReadSource returns this object itself, and GetPrintedValue
        /// formats the decimal with plain ToString.
        /// </summary>
        public DataUsage DataUsage
        {
            get { return DataUsage.NumberTrend; }
        }

        public IReadableValue ReadSource { get { return this; } }

        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }
    }


    /// <summary>
    /// Reads how many faults the drive currently has recorded, as a ushort with a timestamp.
    /// </summary>
    internal class NumberOfRecordedFaults : BasicReadableValue<ushort>, IDpiNumberOfRecordedFaults
    {
        private DpiFaults m_owner;
        public NumberOfRecordedFaults(DpiFaults owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public IDpiFaults Owner { get { return m_owner; } }
        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            return new KindredData<ushort>(timeStamp, data);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            m_owner.Translator.ReadNumberOfRecordedFaults(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<ushort>(userToken, callback), priority, ReadCallback);
        }

        void ReadCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> userValue = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> newResult = new ResponseMessage<KindredData<ushort>>(response);
            newResult.UserToken = userValue.UserToken;
            if (response.ResultInfo.IsSuccess)
                newResult.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
            {
                newResult.ResultInfo.ErrorMessage.Header = BRIROTO.StdDrive.DPI.Properties.Resources.CantReadReadFull_Header;
            }
            base.ReadHandled(newResult, userValue.Callback);
        }
    }
}
