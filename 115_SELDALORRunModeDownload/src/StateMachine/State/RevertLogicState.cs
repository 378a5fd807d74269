namespace SELDALOR.RunModeDownload.StateMachine.State
{
    //
    // Summary:
    //     RevertLogicState contains the RevertLogic operation in state machine.
    internal class RevertLogicState : StateBase
    {
        //
        // Summary:
        //     The constructor of RevertLogicState.
        //
        // Parameters:
        //   stateMgr:
        //     The state manager owning this state.
        public RevertLogicState(IStateMgr stateMgr)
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
            // Only RevertLogic with one of the four listed operations leads back to idle. Anything
            // else returns null rather than this state, unlike the other states.
            UserAction actionContext = _stateMgr.CurrentUserAction;
            switch (actionContext)
            {
                case UserAction.RevertLogic:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Restart:
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                            return new IdleState(_stateMgr);
                    }
                    break;
            }
            return null;
        }


        //
        // Summary:
        //     Return the next transaction.
        //
        // Returns:
        //     The next transaction.
        public override SELDALOR.TransactionManager.ITransaction NextTransaction()
        {
            // Every listed operation, including Stop, yields the ZalveLia revert transaction.
            // Unmatched actions yield null, which ends the chain.
            UserAction actionContext = _stateMgr.CurrentUserAction;
            switch (actionContext)
            {
                case UserAction.RevertLogic:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Restart:
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                            return new StateMachine.Transactions.ExecuteZalveLiaRevertTrans(_stateMgr);
                    }
                    break;
            }
            return null;
        }
    }
}
