namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.DeviceView
{
    /// <summary>
    /// Controller state change
    /// </summary>
    public enum ControllerState
    {
        /// <summary>
        /// Represents Micro800 Controller Idle state
        /// </summary>
        Idle,

        /// <summary>
        /// Represents Micro800 Controller Offline state
        /// </summary>
        Offline,

        /// <summary>
        /// Represents Micro800 Controller Online state
        /// </summary>
        Online,

        /// <summary>
        /// Represents Micro800 Controller Uploading state
        /// </summary>
        Uploading,

        /// <summary>
        /// Represents Micro800 Controller Downloading state
        /// </summary>
        Downloading,

        /// <summary>
        /// Represents Micro800 Controller Debugging state
        /// </summary>
        Debugging,

        /// <summary>
        /// Controller in Faulted state
        /// </summary>
        Faulted
    }
}
