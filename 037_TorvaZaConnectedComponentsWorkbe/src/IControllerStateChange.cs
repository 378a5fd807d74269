namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// Interface invoked by IControllerSmartMonitor events
    /// </summary>
    public interface IControllerStateChange
    {
        /// <summary>
        /// Logical state change hint
        /// </summary>
        ControllerStateChangeHint Hint { get; }

        /// <summary>
        /// IKE's view of what the IDE is attempting to do.
        /// </summary>
        UserAction CurrentUserAction { get; }

        /// <summary>
        /// Current Operating Mode of the controller
        /// </summary>
        ControllerMode CurrentControllerMode { get; }

        /// <summary>
        /// Current status of the controller
        /// </summary>
        OperatingState CurrentOperatingState { get; }

        /// <summary>
        /// Mechanical Switch Position of the controller
        /// </summary>
        MechSwitchPosition CurrentMechSWPosition { get; }

        /// <summary>
        /// Status of whether the controller is in a major error halted state
        /// </summary>
        bool IsMajorErrorHalted { get; }

        /// <summary>
        /// Status of whether the controller is password protected
        /// </summary>
        bool IsPasswordProtected { get; }

        /// <summary>
        /// Status of whether the controller is in the remote mechanical switch position
        /// </summary>
        bool IsRemote { get; }

        /// <summary>
        /// Current configuration solution target online / simulation state
        /// </summary>
        ConfigSolutionsTarget CurrentConfigSolutionTarget { get; }

        /// <summary>
        /// Status of whether the controller is operational
        /// </summary>
        bool IsOperational { get; }

        /// <summary>
        /// Is the resource started?  If not, the operating system may not have fully booted to this point.
        /// </summary>
        bool IsResourceStarted { get; }
    }
}
