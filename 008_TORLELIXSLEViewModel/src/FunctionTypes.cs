using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Firmware type ids of the input (SMF) function blocks, as the fault matrix and the test
    /// sources use them (compared with FunctionBlockVM.Type). Each value is distinct; the muting
    /// types are contiguous ranges.
    /// </summary>
    public static class FbType
    {
        public const byte Relay = ConstDefines.TwoChannelsBlockTypeId;
        public const byte TestSources = ConstDefines.ThreeChannelsBlockTypeId;
        public const byte TwoHand = ConstDefines.TwoHandTypeId;
        public const byte Mat = ConstDefines.SafetyMatsTypeId;
        public const byte SLERelayOutput = 0x0B;
        public const byte PauseList = ConstDefines.ResetTypeId;
        public const byte SingleChanOverride = ConstDefines.OneChannelOverrideTypeId;
        public const byte DualChanOverride = ConstDefines.TwoChannelOverrideTypeId;
        public const byte Restart = ConstDefines.RestartTypeId;
        public const byte Simultaneous = ConstDefines.TwoMutingStartTypeId;
        public const byte TableBasedMuting = ConstDefines.TwoMutingEndTypeId;
        public const byte Simultaneous_NC = ConstDefines.FourMutingStartTypeId;
        public const byte TableBasedMuting_NC = ConstDefines.FourMutingEndTypeId;
        public const byte Lightcurtain = ConstDefines.LTypeMutingTypeId;
    }

    /// <summary>
    /// Firmware type ids of the output function blocks: Manual is the odd id of each pair, Ram
    /// (automatic) the even one.
    /// </summary>
    public enum SMFFBType : byte
    {
        SOFManual = ConstDefines.ImmediatelyManualTypeId,
        SOFRam = ConstDefines.ImmediatelyAutomaticTypeId,
        OffDelaySingleManual = ConstDefines.OffDelayNotRetriggerableManualTypeId,
        OffDelaySingleRam = ConstDefines.OffDelayNotRetriggerableAutomaticTypeId,
        OffDelaySingleManualRetriggerable = ConstDefines.OffDelayRetriggerableManualTypeId,
        OffDelaySingleRamRetriggerable = ConstDefines.OffDelayRetriggerableAutomaticTypeId,
        JOGManual = ConstDefines.JoggingManualTypeId,
        JOGRam = ConstDefines.JoggingAutomaticTypeId
    }

    /// <summary>
    /// Type ids the online monitor and the V7 editor look for.
    /// </summary>
    public enum SmfType : byte
    {
        LightCurtain = ConstDefines.LightCurtainTypeId,
        MuteLamp = ConstDefines.MuteLampTypeId,
        DCOverrideChannelA = ConstDefines.OneChannelOverrideTypeId,
        DCOverrideChannelB = ConstDefines.TwoChannelOverrideTypeId
    }
}
