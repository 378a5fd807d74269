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
        StandardSignal = 17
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
        Multi_Functional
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
        Default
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
        Modbus
    }
}
