using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// No user action runs. A new action (operation NONE) starts by selecting the path and
    /// connecting, or, when the session is already connected, at the identity check.
    /// </summary>
    public class IdleState : StateBase
    {
        public IdleState(BELMEMEXStateManager mgr) : base(mgr)
        {
        }

        public IdleState(IState prevState) : base(prevState)
        {
        }

        public override bool InProgress
        {
            get { return false; }
        }

        public override IState NextState()
        {
            if (Manager.StateMachineOperation != StateMachineVerbs.NONE)
            {
                return this;
            }
            if (Manager.Session.IsConnected)
            {
                Manager.ChangeOperation(StateMachineVerbs.Step);
                return new ConnectedState(this);
            }
            return new UnconnectedState(this);
        }

        public override ITransaction NextTransaction()
        {
            if (Manager.StateMachineOperation != StateMachineVerbs.NONE)
            {
                return null;
            }
            if (Manager.Session.IsConnected)
            {
                return new InitTransaction(Manager);
            }
            return new SelectPathTransaction(Manager);
        }
    }

    /// <summary>
    /// Reached when the connection steps are done (from ConnectedState or VerifiedState) or when
    /// the action's own steps are done (from CRCCheckState or NonSafetyDownloadeded). A connect, an
    /// upload or a finished action then succeeds and returns to idle; a download or verify goes on
    /// to the safety files.
    /// </summary>
    public class ActionComplete : StateBase
    {
        private readonly bool connectionCompleted_;

        public ActionComplete(IState prevState) : base(prevState)
        {
            connectionCompleted_ = prevState is ConnectedState || prevState is VerifiedState;
        }

        private bool IsLastStep
        {
            get { return !connectionCompleted_ || Manager.CurrentUserAction == UserAction.Connect; }
        }

        public override IState NextState()
        {
            if (Manager.StateMachineOperation != StateMachineVerbs.Step)
            {
                return new IdleState(this);
            }
            if (IsLastStep || Manager.CurrentUserAction == UserAction.Upload)
            {
                SetUserActionSuccess();
                return new IdleState(this);
            }
            return new SafetyDownloaded(this);
        }

        public override ITransaction NextTransaction()
        {
            if (Manager.StateMachineOperation != StateMachineVerbs.Step || IsLastStep)
            {
                return new IdleTransaction(Manager);
            }
            switch (Manager.CurrentUserAction)
            {
                case UserAction.Upload:
                    return new ConfigUploadTransaction(Manager);
                case UserAction.Download:
                    return new DownloadSafetyTransaction(Manager);
                case UserAction.Verify:
                    return new VerficationCheckTransaction(Manager);
                default:
                    return new IdleTransaction(Manager);
            }
        }
    }

    /// <summary>
    /// The safety files on the device match the project; the non-safety files come next.
    /// </summary>
    public class SafetyVerified : StateBase
    {
        public SafetyVerified(BELMEMEXStateManager mgr) : base(mgr)
        {
        }

        public override IState NextState()
        {
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new NonSafetyDownloadeded(this);
                case StateMachineVerbs.Reset:
                case StateMachineVerbs.Jmptoidle:
                    return new IdleState(this);
                default:
                    return this;
            }
        }

        public override ITransaction NextTransaction()
        {
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new VerficationCheckTransaction(Manager);
                case StateMachineVerbs.Jmptoidle:
                    return new IdleTransaction(Manager);
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// The serial port configuration has been written; the CRC check comes next.
    /// </summary>
    public class PortConfigExchanged : StateBase
    {
        public PortConfigExchanged(IState prevState) : base(prevState)
        {
        }

        public override IState NextState()
        {
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new CRCCheckState(this);
                case StateMachineVerbs.Reset:
                case StateMachineVerbs.Jmptoidle:
                    return new IdleState(this);
                default:
                    return this;
            }
        }

        public override ITransaction NextTransaction()
        {
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new InitTransaction(Manager);
                case StateMachineVerbs.Jmptoidle:
                    return new IdleTransaction(Manager);
                default:
                    return null;
            }
        }
    }
}
