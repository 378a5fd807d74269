using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// PPICDConstants
    /// </summary>
    public static class PPICDConstants
    {
        #region values

        #region public
        /// <summary>
        /// ModulePhysicalID_EMPTY
        /// </summary>
        public const ushort ModulePhysicalID_EMPTY                      = 0xFFFF;
        
        /// <summary>
        /// VendorID_RA
        /// </summary>
        public static readonly ushort VendorID_RA = 1;

        /// <summary>
        /// CommunicationTimeoutMinRange
        /// </summary>
        public static readonly uint CommunicationTimeoutMinRange = 300;

        /// <summary>
        /// CommunicationTimeoutMaxRange
        /// </summary>
        public static readonly uint CommunicationTimeoutMaxRange = 15000;

        /// <summary>
        /// Vender_Name_RA
        /// </summary>
        public static readonly string Vender_Name_RA = "Example Controls";

        #endregion

        #region private
        /// <summary>
        /// ModulePhysicalID_INVALID
        /// </summary>
        public static readonly ushort ModulePhysicalID_INVALID          = 0x0000;
        
        /// <summary>
        /// ModuleVendorID_INVALID
        /// </summary>
        public static readonly ushort ModuleVendorID_INVALID            = 0x0000;
        
        /// <summary>
        /// ModuleProductRevision_INVALID
        /// </summary>
        public static readonly ushort ModuleProductRevision_INVALID     = 0x0000;

        /// <summary>
        ///  Float push button key back to EN, led key  state active low, 0-inactive
        /// </summary>
        public static readonly ushort LCDModulePButton_INACTIVE         = 0x0000;

        /// <summary>
        /// UPM_2080_MEMBAK_RTC
        /// </summary>
        public static readonly ushort UPM_2080_MEMBAK_RTC               = 0x0002;
                                                                        
        /// <summary>
        /// UPM_2080_DNET20_Catalog
        /// </summary>
        public static readonly string UPM_2080_DNET20_Catalog           = "2080-DNET20";

        /// <summary>
        /// UPM_2080_DNET20_PysicalID
        /// </summary>
        public static readonly ushort UPM_2080_DNET20_PysicalID         = 0x0022;

        /// <summary>
        /// UPM_2080_DNET20_MajorRevision
        /// </summary>
        public static readonly ushort UPM_2080_DNET20_MajorRevision     = 0x0002;

        /// <summary>
        /// UPM_2080_DNET20_ModuleRev
        /// </summary>
        public static readonly ushort UPM_2080_DNET20_ModuleRev         = 0x0201;

        /// <summary>
        /// ReservedAppendAndTermChars
        /// </summary>
        public static readonly byte ReservedAppendAndTermChars = 0xFF;

        /// <summary>
        /// MaxFeedbackAxisSupported
        /// </summary>
        public static readonly ushort MaxFeedbackAxisSupported = 4;

        // HSC instruction counters: the mode of a disabled counter (0 and 12 are modes of counter
        // 1, 1 and 13 of counter 0) and the range and factory value of each pulse setting.
        // The file instance of the Micro810 LCD object (LCDObject), read by the LCD build check (009).
        public const ushort TRUNC_NUM_VER1 = 313;

        public const uint HscInstructionDisabledCounterMode = 0xFF;
        public const uint HscNumberOfPulseLowLimit = 1;
        public const uint HscNumberOfPulseUpperLimit = 65535;
        public const uint HscTimePeriodLowLimit = 1;
        public const uint HscTimePeriodUpperLimit = 65535;
        public const uint HscPulsePerUserUnitLowLimit = 1;
        public const uint HscPulsePerUserUnitUpperLimit = 65535;
        public const uint HscInstructionCounterDefaultNumberofPulse = 1;
        public const uint HscInstructionCounterDefaultTimePerid = 1000;
        public const uint HscInstructionCounterDefaultPulsePerUserUnit = 1;

        /// <summary>
        /// MinFeedbackAxisLogicalId
        /// </summary>    
        public static readonly ushort MinFeedbackAxisLogicalId = 10;

        /// <summary>
        /// MinFeedbackAxisInstanceId
        /// </summary>
        public static readonly ushort MinFeedbackAxisInstanceId = 349;

        /// <summary>
        /// MaxEmbededPTOAxisSupported
        /// </summary>
        static readonly ushort MinEmbededPTOAxisLogicalID = 0;
        /// <summary>
        /// This is a count, not a maximum ID. IsEmbededPTOAxis uses it as an exclusive upper bound.
        /// </summary>
        static readonly ushort MaxEmbededPTOAxisSupported = 3;

        /// <summary>
        /// UPPlugIn_SLOT_INVALID
        /// </summary>
        public static readonly ushort UPPlugIn_SLOT_INVALID = 0xFFFF;

        /// <summary>
        /// UPPlugIn_SLOT_MIN
        /// </summary>
        public static readonly ushort UPPlugIn_SLOT_MIN = 0x0000;

        /// <summary>
        /// UPPlugIn_SLOT_MAX
        /// </summary>
        public static readonly ushort UPPlugIn_SLOT_MAX = 0x0004;

        /// <summary>
        /// COMMSChannelID_INVALID
        /// </summary>
        public static readonly ushort COMMSChannelID_INVALID = 0x0000;

        /// <summary>
        /// COMMSChannelID_RESERVED
        /// </summary>
        public static readonly ushort COMMSChannelID_RESERVED = 0x0001;

        /// <summary>
        /// COMMSChannelID_EMBD_SERIAL_1
        /// </summary>
        public static readonly ushort COMMSChannelID_EMBD_SERIAL_1 = 0x0002;

        /// <summary>
        /// COMMSChannelID_EMBD_SERIAL_2
        /// </summary>
        public static readonly ushort COMMSChannelID_EMBD_SERIAL_2 = 0x000A;

        /// <summary>
        /// COMMSChannelID_EMBD_USB_1
        /// </summary>
        public static readonly ushort COMMSChannelID_EMBD_USB_1 = 0x0003;

        /// <summary>
        /// COMMSChannelID_EMBD_ENET_1
        /// </summary>
        public static readonly ushort COMMSChannelID_EMBD_ENET_1 = 0x0004;

        /// <summary>
        /// COMMSChannelID_UNIV_SLOT_MIN
        /// </summary>
        public static readonly ushort COMMSChannelID_UNIV_SLOT_MIN = 0x0005;

        /// <summary>
        /// COMMSChannelID_UNIV_SLOT_MAX
        /// </summary>
        public static readonly ushort COMMSChannelID_UNIV_SLOT_MAX = 0x0009;

        /// <summary>
        /// RTS bounds
        /// </summary>
        static readonly ushort[] _RtsOffBounds = new ushort[] { 0, 0x7FFF };
        /// <summary>
        /// Both RTS limits are capped at 0x7FFF, 32767, the largest value that stays positive as a
        /// signed 16-bit number.
        /// </summary>
        static readonly ushort[] _RtsSendDelayBounds = new ushort[] { 0, 0x7FFF };

        /// <summary>
        /// ASCII bounds
        /// </summary>
        public static readonly int ASCIICharsNumMinValue = 0;
        /// <summary>
        /// The number of ASCII characters is 0 to 2, and each character is a byte value from 0 to
        /// 255.
        /// </summary>
        public static readonly int ASCIICharsNumMaxValue = 2;
        
        public static readonly int ASCIICharsMinValue = 0;
        public static readonly int ASCIICharsMaxValue = 255;

        /// <summary>
        /// DF1 bounds
        /// </summary>
        public static readonly bool   DF1DuplPacketDetDefault = true;
        /// <summary>
        /// Station addresses run from 0 to 254.
        /// </summary>
        static readonly ushort[] _DF1StationAddrBounds = new ushort[] { 0, 254 };
        /// <summary>
        /// The ACK timeout and the slave poll timeout share a maximum of 32767. The defaults of 50
        /// and 3000 are inside that range.
        /// </summary>
        static readonly uint[]   _DF1AckTimeoutBounds = new uint[] { 0, 32767 };
        public static readonly uint   DF1AckTimeoutDefault = 50;
        /// <summary>
        /// The NAK, ENQ and transmit retry counts all allow 0 to 127 and default to 3.
        /// </summary>
        static readonly byte[]   _DF1NakRetriesBounds = new byte[] { 0, 127 };
        public static readonly byte   DF1NakRetriesDefault = 3;
        static readonly byte[]   _DF1EnqRetriesBounds = new byte[] { 0, 127 };
        public static readonly byte   DF1EnqRetriesDefault = 3;
        static readonly byte[] _DF1XmitRetriesBounds = new byte[] { 0, 127 };
        public static readonly byte   DF1XmitRetriesDefault = 3;
        /// <summary>
        /// The reply message wait allows the full ushort range and defaults to 5.
        /// </summary>
        static readonly uint[]   _DF1ReplyMsgWaitBounds = new uint[] { 0, 65535 };
        public static readonly uint   DF1ReplyMsgWaitDefault = 5;
        static readonly ushort[] _DF1PollGroupSizeBounds = new ushort[] { 0, 255 };
        static readonly uint[]   _DF1SlavePollTimeoutBounds = new uint[] { 0, 32767 };

        /// <summary>
        /// The trim pot ID allows any ushort value. The limits and value are kept to a byte range.
        /// </summary>
        static readonly ushort[] _TrimPotID = new ushort[] {0, 65535};
        static readonly ushort[] _LowerLimit = new ushort[] {0, 255};
        static readonly ushort[] _UpperLimit = new ushort[] {0, 255};
        static readonly ushort[] _TrimPotValue = new ushort[] { 0, 255 };

        /// <summary>
        /// This default fits within _DF1SlavePollTimeoutBounds.
        /// </summary>
        public static readonly uint  DF1SlavePollTimeoutDefault = 3000;

        /// <summary>
        /// Modbus coniguration bounds
        /// </summary>
        static readonly byte[]   _MBUnitAddressBounds = new byte[] { 0, 247 };

        /// <summary>
        /// Modbus unit addresses for a channel run from 1 to 247. _MBUnitAddressBounds allows 0 as
        /// well.
        /// </summary>
        public static readonly byte MBChanelConfigUnitAddressMin = 0x01; //Default 1
        public static readonly byte MBChanelConfigUnitAddressMax = 0xF7; //Default 247
        public static readonly uint MBResponseTimerDefault       = 200;  //Default 200
        public static readonly uint MBBroadcastPauseDefault      = 200;  //Default 200

        /// <summary>
        /// The bounds span every uint value, so any UDINT passes.
        /// </summary>
        static readonly uint[]   _MBUDINTBounds = new uint[] { 0, uint.MaxValue };

		/// <summary>
		/// RTC Bounds
		/// </summary>   
		static readonly ushort[] _RTCYearBounds = new ushort[] { 2000, 2098 };
        
        #endregion

        /// <summary>
        /// UPMInfoBytesLen
        /// </summary>
        public static readonly uint UPMInfoBytesLen = 6;

        /// <summary>
        /// UPMNumBytesLen
        /// </summary>
        public static readonly uint UPMNumBytesLen  = 2;

        /// <summary>
        /// Modbus mapping data count
        /// </summary>
        public static readonly uint MBMappingMaximumCount       = 200;

        /// <summary>
        /// Modbus mapping data count
        /// </summary>
        public static readonly uint MBMappingMaxAddrSixDig      = 65536;
        /// <summary>
        /// A five-digit address allows up to 9999, and a six-digit address up to 65536. The length
        /// constants match the digit counts.
        /// </summary>
        public static readonly uint MBMappingMaxAddrFiveDig     = 9999;
        public static readonly  int MBMappingAddrLengthSixDig = 6;
        public static readonly  int MBMappingAddrLengthFiveDig = 5;

        #region Analog input calibration
        /// <summary>
        /// The multiplier's default of 100 lies midway between 50 and 150, which suggests it is
        /// read as a percentage.
        /// </summary>
        public static readonly byte ANALOG_INPUT_CALIBRATION_MULTIPLIER_DEFAULT = 100;
        public static readonly byte ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN     = 50;
        public static readonly byte ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX     = 150;
        public static readonly byte ANALOG_INPUT_CALIBRATION_OFFSET_DEFAULT     = 0;
        public static readonly byte ANALOG_INPUT_CALIBRATION_OFFSET_MIN         = 0;
        public static readonly byte ANALOG_INPUT_CALIBRATION_OFFSET_MAX         = 100;

        /// <summary>
        /// From the R7 major version on, the offset may be negative, between -100 and 100. Before
        /// that it is limited to 0 to 100.
        /// </summary>
        public static readonly sbyte ANALOG_INPUT_CALIBRATION_OFFSET_R7_MIN        = -100;
        public static readonly sbyte ANALOG_INPUT_CALIBRATION_OFFSET_R7_MAX        = 100;
        public static readonly int MICRO810_R7_MAJORVERSION = 7;
        #endregion Analog input calibration

        #region SLCD Backlight
        /// <summary>
        /// The backlight time is limited to between 10 and 120.
        /// </summary>
        public static readonly ushort BacklightTimeLowerLimit = 10;
        public static readonly ushort BacklightTimeUpperLimit = 120;
        #endregion SLCD Backlight

        #region Micro820 IO
        /// <summary>
        /// There are six debounce filter groups. The first four analog inputs use the separate
        /// calibration group.
        /// </summary>
        public static readonly int MICRO820_INPUT_DEBOUNCE_GROUP_NUMBER = 6;     // # of debounce filters
        public static readonly int MICRO820_ANALOG_CALIBRATION_GROUP_NUMBER = 4;   //4 fastest analog inputs are handled a special way

        public enum MICRO820_InputDebounceFilter
        {
            /// <summary>
            /// The stored value is the enum index, not the millisecond time, so _8ms is stored as
            /// 2.
            /// </summary>
            _default = 0,
            _0ms = 1,
            _8ms = 2,
            _16ms = 3,
            _32ms = 4,
            AC_8ms = 5,
            AC_16ms = 6,
            AC_28ms = 7,
            // Added for 136: its names for the lowest and highest values above (its validator's bounds).
            Default = _default,
            Value_7 = AC_28ms,
        };

        #endregion Micro820 IO


        #region Micro820 Analog input calibration
        public static readonly byte MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_DEFAULT = 100;
        public static readonly byte MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN = 50;
        public static readonly byte MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX = 150;
        /// <summary>
        /// These are sbyte while the non-820 offsets above are byte, so negative R7 offsets fit
        /// without a cast.
        /// </summary>
        public static readonly sbyte MICRO820_ANALOG_INPUT_CALIBRATION_OFFSET_DEFAULT = 0;
        public static readonly sbyte MICRO820_ANALOG_INPUT_CALIBRATION_OFFSET_MIN = 0;
        public static readonly sbyte MICRO820_ANALOG_INPUT_CALIBRATION_OFFSET_MAX = 100;

        public static readonly sbyte MICRO820_ANALOG_INPUT_CALIBRATION_OFFSET_R7_MIN = -100;
        public static readonly sbyte MICRO820_ANALOG_INPUT_CALIBRATION_OFFSET_R7_MAX = 100;

        //The R7 firmware versions
        public static readonly int R7_MAJORVERSION = 7;
        /// <summary>
        /// R8 is listed next to R7 for version checks. The offset limits above are tied only to R7.
        /// </summary>
        public static readonly int R8_MAJORVERSION = 8;

        // The firmware versions the configuration pages (136) check.
        public static readonly int R9_MAJORVERSION = 9;
        public static readonly int R10_MAJORVERSION = 10;
        public static readonly int R12_MAJORVERSION = 12;

        /// <summary>Module id of an empty plug-in slot.</summary>
        public static readonly ushort InvalidUpModuleId = 0x0000;

        /// <summary>A plug-in module maker's vendor id; no file gives its number: the next free one after VendorID_RA.</summary>
        public static readonly ushort VendorID_Spectrum = 2;

        /// <summary>Catalog number of the SD card plug-in.</summary>
        public static readonly string UPM_2080_SDMEMBAK_RTC_Catalog = "2080-SDMEMBAK-RTC";

        public static bool IsUpSdCard(string catalogID)
        {
            return string.Equals(catalogID, UPM_2080_SDMEMBAK_RTC_Catalog, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The plug-in of the vendor and physical id, as the catalog names it, is the SD card plug-in.</summary>
        public static bool IsUpSdCard(ushort vendorID, ushort physicalID)
        {
            return IsUpSdCard(SuperTDB.Instance.GetUPCatalogID(vendorID, physicalID));
        }

        /// <summary>
        /// Module ids of the memory plug-ins (UPM_2080_MEMBAK_RTC is 0x0002); no file gives the other two: the next
        /// ids that no module uses (0x03 and 0x04 are the RTC and LCD modules' in ModuleID).
        /// </summary>
        public static readonly ushort UPM_2080_MEMBAK_RTC2 = 0x0005;
        public static readonly ushort UPM_2080_SDMEMBAK_RTC = 0x0006;

        public static bool IsUpSdCard(ushort moduleID)
        {
            return moduleID == UPM_2080_SDMEMBAK_RTC;
        }

        public static bool IsUpMembakrtc(ushort moduleID)
        {
            return moduleID == UPM_2080_MEMBAK_RTC;
        }

        public static bool IsUpMembakrtc2(ushort moduleID)
        {
            return moduleID == UPM_2080_MEMBAK_RTC2;
        }

        #endregion Micro820 Analog input calibration
        #endregion values

        #region enums
        /// <summary>
        /// The camming sequencer soft mode change
        /// </summary>
        public enum SoftModeChange
        {
            /// <summary>
            /// No Change
            /// </summary>
            NoChange = 0,

            /// <summary>
            /// From current to Program
            /// </summary>
            Program = 1,

            /// <summary>
            /// From current to Run(Continuous, Single Scan or Single Rung)
            /// </summary>
            Run = 2,

            SoftModeChangeNotChanged = NoChange,

            None = NoChange,

            SetProgramMode = Program,

            SetRunMode = Run,
        };

        /// <summary>
        /// Internal Controller Mode
        /// </summary>
        public enum InternalControllerMode
        {
            /// <summary>
            /// Requested by hard mode switch setting
            /// </summary>
            HardProgram = 0,

            /// <summary>
            /// Requested by communications
            /// </summary>
            RemoteProgram = 1,

            /// <summary>
            /// Requested by hard mode switch setting
            /// </summary>
            HardRun = 2,

            /// <summary>
            /// Requested by communications
            /// </summary>
            RemoteRun = 3,

            /// <summary>
            /// Requested by communications
            /// </summary>
            Suspend = 4,

            /// <summary>
            /// Without explicit values, the members after this take 6 through 9 in declaration
            /// order. Inserting a member here would shift Fault and Download.
            /// </summary>
            RemoteSuspend = 5,

            /// <summary>
            /// Requested by communications
            /// </summary>
            RemoteSingleScan,

            /// <summary>
            /// Reqested by communications
            /// </summary>
            RemoteSingleRung,

            /// <summary>
            /// A major non-recoverable error has occurred
            /// </summary>
            Fault,

            /// <summary>
            /// The controller is being downloaded to (from another device such as Connected Components Workbench)
            /// </summary>
            Download,

            /// <summary>The program mode of a controller switched to remote.</summary>
            InternalControllerModeProgram = RemoteProgram
        };

        /// <summary>
        /// Major Error Halted
        /// </summary>
        public enum MajorErrorHalted
        {
            /// <summary>
            /// Not Halted
            /// </summary>
            NotHalted = 0,

            /// <summary>
            /// Halted
            /// </summary>
            Halted = 1
        };

        /// <summary>
        /// Password Protected
        /// </summary>
        public enum PasswordProtected
        {
            /// <summary>
            /// Not Protected
            /// </summary>
            NotProtected = 0,
            
            /// <summary>
            /// Protected
            /// </summary>
            Protected = 1,

            NotPasswordProtected = NotProtected
        };

        /// <summary>
        /// The hardware mode switch position
        /// </summary>
        public enum MechanicalSwitchPosition
        {
            /// <summary>
            /// Program mode
            /// </summary>
            Program = 0,

            /// <summary>
            /// Run mode
            /// </summary>
            Run = 1,

            /// <summary>
            /// Remote mode - mode is controlled by communications
            /// </summary>
            Remote = 2,

            MechanicalSwitchPositionRemote = Remote
        };

        /// <summary>
        /// Module ids of the plug-in modules: their physical ids. The backup memory, RTC and LCD
        /// modules have none in UPModulePhysicalIds and take the smallest free values.
        /// </summary>
        public enum ModuleID : ushort
        {
            UPMID_2080_BACKUPMEM = 0x01,
            UPMID_2080_MEMBAK_RTC = UPModulePhysicalIds.Speciaty_2080_MEMBAK_RTC,
            UPMID_2080_RTC = 0x03,
            UPMID_2080_LCD = 0x04,
            UPMID_2080_SERIALISOL = UPModulePhysicalIds.Communication_2080_SERIAL_ISOL,
            UPMID_2080_Trimpot6 = UPModulePhysicalIds.Speciaty_2080_TRIMPOT6,
            UPMID_2080_IF2 = UPModulePhysicalIds.Analog_2080_IF2,
            UPMID_2080_IF4 = UPModulePhysicalIds.Analog_2080_IF4,
            UPMID_2080_OF2 = UPModulePhysicalIds.Analog_2080_OF2,
            UPMID_2080_TC2 = UPModulePhysicalIds.Analog_2080_TC2,
            UPMID_2080_RTD2 = UPModulePhysicalIds.Analog_2080_RTD2
        }

        /// <summary>An empty module slot: all ones.</summary>
        public const ushort INVALID_MODULE_ID = 0xFFFF;
        #endregion

        #region helpers

		/// <summary>
        /// Check whether it's a empty slot of unplugin
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPEmptySlot(ushort physicalID)
		{
            // 0xFFFF marks an empty slot, which is different from the invalid ID 0x0000.
            return ModulePhysicalID_EMPTY == physicalID;
		}

        /// <summary>
        /// Check if a unplugin is valid
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsValidUP(ushort physicalID)
        {
            // Only 0x0000 counts as invalid, so the empty-slot marker 0xFFFF passes this check.
            return ModulePhysicalID_INVALID != physicalID;
        }

        /// <summary>
        /// True if a UP module, can be an empty slot or a unplugin module
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPModule(ushort physicalID)
		{
            // Both 0xFFFF (empty) and 0x0000 (invalid) are excluded, so this is true only for an
            // ID that names an actual module. The doc comment says an empty slot counts, but the
            // code returns false for one.
            return !IsUPEmptySlot(physicalID) && IsValidUP(physicalID);
        }

        // PPI co-ordinates with SLCD device driver. True if the whole set of LCD Keypad 'keyReadEnable' = 1;
        public static bool IsLCDPushButtonKeyReadEnable(ushort pButtonActive)
        {
            // Any nonzero value counts as enabled, because the keys are read as active low and
            // zero is the all-inactive state.
            return LCDModulePButton_INACTIVE != pButtonActive;
        }

        /// <summary>
        /// Gets the filter groups.
        /// </summary>
        public static List<ValueSpan<int>> FilterGroups { get; private set; }

        static PPICDConstants() 
        {
            // Each span is a pair of inclusive input indices. The first eight groups hold 2 inputs
            // each, then 16 to 23 holds 8 and 24 to 27 holds 4, covering inputs 0 through 27 with
            // no gaps.
            FilterGroups = new List<ValueSpan<int>>()
            {
                new ValueSpan<int>(0, 1), 
                new ValueSpan<int>(2, 3), 
                new ValueSpan<int>(4, 5), 
                new ValueSpan<int>(6, 7), 
                new ValueSpan<int>(8, 9), 
                new ValueSpan<int>(10, 11), 
                new ValueSpan<int>(12, 13), 
                new ValueSpan<int>(14, 15), 
                new ValueSpan<int>(16, 23),
                new ValueSpan<int>(24, 27),
            };
        }

        /// <summary>
        /// Check if HSC
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPHSC(ushort physicalID)
        {
            // 0x0030 is just above the communications range, which ends at 0x2F.
            return 0x0030 == physicalID;
        }


        /// <summary>
        /// Check if HSC
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPIOHSC(ushort physicalID)
        {
            // The HSC physical ID alone is not enough. It also requires feedback motion support on
            // the current controller, read from SuperTDB.Instance.
            if (false == IsUPHSC(physicalID))
                return false;

            return SuperTDB.Instance.IsFeedbackMotionSupported;
        }

        /// <summary>
        /// True if it's a memory or RTC module, because they all have the same physicalID of 
        /// Except the physicalID of B module(0x03) is not supported in Micro800 VE.
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPMMRTC(ushort physicalID)
        {
            // The range 1 to 31 covers both the memory and the RTC IDs, including IDs 2 and 3.
            return 1 <= physicalID && physicalID <= 31;
        }


        /// <summary>
        /// Check if it's a Universal Plug-In communications module
        /// Except the physicalID of communication module(0x20-0x2F) is not supported in Micro800 VE.
        /// Universal plugin module is not inside this group.
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPComms(ushort physicalID)
        {
            // This range, 0x20 to 0x2F, also contains 0x30 only if the upper bound changes. As
            // written, the SERIALISOL ID 0x20 is inside it.
            return (32 <= physicalID && physicalID <= 47);
        }


        /// <summary>
        /// true for 2080-SERIALISOL
        /// </summary>
        /// <param name="physicalID">physical Id</param>
        /// <returns>boolean</returns>
        public static bool IsSERIALISOL(ushort physicalID)
        {
            // This ID is also inside IsUPComms, so the two checks overlap.
            return 0x20 == physicalID;
        }

        /// <summary>
        /// Check if it's a Universal Plug-In LCD module
        /// Except the Enhanced LCD physicalID of LCD modules (0x44-0x47) is not supported in Micro800 VE.
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPLCD(ushort physicalID)
        {
            // The LCD range is 0x40 to 0x47, and the trim pot range follows at 0x48 to 0x4F.
            return (64 <= physicalID && physicalID <= 71);
        }


        /// <summary>
        /// Check if it's a Universal Plug-In TrimPot module
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPTrimPot(ushort physicalID)
        {
            // This range ends just before the first universal I/O ID, 0x0050.
            return (72 <= physicalID && physicalID <= 79);
        }


        /// <summary>
        /// Check if it's a Universal Plug-In digital I/O module
        /// </summary>
        /// <param name="productType"></param>
        /// <returns></returns>
        public static bool IsUPDigitalIO(ushort productType)
        {
            // These two checks compare a product type, not a physical ID, so passing a physical ID
            // here gives unrelated results.
            return (0x0007 == productType);
        }


        /// <summary>
        /// Check if it's a Universal Plug-In analog I/O module
        /// </summary>
        /// <param name="productType"></param>
        /// <returns></returns>
        public static bool IsUPAnalogIO(ushort productType)
        {
            // 0x000A is a product type, like 0x0007 for digital I/O.
            return (0x000A == productType);
        }


        /// <summary>
        /// True if it's a MotionFeedbackAxis
        /// </summary>
        /// <param name="logicalAxisID"></param>
        /// <returns></returns>
        public static bool IsFeedbackAxis(ushort logicalAxisID)
        {
            // The range is half-open: with a minimum of 10 and 4 axes, logical IDs 10 to 13 are
            // feedback axes and 14 is not.
            return logicalAxisID >= MinFeedbackAxisLogicalId && logicalAxisID < MinFeedbackAxisLogicalId + MaxFeedbackAxisSupported;
        }

        /// <summary>
        /// True if it's a Name Based PTO axis, meaning logicalAxisId is 0, 1 or 2
        /// </summary>
        /// <param name="logicalAxisID"></param>
        /// <returns></returns>
        public static bool IsEmbededPTOAxis(ushort logicalAxisID)
        {
            // The range is half-open: with a minimum of 0 and 3 axes, logical IDs 0, 1 and 2
            // match.
            return logicalAxisID >= MinEmbededPTOAxisLogicalID && logicalAxisID < MinEmbededPTOAxisLogicalID + MaxEmbededPTOAxisSupported;
        }

        /// <summary>
        /// Check if it's a real time clock
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPRealTimeClock(ushort physicalID)
        {
            // Both 2 and 3 count as a real-time clock here.
            return (0x0002 == physicalID || 0x0003 == physicalID);
        }

        /// <summary>
        /// Check if it's a memory module, including RTC, but not real time clock
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPMemory(ushort physicalID)
        {
            // This excludes only 3, the real-time clock, and keeps 2, the memory backup module with RTC.
            return IsUPMMOrMMRTC(physicalID);
        }


        /// <summary>
        /// True for memory and RTC modules.  False for any other module type.
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPMMOrMMRTC(ushort physicalID)
        {
            // Like IsUPMemory, this keeps ID 2 and drops only ID 3.
            return (IsUPMMRTC(physicalID) && (0x0003 != physicalID));
        }


        /// <summary>
        /// Check if it's a universal I/O module
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsUPIO(ushort physicalID)
        {
            // Universal I/O covers 0x50 to 0x9F and 0xC0 to 0xC5, and 0xA0 to 0xBF is not
            // included.
            return (  (0x0050 <= physicalID && physicalID <= 0x009F)
					||(0x00C0 <= physicalID && physicalID <= 0x00C5)
					|| IsUPIOHSC(physicalID));
        }


        /// <summary>
        /// True if the slot is valid
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static bool IsValidUPSlot(ushort slot)
		{
            // The range is inclusive at both ends, so it covers five slots, 0 through 4. The lower
            // comparison is always true for a ushort, but it keeps the check symmetric if the
            // minimum ever changes.
            return (UPPlugIn_SLOT_MIN <= slot && slot <= UPPlugIn_SLOT_MAX);
		}

        /// <summary>
        /// True if the mudule is valid for the slot.  Memory and RTC modules are only valid in the first slot
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsValidUPModuleForSlot(ushort slot, ushort physicalID)
        {
            // Memory and RTC modules (physical IDs 1 to 31) are accepted only in slot 0. Every
            // other ID only needs the slot to be in range, so this check does not reject the
            // empty-slot or invalid IDs.
            if (IsUPMMRTC(physicalID) == false)
            {
                return IsValidUPSlot(slot);
            }
            else
            {
                // Memory and RTC IDs pass only for slot 0.
                return (slot == UPPlugIn_SLOT_MIN);
            }
        }


        /// <summary>
        /// True if the module can be plugged into the controller type
        /// </summary>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool IsValidUPModuleForController(ushort physicalID)
        {
            // On a Micro820, every ID in the memory/RTC range is rejected, whatever the slot. The
            // result depends on SuperTDB.Instance, so it can change with the selected controller.
            if (IsUPMMRTC(physicalID) == true && SuperTDB.Instance.IsMicro820 == true)
            {
                return false;
            }
            // Every other module is allowed on every controller.
            return true;
        }


        /// <summary>
        /// True if the module can be plugged into the slot
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="physicalID"></param>
        /// <returns></returns>
        public static bool CheckValidUPModule(ushort slot, ushort physicalID)
        {
            // The controller check runs first, so a memory module on a Micro820 fails before its
            // slot is looked at.
            return IsValidUPModuleForController(physicalID) && IsValidUPModuleForSlot(slot, physicalID);

        }


        /// <summary>
        /// True if the slot is valid
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static bool IsValidUPCommsChannel(ushort channel)
		{
            // Only channels 5 through 9 belong to plug-in slots. The embedded channels (2, 3, 4
            // and 10) and the reserved and invalid IDs all fall outside this range.
            return (COMMSChannelID_UNIV_SLOT_MIN <= channel && channel <= COMMSChannelID_UNIV_SLOT_MAX);
		}


        /// <summary>
        /// Convert the channel ID to the UP slot
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static ushort COMMSChannel2UPSlot(ushort channel)
        {
            // A valid channel maps to a zero-based slot by subtracting
            // COMMSChannelID_UNIV_SLOT_MIN, so channel 5 gives slot 0 and channel 9 gives slot 4.
            // Any other channel, including the embedded ones, gives UPPlugIn_SLOT_INVALID
            // (0xFFFF).
            return (ushort)(IsValidUPCommsChannel(channel) ? 
                            (channel - COMMSChannelID_UNIV_SLOT_MIN) : 
                            PPICDConstants.UPPlugIn_SLOT_INVALID);
		}


        /// <summary>
        /// Convert the UP slot to the channel ID
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static ushort UPSlot2COMMSChannel(ushort slot)
		{
			// This is the inverse of COMMSChannel2UPSlot: slot 0 gives channel 5 and slot 4 gives
			// channel 9. An out-of-range slot, including UPPlugIn_SLOT_INVALID, gives
			// COMMSChannelID_INVALID (0). The cast is safe because the largest result is 9.
			return (ushort)(IsValidUPSlot(slot) ?
                                (slot + COMMSChannelID_UNIV_SLOT_MIN) :
                                COMMSChannelID_INVALID);
		}
		#endregion

		#region gets

        /// <summary>
        /// Get the RTS On/Off bounds
        /// </summary>
        public static ushort[] RtsOffBounds
        {
            // Each bounds getter returns a clone so a caller that writes into the returned array
            // cannot change the shared limits. Element 0 is the minimum and element 1 the maximum,
            // both inclusive by convention.
            get { return (ushort[])(_RtsOffBounds.Clone()); }
        }


        /// <summary>
        /// Get the RTS On/Off bounds
        /// </summary>
        public static ushort[] RtsSendDelayBounds
        {
            get { return (ushort[])(_RtsSendDelayBounds.Clone()); }
        }


        /// <summary>
        /// Get the DF1 station address bounds
        /// </summary>
        public static ushort[] DF1StationAddrBounds
        {
            get { return (ushort[])(_DF1StationAddrBounds.Clone()); }
        }


        /// <summary>
        /// Get the DF1 Ack timeout bounds
        /// </summary>
        public static uint[] DF1AckTimeoutBounds
        {
            get { return (uint[])(_DF1AckTimeoutBounds.Clone()); }
        }

        /// <summary>
        /// Get the DF1 Nak retried bounds
        /// </summary>
        public static byte[] DF1NakRetriesBounds
        {
            // The DF1NakRetriesBounds getter clones _DF1EnqRetriesBounds, so changing the ENQ
            // bounds also changes the NAK bounds seen by callers, while edits to
            // _DF1NakRetriesBounds have no effect here.
            get { return (byte[])(_DF1EnqRetriesBounds.Clone()); }
        }

        /// <summary>
        /// Get the DF1 ENQ retried bounds
        /// </summary>
        public static byte[] DF1EnqRetriesBounds
        {
            get { return (byte[])(_DF1EnqRetriesBounds.Clone()); }
        }

        /// <summary>
        /// Get the DF1 Xmit retried bounds
        /// </summary>
        public static byte[] DF1XmitRetriesBounds
        {
            get { return (byte[])(_DF1XmitRetriesBounds.Clone()); }
        }


        /// <summary>
        /// Get the DF1 Reply message bounds
        /// </summary>
        public static uint[] DF1ReplyMsgWaitBounds
        {
            get { return (uint[])(_DF1ReplyMsgWaitBounds.Clone()); }
        }


        /// <summary>
        /// Get the DF1 poll group size bounds
        /// </summary>
        public static ushort[] DF1PollGroupSizeBounds
        {
            get { return (ushort[])(_DF1PollGroupSizeBounds.Clone()); }
        }


        /// <summary>
        /// Get the DF1 slave poll timeout for the bounds
        /// </summary>
        public static uint[] DF1SlavePollTimeoutBounds
        {
            get { return (uint[])(_DF1SlavePollTimeoutBounds.Clone()); }
        }

        /// <summary>
        /// The trim pot getters also return clones, so the shared arrays stay unchanged.
        /// </summary>
        public static ushort[] TrimPotID
        {
            get {return (ushort[])(_TrimPotID.Clone());}
        }
        public static ushort[] LowerLimit
        {
            get { return (ushort[])(_LowerLimit.Clone()); }
        }
        public static ushort[] UpperLimit
        {
            get { return (ushort[])(_UpperLimit.Clone()); }
        }
        public static ushort[] TrimPotValue
        {
            get { return (ushort[])(_TrimPotValue.Clone()); }
        }


        /// <summary>
        /// Get the Modbus unit address range
        /// </summary>
        public static byte[] MBUnitAddressBounds
        {
            get { return (byte[])(_MBUnitAddressBounds.Clone()); }
        }


        /// <summary>
        /// Get the DINT bounds
        /// </summary>
        public static uint[] MBUDINTBounds
        {
            get { return(uint[])(_MBUDINTBounds.Clone()); }
        }


        /// <summary>
        /// Get the RTC year bounds
        /// </summary>
        public static ushort[] RTCYearBounds
        {
            get { return (ushort[])(_RTCYearBounds.Clone()); }
        }

		#endregion


        #region Helper Functions
        /// <summary>
        /// True if the mode is in Run mode.  
        /// </summary>
        /// <param name="internalCM"></param>
        /// <returns></returns>
        public static bool IsRun(this PPICDConstants.InternalControllerMode internalCM)
        {
            // Suspend and the single-scan and single-rung modes count as Run. Fault and Download
            // count as neither Run nor Program.
            switch (internalCM)
            {
                case InternalControllerMode.HardRun:
                case InternalControllerMode.RemoteRun:
                case InternalControllerMode.Suspend:
                case InternalControllerMode.RemoteSuspend:
                case InternalControllerMode.RemoteSingleScan:
                case InternalControllerMode.RemoteSingleRung:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True if the mode is in program
        /// </summary>
        /// <param name="internalCM"></param>
        /// <returns></returns>
        public static bool IsProgram(this PPICDConstants.InternalControllerMode internalCM)
        {
            // Only the two program modes qualify here. Suspend and Fault do not count as Program.
            switch (internalCM)
            {
                case InternalControllerMode.HardProgram:
                case InternalControllerMode.RemoteProgram:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True if the controller is in downloading mode
        /// </summary>
        /// <param name="internalCM"></param>
        /// <returns></returns>
        public static bool IsDownload(this PPICDConstants.InternalControllerMode internalCM)
        {
            // Only the Download member matches.
            return internalCM == PPICDConstants.InternalControllerMode.Download;
        }


        /// <summary>
        /// True if the controller is in a fault state
        /// </summary>
        /// <param name="internalCM"></param>
        /// <returns></returns>
        public static bool IsFaulted(this PPICDConstants.InternalControllerMode internalCM)
        {
            // Only the Fault member matches.
            return internalCM == PPICDConstants.InternalControllerMode.Fault;
        }


        /// <summary>
        /// True if the controller is in suspend mode
        /// </summary>
        /// <param name="internalCM"></param>
        /// <returns></returns>
        public static bool IsSuspend(this PPICDConstants.InternalControllerMode internalCM)
        {
            // Both the local and the remote suspend modes count. IsRun also returns true for
            // these.
            return (internalCM == PPICDConstants.InternalControllerMode.Suspend ||
                        internalCM == PPICDConstants.InternalControllerMode.RemoteSuspend);
        }

        
        /// <summary>
        /// True if the controller is in single rung remote run mode
        /// </summary>
        /// <param name="internalCM"></param>
        /// <returns></returns>
        public static bool IsRemoteSingleRung(this PPICDConstants.InternalControllerMode internalCM)
        {
            return (internalCM == PPICDConstants.InternalControllerMode.RemoteSingleRung);
        }


        /// <summary>
        /// True if the controller is in single scan remote run mode
        /// </summary>
        /// <param name="internalCM"></param>
        /// <returns></returns>
        public static bool IsRemoteSingleScan(this PPICDConstants.InternalControllerMode internalCM)
        {
            return (internalCM == PPICDConstants.InternalControllerMode.RemoteSingleScan);
        }


        /// <summary>
        /// True if the controller is in remote mode
        /// </summary>
        /// <param name="switchPosition"></param>
        /// <returns></returns>
        public static bool IsRemote(this PPICDConstants.MechanicalSwitchPosition switchPosition)
        {
            // These checks read the physical switch position, not the running mode.
            return (switchPosition == PPICDConstants.MechanicalSwitchPosition.Remote);
        }


        /// <summary>
        /// True if the controller is in Hard Run mode
        /// </summary>
        /// <param name="switchPosition"></param>
        /// <returns></returns>
        public static bool IsHardRun(this PPICDConstants.MechanicalSwitchPosition switchPosition)
        {
            return (switchPosition == PPICDConstants.MechanicalSwitchPosition.Run);
        }


        /// <summary>
        /// True if the controller is in Hard Prog mode
        /// </summary>
        /// <param name="switchPosition"></param>
        /// <returns></returns>
        public static bool IsHardProgram(this PPICDConstants.MechanicalSwitchPosition switchPosition)
        {
            return (switchPosition == PPICDConstants.MechanicalSwitchPosition.Program);
        }


        /// <summary>
        /// True if the controller is protected
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static bool IsProtected(this PPICDConstants.PasswordProtected attribute)
        {
            // Only Protected counts as protected.
            return (attribute == PPICDConstants.PasswordProtected.Protected);
        }


        /// <summary>
        /// True if the major errors halted or not
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static bool IsHalted(this PPICDConstants.MajorErrorHalted attribute)
        {
            // Only Halted counts as halted.
            return (attribute == PPICDConstants.MajorErrorHalted.Halted);
        }
        #endregion
    }
}
