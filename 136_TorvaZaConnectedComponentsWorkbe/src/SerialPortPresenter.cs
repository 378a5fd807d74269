/*
 * Presents one serial port configuration object from the device data model as a set of property
 * descriptors. Values are read through GetRawValue and edits are written back through ChangeValue.
 * Callers reach a presenter through GetInstance. The embedded channel maps to one lazily built
 * static presenter, which is dropped and disposed whenever the device info raises
 * ConfigurationRefreshing. Other channels are converted to a slot and looked up among the
 * presenters that slot already has. The constructor turns its slot into a channel instance, which
 * looks up the serial port object. Driver sub-presenters are built on demand and picked by the
 * object's current driver.
 */
using System;
using System.Diagnostics;
using System.Linq;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Built per slot by the base presenter machinery, or with slot -1 for the embedded port; the
    /// slot fixes which serial port object instance this presenter edits.
    /// </summary>
    public class SerialPortPresenter : UPModulePresenter
    {
        /// <summary>
        /// Runs once, before the type is first used, so the refresh handler is attached before any
        /// embedded presenter can exist.
        /// </summary>
        static SerialPortPresenter()
        {
            DeviceInfo.Instance.ConfigurationRefreshing += DeviceInfo_ConfigurationRefreshing;
        }

        /// <summary>
        /// Built on first access after each reset; passing slot -1 makes the constructor bind it to
        /// the embedded serial channel.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static SerialPortPresenter EmbeddedSerialPortPresenter
        {
            get
            {
                if (embeddedSerialPortPresenter == null)
                {
                    embeddedSerialPortPresenter = new SerialPortPresenter(-1);
                }

                return embeddedSerialPortPresenter;
            }
        }

        /// <summary>
        /// Copies the field and clears it before disposing, so any access from here on builds a
        /// fresh presenter instead of handing out the disposed one; if none was built yet this does
        /// nothing.
        /// </summary>
        private static void DeviceInfo_ConfigurationRefreshing(object sender, EventArgs e)
        {
            SerialPortPresenter presenter = embeddedSerialPortPresenter;
            embeddedSerialPortPresenter = null;
            if (presenter != null)
            {
                presenter.Dispose();
            }
        }

        /// <summary>
        /// Has three outcomes: the embedded channel gets the shared static presenter, a valid
        /// plug-in channel is converted to its slot and yields the first SerialPortPresenter there
        /// (null if the slot has none), and any other instance number throws.
        /// </summary>
        public static SerialPortPresenter GetInstance(ushort instance)
        {
            SerialPortPresenter presenter = null;
            if (instance == PPICDConstants.COMMSChannelID_EMBD_SERIAL_1)
            {
                presenter = EmbeddedSerialPortPresenter;
            }
            else if (PPICDConstants.IsValidUPCommsChannel(instance))
            {
                int slot = PPICDConstants.COMMSChannel2UPSlot(instance);
                presenter = GetUPModulePresenters(slot).OfType<SerialPortPresenter>().FirstOrDefault();
            }
            else
            {
                throw new ArgumentOutOfRangeException(string.Format("Serial port instance '{0}' not supported.", instance));
            }

            return presenter;
        }
        #region Prop

        /// <summary>
        /// The constructor creates each descriptor and adds it to SupportedProperties; GetRawValue
        /// and ChangeValue tell them apart by reference, so these instances must not be replaced.
        /// </summary>
        public PropDescriptor<SerialPortObject.eComDriver> DriverProp { get; private set; }
        /// <summary>
        /// Has no caption or range; its value is the driver sub-presenter matching the current
        /// driver, and it is refreshed whenever DriverProp changes.
        /// </summary>
        public PropDescriptor<DriverPresenterBase> DriverPresenterProp { get; private set; }
        public PropDescriptor<uint> BaudRateProp { get; private set; }
        public PropDescriptor<SerialPortObject.eParity> ParityProp { get; private set; }
        public PropDescriptor<SerialPortObject.eControlLine> ControlLineProp { get; private set; }
        public PropDescriptor<SerialPortObject.eDataBits> DataBitsProp { get; private set; }
        public PropDescriptor<SerialPortObject.eStopBits> StopBitsProp { get; private set; }
        public PropDescriptor<ushort> RtsOffDelayProp { get; private set; }
        public PropDescriptor<ushort> RtsSendDelayProp { get; private set; }

        public override string PresenterTitle
        {
            get { return PresentationAndUIRes.PresentationAndUISerialPortCaption; }
        }

        /// <summary>
        /// Built once per presenter and then cached, so switching drivers away and back reuses the
        /// same sub-presenter; Instance is only assigned in the constructor, so the channel it was
        /// built with stays correct.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ModbusDriverPresenter ModbusPresenter
        {
            get
            {
                if (modbusPresenter == null)
                {
                    modbusPresenter = new ModbusDriverPresenter(Instance);
                }

                return modbusPresenter;
            }
        }

        /// <summary>
        /// Built on first use and cached, bound to this presenter's channel instance like the
        /// Modbus one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DF1DriverPresenter DF1Presenter
        {
            get
            {
                if (df1Presenter == null)
                {
                    df1Presenter = new DF1DriverPresenter(Instance);
                }

                return df1Presenter;
            }
        }

        /// <summary>
        /// Built on first use and cached, bound to this presenter's channel instance like the other
        /// driver presenters.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ASCIIDriverPresenter ASCIIPresenter
        {
            get
            {
                if (asciiPresenter == null)
                {
                    asciiPresenter = new ASCIIDriverPresenter(Instance);
                }

                return asciiPresenter;
            }
        }

        /// <summary>
        /// Reading this builds the matching sub-presenter on first use. It yields null when no
        /// serial port object was found, or when the driver is one with no case here, such as
        /// Shutdown.
        /// </summary>
        public DriverPresenterBase CurrentDriverPresenter
        {
            get
            {
                DriverPresenterBase driverPresenter = null;
                if (SerialPortObject != null)
                {
                    switch (SerialPortObject.ComDriver)
                    {
                        case SerialPortObject.eComDriver.DF1:
                            driverPresenter = DF1Presenter;
                            break;

                        case SerialPortObject.eComDriver.Modbus:
                            driverPresenter = ModbusPresenter;
                            break;

                        case SerialPortObject.eComDriver.ASCII:
                            driverPresenter = ASCIIPresenter;
                            break;
                    }
                }

                return driverPresenter;
            }
        }
        #endregion Prop

        #region Private Members

        /// <summary>
        /// EmbeddedSerialPortPresenter
        /// </summary>
        private static SerialPortPresenter embeddedSerialPortPresenter;

        /// <summary>
        /// Driver sub-presenters, null until the matching property above first needs them.
        /// </summary>
        private ModbusDriverPresenter modbusPresenter;
        private DF1DriverPresenter df1Presenter;
        private ASCIIDriverPresenter asciiPresenter;

        /// <summary>
        /// The instance of the CIP object in PPICD data model we are bridging.
        /// </summary>
        private ushort instance = 65535;

        /// <summary>
        /// The setter skips a value equal to the current one, so assigning the initial 65535
        /// performs no lookup. Otherwise it looks up the serial port object with that instance
        /// number; the as cast leaves null when nothing suitable is found.
        /// </summary>
        private ushort Instance
        {
            get
            {
                return instance;
            }
            set
            {
                if (value == instance)
                {
                    return;
                }

                instance = value;
                SerialPortObject = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, instance) as SerialPortObject;
            }
        }

        private SerialPortObject serialPortObject;

        /// <summary>
        /// The setter raises OnDataRefreshed only when the reference actually changes, so a
        /// repeated lookup that returns the same object, or null after null, triggers no refresh.
        /// </summary>
        protected SerialPortObject SerialPortObject
        {
            get
            {
                return serialPortObject;
            }
            private set
            {
                if (!object.ReferenceEquals(value, serialPortObject))
                {
                    serialPortObject = value;
                    OnDataRefreshed(EventArgs.Empty);
                }
            }
        }
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Instance is assigned first so SerialPortObject is already looked up when the data and
        /// stop bit defaults are read below. Slot -1 means the embedded channel; any other slot is
        /// cast to ushort, so for example -2 would become 65534 before conversion.
        /// </summary>
        internal SerialPortPresenter(int slot)
            : base(slot)
        {
            Instance = slot == -1 ? PPICDConstants.COMMSChannelID_EMBD_SERIAL_1 : PPICDConstants.UPSlot2COMMSChannel((ushort)slot);

            // The mapped range pairs each driver enum value with its localized display text; the
            // other enum descriptors below follow the same pattern.
            DriverProp = new PropDescriptor<SerialPortObject.eComDriver>(this)
            {
                Text = PresentationAndUIRes.SerialPortDriverCaption,
                ValueRangeType = RangeType.Mapped
            };

            DriverProp.SetMappedValueRange(
                SerialPortObject.eComDriver.ASCII, PresentationAndUIRes.SerialPortEComDriverASCIIRangeValue,
                SerialPortObject.eComDriver.DF1, PresentationAndUIRes.SerialPortEComDriverDF1RangeValue,
                SerialPortObject.eComDriver.Modbus, PresentationAndUIRes.SerialPortEComDriverModbusRtuRangeValue,
                SerialPortObject.eComDriver.Shutdown, PresentationAndUIRes.SerialPortEComDriverShutdownRangeValue);

            SupportedProperties.Add(DriverProp);

            DriverPresenterProp = new PropDescriptor<DriverPresenterBase>(this);
            SupportedProperties.Add(DriverPresenterProp);

            // Unlike the enum descriptors, baud rate takes its mapped range as one ready-made raw
            // value set instead of through SetMappedValueRange pairs.
            BaudRateProp = new PropDescriptor<uint>(this)
            {
                Text = PresentationAndUIRes.SerialPortBaudRateCaption,
                ValueRangeType = RangeType.Mapped,
                RawValueRange = SerialPortObject.eBaudRate
            };
            SupportedProperties.Add(BaudRateProp);

            ParityProp = new PropDescriptor<SerialPortObject.eParity>(this)
            {
                Text = PresentationAndUIRes.SerialPortParityCaption,
                ValueRangeType = RangeType.Mapped
            };

            ParityProp.SetMappedValueRange(
                SerialPortObject.eParity.None, PresentationAndUIRes.SerialPortEParityNoneRangeValue,
                SerialPortObject.eParity.Odd, PresentationAndUIRes.SerialPortEParityOddRangeValue,
                SerialPortObject.eParity.Even, PresentationAndUIRes.SerialPortEParityEvenRangeValue);

            SupportedProperties.Add(ParityProp);

            ControlLineProp = new PropDescriptor<SerialPortObject.eControlLine>(this)
            {
                Text = PresentationAndUIRes.SerialPortControlLineCaption,
                ValueRangeType = RangeType.Mapped
            };

            ControlLineProp.SetMappedValueRange(
                SerialPortObject.eControlLine.FullDuplex, PresentationAndUIRes.SerialPortEControlLineFullDuplexRangeValue,
                SerialPortObject.eControlLine.HalfDuplex, PresentationAndUIRes.SerialPortEControlLineHalfDuplexRangeValue,
                SerialPortObject.eControlLine.NoHandshake, PresentationAndUIRes.SerialPortEControlLineNoHandshakeRangeValue);

            SupportedProperties.Add(ControlLineProp);

            DataBitsProp = new PropDescriptor<SerialPortObject.eDataBits>(this)
            {
                Text = PresentationAndUIRes.SerialPortDataBitsCaption,
                ValueRangeType = RangeType.Mapped
            };
            // The default comes from the object's current setting only when an object was found;
            // otherwise no default is set.
            if (SerialPortObject != null)
            {
                DataBitsProp.RawDefaultValue = SerialPortObject.DataBits;
            }

            DataBitsProp.SetMappedValueRange(
                SerialPortObject.eDataBits.eDataBits7, PresentationAndUIRes.SerialPortEDataBitsAsciiRangeValue,
                SerialPortObject.eDataBits.eDataBits8, PresentationAndUIRes.SerialPortEDataBits8BitRangeValue);

            SupportedProperties.Add(DataBitsProp);

            StopBitsProp = new PropDescriptor<SerialPortObject.eStopBits>(this)
            {
                Text = PresentationAndUIRes.SerialPortStopBitsCaption,
                ValueRangeType = RangeType.Mapped
            };
            // Same rule as data bits: a default is taken only from an existing serial port object.
            if (SerialPortObject != null)
            {
                StopBitsProp.RawDefaultValue = SerialPortObject.StopBits;
            }

            StopBitsProp.SetMappedValueRange(
                SerialPortObject.eStopBits.eStopBits1, PresentationAndUIRes.SerialPortEStopBits1StopBitRangeValue,
                SerialPortObject.eStopBits.eStopBits2, PresentationAndUIRes.SerialPortEStopBitsAsciiRangeValue);

            SupportedProperties.Add(StopBitsProp);

            // Both RTS delay descriptors use hexadecimal display, and their raw value bounds come
            // from the shared constants.
            RtsOffDelayProp = new PropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.SerialPortRtsOffDelayCaption,
                ValueRangeType = RangeType.Hex,
                RawValueRange = PPICDConstants.RtsOffBounds
            };

            SupportedProperties.Add(RtsOffDelayProp);

            RtsSendDelayProp = new PropDescriptor<ushort>(this)
            {
                Text = PresentationAndUIRes.SerialPortRtsSendDelayCaption,
                ValueRangeType = RangeType.Hex,
                RawValueRange = PPICDConstants.RtsSendDelayBounds
            };

            SupportedProperties.Add(RtsSendDelayProp);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// After the base reload, repeats the instance lookup so a replaced configuration object is
        /// picked up; via the setter this raises a refresh only if a different object came back.
        /// </summary>
        protected override void GetConfigObjects()
        {
            base.GetConfigObjects();
            SerialPortObject = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, Instance) as SerialPortObject;
        }

        /// <summary>
        /// Matches the descriptor by reference. The base is consulted when there is no object, when
        /// the descriptor is not one of these, or when the value is null. Enum and number values
        /// are boxed and never null, so in practice the null fallback comes from
        /// DriverPresenterProp under a driver with no sub-presenter.
        /// </summary>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            object rawValue = null;

            if (SerialPortObject != null)
            {
                if (propDesc == DriverProp)
                {
                    rawValue = SerialPortObject.ComDriver;
                }
                else if (propDesc == DriverPresenterProp)
                {
                    rawValue = CurrentDriverPresenter;
                }
                else if (propDesc == BaudRateProp)
                {
                    rawValue = SerialPortObject.BaudRate;
                }
                else if (propDesc == ParityProp)
                {
                    rawValue = SerialPortObject.Parity;
                }
                else if (propDesc == ControlLineProp)
                {
                    rawValue = SerialPortObject.ControlLine;
                }
                else if (propDesc == DataBitsProp)
                {
                    rawValue = SerialPortObject.DataBits;
                }
                else if (propDesc == StopBitsProp)
                {
                    rawValue = SerialPortObject.StopBits;
                }
                else if (propDesc == RtsOffDelayProp)
                {
                    rawValue = SerialPortObject.RTSOffDelay;
                }
                else if (propDesc == RtsSendDelayProp)
                {
                    rawValue = SerialPortObject.RTSSendDelay;
                }
            }

            if (rawValue == null)
            {
                rawValue = base.GetRawValue(propDesc);
            }

            return rawValue;
        }

        /// <summary>
        /// Assumes SerialPortObject is present, because every matched branch writes to it directly.
        /// Each cast unboxes to the exact type: a boxed int sent for BaudRateProp throws
        /// InvalidCastException rather than converting to uint. Every value, matched or not, is
        /// passed on to the base afterwards.
        /// </summary>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            Utility.VerifyParamNotNull(value, "value");

            // After the driver is written, a second value carrying the new sub-presenter is sent
            // through ChangeValue. That inner call matches no branch and goes straight to the
            // base, so the base sees the DriverPresenterProp change before it sees this DriverProp
            // change.
            if (value.PropDesc == DriverProp)
            {
                SerialPortObject.ComDriver = (SerialPortObject.eComDriver)value.Value;
                ChangedCIPObject = SerialPortObject;
                IdentifiedValue idValue = new IdentifiedValue(DriverPresenterProp, CurrentDriverPresenter);
                ChangeValue(idValue, this);
            }
            else if (value.PropDesc == BaudRateProp)
            {
                // Setting ChangedCIPObject in each branch tells the base which object was edited;
                // unmatched descriptors leave it untouched.
                SerialPortObject.BaudRate = (uint)value.Value;
                ChangedCIPObject = SerialPortObject;
            }
            else if (value.PropDesc == ParityProp)
            {
                SerialPortObject.Parity = (SerialPortObject.eParity)value.Value;
                ChangedCIPObject = SerialPortObject;
            }
            else if (value.PropDesc == ControlLineProp)
            {
                SerialPortObject.ControlLine = (SerialPortObject.eControlLine)value.Value;
                ChangedCIPObject = SerialPortObject;
            }
            else if (value.PropDesc == DataBitsProp)
            {
                SerialPortObject.DataBits = (SerialPortObject.eDataBits)value.Value;
                ChangedCIPObject = SerialPortObject;
            }
            else if (value.PropDesc == StopBitsProp)
            {
                SerialPortObject.StopBits = (SerialPortObject.eStopBits)value.Value;
                ChangedCIPObject = SerialPortObject;
            }
            else if (value.PropDesc == RtsOffDelayProp)
            {
                SerialPortObject.RTSOffDelay = (ushort)value.Value;
                ChangedCIPObject = SerialPortObject;
            }
            else if (value.PropDesc == RtsSendDelayProp)
            {
                SerialPortObject.RTSSendDelay = (ushort)value.Value;
                ChangedCIPObject = SerialPortObject;
            }

            base.ChangeValue(value, initiator);
        }

        /// <summary>
        /// Requires a serial port object; without one this throws NullReferenceException instead of
        /// returning false.
        /// </summary>
        public bool IsNoHandshake
        {
            get
            {
                return SerialPortObject.ControlLine == SerialPortObject.eControlLine.NoHandshake;
            }
        }
        /// <summary>
        /// Without a serial port object this does nothing; otherwise the object recalculates its
        /// own baud rate.
        /// </summary>
        public void UpdateBaudRate()
        {
            if(null != SerialPortObject)
            {
                SerialPortObject.UpdateBaudRate();
            }
        }
        #endregion Methods
    }
}
