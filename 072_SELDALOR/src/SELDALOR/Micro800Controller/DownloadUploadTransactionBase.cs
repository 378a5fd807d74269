namespace SELDALOR.Micro800Controller
{
    using System;
    using SELDALOR.Logger;
    using SELDALOR.TransactionManager;
    using SELDALOR.Micro800.Globalization;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
    using SELDALOR.UI.Framework;
    using System.Windows.Forms;

    /// <summary>
    /// DownloadUploadTransactionBase Transaction
    /// </summary>
    public abstract class DownloadUploadTransactionBase : ITransaction
    {
        /// <summary>
        /// A flag to indicate if User has cancelled
        /// </summary>
        public bool UserCancelled
        {
            get;
            protected set;
        }

        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets Download Upload Manager
        /// </summary>
        public DownloadUploadManager Manager
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets UserActionName
        /// </summary>
        public string UserActionName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets UserActionNameToLog
        /// </summary>
        public string UserActionNameToLog
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether Succeeded
        /// </summary>
        public bool Succeeded
        {
            get;
            protected set;
        }

        /// <summary>
        /// Initializes a new instance of the DownloadUploadTransactionBase class
        /// </summary>
        /// <param name="mgr">Download UploadCallback Manager</param>
        public DownloadUploadTransactionBase(DownloadUploadManager mgr)
        {
            this.Manager = mgr;
            // The action name is captured once here, so a later change of CurrentUserAction does
            // not alter the captions or log text of this instance.
            UserAction current = this.Manager.CurrentUserAction;
            this.UserActionName = this.GetUserActionName(current);
            this.UserActionNameToLog = current.ToString();
            this.Succeeded = false;
            this.UserCancelled = false;
        }

        /// <summary>
        /// Initializes a new instance of the DownloadUploadTransactionBase class
        /// </summary>
        /// <param name="old">Old Transaction Object</param>
        public DownloadUploadTransactionBase(DownloadUploadTransactionBase old)
        {
            // Only the manager is carried over; Succeeded and UserCancelled start false again, and
            // the names are re-read from the manager's current action rather than copied from the
            // old transaction.
            this.Manager = old.Manager;
            UserAction current = this.Manager.CurrentUserAction;
            this.UserActionName = this.GetUserActionName(current);
            this.UserActionNameToLog = current.ToString();
            this.Succeeded = false;
            this.UserCancelled = false;
        }

        /// <summary>
        /// Corrective Action Failure Helper
        /// </summary>
        /// <param name="caption">Title</param>
        /// <param name="message">Meaasage</param>
        /// <param name="correctiveActionNameForLogging">Correct Message to Log</param>
        protected void CorrectiveActionFailureHelper(string caption, string message, string correctiveActionNameForLogging)
        {
            // When the user has already cancelled, no prompt is shown and the sequence goes
            // straight to the stop below.
            if (!this.UserCancelled)
            {
                DialogResult dr = CCWMessageBox.Show(
                    message, 
                    caption,
                    MessageBoxButtons.RetryCancel,
                    MessageBoxIcon.Warning);

                // Retry returns without changing the operation or state, leaving the user to fix
                // the problem manually before the sequence carries on.
                if (dr == DialogResult.Retry)
                {
                    logger_.DebugFormat("Retry: user needs to {0} manually.", correctiveActionNameForLogging);
                    return;
                }
            }

            logger_.DebugFormat("Cancel: stop the {0}", this.UserActionNameToLog);
            // Stop is set before ChangeState so the state change acts on the stop verb and ends
            // the sequence.
            this.Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
            this.Manager.ChangeState();
        }

        /// <summary>
        /// Get the primary name for this action in human-readable terms (for the messages).
        /// </summary>
        /// <param name="action">User Action</param>
        /// <returns>Provides User Action Name</returns>
        private string GetUserActionName(UserAction action)
        {
            // Any action not listed below yields an empty name, which then appears blank in the
            // message text.
            string result = string.Empty;
            switch (action)
            {
                case UserAction.Download:
                    result = ControllerStatusRes.ControllerUserActionNameDownloadCaption;
                    break;
                case UserAction.Upload:
                    result = ControllerStatusRes.ControllerUserActionNameUploadCaption;
                    break; 
                case UserAction.Build:
                    result = ControllerStatusRes.ControllerUserActionNameBuildCaption;
                    break;
                case UserAction.Debug:
                    result = ControllerStatusRes.ControllerUserActionNameDebugCaption;
                    break;
                case UserAction.OnlineChange:
                    result = ControllerStatusRes.ControllerUserActionNameOnlineChangeCaption;
                    break;
                case UserAction.Idle:
                    result = ControllerStatusRes.ControllerUserActionNameIdleCaption;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Check Preconditions
        /// </summary>
        /// <returns>Returns True if precondition is met, False otherwise.</returns>
        public abstract bool CheckPreconditions();

        /// <summary>
        /// Take Corrective Action
        /// </summary>
        public abstract void TakeCorrectiveAction();

        /// <summary>
        /// Execute Action
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Check Postconditions
        /// </summary>
        /// <returns>Returns true if postcondition is met, false otherwise.</returns>
        public abstract bool CheckPostconditions();

        /// <summary>
        /// Handle Failure States
        /// </summary>
        public abstract void HandleFailureStates();

        /// <summary>
        /// Reinvoke NextTransaction
        /// </summary>
        /// <returns>Transaction Object</returns>
        public ITransaction Next()
        {
            // The manager decides what runs next, so the order of the sequence is not held by the
            // transaction itself.
            return this.Manager.NextTransaction();
        }
    }
}
