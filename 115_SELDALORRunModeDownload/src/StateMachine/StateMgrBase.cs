/*
 * Base state machine manager. It keeps the current state, the user action and the operation verb
 * under one lock, and runs transactions through a TransactionManager. InitiateUserAction starts an
 * action only when the machine is idle and stopped, and it rolls back if the current state offers
 * no transaction. Transactions advance the machine by calling ChangeState, steer it with
 * ChangeOperation, and can park themselves with SuspendTransaction for ResumeTransaction.
 * InProgressChanged fires when the machine leaves idle, or returns to idle and stops.
 */
using System;
using System.Reflection;
using SELDALOR.Logger;
using SELDALOR.RunModeDownload.StateMachine.State;
using SELDALOR.TransactionManager;

namespace SELDALOR.RunModeDownload.StateMachine
{
    public class StateMgrBase : IStateMgr
    {
        private TransactionManager.TransactionManager _xMgr;
        private static CCWLogger logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Guards _state, _operation and _currentUserAction together, so readers see a consistent
        /// pair.
        /// </summary>
        protected object _stateLock;
        protected UserAction _currentUserAction;
        protected IState _state;
        protected EVerbs _operation;
        /// <summary>
        /// Holds the transaction stored by SuspendTransaction, so that ResumeTransaction can run it
        /// again.
        /// </summary>
        protected ITransaction _xaction;

        protected StateMgrBase()
        {
            _xMgr = new TransactionManager.TransactionManager();
            // The machine starts in IdleState with Stop, which is the operation value the
            // InitiateUserAction guard checks for.
            _operation = EVerbs.Stop;
            _stateLock = new object();
            _state = new IdleState(this);
        }
        protected virtual void Run(ITransaction trans)
        {
            if (_xMgr == null) return;
            _xMgr.Run(trans);
        }
        public virtual CCWLogger Logger
        {
            get { return logger; }
        }
        public virtual bool InProgress
        {
            get
            {
                bool inProgress = false;

                lock (_stateLock)
                {
                    inProgress = _state.InProgress;
                }

                return inProgress;
            }
        }
        public virtual EVerbs StateMachineOperation
        {
            get
            {
                EVerbs op;

                lock (_stateLock)
                {
                    op = _operation;
                }

                return op;
            }
        }
        public virtual UserAction CurrentUserAction
        {
            get
            {
                UserAction user;

                lock (_stateLock)
                {
                    user = _currentUserAction;
                }

                return user;
            }
        }
        public virtual string UserActionAsCaption
        {
            get
            {
                return _currentUserAction.ToString();
            }
        }
        public virtual string UserActionAsName
        {
            get
            {
                return _currentUserAction.ToString();
            }
        }
        public event EventHandler InProgressChanged;

