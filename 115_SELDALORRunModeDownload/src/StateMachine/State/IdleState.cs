using SELDALOR.TransactionManager;
using SELDALOR.RunModeDownload.StateMachine.Transactions;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    /// <summary>
    /// It is the initial state of "RMD state machine"
    /// Normally the user operation on CCW is in this state. 
    /// </summary>
    class IdleState : StateBase
    {
        public IdleState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        /// <summary>
        /// Idle never counts as an operation in progress.
        /// </summary>
        override public bool InProgress
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only Go with one of the six listed user actions leaves Idle; any other action or verb
        /// returns this same instance, so the machine stays idle.
        /// </summary>
        override public IState NextState()
        {
            #region Debug Info

            /**************************************************
             * Accepted User Actions in Idle State
             *      (1). RmdUserAction.ENTER_RMC
             *      (2). RmdUserAction.QUIT_RMC
             *      (3). RmdUserAction.APPLY_NEWLOGIC
             *      (4). RmdUserAction.REVERT_NEWLOGIC
             *      (5). RmdUserAction.TEST_LOGIC
             *      (6). RmdUserAction.QUIT_TEST_LOGIC
             * On the "GO" command go to Init State
             * Otherwise stay in Idle State
             **************************************************/

            #endregion

            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                case UserAction.QuitRmc:
                case UserAction.EnterTestLogic:
                case UserAction.QuitTestLogic:
                case UserAction.AcceptLogic:
                case UserAction.RevertLogic:
                    if (_stateMgr.StateMachineOperation == EVerbs.Go)
                    {
                        return new InitState(_stateMgr);
                    }
                    break;
            }

            return this;
        }

        /// <summary>
        /// Mirrors NextState: the InitTransaction is produced under exactly the same action and
        /// verb conditions that move the machine to InitState.
        /// </summary>
        override public ITransaction NextTransaction()
        {
            #region Debug Info
            /**************************************************
             *  From Idle State go to "Transaction - InitTransaction" state
             *  Only after the user action is the "GO" command
             **************************************************/
            #endregion

            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                case UserAction.QuitRmc:
                case UserAction.EnterTestLogic:
                case UserAction.QuitTestLogic:
                case UserAction.AcceptLogic:
                case UserAction.RevertLogic:
                    if (_stateMgr.StateMachineOperation == EVerbs.Go)
                    {
                        return new InitTransaction(_stateMgr);
                    }
                    break;
            }

            // Null means no transaction runs for this step, for example when the verb is Skip,
            // Stop or Restart.
            return null;
        }
    }
}
