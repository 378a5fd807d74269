/*
 * Builds the text and button choice for dialogs shown after an authentication operation on the
 * controller fails. IsWrongPasswordOrAnError maps a delivered error's general status and extended
 * error to a message body and buttons, or flags a plain wrong password so that the caller can
 * prompt again. It leaves message and buttons untouched when it returns true or when nothing was
 * delivered. CreateFailedOperationMessage joins a headline from CreateHeadline with a body and can
 * add a try-again question. GetAuthenticationActionName supplies a localized name for each
 * operation.
 */
using System.Globalization;
using System.Security;
using System.Windows.Forms;
using SELDALOR.Micro800.Globalization;
using Authentication = SELDALOR.Micro800.AuthenticationProtocol;

namespace SELDALOR.Micro800Controller
{
    using IXL = TorvaZa.ConnectedComponentsWorkbench.IXL;

    /// <summary>
    /// This class creates the header, body, and footer for dialog boxes produced
    /// by various failures.
    /// </summary>
    public static class SecureKeyExchangeText
    {
        #region messages

        /// <summary>
        /// Create a message for failed change operations based on the error
        /// class of the newly received error message.
        /// </summary>
        /// <param name="errorObject"></param>
        /// <param name="tooManyFailedAttempts"></param>
        /// <param name="actionName"></param>
        /// <param name="message"></param>
        /// <param name="buttons"></param>
        public static bool IsWrongPasswordOrAnError(Authentication.AuthenticationErrorObject errorObject, bool tooManyFailedAttempts,
                                                    string actionName, ref string message, ref MessageBoxButtons buttons)
        {
            // return the error condition that was found, e.g., wrong password.  This solves the pre-conditions for calling ChallengeAndChangeKeyAuthentication.
            bool wrongPassword = false;

            // in order of precedence
            if (errorObject != null && errorObject.MessageDelivered)
            {
                // Only a delivered error object reaches this point; a null or undelivered one
                // skips all formatting and returns false.
                IXL.IXLConfigStandard.CIPResponse_GeneralStatus responseType = errorObject.GeneralStatus;

                // A privilege violation is refined by its extended error, and every other general
                // status gets the generic IXL configuration message.
                if (responseType == IXL.IXLConfigStandard.CIPResponse_GeneralStatus.PrivilegeViolation)
                {
                    switch (errorObject.ExtendedError)
                    {
                        case IXL.IXLConfigStandard.PrivilegeViolation_ExtendedError.UnknownViolation:
                            message = CreateFailedOperationMessage(actionName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                               ControllerStatusRes.ChangePwdXaction_UnknownViolation_MsgBody,
                                                                               false);
                            buttons = MessageBoxButtons.OK;
                            break;

                        case IXL.IXLConfigStandard.PrivilegeViolation_ExtendedError.AuthenticationFailure:
                            // An authentication failure is reported as an error only after too
                            // many attempts; otherwise it counts as a wrong password and nothing
                            // is formatted.
                            if (tooManyFailedAttempts)
                            {
                                message = CreateFailedOperationMessage(actionName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                                   ControllerStatusRes.ChangePwdXaction_AuthFailure_MsgBody,
                                                                                   false);
                                buttons = MessageBoxButtons.OK;
                            }
                            else
                            {
                                // The caller can take this as a cue to prompt for the password
                                // again; message and buttons keep the values they were passed.
                                wrongPassword = true;
                            }
                            break;

                        // Lockout and key expiry are the only cases that add the try-again
                        // question and offer Yes and No.
                        case IXL.IXLConfigStandard.PrivilegeViolation_ExtendedError.AuthenticationLockout:
                            message = CreateFailedOperationMessage(actionName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                               ControllerStatusRes.ChangePwdXaction_AuthLockout_MsgBody,
                                                                               true);
                            buttons = MessageBoxButtons.YesNo;
                            break;

                        case IXL.IXLConfigStandard.PrivilegeViolation_ExtendedError.KeyExpired:
                            message = CreateFailedOperationMessage(actionName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                               ControllerStatusRes.ChangePwdXaction_KeyExpired_MsgBody,
                                                                               true);
                            buttons = MessageBoxButtons.YesNo;
                            break;

                        case IXL.IXLConfigStandard.PrivilegeViolation_ExtendedError.ChangeKeyFailure:
                            message = CreateFailedOperationMessage(actionName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                               ControllerStatusRes.ChangePwdXaction_ChangeKeyFailure_MsgBody,
                                                                               false);
                            buttons = MessageBoxButtons.OK;
                            break;

                        // Unrecognized extended errors reuse the unknown-violation body with an OK
                        // button.
                        default:
                            message = CreateFailedOperationMessage(actionName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                               ControllerStatusRes.ChangePwdXaction_UnknownViolation_MsgBody,
                                                                               false);
                            buttons = MessageBoxButtons.OK;
                            break;
                    }
                }
                else
                {
                    // Any general status other than a privilege violation lands here, whatever its
                    // extended error.
                    message = CreateFailedOperationMessage(actionName, ControllerStatusRes.WorkflowMsgBox_ActionFailedHeadlineForm,
                                                                       ControllerStatusRes.ChangePwdXaction_IXLConfigError_MsgBody,
                                                                       false);
                    buttons = MessageBoxButtons.OK;


                }
            }

            return wrongPassword;
        }

        /// <summary>
        /// Returns a headline and body, plus a closing try-again question when tryAgain is true,
        /// using a three-part or a two-part format.
        /// </summary>
        public static string CreateFailedOperationMessage(string actionName, string headlineFormat, string msgBody, bool tryAgain)
        {
            string headline = CreateHeadline(actionName, headlineFormat);

            if (tryAgain)
            {
                string followUp = ControllerStatusRes.WorkflowMsgBox_TryAgainQuestion;
                // The three placeholders take the headline, the body and the try-again question,
                // in that order.
                return string.Format(ControllerStatusRes.WorkflowMsgBox_HeadBodyQuestForm,    headline, 
                                                                                              msgBody, 
                                                                                              ControllerStatusRes.WorkflowMsgBox_TryAgainQuestion);
            }
            else
            {
                // Without tryAgain, only the headline and body placeholders are filled.
                return string.Format(ControllerStatusRes.WorkflowMsgBox_HeadAndBodyForm, headline, 
                                                                                         msgBody);
            }
            

        }

        public static string CreateHeadline(string actionName, string headlineFormat)
        {
            // The action name fills the headline format's placeholder and is formatted with the
            // current UI culture.
            string headline = string.Format(CultureInfo.CurrentCulture, headlineFormat, actionName);
            return headline;
        }

        #endregion

        public static string GetAuthenticationActionName(Authentication.Operation action)
        {
            string actionName = string.Empty;
            // Each known operation maps to its own localized name.
            switch (action)
            {
                case Authentication.Operation.accessDevice:
                    actionName = ControllerStatusRes.SecureOperation_AccessDeviceName;
                    break;

                case Authentication.Operation.setNewKey:
                    actionName = ControllerStatusRes.SecureOperation_SetPwdName;
                    break;

                case Authentication.Operation.changeKey:
                    actionName = ControllerStatusRes.SecureOperation_ChangePwdName;
                    break;

                case Authentication.Operation.clearKey:
                    actionName = ControllerStatusRes.SecureOperation_ClearPwdName;
                    break;

                // Any other operation value gets the no-op name instead of an empty string.
                default:
                    actionName = ControllerStatusRes.SecureOperation_NoOpName;
                    break;
            }

            return actionName;
        }
    }

}
