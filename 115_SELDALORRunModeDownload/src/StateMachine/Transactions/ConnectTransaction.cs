/*
 * Transaction that puts the controller online with the EnterRmd user action, unless it is already
 * online, and then hands control to the state manager. It succeeds only when the state change
 * succeeds and the controller is online afterwards. On failure it switches the operation to Stop
 * and asks for another state change.
 */
using SELDALOR.TransactionManager;
using ConnCtrl = SELDALOR.Micro800Controller.ConnectedController;


namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal class ConnectTransaction : TransactionBase
    {
        /// <summary>
        /// Works only when Manager is an RmcStateMgr; for any other manager the as-cast yields
        /// null.
        /// </summary>
        private RmcStateMgr StateMgr
        {
            get { return Manager as RmcStateMgr; }
        }

        public ConnectTransaction(IStateMgr stateMgr) : base(stateMgr)
        {
        }
        #region virtual methods
        protected virtual void ConnectToController()
        {
            if (IsOnline)
            {
                return;
            }
            ConnCtrl.Instance.GoOnline(TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction.EnterRmd);
        }

        protected virtual bool IsOnline
        {
            get
            {
                return StateMgr.IsOnline;
            }
        }
        #endregion
        #region override methods
        public override void Execute()
        {
            ConnectToController();

            // Registers itself as suspended before ChangeState, so the manager can pick it up
            // later through ResumeTransaction; ChangeState's result becomes Succeeded.
            Manager.SuspendTransaction(this);
            Succeeded = Manager.ChangeState();
        }

        public override bool CheckPostconditions()
        {
            return Succeeded && IsOnline;
        }

        public override void HandleFailureStates()
        {
            Manager.ChangeOperation(EVerbs.Stop);
            Manager.ChangeState();
        }
        #endregion
    }
}
