using SELDALOR.Logger;
using System.Reflection;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;
using System.Windows.Forms;


namespace SELDALOR.Micro800Controller.DownloadUpload
{
    /// <summary>
    /// DownloadUpload transaction for setting controller program mode
    /// </summary>
    public sealed class NonHardRunModeTransaction : DownloadUploadTransactionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mgr"> </param>
        public NonHardRunModeTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }


        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="old"> </param>
        public NonHardRunModeTransaction(DownloadUploadTransactionBase old)
            : base(old)
        {
        }


        /// <summary>
        /// This method checks for preconditions and makes sure they are satisfied
        /// </summary>
        /// <returns>
        /// Returns true when transaction can be executed else returns false.
        /// </returns>
        public override bool CheckPreconditions()
        {
            ////////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("Check Preconditions");

            // precondition is a connection to the device...
            // connection is OK and controller is not in hard run mode...
            // or 
            // connection is OK and controller is in hard run mode but not faulted...
            if (!Manager.Controller.IsOnline)
            {
                // Offline fails at once, before any status is read, so TakeCorrectiveAction also
                // returns without prompting.
                return false;
            }
            // The status is refreshed before the switch and fault checks so they never act on a
            // stale reading.
            Manager.UpdateControllerStatus(true);
            // With the key switch in hard run the precondition holds even if the controller is
            // faulted; the fault is only reported later when a retry is needed.
            if (PPICDConstants.IsHardRun(Manager.ControllerStatus.MechanicalSwitchPosition))
            {
                return true;
            }
            // Outside hard run the controller must not be faulted; a fault sends the workflow into
            // TakeCorrectiveAction.
            return !Manager.ControllerStatus.IsFaulted;
        }


        /// <summary>
        /// This method will perform any activity to correct conditions in preconditions
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            //
            // If connection is offline then do nothing
            //
            if (!Manager.Controller.IsOnline)
            {
                // Nothing can be cleared without a connection; HandleFailureStates reports the
                // offline case.
                return;
            }

            //
            // If the controller is not fauled then do nothing
            //
            if (!Manager.ControllerStatus.IsFaulted)
            {
                // This relies on the status refreshed in CheckPreconditions, which runs before
                // this method.
                return;
            }

            //
            // controller is faulted....
            //
            string messageTextTemplate = PPICDConstants.IsHardRun(Manager.ControllerStatus.MechanicalSwitchPosition)
                                                                      ? ControllerStatusRes.NonHardRunModeTransactionMoveKeySwitchToClearFaultMessage
                                                                      : ControllerStatusRes.NonHardRunModeTransactionClearFaultConfirmMessage;

            // The major error code is shown as four hex digits, for example 0x00A5 for 165.
            string messageCode = string.Format("0x{0:X4}", Manager.ControllerStatus.MajorErrorCode);
            string messageDesc = SystemStatus.GetMajorErrorCodeDescription(Manager.ControllerStatus.MajorErrorCode);
            string messageText = string.Format(messageTextTemplate, messageCode, messageDesc);
            DialogResult response = CCWMessageBox.Show(messageText,
                                                       _caption,
                                                       MessageBoxButtons.YesNo,
                                                       MessageBoxIcon.Warning);

            // Yes asks the controller to clear the fault; in hard run the message tells the user
            // to move the key switch instead, and a Yes still sends the clear request.
            if (response == DialogResult.Yes)
            {
                logger_.DebugFormat("Yes: clear the fault", UserActionNameToLog);
                DeviceInfo.Instance.ClearMajorError();
            }
            else
            {
                // Declining marks the transaction as cancelled by the user rather than failed.
                UserCancelled = true;
            }
        }


        /// <summary>
        /// This method executes the activity defined by derived class
        /// In this case: get current controller mode, if in program mode then the
        ///               transaction is finished...
        /// </summary>
        public override void Execute()
        {
            ////////////////////////////////////////////////////////////////////////////            
            logger_.DebugFormat("Execute the action: set controller mode to program.");


            // Status is read again so later steps and failure handling see the mode and fault
            // state after any fault clearing.
            Manager.UpdateControllerStatus(true);
            Succeeded = Manager.ChangeState();
        }


        /// <summary>
        /// This method checks the post-conditions of the transaction
        /// </summary>
        /// <returns>
        /// Returns true when post conditions are satisfied else returns false.
        /// When a post condition is not satisfied, appropriate
        /// handling will be done in HandleFailureStates method.
        /// </returns>
        public override bool CheckPostconditions()
        {
            ///////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("Check Postconditions for NonHardRunModeTransaction");

            // Succeeded is the result of ChangeState from Execute.
            return Succeeded;
        }


        /// <summary>
        /// This method handles the unsucessfull transaction.
        /// </summary>
        public override void HandleFailureStates()
        {
            ///////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("HandleFailureStates");

            // The checks run from the most basic cause to the most specific: connection first,
            // then status reading, then fault or key switch problems.
            if (HandleOffline())
            {
                return;
            }

            // A failed status read is handled like a lost connection, by offering to go online and
            // restart.
            if (HandleControllerStatusIsNotOk())
            {
                return;
            }

            // Each handler returns true once it has shown a dialog and advanced the state machine,
            // so later handlers must not run.
            if (HandleNeedRetry())
            {
                return;
            } 

            // There is an error, but the state machine has determined that there is no retry; 
            // just finish the transaction and let any activity downstream tell the user there is an error.
        }


        /// <summary>
        /// Handle the case where operation can be retried.
        /// </summary>
        /// <returns>
        /// True if this method was used to handle faults
        /// </returns>
        private bool HandleNeedRetry()
        {
            // Determine if this is the right place to handle a controller fault.
            if (!Manager.OnlineChangeActionNeedsRetry())
            {
                // Only the failures the manager marks as retryable get the fault or key switch
                // dialogs below.
                return false;
            }

            // On top of connection...
            if (HandleFailedToClearFault())
            {
                // A fault outside hard run has already been reported here, and the result tells
                // the caller that no further handling was done.
                return false;
            }

            if (HandleMechSwitchPosChange())
            {
                // Fault in hard run, or no fault at all, means the key switch position is what
                // blocks the operation.
                return true;
            }

            return false;
        }


        /// <summary>
        /// Handle the case where the mech switch is in the wrong position.
        /// </summary>
        /// <returns>
        /// True if this method was used to handle faults
        /// </returns>
        private bool HandleMechSwitchPosChange()
        {
            // prepare error message according to fault state
            string messageText;
            // A fault in hard run needs both the error details and a request to move the key
            // switch; without a fault only the hard run state is reported.
            if (Manager.ControllerStatus.IsFaulted)
            {
                string messageCode = string.Format("0x{0:X4}",  Manager.ControllerStatus.MajorErrorCode);
                string messageDesc = SystemStatus.GetMajorErrorCodeDescription(Manager.ControllerStatus.MajorErrorCode);
                messageText = string.Format(ControllerStatusRes.NonHardRunModeTransactionMoveKeySwitchToClearFaultMessage, messageCode, messageDesc);
            }
            else
            {
                messageText = ControllerStatusRes.NonHardRunModeTransactionInHardRunModeMessage;
            }
            // The text is passed to the shared failure helper along with a short description of
            // the action the user must take.
            CorrectiveActionFailureHelper(_caption, messageText, "change to mode to Remote");

            return true;
        }
        

        /// <summary>
        /// Handle the case where a fault could not be cleared.
        /// </summary>
        /// <returns>
        /// True if this method was used to handle faults
        /// </returns>
        private bool HandleFailedToClearFault()
        {
            // Without a fault there is nothing to clear, so the key switch handler takes over.
            if (!Manager.ControllerStatus.IsFaulted)
            {
                return false;
            }

            // In hard run the fault cannot be cleared from here; the key switch handler shows the
            // fault with the switch request.
            if (PPICDConstants.IsHardRun(Manager.ControllerStatus.MechanicalSwitchPosition))
            {
                return false;
            }

            string messageText = ControllerStatusRes.ProgramModeTransactionClearFaultManuallyMessage;
            CorrectiveActionFailureHelper(_caption, messageText, "clear the fault");
            return true;
        }


        /// <summary>
        /// Checks for controller status is ok
        /// </summary>
        /// <returns>
        /// True if this method was used to handle when controller status is not ok
        /// </returns>
        private bool HandleControllerStatusIsNotOk()
        {
            // A status that was read correctly needs no handling here.
            if (Manager.ControllerStatusIsOK)
            {
                return false;
            }
            
            string messageText = ControllerStatusRes.ProgramModeTransactionFailedGetControllerModeMessage;
            ConfirmAndGoOnline(messageText, _caption);
            return true;
        }

        
        /// <summary>
        /// This method checks to see if connection is offline
        /// </summary>
        /// <returns>
        /// True if this method was used to handle when offline
        /// </returns>
        private bool HandleOffline()
        {
            // While online this handler does nothing so the status checks can run.
            if (Manager.Controller.IsOnline)
            {
                return false;
            }

            string messageText = string.Format(ControllerStatusRes.ProgramModeTransactionNotConnectedMessage, UserActionName);
            ConfirmAndGoOnline(messageText, _caption);
            return true;
        }


        /// <summary>
        /// This method handles the fault.
        /// </summary>
        /// <param name="message">message to display</param>
        /// <param name="caption"> Caption to display</param>
        private void ConfirmAndGoOnline(string message, string caption)
        {
            // Stop is the default so any answer other than Yes ends the operation.
            var verb = DownloadUploadManager.eVerbs.Stop;
            DialogResult response = CCWMessageBox.Show(message,
                                                       caption,
                                                       MessageBoxButtons.YesNo,
                                                       MessageBoxIcon.Warning);

            if (response == DialogResult.Yes)
            {
                logger_.DebugFormat("Yes: go online and then restart {0}", UserActionNameToLog);
                // Reconnect before Restart so the restarted workflow passes its online
                // precondition.
                Manager.Controller.GoOnline(Manager.CurrentUserAction);
                verb = DownloadUploadManager.eVerbs.Restart;
            }
            else
            {
                logger_.DebugFormat("No: stop the download");
            }

            Manager.ChangeOperation(verb);

            // ChangeOperation only records the verb; ChangeState applies it.
            Manager.ChangeState();
        }


        #region Private Fields
        // Logger for this class
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Every dialog from this transaction uses the online change caption, whatever action the
        /// user started.
        /// </summary>
        private readonly string _caption = ControllerStatusRes.DownloadUploadOnlineChangingCaption;
        #endregion
    }
}
