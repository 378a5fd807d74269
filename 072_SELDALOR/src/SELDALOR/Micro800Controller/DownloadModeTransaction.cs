using System.Windows.Forms;
using System.Reflection;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using SELDALOR.Logger;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// State transition class that attempts to move the state of the target
    /// Micro800 Controller to "download" mode, which can involve changing the
    /// mode key on the device to NONE/Download.
    /// </summary>
    public sealed class DownloadModeTransaction : DownloadUploadTransactionBase
    {
        /// <summary>
        /// Required Constructor
        /// </summary>
        /// <param name="mgr">The DownloadUploadManager object that contains the context for this
        /// transaction including the Controller, and the InitBit.</param>

        public DownloadModeTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }

        public DownloadModeTransaction(DownloadUploadTransactionBase old)
            : base(old)
        {
        }


        /// <summary>
        /// Check the transition state to see if the preconditions for
        /// success are met.
        /// </summary>
        /// <returns></returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // Program mode is accepted as well as download mode because Execute can move the
            // controller from program into download.
            return (Manager.Controller.IsOnline && (Manager.ControllerStatus.IsInDownload || Manager.ControllerStatus.IsInProgramMode));
        }

        /// <summary>
        /// Take an action if the preconditions are not met.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
        }

        /// <summary>
        /// Execute the state transition to make the programming state "download"
        /// </summary>
        public override void Execute()
        {

            logger_.DebugFormat("Execute the action: set controller mode to download.");

            // Switches mode only when needed, so no mode-change request is sent to a controller
            // that is already ready.
            if (!Manager.ReadyForDownload())
            {
                Manager.SetControllerToDownload();
            }
            // Succeeded follows the state change, not SetControllerToDownload, whose result is not
            // used here.
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Check whether the Execute succeeded.
        /// </summary>
        /// <returns>True if the Execute was successful.</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            return Succeeded;
        }

        /// <summary>
        /// Currently the only actions to be taken here are to back out - either we are
        /// not online or we failed to set the controller to download mode.
        /// </summary>
        public override void HandleFailureStates()
        {
            string title = ControllerStatusRes.DownloadUploadDownloadingCaption;
            string msg = string.Empty;
            string msg2 = string.Empty;

            logger_.DebugFormat("HandleFailureStates");
            // Connection lost: the user can restart the whole operation or stop it.
            if (!Manager.Controller.IsOnline)
            {
                msg = string.Format(ControllerStatusRes.DownloadUploadModeTransactionNotConnectedMessage, UserActionName);
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult dlgResult = CCWMessageBox.Show(msg, title, buttons, MessageBoxIcon.Exclamation);



                if (dlgResult == DialogResult.Yes)//Yes
                {
                    logger_.DebugFormat("Yes: restart {0}", UserActionNameToLog);

                    // Restart goes back through the workflow from its start, so the online and
                    // mode checks run again.
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);//Restart operation
                    Manager.ChangeState();
                }
                else
                {
                    // Leave the initbit logic in place - don't call the DownloadUpload manager StopProgramming().
                    logger_.DebugFormat("No: stop the {0}", UserActionNameToLog);

                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                    Manager.ChangeState();
                }

            }
            else
            {

                // Not in program mode means the controller is running; the message depends on
                // whether the mode switch allows remote changes.
                if (!Manager.ControllerStatus.IsInProgramMode)
                {
                    // In remote run mode the controller can be switched from the editor, so the
                    // user confirms the change to program mode.
                    if (Manager.ControllerStatus.InRemote)
                    {
                        title = ControllerStatusRes.DownloadUploadDownloadConfirmCaption;
                        msg = ControllerStatusRes.DownloadUploadModeTransactionInRemoteRunModeMessage;

                        MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                        DialogResult dlgResult = CCWMessageBox.Show(msg, title, buttons, MessageBoxIcon.Warning);

                        if (dlgResult == DialogResult.Yes)
                        {
                            logger_.DebugFormat("Yes: return to program mode before continuing the {0}", UserActionNameToLog);

                            Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);//Restart operation
                            Manager.ChangeState();
                        }
                        else
                        {
                            logger_.DebugFormat("No: stop the {0}", UserActionNameToLog);

                            // leave the InitBit locked - don't call Manager.StopProgramming
                            Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                            Manager.ChangeState();
                        }
                    }
                    else
                    {
                        // Not remote means the switch has to be changed by hand on the device, so
                        // Retry gives the user time to do that.
                        msg = ControllerStatusRes.DownloadUploadModeTransactionNotInProgramModeMessage;
                        MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
                        DialogResult dlgResult = CCWMessageBox.Show(msg, title, buttons, MessageBoxIcon.Exclamation);

                        if (dlgResult == DialogResult.Retry)
                        {
                            logger_.DebugFormat("Retry: go online");
                            Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                            Manager.ChangeState();
                        }
                        else//Cancel
                        {
                            logger_.DebugFormat("Cancel: stop the {0}", UserActionNameToLog);
                            Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                            Manager.ChangeState();
                        }
                    }
                }
                else
                {
                    // This "Else" is the error case where we couldn't set the controller to download and we're still in Program mode

                    // leave the InitBit locked - don't call Manager.StopProgramming
                    msg = ControllerStatusRes.DownloadUploadModeTransactionFailedGotoDownloadModeMessage;
                    MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
                    DialogResult dlgResult = CCWMessageBox.Show(msg, title, buttons, MessageBoxIcon.Error);

                    // The failure goes to the output window as well, so it stays visible after the
                    // dialog is closed.
                    msg2 = string.Format(PresentationAndUIRes.ErrorOutputMessageFormat, msg);
                    CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(msg2, false);

                    if (dlgResult == DialogResult.Retry)
                    {
                        logger_.DebugFormat("Retry: ");
                        Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);//Restart operation
                        Manager.ChangeState();
                    }
                    else // "Cancel"

                    {
                        logger_.DebugFormat("Cancel: stop the {0}", UserActionNameToLog);
                        Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                        Manager.ChangeState();
                    }
                }

            }
        }

        /// <summary>
        /// debug logging helper
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
