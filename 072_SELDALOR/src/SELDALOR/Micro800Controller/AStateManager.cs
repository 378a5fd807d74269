using System.Threading;
using System.Reflection;

using SELDALOR.TransactionManager;
using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;


namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Manager of device states based on processed transactions.
    /// </summary>
    public abstract class AStateManager
    {
        /// <summary>
        /// Lock object controlling access to current state value.
        /// </summary>
        protected object stateLock_;

        /// <summary>
        /// State of the manager.
        /// </summary>
        protected TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction currentUserAction_;

        /// <summary>
        /// State object related to current user action.
        /// </summary>
        protected IState state_;

        /// <summary>
        /// Last dispatched transaction.
        /// </summary>
        protected ITransaction xaction_;

        /// <summary>
        /// Value controlling the running of subsequent transactions.
        /// </summary>
        protected bool userOk_;

        /// <summary>
        /// Transaction Manager.
        /// </summary>
        protected SELDALOR.TransactionManager.TransactionManager xMgr_;

        /// <summary>
        /// A property representing the current state of the controller.
        /// </summary>
        public TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction CurrentUserAction
        {
            // Reads under stateLock_ so callers on other threads see a consistent value.
            get
            {
                TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction userAction;

                lock (this.stateLock_)
                {
                    userAction = currentUserAction_;
                }

                return userAction;
            }
        }

        /// <summary>
        /// A property representing if an operation is in progress.
        /// </summary>
        public bool InProgress
        {
            // Reads state_ under the lock; state_ must be set before this is read.
            get
            {
                bool inProgress;

                lock (this.stateLock_)
                {
                    inProgress = state_.InProgress;
                }

                return inProgress;
            }
        }

        /// <summary>
        /// Gets the user action in progress.
        /// </summary>
        public TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction InProgressUserAction
        {
            // Returns the same field as CurrentUserAction, under the same lock.
            get
            {
                TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.UserAction retval;

                lock (this.stateLock_)
                {
                    retval = currentUserAction_;
                }

                return retval;
            }
        }

        /// <summary>
        /// Continuation condition for transactions.
        /// </summary>
        public bool UserOk
        {
            // Read under the lock because it decides whether later transactions continue.
            get
            {
                bool ok;

                lock (this.stateLock_)
                {
                    ok = userOk_;
                }

                return ok;
            }
        }

        /// <summary>
        /// Not guarded by stateLock_, unlike the properties above.
        /// </summary>
        public ConnectedController Controller { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected AStateManager()
        {
        }

        /// <summary>
        /// Logger
        /// </summary>
        public static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
