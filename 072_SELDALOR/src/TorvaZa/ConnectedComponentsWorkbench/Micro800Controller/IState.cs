using SELDALOR.TransactionManager;
using SELDALOR.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// State operations:
    /// NextState: the state hander, updates the state of its AStateManager context (its Tally object if you will),
    /// when its transaction is complete. For developers familiar with Application Vehicle programming:
    /// each IState is conceptually the counterpart of an AVM "Block".
    /// </summary>
    public interface IState
    {
        #region props
        
        /// <summary>
        /// access to context (the Tally object).
        /// </summary>
        AStateManager Manager
        {
            // The setter lets a state be attached to a manager after it is created.
            get;
            set;
        }

        /// <summary>
        /// flags the fact that and action is performed by this controller
        /// </summary>
        bool InProgress
        {
            get;
        }
        
        #endregion

        #region methods

        /// <summary>
        /// state handler
        /// </summary>
        /// <returns>the new state implementation</returns>
        IState NextState();

        /// <summary>
        /// at each (state/condition) transaction, this method supplies the next transaction to perform.
        /// </summary>
        /// <returns>next transaction</returns>
        ITransaction NextTransaction();
        #endregion
    }
}
