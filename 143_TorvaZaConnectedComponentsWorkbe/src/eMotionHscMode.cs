using System.Xml.Serialization;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
      /// <summary>
      /// Members take implicit values 0 to 3 in declaration order; reordering changes stored
      /// numbers.
      /// </summary>
      public enum eMotionHscMode
    {
        Identification,
        FBMotion,
        HSCCounting,
        HighSpeedIO,
        /// <summary>Named by UniversalPortConfig; the next free value.</summary>
        GeneralIO,
        /// <summary>
        /// Named by the HSC page (136) and its instruction counters; new modes take the next free
        /// value. The motion mode with pulse train is the feedback axis mode, and the instruction
        /// mode is the one whose counters exist (single ring counter).
        /// </summary>
        HSCInstructionMode,
        UserDefineFBModeWithPulseTrain,
        MotionHSCModeWithPulseTrain = FBMotion,
        InstructionsMode = HSCInstructionMode,
        SingleRingCounter = HSCInstructionMode,
        /// <summary>
        /// The other names that 136 and 106 read: the feedback axis (motion) mode, plain counting,
        /// identification with no configuration, and the user-defined function block mode.
        /// </summary>
        FB = FBMotion,
        FBAxis = FBMotion,
        Motion = FBMotion,
        Axis_Control = FBMotion,
        NonBufferMode = FBMotion,
        CCW = FBMotion,
        HSCCount = HSCCounting,
        NoConfig = Identification,
        Identification_CIP = Identification,
        UDFB = UserDefineFBModeWithPulseTrain
    }
}
