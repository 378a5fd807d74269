using System;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using TORLELIX.Vsx.Globalization;
using TORLELIX.CommonDialog;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.Logger;
using TORLELIX.ServicesProvider;
using TORLELIX.CommonDialog.PasswordDialogs;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// AuthenticateTransaction does the following:
    /// 1. Send "FILE_THUMB_REQ" to get the Thumb ID and Project ID in device.
    /// 2. If successed, it sends "Flex Password Request" with the Thumb ID, 
    ///    Project ID and the system mode to get the password status.
    /// 3. If the password does exit, it checks if the general password is 
    ///    enabled by invoking "Program Password Request".
    /// 4. If the password isn't empty, VSx prompts user to input password and 
    ///    sends "Program Password Verify" to read back the password.
    /// 5. If authentication is pass, it changes the state to success.
    /// </summary>
    public sealed class AuthenticateTransaction : TransactionBase
    {
        #region Private data
        /// <summary>
        /// Static logger
        /// </summary>
        private static BELMEMEXLogger logger_;

        /// <summary>
        /// Static logger
        /// </summary>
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

        /// <summary>
        /// Returns the instance of Dispatcher from Service Provider.
        /// </summary>
        private Dispatcher UIDispatcher
        {
            get
            {
                // Resolved on every access; the as-cast gives null if no Dispatcher has been
                // registered.
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(Dispatcher)) as Dispatcher;
            }
        }

        /// <summary>
        /// If user clicks "Cancel" or closes the password dialog, user cancelled is true.
        /// </summary>
        public bool UserCancelled { get;  private set; }  

        /// <summary>
        /// Filled by Session.VerifyPassword and shown when the user quota has been exceeded.
        /// </summary>
        private string errorMessage_ = string.Empty;

        /// <summary>
        /// Delegate type of ConfigVerifyWindow to show the window in UI thread while running 
        /// in target thread.
        /// </summary>
        /// <returns></returns>
        private delegate Nullable<bool> ShowVerifyWindowDelegate();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AuthenticateTransaction(BELMEMEXStateManager mgr):base(mgr)
        {
            UserCancelled = false;
        }

        /// <summary>
        /// Create a new transaction instance for chaining.
        /// </summary>
        /// <param name="old"></param>
        public AuthenticateTransaction(TransactionBase old) : base(old)
        {
            UserCancelled = false;
        }
 
        #endregion

        #region Private member functions

        /// <summary>
        /// Invokes method ShowVerifyDialog() in UI thread.
        /// </summary>
        /// <returns></returns>
        private Nullable<bool> ShowVerifyWindow()
        {
            VerifyPasswordWindow verifyWindow = new VerifyPasswordWindow();
            return verifyWindow.ShowDialog();
        }

        /// <summary>
        /// Verify password. If it matches, change state to success.
        /// </summary>
        private void VerifyPassword()
        {
            // Compares the verify code if the verify method supports password.
            if (Manager.Session.VerifyPassword(string.Empty, ref errorMessage_))
            {
                return;
            }

            // Once the quota has been exceeded, no dialog is shown, and HandleFailureStates
            // reports errorMessage_.
            if(Manager.Session.IsUserQuotaExceeded)
            {
                return;
            }

            // Transactions may run off the UI thread, so the modal dialog is shown through the UI
            // dispatcher, which blocks until it closes.
            Nullable<bool> ret = UIDispatcher.Invoke(
              new ShowVerifyWindowDelegate(ShowVerifyWindow), null) as Nullable<bool>;
            
            // A dialog that returns no result leaves UserCancelled false, so the failure path
            // shows access denied.
            if (ret.HasValue)
            {
                UserCancelled = !ret.Value;
            }
        }

        #endregion

        #region Public member functions

        /// <summary>
        /// Ensure that some minimum configuration has been met before
        /// trying to write the file to the device.
        /// </summary>
        /// <returns></returns>
        public override bool CheckPreconditions()
        {
            Logger.DebugFormat("Check Preconditions");
            // Without a connection the transaction is skipped, and the postcondition check then
            // leads to the offline handling.
            return Manager.Session.IsConnected;
        }

        /// <summary>
        /// Take action to correct the configuration in order to
        /// write to the device.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
        }

        /// <summary>
        /// Check binding file and password.
        /// </summary>
        public override void Execute()
        {
            Logger.DebugFormat("Execute: if password exists, ask password.");
            if (Manager.Session.IsPasswordSupportted)
            {
                VerifyPassword();

                // Only moves the state on once authenticated; Succeeded is set in
                // CheckPostconditions and not here.
                if (Manager.Session.IsConnAuthenticated)
                {
                    Manager.ChangeState();
                }
            }
            else
            {
                Succeeded = Manager.ChangeState();
            }
        }

        /// <summary>
        /// Check transaction succeeded or not.
        /// </summary>
        public override bool CheckPostconditions()
        {
            Logger.DebugFormat("Check Postconditions: authentication = {0}", 
                Manager.Session.IsConnAuthenticated);

            // When passwords are supported, success is the session's authentication flag, whatever
            // Execute did.
            if (Manager.Session.IsPasswordSupportted)
            {
                Succeeded = Manager.Session.IsConnAuthenticated;
            }

            return Succeeded;
        }

        /// <summary>
        /// Prompt user to reset the controller.
        /// </summary>
        public override void HandleFailureStates()
        {
            Logger.DebugFormat("HandleFailureStates");

            // The checks run in priority order: lost connection first, then exceeded quota, then a
            // rejected password. A cancel by the user gets no message.
            if (!Manager.Session.IsConnected)
            {
                // HandleOfflineFailure already jumps to idle, so the lines at the end of this
                // method make a second jump to idle on this path.
                HandleOfflineFailure(false);
            }
            else if(Manager.Session.IsUserQuotaExceeded)
            {
                MessageBoxButton buttonOption_ = MessageBoxButton.OK;
                CommonMessageBox.Show(errorMessage_, buttonOption_, MessageBoxImage.Error);
            }
            else if (!UserCancelled)
            {
                string msgText_ = GeneralRes.PasswordAccessDenyMessage;
                MessageBoxButton buttonOption_ = MessageBoxButton.OK;
                CommonMessageBox.Show(msgText_, buttonOption_, MessageBoxImage.Error);
            }
            else
            {
                Logger.InfoFormat("Authentication is cancelled and go offline");    
            }

            // Stop the transaction process
            Manager.ChangeOperation(StateMachineVerbs.Jmptoidle);
            Manager.ChangeState();
        }
        #endregion
    }
}
