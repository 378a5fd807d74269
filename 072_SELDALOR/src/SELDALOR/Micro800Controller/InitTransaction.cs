using System;
using System.Reflection;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using SELDALOR.Logger;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// State transaction class that handles requests to authorize/reserve the
    /// Initialize Interlock to do an Update or Download Program using Micro800
    /// USB Programming Port.
    /// 
    /// </summary>
    public sealed class InitTransaction : DownloadUploadTransactionBase
    {
        /// <summary>
        /// Required Constructor
        /// </summary>
        /// <param name="mgr">The DownloadUploadManager object that contains the context for this
        /// transaction including the Controller, and the InitBit.</param>
        public InitTransaction(DownloadUploadManager mgr)
            : base(mgr) 
        {
        }

        /// <summary>
        /// Copy constructor used when the state machine replaces one transaction with another; the
        /// base copies the shared manager context.
        /// </summary>
        public InitTransaction(DownloadUploadTransactionBase old)
            : base(old) { }


        /// <summary>
        /// Check whether the preconditions for initiating the user action
        /// have been met.
        /// </summary>
        /// <returns>True if the init preconditions are met.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // Only reports the flag; TakeCorrectiveAction is what sets it to true, so this returns
            // false until a corrective pass has accepted the action.
            return Manager.InitPreconditionOk;
        }

        /// <summary>
        /// Take any action necessary before successfully executing the
        /// transaction.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            logger_.DebugFormat("TakeCorrectiveAction");
            // Fast path: when the online checks pass for the current action there is nothing to
            // prompt about, so the flag is set and the dialogs below are skipped.
            if(CheckOnlinePreconditionForUserAction()) //Init the Manager State for Download.
            {
                Manager.InitPreconditionOk = true;
                return;
            }
            else
            {

                UserAction action = Manager.CurrentUserAction;

                // Offline with failed checks leaves InitPreconditionOk false and changes no
                // operation; HandleFailureStates then stops the workflow.
                if (!Manager.Controller.IsOnline) //Controller is NOT online
                {
                    return;
                }

                // An update needs the controller out of download mode; a download in this state
                // falls through to the checks below.
                if (Manager.ControllerStatus.IsInDownload)//Controller state is Download
                {
                    if (action == UserAction.UPDATE || action == UserAction.UPDATE_HEADLESS)
                    {
                        string caption = Manager.UserActionAsCaption();   
                        string action2 = Manager.UserActionAsName();
                        string message = string.Empty;
                        message = string.Format(ControllerStatusRes.InitTransactionUserActionNotAllowedInDownloadModeMessage, action2);

                        MessageBoxButtons buttons = MessageBoxButtons.OK;

                        CCWMessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning);

                        logger_.DebugFormat("Failed to initiate {0}", UserActionNameToLog);
                        //Stay in offline mode
                        Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                        return;
                    }

                }

                // Upload with uncommitted changes asks the user instead of refusing, because
                // uploading would discard the uncommitted edits on the controller.
                if (HasUncommittedChanges() && action == UserAction.UPLOAD)//Controller state has uncommitted changes 
                {
                    //E.g of this condition met is when user starts upload before he commit to application
                    string caption = Manager.UserActionAsCaption();   
                    string message = ControllerStatusRes.RmcUncommittedChangesUploadMessage;
                   
                    DialogResult medialogresult = DialogResult.None;

                    medialogresult = CCWMessageBox.ShowQuestion(message, caption);

                    // "No" goes offline as well as stopping, so the uncommitted changes are left
                    // untouched on the controller.
                    if (medialogresult == DialogResult.No)
                    {
                        ConnectedController.Instance.GoOffline();
                        //Go offline upon user selection
                        Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                        return;
                    }
                    else
                    {
                        // "Yes" accepts the upload despite the changes; it returns before the
                        // download-mode check further down, so that check is not reached here.
                        Manager.InitPreconditionOk = true;
                        return;
                    }

                }
                //If uncompiled changes present, do not allow downloads until application is committed and compiled.
                if (!Manager.Controller.IsCompilationUpToDate && action != UserAction.UPLOAD)
                {
                    string caption = Manager.UserActionAsCaption();   
                    string action2 = Manager.UserActionAsName();
                    string message = string.Empty;
                    message = string.Format(ControllerStatusRes.InitTransactionUserActionNotAllowedNotUpToDateMessage, action2);

                    MessageBoxButtons buttons = MessageBoxButtons.OK;

                    CCWMessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning);

                    logger_.DebugFormat("Failed to initiate {0}", UserActionNameToLog);
                    //Stay in offline mode
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                    return;
                }

                // Only reached for an upload without uncommitted changes, or when the change query
                // failed and returned false.
                if (Manager.ControllerStatus.IsInDownload && action == UserAction.UPLOAD)//Controller state in Download, and want to upload, then Stop the operation and inform User
                {
                    string caption = ControllerStatusRes.WorkflowMsgBox_Caption;
                    string aMessage = String.Format(ControllerStatusRes.UploadActionDisallowedError1, Manager.Controller.TargetName);
                    string popMessage = aMessage + "\n" + ControllerStatusRes.UploadActionDisallowedError2;

                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    CCWMessageBox.Show(popMessage, caption, buttons, MessageBoxIcon.Stop);
                    // The user is trying to do something incompatible with the current controller mode.
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                }
            }
        }

        /// <summary>
        /// Execute the specific requirements to complete the transaction.
        /// </summary>
        public override void Execute()
        {
         
            logger_.DebugFormat("Execute the action: set initiate {0}.", UserActionNameToLog);
            // Succeeded follows the manager's state change, which CheckPostconditions reports.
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
        /// Execute code if this state is the last state or post conditions fail
        /// for the state.
        /// 
        /// This is an intermediate state - if the preconditions are not met this means something 
        /// has gone wrong.  The mostly likely scenario in this case is that the other
        /// Workbench has locked the InitBit and this client will have to wait for
        /// the other client to finish init tag and download.
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");
            if (!Manager.InitPreconditionOk)
            {

                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                // ChangeState is needed after ChangeOperation so the Stop verb takes effect;
                // setting the verb alone does not move the state machine.
                Manager.ChangeState();//We need this
            }
        }

        #region helpers

        /// <summary>
        /// Check whether preconditions for a download or upload action are met
        /// when the action can only be done while online.  
        /// </summary>
        /// <returns>True if preconditions are met.</returns>
        private bool CheckOnlinePreconditionForUserAction()
        {
            // Any action not in the switch stays false and so goes through the corrective prompts.
            bool result = false;

            switch (Manager.CurrentUserAction)
            {

                case UserAction.CANCEL:
                    // Cancel always passes so the init transaction can finish and restart; this
                    // does not cancel a download already under way.
                    result = true; //Allow users to cancel the Transaction, does not necessarily means the download is cancel, just cancel the init transaction and restart. 
                    break;

                case UserAction.DOWNLOAD:
                    if (Manager.Controller.IsCompilationUpToDate && Manager.Controller.IsOnline)
                    {
                        result = true;
                    }
                    break;

                case UserAction.UPDATE:
                case UserAction.UPDATE_HEADLESS:
                    if (Manager.Controller.IsCompilationUpToDate && Manager.Controller.IsOnline)
                    {
                        // Refreshes the status before reading IsInDownload, so the decision uses
                        // the controller's current mode rather than a cached one.
                        Manager.UpdateControllerStatus(false); //Get updated status.
                        if (!Manager.ControllerStatus.IsInDownload)  
                        {
                            result = true;
                        }
                       
                    }
                    break;

                case UserAction.UPLOAD:
                      if (Manager.Controller.IsOnline) 
                    {
                        Manager.UpdateControllerStatus(false); //Get updated status.
                        if (Manager.ControllerStatus.IsInDownload)  
                        {
                            // In download mode, uncommitted changes, and offline all give false,
                            // letting TakeCorrectiveAction pick the message to show.
                            result = false;
                        }
                        else if (HasUncommittedChanges()) 
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                        
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Check if Controller has uncommitted changes
        /// </summary>
        /// <returns>current status</returns>
        private bool HasUncommittedChanges()
        {
            if (!Manager.Controller.IsOnline)
            {
                // Offline operations do not depend on this condition, so offline counts as no
                // uncommitted changes.
                return false;//The controller doesn't have online.  No other clients should be able to view this which/offline operations don't care about the condition
            }
          
            bool hasChanges = false;

            try
            {
                // A failed query is logged and treated as no changes, so an upload then goes ahead
                // without the uncommitted-changes question.
                hasChanges = ConnectedController.Instance.HaveUncommittedChanges();

            }
            catch (Exception ex)
            {
                logger_.Error(ex.Message);

            }
            return hasChanges;

        }

        #endregion

        /// <summary>
        /// debug logging helper
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
