/*
 * Adapts a drive parameter item to the DriveCount enumeration by shifting between the enum's
 * numbers and the parameter's raw values with a fixed offset from the constructor. Reads and
 * writes go to the parameter's internal value. Their replies come back through one interpret step
 * that turns the raw value into a DriveCount and a KindredData record whose numeric forms are the
 * drive count 1 to 5. UpdateValue, which LoadConfigData calls, stores that record as LastRead and
 * raises the owner's data-read event. Text entry, validation and the drive count implied by the
 * node's current ports are worked out locally, with no device traffic.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
using ElnoVan.Relational;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    internal class DsiCommDriveCount : IDsiCommDriveCount,
                                       IReadableValue<DriveCount>,
                                       IChangingValue<DriveCount>,
                                       IWritableValue<DriveCount>
    {
        private DsiModuleData m_owner = null;

        // Drive count uses backward looking enumeration values
        private int m_RateToEnumOffset;
        /// <summary>
        /// The two offsets are always negatives of each other, so GetEnumValue and GetCountValue
        /// undo each other. With enumStart 5 the offset is 4: an enum number 2 becomes raw 6, and
        /// raw 6 comes back as 2.
        /// </summary>
        private int m_EnumToRateOffset;

        /// <summary>
        /// All reads, writes, resets and config loads go through this parameter; the class casts it
        /// to DsiParameterItem when it needs reset or load.
        /// </summary>
        public IDsiParameterItem Parameter { get; private set; }

        public DsiCommDriveCount(DsiModuleData owner, IDsiParameterItem parameter, UInt16 enumStart)
        {
            m_owner = owner;
            Parameter = parameter;
            
            m_RateToEnumOffset = enumStart - 1;
            m_EnumToRateOffset = -m_RateToEnumOffset;
        }

        /// <summary>
        /// Builds the record and sets LastRead under the lock, then fires the owner's event outside
        /// it. Listeners therefore run without the lock held. The cast assumes the owner is a
        /// ModuleData.
        /// </summary>
        public void UpdateValue(DriveCount value, DateTime timestamp)
        {
            KindredData<DriveCount> updatedValue;
            lock (this)
            {
                updatedValue = GetFullData(value, timestamp);
                LastRead = updatedValue;
            }

            ((ModuleData)Owner).FireDataRead(new DataChangingDatum(updatedValue, this, ResultInfo.GetSuccessResult()));
        }

        /// <summary>
        /// The text, the value and the raw slot all carry the drive count from GetCountAsInt, not
        /// the enum number. For example, Drive_0_2 gives "3" and 3, and Unknown gives "0" and 0.
        /// </summary>
        protected KindredData<DriveCount> GetFullData(DriveCount value, DateTime timestamp)
        {
            int rate = GetCountAsInt(value);
            return new KindredData<DriveCount>(timestamp, value, rate.ToString(), rate, rate);
        }

        /// <summary>
        /// Turns a raw parameter value into the enum by removing the enumStart shift.
        /// </summary>
        public DriveCount GetCountValue(int value)
        {
            return (DriveCount)(value + m_EnumToRateOffset);
        }

        /// <summary>
        /// Inverse of GetCountValue; gives the raw value sent to the parameter on write or config
        /// load.
        /// </summary>
        public int GetEnumValue(DriveCount value)
        {
            return (int)value + m_RateToEnumOffset;
        }

        /// <summary>
        /// Each member names drive 0 up to drive N, so the count is N plus 1. Unknown and any
        /// undefined value give 0.
        /// </summary>
        public static int GetCountAsInt(DriveCount count)
        {
            switch (count)
            {
                case DriveCount.Drive_0:
                    return 1;

                case DriveCount.Drive_0_1:
                    return 2;

                case DriveCount.Drive_0_2:
                    return 3;

                case DriveCount.Drive_0_3:
                    return 4;

                case DriveCount.Drive_0_4:
                    return 5;

                case DriveCount.Unknown:
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of GetCountAsInt for 1 to 5; any other number, including 0, gives Unknown.
        /// </summary>
        public static DriveCount GetCountFromValueInt(int nCount)
        {
            switch (nCount)
            {
                case 1:
                    return DriveCount.Drive_0;

                case 2:
                    return DriveCount.Drive_0_1;

                case 3:
                    return DriveCount.Drive_0_2;

                case 4:
                    return DriveCount.Drive_0_3;

                case 5:
                    return DriveCount.Drive_0_4;

                default:
                    return DriveCount.Unknown;
            }
        }

        #region IDsiCommDriveCount Members

        public IDsiModuleData Owner
        {
            get { return m_owner; }
        }

        public KindredData<DriveCount> LastRead { get; private set; }

        public KindredData<DriveCount> GetFullValue(DriveCount value)
        {
            return GetFullData(value, DateTime.UtcNow);
        }

        /// <summary>
        /// Scans ports 4 down to 0 and stops at the highest one holding a drive, so gaps below it
        /// still count. A drive on port 2 with ports 3 and 4 empty gives Drive_0_2. If no port
        /// holds a drive, nCount ends at -1 and the default branch also returns Drive_0.
        /// </summary>
        public DriveCount GetDriveCountForCurrentPorts()
        {
            int nCount = 4;

            while (nCount >= 0)
            {
                // Assume all the RS-232 ports indicate actual drives
                Module port = Owner.Node.GetPort(nCount);

                if (port.IsNotNull() && Owner.Node.IsDrive(port.ModuleID))
                {
                    break;
                }
                nCount--;
            }

            switch (nCount)
            {
                case 4:
                    return DriveCount.Drive_0_4;
                case 3:
                    return DriveCount.Drive_0_3;
                case 2:
                    return DriveCount.Drive_0_2;
                case 1:
                    return DriveCount.Drive_0_1;
                default:
                    return DriveCount.Drive_0;
            }
        }

        #endregion

        #region IReadableValue<DriveCount> Members

        /// <summary>
        /// The caller's token and callback are wrapped in an UpdateToken, so ReadCallback can
        /// unwrap them after converting the raw reply.
        /// </summary>
        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DriveCount>> callback)
        {
            Parameter.InternalValue.BeginRead(priority,
                          new UpdateToken<DriveCount>(userToken, callback),
                          ReadCallback);
        }

        public ResponseMessage<KindredData<DriveCount>> SynchronousRead(MessagePriority priority)
        {
            ResponseMessage<KindredData<DsiInternalValue>> response = Parameter.InternalValue.SynchronousRead(priority);
            return InterpretResponse(response);
        }

        /// <summary>
        /// Puts back the caller's own token before calling back; the callback is optional.
        /// </summary>
        private void ReadCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            ResponseMessage<KindredData<DriveCount>> result = InterpretResponse(response);

            UpdateToken<DriveCount> updateToken = (UpdateToken<DriveCount>)response.UserToken;
            result.UserToken = updateToken.UserToken;

            if (updateToken.Callback.IsNotNull())
            {
                updateToken.Callback(result);
            }
        }

        /// <summary>
        /// On failure the data stays null, but the result info and receive time still pass through
        /// to the caller.
        /// </summary>
        private ResponseMessage<KindredData<DriveCount>> InterpretResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<DriveCount> data = null;

            if (response.ResultInfo.IsSuccess)
            {
                DriveCount entry = GetCountValue(response.ResponseData.Value_Data.Value);

                // Create the true timestamp
                data = GetFullData(entry, response.ReceiveTimeStamp);
            }
            return new ResponseMessage<KindredData<DriveCount>>(response.UserToken, response.ResultInfo, data, response.ReceiveTimeStamp);
        }

        KindredData IChangingValue.LastRead
        {
            get { return LastRead; }
        }

        public IEventSource EventSource
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Adapts the non-generic callback to the typed one. A null callback stays null, so the
        /// read still runs with no notification.
        /// </summary>
        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            BeginRead(priority,
                      userToken,
                      callback.IsNull() ? null : new Response<KindredData<DriveCount>>(r => callback(r)));
        }

        #endregion

        #region IReadableValue Members

        public CanWorkResult CanRead()
        {
            return Parameter.InternalValue.CanRead();
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        #endregion

        #region IWritableValue<DriveCount> Members

        /// <summary>
        /// The enum is converted to its raw value and typed with the parameter's descriptor before
        /// writing. The reply is decoded in WriteCallback.
        /// </summary>
        public void BeginWrite(DriveCount data, MessagePriority priority, object userToken, Response<KindredData<DriveCount>> callback)
        {
            DsiInternalValue value = new DsiInternalValue(GetEnumValue(data),
                                                          Parameter.Descriptor.ParameterType);

            Parameter.InternalValue.BeginWrite(value,
                           priority,
                           new UpdateToken<DriveCount>(userToken, callback),
                           WriteCallback);
        }

        public CanWorkResult CanWrite()
        {
            return Parameter.InternalValue.CanWrite();
        }

        /// <summary>
        /// When Unknown is stored and LoadAllData is not set, the parameter is reset first and its
        /// reset value is used instead. The reset must come before reading LastRead, or the old
        /// value would be reused. After the parameter is loaded, UpdateValue refreshes LastRead and
        /// raises the data-read event.
        /// </summary>
        public void LoadConfigData(DriveCount data, DateTime utcTimeStamp, LoadConfigOptions options)
        {
            if ((data == DriveCount.Unknown) && !options.HasBit(LoadConfigOptions.LoadAllData))
            {
                ((DsiParameterItem)Parameter).ResetInternalValues(utcTimeStamp);
                data = GetCountValue(Parameter.InternalValue.LastRead.Value_Data.Value);
            }

            ((DsiParameterItem)Parameter).LoadConfigData(new DsiParameterItemConfigDataV2
                                                {
                                                    Value = (ushort)GetEnumValue(data)
                                                },
                                                utcTimeStamp,
                                                options);
            
            UpdateValue(data, utcTimeStamp);
        }

        public ResponseMessage<KindredData<DriveCount>> SynchronousWrite(DriveCount data, MessagePriority priority)
        {
            DsiInternalValue value = new DsiInternalValue(GetEnumValue(data),
                                                          Parameter.Descriptor.ParameterType);

            ResponseMessage<KindredData<DsiInternalValue>> response = Parameter.InternalValue.SynchronousWrite(value, priority);
            return InterpretWriteResponse(response);
        }

        /// <summary>
        /// Mirrors ReadCallback, so write callers get their own token back.
        /// </summary>
        private void WriteCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            ResponseMessage<KindredData<DriveCount>> result = InterpretWriteResponse(response);

            UpdateToken<DriveCount> updateToken = (UpdateToken<DriveCount>)response.UserToken;
            result.UserToken = updateToken.UserToken;

            if (updateToken.Callback.IsNotNull())
            {
                updateToken.Callback(result);
            }
        }

        /// <summary>
        /// The data returned is whatever raw value the write reply carries, turned back into the
        /// enum.
        /// </summary>
        private ResponseMessage<KindredData<DriveCount>> InterpretWriteResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<DriveCount> data = null;

            if (response.ResultInfo.IsSuccess)
            {
                DriveCount entry = GetCountValue(response.ResponseData.Value_Data.Value);

                // Create the true timestamp
                data = GetFullData(entry, response.ReceiveTimeStamp);
            }
            return new ResponseMessage<KindredData<DriveCount>>(response.UserToken, response.ResultInfo, data, response.ReceiveTimeStamp);
        }

        #endregion

        #region ITextValueEntry<DriveCount> Members

        /// <summary>
        /// Parsing tries an enum member name first; Enum.Parse throws on names it does not know,
        /// which the catch absorbs. Unknown and undefined results fall through to the numeric
        /// attempt. A null or empty string fails both attempts and returns the parse error.
        /// </summary>
        public ResultInfo TryParse(String strData, out KindredData<DriveCount> data)
        {
            // Default error
            data = null;

            // First, test the number to see if it is a text entry
            try
            {
                DriveCount n = (DriveCount)Enum.Parse(typeof(DriveCount), strData);
                if ((n != DriveCount.Unknown) && Enum.IsDefined(typeof(DriveCount), n))
                {
                    data = GetFullData(n, DateTime.UtcNow);
                    return ResultInfo.GetSuccessResult();
                }
            }
            catch
            {
                // it's not a text entry
            }

            // try as a value
            int count;
            // Numbers are read as drive counts 1 to 5, the same mapping as GetCountFromValueInt.
            // Any other number leaves Unknown and drops to the error.
            if (int.TryParse(strData, out count))
            {
                DriveCount entry = DriveCount.Unknown;
                switch (count)
                {
                    case 1:
                        entry = DriveCount.Drive_0;
                        break;
                    case 2:
                        entry = DriveCount.Drive_0_1;
                        break;
                    case 3:
                        entry = DriveCount.Drive_0_2;
                        break;
                    case 4:
                        entry = DriveCount.Drive_0_3;
                        break;
                    case 5:
                        entry = DriveCount.Drive_0_4;
                        break;
                }

                // if this is a valid
                if (entry != DriveCount.Unknown)
                {
                    data = GetFullData(entry, DateTime.UtcNow);
                    return ResultInfo.GetSuccessResult();
                }
            }
            
            // we can't parse it at all
            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(),
                                                           Resources.UnableToParse));
        }

        /// <summary>
        /// Unknown counts as invalid even though it is a defined member, matching TryParse, which
        /// never yields it.
        /// </summary>
        public ValidateResponse<DriveCount> Validate(DriveCount data)
        {
            if (!Enum.IsDefined(typeof(DriveCount), data) || (data == DriveCount.Unknown))
            {
                return new ValidateResponse<DriveCount>(new ValidateResultInfo(ValidateResult.InvalidData,
                                                                               new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty)));
            }
            return new ValidateResponse<DriveCount>(data);
        }

        #endregion
    }
}
