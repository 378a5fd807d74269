using System;

namespace SELDALOR.RunModeDownload.StateMachine.State
{
    //
    // Summary:
    //     StateBase is an abstract class which contains the operation in state machine.  
    internal abstract class StateBase : IState
    {
        protected readonly IStateMgr _stateMgr;

        //
        // Summary:
        //      Move to the next state.
        //
        // Returns:
        //     The next state.
        public abstract IState NextState();

        //
        // Summary:
        //      Return the next transaction.
        //
        // Returns:
        //     The next transaction.
        public abstract SELDALOR.TransactionManager.ITransaction NextTransaction();

        //
        // Summary:
        //     The constructor of StateBase.
        //
        // Parameters:
        //   stateMgr:
        //     The state manager owning this state.
        protected StateBase(IStateMgr stateMgr)
        {
            // Only null is rejected here. A manager that is not an RmcStateMgr still passes, and
            // RmcStateManager then returns null for it.
            if (stateMgr == null)
            {
                throw new ArgumentException("null reference or invalid type: RmcStateMgr expected");
            }
            _stateMgr = stateMgr;
        }

        //
        // Summary:
        //     Gets the current run mode state machine.
        //
        // Returns:
        //     The state machine.
        protected RmcStateMgr RmcStateManager
        {
            // This is an "as" cast, so it yields null for any other IStateMgr implementation.
            // IsOnline would then throw a NullReferenceException.
            get
            {
                return _stateMgr as RmcStateMgr;
            }
        }

        //
        // Summary:
        //     Determines whether the currently connected controller is in online with PC.
        protected virtual bool IsOnline
        {
            get
            {
                return RmcStateManager.IsOnline;
            }
        }

        //
        // Summary:
        //     Gets a value indicating whether run mode is in available.
        //
        // Value:
        //     True
        //     if run mode is available
        protected virtual bool IsRmcAvailable
        {
            get
            {
                return RmdUtilities.IsRmcAvailable();
            }
        }

        //
        // Summary:
        //     Getter of the state manager.
        public virtual IStateMgr StateMgr { get { return _stateMgr; } }

        //
        // Summary:
        //     Check the state machine is in progress.
        public virtual bool InProgress { get { return true; } }

    }
}
