namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    using System;
    using System.Windows.Forms;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.StateMachine;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.UI.Framework;


    /// <summary>
    /// Defines the Remote Mode transaction class
    /// </summary>
    internal class RemoteModeTransaction : TransactionBase
    {
        #region Private Members
        // local temporary copy of controller SystemStatus information, to save our current local system status to work with
        /// <summary>
        /// Local temporary copy of controller SystemStatus information, to save our current local system status to work with.
        /// </summary>
        protected SystemStatus _systemStatus = new SystemStatus();

        /// <summary>
        /// Local boolean value to check if device info and status query successful
        /// </summary>
        private bool _updateSystemStatusSuccess;

        #endregion
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the RemoteModeTransaction class.
        /// Constructor that takes the state manager
        /// </summary>
        /// <param name="stateMgr">the state manager</param>
        public RemoteModeTransaction(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        #endregion

        #region Member Methods and Properties

        /// <summary>
        /// Check for controller in remote mode
        /// </summary>
        /// <param name="currState">the controller sytem status</param>
        /// <returns>whether controller is in remote mode</returns>
        protected virtual bool IsInRemoteMode(SystemStatus currState)
        {
            // A null status is reported as "not in remote", and the other helpers below report it
            // as "not faulted", "not suspended" and so on. Callers must check whether the status
            // upload succeeded before trusting these answers.
            if (currState == null)
            {
                return false;
            }

            return currState.InRemote;
        }

        /// <summary>
        /// Check for controller fault
        /// </summary>
        /// <param name="currState">the controller sytem status</param>
        /// <returns>whether controller is faulted</returns>
        protected virtual bool IsFaulted(SystemStatus currState)
        {
            if (currState == null)
            {
                return false;
            }

            return currState.IsFaulted;
        }

        /// <summary>
        /// Check for controller SUSPEND mode
        /// </summary>
        /// <param name="currState">the controller sytem status</param>
        /// <returns>whether controller is in suspend mode</returns>
        protected virtual bool IsSuspend(SystemStatus currState)
        {
            if (currState == null)
            {
                return false;
            }

            return currState.IsSuspend;
        }

        /// <summary>
        /// Check for controller REMOTE WITH SINGLE RUNG FLAG mode
        /// </summary>
        /// <param name="currState">the controller sytem status</param>
        /// <returns>whether controller is in REMOTE WITH SINGLE RUNG FLAG mode</returns>
        protected virtual bool IsRemoteSingleRung(SystemStatus currState)
        {
            if (currState == null)
            {
                return false;
            }

            return currState.IsRemoteSingleRung;
        }

        /// <summary>
        /// Check for controller REMOTE WITH SINGLE SCAN FLAG mode
        /// </summary>
        /// <param name="currState">the controller sytem status</param>
        /// <returns>whether controller is in REMOTE WITH SINGLE SCAN FLAG mode</returns>
        protected virtual bool IsRemoteSingleScan(SystemStatus currState)
        {
            if (currState == null)
            {
                return false;
            }

            return currState.IsRemoteSingleScan;
        }

        /// <summary>
        /// Check for controller IS UPLOAD DOWNLOAD IN PROGRESS mode
        /// </summary>
        /// <param name="currState">the controller sytem status</param>
        /// <returns>whether controller is in IS IN DOWNLOAD mode</returns>
        protected virtual bool IsInDownload(SystemStatus currState)
        {
            if (currState == null)
            {
                return false;
            }

            return currState.IsInDownload;
        }

        /// <summary>
        /// System status check interface
        /// </summary>
        /// <param name="currState">the controller system status</param>
        /// <returns>Return true if current mode is allowed for shifting to RMC</returns>
        protected virtual bool IsRmcAllowedMode(SystemStatus currState)
        {
            // Each blocking condition is checked in turn. A null status, or any one flag set,
            // denies entry, and only a status with all flags clear is allowed.
            if (currState == null)
            {
                return false;
            }

            if (currState.IsFaulted)
            {
                return false;
            }

            if (currState.IsSuspend)
            {
                return false;
            }

            // Hard run and hard program also block entry, but HandleFailureStates has no specific
            // message for them.
            if (currState.InHardRun)
            {
                return false;
            }

            if (currState.InHardProgram)
            {
                return false;
            }

            if (currState.IsRemoteSingleRung)
            {
                return false;
            }

            if (currState.IsRemoteSingleScan)
            {
                return false;
            }

            if (currState.IsInDownload)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Go Offline for current transaction.
        /// </summary>
        protected virtual void GoOffline()
        {
            // Go Offline
            ConnectedController.GoOffline();
            // The result of ChangeState is kept in Succeeded, whereas GoOnline discards its
            // result.
            Manager.ChangeOperation(EVerbs.Stop);
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Shift current transaction to Stop state.
        /// </summary>
        protected virtual void GoStop()
        {
            // Go Stop
            Manager.ChangeOperation(EVerbs.Stop);
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Go Online for current transaction.
        /// </summary>
        protected virtual void GoOnline()
        {
            // Go to Online
            ConnectedController.GoOnline(UserAction.ConnectedDesign);
            // Restart, not Stop, is used after going online.
            Manager.ChangeOperation(EVerbs.Restart);
            Manager.ChangeState();
        }

        /// <summary>
        /// Show Warning message box and log warning
        /// </summary>
        /// <param name="caption">message box caption</param>
        /// <param name="message">message box message</param>
        /// <param name="correctiveActionNameForLogging">message corrective action</param>
        protected void ShowWarningMessageAndLog(string caption, string message, string correctiveActionNameForLogging)
        {
            // the user has already cancelled and since user can't change the mode any way it goes to the same step, 
            // its better to just show a failure and quit remote mode gracefully

            if (!UserCancelled)
            {
                // Retry returns without changing the operation, so the caller's later checks run
                // again. Cancel sets UserCancelled, so later calls skip the dialog and stop at
                // once.
                DialogResult dlgResult = CCWMessageBox.Show(message, caption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);

                if (dlgResult == DialogResult.Retry)
                {
                    return;
                }

                // Set the userCancelled to TRUE after the user cancels to the take action
                UserCancelled = true;
            }

            // This is reached on Cancel or when the user had already cancelled, and it stops the
            // state machine.
            Manager.ChangeOperation(EVerbs.Stop);
            Manager.ChangeState();
        }
        #endregion
        /// <summary>
        /// Checks preconditions
        /// </summary>
        /// <returns>True if preconditions are true, otherwise false</returns>
        public override bool CheckPreconditions()
        {
            // The only precondition is being online. The controller's mode is checked later, in
            // Execute.
            if (!IsOnline)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Executes next transition state
        /// </summary>
        public override void Execute()
        {
            // Call function to get the status and device info. SystemStatus.updateSystemStatus and DeviceInfo.getFirmwareVersion doesn't seem to work using the CIP commands

             _updateSystemStatusSuccess = DeviceInfo.AdHocUploadSystemStatus(out _systemStatus);
             // The status is uploaded even when offline, and any failed check makes Succeeded
             // false. HandleFailureStates then reads _updateSystemStatusSuccess and _systemStatus.
             Succeeded = IsOnline && _updateSystemStatusSuccess && IsRmcAllowedMode(_systemStatus);
             // The state changes only if every check passed, because && short-circuits.
             Succeeded = Succeeded && Manager.ChangeState();
        }

        /// <summary>
        /// HandleFailureStates for the transition
        /// </summary>
        public override void HandleFailureStates()
        {
            string caption = ControllerStatusRes.DownloadUploadOnlineChangingCaption;
            // The checks run in priority order: offline, failed status read, fault, not remote,
            // then the remaining blocking modes. Only the first one that matches is reported.
            string message = string.Empty;
            // the device state is not set to online
            if (!IsOnline)
            {
                // The Controller Status changed from the time the modes of the events were enabled
                message = string.Format(ControllerStatusRes.ProgramModeTransactionNotConnectedMessage);
                CCWMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Being offline stops the machine without a retry option.
                Manager.ChangeOperation(EVerbs.Stop);
                Succeeded = Manager.ChangeState();
                return;
            }

            // Failed reading the System Type and Faults information from the controller
            if (!_updateSystemStatusSuccess)
            {
                message = ControllerStatusRes.RemoteModeTransConnectionLost;
                CCWMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Manager.ChangeOperation(EVerbs.Stop);
                Succeeded = Manager.ChangeState();
                return;
            }

            // A fault is checked before remote mode, so a faulted controller that is not in remote
            // shows only the fault message.
            if (IsFaulted(_systemStatus))
            {
                message = ControllerStatusRes.RemoteModeTransControllerFaultConfirmationMsg;
                ShowWarningMessageAndLog(caption, message, "clear the fault");

                // Controller stays in Faulted mode
                if (UserCancelled)
                {
                    // The controller is taken offline only if it was not already online when the
                    // operation started, restoring that starting connection state.
                    if ((RmcStateManager != null) && !RmcStateManager.IsOnlineAtInitiation)
                    {
                        GoOffline();
                    }

                    GoStop();
                    return;
                }
            }
            else if (!IsInRemoteMode(_systemStatus))
            {
                message = ControllerStatusRes.RemoteModeTransNotInRemoteModeMsg;
                ShowWarningMessageAndLog(caption, message, "change to remote mode");

                // Controller stays in non-Remote mode
                if (UserCancelled)
                {
                    if ((RmcStateManager != null) && !RmcStateManager.IsOnlineAtInitiation)
                    {
                        GoOffline();
                    }

                    GoStop();
                    return;
                }
            }
            else if (IsRemoteSingleScan(_systemStatus) || IsRemoteSingleRung(_systemStatus) || IsSuspend(_systemStatus) || IsInDownload(_systemStatus))
            {
                // These checks overwrite each other, so the last one that matches decides the
                // message. For example, a controller that is both suspended and downloading shows
                // the download message.
                if (IsRemoteSingleScan(_systemStatus))
                {
                    message = ControllerStatusRes.RmcControllerIsRemoteSingleScanMessage;
                }

                if (IsRemoteSingleRung(_systemStatus))
                {
                    message = ControllerStatusRes.RmcControllerIsRemoteSingleRungMessage;
                }

                if (IsSuspend(_systemStatus))
                {
                    message = ControllerStatusRes.RmcControllerIsSuspendMessage;
                }

                if (IsInDownload(_systemStatus))
                {
                    message = ControllerStatusRes.RmcControllerIsInDownloadMessage;
                }

                // These modes offer no retry, so the warning has only an OK button.
                CCWMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                if ((RmcStateManager != null) && !RmcStateManager.IsOnlineAtInitiation)
                {
                    GoOffline();
                }

                GoStop();
            }
        }
    }
}
