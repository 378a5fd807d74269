using System.Security;
using SELDALOR.CommsUtility;
using SELDALOR.Micro800.AuthenticationProtocol;
using SELDALOR.Logger;
using System.Reflection;
using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;
using System.Windows.Forms;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;


namespace SELDALOR.Micro800Controller.ChangePassword
{
    /// <summary>
    /// Transaction for authenticating change key password.
    /// Authentication is performed by employing the sure-code method.
    /// </summary>
    public sealed class ChangePasswordAuthentication : ChangePasswordTransactionBase
    {
        #region Constructors

        /// <summary>
        /// Constructor of authentication to change key.
        /// </summary>
        /// <param name="manager"></param>
        public ChangePasswordAuthentication(ChangePasswordWorkflowManager manager)
            : base(manager)
        {
            //----------------------------------------
            // Initial conditions, corrective action not taken yet.
            CorrectiveActionTaken = false;
            // ValidInputEntry stays false until the user completes the prompt, so Execute does
            // nothing before that.
            ValidInputEntry = false;
            // No authentication has been tried yet; a null error later means the last attempt
            // succeeded.
            AuthenticationError = null;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="old"></param>
        public ChangePasswordAuthentication(ChangePasswordAuthentication old)
            : base(old)
        {
            //----------------------------------------
            // Initial conditions, corrective action not taken yet.
            CorrectiveActionTaken = false;
            // A copy starts with fresh state, so it always prompts again rather than reusing the
            // earlier entry or error.
            ValidInputEntry = false;
            AuthenticationError = null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set after the prompt is shown whether or not the user gave input; CheckPreconditions
        /// waits for this flag.
        /// </summary>
        public bool CorrectiveActionTaken { get; private set; }

        public bool ValidInputEntry { get; private set; }

        /// <summary>
        /// Only filled for change and clear; stays null for set.
        /// </summary>
        public SecureString OldPassword { get; private set; }

        /// <summary>
        /// Only filled for set and change; stays null for clear.
        /// </summary>
        public SecureString NewPassword { get; private set; }

        /// <summary>
        /// Null after a successful call to the controller; otherwise describes the connection,
        /// communication or password failure.
        /// </summary>
        public AuthenticationErrorObject AuthenticationError { get; private set; }

        #endregion

        #region Public Overriden Methods

        /// <summary>
        /// This method checks for preconditions and makes sure they are satisfied.
        /// In this case, corrective action is checked before preconditions.
        /// </summary>
        /// <returns>
        /// Returns true when transaction can be executed else returns false.
        /// </returns>
        public override bool CheckPreconditions()
        {
            //----------------------------------------
            // Take corrective action before sending the TransactionCompleted event.
            return CorrectiveActionTaken;
        }


        /// <summary>
        /// This method will perform any activity to correct conditions in preconditions
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            // Runs once per transaction because CheckPreconditions turns true right after it.
            logger_.DebugFormat("TakeCorrectiveAction");

            //----------------------------------------
            // Prompt for input
            ValidInputEntry = PromptForPasswords();
            // Set even when the user cancelled, so the workflow moves on to Execute, which then
            // only advances state.
            CorrectiveActionTaken = true;
        }


        /// <summary>
        /// This method executes the activity defined by derived class.
        /// The authentication method is only called when there is a valid input.
        /// Otherwise, the transaction is flag as "Stop".
        /// Additionally, after each authentication attempt, the IXL is resent to 
        /// make sure it is properly updated (reported back by the controller).
        /// </summary>
        public override void Execute()
        {
            // Nothing is sent to the controller after a cancelled prompt; only the state machine
            // is advanced.
            if (ValidInputEntry)
            {
                ////////////////////////////////////////////////////////////////////////////
                logger_.DebugFormat("Execute the action: change the protection on the controller.");

                //----------------------------------------
                // Connection has been made, stop for the time being
                Manager.Controller.SuspendScan();

                //----------------------------------------
                // What is the current state of the controller... 
                // when we started this transaction the controller might have been in a opposite state.
                KeyedState keyedState = Manager.Controller.ConnectedDeviceProtectionStatus.KeyedState;
                // The keyed state is read right before the call because it may have changed since
                // the workflow started, and the authentication call depends on it.
                Manager.Completed = DoChangeProtectionOperation(Manager.CurrentUserAction, keyedState);

                //----------------------------------------
                // After authentication verify the IXL status is updated...
                CheckIXLConfigStatus();
                
                // Scanning resumes only after the IXL check, so the check does not run alongside
                // scan traffic.
                Manager.Controller.ResumeScan();
            }

            // business as normal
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
            ////////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("Check Postconditions");

            // Succeeded comes from ChangeState in Execute.
            return Succeeded;
        }


        /// <summary>
        /// This method handles the unsucessfull transaction.
        /// If the operation failed, another prompt is send to the user to continue with the operation.
        /// If the operation was canceled by the user, end the workflow.
        /// </summary>
        public override void HandleFailureStates()
        {
            ////////////////////////////////////////////////////////////////////////////
            logger_.DebugFormat("HandleFailureStates");

            // A cancelled prompt skips all dialogs and stops the workflow.
            if (ValidInputEntry)
            {
                string caption = ControllerStatusRes.WorkflowMsgBox_Caption;
                string message = string.Empty;
                MessageBoxButtons buttons = MessageBoxButtons.OK;

                bool displaySpecificMessage = false;
                // A completed authentication can still fail if the configuration object could not
                // be read back or does not show the expected keyed state.
                if (Manager.Completed)
                {
                    if (!Manager.IXLUpdated)
                    {
                        //IXL was not updated
                        message = SecureKeyExchangeText.CreateFailedOperationMessage(UserActionName,
                                                                            ControllerStatusRes.ChangePwdXaction_NoIXLUpdate_Headline,
                                                                            ControllerStatusRes.ChangePwdXaction_NoIXLUpdate_MsgBody,
                                                                            false);    // false == not a CIP error

                        buttons = MessageBoxButtons.OK;
                        displaySpecificMessage = true;
                    }
                    else if (!Manager.IXLVerified)
                    {
                        //IXL was not verified
                        message = SecureKeyExchangeText.CreateFailedOperationMessage(UserActionName,
                                                                            ControllerStatusRes.ChangePwdXaction_NoIXLVerify_Headline,
                                                                            ControllerStatusRes.ChangePwdXaction_NoIXLVerify_MsgBody,
                                                                            false);    // false == not a CIP error

                        buttons = MessageBoxButtons.OK;
                        displaySpecificMessage = true;
                    }
                }
                else
                {
                    // When authentication did not complete and no error object exists, the message
                    // stays empty and the dialog still shows.
                    if (AuthenticationError != null)
                    {
                        if (!AuthenticationError.Connected)
                        {
                            //Not connected
                            message = SecureKeyExchangeText.CreateFailedOperationMessage(UserActionName,
                                                                            ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                            ControllerStatusRes.ChangePwdXaction_Disconnected_MsgBody,
                                                                            false);    // false == not a CIP error

                            buttons = MessageBoxButtons.OK;
                            displaySpecificMessage = true;
                        }
                        else
                        {
                            displaySpecificMessage = false;
                            //Connected, check for error types
                            if (!AuthenticationError.CommsFailure && AuthenticationError.MessageDelivered)
                            {
                                displaySpecificMessage = IsWrongPasswordOrAnError(AuthenticationError,
                                                                    Manager.Controller.ConnectedDeviceAuthenticationTooManyFailedAttempts,
                                                                    ref message,
                                                                    ref buttons);
                                //new message/MessageBoxButton have been set in method call above
                                if (displaySpecificMessage)
                                {
                                    // A wrong password gets its own notice and returns without
                                    // changing the state machine.
                                    PromptWrongPasswordError();
                                    return;
                                }
                            }
                            else
                            {
                                //Comms failure
                                message = SecureKeyExchangeText.CreateFailedOperationMessage(UserActionName,
                                    ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                    ControllerStatusRes.ChangePwdXaction_CommsError_MsgBody,
                                    false);    // false == not a CIP error

                                buttons = MessageBoxButtons.OK;
                                displaySpecificMessage = true;
                            }
                        }
                    }
                }

                // The result decides the verb: Yes or Retry restarts, while No, OK or Cancel
                // stops.
                DialogResult response = CCWMessageBox.Show(message,
                                                           caption,
                                                           buttons,
                                                           MessageBoxIcon.Warning);

                // With OK as the only button every specific message above ends the workflow.
                if (response == DialogResult.No || response == DialogResult.OK || response == DialogResult.Cancel)
                {
                    logger_.InfoFormat("No: quit the transaction.");
                    Manager.ChangeOperation(ChangePasswordWorkflowManager.eVerbs.Stop);
                    Manager.ChangeState();
                    return;
                }

                if (response == DialogResult.Yes || response == DialogResult.Retry)
                {
                    logger_.InfoFormat("Yes: restart the operation.");
                    Manager.ChangeOperation(ChangePasswordWorkflowManager.eVerbs.Restart);
                    Manager.ChangeState();
                    return;
                }
            }
            else
            {
                // Without valid input the workflow always stops.
                logger_.InfoFormat("Yes: restart the operation.");
                Manager.ChangeOperation(ChangePasswordWorkflowManager.eVerbs.Stop);
                Manager.ChangeState();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This method will prompt the user for his/her password.
        /// Depending on the current action, a new or both password may be requested.
        /// For example: set password only requests a new one, where as change password request
        /// both the old and the new password.
        /// If the user gives both passwords, they are updated, and the output indicator is 
        /// set to true, allowing execute to take place.
        /// Given the change was cancel (empty entry), the output indicator is 
        /// set to false, and execute will stop all further processing.
        /// </summary>
        /// <returns>
        /// Returns true when the user has given input, otherwise returns false.
        /// </returns>
        private bool PromptForPasswords()
        {
            logger_.DebugFormat("Prompting for user password.");

            // Set input to false (error) at start and checking for valid
            // use action and input
            bool validInput = false;

            //--------------
            int attemptCounter = Manager.Controller.ConnectedDeviceChangePasswordAttemptCounter;
            // Each action needs its own prompt: set asks only for a new password, clear only for
            // the old one, change for both.
            switch (Manager.CurrentUserAction)
            {
                case Operation.SetKey:
                    // The provider is disposed on leaving the block, so the passwords are copied
                    // out first.
                    using (SecureDataProvider secureData = new ChangeKeySecurePasswordProvider(Manager.CurrentUserAction))
                    {
                        // The attempt counter lets the prompt reflect earlier failed attempts.
                        secureData.Init(attemptCounter);
                        
                        secureData.Prompt();

                        // A cancel action leave the new password text field empty.
                        if (secureData.HasValidData)
                        {
                            logger_.DebugFormat("User made a valid set password entry.");
                            // Copy keeps the password usable after the provider's own secure
                            // strings are disposed.
                            NewPassword = secureData.SecureNewPassword.Copy();
                            validInput = true;
                        }
                        else
                        {
                            logger_.DebugFormat("User cancelled set password.");
                        }
                    }
                    break;

                case Operation.ChangeKey:
                    using (SecureDataProvider secureData = new ChallengeAndChangeKeySecurePasswordProvider(Manager.CurrentUserAction))
                    {
                        secureData.Init(attemptCounter);
                        secureData.Prompt();

                        // A cancel action leave the new password text field empty.
                        if (secureData.HasValidData)
                        {
                            logger_.DebugFormat("User made valid change password entries.");
                            // Both passwords are copied before the provider is disposed at the end
                            // of the block.
                            OldPassword = secureData.SecureOldPassword.Copy();
                            NewPassword = secureData.SecureNewPassword.Copy();
                            validInput = true;
                        }
                        else
                        {
                            logger_.DebugFormat("User cancelled change password.");
                        }
                    }
                    break;

                case Operation.ClearKey:
                    using (SecureDataProvider secureData = new ChallengeKeySecurePasswordProvider(Manager.CurrentUserAction))
                    {
                        secureData.Init(attemptCounter);
                        secureData.Prompt();

                        // A cancel action leave the new password text field empty.
                        if (secureData.HasValidData)
                        {
                            logger_.DebugFormat("User made a valid clear password entry.");
                            // Only the old password is needed to clear protection.
                            OldPassword = secureData.SecureOldPassword.Copy();
                            validInput = true;
                        }
                        else
                        {
                            logger_.DebugFormat("User cancelled clear password.");
                        }
                    }
                    break;
            }

            // An action other than set, change or clear leaves this false, so Execute sends
            // nothing.
            return validInput;
        }


        /// <summary>
        /// Request an operation according to the user requested action, this includes:
        /// SetKey, ChangeKey or ClearKey.
        /// </summary>
        /// <param name="operation">
        /// User requested operation
        /// </param>
        /// <param name="keyedState">
        /// keyed state of the controller.
        /// </param>
        private bool DoChangeProtectionOperation(Operation operation, KeyedState keyedState)
        {
            // The switch uses the current user action, not the operation parameter; the two are
            // the same at the only call.
            switch (Manager.CurrentUserAction)
            {
                case Operation.SetKey:
                    {
                        logger_.DebugFormat("Calling AuthenticateConnection_SetPassword with {0}.", keyedState.ToString());
                        AuthenticationError = Manager.Controller.AuthenticateConnection_SetPassword(keyedState,
                                                                      NewPassword);
                    }
                    break;

                case Operation.ChangeKey:
                    {
                        logger_.DebugFormat("Calling AuthenticateConnection_ChangePassword with {0}.", keyedState.ToString());
                        AuthenticationError = Manager.Controller.AuthenticateConnection_ChangePassword(keyedState,
                                                                         OldPassword,
                                                                         NewPassword);
                    }
                    break;

                case Operation.ClearKey:
                    {
                        logger_.DebugFormat("Calling AuthenticateConnection_ClearPassword with {0}.", keyedState.ToString());
                        AuthenticationError = Manager.Controller.AuthenticateConnection_ClearPassword(keyedState,
                                                                        OldPassword);
                    }
                    break;
            }

            // A null error means the controller accepted the request; an action not listed also
            // leaves the error null.
            return AuthenticationError == null;
        }


        /// <summary>
        /// This method will upload the IXL Config object on the controller, and determine if the state
        /// represents the expected state, (keyed or not keyed).
        /// </summary>
        /// <remarks> 
        /// When the device confirms a keyed state or not keyed state, then the protection was successful;
        /// which ever action was requested, Set, Change or Clear.
        /// </remarks>
        private void CheckIXLConfigStatus()
        {
            // The flags stay unchanged if the upload fails, which HandleFailureStates reports as a
            // missing update.
            if (Manager.Controller.UploadIXLConfigObject())
            {
                // Will check you did what the user asked
                Manager.IXLUpdated = true;
                // The keyed state is read again after the upload, so verification uses what the
                // controller now reports.
                Manager.IXLVerified = VerifyIXLConfigStatus();
            }
        }


        /// <summary>
        /// This method compares the current device protection status against the expected state,
        /// determined by the user asked action: Set, Change or Clear.
        /// </summary>
        private bool VerifyIXLConfigStatus()
        {
            //----------------------------------------
            // Check the state to confirm the action was successfully completed.
            bool verified = false;
            KeyedState keyedState = Manager.Controller.ConnectedDeviceProtectionStatus.KeyedState;
            switch (Manager.CurrentUserAction)
            {
                // Set and change must both leave the controller keyed.
                case Operation.SetKey:
                case Operation.ChangeKey:
                    verified = (keyedState == KeyedState.Keyed);
                    break;

                // Clear must leave the controller not keyed.
                case Operation.ClearKey:
                    verified = (keyedState == KeyedState.NotKeyed);
                    break;
            }

            // An action not listed is never verified.
            return verified;

        }

        /// <summary>
        /// Uses the message, errors, and buttons to do what it says...
        /// </summary>
        /// <param name="message"> </param>
        /// <param name="errorObject"> </param>
        /// <param name="tooManyFailedAttempts"> </param>
        /// <param name="buttons"></param>
        /// <returns>
        /// Return true when it should continue with the certificate update...
        /// </returns>
        private bool IsWrongPasswordOrAnError(AuthenticationErrorObject errorObject, bool tooManyFailedAttempts, ref string message, ref MessageBoxButtons buttons)
        {
            // The shared helper chooses the message and buttons, for example a lockout text after
            // too many failed attempts.
            return SecureKeyExchangeText.IsWrongPasswordOrAnError(errorObject, tooManyFailedAttempts, UserActionName, ref message, ref buttons);
        }



        /// <summary>
        /// Prompt for when passwords don't validate...
        /// </summary>
        private bool PromptWrongPasswordError()
        {
            logger_.DebugFormat("Prompting to notify the user about a wrong password.");
            string caption = ControllerStatusRes.WorkflowMsgBox_Caption;
            string message = ControllerStatusRes.SecureWorkflow_WrongPassword_Error;
            MessageBoxButtons buttons = MessageBoxButtons.OK;

            CCWMessageBox.Show(message,
                               caption,
                               buttons,
                               MessageBoxIcon.Warning);
            // The result is always true and the caller does not use it.
            return true;
        }

        #endregion

        #region Private Fields

        // Logger for this class
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
