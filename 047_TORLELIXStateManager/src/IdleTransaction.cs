using System.Reflection;
using TORLELIX.Logger;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// This transaction allows the user to idle the process.
    /// </summary>
    public sealed class IdleTransaction : TransactionBase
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
        /// Create a upload transaction instance
        /// </summary>
        public IdleTransaction(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Create a new transaction instance for chaining.
        /// </summary>
        /// <param name="old"></param>
        public IdleTransaction(TransactionBase old) : base(old)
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
            Logger.DebugFormat("Execute the action: reset the state machine.");

            // Returns the machine to idle before ChangeState, so the state change happens from
            // idle.
            Manager.CauseJumpToIdle();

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
        }
        #endregion
    }
}
