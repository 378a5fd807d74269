using TORLELIX.Logger;
using TORLELIX.ModelInterface.Comms;
using System.Reflection;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// This transaction selects corresponding path to current session and create
    /// an individual transaction for it.
    /// </summary>
    public sealed class SelectPathTransaction : TransactionBase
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
        /// Create a select path transaction instance
        /// </summary>
        public SelectPathTransaction(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Create a new transaction instance for chaining.
        /// </summary>
        /// <param name="old"></param>
        public SelectPathTransaction(TransactionBase old) : base(old)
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
            Logger.DebugFormat("Execute: select path here.");

            // A failed path selection does not stop the transaction. It turns the operation to
            // jump-to-idle, so the ChangeState below moves the machine to idle and not onward.
            if (!Manager.Session.SelectOnlinePath())
            {
                Manager.ChangeOperation(StateMachineVerbs.Jmptoidle);
            }

            // Succeeded reflects the state change only, so a failed path selection that still
            // reaches idle counts as succeeded and no failure handling runs.
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Check if system mode is in program mode. Otherwise, prompt reset.
        /// </summary>
        /// <returns></returns>
        public override bool CheckPostconditions()
        {
            Logger.DebugFormat("Check Postconditions");
            // Tied to Succeeded, so the failure handler only logs; the path failure has already
            // been dealt with in Execute.
            return Succeeded;
        }

        /// <summary>
        /// Prompt user to reset the controller.
        /// </summary>
        public override void HandleFailureStates()
        {
            Logger.DebugFormat("HandleFailureStates");
        }

        #endregion
    }
}
