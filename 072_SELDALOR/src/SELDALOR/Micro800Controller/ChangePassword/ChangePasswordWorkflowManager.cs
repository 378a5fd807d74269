// Description: State machine to control password workflows.

using System;
using System.Reflection;
using System.Threading;

using SELDALOR.Micro800.AuthenticationProtocol;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Logger;

namespace SELDALOR.Micro800Controller.ChangePassword
{
    /// <summary>
    /// Runs one password workflow at a time (set, change or clear) through three states, Idle,
    /// PreapprovedState and ChangePasswordAuthorizedState, and back to Idle. Each state chooses the
    /// next transaction to run and decides when to move on. It moves on only when the operation is
    /// Go and the manager's condition flags allow it. stateLock_ guards the current state,
    /// operation and user action.
    /// </summary>
    public class ChangePasswordWorkflowManager
    {
        // Provide the current action
        private Operation currentUserAction_;

        // Provide a finite state engine and supporting objects
        public eVerbs operation_;
        /// <summary>
        /// Created once per manager. It runs only the first transaction of a workflow, which
        /// InitiateUserAction hands to it after releasing the lock.
        /// </summary>
        private TransactionManager.TransactionManager xMgr_;
        /// <summary>
        /// Replaced only under stateLock_, by ChangeState or CauseJumpToIdle. A state that does not
        /// advance returns itself, so an unchanged reference means no transition happened.
        /// </summary>
        private IState state_;
        /// <summary>
        /// Monitor locks are re-entrant on the same thread. State objects can therefore read
        /// CurrentUserAction and StateMachineOperation, which take this lock again, while
        /// ChangeState or NextTransaction already holds it.
        /// </summary>
        private object stateLock_;
        private TransactionManager.ITransaction xaction_;

        public ConnectedController Controller { get; private set; }
        /// <summary>
        /// Gives the raw user action under the lock. It is 0 when no workflow is claimed. After a
        /// Restart back to Idle it keeps the old action, because Restart does not clear it.
        /// </summary>
        public Operation CurrentUserAction
        {
            get
            {
                bool lockTaken = false;
                Operation ret;
                try
                {
                    Monitor.Enter(stateLock_, ref lockTaken);
                    ret = this.currentUserAction_;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(stateLock_);
                    }
                }
                return (ret);
            }
        }

