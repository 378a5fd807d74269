/*
 * State that picks the next state and transaction from the manager's current user action and
 * EVerbs operation. For entering or quitting test logic, every defined verb leads to IdleState
 * with ChangeTestLogicModeTrans. For accepting or reverting logic, RemoteModeTransaction runs, and
 * the next state is RemoteModeState on Go or Skip and IdleState on Stop or Restart. Any other user
 * action yields null from both methods.
 */
using SELDALOR.TransactionManager;
using TransMgrImpl = SELDALOR.RunModeDownload.StateMachine.Transactions;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    internal class TestLogicState : StateBase
    {
        public TestLogicState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        #region override methods
        public override IState NextState()
        {
            // Example: AcceptLogic with Stop gives IdleState, while AcceptLogic with Skip gives
            // RemoteModeState.
            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterTestLogic:
                case UserAction.QuitTestLogic:
                {
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);
                    }
                }
                // Reached only for an EVerbs value outside the four defined ones, which then ends
                // in the null return below.
                break;

                case UserAction.AcceptLogic:
                case UserAction.RevertLogic:
                {
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                            return new RemoteModeState(_stateMgr);

                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);

                    }
                }
                break;
            } // switch

            // Null means no following state, for example for Idle, EnterRmc or ConnectedDebug.
            return null;
        }

        /// <summary>
        /// Within each group every defined verb maps to the same transaction, so in practice only
        /// the user action decides the result.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterTestLogic:
                case UserAction.QuitTestLogic:
                    {
                        switch (_stateMgr.StateMachineOperation)
                        {
                            case EVerbs.Go:
                            case EVerbs.Skip:
                            case EVerbs.Stop:
                            case EVerbs.Restart:
                                return new TransMgrImpl.ChangeTestLogicModeTrans(_stateMgr);
                        }
                    }
                    break;

                case UserAction.AcceptLogic:
                case UserAction.RevertLogic:
                    {
                        switch (_stateMgr.StateMachineOperation)
                        {
                            case EVerbs.Go:
                            case EVerbs.Skip:
                            case EVerbs.Stop:
                            case EVerbs.Restart:
                                return new TransMgrImpl.RemoteModeTransaction(_stateMgr);
                        }
                    }
                    break;
            }

            return null;
        }
        #endregion
    }
}
