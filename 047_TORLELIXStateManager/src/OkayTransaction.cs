using System.Reflection;
using System.Windows;
using TORLELIX.Vsx.Globalization;
using TORLELIX.CommonDialog;
using TORLELIX.Logger;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// This transaction allows the user to restore the current contents of the device with the AUF file.
    /// </summary>
    public sealed class OkayTransaction : TransactionBase
    {
        #region bearers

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

        #region Constructor

        /// <summary>
        /// Create a varify transaction instance
        /// </summary>
        public OkayTransaction(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Create a new transaction instance for chaining.
        /// </summary>
        /// <param name="old"></param>
        public OkayTransaction(TransactionBase old) : base(old)
        {
        }

        #endregion

        #region Transaction Overrides

        /// <summary>
        /// Ensure that some minimum configuration has been met before
        /// trying to write the file to the device.
        /// </summary>
        /// <returns></returns>
        public override bool CheckPreconditions()
        {
            Logger.DebugFormat("Check Preconditions");
            // False on first use, so TransactionManager always calls TakeCorrectiveAction first,
            // and with it the overwrite prompt.
            return isOverWritten_;
        }

        /// <summary>
        /// Take action to correct the configuration in order to
        /// write to the device.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            string msgText_ = string.Format(CommsRes.OkayTransactionReplaceCurrContentsMessage,
                                            UserActionName); 
            MessageBoxButton buttonOption_ = MessageBoxButton.YesNo;

            MessageBoxResult msgResult_ = CommonMessageBox.Show(msgText_,
                                                        buttonOption_,
                                                        MessageBoxImage.Exclamation);
            // Yes sets the flag so that the second precondition check in ExecuteTransaction passes
            // and the transaction executes.
            if (MessageBoxResult.Yes == msgResult_)
            {
                Logger.DebugFormat("Yes: just continue");
                isOverWritten_ = true;
            }
            else
            {
                Logger.DebugFormat("No: cancel the {0}", UserActionNameToLog);
                // On No the machine is turned to idle here. Preconditions then still fail, so
                // Execute is skipped and HandleFailureStates runs.
                Manager.ChangeOperation(StateMachineVerbs.Jmptoidle);
                Manager.ChangeState();
            }
        }

        /// <summary>
        /// Check the system mode to see whether it is program mode.
        /// </summary>
        public override void Execute()
        {
            Logger.DebugFormat("Execute the action: Change state.");
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Check if system mode is in program mode. Otherwise, prompt reset.
        /// </summary>
        /// <returns></returns>
        public override bool CheckPostconditions()
        {
            Logger.DebugFormat("Check Postconditions");
            return Succeeded;
        }

        /// <summary>
        /// Prompt user to reset the controller.
        /// </summary>
        public override void HandleFailureStates()
        {
            Logger.DebugFormat("HandleFailureStates");
            // While online this only logs; the jump to idle after a No has already happened in
            // TakeCorrectiveAction.
            HandleOfflineFailure(Manager.Session.IsOnline);
        }
        #endregion

        #region Private data

        /// <summary>
        /// Lives only as long as this instance, so each new OkayTransaction asks the user again.
        /// </summary>
        private bool isOverWritten_ = false;

        #endregion
    }
}
