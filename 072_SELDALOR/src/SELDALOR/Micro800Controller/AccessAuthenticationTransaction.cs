/*
 * Authenticates the connection to the controller's connected device as one transaction step,
 * through the CheckPreconditions, TakeCorrectiveAction, Execute, CheckPostconditions and
 * HandleFailureStates methods of ITransaction. Preconditions pass at once for an active device or
 * for one without password protection. Otherwise TakeCorrectiveAction prompts for a password and
 * marks the corrective action as taken. Execute picks the authentication call from the device's
 * keyed protection state, then uploads the configuration object and lets the controller change
 * state, and that result becomes Succeeded. On failure, the AuthenticationError result and the
 * user's reply to a warning box decide whether the controller restarts or goes offline.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Reflection;

using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.AuthenticationProtocol;


namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// AccessAuthenticationTransaction
    /// </summary>
    public sealed class AccessAuthenticationTransaction : ConnectedControllerBaseTransaction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">Owner</param>
        public AccessAuthenticationTransaction(ConnectedController controller)
            : base(controller)
        {
            // Initialize resets the flags, the error and the operation name, so a new instance
            // starts with no password entry and no corrective action recorded.
            this.Initialize();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="old">An existing instance of CheckIdentityTransaction</param>
        public AccessAuthenticationTransaction(CheckIdentityTransaction old)
            : base(old)
        {
            // The copy takes only the given transaction's controller and starts from the same
            // reset state as a new instance, so no password or error is carried over.
            this.Initialize();
        }

        private void Initialize()
        {
            this.CorrectiveActionTaken = false;

            this.ValidInputEntry = false;

            this.AuthenticationError = null;

            this.AuthenticationOperation = Operation.ACCESS_AUTHENTICATION;
            // The display name is derived from the operation and is passed into each failure
            // message this class builds.
            this.AuthenticationOperationName = SecureKeyExchangeText.GetAuthenticationActionName(this.AuthenticationOperation);
        }

        /// <summary>
        /// Gets/sets CorrectiveActionTaken
        /// </summary>
        public bool CorrectiveActionTaken { get; private set; }

        /// <summary>
        /// Gets/sets ValidInputEntry
        /// </summary>
        public bool ValidInputEntry { get; private set; }

        /// <summary>
        /// Gets/sets SecurePassword
        /// </summary>
        public SecureString SecurePassword { get; private set; }

        /// <summary>
        /// Gets/sets AuthenticationError
        /// </summary>
        public AuthenticationErrorObject AuthenticationError { get; private set; }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override Boolean CheckPreconditions()
        {
            // A missing controller is reported as an exception rather than a false result, because
            // every later step dereferences it.
            if (this.Controller == null)
            {
                throw new ArgumentNullException();
            }

            logger_.DebugFormat("Check Preconditions");

            // An already active device needs no authentication, so the transaction proceeds
            // without a prompt.
            if (this.Controller.ConnectedDeviceIsActive)
            {
                return true;
            }

            // A device without a password needs no prompt, so both flags are set as if the
            // corrective action had already been taken, and the method returns true.
            if (!this.Controller.ConnectedDeviceIsPasswordProtected)
            {
                this.ValidInputEntry = true;
                this.CorrectiveActionTaken = true;
            }

            // For a password-protected device this is false until TakeCorrectiveAction has run,
            // and true after it even if the user cancelled the prompt; in that case
            // ValidInputEntry stays false.
            return this.CorrectiveActionTaken;
        }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override void TakeCorrectiveAction()
        {
            logger_.DebugFormat("TakeCorrectiveAction");

            // ValidInputEntry records whether the user entered a password, and
            // CorrectiveActionTaken is set either way, so the next precondition check returns
            // true.
            this.ValidInputEntry = this.PromptForPassword();

            this.CorrectiveActionTaken = true;
        }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: authenticate to the controller.");

            // Example: SupportedNoPermissions authenticates without a password, and
            // PasswordProtected uses the stored password; any other keyed state makes no
            // authentication call and leaves AuthenticationError as it was.
            TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard.KeyedState protectionState = this.Controller.ConnectedDeviceProtectionStatus.KeyedState;

            switch (protectionState)
            {
                case TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard.KeyedState.SupportedNoPermissions:
                    {
                        logger_.DebugFormat("Calling AuthenticateConnection_UnverifiedAccess with {0}.", protectionState.ToString());

                        AuthenticationError = this.Controller.AuthenticateConnection_UnverifiedAccess(protectionState);
                        break;
                    }

                case TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard.KeyedState.PasswordProtected:
                    {
                        // A null password means the prompt was cancelled or never shown, so no
                        // verified call is made and AuthenticationError keeps its earlier value.
                        if (this.SecurePassword != null)
                        {
                            logger_.DebugFormat("Calling AuthenticateConnection_VerifiedAccess with {0}.", protectionState.ToString());

                            AuthenticationError = this.Controller.AuthenticateConnection_VerifiedAccess(protectionState, this.SecurePassword);
                        }
                        break;
                    }
            }

            // The configuration upload and the state change run whatever the protection state or
            // authentication result was; Succeeded depends only on ChangeState.
            this.Controller.UploadIXLConfigObject();

            this.Succeeded = this.Controller.ChangeState();
        }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            // Only the ChangeState result from Execute is checked here; AuthenticationError is not
            // consulted.
            return this.Succeeded;
        }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            if (!this.Succeeded)
            {
                // Without a valid password entry no message is shown, and the else branch below
                // sends the controller straight offline.
                if (this.ValidInputEntry)
                {
                    String caption = ControllerStatusRes.OnlineOflineConnectToDeviceCaption;

                    String message = String.Empty;
                    MessageBoxButtons buttons = MessageBoxButtons.OK;

                    // A null error object, meaning no authentication call was made, is treated
                    // like a lost connection, and the message offers to try again with Yes and No
                    // buttons.
                    if ((this.AuthenticationError == null) || (!this.AuthenticationError.Connected))
                    {
                        message = CreateFailedOperationMessage(ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm, ControllerStatusRes.ChangePwdXaction_Disconnected_MsgBody, true);
                        buttons = MessageBoxButtons.YesNo;
                    }
                    else
                    {
                        // The error can be a wrong password only when the request reached the
                        // device without a communication failure; the helper fills message and
                        // buttons by reference, and if it returns false those values are shown in
                        // the box below.
                        if (!this.AuthenticationError.CommsFailure && this.AuthenticationError.MessageDelivered)
                        {
                            bool didFail = false;
                            didFail = IsWrongPasswordOrAnError(this.AuthenticationError, this.Controller.ConnectedDeviceAuthenticationTooManyFailedAttempts, ref message, ref buttons);
                            // A wrong password or authentication error gets its own notice and
                            // returns here without changing the controller's operation or state.
                            if (didFail)
                            {
                                PromptWrongPasswordError();
                                return;
                            }
                        }
                        else
                        {
                            // A communication failure or an undelivered message gets an OK-only
                            // box that does not offer to try again.
                            message = SecureKeyExchangeText.CreateFailedOperationMessage(this.AuthenticationOperationName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm, ControllerStatusRes.ChangePwdXaction_CommsError_MsgBody, false);
                            buttons = MessageBoxButtons.OK;
                        }
                    }

                    DialogResult response = CCWMessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning);


                    // OK and Cancel are grouped with No, so every OK-only box ends with the
                    // controller going offline.
                    if ((response == DialogResult.No) || (response == DialogResult.OK) || (response == DialogResult.Cancel))
                    {
                        logger_.InfoFormat("No: complete the transaction and go offline");

                        this.Controller.ChangeOperation(ConnectedController.eVerbs.Offline);
                        this.Controller.ChangeState();
                        return;
                    }

                    // Yes, which only the disconnected case offers, restarts the controller's
                    // operation; any other reply leaves the operation and state unchanged.
                    if ((response == DialogResult.Yes) || (response == DialogResult.Retry))
                    {
                        logger_.InfoFormat("Yes: reselect device");

                        this.Controller.ChangeOperation(ConnectedController.eVerbs.Restart);
                        this.Controller.ChangeState();
                        return;
                    }
                }

                else
                {
                    // A cancelled password prompt ends the attempt offline without asking the user
                    // anything more.
                    this.Controller.ChangeOperation(ConnectedController.eVerbs.Offline);

                    this.Controller.ChangeState();

                    return;
                }
            }
        }

        private Boolean PromptForPassword()
        {
            logger_.DebugFormat("Prompting for user password.");

            Boolean bRetVal = false;

            // The number of attempts made so far is handed to the password provider before it
            // prompts.
            int nAttemptNumberSoFar = this.Controller.ConnectedDeviceAuthenticationAttemptCounter;

            using (ChallengeKeySecurePasswordProvider passwordProvider = new ChallengeKeySecurePasswordProvider(Operation.ACCESS_AUTHENTICATION))
            {
                passwordProvider.Init(nAttemptNumberSoFar);

                passwordProvider.Prompt();

                if (passwordProvider.HasValidData)
                {
                    logger_.DebugFormat("User made a valid authentication password entry.");

                    // Copy yields a SecureString of its own, separate from the provider's, and the
                    // provider is disposed when the using block ends.
                    this.SecurePassword = passwordProvider.SecureOldPassword.Copy();

                    bRetVal = true;
                }

                else
                {
                    logger_.DebugFormat("User cancelled authentication password entry.");
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Gets/sets AuthenticationOperation
        /// </summary>
        public SELDALOR.Micro800.AuthenticationProtocol.Operation AuthenticationOperation { get; private set; }

        /// <summary>
        /// Gets/sets AuthenticationOperationName
        /// </summary>
        public String AuthenticationOperationName { get; private set; }

        /// <summary>
        /// Delegates to SecureKeyExchangeText with this operation's name, passing message and
        /// buttons by reference so the helper can set them.
        /// </summary>
        private Boolean IsWrongPasswordOrAnError(AuthenticationErrorObject errorObject, Boolean tooManyFailedAttempts,
            ref string message, ref MessageBoxButtons buttons)
        {
            return SecureKeyExchangeText.IsWrongPasswordOrAnError(errorObject, tooManyFailedAttempts,
                this.AuthenticationOperationName, ref message, ref buttons);
        }

        private String CreateFailedOperationMessage(String headline, String msgBody, Boolean tryAgain)
        {
            return SecureKeyExchangeText.CreateFailedOperationMessage(this.AuthenticationOperationName, headline, msgBody, tryAgain);
        }

        /// <summary>
        /// Shows an OK-only warning about a wrong password, and the result is always true.
        /// </summary>
        private Boolean PromptWrongPasswordError()
        {
            logger_.DebugFormat("Prompting to notify the user about a wrong password.");

            String caption = ControllerStatusRes.WorkflowMsgBox_Caption;

            String message = ControllerStatusRes.SecureWorkflow_WrongPassword_Error;

            MessageBoxButtons buttons = MessageBoxButtons.OK;
            CCWMessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning);

            return true;
        }

        /// <summary>
        /// Logger
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
