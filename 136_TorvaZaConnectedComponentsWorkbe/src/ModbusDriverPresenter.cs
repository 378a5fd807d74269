/*
 * Exposes the settings of a Modbus serial link driver as property descriptors for a configuration
 * view, and reads and writes them through the driver object the base class supplies. The
 * constructor builds eight descriptors, gives each a caption, range type and range, and registers
 * it in SupportedProperties. GetRawValue maps a descriptor to the matching field of the
 * ModbusSerialLinkObject and falls back to the base class when nothing matched. ChangeValue writes
 * the cast value into that same field, records the driver as the changed object, then hands the
 * value on to the base class. Read-only helpers answer role, unit-address validity and media
 * questions from the same driver object.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Represent the presenter of the Modbus driver under device configuration in tree view.
    /// </summary>
    public class ModbusDriverPresenter : DriverPresenterBase
    {
        #region Constructor

        /// <summary>
        /// The instance number is passed straight to DriverPresenterBase. Every descriptor is
        /// created with this presenter as its owner, so GetRawValue and ChangeValue below can match
        /// them by reference.
        /// </summary>
        public ModbusDriverPresenter(ushort instance)
            : base(instance)
        {
            #region Initialize the key properties of the Modbus driver

            // Initialize the Unit Address property
            UnitAddressProp = new PropDescriptor<byte>(this);
            UnitAddressProp.Text = PresentationAndUIRes.ModbusDriverUnitAddressCaption;
            // An Arbitrary range with RawValueRange bounds the value numerically rather than
            // listing choices. The descriptor type is byte, so the bounds apply within 0 to 255.
            UnitAddressProp.ValueRangeType = RangeType.Arbitrary;
            UnitAddressProp.RawValueRange = PPICDConstants.MBUnitAddressBounds;
            SupportedProperties.Add(UnitAddressProp);

            // Initialize the Modbus Role property
            ModbusRoleProp = new PropDescriptor<ModbusSerialLinkObject.eModbusRole>(this);
            ModbusRoleProp.Text = PresentationAndUIRes.ModbusDriverModbusRoleCaption;
            ModbusRoleProp.ValueRangeType = RangeType.Enumerated;
            // The array alternates an enum value with its display string, giving three pairs here:
            // master, slave and hybrid.
            ModbusRoleProp.SetMappedValueRange(new object[]
            {
                ModbusSerialLinkObject.eModbusRole.ModbusMaster, PresentationAndUIRes.ModbusDriverEModbusRoleModbusMasterRangeValue,
                ModbusSerialLinkObject.eModbusRole.ModbusSlave, PresentationAndUIRes.ModbusDriverEModbusRoleModbusSlaveRangeValue,
                ModbusSerialLinkObject.eModbusRole.Hybrid, PresentationAndUIRes.ModbusDriverEModbusRoleHybridModeRangeValue
            });
            SupportedProperties.Add(ModbusRoleProp);

            // Initialize the Response Timer property
            ResponseTimerProp = new PropDescriptor<uint>(this);
            ResponseTimerProp.Text = PresentationAndUIRes.ModbusDriverResponseTimerCaption;
            // Only Response Timer and Broadcast Pause get a RawDefaultValue here. The other timing
            // descriptors are left without one.
            ResponseTimerProp.RawDefaultValue = PPICDConstants.MBResponseTimerDefault;
            ResponseTimerProp.ValueRangeType = RangeType.Arbitrary;
            // All four uint timing descriptors share the same MBUDINTBounds range.
            ResponseTimerProp.RawValueRange = PPICDConstants.MBUDINTBounds;
            SupportedProperties.Add(ResponseTimerProp);

            // Initialize the Broadcast Pause property
            BroadcastPauseProp = new PropDescriptor<uint>(this);
            BroadcastPauseProp.Text = PresentationAndUIRes.ModbusDriverBroadcastPauseCaption;
            BroadcastPauseProp.RawDefaultValue = PPICDConstants.MBBroadcastPauseDefault;
            BroadcastPauseProp.ValueRangeType = RangeType.Arbitrary;
            BroadcastPauseProp.RawValueRange = PPICDConstants.MBUDINTBounds;
            SupportedProperties.Add(BroadcastPauseProp);

            // Initialize the Inter Char Timeout property
            InterCharTimeoutProp = new PropDescriptor<uint>(this);
            InterCharTimeoutProp.Text = PresentationAndUIRes.ModbusDriverInterCharTimeoutCaption;
            InterCharTimeoutProp.ValueRangeType = RangeType.Arbitrary;
            InterCharTimeoutProp.RawValueRange = PPICDConstants.MBUDINTBounds;
            SupportedProperties.Add(InterCharTimeoutProp);

            // Initialize the RTS Pre Delay property
            RtsPreDelayProp = new PropDescriptor<uint>(this);
            RtsPreDelayProp.Text = PresentationAndUIRes.ModbusDriverRtsPreDelayCaption;
            RtsPreDelayProp.ValueRangeType = RangeType.Arbitrary;
            RtsPreDelayProp.RawValueRange = PPICDConstants.MBUDINTBounds;
            SupportedProperties.Add(RtsPreDelayProp);

            // Initialize the RTS Post Delay property
            RtsPostDelayProp = new PropDescriptor<uint>(this);
            RtsPostDelayProp.Text = PresentationAndUIRes.ModbusDriverRtsPostDelayCaption;
            RtsPostDelayProp.ValueRangeType = RangeType.Arbitrary;
            RtsPostDelayProp.RawValueRange = PPICDConstants.MBUDINTBounds;
            SupportedProperties.Add(RtsPostDelayProp);

            // Initialize the Media property
            MediaProp = new PropDescriptor<ModbusSerialLinkObject.eMedia>(this);
            MediaProp.Text = PresentationAndUIRes.ModbusDriverMediaCaption;
            MediaProp.ValueRangeType = RangeType.Enumerated;
            // Same flat value/caption pairing as the role range, offering three media choices.
            MediaProp.SetMappedValueRange(new object[]
            {
                ModbusSerialLinkObject.eMedia.RS232_3Wire, PresentationAndUIRes.ModbusDriverMediaRS2323WireRangeValue,
                ModbusSerialLinkObject.eMedia.RS232_RTS_CTS, PresentationAndUIRes.ModbusDriverRS232RtsCtsRangeValue,
                ModbusSerialLinkObject.eMedia.RS485_3Wire, PresentationAndUIRes.ModbusDriverRS4853WireRangeValue
            });
            SupportedProperties.Add(MediaProp);
            #endregion
        }

        #endregion

        #region Property

        /// <summary>
        /// The Unit Address property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<byte> UnitAddressProp { get; private set; }

        /// <summary>
        /// The Modbus Role property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<ModbusSerialLinkObject.eModbusRole> ModbusRoleProp { get; private set; }

        /// <summary>
        /// The Response Timer property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<uint> ResponseTimerProp { get; private set; }

        /// <summary>
        /// The Broadcast Pause property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<uint> BroadcastPauseProp { get; private set; }

        /// <summary>
        /// The Inter-Char Timeout property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<uint> InterCharTimeoutProp { get; private set; }

        /// <summary>
        /// The RTS Pre-Delay property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<uint> RtsPreDelayProp { get; private set; }

        /// <summary>
        /// The RTS Post-Delay property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<uint> RtsPostDelayProp { get; private set; }

        /// <summary>
        /// The Media property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<ModbusSerialLinkObject.eMedia> MediaProp { get; private set; }

        /// <summary>
        /// Whether the Modbus driver is Master or not.
        /// </summary>
        /// <value><c>true</c> means Modbus role is Modbus Master, otherwise <c>false</c>.</value>
        public bool IsModbusMaster
        {
            get
            {
                // Only ModbusMaster yields true; Slave and Hybrid both yield false.
                return ModbusDriver.ModbusRole == ModbusSerialLinkObject.eModbusRole.ModbusMaster;
            }
        }

        #region Unit Address Property
        /// <summary>
        /// Whether the unit address of the Modbus driver is valid or not.
        /// </summary>
        /// <returns><c>true</c> means it is valid, otherwise <c>false</c>.</returns>
        public bool IsUnitAddressValid
        {
            get
            {
                // The check is delegated entirely to the driver object. This presenter keeps no
                // validation rule of its own.
                return ModbusDriver.VerifyUnitAddress();
            }
        }
        #endregion

        #endregion

        #region Override
        /// <see cref="TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.DriverPresenterBase.DriverClassID"/>
        protected override System.Guid DriverClassID 
        {
            // Identifies which driver class this presenter handles. It is supplied to the base
            // class through the override.
            get { return SuperTDBConstants.GUID_Modbus; }
        }

        /// <see cref="SELDALOR.UI.Framework.ConfigPresenter.GetRawValue"/>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            // Null marks "no descriptor matched", which the final return uses to decide on the
            // base fallback.
            object value = null;

            // ModbusDriver is null when DriverObject is missing or of another type. In that case
            // every branch is skipped and the base class answers.
            if (ModbusDriver != null)
            {
                if (propDesc == UnitAddressProp)
                {
                    value = ModbusDriver.UnitAddress;
                }
                else if (propDesc == ModbusRoleProp)
                {
                    value = ModbusDriver.ModbusRole;
                }
                else if (propDesc == ResponseTimerProp)
                {
                    value = ModbusDriver.ResponseTimer;
                }
                else if (propDesc == BroadcastPauseProp)
                {
                    // The four timing values live on the driver's Delay sub-object. The Inter-Char
                    // Timeout descriptor maps to its Gap field.
                    value = ModbusDriver.Delay.BroadcastPause;
                }
                else if (propDesc == InterCharTimeoutProp)
                {
                    value = ModbusDriver.Delay.Gap;
                }
                else if (propDesc == RtsPreDelayProp)
                {
                    value = ModbusDriver.Delay.RTSPreDelay;
                }
                else if (propDesc == RtsPostDelayProp)
                {
                    value = ModbusDriver.Delay.RTSPostDelay;
                }
                else if (propDesc == MediaProp)
                {
                    value = ModbusDriver.Characteristics.Media;
                }
            }

            // Matched values are boxed value types and so never null here. The base is consulted
            // only when the driver is absent or the descriptor is not one of the eight above, for
            // example a descriptor the base class defines itself.
            return value != null ? value : base.GetRawValue(propDesc);
        }

        /// <see cref="SELDALOR.UI.Framework.ConfigPresenter.ChangeValue"/>
        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            // Rejects a null argument before any PropDesc access.
            Utility.VerifyParamNotNull(value, "value");

            // The first two checks form an else-if chain and the rest are separate ifs. A
            // descriptor equals at most one of the eight, so at most one branch runs. Each cast is
            // an unboxing cast, so value.Value must hold a boxed value of the matching type: byte
            // here, uint for the timers.
            if (value.PropDesc == UnitAddressProp)
            {
                ModbusDriver.UnitAddress = (byte)value.Value;

                // Each handled branch sets ChangedCIPObject to the driver before the base call
                // below runs.
                ChangedCIPObject = ModbusDriver;
            }
            else if (value.PropDesc == ModbusRoleProp)
            {
                ModbusDriver.ModbusRole = (ModbusSerialLinkObject.eModbusRole)value.Value;

                ChangedCIPObject = ModbusDriver;
            }

            if (value.PropDesc == ResponseTimerProp)
            {
                ModbusDriver.ResponseTimer = (uint)value.Value;

                ChangedCIPObject = ModbusDriver;
            }
            if (value.PropDesc == BroadcastPauseProp)
            {
                // The change is made on the Delay sub-object in place. ChangedCIPObject still
                // names the whole driver.
                ModbusDriver.Delay.BroadcastPause = (uint)value.Value;

                ChangedCIPObject = ModbusDriver;
            }
            if (value.PropDesc == InterCharTimeoutProp)
            {
                ModbusDriver.Delay.Gap = (uint)value.Value;

                ChangedCIPObject = ModbusDriver;
            }
            if (value.PropDesc == RtsPreDelayProp)
            {
                ModbusDriver.Delay.RTSPreDelay = (uint)value.Value;

                ChangedCIPObject = ModbusDriver;
            }
            if (value.PropDesc == RtsPostDelayProp)
            {
                ModbusDriver.Delay.RTSPostDelay = (uint)value.Value;

                ChangedCIPObject = ModbusDriver;
            }
            if (value.PropDesc == MediaProp)
            {
                // Media is stored on the driver's Characteristics sub-object, matching where
                // GetRawValue reads it.
                ModbusDriver.Characteristics.Media = (ModbusSerialLinkObject.eMedia)value.Value;

                ChangedCIPObject = ModbusDriver;
            }

            // Runs for every value, including descriptors this class does not handle.
            base.ChangeValue(value, initiator);
        }
        #endregion

        private ModbusSerialLinkObject ModbusDriver
        {
            // The "as" cast returns null instead of throwing when DriverObject is not a
            // ModbusSerialLinkObject.
            get { return DriverObject as ModbusSerialLinkObject; }
        }

        public void SetMinUnitAddress()
        {
            // Writes the driver field directly rather than going through ChangeValue, so
            // ChangedCIPObject and the base change handling are not touched by this call.
            ModbusDriver.UnitAddress = PPICDConstants.MBChanelConfigUnitAddressMin;
        }

        public bool IsMediaTypeRS232OR485
        {
            get
            {
                // True for the two 3-wire media, RS232 and RS485. RS232 with RTS/CTS yields false.
                return this.ModbusDriver.Characteristics.Media == ModbusSerialLinkObject.eMedia.RS232_3Wire ||
                       this.ModbusDriver.Characteristics.Media == ModbusSerialLinkObject.eMedia.RS485_3Wire ;
            }
        }
    }
}
