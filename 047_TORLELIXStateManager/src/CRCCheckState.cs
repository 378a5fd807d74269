using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Encapsulates the result of a CRC verification
    /// </summary>
    public class CRCCheckState : StateBase
    {
        #region Constructor

        /// <summary>
        /// Constructor 
        /// </summary>
        public CRCCheckState(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public CRCCheckState(IState prevState)
            : base(prevState)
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
            // Step leads to action complete, while reset, jump-to-idle and complete go to idle.
            // Any other verb gives null and not this state.
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new ActionComplete(this);

                case StateMachineVerbs.Reset:
                case StateMachineVerbs.Jmptoidle:
                case StateMachineVerbs.Complete:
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
            // Reset and complete give no transaction, so the stream ends after the state change.
            switch (Manager.StateMachineOperation)
            {
                case StateMachineVerbs.Step:
                    return new CheckCRCTransaction(Manager);

                case StateMachineVerbs.Jmptoidle:
                    return new IdleTransaction(Manager);

                default:
                    return null;
            }
        }

        #endregion
    }
}
