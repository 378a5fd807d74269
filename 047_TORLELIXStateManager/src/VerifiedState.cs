using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Specifies what state when the VerifiedTransaction transaction has finished
    /// </summary>
    public class VerifiedState : StateBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public VerifiedState(BELMEMEXStateManager mgr) : base(mgr)
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public VerifiedState(IState prevState) : base(prevState)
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
            // Step moves on to action complete; complete and jump-to-idle both end in idle, and
            // any other verb leaves the machine here.
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new ActionComplete(this);

                case StateMachineVerbs.Complete:
                case StateMachineVerbs.Jmptoidle:
                    return new IdleState(this);

                default:
                    return this;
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
                // Reset as well as step starts the authentication again, so a retry repeats the
                // password check.
                case StateMachineVerbs.Reset:
                    return new AuthenticateTransaction(Manager);

                case StateMachineVerbs.Jmptoidle:
                    return new IdleTransaction(Manager);

                default:
                    return null;
            }
        }

        #endregion
    }
}
