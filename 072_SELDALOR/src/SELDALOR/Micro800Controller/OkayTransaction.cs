namespace SELDALOR.Micro800Controller
{
    using SELDALOR.Logger;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.UI.Framework;
    using System.Windows.Forms;

    /// <summary>
    /// Executing Okay Transaction
    /// </summary>
    public sealed class OkayTransaction : DownloadUploadTransactionBase
    {
        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Initializes a new instance of the OkayTransaction class
        /// </summary>
        /// <param name="mgr">Download UploadCallback Manager</param>
        public OkayTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OkayTransaction class
        /// </summary>
        /// <param name="old">old transaction</param>
        public OkayTransaction(DownloadUploadTransactionBase old)
            : base(old)
        {
        }

        /// <summary>
        /// To check preconditions for this action and invoke CorrectiveAction accordingly.
        /// The preconditions are satisfied once the user has confirmed the action.
        /// </summary>
        /// <returns>Indicates whether the preconditions are satisfied for this action.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // The precondition holds only after SetUserOkay has been called, either here in an
            // earlier pass or by the manager.
            return this.Manager.UserOk;
        }

        /// <summary>
        /// To take corrective action by prompting user to take corrective action manually,
        /// and invoking NextTransaction.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            // to update project status incase project is already downloaded
            this.Manager.UpdateControllerStatus(false);
            // The status is refreshed just above so this check sees whether the project is already
            // in the controller rather than a stale value.
            if (this.Manager.ControllerStatus.IsInDownload)
            {
                // confirm user decision again to overwrite the project 
                string message = string.Format(
                    ControllerStatusRes.OkayTransactionReplaceCurrContentsCIPOnlyMessage, this.UserActionName);
                string caption = ControllerStatusRes.OkayTransactionUploadConfirmCaption;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = CCWMessageBox.Show(
                    message, 
                    caption,
                    buttons,
                    MessageBoxIcon.Warning);

                // On Yes, Skip is set before SetUserOkay so the postcondition check is bypassed
                // for this already-downloaded case.
                if (result == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: just continue");

                    // Set ourself to skip the postcondition.
                    this.Manager.ChangeOperation(DownloadUploadManager.eVerbs.Skip);
                    this.Manager.SetOutOfBoxUpload();
                    this.Manager.SetUserOkay();    
                }
                else
                {               
                    // On No, UserOk stays false, so HandleFailureStates later goes offline and
                    // stops the sequence.
                    logger_.DebugFormat("No: cancel the {0}", this.UserActionNameToLog);
                }
            }
            else
            {
                // Ask the user to confirm that content should be overwritten ( defect 11534243)
                string caption = ControllerStatusRes.OkayTransactionUploadConfirmCaption;
                string message = string.Format(
                    ControllerStatusRes.OkayTransactionReplaceCurrContentsMessage, this.UserActionName);

                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = CCWMessageBox.Show(
                    message,
                    caption,
                    buttons,
                    MessageBoxIcon.Warning);

                // Unlike the branch above, Yes here only records consent and leaves the operation
                // unchanged, so the normal postcondition check still runs.
                if (result == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: just continue");
                    this.Manager.SetUserOkay();
                }
                else
                {
                    logger_.DebugFormat("No: cancel the {0}", this.UserActionNameToLog);
                }             
            }
        }

        /// <summary>
        /// Execute this action.
        /// Does nothing; just reset the state machine.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: reset the state machine.");
            // Succeeded mirrors whatever ChangeState returns; the postcondition below reports only
            // that value.
            this.Succeeded = this.Manager.ChangeState();
        }

        /// <summary>
        /// Check postconditions to see if this action succeeded.
        /// Code should in rare cases succeed, but always take correct action if it doesn't.
        /// (This occurs in error cases where the pipe in the object doesn't react fast enough, 
        /// or uses up the original attempts.)
        /// </summary>
        /// <returns>
        /// true: True if upload action was sucessful, else False.
        /// </returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            return this.Succeeded;
        }

        /// <summary>
        ///  Handle failure states.  
        ///  If the user answered "no" to upload due to wanting to save existing contents,
        ///  then go offline and cancel the upload.
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");
            // Consent given in either dialog skips this whole block, so a failure after consent
            // neither forces offline nor stops the sequence here.
            if (!this.Manager.UserOk)
            {
                logger_.DebugFormat("Stop the {0}", this.UserActionNameToLog);

                // CIP Only: For EE, this means "User disconnected" error message box has gone up.
                // However for Serial, evaluate whether online is wrong since user action was not 
                // complete.
                this.Manager.Controller.GoOffline();

                // The controller goes offline before the stop, so the sequence ends with no live
                // connection.
                this.Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                this.Manager.ChangeState();
            }
        }
    }
}
