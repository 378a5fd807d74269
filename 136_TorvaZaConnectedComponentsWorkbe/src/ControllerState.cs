using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata; //DeviceProductModel


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Represents the state of a controller.  This object can represent a controller that is online or
    /// offline, but its state does not change as the controller transitions between online and offline.
    /// </summary>
    class ControllerState
    {
        #region Constructors

        /// <summary>
        /// Reads the current values from the state change object. IsOnline comes from the caller,
        /// not from that object.
        /// </summary>
        public ControllerState(bool isOnline, IControllerStateChange stateChange)
        {
            SetProperties(isOnline, stateChange.CurrentOperatingState, stateChange.CurrentUserAction, stateChange.CurrentMechSWPosition, stateChange.CurrentControllerMode);
        }

        /// <summary>
        /// Copies another snapshot but reapplies the offline rules, so making an offline copy of an
        /// online state resets its fields.
        /// </summary>
        public ControllerState(bool isOnline, ControllerState origState)
        {
            SetProperties(isOnline, origState.OperatingState, origState.UserAction, origState.SwitchPos, origState.ControllerMode);
        }

        public ControllerState(bool isOnline, OperatingState opState, UserAction userAction, MechSwitchPosition switchPos, ControllerMode mode)
        {
            SetProperties(isOnline, opState, userAction, switchPos, mode);
        }

        /// <summary>
        /// Creates an online state. The combination rules in SetProperties apply.
        /// </summary>
        public ControllerState(OperatingState opState, UserAction userAction, MechSwitchPosition switchPos, ControllerMode mode)
            : this(true, opState, userAction, switchPos, mode)
        {
        }

        #endregion


        #region Properties

        /// <summary>
        /// Indicates whether the controller state is online or offline.  This property does not change
        /// as the controller transitions between online and offline.
        /// </summary>
        public bool IsOnline
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the operating state of the controller.  For offline controller state, this value is OperatingState.Idle.
        /// </summary>
        public OperatingState OperatingState
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the user action of the controller.  For offline controller state, this value is either
        /// UserAction.NoAction or the user action of the online controller state.
        /// </summary>
        public UserAction UserAction
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the switch position of the controller.  For offline controller state, this value is MechSwitchPosition.None.
        /// </summary>
        public MechSwitchPosition SwitchPos
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates the mode of the controller.  For offline controller state, this value is
        /// ControllerMode.RemoteProgram.
        /// </summary>
        public ControllerMode ControllerMode
        {
            get;
            private set;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// The only place the properties are assigned, which keeps the snapshot unchanged after
        /// construction.
        /// </summary>
        private void SetProperties(bool isOnline, OperatingState opState, UserAction userAction, MechSwitchPosition switchPos, ControllerMode mode)
        {
            IsOnline = isOnline;
            if (isOnline)
            {
                OperatingState = opState;
                switch (opState)
                {
                    case OperatingState.Idle:
                        UserAction = userAction;
                        SwitchPos = switchPos;
                        ControllerMode = mode;
                        break;
                    case OperatingState.Startup:
                        // Startup cannot be paired with either run mode. Such a combination throws
                        // instead of being stored.
                        if (mode == ControllerMode.RemoteRun || mode == ControllerMode.Run)
                            throw new NotSupportedException(string.Format("Invalid combination:  OperatingState = {0}, UserAction = {1}, ControllerMode = {2}.", opState, userAction, mode));
                     
                        UserAction = userAction;
                        SwitchPos = switchPos;
                        ControllerMode = mode;
                        break;
                    case OperatingState.Self_Test:
                        // Self test rejects the run modes just as Startup does.
                        if (mode == ControllerMode.RemoteRun || mode == ControllerMode.Run)
                            throw new NotSupportedException(string.Format("Invalid combination:  OperatingState = {0}, UserAction = {1}, ControllerMode = {2}.", opState, userAction, mode));

                        UserAction = userAction;
                        SwitchPos = switchPos;
                        ControllerMode = mode;
                        break;
                }
            }
            else  // Offline
            {
                // Offline state ignores the operating state, switch position and mode passed in
                // and always stores these fixed values, so two offline snapshots differ only in
                // whether a forced reset is pending.
                OperatingState = OperatingState.Idle;
                // Offline state keeps only a pending forced reset and drops every other user
                // action, so a reset request survives the offline snapshot.
                UserAction = userAction == UserAction.ForceControllerReset ? UserAction.ForceControllerReset : UserAction.NoAction;
                SwitchPos = MechSwitchPosition.None;
                ControllerMode = ControllerMode.RemoteProgram;
            }
        }

        #endregion


        #region Overriden Methods

        public override bool Equals(object obj)
        {
            bool retval = false;
            // A null argument or one of another type makes this return false instead of throwing.
            ControllerState other = obj as ControllerState;
            if (other != null)
            {
                // Every stored field must match, including IsOnline, so an online state never
                // equals an offline one even when their other values agree.
                retval = IsOnline == other.IsOnline
                         && OperatingState == other.OperatingState
                         && UserAction == other.UserAction
                         && SwitchPos == other.SwitchPos
                         && ControllerMode == other.ControllerMode;
            }

            return retval;
        }

        public override int  GetHashCode()
        {
            // Each field takes its own four-bit slot above the online bit. For example, online
            // with operating state 2, user action 1, switch 3 and mode 4 gives 1 | 0x20 | 0x100 |
            // 0x3000 | 0x40000 = 0x43121. States that are equal under Equals always produce the
            // same hash.
            return   (IsOnline ? 1 : 0) 
                   | (((int)OperatingState)<<4) 
                   | (((int)UserAction)<<8) 
                   | (((int)SwitchPos)<<12) 
                   | (((int)ControllerMode)<<16);
        }

        public override string ToString()
        {
            // The leading space in " online" pads it to the same width as "offline" so the columns
            // line up.
            string retval = string.Format("ControllerState:  {0} | {1} | {2} | {3} | {4}", (IsOnline ? " online" : "offline"), OperatingState, UserAction, SwitchPos, ControllerMode);
            return retval;
        }


        #endregion
    }

}
