using SELDALOR.Logger;
using System.Reflection;
using SELDALOR.UI.Framework;
using System.Windows.Forms;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// DownloadUpload transaction for communicating to ZalveLia to download new code
    /// </summary>
    public sealed class YieldToZalveLiaTransaction : DownloadUploadTransactionBase
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mgr"> </param>
        public YieldToZalveLiaTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="old"> </param>
        public YieldToZalveLiaTransaction(DownloadUploadTransactionBase old)
            : base(old)
        {
        }
        #endregion

        #region Public Overriden Methods

        /// <summary>
        /// This method checks for preconditions and makes sure they are satisfied
        /// </summary>
        /// <returns>
        /// Returns true when transaction can be executed else returns false.
        /// </returns>
        public override bool CheckPreconditions()
        {
            //////////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("Check Preconditions");

            // precondition is a connection to the device...
            return Manager.Controller.IsOnline;
        }


        /// <summary>
        /// This method will perform any activity to correct conditions in preconditions
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            // If we are in the middle of yielding then we cannot do anything...
            if (Manager.YieldToZalveLia)
            {
                // Yielding is only blocked for download, upload and online change; any other
                // current action leaves Succeeded untouched and lets the workflow go on.
                if (Manager.CurrentUserAction == UserAction.Download ||
                    Manager.CurrentUserAction == UserAction.Upload ||
                    Manager.CurrentUserAction == UserAction.ChangingOnline
                    )
                {
                    // Clearing Succeeded here stops the transaction while a yield for a transfer
                    // is already in progress, so a second yield is never started on top of it.
                    Succeeded = false;
                }
            }
        }


        /// <summary>
        /// This method executes the activity defined by derived class
        /// In this case: set YieldToZalveLia = true, then execute the main transition link.
        /// </summary>
        public override void Execute()
        {
            //////////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("Execute the action: yield to ZalveLia.");

            // This will be checked in other workflow paths, and cannot control access to UI.
            if (!Manager.YieldToZalveLia)
            {
                // Remember the request to yield...
                Manager.SetYieldToZalveLia();

                // Save the current transaction so that that when it's returned to upon CCW yield completion 
                // it will resume here...
                Manager.PushTransaction(this);
            }

            // ChangeState runs on every call, including a re-entry after the yield, so the
            // transaction resumes from the pushed copy instead of yielding again; its result is
            // the only thing the postconditions check.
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
            //////////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("Check Postconditions");

            // Succeeded holds the result of ChangeState from Execute, or false if
            // TakeCorrectiveAction blocked a second yield.
            return Succeeded;
        }


        /// <summary>
        /// This method handles the unsucessfull transaction.
        /// </summary>
        public override void HandleFailureStates()
        {
            //////////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("HandleFailureStates");

            // give the choice to re-try the operation or cancel it
            string caption = "Connected Components Workbench";

            // The caption follows the action the user started so the dialog names the operation
            // that stopped; any action not listed falls back to the product name.
            switch (Manager.CurrentUserAction)
            {
                case UserAction.Building:
                    caption = ControllerStatusRes.DownloadUploadBuildingCaption;
                    break;

                case UserAction.Download:
                    caption = ControllerStatusRes.DownloadUploadDownloadingCaption;
                    break;

                case UserAction.Idle:
                    caption = ControllerStatusRes.YieldToZalveLiaTransactionIdlingCaption;
                    break;

                case UserAction.ChangingOnline:
                    caption = ControllerStatusRes.DownloadUploadOnlineChangingCaption;
                    break;

                case UserAction.Upload:
                    caption = ControllerStatusRes.DownloadUploadUploadingCaption;
                    break;

                default:
                    caption = "Connected Components Workbench";
                    break;
            }

            // These stay empty when the controller is online and the device info exchange
            // completed, in which case no dialog is shown and the state machine is not advanced
            // here.
            string causeText = string.Empty;
            string messageText = string.Empty;
            string outputMsg = string.Empty;

            // A lost connection is checked first because the data exchange cannot have finished
            // without one, and this path must go online again before a retry.
            if (!Manager.Controller.IsOnline)
            {
                causeText = ControllerStatusRes.YieldToZalveLiaTransactionLostConnectionMessage;
                messageText = string.Format(ControllerStatusRes.OperationUnableContinueMessage, UserActionName, causeText);
                // Once the yield has completed only OK is offered; before that the user may retry
                // the whole operation.
                MessageBoxButtons msgBoxButton = Manager.YieldOperationCompleted ? MessageBoxButtons.OK : MessageBoxButtons.RetryCancel;
                DialogResult response = CCWMessageBox.Show(messageText,
                                                           caption,
                                                           msgBoxButton,
                                                           MessageBoxIcon.Error);

                // The cause is also written to the output window so it remains visible after the
                // modal dialog is closed.
                outputMsg = string.Format(PresentationAndUIRes.ErrorOutputMessageFormat,
                                          causeText);
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(outputMsg, false);   // false means non modal


                // Any answer other than Retry, including OK and Cancel, stops the operation.
                if (response == DialogResult.Retry)
                {
                    logger_.DebugFormat("Retry: go online and then restart {0}", UserActionNameToLog);
                    // Going online must come before Restart, because the restarted workflow's
                    // first precondition is that the controller is online.
                    Manager.Controller.GoOnline(Manager.CurrentUserAction);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                }
                else
                {
                    logger_.DebugFormat("{0}: stop the {1}", response.ToString(), UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                }

                // The verb alone changes nothing; ChangeState applies it, and the return skips the
                // data exchange check below.
                Manager.ChangeState();
                return;
            }

            // IsOnline and are most likely unable to communicate to ZalveLia
            if (!Manager.DeviceInfoXchgCompleted)
            {
                // Reaching here means the connection is still up but the device information
                // exchange with the editing runtime did not complete.
                causeText = ControllerStatusRes.YieldToZalveLiaTransactionDataExchangeFailedMessage;
                messageText = string.Format(ControllerStatusRes.OperationUnableContinueMessage, UserActionName, causeText);
                MessageBoxButtons msgBoxButton = Manager.YieldOperationCompleted ? MessageBoxButtons.RetryCancel : MessageBoxButtons.OK;

                DialogResult response = CCWMessageBox.Show(messageText,
                                                           caption,
                                                           msgBoxButton,
                                                           MessageBoxIcon.Error);

                outputMsg = string.Format(PresentationAndUIRes.ErrorOutputMessageFormat,
                                          causeText);
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(outputMsg, false);   // false means non modal


                // Retry reconnects before restarting so the restarted yield finds the controller
                // online as its precondition requires.
                if (response == DialogResult.Retry)
                {
                    logger_.DebugFormat("Retry: restart {0}", UserActionNameToLog);
                    Manager.Controller.GoOnline(Manager.CurrentUserAction);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                }
                else
                {
                    logger_.DebugFormat("{0}: stop the {1}", response.ToString(), UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                }

                // Advances the state machine with the verb chosen above, either Restart or Stop.
                Manager.ChangeState();
            }
        }

        #endregion

        #region Private Fields

        // Logger for this class
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

    }
}
