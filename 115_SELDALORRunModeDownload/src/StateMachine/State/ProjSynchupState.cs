/*
 * Chooses what follows project synchronisation in the run-mode change state machine. Only the
 * EnterRmc action moves on from here. Go leads to the connected state through a connect
 * transaction, while Skip, Stop and Restart lead back to idle. Any other action leaves the machine
 * in this state and gets no transaction.
 */
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    internal class ProjSynchupState : StateBase, IState
    {
        public ProjSynchupState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        /// <summary>
        /// Returning this tells StateMgrBase.ChangeState that nothing changed, because it compares
        /// states by reference.
        /// </summary>
        public override IState NextState()
        {
            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                                return new ConnectedState(_stateMgr);
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);

                    }
                    // Operations not listed fall through to return this, so the state stays put.
                    break;
            }

            return this;
        }
        public override ITransaction NextTransaction()
        {
            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                            return new StateMachine.Transactions.ConnectTransaction(_stateMgr);
                        // Skip and any other operation get an idle transaction, which lets the
                        // machine wind down, as NextState sends them to Idle.
                        case EVerbs.Skip:
                        default:
                            return new Transactions.IdleTransaction(_stateMgr);
                    }
                // A null here makes StateMgrBase.InitiateUserAction roll back, so other actions
                // cannot start from this state.
                default:
                    return null;

            }
        }
    }
}
