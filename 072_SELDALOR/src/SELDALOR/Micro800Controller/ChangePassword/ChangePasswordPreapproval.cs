using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using System;
using System.Reflection;
using System.Windows.Forms;

using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;
using CommonStringRes = SELDALOR.Micro800.Globalization.CommonStringRes;
using ExceptionRes = SELDALOR.Micro800.Globalization.ExceptionRes;

namespace SELDALOR.Micro800Controller.ChangePassword
{

    /// <summary>
    /// This transaction is the simplest.  It gets the preapproval to proceed.
    /// </summary>
    public sealed class ChangePasswordPreapproval : ChangePasswordTransactionBase
    {

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="manager">ChangePasswordWorkflowManager object for this Transaction object.</param>
        public ChangePasswordPreapproval(ChangePasswordWorkflowManager manager)
            : base(manager)
        {
            // Starts false, so the first precondition check fails until TakeCorrectiveAction has
            // run.
            CorrectiveActionTaken = false;
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public ChangePasswordPreapproval(ChangePasswordPreapproval old) : base(old) 
        {
            // The flag is not copied from the old transaction, so the copy must be preapproved
            // again.
            CorrectiveActionTaken = false;
        }

        /// <summary>
        /// Marked when the corrective action is taken.
        /// </summary>
        public bool CorrectiveActionTaken
        {
            get;
            private set;
        }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            // Passes only after the corrective action has set the flag.
            return CorrectiveActionTaken;
        }

        /// <summary>
        /// Take some action if the transaction can not proceed.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            logger_.DebugFormat("TakeCorrectiveAction");
            // Acts once per instance; later calls leave Manager.Preapproved as it is.
            if (false == CorrectiveActionTaken)
            {
                // Preapproval is set from the user's answer to the prompt.
                Manager.Preapproved = PromptForPreapproval();
                CorrectiveActionTaken = true;
            }
        }

        /// <summary>
        /// Execute the transaction.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: get the identity object from the controller.");
            // Only advances the manager; Succeeded is the result of that state change.
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Validate the result of the transaction.
        /// </summary>
        /// <returns>True if the transaction delivered the expected results.</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            return Succeeded;
        }

        /// <summary>
        /// Take some action based on the results of the transaction.
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");
            // Any failure stops the workflow; the user is not offered a retry.
            Manager.ChangeOperation(ChangePasswordWorkflowManager.eVerbs.Stop);
            Manager.ChangeState();
        }

        /// <summary>
        /// Ask for preapproval.
        /// </summary>
        /// <returns>Whether or not the preapproval was granted.</returns>
        private bool PromptForPreapproval()
        {
            logger_.DebugFormat("Prompting for pre-approval.");
            string MSG_TITLE = "Connected Controller Workbench";
            // The newline splits the prompt into two lines, and only a Yes answer counts as
            // approval.
            string queryMsg = String.Format("{0} requires pre-approval.\nOkay to proceed?", UserActionName);
            MessageBoxButtons boxButtons = MessageBoxButtons.YesNo;
            DialogResult preapproval = CCWMessageBox.Show(queryMsg, MSG_TITLE, boxButtons, MessageBoxIcon.Exclamation);
            return preapproval == DialogResult.Yes;
        }

        #region member variables

        /// <summary>
        /// Logger object.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion member variables
    }
}