        /// <summary>
        /// Gives the current verb under the lock. Every state advances and produces transactions
        /// only while this is Go, so Stop, Skip or Restart leaves a state where it is.
        /// </summary>
        public eVerbs StateMachineOperation
        {
            get
            {
                bool lockTaken = false;
                eVerbs ret;
                try
                {
                    Monitor.Enter(stateLock_, ref lockTaken);
                    ret = this.operation_;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(stateLock_);
                    }
                }
                return (ret);
            }
        }

        // Transitions to preapproved state depend on this condition becoming true
        public bool Preapproved { get; internal set; }

        // Transitions to completed state depend on this condition becoming true
        public bool Completed { get; internal set; }

        // Transitions to acknowledgement state depend on this condition becoming true
        public bool Acknowledged { get; internal set; }

        // Password verifying step to complete this condition
        public bool IXLUpdated { get; internal set; }

        // Password Verified by hardware to complete this condition
        public bool IXLVerified { get; internal set; }

        // Logger for capturing logging output.
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
 
        /// <summary>
        /// stateLock_ must exist before any locking getter is called. The workflow starts in Idle
        /// with Stop and no user action, which is exactly what InitiateUserAction requires before
        /// it will accept a new action.
        /// </summary>
        public ChangePasswordWorkflowManager(ConnectedController controller)
        {
            this.Controller = controller;

            this.xMgr_ = new TransactionManager.TransactionManager();

            this.operation_ = eVerbs.Stop;
            this.stateLock_ = new object();
            this.state_ = new Idle(this);

            this.ResetInternal();
        }

        /// <summary>
        /// Delegates to the current state. Idle reports false, and both PreapprovedState and
        /// ChangePasswordAuthorizedState report true.
        /// </summary>
        public bool InProgress
        {
            get
            {
                bool lockTaken = false;
                bool ret;
                try
                {
                    Monitor.Enter(this.stateLock_, ref lockTaken);
                    ret = this.state_.InProgress;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.stateLock_);
                    }
                }
                return (ret);
            }
        }

        /// <summary>
        /// ChangeState raises this outside the lock in two cases. One is a real transition out of
        /// Idle. The other is a real transition into Idle that is not a Restart. CauseJumpToIdle
        /// never raises it.
        /// </summary>
        public event EventHandler InProgressChanged;

        protected virtual void OnInProgressChanged(EventArgs e)
        {
            // Copy the value at InProgressChanged to a local variable 
            // to guard against "test of evaluated - then - execute" race 
            // condition when multiple threads are accessing the collection 
            // of subscriber delegates.
            EventHandler inProgressChanged = this.InProgressChanged;

            // Use local "cached" copy of event subscriber collection.
            if (inProgressChanged != null)
            {
                // Broadcast event notification to each subscriber.
                inProgressChanged(this, e);
            }
        }


        public Operation InProgressUserAction
        {
            get
            {
                bool lockTaken = false;
                Operation ret;
                try
                {
                    Monitor.Enter(this.stateLock_, ref lockTaken);
                    // Returns 0 outside an in-progress state.
                    ret = this.state_.InProgress ? this.currentUserAction_ : 0;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.stateLock_);
                    }
                }
                return (ret);
            }
        }

        /// <summary>
        /// Claims the manager for newUserAction only if no action is set and the verb is Stop.
        /// Under the lock it asks the Idle state for its first transaction. For SET_PASSWORD with
        /// Go, Idle returns a ChangePasswordPreapproval. If no transaction comes back, the claim is
        /// rolled back. On success the transaction runs after the lock is released and true is
        /// returned. Otherwise the method logs BUSY with the values it found and returns false.
        /// </summary>
        private bool InitiateUserAction(Operation newUserAction)
        {
            eVerbs oldOperation = eVerbs.Go;
            Operation oldUserAction = 0;
            TransactionManager.ITransaction xct = null;
            bool ret = false;

            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.stateLock_, ref lockTaken);

                oldOperation = this.operation_;

                oldUserAction = this.currentUserAction_;

                // Both checks are needed. After a Restart returns to Idle the action is still set,
                // and any verb other than Stop also means a workflow owns the manager.
                if ((oldUserAction == 0) &&
                    (oldOperation == eVerbs.Stop))
                {
                    // Stop mode indicates no workflow in progress so can proceed.
                    this.currentUserAction_ = newUserAction;
                    this.operation_ = eVerbs.Go;

                    // This calls the public NextTransaction, which takes stateLock_ again. That
                    // works because the lock is re-entrant.
                    xct = this.NextTransaction();
                    if (xct != null)
                    {
                        // The old values are overwritten with the new ones only so that the
                        // success log names the action just started and its Go verb.
                        oldUserAction = this.currentUserAction_;
                        oldOperation = this.operation_;

                        ret = true;
                    }
                    else
                    {
                        // Rolls back to the values read above, which inside this branch are always
                        // 0 and Stop, so the manager stays free for a later start.
                        this.currentUserAction_ = oldUserAction;
                        this.operation_ = oldOperation;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.stateLock_);
                }
            }

            // Run is called outside the lock. Code it reaches can then call back into ChangeState
            // or NextTransaction without holding stateLock_ through the transaction.
            if (ret)
            {
                logger_.DebugFormat("Initiating {0} current operation is {1}.", oldUserAction.ToString(), oldOperation.ToString());

                this.xMgr_.Run(xct);
            }
            else
            {
                logger_.DebugFormat("Unable to start {0} - BUSY ({1} operation is {2}).",
                    newUserAction.ToString(), oldUserAction.ToString(), oldOperation.ToString());
            }

            return (ret);
        }

        /// <summary>
        /// Forces a return to Idle from any other state. It clears the verb to Stop, the user
        /// action to 0, and every condition flag. If the manager is already in Idle, nothing
        /// changes, including a user action left by a Restart.
        /// </summary>
        public void CauseJumpToIdle()
        {
            Type stateInst;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.stateLock_, ref lockTaken);

                stateInst = this.state_.GetType();

                // The state, operation, user action and workflow flags are all reset.
                if (stateInst != typeof(Idle))
                {
                    ChangePasswordWorkflowManager.logger_.Debug("Returning to Idle");
                    this.state_ = new Idle(this);
                    this.operation_ = eVerbs.Stop;
                    this.currentUserAction_ = 0;
                    // Reset takes stateLock_ again while this method holds it. That is allowed
                    // because Monitor is re-entrant.
                    this.Reset();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.stateLock_);
                }
            }

            return;

        }

        /// <summary>
        /// Sets the verb with no check on the current state. Restart is acted on only when
        /// ChangeState reaches Idle. The "from" value in the log is read under a separate lock
        /// acquisition before the assignment.
        /// </summary>
        public void ChangeOperation(eVerbs newOperation)
        {
            ChangePasswordWorkflowManager.logger_.DebugFormat(
                "Change operation from {0} to {1}",
                this.StateMachineOperation.ToString(), newOperation.ToString());

            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.stateLock_, ref lockTaken);

                this.operation_ = newOperation;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.stateLock_);
                }
            }
        }

        /// <summary>
        /// Asks the current state for its successor under the lock and returns true only if the
        /// state object changed. Logging and event firing happen outside the lock. Example: in Idle
        /// with CHANGE_PASSWORD, Go and Preapproved true, the state becomes PreapprovedState, the
        /// result is true and InProgressChanged fires.
        /// </summary>
        public bool ChangeState()
        {
            bool lockTaken = false;
            Operation op;
            IState oldState, newState;
            bool ret, inProgressCondChanged;

            try
            {
                Monitor.Enter(this.stateLock_, ref lockTaken);

                op = this.currentUserAction_;

                oldState = this.state_;

                // NextState reads Manager.CurrentUserAction and StateMachineOperation, re-entering
                // the lock already held here.
                this.state_ = this.state_.NextState();

                newState = this.state_;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.stateLock_);
                }
            }

            string userActionToLog = op.ToString();

            // This is a reference comparison. It works because every state returns this when its
            // conditions are not met, and a new instance when they are.
            ret = (newState != oldState);

            if (ret)
            {
                logger_.DebugFormat("Change {0} state to {1} from {2}.",
                    userActionToLog, newState.ToString(), oldState.ToString());
            }
            else
            {
                logger_.DebugFormat("Failed to change {0} state: {1}.", userActionToLog, newState.ToString());
            }

            inProgressCondChanged = false;

            // This block also runs when the state stays Idle without a transition. The verb and
            // action are then cleared to Stop and 0 as well, but with ret false no event fires.
            if (newState.GetType() == typeof(Idle))
            {
                lockTaken = false;
                try
                {
                    Monitor.Enter(this.stateLock_, ref lockTaken);
                    // Restart keeps the user action and switches the verb back to Go. The flags
                    // are cleared so the same workflow can run again from Idle once Preapproved
                    // becomes true, and no InProgressChanged is raised.
                    if (this.operation_ == eVerbs.Restart)
                    {
                        logger_.DebugFormat("{0} user action restarting.", userActionToLog);

                        this.operation_ = eVerbs.Go;

                        this.ResetInternal();
                    }
                    else
                    {
                        // Transition to idle state indicates the end of workflow
                        // - reset remaining properties

                        logger_.DebugFormat("{0} user action stopped.", userActionToLog);

                        this.operation_ = eVerbs.Stop;

                        this.currentUserAction_ = 0;

                        // The event fires only if this call actually moved into Idle, not when
                        // Idle merely stayed Idle.
                        inProgressCondChanged = ret;

                        this.ResetInternal();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.stateLock_);
                    }
                }
            }
            else if (ret && (oldState.GetType() == typeof(Idle)))
            {
                // A real move out of Idle means the workflow has just become in progress.
                inProgressCondChanged = true;
            }

            if (inProgressCondChanged)
            {
                logger_.Debug("Firing InProgressChanged event.");

                // Fired after every lock has been released, so handlers may call back into the
                // manager.
                OnInProgressChanged(new EventArgs());
            }

            return (ret);
        }

        /// <summary>
        /// Under the lock, asks the current state which transaction belongs to it. The state
        /// returns null unless the verb is Go and the action is SET_PASSWORD, CHANGE_PASSWORD or
        /// CLEAR_PASSWORD.
        /// </summary>
        public TransactionManager.ITransaction NextTransaction()
        {
            bool lockTaken = false;
            TransactionManager.ITransaction ret;
            try
            {
                Monitor.Enter(this.stateLock_, ref lockTaken);
                ret = this.state_.NextTransaction();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.stateLock_);
                }
            }

            return (ret);
        }

        /// <summary>
        /// A locking wrapper for callers that do not already hold stateLock_.
        /// </summary>
        public void Reset()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.stateLock_, ref lockTaken);
                this.ResetInternal();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.stateLock_);
                }
            }
        }

        /// <summary>
        /// The caller must hold stateLock_ or be the constructor. This clears every condition flag
        /// but leaves state_, operation_ and currentUserAction_ as they are.
        /// </summary>
        private void ResetInternal()
        {
            xaction_ = null;
            Preapproved = false;
            Completed = false;
            Acknowledged = false;

            IXLUpdated = false;
            IXLVerified = false;

            logger_.DebugFormat("ResetInternal in state {0}.", currentUserAction_.ToString());
        }

        // Public changing password actions as Connected Controller object methods

        // Start the set password protocol operation
        public bool StartSetPassword()
        {
            Operation action = Operation.SET_PASSWORD;

            // Returns false without side effects when another workflow owns the manager.
            return InitiateUserAction(action);
        }

        // Start the change password protocol operation
        public bool StartChangePassword()
        {
            Operation action = Operation.CHANGE_PASSWORD;

            return InitiateUserAction(action);
        }

        // Start the restore password protocol operation
        public bool StartClearPassword()
        {
            Operation action = Operation.CLEAR_PASSWORD;

            return InitiateUserAction(action);
        }


        /// <summary>
        /// The resting state. It leaves only for PreapprovedState, once the action is one of the
        /// three password operations, the verb is Go and Preapproved is true.
        /// </summary>
        public class Idle : IState
        {
            public Idle(ChangePasswordWorkflowManager mgr)
            {
                this.Manager = mgr;
            }

            public Idle(IState prevState)
            {
                this.Manager = prevState.Manager;
            }

            public ChangePasswordWorkflowManager Manager { get; private set; }

            public bool InProgress { get { return (false); } }

            public IState NextState()
            {
                Operation action = this.Manager.CurrentUserAction;

                switch (action)
                {
                    case Operation.SET_PASSWORD:
                    case Operation.CHANGE_PASSWORD:
                    case Operation.CLEAR_PASSWORD:
                        eVerbs currOp = this.Manager.StateMachineOperation;

                        // The other condition flags are not read here. Only Preapproved gates the
                        // first step.
                        if ((currOp == eVerbs.Go) && (this.Manager.Preapproved))
                        {
                            return (new PreapprovedState(this));
                        }
                        break;

                    default:
                        break;
                }

                return (this);
            }

            /// <summary>
            /// Supplies the preapproval transaction. InitiateUserAction runs it to start a
            /// workflow.
            /// </summary>
            public TransactionManager.ITransaction NextTransaction()
            {
                Operation action = this.Manager.CurrentUserAction;

                switch (action)
                {
                    case Operation.SET_PASSWORD:
                    case Operation.CHANGE_PASSWORD:
                    case Operation.CLEAR_PASSWORD:
                        eVerbs currOp = this.Manager.StateMachineOperation;

                        if (currOp == eVerbs.Go)
                        {
                            return (new ChangePasswordPreapproval(this.Manager));
                        }

                        break;

                    default:
                        break;
                }

                return (null);
            }
        }

        /// <summary>
        /// The first in-progress state. It waits for both Completed and IXLVerified before it moves
        /// on.
        /// </summary>
        public class PreapprovedState : IState
        {
            public PreapprovedState(ChangePasswordWorkflowManager mgr)
            {
                this.Manager = mgr;
            }

            public PreapprovedState(IState prevState)
            {
                this.Manager = prevState.Manager;
            }

            public ChangePasswordWorkflowManager Manager { get; private set; }

            public bool InProgress { get { return (true); } }

            public IState NextState()
            {
                Operation action = this.Manager.CurrentUserAction;

                switch (action)
                {
                    case Operation.SET_PASSWORD:
                    case Operation.CHANGE_PASSWORD:
                    case Operation.CLEAR_PASSWORD:
                        eVerbs currOp = this.Manager.StateMachineOperation;

                        // Both flags must be true together. Completed alone, or IXLVerified alone,
                        // keeps the state where it is.
                        if ((currOp == eVerbs.Go) && 
                            (this.Manager.Completed) &&
                            (this.Manager.IXLVerified))
                        {
                            return (new ChangePasswordAuthorizedState(this));
                        }
                        break;

                    default:
                        break;
                }

                return (this);
            }

            public TransactionManager.ITransaction NextTransaction()
            {
                Operation action = this.Manager.CurrentUserAction;

                switch (action)
                {
                    case Operation.SET_PASSWORD:
                    case Operation.CHANGE_PASSWORD:
                    case Operation.CLEAR_PASSWORD:
                        eVerbs currOp = this.Manager.StateMachineOperation;

                        if (currOp == eVerbs.Go)
                        {
                            return (new ChangePasswordAuthentication(this.Manager));
                        }

                        break;

                    default:
                        break;
                }

                return (null);
            }
        }

        /// <summary>
        /// The last in-progress state. Once Acknowledged is true it returns a new Idle, and
        /// ChangeState then resets the verb, the action and the flags.
        /// </summary>
        public class ChangePasswordAuthorizedState : IState
        {
            public ChangePasswordAuthorizedState(ChangePasswordWorkflowManager mgr)
            {
                this.Manager = mgr;
            }

            public ChangePasswordAuthorizedState(IState prevState)
            {
                this.Manager = prevState.Manager;
            }

            public ChangePasswordWorkflowManager Manager { get; private set; }

            public bool InProgress { get { return (true); } }

            public IState NextState()
            {
                Operation action = this.Manager.CurrentUserAction;

                switch (action)
                {
                    case Operation.SET_PASSWORD:
                    case Operation.CHANGE_PASSWORD:
                    case Operation.CLEAR_PASSWORD:
                        eVerbs currOp = this.Manager.StateMachineOperation;

                        if ((currOp == eVerbs.Go) &&
                            (this.Manager.Acknowledged))
                        {
                            // Going to Idle from here is what ends a workflow. ChangeState sees an
                            // Idle instance that differs from this state object.
                            return (new Idle(this));
                        }
                        break;

                    default:
                        break;
                }

                return (this);
            }

            public TransactionManager.ITransaction NextTransaction()
            {
                Operation action = this.Manager.CurrentUserAction;

                switch (action)
                {
                    case Operation.SET_PASSWORD:
                    case Operation.CHANGE_PASSWORD:
                    case Operation.CLEAR_PASSWORD:
                        eVerbs currOp = this.Manager.StateMachineOperation;

                        if (currOp == eVerbs.Go)
                        {
                            return (new ChangePasswordAcknowledgement(this.Manager));
                        }

                        break;

                    default:
                        break;
                }

                return (null);
            }
        }

        /// <summary>
        /// The contract each state follows. NextState returns this when it does not advance, and
        /// NextTransaction returns null when nothing should run.
        /// </summary>
        public interface IState
        {
            ChangePasswordWorkflowManager Manager { get; }

            bool InProgress { get; }

            IState NextState();

            TransactionManager.ITransaction NextTransaction();
        }

        /// <summary>
        /// Go is 0, so it is also the default value of the type. Of these verbs, ChangeState only
        /// acts on Restart, and the states only on Go.
        /// </summary>
        public enum eVerbs
        {
            Go = 0,
            Skip,
            Stop,
            Restart
        };
    }

}
