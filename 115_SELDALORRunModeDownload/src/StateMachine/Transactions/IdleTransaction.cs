using System.Reflection;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    using Logger = SELDALOR.Logger.CCWLogger;
    //
    // Summary:
    //     IdleTransaction is idle, it just resets the state machine to the idle state.
    public sealed class IdleTransaction : TransactionBase
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        private static Logger logger_ = Logger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //
        // Summary:
        //     The constructor of IdleTransaction.
        //
        // Parameters:
        //   mgr:
        //     The state manager of the transaction.
        public IdleTransaction(IStateMgr mgr)
            : base(mgr)
        {
        }

        //
        // Summary:
        //     Execute the transaction.
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: reset the state machine.");
            // Reset has to run before ChangeState, so that the transition starts from the cleared
            // manager state.
            Manager.Reset();
            Succeeded = Manager.ChangeState();
        }
    }
}
