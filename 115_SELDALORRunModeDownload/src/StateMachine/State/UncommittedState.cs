/*
 * Decides what happens after the machine reaches the uncommitted state. For EnterRmc or QuitRmc,
 * Go runs ChangeRmcModeTrans and Skip, Restart or Stop run IdleTransaction, and NextState sends
 * all four back to Idle. Any other action or operation keeps this state and yields no transaction.
 */
namespace SELDALOR.RunModeDownload.StateMachine.State
{
    //
    // Summary:
    //     UncommittedState contains the uncommitted operation in state machine.
    internal class UncommittedState : StateBase
    {
        //
        // Summary:
        //     The constructor of UncommittedState.
        //
        // Parameters:
        //   stateMgr:
        //     The state manager owning this state.
        public UncommittedState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        //
        // Summary:
        //     Move the state machine to next state.
        //
        // Returns:
        //     The next state.
        public override IState NextState()
        {
            UserAction actionContext = _stateMgr.CurrentUserAction;
            switch (actionContext)
            {
                case UserAction.EnterRmc:
                case UserAction.QuitRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go :
                        case EVerbs.Skip:
                        case EVerbs.Restart:
                        case EVerbs.Stop:
                            // All four listed operations lead to Idle here. Whether a real mode
                            // change or a reset happens is decided only in NextTransaction.
                            return new IdleState(_stateMgr);
                    }
                    break;

                case UserAction.ConnectedDesign:
                case UserAction.ConnectedDebug:
                default:
                    break;
            }
            // Returning this rather than a new state leaves the machine in the uncommitted state
            // for any unlisted action or operation.
            return this;
        }


        //
        // Summary:
        //     Return the next transaction.
        //
        // Returns:
        //     The next transaction.
        public override SELDALOR.TransactionManager.ITransaction NextTransaction()
        {
            UserAction actionContext = _stateMgr.CurrentUserAction;
            switch (actionContext)
            {
                case UserAction.EnterRmc:
                case UserAction.QuitRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go :
                        // Go is the only case that runs the run-mode change transaction.
                        return new StateMachine.Transactions.ChangeRmcModeTrans(_stateMgr);

                        case EVerbs.Skip:
                        case EVerbs.Restart:
                        case EVerbs.Stop:
                        // These operations reset the machine through IdleTransaction, which calls
                        // Manager.Reset and then ChangeState, and do not change the mode.
                        return new StateMachine.Transactions.IdleTransaction(_stateMgr);
                    }
                    break;
                case UserAction.ConnectedDesign:
                case UserAction.ConnectedDebug:
                default:
                    break;
            }
            // For actions or operations not listed, no transaction follows.
            return null;
        }
    }
}
