using System.Reflection;
using System.Windows;
using TORLELIX.CommonDialog;
using TORLELIX.Logger;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.Vsx.Globalization;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Connect to device transact to selected port or scan for devices and connecto to to them
    /// </summary>
    public sealed class ConnectDeviceTransaction : TransactionBase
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
        /// Create a connect transaction instance
        /// </summary>
        public ConnectDeviceTransaction(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Create a new transaction instance for chaining.
        /// </summary>
        /// <param name="old"></param>
        public ConnectDeviceTransaction(TransactionBase old) : base(old)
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
            return true;
        }

        /// <summary>
        /// Take action to correct the configuration in order to
        /// write to the device.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
        }

        /// <summary>
        /// Check the system mode to see whether it is program mode.
        /// </summary>
        public override void Execute()
        {
            Logger.DebugFormat("Execute: Connect to device.");
            // When the connection fails, ChangeState is not called and Succeeded stays false,
            // which leads to the retry or cancel prompt below.
            if (Manager.Session.ConnectToDevice())
            {
                Succeeded = Manager.ChangeState();
                // The connected state goes on with the identity check.
                Manager.ChangeOperation(StateMachineVerbs.Step);
            }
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
            // Guards a direct call; through TransactionManager this runs only when the
            // postconditions have failed.
            if (Succeeded)
            {
                return;
            }

            string msgText_ = string.Empty;
            msgText_ = CommsRes.ConnectDeviceTransactionConnectionFailedMessage;
            MessageBoxButton buttonOption_ = MessageBoxButton.OKCancel;

            MessageBoxResult msgResult_ = CommonMessageBox.Show(msgText_,
                                                        buttonOption_,
                                                        MessageBoxImage.Exclamation);
            // OK means retry. The reset verb returns the current state to idle without queuing an
            // idle transaction.
            if (MessageBoxResult.OK == msgResult_)
            {
                Logger.DebugFormat("Retry: repeat the transaction");
                Manager.ChangeOperation(StateMachineVerbs.Reset);
                Manager.ChangeState();
            }
            else
            {
                Logger.DebugFormat("Cancel: quit the transaction stream");
                // Cancel or closing the dialog both end up here.
                Manager.ChangeOperation(StateMachineVerbs.Jmptoidle);
                Manager.ChangeState();
            }
        }
        #endregion
    }
}
