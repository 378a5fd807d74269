/*
 * Offers to switch a controller in remote program mode to run, then returns the download/upload
 * state machine to idle. CheckPreconditions first clears download mode if it is set, then requires
 * an online controller and a detected mode change. TakeCorrectiveAction waits until
 * YieldOperationCompleted is set, may prompt the user about run mode, and marks the option as
 * offered. Execute jumps the manager to idle, and ChangeState's result becomes Succeeded for
 * CheckPostconditions. HandleFailureStates reports the cause in a dialog and in the output window,
 * then sends Skip or Stop.
 */
using CCWLogger = SELDALOR.Logger;
using Micro800 = SELDALOR.Micro800;
using CCWShellUtilities = SELDALOR.CCWShellUtilities;
using System.Windows.Forms;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// remote run transaction
    /// </summary>
    public sealed class RemoteRunTransaction : DownloadUploadTransactionBase
    {
        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteRunTransaction" /> class. 
        /// </summary>
        /// <param name="mgr">The c.f.manager context (Tally object).</param>
        public RemoteRunTransaction(DownloadUploadManager mgr) 
            : base(mgr)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteRunTransaction" /> class. 
        /// </summary>
        /// <param name="old">old transaction (simple copy ctor)</param>
        public RemoteRunTransaction(DownloadUploadTransactionBase old) 
            : base(old)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Check Preconditions
        /// </summary>
        /// <returns>true, if preconditions satisfied</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");

            // Download mode is reset as a side effect of the check, and the cached status is then
            // refreshed before the condition below is evaluated.
            if (Manager.ControllerStatus.IsInDownload)
            {
                Manager.Controller.CCWShellUtils.ResetDownloadMode();
                Manager.UpdateControllerStatus(false);
            }

            // False when offline or when the manager reports no mode change; HandleFailureStates
            // re-examines these conditions to pick its message.
            return (Manager.Controller.IsOnline && Manager.ControllerModeHasBeenChanged());
        }

        /// <summary>
        /// attempt to fix unsatisfied preconditions.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            // Nothing happens until the yield operation has completed and the controller is
            // online; once both hold, SetModeChangeOptionOffered is called whether or not the
            // prompt was shown.
            if (Manager.YieldOperationCompleted && Manager.Controller.IsOnline)
            {
                // The prompt appears only for a remote controller in program mode with no unsaved
                // project changes. For example, a remote, program-mode controller with a dirty
                // project skips straight to marking the option offered.
                if (Manager.ControllerStatus.InRemote && Manager.ControllerStatus.IsInProgramMode && !Manager.Controller.IsProjectDirty)
                {
                    string caption = Micro800.Globalization.ControllerStatusRes.DownloadUploadDownloadConfirmCaption;
                    string msg = Micro800.Globalization.ControllerStatusRes.RemoteRunTransactionGotoRunModeMessage;

                    MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                    // Button2 makes No the default, so pressing Enter leaves the controller's mode
                    // unchanged.
                    DialogResult result = CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

                    if (result == DialogResult.Yes)
                    {
                        logger_.DebugFormat("Yes: change mode to run");
                        // Only a Yes answer changes the controller mode.
                        Manager.SetControllerToRun();
                    }
                    else
                    {
                        logger_.DebugFormat("No: just continue");
                        // do nothing
                    }
                }

                Manager.SetModeChangeOptionOffered();
            }
        }

        /// <summary>
        /// Execute the transaction
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: reset the state machine.");

            // Execute always requests a return to idle, and Succeeded is whatever ChangeState
            // reports.
            Manager.CauseJumpToIdle();

            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Check Postconditions
        /// </summary>
        /// <returns>true, if postconditions satisfied</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            return Succeeded;
        }

        /// <summary>
        /// Handle Failure States
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            string caption = "Connected Components Workbench";
            string reason = string.Empty;
            string msg = string.Empty;
            string message = string.Empty;

            // The dialog branches test the same conditions, in the same order, as the verb
            // branches below: offline first, then a bad controller status, then any other failure.
            // This keeps each reason paired with its verb.
            if (!Manager.Controller.IsOnline)
            {
                reason = Micro800.Globalization.ControllerStatusRes.RemoteRunTransactionConnectionLostMessage;
                msg = string.Format(Micro800.Globalization.ControllerStatusRes.OperationUnableContinueMessage, UserActionName, reason);
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                // Every dialog offers only OK, so the user cannot change the outcome; the verb
                // depends on the conditions alone.
                CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Hand);

                // The output-window text wraps only the reason, not the full dialog message.
                message = string.Format(Micro800.Globalization.PresentationAndUIRes.ErrorOutputMessageFormat, reason);
            }
            else if (!Manager.ControllerStatusIsOK)
            {
                reason = Micro800.Globalization.ControllerStatusRes.RemoteRunTransactionUnableGetContorllerModeMessage;
                msg = string.Format(Micro800.Globalization.ControllerStatusRes.OperationUnableContinueMessage, UserActionName, reason);
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Hand);

                message = string.Format(Micro800.Globalization.PresentationAndUIRes.ErrorOutputMessageFormat, reason);
            }
            else
            {
                reason = Micro800.Globalization.ControllerStatusRes.RemoteRunTransactionActionFailedMessage;
                msg = string.Format(Micro800.Globalization.ControllerStatusRes.OperationUnableContinueMessage, UserActionName, reason);
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Hand);

                message = string.Format(Micro800.Globalization.PresentationAndUIRes.ErrorOutputMessageFormat, reason);
            }

            // finally
            if (!Manager.Controller.IsOnline)
            {
                // no-connection is a showstopper. skip to end of operation.
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(message, false);
                logger_.DebugFormat("OK: terminate the {0} operation", UserActionNameToLog);
                // A lost connection skips to the end of the operation instead of stopping it.
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Skip);
                Manager.ChangeState();
            }
            else if (!Manager.ControllerStatusIsOK)
            {
                // if we cannot get the controller mode, we stop too
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(message, false);
                logger_.DebugFormat("OK: stop the {0}", UserActionNameToLog);
                // An unreadable controller mode is the only case that sends Stop.
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                Manager.ChangeState();
            }
            else
            {
                // for now, always skip to end of operation
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(message, false);
                logger_.DebugFormat("OK: terminate the {0}", UserActionNameToLog);
                // Any other failure, with the controller online and its status OK, also skips.
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Skip);
                Manager.ChangeState();
            }
        }

        #endregion  
        #region Fields
        /// <summary>
        /// logger
        /// </summary>
        private static CCWLogger.CCWLogger logger_ = CCWLogger.CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Fields
    }
}
