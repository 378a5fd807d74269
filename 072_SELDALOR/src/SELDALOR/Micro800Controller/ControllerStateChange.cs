using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Immutable snapshot of one controller status plus a hint of what changed; derived properties
    /// are computed from CurrentState on each read, so they never go stale relative to it.
    /// </summary>
    public sealed class ControllerStateChange : EventArgs, IControllerStateChange
    {
        /// <summary>
        /// Current state instance.
        /// </summary>
        internal SystemStatus CurrentState { get; private set; }

        /// <summary>
        /// Find what aspect of controller state changed
        /// </summary>
        public ControllerStateChangeHint Hint { get; private set; }

        /// <summary>
        /// Indicate user action causing change in controller state. 
        /// </summary>
        public UserAction CurrentUserAction { get; private set; }

        /// <summary>
        /// Indicates the config solution target causing change in controller state.
        /// </summary>
        public ConfigSolutionsTarget CurrentConfigSolutionTarget { get; private set; }

        /// <summary>
        /// Current controller operating state.
        /// </summary>
        public OperatingState CurrentOperatingState
        {
            // Recomputed on every read; faulted takes priority over download, so a status that is
            // both faulted and downloading reports FAULTED.
            get { return (GetOperatingState()); }
        }

        /// <summary>
        /// Current controller mode.
        /// </summary>
        public ControllerMode CurrentControllerMode
        {
            // Depends on CurrentOperatingState, so any FAULTED or IN_DOWNLOAD status yields
            // ControllerMode.INVALID.
            get { return (GetControllerMode()); }
        }

        /// <summary>
        /// Current mechanical switch position.
        /// </summary>
        public MechSwitchPosition CurrentMechSWPosition
        {
            // Recomputed on every read from the remote and hard-program flags of CurrentState.
            get { return (GetMechSWPosition()); }
        }

        /// <summary>
        /// Controller is in major error halted state.
        /// </summary>
        public bool IsMajorErrorHalted { get { return CurrentState.HasMajorError; } }

        /// <summary>
        /// Controller is in remote mode.
        /// </summary>
        public bool IsRemote { get { return CurrentState.InRemote; } }

        /// <summary>
        /// Controller is password protected.
        /// </summary>
        public bool IsPasswordProtected { get { return CurrentState.IsProtected; } }

        /// <summary>
        /// Hide default constructor.
        /// </summary>
        private ControllerStateChange()
        {
            // Do nothing.
        }
        
        /// <summary>
        /// Hint is stored as given and is not checked against currState, so the caller keeps the
        /// two consistent.
        /// </summary>
        public ControllerStateChange(ControllerStateChangeHint hint, SystemStatus currState, UserAction currAction)
        {
            Hint = hint;
            this.CurrentState = currState;
            this.CurrentUserAction = currAction;
        }

        /// <summary>
        /// Detect changes to controller status /state.
        /// </summary>
        /// <param name="currState"></param>
        /// <param name="prevState"></param>
        /// <returns></returns>
        internal static ControllerStateChangeHint DetectControllerStateChange(SystemStatus currState, SystemStatus prevState)
        {
            // Stays INVALID when neither mode, switch nor protection changed, so INVALID doubles
            // as "nothing relevant changed".
            ControllerStateChangeHint ret = ControllerStateChangeHint.INVALID;

            // Mode and switch changes share one hint; callers cannot tell which of the two
            // occurred.
            if (ControllerStateChange.InternalCMChanged(currState, prevState) ||
                ControllerStateChange.MechanicalSwitchChanged(currState, prevState))
            {
                ret = ControllerStateChangeHint.MECHSWITCH_INTERNALCM_CHANGED;
            }

            if (ControllerStateChange.PwdProtectChanged(currState, prevState))
            {
                // A protection change alone gives PWDPROTECT_CHANGED; combined with a mode or
                // switch change it gives ALL_CHANGED.
                ret = (ret == ControllerStateChangeHint.INVALID) ? ControllerStateChangeHint.PWDPROTECT_CHANGED : ControllerStateChangeHint.ALL_CHANGED;
            }

            return ret;
        }

        /// <summary>
        /// Check if InternalCM state changed.
        /// </summary>
        /// <param name="currState"></param>
        /// <param name="prevState"></param>
        /// <returns></returns>
        private static bool InternalCMChanged(SystemStatus currState, SystemStatus prevState)
        {
            bool ret = false;
            // A mode difference alone is not enough; one of the fault, download or program flags
            // must also have flipped.
            if (currState.InternalControllerMode != prevState.InternalControllerMode)
            {
                // Internal Controller operating mode changed.

                if (currState.IsFaulted ^ prevState.IsFaulted)
                {
                    // CPU faulted state changed.
                    ret = true;
                }
                else if (currState.IsInDownload ^ prevState.IsInDownload)
                {
                    // CPU download state changed.
                    ret = true;
                }
                else if (currState.IsInProgramMode ^ prevState.IsInProgramMode)
                {
                    // CPU program state changed.
                    ret = true;
                }
            }
            return (ret);
        }

        /// <summary>
        /// Check if Mechancial switch position changed.
        /// </summary>
        /// <param name="currState"></param>
        /// <param name="prevState"></param>
        /// <returns></returns>
        private static bool MechanicalSwitchChanged(SystemStatus currState, SystemStatus prevState)
        {
            return (currState.MechanicalSwitchPosition != prevState.MechanicalSwitchPosition);
        }

        /// <summary>
        /// Check if password protect state changed.
        /// </summary>
        /// <param name="currState"></param>
        /// <param name="prevState"></param>
        /// <returns></returns>
        private static bool PwdProtectChanged(SystemStatus currState, SystemStatus prevState)
        {
            return (currState.PasswordProtected != prevState.PasswordProtected);
        }

        /// <summary>
        /// Derive CM operating state.
        /// </summary>
        /// <returns></returns>
        private OperatingState GetOperatingState()
        {
            // Order of tests sets precedence: fault, then download, otherwise NORMAL, so INVALID
            // is never returned here.
            OperatingState ret = OperatingState.INVALID;

            if (CurrentState.IsFaulted)
            {
                ret = OperatingState.FAULTED;
            }
            else if (CurrentState.IsInDownload)
            {
                ret = OperatingState.IN_DOWNLOAD;
            }
            else
            {
                ret = OperatingState.NORMAL;
            }

            return (ret);
        }

        /// <summary>
        /// Derive CM Operating mode state.
        /// </summary>
        /// <returns></returns>
        private ControllerMode GetControllerMode()
        {
            ControllerMode ret = ControllerMode.INVALID;

            // Run/program mode is only meaningful in NORMAL operation; otherwise the result stays
            // INVALID.
            if (CurrentOperatingState == OperatingState.NORMAL)
            {
                // Run is tested first, so a status reporting both run and program maps to RUN.
                if (CurrentState.IsInRunMode)
                {
                    ret = ControllerMode.RUN;
                }
                else if (CurrentState.IsInProgramMode)
                {
                    ret = ControllerMode.PROG;
                }
                else
                {
                    ret = ControllerMode.INVALID;
                }
            }

            return (ret);
        }

        /// <summary>
        /// Derive mechanical switch position.
        /// </summary>
        /// <returns></returns>
        private MechSwitchPosition GetMechSWPosition()
        {
            // RUN is the fallback when neither remote nor hard-program is set; remote wins if both
            // are set.
            MechSwitchPosition ret = MechSwitchPosition.RUN;

            if (CurrentState.InRemote)
            {
                ret = MechSwitchPosition.REMOTE;
            }
            else if (CurrentState.InHardProgram)
            {
                ret = MechSwitchPosition.PROGRAM;
            }

            return (ret);
        }

        #region IControllerState implementation

        /// <summary>
        /// Controller operational state - faults, major errors, phyical and debug proramming
        /// </summary>
        public bool IsOperational
        {
            get { return (CurrentState.IsOperational); }
        }

        /// <summary>
        /// User application is running or not.
        /// </summary>
        public bool IsResourceStarted
        {
            get { return (CurrentState.IsResourceStarted);}
        }

        public SystemStatus GetCopyOfCurrStatus()
        {
            // Returns a deep copy so the caller cannot alter the status held by this event.
            return ((SystemStatus)this.CurrentState.DeepCopy());
        }
        #endregion
    }
}
