using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Non-Safety file downloaded to controller
    /// </summary>
    public class NonSafetyDownloadeded : StateBase
    {
        #region Constructor

        /// <summary>
        /// Constructor 
        /// </summary>
        public NonSafetyDownloadeded(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public NonSafetyDownloadeded(IState prevState)
            : base(prevState)
        {
        }

        #endregion

        #region IState interface implementation

        /// <summary>
        /// Add the transaction to the stream that is next to the 
        // completing Non-Safety File Download transaction, which is based on
        // the state of the state machine.
        /// </summary>
        public override IState NextState()
        {
            switch (Manager.CurrentUserAction)
            {
                case UserAction.Download:
                case UserAction.Verify:
                    switch (Manager.StateMachineOperation)
                    {
                        case StateMachineVerbs.Step:
                            return new PortConfigExchanged(this);

                        case StateMachineVerbs.Complete:
                            return new ActionComplete(this);

                        case StateMachineVerbs.Jmptoidle:
                            return new IdleState(this);

                        default:
                            break;
                    }
                    break;

                case UserAction.Upload:
                default:
                    break;
            }

            return this;
        }

        /// <summary>
        /// Add the transaction to the stream that is next to the 
        // completing Non-Safety File Download transaction, which is based on
        // the state of the state machine.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            switch (Manager.CurrentUserAction)
            {
                case UserAction.Download:
                case UserAction.Verify:
                    switch (Manager.StateMachineOperation)
                    {
                        case StateMachineVerbs.Step:
                            return new SetPortConfigTransaction(Manager);

                        case StateMachineVerbs.Jmptoidle:
                            return new IdleTransaction(Manager);

                        default:
                            break;
                    }
                    break;

                case UserAction.Upload:
                default:
                    break;
            }

            return null;
        }
        #endregion
    }
}
