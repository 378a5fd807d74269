namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Defines all safety function block categories.
    /// </summary>
    public enum FunctionBlockCategory
    {
        /// <summary>
        /// Function category: e-stop.
        /// </summary>
        EStop = 1,

        /// <summary>
        /// Function category: e-switch.
        /// </summary>
        ESwitch = 2,

        /// <summary>
        /// Function category: feedback.
        /// </summary>
        Feedback = 3,

        /// <summary>
        /// Function category: G-switch.
        /// </summary>
        GSwitch = 4,

        /// <summary>
        /// Function category: light curtain.
        /// </summary>
        LightCurtain = 5,

        /// <summary>
        /// Function category: muting.
        /// </summary>
        Muting = 6,

        /// <summary>
        /// Function category: reset.
        /// </summary>
        Reset = 7,

        /// <summary>
        /// Function category: restart.
        /// </summary>
        Restart = 8,

        /// <summary>
        /// Function category: safety mats.
        /// </summary>
        SafetyMats = 9,

        /// <summary>
        /// Function category: single wire.
        /// </summary>
        SingleWire = 10,

        /// <summary>
        /// Function category: two hand.
        /// </summary>
        TwoHand = 11,

        /// <summary>
        /// Function category: alternative.
        /// </summary>
        Alternative = 12,

        /// <summary>
        /// Function category: LLA.
        /// </summary>
        LLA = 13,

        /// <summary>
        /// Function category: LLB.
        /// </summary>
        LLB = 14,

        /// <summary>
        /// Function category: SOF.
        /// </summary>
        SOF = 15,

        /// <summary>
        /// Function category: SensaGuard.
        /// </summary>
        SensaGuard = 16,

        /// <summary>
        /// Function category: standard signal.
        /// </summary>
        StandardSignal = 17,

        Mute = Muting,
        StandardInput = StandardSignal,

        /// <summary>
        /// Function category: muting override.
        /// </summary>
        Override = 18
    }

    /// <summary>
    /// IO pin type to represent 3 colors on UI.
    /// </summary>
    public enum IOPinType
    {
        /// <summary>
        /// Indicate the pin is input.
        /// </summary>
        Input,

        /// <summary>
        /// Indicate the pin is output.
        /// </summary>
        Output,

        /// <summary>
        /// Indicate the pin is multi functional -> can be both input and output.
        /// </summary>
        Multi_Functional,

        // Other names used for the same pin types.
        InputPin = Input,
        OutputPin = Output,
        Standard = Input,
        Multifunction = Multi_Functional,
        MultiFuncIO = Multi_Functional,
        MultiPurpose = Multi_Functional,

        /// <summary>
        /// A muting input.
        /// </summary>
        Muting = 3,

        /// <summary>
        /// A cross-loop terminal.
        /// </summary>
        Cross = 4
    }

    /// <summary>
    /// IO pin state to represnet 3 kinds of colors of a pin on UI.
    /// </summary>
    public enum IOPinState
    {
        /// <summary>
        /// A pin is in selected mode.
        /// </summary>
        Selected,

        /// <summary>
        /// A pin has been connected to another one.
        /// </summary>
        Connected,
        
        /// <summary>
        /// A pin is in normal state.
        /// </summary>
        Default,

        /// <summary>
        /// A pin whose state is not known yet, or that cannot be used.
        /// </summary>
        Unknown,
        Disabled,

        /// <summary>
        /// Monitoring states shown in a pin's name.
        /// </summary>
        S0,
        S1,
        S2
    }

    /// <summary>
    /// IO Source defines that, which port an input config belongs to.
    /// </summary>
    public enum IOSource
    {
        /// <summary>
        /// Where an input config comes from: the embedded terminals, one of two plug-in slots, or
        /// Modbus.
        /// </summary>
        Embedded,
        Plugin_1,
        Plugin_2,
        Modbus,
        // Names the view models use: the embedded terminals, the plug-in in slot 0 and in slot 1,
        // and the Modbus inputs of the communication (GuardLogic) plug-in.
        OnboardIO = Embedded,
        PlugIn1 = Plugin_1,
        Plugin0 = Plugin_1,
        ExtensionIO1 = Plugin_1,
        SafetyPlugin1 = Plugin_1,
        HostPlugin = Plugin_1,
        PlugIn2 = Plugin_2,
        Plugin1 = Plugin_2,
        ExtensionIO2 = Plugin_2,
        SafetyPlugin2 = Plugin_2,
        SafetyPlugin = Plugin_2,
        GuardLogicPlugin = Modbus,

        /// <summary>
        /// A terminal with no source (not connected).
        /// </summary>
        None = 0xFF
    }
}
