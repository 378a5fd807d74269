using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Safety file downloaded to controller
    /// </summary>
    public class SafetyDownloaded : StateBase
    {
        #region Constructor

        /// <summary>
        /// Constructor 
        /// </summary>
        public SafetyDownloaded(BELMEMEXStateManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public SafetyDownloaded(IState prevState)
            : base(prevState)
        {
        }

        #endregion

        #region IState interface implementation

        /// <summary>
        /// Add the transaction to the stream that is next to the 
        // completing Safety File Download transaction, which is based on
        // the state of the state machine.
        /// </summary>
        public override IState NextState()
        {
            // The user action decides whether this state can move on at all; an upload, or any
            // action other than download or verify, leaves the machine here.
            switch (Manager.CurrentUserAction)
            {
                case UserAction.Download:
                case UserAction.Verify:
                    switch (Manager.StateMachineOperation)
                    {
                        case StateMachineVerbs.Step:
                            // Built from the manager rather than from this state; both
                            // constructors end up with the same manager.
                            return new SafetyVerified(Manager);

                        // Reset and jump-to-idle both return to idle here, but only jump-to-idle
                        // also queues an idle transaction, so a reset changes state without adding
                        // another step.
                        case StateMachineVerbs.Reset:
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

            // Returning this state means the machine does not move for upload or for any unlisted
            // verb.
            return this;
        }

        /// <summary>
        /// Add the transaction to the stream that is next to the 
        // completing Safety File Download transaction, which is based on
        // the state of the state machine.
        /// </summary>
        public override ITransaction NextTransaction()
        {
            // Has to stay in step with NextState above: the transaction given for a verb is the
            // one that runs once the matching state has been entered.
            switch (Manager.CurrentUserAction)
            {
                case UserAction.Download:
                case UserAction.Verify:
                    switch (Manager.StateMachineOperation)
                    {
                        case StateMachineVerbs.Step:
                            return new VerifySafetyTransaction(Manager);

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

            // Null ends the transaction chain, so RunToCompletion stops after the current
            // transaction.
            return null;
        }
        #endregion
    }
}
