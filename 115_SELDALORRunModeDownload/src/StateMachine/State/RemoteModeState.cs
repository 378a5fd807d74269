/*
 * Decides the next state and transaction once the controller is in remote mode. For EnterRmc, Go
 * and Skip branch on whether the compiled image CRC matches the controller, and Stop or Restart
 * return to idle. EnterTestLogic, AcceptLogic and RevertLogic each advance only on Go, into their
 * own state and transaction. Any other combination stays in this state and gets a null
 * transaction, which StateMgrBase treats as unable to start.
 */
using ZalveLia.ZalveLia5.Internal.Control;
using SELDALOR.Micro800Controller;
using SELDALOR.RunModeDownload.StateMachine.Transactions;
using SELDALOR.TransactionManager;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    internal class RemoteModeState : StateBase
    {
        public RemoteModeState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        /// <summary>
        /// Compares the previous compiled image, the current compiled image and the image running
        /// on the controller, with the comparison itself done in RmdUtilities.
        /// </summary>
        protected virtual bool IsCrcMatchWithCotroller()
        {
            IIsa5ResourceImageInfo PreviousCompiledImageInfo = AcfUtil.GetPreviousCompiledImageInfo();
            IIsa5ResourceImageInfo CompiledImageInfo = AcfUtil.GetCompiledImageInfo();
            IIsa5ResourceImageInfo RunningImageInfo = ConnectedController.Instance.RunningImageInfo;

            return RmdUtilities.IsCrcMatchWithCotroller(PreviousCompiledImageInfo, CompiledImageInfo, RunningImageInfo);
        }
        public override IState NextState()
        {
            UserAction u = _stateMgr.CurrentUserAction;

            switch (u)
            {
                case UserAction.EnterRmc:

                    EVerbs v = _stateMgr.StateMachineOperation;

                    switch (v)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                            // Go and Skip both choose between the match state and the mismatch
                            // state from the CRC check, which is evaluated fresh on each call.
                            return IsCrcMatchWithCotroller() ? new CrcMatchState(_stateMgr)
                                                             : new CrcMismatchState(_stateMgr);
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);
                    }
                    break;


                case UserAction.EnterTestLogic:

                    EVerbs x = _stateMgr.StateMachineOperation;

                    if (x == EVerbs.Go) return 
                        new TestLogicState(_stateMgr);

                    break;


                case UserAction.AcceptLogic:

                    EVerbs y = _stateMgr.StateMachineOperation;

                    if (y == EVerbs.Go) return 
                        new AcceptLogicState(_stateMgr);

                    break;

                case UserAction.RevertLogic:

                    EVerbs z = _stateMgr.StateMachineOperation;

                    if (z == EVerbs.Go) return 
                        new RevertLogicState(_stateMgr);

                    break;


            }

            // Unhandled combinations return this, so ChangeState logs a failed change and does not
            // advance.
            return this;
        }
        public override ITransaction NextTransaction()
        {
            UserAction u = _stateMgr.CurrentUserAction;

            switch (u)
            {
                case UserAction.EnterRmc:
                    EVerbs v = _stateMgr.StateMachineOperation;
                    switch (v)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                            // Both Go and Skip get the same transaction here, whatever the CRC
                            // outcome picked in NextState.
                            return new CrcMatchTransaction(_stateMgr);
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleTransaction(_stateMgr);
                        default:
                            return null;
                    }
                // A null transaction is returned for these actions, so they cannot be initiated
                // while in this state.
                case UserAction.QuitRmc:
                case UserAction.ConnectedDesign:
                case UserAction.ConnectedDebug:
                    return null;
                case UserAction.EnterTestLogic:
                    EVerbs x = _stateMgr.StateMachineOperation;
                    // The same Go-only rule as NextState applies, so these two methods stay in
                    // step for each action.
                    if (x == EVerbs.Go) return new TestLogicModeTrans(_stateMgr); else return null;

                case UserAction.AcceptLogic:
                    EVerbs y = _stateMgr.StateMachineOperation;
                    if (y == EVerbs.Go) return new AcceptLogicTrans(_stateMgr); else return null;

                case UserAction.RevertLogic:
                    EVerbs z = _stateMgr.StateMachineOperation;
                    if (z == EVerbs.Go) return new RevertLogicTrans(_stateMgr); else return null;
                default:
                    return null;
            }
        }
    }

    
}
