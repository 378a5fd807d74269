/*
 * Acknowledges the outcome of a change-password workflow to the user as one transaction step run
 * through its ChangePasswordWorkflowManager. The first precondition check fails.
 * TakeCorrectiveAction then shows a single OK box, stores whether OK was pressed in the manager's
 * Acknowledged property and marks the action as taken, so the next check passes. Execute and
 * failure handling both hand control back to the manager through ChangeState, and failure handling
 * first switches the operation to Stop.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

using SELDALOR.UI.Framework;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;

namespace SELDALOR.Micro800Controller.ChangePassword
{
    /// <summary>
    /// ChangePasswordAcknowledgement
    /// It is responsible for acknowledging the result of a "Change password" operation to the user.
    /// </summary>
    public sealed class ChangePasswordAcknowledgement : ChangePasswordTransactionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">Owner</param>
        public ChangePasswordAcknowledgement(ChangePasswordWorkflowManager manager)
            : base(manager)
        {
            this.CorrectiveActionTaken = false;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="old">An existing instance of ChangePasswordAcknowledgement</param>
        public ChangePasswordAcknowledgement(ChangePasswordAcknowledgement old)
            : base(old)
        {
            // A copy starts unacknowledged, so it prompts the user again instead of reusing the
            // earlier answer.
            this.CorrectiveActionTaken = false;
        }

        /// <summary>
        /// Gets/sets CorrectiveActionTaken
        /// </summary>
        public bool CorrectiveActionTaken { get; private set; }

        public override Boolean CheckPreconditions()
        {
            // Returns false on the first call and true once TakeCorrectiveAction has run, whatever
            // the user answered.
            return this.CorrectiveActionTaken;
        }

        public override void TakeCorrectiveAction()
        {
            logger_.DebugFormat("TakeCorrectiveAction");

            // The guard keeps the box from appearing twice for the same instance.
            if (!this.CorrectiveActionTaken)
            {
                this.Manager.Acknowledged = this.PromptForAck();

                this.CorrectiveActionTaken = true;
            }
        }

        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: inform the user that the operation completed.");

            // Succeeded comes only from the manager's state change; the user's answer is kept in
            // Acknowledged, not here.
            this.Succeeded = this.Manager.ChangeState();
        }

        public override Boolean CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            return this.Succeeded;
        }

        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            // Switches the workflow to Stop whether or not Succeeded is set.
            this.Manager.ChangeOperation(ChangePasswordWorkflowManager.eVerbs.Stop);
            this.Manager.ChangeState();
        }

        /// <summary>
        /// Prompts the user to acknowledge the result of the operation.
        /// </summary>
        private Boolean PromptForAck()
        {
            logger_.DebugFormat("Prompting for acknowledgement.");

            String caption = ControllerStatusRes.WorkflowMsgBox_Caption;
            String message = String.Format(ControllerStatusRes.SecureWorkflow_AcknowledgementFormat);
            MessageBoxButtons buttons = MessageBoxButtons.OK;

            DialogResult result = CCWMessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning);

            // True only when the reply is OK; closing the box any other way gives false.
            return (result == DialogResult.OK);
        }

        /// <summary>
        /// Logger
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
