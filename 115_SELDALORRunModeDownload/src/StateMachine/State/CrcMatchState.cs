using SELDALOR.RunModeDownload.StateMachine.Transactions;
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    class CrcMatchState : StateBase
    {
        public CrcMatchState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        /// <summary>
        /// Any action other than EnterRmc keeps the machine in this state. Under EnterRmc, only Go
        /// continues to Uncommitted, and every other listed verb returns to Idle.
        /// </summary>
        public override IState NextState()
        {
            #region Debug Info
            /**************************************************
             * From CrcMatch State go to Uncommitted State
             * Only if the user action is "RmdUserAction.ENTER_RMC" and current operation mode is GO
             **************************************************/
            #endregion

            if (_stateMgr.CurrentUserAction != UserAction.EnterRmc)
                return this;

            switch (_stateMgr.StateMachineOperation)
            {
                case EVerbs.Go:
                    return new UncommittedState(_stateMgr);
                case EVerbs.Stop:
                case EVerbs.Restart:
                case EVerbs.Skip:
                    return new IdleState(_stateMgr);
            }

            return this;
        }

        /// <summary>
        /// Mirrors NextState: Go runs EnterRmcUncommittedTrans, and Stop, Restart or Skip run
        /// IdleTransaction.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            #region Debug Info
            /**************************************************
             * From CrcMatch State go to "Transaction - EnterRmcUncommittedTrans" state
             * Only if the user action is "RmdUserAction.ENTER_RMC" and current operation mode is GO
             * On SKIP/STOP/RESTART go to "Transaction - IdleTransaction"
             **************************************************/
            #endregion
            if (_stateMgr.CurrentUserAction != UserAction.EnterRmc)
                return null;

            switch (_stateMgr.StateMachineOperation)
            {
                case EVerbs.Go:
                    return new EnterRmcUncommittedTrans(_stateMgr);
                case EVerbs.Stop:
                case EVerbs.Restart:
                case EVerbs.Skip:
                    return new IdleTransaction(_stateMgr);
            }

            return null;
        }
    }
}
