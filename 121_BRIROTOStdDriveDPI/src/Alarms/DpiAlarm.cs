/*
 * Models one alarm instance of a DPI device and the asynchronous read of that alarm's full record.
 * DpiAlarms creates each DpiAlarm with an instance number, and each DpiAlarm creates one
 * DpiAlarmReadFull. That reader asks the owning DpiAlarms' translator for the record, passing an
 * UpdateTokenWAlarmDataList that holds the caller's token and callback together with the owner's
 * alarm data list and first-instance flag. ReadCallback unwraps the token, stamps the data with
 * the receive time or sets an error header, and hands the result to ReadHandled.
 * DpiAlarmReadFullAllInfo is the record itself, and AlarmSource holds a port number and device
 * object instance.
 */
using System;
using System.Diagnostics;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Alarms
{
    internal class DpiAlarm : IDpiAlarm
    {
        #region VARIABLES
        /// <summary>
        /// The owning alarm collection, which supplies the translator, port, flags and alarm data
        /// list for every read this alarm makes.
        /// </summary>
        internal DpiAlarms m_owner;
        internal DpiAlarmReadFull m_fullAllInfo;
        #endregion

        #region PROPERTIES
        public UInt16 Instance { get; private set; }
        public IDpiAlarms Owner { [DebuggerStepThrough] get { return m_owner; } }
        public IDpiAlarmReadFull FullAllInfo { [DebuggerStepThrough] get { return m_fullAllInfo; } }
        #endregion

        #region INTERNALS
        public DpiAlarm(DpiAlarms owner, UInt16 instance)
        {
            m_owner = owner;
            Instance = instance;
            // Created last because the DpiAlarmReadFull constructor passes owner.m_owner to its
            // base, so m_owner must already be assigned.
            m_fullAllInfo = new DpiAlarmReadFull(this);
        }
        #endregion
    }

    internal class DpiAlarmReadFull : DataModel.BasicReadableValue<DpiAlarmReadFullAllInfo>, IDpiAlarmReadFull
    {
        #region VARIABLES
        DpiAlarm m_owner;
        #endregion

        #region PROPERTIES
        public IDpiAlarm Owner { [DebuggerStepThrough] get { return m_owner; } }
        #endregion

        #region PROTECTED DOES
        protected override KindredData<DpiAlarmReadFullAllInfo> GetFullData(DpiAlarmReadFullAllInfo data, DateTime timeStamp)
        {
            return new KindredData<DpiAlarmReadFullAllInfo>(timeStamp, data);
        }
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiAlarmReadFullAllInfo>> callback)
        {
            // Besides port, virtual flag, instance and the Unicode flag, the token carries the
            // owner's AlarmDataList and SupportsOnlyFirstInstance next to the caller's token and
            // callback. ReadCallback later uses only the token and callback.
            m_owner.m_owner.Translator.ReadFullAllInfo(Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.Instance, m_owner.m_owner.IsInternational, new UpdateTokenWAlarmDataList(userToken, callback, m_owner.m_owner.AlarmDataList, m_owner.m_owner.SupportsOnlyFirstInstance), priority, ReadCallback);
        }
        #endregion

        #region INTERNALS
        /// <summary>
        /// The base value is parented to the DpiAlarms collection, not to the single alarm.
        /// </summary>
        public DpiAlarmReadFull(DpiAlarm owner) : base(owner.m_owner) { m_owner = owner; }

        private void ReadCallback(ResponseMessage<DpiAlarmReadFullAllInfo> response)
        {
            // The cast works because AsyncRead passed an UpdateTokenWAlarmDataList, which derives
            // from UpdateToken<DpiAlarmReadFullAllInfo>.
            UpdateToken<DpiAlarmReadFullAllInfo> userToken = (UpdateToken<DpiAlarmReadFullAllInfo>)response.UserToken;
            ResponseMessage<KindredData<DpiAlarmReadFullAllInfo>> resp = new ResponseMessage<KindredData<DpiAlarmReadFullAllInfo>>(response);
            resp.UserToken = userToken.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                // The value is timestamped with the response's receive time, not the request time.
                resp.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure ResponseData stays unset and only the error header is replaced. The
                // callback is still invoked below.
                resp.ResultInfo.ErrorMessage.Header = Properties.Resources.CantReadReadFull_Header;
            }
            ReadHandled(resp, userToken.Callback);
        }
        #endregion
    }

    /// <summary>
    /// Class with extended update token
    /// </summary>
    internal class UpdateTokenWAlarmDataList : UpdateToken<DpiAlarmReadFullAllInfo>
    {
        public UpdateTokenWAlarmDataList(object userToken, Response<KindredData<DpiAlarmReadFullAllInfo>> callback, ReadOnlyDictionary<UInt16, BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterType> dataList, Boolean supportsOnlyFirstInstance) : base(userToken, callback) { SupportsOnlyFirstInstance = supportsOnlyFirstInstance; DataList = dataList; }
        public Boolean SupportsOnlyFirstInstance { get; private set; }
        public ReadOnlyDictionary<UInt16, BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterType> DataList { get; private set; }
    }


    /// <summary>
    /// Return  object from FullAllInfo value
    /// </summary>
    public class DpiAlarmReadFullAllInfo : IDpiAlarmReadFullAllInfo
    {
        public DpiAlarmReadFullAllInfo() { }
        /// <summary>
        /// The instance of the alarm object (always 1-N)
        /// </summary>
        public UInt16 AlarmInstance { get; internal set; }
        /// <summary>
        /// Alarm code
        /// </summary>
        public UInt16 AlarmCode { get; internal set; }
        /// <summary>
        /// Where the alarm came from
        /// </summary>
        public IDpiAlarmSource AlarmSource { get; internal set; }
        /// <summary>
        /// Alarm description
        /// </summary>
        public String AlarmText { get; internal set; }
        /// <summary>
        /// When the alarm was generated
        /// </summary>
        public DpiTimerData AlarmTimeStamp { get; internal set; }
        /// <summary>
        /// The additional parameter data as sent by the device
        /// </summary>
        public ReadOnlyDictionary<UInt16, BRIROTO.StdDrive.DPI.BasicParameters.DpiParameterData> AlarmData { get; internal set; }

        /// <summary>
        /// Combines the same five fields that Equals compares. AlarmInstance is left out of both,
        /// so records from different instances with identical content are equal.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(AlarmCode, AlarmSource, AlarmText, AlarmTimeStamp, AlarmData);
        }
        public override Boolean Equals(Object obj)
        {
            DpiAlarmReadFullAllInfo r = obj as DpiAlarmReadFullAllInfo;
            // A null or non-matching obj makes r null, so the check below returns false.
            if( ReferenceEquals(this, r) ) { return true; }
            return r != null &&
                    AlarmCode == r.AlarmCode &&
                    AlarmSource == r.AlarmSource &&
                    AlarmText == r.AlarmText &&
                    AlarmTimeStamp == r.AlarmTimeStamp &&
                    AlarmData == r.AlarmData;
        }
    }


    internal class AlarmSource : IDpiAlarmSource
    {
        public Byte PortNumber { get; internal set; }
        public Byte DeviceObjectInstance { get; internal set; }
    }
}
