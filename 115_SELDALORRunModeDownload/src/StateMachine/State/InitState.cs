/*
 * Picks the state and the transaction that follow the initial state, from the state manager's
 * current user action and operation verb. NextState and NextTransaction switch on the same pair;
 * NextState falls back to this state when nothing matches, while NextTransaction falls back to
 * null. For entering RMC, both methods read IsRmcAvailable and only NextState reads IsOnline, so
 * the chosen state and transaction depend on those values at the moment of each call.
 */
namespace SELDALOR.RunModeDownload.StateMachine.State
{
    using SELDALOR.TransactionManager;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.StateMachine;
    using IState = SELDALOR.RunModeDownload.StateMachine.IState;
    using UserAction = SELDALOR.RunModeDownload.StateMachine.UserAction;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

    /// <summary>
    /// Defines the Init state class for R800PD project.
    /// </summary>
    internal class InitState : StateBase
    {
        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the InitState class.
        /// Constructor that takes the state manager
        /// </summary>
        /// <param name="stateMgr">the state manager</param>
        public InitState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        #endregion

        /// <summary>
        /// Give the next state.
        /// </summary>
        /// <returns>Return the next state object</returns>
        public override IState NextState()
        {
            // Each outer case reads the operation verb from the state manager, and any unhandled
            // action or verb ends at the final return of this state.
            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                            // The connected state needs both RMC availability and an online
                            // controller; for example, available but offline matches neither this
                            // test nor the next one.
                            if (IsRmcAvailable && IsOnline)
                            {
                                return new ConnectedState(_stateMgr);
                            }

                            if (!IsRmcAvailable)
                            {
                                return new ProjOutSynchState(_stateMgr);
                            }

                            // Reached only when RMC is available but the controller is offline, so
                            // the break leads to staying in this state.
                            break;

                        // Stop and Restart lead to idle for both entering and quitting RMC.
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);
                    }

                    break;
                case UserAction.QuitRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                            // Go and Skip on quitting RMC lead to the untested state, with no
                            // check here.
                            return new UntestedState(_stateMgr);

                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);
                    }

                    break;
                // All four listed verbs give the same target, so for test logic actions the verb
                // does not change the result.
                case UserAction.EnterTestLogic:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new RemoteModeState(_stateMgr);
                    }

                    break;
                case UserAction.QuitTestLogic:
                case UserAction.AcceptLogic:
                case UserAction.RevertLogic:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new TestLogicState(_stateMgr);
                    }

                    break;
            }

            // Returning this instead of null makes the current state the next state for unmatched
            // combinations.
            return this;
        }

        /// <summary>
        /// Give the next transaction.
        /// </summary>
        /// <returns>Return the next transaction object</returns>
        public override ITransaction NextTransaction()
        {
            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                            // Unlike NextState, this test ignores IsOnline, so an available RMC
                            // gives the connect transaction even when the controller is offline.
                            if (IsRmcAvailable)
                            {
                                return new StateMachine.Transactions.ConnectTransaction(_stateMgr);
                            }

                            // Without RMC availability the project synch-up transaction is chosen,
                            // matching the out-of-sync state chosen by NextState.
                            return new StateMachine.Transactions.ProjSynchupTransaction(_stateMgr);

                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new StateMachine.Transactions.IdleTransaction(_stateMgr);
                    }

                    break;
                case UserAction.QuitRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        // Only Go is handled for quitting RMC here; Skip ends at the null return.
                        case EVerbs.Go:
                            return new StateMachine.Transactions.QuitRmcUntestedTrans(_stateMgr);

                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new StateMachine.Transactions.IdleTransaction(_stateMgr);
                    }

                    break;
                // Test logic actions pick their transaction from the user action alone, whatever
                // the verb.
                case UserAction.EnterTestLogic:
                    return new StateMachine.Transactions.RemoteModeTransaction(_stateMgr);

                case UserAction.QuitTestLogic:
                case UserAction.AcceptLogic:
                case UserAction.RevertLogic:
                    return new StateMachine.Transactions.TestLogicModeTrans(_stateMgr);
            }

            // Null means no transaction for this action and verb pair.
            return null;
        }
    }
}
