/*
 * Represents one timer instance on a DPI device and two data holders that describe a timer. A
 * DpiTimer is created by its owning DpiTime and at once builds its value, descriptor and clock-bit
 * objects, each bound back to this timer. Initialize then fills the timer's text and type either
 * from add-in definition data or from device reads. The remaining methods move text and type in
 * and out of saved definition and language data, and seed timer values while offline. DpiTimerData
 * and DpiTimerDescriptorData carry timer text, value and descriptor with value-based equality and
 * hashing.
 */
using System.Diagnostics;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Time;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
    public class DpiTimer : IDpiTimer
    {
        #region Declarations

        /// <summary>
        /// Parent time object that supplies the port, translator, virtual-device flag and device
        /// info used by this timer's reads; child objects reach it through this field.
        /// </summary>
        internal DpiTime m_owner;

        private DpiTimerValue m_timerValue;
        private DpiTimerDescriptorBits m_descriptorBits;
        private DpiClockStatusBits m_clockStatusBits;
        private DpiClockOptionsBits m_clockOptionsBits;
        private DpiClockOptionsEnableBits m_clockOptionsEnableBits;

        /// <summary>
        /// Held while LoadLanguageData sets both text properties together.
        /// </summary>
        private readonly object m_lockObject = new object();

        #endregion

        public DpiTimer()
        {
        }

        public DpiTimer(DpiTime owner, ushort instance)
        {
            m_owner = owner;
            TimerInstance = instance;
            TimerType = DpiTimerType.Unknown;

            // m_owner must be assigned before these child objects are built, because the
            // DpiTimerDescriptorBits and DpiTimerValue constructors read owner.m_owner for their
            // base class.
            m_timerValue = new DpiTimerValue(this);
            m_descriptorBits = new DpiTimerDescriptorBits(this);
            m_clockStatusBits = new DpiClockStatusBits(this);
            m_clockOptionsBits = new DpiClockOptionsBits(this);
            m_clockOptionsEnableBits = new DpiClockOptionsEnableBits(this);
        }

        /// <summary>
        /// Add-in data wins over the device: if both flags are allowed, only the add-in branch
        /// runs. If neither flag is set, nothing loads and the result is success with didInitFrom
        /// left as Nothing. On any failed device read the error is returned at once, didInitFrom
        /// stays Nothing, and properties set by earlier steps keep their new values.
        /// </summary>
        public ResultInfo Initialize(DpiTimerDefinitionData toLoad, System.Version objectVersion, InitializeFrom canInitFrom, out InitializeFrom didInitFrom)
        {
            didInitFrom = InitializeFrom.Nothing;

            if (canInitFrom.IsBitSetUInt32(InitializeFrom.AddIn))
            {
                // With null definition data the AddIn flag is still reported, but text and type
                // keep their current values.
                if (!toLoad.IsNull())
                {
                    TimerText = "TODO: load text";
                    TimerType = toLoad.Type;
                }

                didInitFrom |= InitializeFrom.AddIn;
            }
            else if (canInitFrom.IsBitSetUInt32(InitializeFrom.Device))
            {
                byte portNumber = m_owner.Port.Number;
                bool isVirtual = m_owner.IsVirtualDevice;

                ResponseMessage<string> response = m_owner.Translator.ReadTimerText(portNumber, isVirtual, TimerInstance, MessagePriority.Low);
                if (!response.ResultInfo.IsSuccess)
                {
                    return response.ResultInfo;
                }
                else
                {
                    TimerText = response.ResponseData;
                }

                ResponseMessage<KindredData<DpiTimerDescriptorOptions>> descriptorResponse = UpdateValue.OpeningRead(m_descriptorBits, MessagePriority.Low);
                if (!descriptorResponse.ResultInfo.IsSuccess)
                {
                    return descriptorResponse.ResultInfo;
                }
                else
                {
                    // SystemTimer is tested first, so a descriptor with both SystemTimer and
                    // RealTimeClock set becomes SystemTime; with neither bit set the timer is
                    // ElapsedTime.
                    if (((DpiTimerDescriptorOptions)TimerDescriptor.LastRead & DpiTimerDescriptorOptions.SystemTimer) == DpiTimerDescriptorOptions.SystemTimer)
                    {
                        TimerType = DpiTimerType.SystemTime;
                    }
                    else if (((DpiTimerDescriptorOptions)TimerDescriptor.LastRead & DpiTimerDescriptorOptions.RealTimeClock) == DpiTimerDescriptorOptions.RealTimeClock)
                    {
                        TimerType = DpiTimerType.RealTimeClock;
                    }
                    else
                    {
                        TimerType = DpiTimerType.ElapsedTime;
                    }
                }

                // The international text read happens only when the device's extended support bits
                // indicate Unicode; otherwise InternationalTimerText is left unchanged.
                if (DpiInterpreter.IsUnicode(m_owner.DeviceInfo.ExtendedSupportBits.LastRead.Value_Data))
                {
                    response = m_owner.Translator.ReadInternationalTimerText(portNumber, isVirtual, TimerInstance, MessagePriority.Low);
                    if (!response.ResultInfo.IsSuccess)
                    {
                        return response.ResultInfo;
                    }
                    else
                    {
                        InternationalTimerText = response.ResponseData;
                    }
                }

                didInitFrom |= InitializeFrom.Device;
            }

            return ResultInfo.GetSuccessResult();
        }

        #region IDpiTimer Members

        public IDpiTime Owner
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }

        public ushort TimerInstance { get; private set; }
        public string TimerText { get; private set; }

        public IDpiTimerValue TimerValue
        {
            [DebuggerStepThrough]
            get { return m_timerValue; }
        }

        public IDpiTimerDescriptor TimerDescriptor
        {
            [DebuggerStepThrough]
            get { return m_descriptorBits; }
        }

        #endregion

        #region IDpiLanguageReadable Members

        public string InternationalTimerText { get; private set; }

        #endregion

        #region IDpiDutyTimer Members

        public IDpiClockStatusBits ClockStatus
        {
            [DebuggerStepThrough]
            get { return m_clockStatusBits; }
        }

        public IDpiClockOptionsBits ClockOptions
        {
            [DebuggerStepThrough]
            get { return m_clockOptionsBits; }
        }

        public IDpiClockOptionsEnableBits ClockEnableOptions
        {
            [DebuggerStepThrough]
            get { return m_clockOptionsEnableBits; }
        }

        #endregion

        public DpiTimerType TimerType { get; private set; }

        /// <summary>
        /// Only the timer type is stored in the definition data; the text is carried separately
        /// through the language data methods.
        /// </summary>
        internal ResultInfo SaveDefinitionData(out DpiTimerDefinitionData defData)
        {
            defData = new DpiTimerDefinitionData()
            {
                Type = TimerType,
            };

            return ResultInfo.GetSuccessResult();
        }

        internal void SaveLanguageData(ref DpiTimerLanguageData langData)
        {
            langData.Text = InternationalTimerText;
        }

        internal void LoadLanguageData(DpiTimerLanguageData itemLangData)
        {
            lock (m_lockObject)
            {
                // Both texts receive the same language string, so TimerText also follows the
                // loaded language.
                TimerText = InternationalTimerText = itemLangData.Text;
            }
        }

        /// <summary>
        /// Goes through DpiTimerValue.SetLastRead, which also marks the owning node dirty when the
        /// value differs.
        /// </summary>
        internal void SetLastRead(DpiTimerValueData timerValue, System.DateTime dateTime)
        {
            (TimerValue as DpiTimerValue).SetLastRead(timerValue, dateTime);
        }

        /// <summary>
        /// Only RealTimeClock and SystemTime timers get a default value stamped with the given
        /// time; ElapsedTime and Unknown timers keep their last read.
        /// </summary>
        internal void OfflineReset(System.DateTime utcTimeStamp)
        {
            switch (TimerType)
            {
                case DpiTimerType.RealTimeClock:
                    SetLastRead(DpiTimerValueData.DefaultRTCTimerValue, utcTimeStamp);
                    break;

                case DpiTimerType.SystemTime:
                    SetLastRead(DpiTimerValueData.DefaultSystemTimerValue, utcTimeStamp);
                    break;
            }
        }
    }

    public class DpiTimerData
    {
        /// <summary>
        /// Null text becomes an empty string so Equals and hashing can compare it, while a null
        /// value or descriptor throws ArgumentNullException.
        /// </summary>
        public DpiTimerData(string text, DpiTimerValueData value, DpiTimerDescriptorData descriptor)
        {
            if (text.IsNull())
            {
                text = string.Empty;
            }

            if (value.IsNull())
            {
                throw new System.ArgumentNullException("value");
            }

            if (descriptor.IsNull())
            {
                throw new System.ArgumentNullException("descriptor");
            }

            Text = text;
            Value = value;
            Descriptor = descriptor;
        }

        public string Text { get; private set; }

        public DpiTimerValueData Value { get; private set; }

        public DpiTimerDescriptorData Descriptor { get; private set; }

        #region Object Overrides

        public override bool Equals(object obj)
        {
            DpiTimerData other = obj as DpiTimerData;
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Equal when other is a DpiTimerData whose text, value and descriptor all match; a
            // null or different-type obj gives false.
            return other.IsNotNull() && Text == other.Text && Value.Equals(other.Value) && Descriptor.Equals(other.Descriptor);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal instances hash alike.
            return IntHashAlgorithm.GetHashCode(Text, Value, Descriptor);
        }

        #endregion
    }

    public class DpiTimerDescriptorData
    {
        public DpiTimerDescriptorData(DpiTimerType type, bool valid)
        {
            Type = type;
            ValidData = valid;
        }

        public DpiTimerType Type { get; internal set; }

        public bool ValidData { get; internal set; }

        #region Object Overrides

        public override bool Equals(object obj)
        {
            DpiTimerDescriptorData other = obj as DpiTimerDescriptorData;
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Equal when both the timer type and the valid-data flag match.
            return other.IsNotNull() && Type == other.Type && ValidData == other.ValidData;
        }

        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(Type, ValidData);
        }

        #endregion
    }
}
