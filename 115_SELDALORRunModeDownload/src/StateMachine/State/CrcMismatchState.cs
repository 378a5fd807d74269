namespace SELDALOR.RunModeDownload.StateMachine.State
{
    //
    // Summary:
    //     CrcMismatchState contains the CrcMismatch operation in state machine.
    internal class CrcMismatchState : StateBase
    {
        //
        // Summary:
        //     The constructor of CrcMismatchState.
        //
        // Parameters:
        //   stateMgr:
        //     The state manager owning this state.
        public CrcMismatchState(IStateMgr stateMgr)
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
            // Only EnterRmc with a recognised operation moves the machine. Every other action or
            // operation keeps this same state instance.
            UserAction actionContext = _stateMgr.CurrentUserAction;
            switch (actionContext)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        // Go means the mismatch was resolved, so the machine moves on to the match
                        // state. Restart, Skip and Stop abandon the attempt and return to idle.
                        case EVerbs.Go:
                            return new CrcMatchState(_stateMgr);
                        case EVerbs.Restart:
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                            return new IdleState(_stateMgr);
                    }
                    break;
                default:
                    break;
            }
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
            // Go produces no transaction here, even though NextState advances on Go. The caller
            // gets null and drives nothing further from this state.
            UserAction actionContext = _stateMgr.CurrentUserAction;
            switch (actionContext)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Restart:
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                            return new StateMachine.Transactions.IdleTransaction(_stateMgr);
                    }
                    break;
                case UserAction.ConnectedDebug:
                case UserAction.QuitRmc:
                default:
                    break;
            }
            return null;
        }
    }


}
