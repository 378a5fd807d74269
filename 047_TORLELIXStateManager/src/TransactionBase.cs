using System.Windows;
using System.Reflection;
using TORLELIX.Logger;
using TORLELIX.Vsx.Globalization;
using TORLELIX.CommonDialog;
using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Common base of the steps run by TransactionManager. A step advances the state machine itself
    /// through Manager.ChangeState, and on failure it usually turns the machine towards idle.
    /// </summary>
    public abstract class TransactionBase: ITransaction
    {
        #region static logger

        private static BELMEMEXLogger logger_;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static BELMEMEXLogger Logger
        {
            get
            {
                if (null == logger_)
                {
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// The state machine that owns this transaction.
        /// </summary>
        public BELMEMEXStateManager Manager
        {
            get;
            private set;
        }

        /// <summary>
        /// Localized name of the current user action.
        /// </summary>
        public string UserActionName
        {
            get;
            private set;
        }

        /// <summary>
        /// Name of the current user action used in the log.
        /// </summary>
        public string UserActionNameToLog
        {
            get;
            private set;
        }

        /// <summary>
        /// Flag that indicates whether the transaction succeeded.
        /// </summary>
        public bool Succeeded
        {
            get;
            protected set;
        }

        /// <summary>
        /// Flag that indicates whether the conditions of the transaction are ready.
        /// </summary>
        public bool IsConditionReady
        {
            get;
            protected set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new transaction instance
        /// </summary>
        public TransactionBase(BELMEMEXStateManager mgr)
        {
            Manager = mgr;
            // The action name is captured when the transaction is created; a later change of
            // CurrentUserAction does not show up in the messages of this transaction.
            UserAction userAction = Manager.CurrentUserAction;
            UserActionName = GetUserActionName(userAction);
            UserActionNameToLog = userAction.ToString();
            Succeeded = false;
        }

        /// <summary>
        /// Create a new transaction instance for chaining.
        /// </summary>
        /// <param name="old"></param>
        public TransactionBase(TransactionBase old)
        {
            Manager = old.Manager;
            UserAction userAction = Manager.CurrentUserAction;
            UserActionName = GetUserActionName(userAction);
            UserActionNameToLog = userAction.ToString();
            Succeeded = false;
        }

        private string GetUserActionName(UserAction action)
        {
            // An action not listed below leaves the localized name empty, so messages that format
            // it get an empty name.
            string name_ = string.Empty;
            switch (action)
            {
                case UserAction.Idle:
                    name_ = CommsRes.IdleCaptionText;
                    break;
                case UserAction.Connect:
                    name_ = CommsRes.ConnectCaptionText;
                    break;
                case UserAction.Download:
                    name_ = CommsRes.DownloadCaptionText;
                    break;
                case UserAction.Upload:
                    name_ = CommsRes.UploadCaptionText;
                    break;
                case UserAction.Verify:
                    name_ = CommsRes.VerifyCaptionText;
                    break;
                default:
                    break;
            }
            return name_;
        }
        #endregion

        #region Public member functions

        /// <summary>
        /// Check if preconditions are met
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckPreconditions();

        /// <summary>
        /// Take corrective action if some requirement is not met.
        /// </summary>
        public abstract void TakeCorrectiveAction();

        /// <summary>
        /// Core execution method that effects changes
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Check if post conditions are met
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckPostconditions();

        /// <summary>
        /// Handle failure state
        /// </summary>
        public abstract void HandleFailureStates();

        /// <summary>
        /// Returns chained subordinate transaction
        /// </summary>
        /// <returns></returns>
        public ITransaction Next()
        {
            // Not tied to this transaction: it returns whatever the manager's current state
            // offers, or null to end the stream.
            return Manager.NextTransaction();
        }

        #endregion

        #region Private member functions

        /// <summary>
        /// Cancel the transaction flow if communications is lost.
        /// </summary>
        /// <param name="isOnline">Whether Vsx is online or not.</param>
        protected void HandleOfflineFailure(bool isOnline)
        {
            // Does nothing while online, so callers can pass the online flag without checking it
            // first.
            if (isOnline)
            {
                return;
            }

            string msgTitle_ = GeneralRes.MessageBoxTitle;
            string msgText_ = string.Format(CommsRes.ConnectionLost, UserActionName);
            CommonMessageBox.Show(msgText_, MessageBoxButton.OK, MessageBoxImage.Exclamation);

            Logger.DebugFormat("Connection lost, stop the {0}", UserActionNameToLog);

            // The operation is set before ChangeState, because the state picks its successor from
            // the current operation; setting it the other way round would move on by the old verb.
            Manager.ChangeOperation(StateMachineVerbs.Jmptoidle);
            Manager.ChangeState();
        }

        /// <summary>
        /// Same jump to idle as HandleOfflineFailure but with no message to the user.
        /// </summary>
        protected void StopTransaction()
        {
            Logger.DebugFormat("Quit the transaction stream");
            Manager.ChangeOperation(StateMachineVerbs.Jmptoidle);
            Manager.ChangeState();
        }
        #endregion
    }
}
