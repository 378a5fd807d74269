using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Connected state of the session
    /// </summary>
    public class ConnectedState : StateBase
    {
        #region Constructor

        /// <summary>
        /// Constructor 
        /// </summary>
        public ConnectedState(BELMEMEXStateManager mgr) : base(mgr)
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public ConnectedState(IState prevState) : base(prevState)
        {
        }

        #endregion

        #region IState interface implementation

       /// <summary>
        /// Add the transaction to the stream that is next to the 
        // connected transaction, which is based on
        // the state of the state machine.
        /// </summary>
        public override IState NextState()
        {
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new VerifiedState(this);

                case StateMachineVerbs.Complete:
                    return new ActionComplete(this);

                case StateMachineVerbs.Reset:
                case StateMachineVerbs.Jmptoidle:
                    return new IdleState(this);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Add the transaction to the stream that is next to the 
        // connected transaction, which is based on
        // the state of the state machine.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new CheckIdentityTransaction(Manager);

                case StateMachineVerbs.Jmptoidle:
                    return new IdleTransaction(Manager);

                default:
                    return null;
            }
        }

        #endregion
    }
}
