using System;
using System.Linq;
using System.Windows.Forms;

using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using SELDALOR.TransactionManager;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Coordinates a build or debug simulation with the ZalveLia solution through a small state machine.
    /// Each state implements IState and supplies the next state and the next transaction for the
    /// current user action and the current operation (Go, Skip, Stop or Restart).
    /// 
    ///   Idle - when a build or debug is started with Go or Skip, moves to ZalveLiaOperationUnderway
    ///   and yields to ZalveLia.
    ///   
    ///   ZalveLiaOperationUnderway - moves to ZalveLiaOperationComplete once the yield operation has
    ///   completed (or at once on Skip), and returns to Idle on Stop or Restart.
    ///   
    ///   ZalveLiaOperationComplete - returns to Idle and idles the simulation.
    ///   
    /// Listeners are notified through InProgressChanged when the manager leaves or returns to Idle.
    /// </summary>
    public class SimulationManager : AStateManager
    {
        public class Idle : IState
        {
            public Idle(AStateManager mgr)
            {
                Manager = mgr;
            }

            /// <summary>
            /// Enter the idle state from a previous state
            /// </summary>
            /// <param name="prevState">the previous state</param>
            public Idle(IState prevState)
            {
                Manager = prevState.Manager;
            }

            public AStateManager Manager
            {
                get { return m_Manager; }
                // The cast throws InvalidCastException if any other AStateManager is given, so
                // each state only ever works with a SimulationManager.
                set { m_Manager = (SimulationManager)value; }
            }

            public bool InProgress
            {
                get { return false; }
            }

            /// <summary>
            /// Remains idle until the user requests work.
            /// </summary>
            /// <returns>The next state</returns>
            public IState NextState()
            {
                SimulationManager simMgr = Manager as SimulationManager;
                switch (simMgr.CurrentUserAction)
                {
                    case UserAction.BuildTarget:
                    case UserAction.Debug:
                        switch (simMgr.StateMachineOperation) // proceed if user asked to go
                        {
                            case SimulationManager.eVerbs.Go:
                            case SimulationManager.eVerbs.Skip:
                                return new ZalveLiaOperationUnderway(this);
                        }
                        break;
                }
                return this;
            }

            public ITransaction NextTransaction()
            {
                SimulationManager simMgr = Manager as SimulationManager;
                switch (simMgr.CurrentUserAction)
                {
                    case UserAction.BuildTarget:
                    case UserAction.Debug:
                        switch (simMgr.StateMachineOperation) // proceed if user asked to go
                        {
                            case SimulationManager.eVerbs.Go:
                            case SimulationManager.eVerbs.Skip:
                                return new YieldToZalveLiaSimulationTransaction(simMgr);
                        }
                        break;
                }
                return null;
            }

            private SimulationManager m_Manager;
        }

        public class ZalveLiaOperationUnderway: IState
        {
            public ZalveLiaOperationUnderway(AStateManager mgr)
            {
                Manager = mgr;
            }

            /// <summary>
            /// Enter the underway state from a previous state
            /// </summary>
            /// <param name="prevState">the previous state</param>
            public ZalveLiaOperationUnderway(IState prevState)
            {
                Manager = prevState.Manager;
            }

            public AStateManager Manager
            {
                get { return m_Manager; }
                set { m_Manager = (SimulationManager)value; }
            }

            public bool InProgress
            {
                get { return true; }
            }

            /// <summary>
            /// Remains in ZalveLiaOperationUnderway until the ZalveLia solution has completed an operation.  
            /// Then changes to ZalveLiaOperationComplete.  
            /// </summary>
            /// <returns>The next state</returns>
            public IState NextState()
            {
                SimulationManager simMgr = Manager as SimulationManager;
                switch (simMgr.CurrentUserAction)
                {
                    case UserAction.BuildTarget:
                    case UserAction.Debug:
                        switch (simMgr.StateMachineOperation)
                        {
                            case SimulationManager.eVerbs.Go:       // if ZalveLia operation complete state change
                                // Go waits here until SetYieldOperationComplete or
                                // FinishOrTerminateOperationAfterYielding raises the completion
                                // flag.
                                if (simMgr.YieldOperationCompleted)
                                {
                                    return new ZalveLiaOperationComplete(this);
                                }
                                break;

                            case SimulationManager.eVerbs.Skip:
                                // no actual transitions happened, but simulate the ZalveLia operation complete event next
                                return new ZalveLiaOperationComplete(this);

                            case SimulationManager.eVerbs.Stop:
                            case SimulationManager.eVerbs.Restart:
                                return new Idle(this);
                        }
                        break;
                }
                return this;
            }

            public ITransaction NextTransaction()
            {
                SimulationManager simMgr = Manager as SimulationManager;
                switch (simMgr.CurrentUserAction)
                {
                    case UserAction.BuildTarget:
                    case UserAction.Debug:
                        switch (simMgr.StateMachineOperation)
                        {
                            case SimulationManager.eVerbs.Go:
                                // ZalveLia runs an operation then goes back into its yield loop as soon as it finishes
                                return null;

                            case SimulationManager.eVerbs.Skip:
                                // the user chose to skip past the simulation, so idle it
                                return new IdleSimulationTransaction(simMgr);

                            case SimulationManager.eVerbs.Stop:
                                return new IdleSimulationTransaction(simMgr);
                        }
                        return null;
                }
                return null;
            }

            private SimulationManager m_Manager;
        }

        public class ZalveLiaOperationComplete : IState
        {
            public ZalveLiaOperationComplete(AStateManager mgr)
            {
                Manager = mgr;
            }

            /// <summary>
            /// Create the next state that happens after an ZalveLia operation has finished
            /// </summary>
            /// <param name="prevState"></param>
            public ZalveLiaOperationComplete(IState prevState)
            {
                Manager = prevState.Manager;
            }

            public AStateManager Manager
            {
                get { return m_Manager; }
                set { m_Manager = (SimulationManager)value; }
            }

            public bool InProgress
            {
                get { return true; }
            }

            /// <summary>
            /// Returns to Idle state after the ZalveLia Emulator completes
            /// the current transition.
            /// </summary>
            /// <returns>The next State</returns>
            public IState NextState()
            {
                SimulationManager simMgr = Manager as SimulationManager;
                switch (simMgr.CurrentUserAction)
                {
                    case UserAction.BuildTarget:
                    case UserAction.Debug:
                        switch (simMgr.StateMachineOperation)
                        {
                            case SimulationManager.eVerbs.Go:
                                // ZalveLia runs an operation then goes back into its yield loop as soon as it finishes
                                if (!simMgr.YieldOperationCompleted)
                                {
                                    return new Idle(this);
                                }
                                break;

                            case SimulationManager.eVerbs.Skip:
                            case SimulationManager.eVerbs.Stop:
                            case SimulationManager.eVerbs.Restart:
                                return new Idle(this);
                        }
                        break;

                    // Any user action other than BuildTarget or Debug leaves this state at once.
                    default:
                        return new Idle(this);
                }
                return this;
            }

            /// <summary>
            /// Stops a simulation by returning the user to the Idle state.
            /// </summary>
            /// <returns>the next transaction</returns>
            public ITransaction NextTransaction()
            {
                SimulationManager simMgr = Manager as SimulationManager;
                switch (simMgr.CurrentUserAction)
                {
                    // Idles the simulation for every build, download, debug or logic action, wider
                    // than the actions the earlier states react to.
                    case UserAction.Build:
                    case UserAction.BuildTarget:
                    case UserAction.Download:
                    case UserAction.Debug:
                    case UserAction.Logic:
                        return new IdleSimulationTransaction(simMgr);
                     default:
                        return null;
                }
            }

            private SimulationManager m_Manager;
        }

        public SimulationManager(ConnectedController controller)
        {
            Controller = controller;
            xMgr_ = new TransactionManager.TransactionManager();
            operation_ = eVerbs.Stop;

            stateLock_ = new object();
            // State starts as Idle with Stop and no user action, which is the only combination
            // InitiateUserAction accepts.
            state_ = new Idle(this);

            Reset();
        }

        public SimulationManager.eVerbs StateMachineOperation
        {
            get
            {
                lock (stateLock_)   // this flag has direct effect on the IState machine so it requires a lock
                {
                    return operation_;
                }
            }
        }

        public bool YieldToZalveLia
        {
            get
            {
                lock (stateLock_)   // this flag has direct effect on the IState machine so it requires a lock
                {
                    // When True the simulation has reached a yield point and control should
                    // return to the ZalveLia solution to execute the one time around IEC task.
                    return yieldToZalveLia_; 
                }
            }
        }

        public bool YieldOperationCompleted
        {
            get
            {
                lock (stateLock_)   // this flag has direct effect on the IState machine so it requires a lock
                {
                    // When True the simulation has reached a yield point and control should
                    // return to the ZalveLia solution to release any simulated input and output
                    // variables that were changed.
                    return yieldOperationCompleted_; 
                }
            }
        }

        public event EventHandler InProgressChanged;

        protected virtual void OnInProgressChanged(EventArgs e)
        {
            EventHandler temp = null;
            // The local copy is taken so a listener removed on another thread after the null check
            // cannot leave a null delegate to invoke.
            System.Threading.Interlocked.Exchange(ref temp, InProgressChanged);
            if (temp != null)
            {
                temp(this, e);
            }
        }

        /// <summary>
        /// Starts a debug session for an Micro800 controller conection.
        /// </summary>
        /// <returns>true if the state is different than the previous state</returns>
        public bool StartDebug()
        {
            UserAction userAction = UserAction.Debug;
            return InitiateUserAction(userAction);
        }

        /// <summary>
        /// Stop the current debug session.  
        /// </summary>
        /// <returns>true if the state is different than the previous state</returns>
        public bool FinishDebug()
        {
            return FinishOrTerminateOperationAfterYielding(true);
        }

        /// <summary>
        /// Initiate a build to the Micro800 controller and start a simulation build.
        /// </summary>
        /// <returns></returns>
        public bool StartBuild()
        {
            UserAction userAction = UserAction.BuildTarget;
            return InitiateUserAction(userAction);
        }

        /// <summary>
        /// Finish a build by shutting down the simulation build process.  
        /// </summary>
        /// <returns></returns>
        public bool FinishBuild()
        {
            return FinishOrTerminateOperationAfterYielding(true);
        }

        /// <summary>
        /// Initiates a user action by setting the operation mode to Go and
        /// running the transaction that is returned as the next transaction.
        /// </summary>
        /// <param name="newUserAction"></param>
        /// <returns></returns>
        private bool InitiateUserAction(UserAction newUserAction)
        {
            bool result = false;

            ITransaction xaction = null;

            SimulationManager.eVerbs currentOperation;
            UserAction oldUserAction;

            lock (stateLock_)   // make a change to the state so do this under a lock
            {
                currentOperation = operation_;
                oldUserAction = currentUserAction_;
                // Only one user action at a time: a start is accepted only from None with Stop, so
                // a second Start while busy returns false.
                if (oldUserAction == UserAction.None
                    && currentOperation == eVerbs.Stop)
                {
                    currentUserAction_ = newUserAction;
                    operation_ = eVerbs.Go;
                    // NextTransaction is asked under the lock with the new action and Go already
                    // set, so Idle answers for this action; a null answer means the action is not
                    // one Idle starts.
                    xaction = NextTransaction();
                    if (xaction != null)
                    {
                        // Captures the accepted action and operation for the log line written
                        // after the lock is released.
                        oldUserAction = currentUserAction_;
                        currentOperation = operation_;
                        result = true;
                    }
                    else
                    {
                        // Reset to the original state
                        currentUserAction_ = oldUserAction;
                        // Restores both fields so a refused action leaves the manager at None and
                        // Stop, ready for the next InitiateUserAction.
                        operation_ = currentOperation;
                    }
                }
            }

            if (result)
            {
                logger_.DebugFormat("Initiating {0} current operation {1}).",
                    oldUserAction.ToString(),
                    currentOperation.ToString());
                // The transaction runs outside the lock, because it may call back into ChangeState
                // or NextTransaction, which take the same lock.
                xMgr_.Run(xaction);
            }
            else
            {
                logger_.DebugFormat("Unable to start {0} - BUSY ({1} operation {2}).",
                    newUserAction.ToString(),
                    oldUserAction.ToString(),
                    currentOperation.ToString());
            }

            return result;
        }

        /// <summary>
        /// Changes the current operation that is performed by the statemachine.
        /// 
        /// Go means a normal run through the state machine
        /// Skip means to stop the ZalveLia emulation and return to the Idle state
        /// Stop means to exit the RunStateMachine loop because of user request
        /// Restart means to restart the emulation because of a change in user input in ISHM
        /// No change of state occurs in this call - that will happen in the changeState method.
        /// </summary>
        /// <param name="newOperation"></param>
        public void ChangeOperation(eVerbs newOperation)
        {
            logger_.DebugFormat("Change operation from {0} to {1}",
                StateMachineOperation.ToString(),
                newOperation.ToString());

            lock (stateLock_)   // make a change to the state so do this under a lock
            {
                operation_ = newOperation;
            }
        }

        /// <summary>
        /// Changes to a new operational state.  The next transaction that was performed comes from the old state,
        /// and the next transaction will come from the new state.  
        /// 
        /// If the previous state is InProgress and the new state is not, then the InProgressChanged event is sent.
        /// </summary>
        /// <returns>True if the change occurred</returns>
        public bool ChangeState()
        {
            UserAction newUserAction;   // needed for logging statements
            IState	oldState;           // needed to compare to new state to determine whether or not to notify listeners
            IState	nextState;          // needed for logging statements, and to check whether or not this IState is still participating

            string message;             // generated once for all messsage statements
            bool stateChanged;          // stored because testing whether or not the IStates are the same is expensive
            bool shouldFireEvent;       // use to determine whether or not to fire InProgress event

            lock (stateLock_)
            {
                newUserAction = currentUserAction_;
                oldState = state_;
                // The state's NextState reads CurrentUserAction and StateMachineOperation, which
                // take stateLock_ again; this works because Monitor locks are reentrant on the
                // same thread.
                state_ = oldState.NextState();  // execute the state transition mechanism
                nextState = state_;
            }

            // State transition occurred if the old state is not equal to the next state (pointers are different)
            message = newUserAction.ToString();
            // States return themselves when nothing changes, so reference inequality is exactly "a
            // transition happened".
            stateChanged = !ReferenceEquals(nextState, oldState);
            if (stateChanged) // If the state has changed then log the change
            {
                logger_.DebugFormat("Change {0} state to {1} from {2}.",
                    message,
                    nextState.ToString(),
                    oldState.ToString());
            }
            else // The state transition did not happen
            {
                logger_.DebugFormat("Failed to change {0} state: {1}.",
                    message,
                    nextState.ToString());
            }

            shouldFireEvent = false;

            lock (stateLock_)
            {
                // Idle is reached by exact type, so a subclass of Idle would not count as idle
                // here.
                if (nextState.GetType() == typeof(Idle))
                {
                    // Restart passes through Idle for one step; setting Go makes the next
                    // ChangeState move straight back to ZalveLiaOperationUnderway while keeping the
                    // current user action.
                    if (operation_ == eVerbs.Restart)
                    {
                        // This time through incremented to idle, but next time should really be in ZalveLiaOperationUnderway state
                        logger_.DebugFormat("{0} operation restarting.", message);
                        operation_ = eVerbs.Go;
                    }
                    else
                    {
                        // Only a real arrival at Idle clears the action; staying in Idle leaves
                        // operation and action untouched, yet the event still fires.
                        if (stateChanged)
                        {
                            logger_.DebugFormat("{0} operation stopped.", message);
                            operation_ = eVerbs.Stop;
                            currentUserAction_ = UserAction.None;
                        }
                        // Listeners are told on every pass that ends in Idle without Restart,
                        // including passes where Idle did not change, so they may see repeated
                        // notifications.
                        shouldFireEvent = true;
                    }
                }
                else if (stateChanged && oldState.GetType() == typeof(Idle))
                {
                    shouldFireEvent = true;
                }
            }

            // The event is raised after the lock is released so handlers can call back into the
            // manager without holding stateLock_.
            if (shouldFireEvent)
            {
                logger_.Debug("Firing InProgressChanged event.");
                OnInProgressChanged(new EventArgs());
            }

            return stateChanged;
        }

        public ITransaction NextTransaction()
        {
            ITransaction xaction;

            lock (stateLock_)   // the next transaction changes the state of the object, so do this under a lock
            {
                xaction = state_.NextTransaction();
            }

            return xaction;
        }

        /// <summary>
        /// Clears the coordination flags when the manager is not in the Idle state.  This might happen because
        /// the build was cancelled or because the yield has occurred in ZalveLia.
        /// </summary>
        public void CauseJumpToIdle()
        {
            Type oldStateType;

            lock (stateLock_)   // the next transaction changes the state of the object, so do this under a lock
            {
                oldStateType = state_.GetType();
                if (oldStateType != typeof(Idle))
                {
                    logger_.Debug("Returning to Idle");
                    // Reset clears only the flags, stored transaction and userOk_; state_ itself
                    // is not moved to Idle here.
                    Reset();
                }
            }
        }

        /// <summary>
        /// Stores the transaction for later use. Used to store the CompleteOperation transaction.
        /// </summary>
        /// <param name="xaction">The transaction to store</param>
        public void PushTransaction(ITransaction xaction)
        {
            lock (stateLock_)   // if additional transactions are later supported then the stack should be implemented as a list with a lock
            {
                logger_.DebugFormat("Push {0} transaction {1}.",
                    currentUserAction_.ToString(),
                    (xaction != null) ? xaction.ToString() : string.Empty);
                // Holds a single slot: a second push replaces the first, and pushing null clears
                // it.
                xaction_ = xaction;
            }
        }

        /// <summary>
        /// Gets the next transaction stored by a call to PushTransaction.
        /// </summary>
        /// <returns>The transaction object.</returns>
        public ITransaction PopTransaction()
        {
            ITransaction xaction;

            lock (stateLock_)
            {
                logger_.DebugFormat("Pop {0} transaction {1}.",
                    currentUserAction_.ToString(),
                    (xaction_ != null) ? xaction_.ToString() : string.Empty);
                // Popping does not clear the slot, so repeated pops return the same transaction
                // until Reset or another push.
                xaction = xaction_;
            }

            return xaction;
        }

        /// <summary>
        /// Sets the shared flag that tells the ZalveLia solution to stop executing ZalveLia one time around tasks and return to the yield point
        /// in order it update the variable values and other information, and potentially end the Emulation.
        /// </summary>
        public void SetYieldToZalveLia()
        {
            lock (stateLock_)   // called by emulator on polling thread, so lock
            {
                yieldToZalveLia_ = true;
            }
        }

        /// <summary>
        /// Sets the shared flag that tells the ZalveLia solution that the operation has completed 
        /// and the simulation needs to notify it that the simulation is ending.
        /// </summary>
        public void SetYieldOperationComplete()
        {
            lock (stateLock_)   // lock because these will be set on the polling thround until this object is stopped
            {
                yieldOperationCompleted_ = true;
            }
        }

        /// <summary>
        /// Clears the flags and the stored transaction used to coordinate the state machine.
        /// </summary>
        public void Reset()
        {
            lock (stateLock_)
            {
                yieldToZalveLia_ = false;
                yieldOperationCompleted_ = false;
                xaction_ = null;
                userOk_ = false;
            }
        }

        /// <summary>
        /// Finishes the current user action once the simulation has yielded to ZalveLia, by stopping
        /// the operation and running the stored transaction.
        /// </summary>
        /// <param name="terminate">Whether the user action is being terminated; only logged.</param>
        private bool FinishOrTerminateOperationAfterYielding(bool terminate)
        {
            string userAction = CurrentUserAction.ToString();
            logger_.DebugFormat("Finish {0} called with terminate = {1}.",
                userAction,
                terminate.ToString());

            eVerbs localOp;
            IState localState;
            bool finishedRun;
            bool operationComplete;
            ITransaction xaction;

            lock (stateLock_)
            {
                localOp = operation_;
                localState = state_;

                // Finishing while ZalveLia has yielded but not yet completed marks the operation
                // complete here, so the check below succeeds in that case.
                if (localOp == eVerbs.Go
                    && yieldToZalveLia_
                    && !yieldOperationCompleted_)
                {
                    yieldOperationCompleted_ = true;
                }

                finishedRun = yieldToZalveLia_;
                operationComplete = yieldOperationCompleted_;
            }

            // Finishing only acts under Go after a yield; under Skip, Stop or Restart the call is
            // refused and returns false.
            if (localOp == eVerbs.Go)
            {
                if (finishedRun)
                {
                    if (operationComplete)
                    {
                        logger_.DebugFormat("Finish {0} - the controller went offline - cancel the user action.",
                            userAction);
                        // Stop is set before running the stored transaction so state transitions
                        // it triggers see the stopped operation.
                        ChangeOperation(eVerbs.Stop);
                        xaction = PopTransaction();
                        // The popped transaction may be null if nothing was pushed; it is passed
                        // to Run as it is.
                        xMgr_.Run(xaction);
                        return true;
                    }
                }
                logger_.DebugFormat("Unable to finish {0} - current state is {1}.",
                    userAction,
                    localState.GetType().ToString());
            }
            else
            {
                logger_.DebugFormat("Unable to finish {0} - busy (current operation {1}).",
                    userAction,
                    localOp.ToString());
            }

            return false;
        }

        public enum eVerbs { Go, Skip, Stop, Restart };

        private bool yieldToZalveLia_;           // flag that manages coordination between simulation and ZalveLia
        private bool yieldOperationCompleted_;  // flag that manages coordination between simulation and ZalveLia
        public SimulationManager.eVerbs operation_;   // indicates the current operation - normal processing is eVerbs.Go, no skip time        
    }
}
