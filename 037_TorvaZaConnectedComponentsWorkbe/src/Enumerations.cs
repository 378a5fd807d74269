namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// Controller Operating Modes
    /// </summary>
    public enum ControllerMode
    {
        /// <summary>
        /// Controller in unknown state
        /// </summary>
        Unknown,

        /// <summary>
        /// Controller is in Run Mode
        /// </summary>
        Run,

        /// <summary>
        /// Controller is in Program Mode
        /// </summary>
        Program,
        // The connected controller's names for the same modes.
        INVALID = Unknown,
        RUN = Run,
        PROG = Program,
        // The presenters' names for the modes in remote switch position, no value given: the next free ones.
        RemoteRun = 3,
        RemoteProgram = 4,
        // Added for 136: its names for the unknown mode (what the connected controller reports outside
        // normal operation) and the program mode.
        NotKnown = Unknown,
        ProgramMode = Program,
    }

    /// <summary>
    /// Reason controller state is changing
    /// </summary>
    public enum ControllerStateChangeHint
    {
        /// <summary>
        /// Controller state is unchanged
        /// </summary>
        NoChange = 0x0000,

        /// <summary>
        /// Controller operation mode has changed
        /// </summary>
        ModeChanged = 0x0001,

        /// <summary>
        /// Controller protection state has changed
        /// </summary>
        ProtectionChanged = 0x0002,

        /// <summary>
        /// Controller operation mode and protection state have changed
        /// </summary>
        ModeAndProtectionChanged = 0x0003,

        /// <summary>
        /// Controller action hint has changed
        /// </summary>
        UserActionChanged = 0x0004,
        // The connected controller's names; OperationInProgress has no value given: the next free one.
        INVALID = NoChange,
        MECHSWITCH_INTERNALCM_CHANGED = ModeChanged,
        PWDPROTECT_CHANGED = ProtectionChanged,
        ALL_CHANGED = ModeAndProtectionChanged,
        ActionCompleted = UserActionChanged,
        OperationInProgress = 0x0005
    }

    /// <summary>
    /// Actions taken by the user for online operations (e.g. Download, Upload)
    /// </summary>
    public enum UserAction
    {
        /// <summary>
        /// User has no configuration to controller operation
        /// </summary>
        Idle = 0, // This is the default value

        /// <summary>
        /// User has execute Download
        /// </summary>
        Download = 1,

        /// <summary>
        /// User has executed Upload
        /// </summary>
        Upload = 2,

        /// <summary>
        /// User has executed Incremental Build
        /// </summary>
        Build = 3, // For the primary target device

        /// <summary>
        /// User has entered debug mode (local and remote)
        /// </summary>
        Debug = 4,

        /// <summary>
        /// User is performing a combined on-line edit and debug operation
        /// </summary>
        OnlineChange = 5,
        // The connected controller's names; BuildTarget, Logic, CANCEL, UPDATE and UPDATE_HEADLESS
        // have no value given: the next free ones.
        None = Idle,
        IDLE = Idle,
        DOWNLOAD = Download,
        UPLOAD = Upload,
        BUILD = Build,
        Building = Build,
        DEBUG = Debug,
        ONLINE_CHANGE = OnlineChange,
        ChangingOnline = OnlineChange,
        BuildTarget = 6,
        Logic = 7,
        CANCEL = 8,
        UPDATE = 9,
        UPDATE_HEADLESS = 10,
        // Run-mode download's actions, no value given: the next free ones.
        EnterRmd = 11,
        ConnectedDesign = 12,
        // The presenters' names; Online and ForceControllerReset have no value given: the next free ones.
        NoAction = Idle,
        Online = 13,
        ForceControllerReset = 14,
        // Added for 136 (names its callers read): Downloading and Uploading are its names for Download and
        // Upload (same resource texts); Connecting is the action an offline controller state keeps (136
        // ControllerState): ForceControllerReset; the others have no value given: the next free values.
        Downloading = Download,
        Uploading = Upload,
        Connecting = ForceControllerReset,
        Configuring = 15,
        NewUpload = 16,
        MovingToProgram = 17,
        MovingToRun = 18,
        FirmwareUpdate = 19,
        ShuttingDown = 20,
        SelectOnlinePath = 21,
    }

    /// <summary>
    /// Operating mode
    /// </summary>
    public enum SoftModeChange
    {
        /// <summary>
        /// Mode has not changed
        /// </summary>
        NoChange,

        /// <summary>
        /// Controller is in Program mode
        /// </summary>
        Program,

        /// <summary>
        /// Controller is in Run mode
        /// </summary>
        Run,
        None = NoChange,
        GoToProgram = Program,
        GoToRun = Run
    }

    /// <summary>
    /// Status of controller
    /// </summary>
    public enum OperatingState
    {
        /// <summary>
        /// Controller is operational
        /// </summary>
        OK,

        /// <summary>
        /// Controller is faulted
        /// </summary>
        Faulted,

        /// <summary>
        /// Controller is in download
        /// </summary>
        Download,
        // The connected controller's names; INVALID has no value given: the next free one.
        NORMAL = OK,
        FAULTED = Faulted,
        IN_DOWNLOAD = Download,
        INVALID = 3,
        // The presenters' names for the three states the connected controller reports and the display table keys on
        // (136 ControllerState stores the state's action, switch and mode in its case of each, the last two refusing
        // a run mode): Idle for normal operation, Startup for a download, Self_Test for a fault.
        Idle = OK,
        Startup = Download,
        Self_Test = Faulted,
        // Added for 136 (names its callers read): NA is its name for normal operation and Fault for the
        // faulted state, the states the connected controller reports (ControllerStateDisplayValues keys on them);
        // Program has no value given and matches no state 072 reports (NORMAL, FAULTED, IN_DOWNLOAD, INVALID):
        // the next free one.
        Program = 4,
        NA = OK,
        Fault = Faulted,
    }

    /// <summary>
    /// Mechanical switch position of controller
    /// </summary>
    public enum MechSwitchPosition
    {
        /// <summary>
        /// Controller is in Program mode
        /// </summary>
        Program,

        /// <summary>
        /// Controller is in Run mode
        /// </summary>
        Run,

        /// <summary>
        /// Controller is in Remote mode
        /// </summary>
        Remote,
        PROGRAM = Program,
        RUN = Run,
        REMOTE = Remote,
        // Added for 136 (names its callers read; no value given): the next free values.
        None = 3,
    }

    /// <summary>
    /// Indicates the focus configuration being build / compiled
    /// </summary>
    public enum ConfigSolutionsTarget
    {
        /// <summary>
        /// Normal "Online" project
        /// </summary>
        Online,

        /// <summary>
        /// Simulation project being built / compiled
        /// </summary>
        Simulation,
        // The connected controller's names: the physical controller and the simulator.
        Target = Online,
        Micro8xxController = Online,
        SimulationController = Simulation,
        // Added for 136: its names for Online and Simulation.
        LiveController = Online,
        Simulator = Simulation,
    }

    /// <summary>
    /// Download commands
    /// </summary>
    public enum DownloadOption
    {
        /// <summary>
        /// The device is empty and can be downloaded
        /// </summary>
        EMPTY,

        /// <summary>
        /// It has ZalveLia application in the device
        /// </summary>
        ZALVELIA,

        /// <summary>
        /// It has ladder program in the device
        /// </summary>
        LOGICAL_VALUE
    }
}
