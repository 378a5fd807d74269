using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using EnvDTE;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;

namespace SELDALOR.Micro800Controller
{
    public sealed class ProgramModeTransaction : DownloadUploadTransactionBase
    {
        public ProgramModeTransaction(DownloadUploadManager mgr)
            : base(mgr)
	    {
	    }

        public ProgramModeTransaction(DownloadUploadTransactionBase old) : base(old) { }

        /// <summary>
        /// Determines whether or not a program mode change is allowed.  First, go online.  
        /// Then, if the controller is faulted/remote, then it is an error.
        /// </summary>
        /// <returns>true if this program mode change transaction is allowed.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");

            // The status is refreshed only while online; the second IsOnline test catches a
            // controller that went offline during the refresh.
            if (Manager.Controller.IsOnline)
            {
                Manager.UpdateControllerStatus(true);
            }

            if (Manager.Controller.IsOnline)
            {
                if (Manager.ControllerStatus.InHardProgram)
                {
                    return !Manager.ControllerStatus.IsFaulted;
                }
                else if (Manager.ControllerStatus.InRemote)
                {
                    /* In remote mode, controllers with firmware major revision below 7 and Micro810
                     * controllers must also not be in run mode */
                    if (Manager.Controller.ProductID.Revision.MajorRev < 7 || DeviceInfo.Instance.Controller.IsMicro810())
                    {
                        return !Manager.ControllerStatus.IsFaulted && !Manager.ControllerStatus.IsInRunMode;
                    }
                    else
                    {
                        return !Manager.ControllerStatus.IsFaulted;
                    }
                }
                // Online and neither hard program nor remote counts as allowed.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opportunity to correct controller mode and fault conditions before switching modes.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            if (Manager.Controller.IsOnline)
            {
                bool isHardProgramViaFault = false;
                bool isChangeRemoteProgram = false;
                string message = string.Empty;

                if (Manager.ControllerStatus.IsFaulted)
                {
                    // Suggest clearing the fault; the user can accept or cancel it.
                    string ts = String.Empty;
                    if (Manager.ControllerStatus.InHardProgram)
                    {
                        ts = ControllerStatusRes.ProgramModeTransactionClearFaultConfirmMessage;
                        isHardProgramViaFault = true;
                    }
                    else if (Manager.ControllerStatus.InRemote)
                    {
                        ts = ControllerStatusRes.ProgramModeTransactionClearFaultToRemoteProgramMessage;
                        isChangeRemoteProgram = true;
                    }
                    // A faulted controller in neither hard program nor remote gets no message and
                    // no prompt.
                    if (ts.Length > 0)
                    {
                        // The major error code is shown as four hex digits, e.g. 0x001A for 26.
                        string code = string.Format("0x{0:X4}", Manager.ControllerStatus.MajorErrorCode);
                        string description = SystemStatus.GetMajorErrorCodeDescription(Manager.ControllerStatus.MajorErrorCode);
                        message = string.Format(ts, code, description);
                    }
                }
                else if (Manager.ControllerStatus.InRemote && Manager.ControllerStatus.IsInRunMode)
                {
                    /* In remote run mode, controllers with firmware major revision below 7 and Micro810
                     * controllers are asked to change to program mode */
                    if (Manager.Controller.ProductID.Revision.MajorRev < 7 || DeviceInfo.Instance.Controller.IsMicro810())
                    {
                        message = ControllerStatusRes.DownloadUploadModeTransactionInRemoteRunModeMessage;
                        isChangeRemoteProgram = true;
                    }
                    else
                    {
                        isChangeRemoteProgram = false;
                    }
                }

                // No prompt when message stays empty, e.g. a revision 7 or later controller in
                // remote run, which Execute later switches itself.
                if (message.Length > 0)
                {
                    // User wants to correct this precondition failure
	                string caption = ControllerStatusRes.DownloadUploadDownloadingCaption;
                    MessageBoxButtons buttonSet = MessageBoxButtons.YesNo;
                    DialogResult result = CCWMessageBox.Show(
                        message,
                        caption,
                        buttonSet,
                        MessageBoxIcon.Exclamation);

	                if (result == DialogResult.Yes) 
	                {
		                logger_.DebugFormat("Yes: clear the fault", UserActionNameToLog);
                        if (isChangeRemoteProgram)  //In remote mode or in fault mode
                        {
                            Manager.SetControllerToProgram();
                            Manager.UpdateControllerStatus(true);
                        }
                        else if (isHardProgramViaFault)  //In hard program mode but in fault
                        {
                            DeviceInfo.Instance.ClearMajorError();
                        }
	                }
                    else 
                    {
                        // user cancelled, so we need to mark the action as no longer successful
                        UserCancelled = true;
                        isChangeRemoteProgram = false;

		                logger_.DebugFormat("Execute the action: User cancelled, go offline.");

                        GoOffline();
	                }
                }

                //isChangeRemoteProgram - if value is true, then the CCW is connected to the controller which is in Remote mode or
                //in Remote mode where the controller is also faulted
                //isHardProgramViaFault - if value is true, then the CCW is connected to the controller which is in Hard
                //program mode but in fault mode
                if (isChangeRemoteProgram && !Manager.ControllerStatus.IsInProgramMode)
                {
                    Manager.SetControllerToProgram();
                }
            }
        }

