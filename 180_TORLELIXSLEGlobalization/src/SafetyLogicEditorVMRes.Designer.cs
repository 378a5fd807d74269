namespace TORLELIX.SLE.Globalization
{
    /// <summary>
    /// Strongly typed access to the SafetyLogicEditorVMRes strings.
    /// </summary>
    public class SafetyLogicEditorVMRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SafetyLogicEditorVMRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORLELIX.SLE.Globalization.SafetyLogicEditorVMRes", typeof(SafetyLogicEditorVMRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string CommunicationsGroupCaption {
            get { return ResourceManager.GetString("CommunicationsGroupCaption", resourceCulture); }
        }

        public static string ConfiguredFeedbacksGroupTitle {
            get { return ResourceManager.GetString("ConfiguredFeedbacksGroupTitle", resourceCulture); }
        }

        public static string ConfiguredMuteGroupTitle {
            get { return ResourceManager.GetString("ConfiguredMuteGroupTitle", resourceCulture); }
        }

        public static string ConfiguredResetsGroupTitle {
            get { return ResourceManager.GetString("ConfiguredResetsGroupTitle", resourceCulture); }
        }

        public static string EmbeddedIOGroupCaption {
            get { return ResourceManager.GetString("EmbeddedIOGroupCaption", resourceCulture); }
        }

        public static string ModbusGroupCaption {
            get { return ResourceManager.GetString("ModbusGroupCaption", resourceCulture); }
        }

        public static string MultiPurposeIOGroupCaption {
            get { return ResourceManager.GetString("MultiPurposeIOGroupCaption", resourceCulture); }
        }

        public static string NCTerminalTypeCaption {
            get { return ResourceManager.GetString("NCTerminalTypeCaption", resourceCulture); }
        }

        public static string NOTerminalTypeCaption {
            get { return ResourceManager.GetString("NOTerminalTypeCaption", resourceCulture); }
        }

        public static string NoneItem {
            get { return ResourceManager.GetString("NoneItem", resourceCulture); }
        }

        public static string PlugInIOGroupCaption {
            get { return ResourceManager.GetString("PlugInIOGroupCaption", resourceCulture); }
        }

        public static string TerminalInputsGroupCaption {
            get { return ResourceManager.GetString("TerminalInputsGroupCaption", resourceCulture); }
        }

        public static string TerminalOutputConfigurationGroupCaption {
            get { return ResourceManager.GetString("TerminalOutputConfigurationGroupCaption", resourceCulture); }
        }

        public static string TerminalOutputsGroupCaption {
            get { return ResourceManager.GetString("TerminalOutputsGroupCaption", resourceCulture); }
        }

        public static string MutingMaxMuteTimeNone {
            get { return ResourceManager.GetString("MutingMaxMuteTimeNone", resourceCulture); }
        }

        public static string MutingSynchTimeNone {
            get { return ResourceManager.GetString("MutingSynchTimeNone", resourceCulture); }
        }

        public static string SMF1ChanOverrideFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMF1ChanOverrideFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMF1ChannelFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMF1ChannelFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMF2ChannelsFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMF2ChannelsFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMF2ChannelsFaultBit1FaultMsg {
            get { return ResourceManager.GetString("SMF2ChannelsFaultBit1FaultMsg", resourceCulture); }
        }

        public static string SMF2ChannelsFaultBit2FaultMsg {
            get { return ResourceManager.GetString("SMF2ChannelsFaultBit2FaultMsg", resourceCulture); }
        }

        public static string SMF2ChansOverrideFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMF2ChansOverrideFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMF3ChannelsFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMF3ChannelsFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMF3ChannelsFaultBit1FaultMsg {
            get { return ResourceManager.GetString("SMF3ChannelsFaultBit1FaultMsg", resourceCulture); }
        }

        public static string SMFMuteFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMFMuteFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMFMuteFaultBit1FaultMsg {
            get { return ResourceManager.GetString("SMFMuteFaultBit1FaultMsg", resourceCulture); }
        }

        public static string SMFMuteFaultBit2FaultMsg {
            get { return ResourceManager.GetString("SMFMuteFaultBit2FaultMsg", resourceCulture); }
        }

        public static string SMFMuteLTypeFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMFMuteLTypeFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMFMuteLTypeFaultBit3FaultMsg {
            get { return ResourceManager.GetString("SMFMuteLTypeFaultBit3FaultMsg", resourceCulture); }
        }

        public static string SMFOverrideFaultBit2FaultMsg {
            get { return ResourceManager.GetString("SMFOverrideFaultBit2FaultMsg", resourceCulture); }
        }

        public static string SMFResetFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMFResetFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SMFRestartFaultBit0FaultMsg {
            get { return ResourceManager.GetString("SMFRestartFaultBit0FaultMsg", resourceCulture); }
        }

        public static string SOFOffDelayFaultBit0TooltipMsg {
            get { return ResourceManager.GetString("SOFOffDelayFaultBit0TooltipMsg", resourceCulture); }
        }

        public static string TwoHandFaultBit3FaultMsg {
            get { return ResourceManager.GetString("TwoHandFaultBit3FaultMsg", resourceCulture); }
        }

        public static string MutingMaxMuteTime10s {
            get { return ResourceManager.GetString("MutingMaxMuteTime10s", resourceCulture); }
        }

        public static string MutingMaxMuteTime20s {
            get { return ResourceManager.GetString("MutingMaxMuteTime20s", resourceCulture); }
        }

        public static string MutingMaxMuteTime30s {
            get { return ResourceManager.GetString("MutingMaxMuteTime30s", resourceCulture); }
        }

        public static string MutingMaxMuteTime60s {
            get { return ResourceManager.GetString("MutingMaxMuteTime60s", resourceCulture); }
        }

        public static string MutingMaxMuteTime300s {
            get { return ResourceManager.GetString("MutingMaxMuteTime300s", resourceCulture); }
        }

        public static string MutingMaxMuteTime900s {
            get { return ResourceManager.GetString("MutingMaxMuteTime900s", resourceCulture); }
        }

        public static string MutingMaxMuteTime1800s {
            get { return ResourceManager.GetString("MutingMaxMuteTime1800s", resourceCulture); }
        }

        public static string MutingMaxMuteTime3600s {
            get { return ResourceManager.GetString("MutingMaxMuteTime3600s", resourceCulture); }
        }

        public static string MutingMaxMuteTime28800s {
            get { return ResourceManager.GetString("MutingMaxMuteTime28800s", resourceCulture); }
        }

        public static string MutingSynchTime3s {
            get { return ResourceManager.GetString("MutingSynchTime3s", resourceCulture); }
        }

        public static string MutingSynchTime6s {
            get { return ResourceManager.GetString("MutingSynchTime6s", resourceCulture); }
        }

        public static string MutingSynchTime30s {
            get { return ResourceManager.GetString("MutingSynchTime30s", resourceCulture); }
        }

        public static string MutingSynchTime90s {
            get { return ResourceManager.GetString("MutingSynchTime90s", resourceCulture); }
        }

        public static string MutingSynchTime180s {
            get { return ResourceManager.GetString("MutingSynchTime180s", resourceCulture); }
        }
    }
}
