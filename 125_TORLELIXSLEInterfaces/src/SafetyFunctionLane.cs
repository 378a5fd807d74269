namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Represents 4 categories of instances: SMF, LLA, LLB, SOF.
    /// </summary>
    public enum SafetyFunctionLane
    {
        /// <summary>
        /// SMF instances.
        /// </summary>
        SMF,

        /// <summary>
        /// LLA instances.
        /// </summary>
        LLA,

        /// <summary>
        /// LLB instances.
        /// </summary>
        LLB,

        /// <summary>
        /// SOF instances.
        /// </summary>
        SOF,

        // Other names the editor layers use for the same lanes.
        Smf = SMF,
        LineDiagnostic = LLA,
        LineDiagnosticB = LLB,
        SoftwareFunction = SOF,
        // Names the view models and views use: the input (SMF) lane, the logic lanes
        // (LatchLane and SafetyBase are LLA, LogicLane and LLABase are LLB) and the output lane.
        InputLane = SMF,
        Sum = SMF,
        Common = SMF,
        LFLane = SMF,
        Lane0 = SMF,
        Bypass = SMF,
        Standard = SMF,
        LatchLane = LLA,
        SafetyBase = LLA,
        LogicLane = LLB,
        LLABase = LLB,
        OutputLane = SOF,
        SOM = SOF,
        OFIC = SOF
    }
}