        /// <summary>
        /// Sets the controller into Program mode.
        /// </summary>
        public override void Execute()
        {
            // Controllers with firmware major revision below 7 and Micro810 controllers do not support download options
            if (Manager.Controller.ProductID.Revision.MajorRev >= 7 && !DeviceInfo.Instance.Controller.IsMicro810())
            {
                // Determine the Download Option to apply the change to the controller.
                Manager.DownloadOption = Manager.Controller.ShowDownloadOptionDialog();

                // The download cancelled.
                if (Manager.DownloadOption == eDownloadOption.Cancel)
                {
                    UserCancelled = true;
                    GoOffline();
                    return;
                }
            }
            else
            {
                Manager.DownloadOption = eDownloadOption.Overwrite;
            }

            // An earlier download can leave the controller in download mode.
            if (Manager.ControllerStatus.IsInDownload)
            {
                // Download mode is reset before the mode change so the controller can accept the
                // switch to program.
                Manager.Controller.CCWShellUtils.ResetDownloadMode();
            }

            // Change to Program if the controller is in remote run mode
            if (Manager.ControllerStatus.InRemote && Manager.ControllerStatus.IsInRunMode)
            {
                Manager.SetControllerToProgram();
            }
            // Status is refreshed before ChangeState so the manager decides on the controller's
            // current mode.
            Manager.UpdateControllerStatus(true);
            Succeeded = Manager.ChangeState();

            logger_.DebugFormat("Execute the action: set controller mode to program.");
        }

        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            if (UserCancelled)
            {
                // A user cancel counts as a passing postcondition so the cancel is not treated as
                // a failure to handle.
                return true;
            }

            return Succeeded;
        }

        /// <summary>
        /// Ask the user to confirm or cancel the download in case of failures, and also
        /// determine the correct state to move to if the user cancels the download.
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            string caption = ControllerStatusRes.DownloadUploadDownloadingCaption;
            string message = string.Empty;
            string code = string.Empty;
            string description = string.Empty;

            if (!Manager.Controller.IsOnline)
            {
                message = string.Format(ControllerStatusRes.ProgramModeTransactionNotConnectedMessage, UserActionName);
                MessageBoxButtons buttonSet = MessageBoxButtons.YesNo;
                DialogResult result = CCWMessageBox.Show(
                    message,
                    caption,
                    buttonSet,
                    MessageBoxIcon.Exclamation);

                if (result == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: go online and then restart {0}", UserActionNameToLog);
                    Manager.Controller.GoOnline(Manager.CurrentUserAction);

                    // Restart with ChangeState reruns the user action from the start after going
                    // online.
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                    Manager.ChangeState();
                }
                else
                {
                    logger_.DebugFormat("No: stop the {0}", UserActionNameToLog);
                    GoOffline();
                }
            }
            else if (!Manager.ControllerStatusIsOK)
            {
                message = ControllerStatusRes.ProgramModeTransactionFailedGetControllerModeMessage;
                MessageBoxButtons buttonSet = MessageBoxButtons.YesNo;
                DialogResult result = CCWMessageBox.Show(
                    message,
                    caption,
                    buttonSet,
                    MessageBoxIcon.Exclamation);

                if (result == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: go online and then restart {0}", UserActionNameToLog);
                    Manager.Controller.GoOnline(Manager.CurrentUserAction);

                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                    Manager.ChangeState();
                }
                else
                {
                    logger_.DebugFormat("No: stop the download");
                    GoOffline();
                }
            }
            else
            {
                if (Manager.DownloadActionNeedsProgramModeChange())
                {
                    if (Manager.ControllerStatus.IsFaulted)
                    {
                        if (Manager.ControllerStatus.InHardProgram || Manager.ControllerStatus.InRemote)
                        {
                            message = ControllerStatusRes.ProgramModeTransactionClearFaultManuallyMessage;
                            CorrectiveActionFailureHelper(caption, message, "clear the fault");
                            // Fault in hard program or remote is handled by the helper and
                            // returns, so the Retry prompt below never shows for those.
                            return;
                        }
                    }
                    if (Manager.ControllerStatus.InRemote)
                    {
                        message = ControllerStatusRes.ProgramModeTransactionChangeModeManuallyMessage;
                        CorrectiveActionFailureHelper(caption, message, "change to mode to Remote Program");
                        return;
                    }
                    else if (Manager.ControllerStatus.IsFaulted)
                    {
                        code = string.Format("0x{0:X4}", Manager.ControllerStatus.MajorErrorCode);
                        description = SystemStatus.GetMajorErrorCodeDescription(Manager.ControllerStatus.MajorErrorCode);
                        message = string.Format(ControllerStatusRes.ProgramModeTransactionMoveKeySwitchToClearFaultMessage, 
                                    code, description);
                    }
                    else
                    {
                        message = ControllerStatusRes.ProgramModeTransactionNotInProgModeMessage;
                    }
                        
                    MessageBoxButtons buttonSet = MessageBoxButtons.RetryCancel;
                    DialogResult result = CCWMessageBox.Show(
                        message,
                        caption,
                        buttonSet,
                        MessageBoxIcon.Exclamation);

                    // Retry leaves state and operation unchanged so the transaction is tried
                    // again.
                    if (result == DialogResult.Retry)
                    {
                        // We need to remain in this state, so do nothing but log the choice
                        logger_.DebugFormat("Retry: user needs to move the keyswitch");
                    }
                    else
                    {
                        logger_.DebugFormat("Cancel: stop the {0}", UserActionNameToLog);
                        GoOffline();
                    }
                }
            }
        }

        private void GoOffline()
        {
            Manager.Controller.GoOffline();
            // Stop is set before ChangeState so the manager moves out of the download flow instead
            // of repeating it.
            Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
            Manager.UpdateControllerStatus(true);
            Succeeded = Manager.ChangeState();
        }

        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
