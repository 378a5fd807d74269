using System.Windows;
using TORLELIX.Logger;
using TORLELIX.Vsx.Globalization;
using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;

namespace TORLELIX.StateManager
{
    /// <summary>
    /// Base class of all states.
    /// </summary>
    public abstract class StateBase : IState
    {
        #region Constructor

        /// <summary>
        /// Roots a new chain of states at the given state machine; every later state reaches the
        /// same manager through the other constructor.
        /// </summary>
        public StateBase(BELMEMEXStateManager mgr)
        {
            Manager = mgr;
        }

        /// <summary>
        /// Takes the manager over from the state being left, so all states of one session share a
        /// single manager. The cast throws if prevState does not derive from StateBase.
        /// </summary>
        public StateBase(IState prevState)
        {
            Manager = ((StateBase)(prevState)).Manager;
        }

        #endregion

        #region Base class constructor

        /// <summary>
        /// NextState
        /// </summary>
        /// <returns>returns next state</returns>
        public abstract IState NextState();

        /// <summary>
        /// NextTransaction
        /// </summary>
        /// <returns>returns next transaction</returns>
        public abstract ITransaction NextTransaction();

        #endregion

        #region Public Interface

        /// <summary>
        /// Refers back to the instance of the state machine for which
        /// this state instance is a substate.
        /// </summary>
        public BELMEMEXStateManager Manager
        {
            get;
            private set;
        }

        /// <summary>
        /// Flag to indicate if Vsx is in a process of communications with
        /// TELVEVIO 5069 device. Retuns True is there is a transaction flow in
        /// progress.
        /// </summary>
        public virtual bool InProgress
        {
            // The base reports a flow in progress for every state; a state that means "no flow
            // running" has to override this.
            get { return true; }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// SetUserActionSuccess
        /// </summary>
        protected void SetUserActionSuccess()
        {
            // Only ever sets the flag to true; nothing here clears it, so resetting it between
            // user actions is left to the manager.
            Manager.IsUserActionSuccess = true;
        }

        #endregion
    }
}
