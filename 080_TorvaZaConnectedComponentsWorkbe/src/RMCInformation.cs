namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{

    /// <summary>
    /// The enum value is equal to Zalvelia VA bitfield for RMC max size
    /// </summary>
    public enum RMCReserveSpaceSize
    {
        /// <summary>
        /// About 50 lines of RLL
        /// </summary>
        small,
        /// <summary>
        /// About 250 lines of RLL
        /// </summary>
        medium,
        
        /// <summary>
        /// About 1000 lines of RLL
        /// </summary>
        large,
        // Run-mode download's names for the same sizes.
        _2K = small,
        _4K = medium,
        _8K = large
    }

    /// <summary>
    /// Indicate RMC status
    /// </summary>
    public enum RmdMode
    {
        /// <summary>
        /// The values work as flags. InTestEdit (0x3) includes the InRmd bit (0x1), so a test for
        /// InRmd also matches InTestEdit.
        /// </summary>
        None,

        InRmd = 0x1,
        InTestEdit = 0x3,
        // Run-mode download's names for the same modes.
        Run = InRmd,
        TestLogic = InTestEdit
    }

    public enum RmdEventTypes
    {
        ModeChanged,
        // Other names the subscribers use for the same event.
        RmdModeChange = ModeChanged,
        ModeChange = ModeChanged,
        RmdModeChanged = ModeChanged,
        // Added for 136: its name for the same event.
        Mode = ModeChanged,
    }
}
