/*
 * Wraps a controller state-change source for event handlers and exposes its user action, mode,
 * operating state, switch position and status flags through read-only properties. Each property
 * forwards to the wrapped object on every read, so values reflect that object at read time rather
 * than at construction. When the constructor received null, the enum properties yield their
 * default and the flags yield false, so handlers never get a null reference from these getters.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ControllerStateChangedEventArgs
    /// </summary>
    public class ControllerStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Held by reference only, with no values copied out of it, which is why every getter below
        /// reads through it and checks it for null.
        /// </summary>
        private IControllerStateChange controllerStateChange;

        /// <summary>
        /// Accepts null; the getters then fall back to defaults instead of throwing.
        /// </summary>
        public ControllerStateChangedEventArgs(IControllerStateChange controllStateChange)
        {
            controllerStateChange = controllStateChange;
        }

        /// <summary>
        /// current user action
        /// </summary>
        public UserAction CurrentUserAction
        {
            get
            {
                // Every getter here follows the same pattern: forward when a source exists,
                // otherwise return default(UserAction), which is the enum value zero.
                if (controllerStateChange != null)
                    return controllerStateChange.CurrentUserAction;
                return default(UserAction);
            }
        }

        /// <summary>
        /// current controller mode
        /// </summary>
        public ControllerMode CurrentControllerMode
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.CurrentControllerMode;
                return default(ControllerMode);
            }
        }

        /// <summary>
        /// current CurrentOperatingState
        /// </summary>
        public OperatingState CurrentOperatingState
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.CurrentOperatingState;
                return default(OperatingState);
            }
        }

        /// <summary>
        /// CurrentMechSwitchPosition
        /// </summary>
        public MechSwitchPosition CurrentMechSWPosition
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.CurrentMechSWPosition;
                return default(MechSwitchPosition);
            }
        }

        /// <summary>
        /// IsMajorErrorHalted
        /// </summary>
        public Boolean IsMajorErrorHalted
        {
            get
            {
                // Boolean flags fall back to false, so a missing source reads as not halted, not
                // protected, not remote, not operational and not started.
                if (controllerStateChange != null)
                    return controllerStateChange.IsMajorErrorHalted;
                return false;
            }
        }

        /// <summary>
        /// IsPasswordProtected
        /// </summary>
        public Boolean IsPasswordProtected
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.IsPasswordProtected;
                return false;
            }
        }

        /// <summary>
        /// Is Remote?
        /// </summary>
        public Boolean IsRemote
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.IsRemote;
                return false;
            }
        }

        /// <summary>
        /// CurrentConfigSolutionTarget
        /// </summary>
        public ConfigSolutionsTarget CurrentConfigSolutionTarget
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.CurrentConfigSolutionTarget;
                return default(ConfigSolutionsTarget);
            }
        }

        /// <summary>
        /// IsOperational
        /// </summary>
        public Boolean IsOperational
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.IsOperational;
                return false;
            }
        }

        /// <summary>
        ///ISResourceStarted
        /// </summary>
        public Boolean IsResourceStarted
        {
            get
            {
                if (controllerStateChange != null)
                    return controllerStateChange.IsResourceStarted;
                return false;
            }
        }
    }
}
