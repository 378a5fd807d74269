/*
 * Exposes the settings of a DF1 serial driver as property descriptors and moves values between
 * those descriptors and the driver object held by the base class. The constructor builds one
 * descriptor per setting, giving each a caption, a mapped or numeric range and sometimes a
 * default, then registers it in SupportedProperties. GetRawValue reads the matching field from the
 * driver, and ChangeValue writes an edited value back and records the driver as the changed
 * object. In both, descriptors that are not DF1 settings go to the base implementation, and so do
 * reads made while no DF1 driver is attached.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using static TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DF1ComDriverObject;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Defines the presenter for configurations of DF1 driver.
    /// </summary>
    public class DF1DriverPresenter : DriverPresenterBase
    {
        /// <summary>
        /// Builds the fourteen DF1 descriptors and adds each to SupportedProperties right after
        /// configuring it, so they are registered in the sequence written here; the instance number
        /// goes to the base unchanged.
        /// </summary>
        public DF1DriverPresenter(UInt16 instance)
            : base(instance)
        {
            #region Initialize all defined properties
            // DF1 Mode
            DF1ModeProp = new PropDescriptor<eDF1Mode>(this);
            DF1ModeProp.Text = PresentationAndUIRes.DF1DriverDF1ModeTitleCaption;
            // Mapped means the user chooses from a fixed list; the arguments to
            // SetMappedValueRange come in pairs of enum value then display caption, here four
            // modes, and no default is set for this one.
            DF1ModeProp.ValueRangeType = RangeType.Mapped;
            DF1ModeProp.SetMappedValueRange(
                eDF1Mode.PointToPoint, PresentationAndUIRes.DF1DriverDF1ModePointToPoint,
                eDF1Mode.HalfDuplexSlave, PresentationAndUIRes.DF1DriverDF1ModeHDSlave,
                eDF1Mode.HalfDuplexMaster, PresentationAndUIRes.DF1DriverDF1ModeHDMaster,
                eDF1Mode.ShutDown, PresentationAndUIRes.DF1DriverDF1ModeShutDown);
            SupportedProperties.Add(DF1ModeProp);

            // DF1 Station Address
            StationAddressProp = new PropDescriptor<System.UInt16>(this);
            StationAddressProp.Text = PresentationAndUIRes.DF1DriverStationAddressCaption;
            StationAddressProp.ValueRangeType = RangeType.Range;
            // Range means a numeric field limited by the bounds from PPICDConstants; the station
            // address gets no default here, so its starting value comes from the driver or the
            // base.
            StationAddressProp.RawValueRange = PPICDConstants.DF1StationAddrBounds;
            SupportedProperties.Add(StationAddressProp);

            // Error Detection
            ErrorDetProp = new PropDescriptor<eErrorDetection>(this);
            ErrorDetProp.Text = PresentationAndUIRes.DF1DriverErrorDetCaption;
            ErrorDetProp.ValueRangeType = RangeType.Mapped;
            // CRC is preselected and BCC is the only other choice offered.
            ErrorDetProp.RawDefaultValue = eErrorDetection.CRC;
            ErrorDetProp.SetMappedValueRange(
                eErrorDetection.BCC, PresentationAndUIRes.DF1DriverErrorDetBccRangeValue,
                eErrorDetection.CRC, PresentationAndUIRes.DF1DriverErrorDetCrcRangeValue);
            SupportedProperties.Add(ErrorDetProp);

            // Duplicate Packet Detection
            DuplPacketDetProp = new PropDescriptor<bool>(this);
            // The boolean descriptors set no range type, only a caption and a default, true here.
            DuplPacketDetProp.Text = PresentationAndUIRes.DF1DriverDuplPacketDetCaption;
            DuplPacketDetProp.RawDefaultValue = true;
            SupportedProperties.Add(DuplPacketDetProp);

            // Embedded Response
            EmbeddedRespProp = new PropDescriptor<eEmbeddedResponse>(this);
            EmbeddedRespProp.Text = PresentationAndUIRes.DF1DriverEmbeddedRespCaption;
            EmbeddedRespProp.ValueRangeType = RangeType.Mapped;
            EmbeddedRespProp.SetMappedValueRange(
                eEmbeddedResponse.RespondAfterOneScan, PresentationAndUIRes.DF1DriverEmbeddedRespAfterOneRangeValue,
                eEmbeddedResponse.RespondAfterUnConditionally, PresentationAndUIRes.DF1DriverEmbeddedRespUnconditionallyRangeValue);
            SupportedProperties.Add(EmbeddedRespProp);

            // Polling Mode
            PollingModeProp = new PropDescriptor<ePollingMode>(this);
            PollingModeProp.Text = PresentationAndUIRes.DF1DriverPollingModeCaption;
            PollingModeProp.ValueRangeType = RangeType.Mapped;
            // The default points at one of the four mapped polling values below, so it is one of
            // the choices the list can show.
            PollingModeProp.RawDefaultValue = ePollingMode.MultiplePerScanNormalOnly;
            PollingModeProp.SetMappedValueRange(
                ePollingMode.MultiplePerScanMsgPolling, PresentationAndUIRes.DF1DriverEPollingModeAllowSlaveInitiateRangeValue,
                ePollingMode.MultiplePerScanNormalOnly, PresentationAndUIRes.DF1DriverEPollingModeMultipleMessageXferPerScanRangeValue,
                ePollingMode.MultiplePerScanAlteratingMessages, PresentationAndUIRes.DF1DriverEPollingModeMultipleMessageXferPerScanRangeValue,
                ePollingMode.OneMsgPerScanAlteratingMessages, PresentationAndUIRes.DF1DriverEPollingModeSingleMessageXferPerScanRangeValue);
            SupportedProperties.Add(PollingModeProp);

            // ACK Timeout
            AckTimeoutProp = new PropDescriptor<UInt32>(this);
            AckTimeoutProp.Text = PresentationAndUIRes.DF1DriverAckTimeoutCaption;
            AckTimeoutProp.ValueRangeType = RangeType.Range;
            AckTimeoutProp.RawValueRange = PPICDConstants.DF1AckTimeoutBounds;
            // Range and default for the acknowledge timeout both come from PPICDConstants, and the
            // value is held as a UInt32.
            AckTimeoutProp.RawDefaultValue = PPICDConstants.DF1AckTimeoutDefault;
            SupportedProperties.Add(AckTimeoutProp);

            // NAK Retries
            NakRetriesProp = new PropDescriptor<byte>(this);
            NakRetriesProp.Text = PresentationAndUIRes.DF1DriverNakRetriesCaption;
            NakRetriesProp.ValueRangeType = RangeType.Range;
            NakRetriesProp.RawValueRange = PPICDConstants.DF1NakRetriesBounds;
            NakRetriesProp.RawDefaultValue = PPICDConstants.DF1NakRetriesDefault;
            SupportedProperties.Add(NakRetriesProp);

            // ENQ Retries
            EnqRetriesProp = new PropDescriptor<byte>(this);
            EnqRetriesProp.Text = PresentationAndUIRes.DF1DriverEnqRetriesCaption;
            EnqRetriesProp.ValueRangeType = RangeType.Range;
            EnqRetriesProp.RawValueRange = PPICDConstants.DF1EnqRetriesBounds;
            EnqRetriesProp.RawDefaultValue = PPICDConstants.DF1EnqRetriesDefault;
            SupportedProperties.Add(EnqRetriesProp);

            // TX Retries
            XmitRetriesProp = new PropDescriptor<byte>(this);
            XmitRetriesProp.Text = PresentationAndUIRes.DF1DriverXmitRetriesCaption;
            XmitRetriesProp.ValueRangeType = RangeType.Range;
            XmitRetriesProp.RawValueRange = PPICDConstants.DF1XmitRetriesBounds;
            XmitRetriesProp.RawDefaultValue = PPICDConstants.DF1XmitRetriesDefault;
            SupportedProperties.Add(XmitRetriesProp);

            // Reply Message Wait
            ReplyMsgWaitProp = new PropDescriptor<UInt32>(this);
            ReplyMsgWaitProp.Text = PresentationAndUIRes.DF1DriverReplyMsgWaitCaption;
            ReplyMsgWaitProp.ValueRangeType = RangeType.Range;
            ReplyMsgWaitProp.RawValueRange = PPICDConstants.DF1ReplyMsgWaitBounds;
            ReplyMsgWaitProp.RawDefaultValue = PPICDConstants.DF1ReplyMsgWaitDefault;
            SupportedProperties.Add(ReplyMsgWaitProp);

            // Poll Group Size
            PollGroupSizeProp = new PropDescriptor<UInt16>(this);
            PollGroupSizeProp.Text = PresentationAndUIRes.DF1DriverPollGroupSizeCaption;
            PollGroupSizeProp.ValueRangeType = RangeType.Range;
            PollGroupSizeProp.RawValueRange = PPICDConstants.DF1PollGroupSizeBounds;
            SupportedProperties.Add(PollGroupSizeProp);

            // Slave Poll Timeout
            SlavePollTimeoutProp = new PropDescriptor<UInt32>(this);
            SlavePollTimeoutProp.Text = PresentationAndUIRes.DF1DriverSlavePollTimeoutCaption;
            SlavePollTimeoutProp.ValueRangeType = RangeType.Range;
            SlavePollTimeoutProp.RawValueRange = PPICDConstants.DF1SlavePollTimeoutBounds;
            SlavePollTimeoutProp.RawDefaultValue = PPICDConstants.DF1SlavePollTimeoutDefault;
            SupportedProperties.Add(SlavePollTimeoutProp);

            // EOT suppression
            EotSuppressProp = new PropDescriptor<bool>(this);
            EotSuppressProp.Text = PresentationAndUIRes.DF1DriverEotSuppressCaption;
            // EOT suppression starts switched off.
            EotSuppressProp.RawDefaultValue = false;
            SupportedProperties.Add(EotSuppressProp);
            #endregion
        }

        #region Properties
        /// <summary>
        /// Each descriptor is assigned only in the constructor; GetRawValue and ChangeValue find
        /// the setting a call is about by comparing the incoming descriptor with these instances.
        /// </summary>
        public PropDescriptor<eDF1Mode> DF1ModeProp { get; private set; }

        public PropDescriptor<System.UInt16> StationAddressProp { get; private set; }

        public PropDescriptor<eErrorDetection> ErrorDetProp { get; private set; }

        public PropDescriptor<bool> DuplPacketDetProp { get; private set; }

        public PropDescriptor<eEmbeddedResponse> EmbeddedRespProp { get; private set; }

        public PropDescriptor<ePollingMode> PollingModeProp { get; private set; }

        public PropDescriptor<UInt32> AckTimeoutProp { get; private set; }

        public PropDescriptor<byte> NakRetriesProp { get; private set; }

        public PropDescriptor<byte> EnqRetriesProp { get; private set; }

        public PropDescriptor<byte> XmitRetriesProp { get; private set; }

        public PropDescriptor<UInt32> ReplyMsgWaitProp { get; private set; }

        public PropDescriptor<UInt16> PollGroupSizeProp { get; private set; }

        public PropDescriptor<UInt32> SlavePollTimeoutProp { get; private set; }

        public PropDescriptor<bool> EotSuppressProp { get; private set; }
        #endregion

        protected override Guid DriverClassID
        {
            // Identifies the driver class handled by this presenter with the DF1 GUID constant.
            get { return SuperTDBConstants.GUID_DF1; }
        }

        private DF1ComDriverObject DF1Driver
        {
            // The as-cast gives null when DriverObject is null or of another type, and the cast is
            // redone on every access.
            get { return DriverObject as DF1ComDriverObject; }
        }

        protected override object GetRawValue(PropDescriptor propDesc)
        {
            // Null here means no DF1 setting matched yet, and it is the signal for the fallback
            // below.
            object rawValue = null;
            if (DF1Driver != null)
            {
                // The first descriptor that matches wins, and the driver field is boxed into
                // rawValue.
                if (propDesc == DF1ModeProp)
                    rawValue = DF1Driver.DF1Mode;
                else if (propDesc == StationAddressProp)
                    rawValue = DF1Driver.StationAddress;
                else if (propDesc == ErrorDetProp)
                    rawValue = DF1Driver.ErrorDetection;
                else if (propDesc == DuplPacketDetProp)
                    rawValue = DF1Driver.DuplicateDetection;
                else if (propDesc == EmbeddedRespProp)
                    rawValue = DF1Driver.EmbeddedResponseEnable;
                else if (propDesc == PollingModeProp)
                    rawValue = DF1Driver.PollingMode;
                else if (propDesc == AckTimeoutProp)
                    rawValue = DF1Driver.AckTimeout;
                else if (propDesc == NakRetriesProp)
                    rawValue = DF1Driver.NakReceiveLimit;
                else if (propDesc == EnqRetriesProp)
                    rawValue = DF1Driver.DF1ENQTransmitLimit;
                else if (propDesc == XmitRetriesProp)
                    rawValue = DF1Driver.TransmitRetries;
                else if (propDesc == ReplyMsgWaitProp)
                    rawValue = DF1Driver.ReplyMessageWait;
                else if (propDesc == PollGroupSizeProp)
                    rawValue = DF1Driver.NormalPollGroupSize;
                else if (propDesc == SlavePollTimeoutProp)
                    rawValue = DF1Driver.SlavePollTimeout;
                else if (propDesc == EotSuppressProp)
                    rawValue = DF1Driver.EOTSupression;
            }
            // Reached when no DF1 driver is attached, when the descriptor is not one of the
            // fourteen, or when the driver field itself returned null.
            if (rawValue == null)
                rawValue = base.GetRawValue(propDesc);
            return rawValue;
        }

        public override void ChangeValue(IdentifiedValue value, object initiator)
        {
            // A null value stops here, before any driver field is written.
            Utility.VerifyParamNotNull(value, "value");
            // Each DF1 descriptor writes its value to the driver before the base is called.
            if (value.PropDesc == DF1ModeProp)
            {
                // These are unboxing casts, so the boxed type must match exactly: a boxed UInt16 5
                // for the station address works, but a boxed int 5 throws InvalidCastException.
                DF1Driver.DF1Mode = (eDF1Mode)value.Value;
                // Each branch records the driver as the changed object before the shared base call
                // below runs.
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == StationAddressProp)
            {
                DF1Driver.StationAddress = (UInt16)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == ErrorDetProp)
            {
                DF1Driver.ErrorDetection = (eErrorDetection)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == DuplPacketDetProp)
            {
                DF1Driver.DuplicateDetection = (bool)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == EmbeddedRespProp)
            {
                DF1Driver.EmbeddedResponseEnable = (eEmbeddedResponse)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == PollingModeProp)
            {
                DF1Driver.PollingMode = (ePollingMode)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == AckTimeoutProp)
            {
                // Timeouts and the reply wait are unboxed as UInt32.
                DF1Driver.AckTimeout = (UInt32)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == NakRetriesProp)
            {
                // The NAK retries setting is stored in the driver's NakReceiveLimit field.
                DF1Driver.NakReceiveLimit = (byte)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == EnqRetriesProp)
            {
                // The ENQ retries setting is stored in DF1ENQTransmitLimit.
                DF1Driver.DF1ENQTransmitLimit = (byte)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == XmitRetriesProp)
            {
                DF1Driver.TransmitRetries = (byte)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == ReplyMsgWaitProp)
            {
                DF1Driver.ReplyMessageWait = (UInt32)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == PollGroupSizeProp)
            {
                // Poll group size is stored in NormalPollGroupSize.
                DF1Driver.NormalPollGroupSize = (UInt16)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == SlavePollTimeoutProp)
            {
                DF1Driver.SlavePollTimeout = (UInt32)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            else if (value.PropDesc == EotSuppressProp)
            {
                DF1Driver.EOTSupression = (bool)value.Value;
                ChangedCIPObject = DF1Driver;
            }
            // Runs for every descriptor, DF1 or not; for descriptors outside the fourteen it is
            // the only handler, and for the fourteen it runs after the driver field and
            // ChangedCIPObject are set.
            base.ChangeValue(value, initiator);
        }
    }
}
