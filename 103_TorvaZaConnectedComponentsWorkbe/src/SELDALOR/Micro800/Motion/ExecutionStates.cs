namespace SELDALOR.Micro800.Motion
{
    /// <summary>
    /// States of an axis controlled by a motion control function block as described by axis status instance object.
    /// </summary>
    public enum MotionControl
    {
        /// <summary>
        /// The numeric values are the states reported by the axis status object, so they must not
        /// be renumbered.
        /// </summary>
        MC_DISABLED = 0,
        MC_STANDSTILL = 1,
        MC_DISC_MOTION = 2,
        MC_CONT_MOTION = 3,
        MC_HOMING = 4,
        MC_SYNC_MOTION = 5,
        MC_STOPPING = 6,
        MC_ERROR_STOP = 7,
    }

    public enum ActiveLevel
    {
        LowActive =0,
        HighActive =1,
    }


    public enum PulseType
    {
        Hold = 0,
        Reset = 1,
        TouchProbeInput = 2,
    }

    public enum DirectionPolarity
    {
        NonInverted = 0,
        Inverted = 1,
    }

    public enum EmergencyStopType
    {
        Immediate = 0,
        /// <summary>
        /// The member name is spelled "Decelaration". Renaming it breaks references to it.
        /// </summary>
        Decelaration = 1,
        // Added for 136: its names for the stops above; its fast stop skips the deceleration settings
        // (136 MotionValidators): the immediate stop.
        StopTypeFastStop = Immediate,
        MC_DECELERATE_TO_STOP = Decelaration,
    }

    public enum SoftwareLimitUse
    {
        Disable = 0,
        Enable = 1,
        // Added for 136: its names for the two values above.
        Off = Disable,
        On = Enable,
        Disabled = Disable,
        Enabled = Enable,
    }

    public enum HardStop
    {
        Off = 0,
        On = 1,
    }

    public enum UseSelection
    {
        NotUse = 0,
        Use = 1,
        // Added for 136: its name for Use.
        Enabled = Use,
    }

    public enum RotaryMode
    {
        Rollover = 0,
        Linear = 1,
    }

    /// <summary>
    /// The values are sparse device codes (6, 8, 10), not ordinals. Casting any other integer gives
    /// an undefined member.
    /// </summary>
    public enum CountingMode
    {
        QuadratureX1 = 6,
        QuadratureX4 = 8,
        QuadratureX2 = 10,
        // Added for 136: its name for value 6, the default when paired (136 MotionFBAxisGeneralConfigViewModel).
        FBMotion_00006 = QuadratureX1,
    } // CountingMode

    public enum HomeDirectionMode
    {
        CW = 0,
        CCW = 1
    }
    /// <summary>
    /// Axis N maps to instance 334+N, so axis 2 is instance 336. Four axes are covered, 0 through
    /// 3.
    /// </summary>
    public enum MotionAxisStatusInstanceID
    {
        Axis0 = 334,
        Axis1 = 335,
        Axis2 = 336,
        Axis3 = 337,
        // Added for 136: its names for the axes above.
        M_AXIS_0 = Axis0,
        M_AXIS_1 = Axis1,
        M_AXIS_2 = Axis2,
        M_AXIS_3 = Axis3,
    }

    /// <summary>
    /// Zero means no valid direction, and Both (3) has both bits of CW (1) and CCW (2) set.
    /// </summary>
    public enum DirectionMode
    {
        Invalid =0,
        CW = 1,
        CCW =2,
        Both =3,
    }

    /// <summary>
    /// Common error codes returned by the motion function blocks.
    /// </summary>
    public enum MotionFunctionBlockError
    {
        /// <summary>
        /// No error was detected when executing the motion control function block.
        /// </summary>
        MC_FB_ERR_NO = 0,
        /// <summary>
        /// The command is not accepted since the current state of the axis does not correspond to the prescribed state.
        /// </summary>
        MC_FB_ERR_WRONG_STATE = 1,
        /// <summary>
        /// Speed or acceleration/deceleration is out of operating range.
        /// </summary>
        MC_FB_ERR_RANGE = 2,
        /// <summary>
        /// Function block has been called with invalid parameter data.
        /// </summary>
        MC_FB_ERR_PARAM = 3,
        /// <summary>
        /// Axis number is out of configured range (0 -3),unused axis number or mapping error.
        /// </summary>
        MC_FB_ERR_AXISNUM = 4,
        /// <summary>
        /// Function block was used when the mechanical bit setting is invalid.
        /// </summary>
        MC_FB_ERR_MECHAN = 5,
        /// <summary>
        /// Drive power is not on, motion operation is not possible.
        /// </summary>
        MC_FB_ERR_NOPOWER = 6,
        /// <summary>
        /// Function block resources are exhausted.
        /// </summary>
        MC_FB_ERR_RESOURCE = 7,
        /// <summary>
        /// Failed to calculate profile for moving axis.
        /// </summary>
        MC_FB_ERR_PROFILE = 8,
        /// <summary>
        /// Error value due to velocity control.
        /// </summary>
        MC_FB_ERR_VELOCITY = 9,
        /// <summary>
        /// Attempt was made to move in a direction not allowed based upon software position limits value.
        /// </summary>
        MC_FB_ERR_SOFT_LIMIT = 10,
        /// <summary>
        /// A hard limit has been detected.
        /// </summary>
        MC_FB_ERR_HARD_LIMIT = 11,
        /// <summary>
        /// A forward or reverse logical limit prohibits the requested function block action. 
        /// </summary>
        MC_FB_ERR_LOG_LIMIT = 12,
        /// <summary>
        /// Error occurred during drive operation.
        /// </summary>
        MC_FB_ERR_ENGINE = 13,
        /// <summary>
        /// Execution of axis motion without homing at first.
        /// </summary>
        MC_FB_ERR_NOT_HOMED = 16,
        /// <summary>
        /// Input Parameter set has been edited.
        /// </summary>
        MC_FB_PARAM_MODIFIED = 128,
        // Added for 136: its names for the codes above.
        Mc_FB_ERR_NONE = MC_FB_ERR_NO,
        Mc_FB_ERR_WRONG_STATE = MC_FB_ERR_WRONG_STATE,
        Mc_FB_ERR_RANGE = MC_FB_ERR_RANGE,
        Mc_FB_ERR_PARAM = MC_FB_ERR_PARAM,
        Mc_FB_ERR_AXISNUM = MC_FB_ERR_AXISNUM,
        Mc_FB_ERR_MECHAN = MC_FB_ERR_MECHAN,
        Mc_FB_ERR_NOPOWER = MC_FB_ERR_NOPOWER,
        Mc_FB_ERR_RESOURCE = MC_FB_ERR_RESOURCE,
        Mc_FB_ERR_PROFILE = MC_FB_ERR_PROFILE,
        Mc_FB_ERR_VELOCITY = MC_FB_ERR_VELOCITY,
        Mc_FB_ERR_SOFT_LIMIT = MC_FB_ERR_SOFT_LIMIT,
        Mc_FB_ERR_HARD_LIMIT = MC_FB_ERR_HARD_LIMIT,
        Mc_FB_ERR_LOG_LIMIT = MC_FB_ERR_LOG_LIMIT,
        Mc_FB_ERR_ENGINE = MC_FB_ERR_ENGINE,
        Mc_FB_ERR_NOT_HOMED = MC_FB_ERR_NOT_HOMED,
        Mc_FB_PARAM_MODIFIED = MC_FB_PARAM_MODIFIED,
        MC_FB_ERR_OK = MC_FB_ERR_NO,
    }
}
