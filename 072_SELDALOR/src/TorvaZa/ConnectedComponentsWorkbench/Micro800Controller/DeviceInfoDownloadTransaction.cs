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
    /// represents the DeviceInfo download transaction
    /// </summary>
    public sealed class DeviceInfoDownloadTransaction : DownloadUploadTransactionBase
    {
        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfoDownloadTransaction" /> class. 
        /// </summary>
        /// <param name="mgr">The Connected Factory context (Tally object).</param>
        public DeviceInfoDownloadTransaction(DownloadUploadManager mgr) 
            : base(mgr)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfoDownloadTransaction" /> class. 
        /// </summary>
        /// <param name="old">old transaction (simple copy ctor)</param>
        public DeviceInfoDownloadTransaction(DownloadUploadTransactionBase old) 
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

            // Both conditions must hold: the controller must be online and already in download
            // mode, because TakeCorrectiveAction does nothing to reach either state.
            return (Manager.Controller.IsOnline && Manager.ControllerStatus.IsInDownload);
        }

        /// <summary>
        /// attempt to fix unsatisfied preconditions.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
        }

        /// <summary>
        /// Execute the transaction
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: download the controller configuration (DeviceInfo).");

            // The exchange-completed flag is set only on a successful download;
            // CheckPostconditions relies on it, so a failed download still goes through the state
            // change below but is reported as failed.
            if (Manager.Controller.PerformDownload())
            {
                Manager.SetDeviceInfoXchgCompleted();
            }

            // The status is refreshed whether or not the download worked, so that ChangeState and
            // HandleFailureStates see the controller's current condition.
            Manager.UpdateControllerStatus(false);

            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Check Postconditions
        /// </summary>
        /// <returns>true, if postconditions satisfied</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            return Succeeded && Manager.DeviceInfoXchgCompleted;
        }

        /// <summary>
        /// Handle Failure States
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            string caption = Micro800.Globalization.ControllerStatusRes.DownloadUploadDownloadingCaption;
            string msg = string.Empty;

            // The checks run in order of severity: lost connection first, then a major error, then
            // any other failure. A major error reported while offline is therefore handled as a
            // connection loss.
            if (!Manager.Controller.IsOnline)
            {
                msg = string.Format(Micro800.Globalization.ControllerStatusRes.DownloadUploadModeTransactionNotConnectedMessage, UserActionName);

                // no-connection is a showstopper in all cases. ask c.f.manager what to do.
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Exclamation);

                if (result == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: restart {0}", UserActionNameToLog);
                    // Yes restarts the whole operation, No stops it; either way ChangeState runs
                    // straight after so the manager acts on the new verb.
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                    Manager.ChangeState();
                }
                else
                {
                    logger_.DebugFormat("No: stop the {0}", UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                    Manager.ChangeState();
                }
            }
            else if (Manager.ControllerStatus.HasMajorError)
            {
                // display a message box based on the major error
                ushort majorError = Manager.Controller.CurrentSystemStatus.MajorErrorCode;
                msg = string.Format(
                    Micro800.Globalization.ControllerStatusRes.DeviceInfoDownloadTransactionDownTransMajorErrorHaltedMessage,
                    UserActionName,
                    majorError,
                    SystemStatus.GetMajorErrorCodeDescription(majorError));
                // A major error offers only OK, so the user has no choice here and the operation
                // always stops.
                CCWMessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);

                // write to output window
                string message = string.Format(Micro800.Globalization.PresentationAndUIRes.ErrorOutputMessageFormat, msg);

                // The same text also goes to the output window, so it is still visible after the
                // dialog is closed.
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(message, false);

                // a major error is a showstopper. stop either way.
                logger_.DebugFormat("Major Error Found, Stop the {0}", UserActionNameToLog);
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                Manager.ChangeState();
            }
            else
            {
                // something else went wrong. ask user what to do.
                msg = string.Format(
                    Micro800.Globalization.ControllerStatusRes.DeviceInfoDownloadTransactionDownTransDownloadFailedMessage,
                    UserActionName);

                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Exclamation);

                if (result == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: start over");
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                    Manager.ChangeState();
                }
                else
                {
                    logger_.DebugFormat("No: stop the {0}", UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                    Manager.ChangeState();
                }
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
