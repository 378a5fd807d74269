using SELDALOR.RunModeDownload.StateMachine.Transactions;
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    class AcceptLogicState : StateBase
    {
        public AcceptLogicState(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        /// <summary>
        /// Returning null for any action other than AcceptLogic, or for a verb not listed below,
        /// differs from the states that return this.
        /// </summary>
        public override IState NextState()
        {
            #region Debug Info

            /**************************************************
             *  From AcceptLogic State go to Idle State
             *  Condition: confirm current action is "RmdUserAction.ACCEPT_LOGIC" and current operation mode is GO/SKIP/STOP/RESTART
             **************************************************/

            #endregion

            if (_stateMgr.CurrentUserAction != UserAction.AcceptLogic)
                return null;

            // All four verbs lead back to Idle, so after an accept the only outcome is the end of
            // the session.
            switch (_stateMgr.StateMachineOperation)
            {
                case EVerbs.Go:
                case EVerbs.Skip:
                case EVerbs.Stop:
                case EVerbs.Restart:
                    return new IdleState(_stateMgr);
            }

            return null;
        }

        /// <summary>
        /// ExecuteZalveLiaAcceptTrans is produced under the same conditions as the move to Idle in
        /// NextState.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            #region Debug Info

            /**************************************************
             *  From Acceptlogic State go to "Transaction - executeZalveLiaAcceptLogcTran" state
             *  Condition: confirm current action is "RmdUserAction.ACCEPT_LOGIC" and current operation mode is GO/SKIP/STOP/RESTART
             **************************************************/

            #endregion

            if (_stateMgr.CurrentUserAction != UserAction.AcceptLogic)
                return null;

            switch (_stateMgr.StateMachineOperation)
            {
                case EVerbs.Go:
                case EVerbs.Skip:
                case EVerbs.Stop:
                case EVerbs.Restart:
                    return new ExecuteZalveLiaAcceptTrans(_stateMgr);
            }

            return null;
        }
    }
}
