namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Defines the connected data types. Used together with ConnectionInformation in ConnectionChangedEventArgs.
    /// </summary>
    public enum ConnectedFunctionType : byte
    {
        /// <summary>
        /// Represents data type from a SMF instance.
        /// </summary>
        SMF = 10,

        /// <summary>
        /// Represents data type from a LLA instance.
        /// </summary>
        LLA = 11,

        /// <summary>
        /// Represents data type from a LLA passthrough block instance.
        /// </summary>
        LLAPassThrough = 12,

        // The pin sources as the model and view models name them: an SMF output (no index), a
        // function block output (no index) and an LLA pass-through (with index).
        LFFunctionBlockOutput = SMF,
        MonitoredSafetyFunction = LLA,
        SOF = LLA,
        LLB = LLAPassThrough
    }

    /// <summary>
    /// The constants defined in this class is limited to be used by safety logic editor. 
    /// For other places, please go to check SLDL_Constants.
    /// </summary>
    public static class ConstDefines
    {
        /// <summary>
        /// Upper bound for output terminals used by the editor.
        /// </summary>
        public const int OutputTerminalsMaxCount = 10;

        /// <summary>
        /// WARNING!!
        /// Please replacing FirstTerminalIdOfEmbeddedOutputGroup in function SLDL_Math_Library with this one, if you wanna change this value!
        /// </summary>
        public const byte EmbeddedOutputTerminalStartIndex = 12;

        /// <summary>
        /// See loading file -> node HWDefLinearSpace in projector xml document.
        /// </summary>
        public const int SMFTargetsCount = 24;

        /// <summary>
        /// See loading file -> node HWDefLinearSpace in projector xml document.
        /// </summary>
        public const int LLATargetsCount = 16;

        /// <summary>
        /// See loading file -> node HWDefLinearSpace in projector xml document.
        /// </summary>
        public const int LLBTargetsCount = 16;

        /// <summary>
        /// See loading file -> node HWDefLinearSpace in projector xml document.
        /// </summary>
        public const int SOFTargetsCount = 16;

        /// <summary>
        /// NOT include not-used block, typeId = 0.
        /// </summary>
        public const int MinFunctionTargetCountForOneFunctionBlock = 1;

        /// <summary>
        /// LLA takes between 2 and 24 inputs. The upper limit equals SMFTargetsCount.
        /// </summary>
        public const int LLAMinInputCount = 2;
        public const int LLAMaxInputCount = 24;
        
        /// <summary>
        /// LLB takes between 2 and 40 inputs, which is 24 SMF plus 16 LLA entries and matches the
        /// five LLB parameter bytes.
        /// </summary>
        public const int LLBMinInputCount = 2;
        public const int LLBMaxInputCount = 40;

        public const int NOTInputCount = 1;
        public const int PassThroughInputCount = 1;

        public const int ORWithMuteInputCount = 1;
        /// <summary>
        /// Unique ids and type ids are separate number spaces, so the same value can appear in
        /// both, such as 17 for TwoHand2NO and for reset.
        /// </summary>
        public const byte ORWithMuteUniqueId = 19;

        public const byte LightCurtainTypeId = 2;
        public const byte LightCurtainUniqueId = 11;

        public const byte TwoHand2NOUniqueId = 17;

        /// <summary>
        /// Alternative blocks use unique ids from 18 to 24 inclusive.
        /// </summary>
        public const byte AlternativeMinUniqueId = 18;
        public const byte AlternativeMaxUniqueId = 24;

        /// <summary>
        /// Corresponds to SMF typeId = 35, affects input terminals count
        /// </summary>
        public const byte StandardSignalUniqueId = 35;

        public const byte TwoHandTypeId = 4;
        public const byte SafetyMatsTypeId = 5;

        public const byte FeedbackTypeId = 16;

        public const byte ResetTypeId = 17;
        public const byte RestartTypeId = 21;

        public const byte SMFParamNotUsedValue = 0;
        
        public const byte RestartParam3UsedForLLA = 10;
        public const byte RestartParam3UsedForLLB = 11;

        /// <summary>
        /// 0xFF marks an invalid or unset value in several parameters, while reset parameters
        /// default to 0x00 instead.
        /// </summary>
        public const byte SOFParam0InvalidValue = 0xFF;

        public const byte MuteLampParamInvalidValue = 0xFF;

        public const byte OverrideParam2InvalidValue = 0xFF;

        public const byte ResetParam1DefaultValue = 0x00;
        public const byte ResetParam2DefaultValue = 0x00;

        public const byte RestartParam3DefaultValue = 0x00;
        /// <summary>
        /// Restart param1 defaults to the 0xFF marker, but param3 defaults to 0.
        /// </summary>
        public const byte RestartParam1DefaultValue = 0xFF;

        public const byte DiscepencyTimeDefaultValue = 2;

        /// <summary>
        /// Shares the value 4 with TwoHandTypeId; which one applies depends on the lane.
        /// </summary>
        public const byte PassThroughTypeId = 4;

        /// <summary>
        /// For test source, default 19.02 use only override outputs, aka, 18-19.
        /// </summary>
        public const byte OneChannelOverrideTypeId = 18;
        public const byte TwoChannelOverrideTypeId = 19;

        /// <summary>
        /// The muting type ids form inclusive ranges: 33-42 for two-sensor muting and 49-58 for
        /// four-sensor muting.
        /// </summary>
        public const byte TwoMutingStartTypeId = 33;
        public const byte TwoMutingEndTypeId = 42;

        public const byte FourMutingStartTypeId = 49;
        public const byte FourMutingEndTypeId = 58;

        public const byte LTypeMutingTypeId = 65;

        /// <summary>
        /// LLB type ids are listed here; some of their values repeat values used by SOF type ids
        /// below.
        /// </summary>
        public const byte ORTypeId = 0x02;
        public const byte NotTypeId = 0x07;
        public const byte ANDWithRestartTypeId = 17;
        public const byte ORWithRestartTypeId = 18;

        /// <summary>
        /// SOF type ids come in manual and automatic pairs, with the manual type odd and the
        /// automatic type even.
        /// </summary>
        public const byte ImmediatelyManualTypeId = 0x01;
        public const byte ImmediatelyAutomaticTypeId = 0x02;

        public const byte OnDelayManualTypeId = 0x03;
        public const byte OnDelayAutomaticTypeId = 0x04;

        public const byte OffDelayNotRetriggerableManualTypeId = 0x05;
        public const byte OffDelayNotRetriggerableAutomaticTypeId = 0x06;

        public const byte OffDelayRetriggerableManualTypeId = 0x07;
        public const byte OffDelayRetriggerableAutomaticTypeId = 0x08;

        public const byte JoggingManualTypeId = 0x09;
        public const byte JoggingAutomaticTypeId = 0x0A;

        public const byte MuteLampTypeId = 0x10;

        public const byte NotUsedTypeId = 0x00;

        public const byte ThreeNCUniqueId = 23;

        /// <summary>
        /// Marks a pin that has no connection. It must stay different from DataBlockSeperator.
        /// </summary>
        public const byte NonConnectionFlag = 0xFE;

        /// <summary>
        /// Separates data blocks in packed data, so 0xFF must not appear as real data there.
        /// </summary>
        public const byte DataBlockSeperator = 0xFF;

        public const byte OneChannelBlockTypeId = 0x01;
        public const byte TwoChannelsBlockTypeId = 0x02;
        public const byte ThreeChannelsBlockTypeId = 0x03;

        public const int CommonSOFOutputConfigDefaultCount = 2;

        public const int MuteLampOutputConfigDefaultCount = 1;
    }
}
