using System.Windows;
using System.Reflection;
using TORLELIX.Vsx.Globalization;
using TORLELIX.CommonDialog;
using TORLELIX.Logger;
using TORLELIX.ServicesProvider;
using System.Windows.Threading;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// This transaction allows the user to verify the current contents of the device with the auf file.
    /// </summary>
    public sealed class VerficationCheckTransaction : TransactionBase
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
        /// Create a verify transaction instance
        /// </summary>
        public VerficationCheckTransaction(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Create a new transaction instance for chaining.
        /// </summary>
        /// <param name="old"></param>
        public VerficationCheckTransaction(TransactionBase old) : base(old)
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
            Logger.DebugFormat("Execute the action: set controller mode to program.");
            // Does nothing but move the state machine; success depends only on the state change.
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
            // A failed state change only gets a message and a jump to idle when the session is
            // offline; while online, the failure is only logged.
            HandleOfflineFailure(Manager.Session.IsOnline);
        }
#endregion
    }
}
