using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using System;
using System.Reflection;
using System.Windows.Forms;

using ControllerStatusRes = SELDALOR.Micro800.Globalization.ControllerStatusRes;
using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;
using ExceptionRes = SELDALOR.Micro800.Globalization.ExceptionRes;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Check Password status Transaction is created when CCW detect there is password protection on controller.
    /// This object help to define the changing states.
    /// This object can determine what to do when certain actions failed (notifying the user, etc.)
    /// </summary>
    public sealed class CheckPasswordstatusTransaction : ConnectedControllerBaseTransaction
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="controller">ConnectedController object for this Transaction object.</param>
        public CheckPasswordstatusTransaction(ConnectedController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public CheckPasswordstatusTransaction(CheckIdentityTransaction old) : base(old) { }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            // A missing controller throws instead of returning false, and the exception carries no
            // parameter name.
            if (Controller == null)
            {
                throw new ArgumentNullException();
            }
            logger_.DebugFormat("Check Preconditions");
            // The transaction can proceed only while the controller reports a connection; the
            // corrective action only logs.
            return Controller.Connected;
        }


        /// <summary>
        ///  Take some action if the transaction can not proceed.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            logger_.DebugFormat("TakeCorrectiveAction");
        }

        /// <summary>
        /// Execute the transaction.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: Send Check Password Message.");
            // The argument is passed as given; whether the check passed is read later from
            // IsPasswordCheckPassed.
            Controller.CheckControllerPassword(4095);
            // Succeeded is the result of the state change, not of the password check itself.
            Succeeded = Controller.ChangeState();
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
            logger_.DebugFormat("HandleFailureStates : check Password Transaction");
            // The dialog appears only when the state change failed and the password check did not
            // pass. A failed state change with a passed check gets no action here.
            if (!Succeeded)
            {
                string MSG_TITLE = ControllerStatusRes.CheckPasswordstatusTransactionCheckPasswordStatusCaption;
                string queryMsg = string.Empty;
                if (!this.Controller.IsPasswordCheckPassed)
                {
                    queryMsg = ControllerStatusRes.CheckPasswordstatusTransactionPasswordStatusCheckFailedMessage;
                    MessageBoxButtons boxbutton = System.Windows.Forms.MessageBoxButtons.OK;
                    DialogResult selectedResult = CCWMessageBox.Show(queryMsg, MSG_TITLE, boxbutton, MessageBoxIcon.Exclamation);
                    // Only an OK result takes the tool offline. The operation is switched to
                    // Offline before ChangeState applies it.
                    if (selectedResult == DialogResult.OK)
                    {
                        logger_.InfoFormat("No: complete the transaction and go offline");
                        Controller.ChangeOperation(ConnectedController.eVerbs.Offline);
                        Controller.ChangeState();
                    }
                }
            }
        }

        #region member variables

        /// <summary>
        /// Logger object.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion member variables
    }
}