        /// <summary>
        /// Under the lock, the new action and Go are set tentatively and the current state is asked
        /// for a transaction. If it returns null, the old action and operation are restored and
        /// false is returned. For example, QuitRmc asked of RemoteModeState gets null, so it is
        /// rejected and the previous values come back.
        /// </summary>
        public virtual bool InitiateUserAction(UserAction newUserAction)
        {
            EVerbs opCurr;
            ITransaction xaction = null;
            UserAction userCurr;
            bool initiated = false;

            lock (_stateLock)
            {
                opCurr = _operation;
                userCurr = _currentUserAction;
                // Any action already running, or an operation other than Stop, makes the call
                // return false as busy.
                if (userCurr == UserAction.Idle && opCurr == EVerbs.Stop)
                {
                    _currentUserAction = newUserAction;
                    _operation = EVerbs.Go;
                    xaction = NextTransaction();
                    if (xaction != null)
                    {
                        // These are refreshed only so that the log line below shows the values now
                        // in force.
                        userCurr = _currentUserAction;
                        opCurr = _operation;
                        initiated = true;
                    }
                    else
                    {
                        _currentUserAction = userCurr;
                        _operation = opCurr;
                    }
                }
            }

            if (initiated)
            {
                this.Logger.DebugFormat("Initiating {0} current operation is {1}.", userCurr.ToString(), opCurr.ToString());
                // Run is called after the lock is released, so other threads reading the state are
                // not held up while the transaction executes.
                Run(xaction);
            }
            else
            {
                this.Logger.DebugFormat("Unable to start {0} - BUSY ({1} operation is {2}).", newUserAction.ToString(), userCurr.ToString(), opCurr.ToString());
            }

            return initiated;
        }
        public virtual void ChangeOperation(EVerbs newOperation)
        {
            this.Logger.DebugFormat("Change operation from {0} to {1}", StateMachineOperation.ToString(), newOperation.ToString());
            lock (_stateLock)
            {
                _operation = newOperation;
            }
        }
        /// <summary>
        /// Asks the current state for its successor under the lock, then treats a different object
        /// as a change, since states return this to stay put. Landing in IdleState either restarts
        /// the action, when the operation is Restart, or clears the action and stops.
        /// </summary>
        public virtual bool ChangeState()
        {
            String userActionAsName;
            UserAction userCurr;
            IState stateCurr;
            IState statePrev;
            bool updated, fireEvent = false;

            lock (_stateLock)
            {
                userCurr = _currentUserAction;
                statePrev = _state;
                _state = statePrev.NextState();
                stateCurr = _state;
            }

            userActionAsName = userCurr.ToString();
            updated = (stateCurr != statePrev);

            if (updated)
            {
                this.Logger.DebugFormat("Change {0} state to {1} from {2}.", userActionAsName, stateCurr.ToString(), statePrev.ToString());
            }
            else
            {
                this.Logger.DebugFormat("Failed to change {0} state: {1}.", userActionAsName, stateCurr.ToString());
            }

            // On Restart the action is kept and the operation is set to Go, so the same action can
            // be driven again from idle, and no event fires.
            if (stateCurr.GetType() == typeof(IdleState))
            {
                lock (_stateLock)
                {
                    if (_operation == EVerbs.Restart)
                    {
                        this.Logger.DebugFormat("{0} user action restarting.", userActionAsName);
                        _operation = EVerbs.Go;
                    }
                    else
                    {
                        this.Logger.DebugFormat("{0} user action stopped.", userActionAsName);
                        _operation = EVerbs.Stop;
                        _currentUserAction = UserAction.Idle;
                        // The event fires only if the machine actually moved into idle, not when
                        // it was already there.
                        fireEvent = updated;
                    }
                }
            }
            else if (updated && (statePrev.GetType() == typeof(IdleState)))
            {
                fireEvent = true;
            }

            if (fireEvent)
            {
                this.Logger.Debug("Firing InProgressChanged event.");
                // Copying to a local means a handler removed after the null check is still safe to
                // call.
                EventHandler handler = InProgressChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }

            return (updated);
        }
        public virtual ITransaction NextTransaction()
        {
            ITransaction xaction;

            lock (_stateLock)
            {
                xaction = _state.NextTransaction();
            }

            return (xaction);
        }
        /// <summary>
        /// Returns to the idle and stopped pair that the InitiateUserAction guard needs.
        /// </summary>
        public virtual void Reset()
        {
            _currentUserAction = UserAction.Idle;
            ChangeOperation(EVerbs.Stop);
        }
        /// <summary>
        /// Only the most recent non-null transaction is kept, and a null argument leaves the stored
        /// one unchanged.
        /// </summary>
        public void SuspendTransaction(ITransaction xaction)
        {
            if (xaction == null) return;
            lock (_stateLock)
            {
                logger.DebugFormat("Suspend {0} transaction {1}.", _currentUserAction.ToString(), xaction.ToString());
                _xaction = xaction;
            }
        }
        /// <summary>
        /// The operation is read before stop is applied. With stop true and a prior Go, the
        /// suspended transaction still runs, now seeing Stop as the operation. The stored
        /// transaction is not cleared after resuming.
        /// </summary>
        public bool ResumeTransaction(bool stop)
        {
            this.Logger.DebugFormat("Resume transaction {0} .", CurrentUserAction.ToString());
            EVerbs op;
            ITransaction xaction;

            lock (_stateLock)
            {
                op = _operation;
                xaction = _xaction;
            }
            if (stop) ChangeOperation(EVerbs.Stop);
            if (xaction == null ||  op != EVerbs.Go)
            {
                return false;
            }
            else
            {
                Run(_xaction);
                return true;
            }
        }
        public bool IsTransactionSuspended(ITransaction transaction)
        {
            // This is identity comparison, so it is true only for the exact instance last passed
            // to SuspendTransaction.
            return(Object.ReferenceEquals(_xaction, transaction));
        }
    }
}
