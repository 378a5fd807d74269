using SELDALOR.RunModeDownload.StateMachine.Transactions;
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    class ProjOutSynchState : StateBase
    {
        public ProjOutSynchState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        /// <summary>
        /// Under EnterRmc with Go, the machine stays here until the controller is both available
        /// and online, and is then sent to ProjSynchup.
        /// </summary>
        public override IState NextState()
        {
            #region Debug Info

            /**************************************************
             *  From Projoutsynch State go to "Projsynchup State" state
             *  Condition: 
             *      confirm current action is "RmdUserAction.ENTER_RMC", rmc is available and is online
             * otherwise: 
             *      If current action is ENTER_RMC
             *          If the operation mode is go, stay in this state.
             *          If the operation mode is skip, go to Connected state.
             *          If the operation mode is stop/restart, go to Idle state.
             * 
             *      If current action is QUIT_RMC,ConnectedDebug
             *          Do nothing.
             **************************************************/

            #endregion

            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Go:
                            if (IsRmcAvailable && IsOnline)
                            {
                                return new ProjSynchupState(_stateMgr);
                            }
                            break;
                        case EVerbs.Skip:
                            // Skip bypasses synchronisation and continues as connected.
                            return new ConnectedState(_stateMgr);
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
        /// No transaction is returned for Go, so moving to ProjSynchup runs none from this state.
        /// Skip connects, and Stop or Restart go idle.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            #region Debug Info

            /**************************************************
             *  If current action is ENTER_RMC
             *      If the operation mode is SKIP, go to Connected transaction.
             *      If the operation mode is STOP/RESTART, go to Idle transaction.
             * 
             *  If current action is QUIT_RMC,ConnectedDebug
             *      Do nothing.
             **************************************************/

            #endregion

            switch (_stateMgr.CurrentUserAction)
            {
                case UserAction.EnterRmc:
                    switch (_stateMgr.StateMachineOperation)
                    {
                        case EVerbs.Skip:
                            return new ConnectTransaction(_stateMgr);
                        case EVerbs.Stop:
                        case EVerbs.Restart:
                            return new IdleTransaction(_stateMgr);
                    }
                    break;

                case UserAction.QuitRmc:
                case UserAction.ConnectedDebug:
                    break;
            }

            return null;
        }
    }
}
