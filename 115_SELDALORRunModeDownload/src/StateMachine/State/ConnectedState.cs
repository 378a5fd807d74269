using SELDALOR.RunModeDownload.StateMachine.Transactions;
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    /// <summary>
    /// 控制指标操作: ENTER_RMC.
    /// 在Connected状态下, 符合条件的情况下要即将进入RemoteMode状态, 否则返回此状态.
    /// </summary>
    class ConnectedState : StateBase
    {
        public ConnectedState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        /// <summary>
        /// Under EnterRmc, Go and Skip both move to RemoteMode, and Stop and Restart end the
        /// session in Idle. Other actions leave the state unchanged.
        /// </summary>
        public override IState NextState()
        {
            #region Debug Info

            /**************************************************
             *  From Connected State go to RemoteMode State
             *  Conditions:
             *      If current action is ENTER_RMC
             *          If the operation mode is go/skip, go to remote mode state
             *          If the operation mode is stop/restart, go to Idle state
             *      If current action is "RmdUserAction.CONNECTED_DEBUG",remain in this state.
             **************************************************/

            #endregion

            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                        case EVerbs.Skip:
                            return new RemoteModeState(_stateMgr);
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleState(_stateMgr);
                    }
                    break;
                case UserAction.QuitRmc:
                case UserAction.ConnectedDebug:
                    break;
            }
            return this;
        }

        /// <summary>
        /// Only EnterRmc produces a transaction. For Go and Skip it is RemoteModeTransaction, which
        /// matches the move to RemoteMode in NextState.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            #region Debug Info

            /**************************************************
             * From Connected State go to "Transaction - RemoteModeTransaction"
             * and succeeded transition to remote mode state
             * Condition -
             *  Confirm current action is "RmdUserAction.ENTER_RMC" and
             *  current operation mode is GO/SKIP/STOP/RESTART.
             **************************************************/

            #endregion
            UserAction action = _stateMgr.CurrentUserAction;
            if (action == UserAction.EnterRmc)
            {
                switch (_stateMgr.StateMachineOperation)
                {
                    case EVerbs.Go:
                    case EVerbs.Skip:
                        return new RemoteModeTransaction(_stateMgr);
                    case EVerbs.Stop:
                    case EVerbs.Restart:
                        return new IdleTransaction(_stateMgr);
                }
            }
            return null;
        }
    }
}
