using RC = SELDALOR.Micro800.Globalization.PresentationAndUIRes;
using ZalveLia.ZalveLia5.Internal.Control;
using SELDALOR.Micro800Controller;
using CCWUtilities = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    //
    // Summary:
    //     TransactionBase class represents an action on a single controller. 
    public class TransactionBase : SELDALOR.TransactionManager.ITransaction
    {
        /// <summary>
        /// Created per transaction for derived classes to lock on.
        /// </summary>
        protected object _syncroObj;

        //
        // Summary:
        //     Transaction constructor.
        //
        // Parameters:
        //   stateMgr:
        //     The stateMgr of the transaction.
        protected TransactionBase(IStateMgr stateMgr)
        {
            // Manager must be set, because UserActionName and Next dereference it without checks.
            if (stateMgr == null)
            {
                throw new System.ArgumentNullException();
            }
            Manager = stateMgr;
            _syncroObj = new object();
        }

        //
        // Summary:
        //     Gets the Rmc state machine.
        //
        // Returns:
        //     The Rmc state machine.
        protected RmcStateMgr RmcStateManager
        {
            // This is an "as" cast, so it is null when Manager is not an RmcStateMgr, and IsOnline
            // then throws.
            get
            {
                return Manager as RmcStateMgr;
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
        //     Gets the current controller.
        protected virtual ConnectedController ConnectedController
        {
            // Always returns the process-wide controller singleton. It is virtual so that derived
            // types can substitute another controller.
            get
            {
                return ConnectedController.Instance;
            }
        }

        //
        // Summary:
        //     Gets the previous compiled image info.
        // Value:
        //     The image info of the previous compiled target, or null if out-of-date.
        protected virtual IIsa5ResourceImageInfo PreviousImageInfo
        {
            // May be null when the previous build is out of date, so callers must check before
            // using it.
            get { return CCWUtilities.AcfUtil.GetPreviousCompiledImageInfo(); }
        }

        //
        // Summary:
        //     Gets the newest compiled image info.
        // Value:
        //     The image info of the compiled target, or null if out-of-date.
        protected virtual IIsa5ResourceImageInfo CompiledImageInfo
        {
            // May be null when the build is out of date.
            get { return CCWUtilities.AcfUtil.GetCompiledImageInfo(); }
        }

        //
        // Summary:
        //     Gets image info of the logic.
        protected virtual IIsa5ResourceImageInfo RunningImageInfo
        {
            // This reads the singleton directly rather than the virtual ConnectedController
            // property, so an override of that property does not affect this value.
            get { return ConnectedController.Instance.RunningImageInfo; }
        }


        #region ITransaction Implementation

        //
        // Summary:
        //     Gets wether the user has cancelled the current transaction.
        public bool UserCancelled { get; protected set; }

        //
        // Summary:
        //    Gets the manager of the transaction.
        public IStateMgr Manager { get; private set; }

        //
        // Summary:
        //     Gets the user action name string. This is used for
        // logs and messages.
        public string UserActionName
        {
            get
            {
                // Actions that are not listed, for example ConnectedDebug, map to an empty string.
                // Messages built from this value then have no action name.
                switch (Manager.CurrentUserAction)
                {
                    case UserAction.EnterRmc :
                        return RC.RmcActionNameEnterRmc;
                    case UserAction.QuitRmc :
                        return RC.RmcActionNameQuitRmc;
                    case UserAction.EnterTestLogic :
                        return RC.RmcActionNameTestLogicChanges;
                    case UserAction.QuitTestLogic :
                        return RC.RmcActionNameQuitTest;
                    case UserAction.RevertLogic :
                        return RC.RmcActionNameRevertChanges;
                    default :
                        return string.Empty;
                }
            }
        }

        //
        // Summary:
        //     Gets the user action name string, May be used for logging, Messageboxes etc.
        public string UserActionNameToLog { get; private set; }

        //
        // Summary:
        //     Determines whether the operation succeeded.
        public bool Succeeded { get; protected set; }

        //
        // Summary:
        //     Check the precondition of the transaction.
        //
        // Returns:
        //     True if check succeeded, false if not.
        public virtual bool CheckPreconditions()
        {
            return true;
        }

        //
        // Summary:
        //     Take the action to recover.
        public virtual void TakeCorrectiveAction()
        {
        }

        //
        // Summary:
        //     Execute one transaction.
        public virtual void Execute()
        {
            // Success reflects only whether the manager accepted the state change. Derived
            // transactions override this to do their real work first.
            Succeeded = Manager.ChangeState();
        }

        //
        // Summary:
        //     Check the post condition of transaction.
        //
        // Returns:
        //     True if check succeeded, false if not.
        public virtual bool CheckPostconditions()
        {
            // Defaults to Execute's outcome, so a transaction that never executed reports failure.
            return Succeeded;
        }

        //
        // Summary:
        //     Handle the failure state.
        public virtual void HandleFailureStates()
        {
        }

        //
        // Summary:
        //     Move to the next transaction.
        //
        // Returns:
        //     The next transaction.
        public virtual SELDALOR.TransactionManager.ITransaction Next()
        {
            // Chaining is delegated to the manager, so the next transaction depends on the state
            // that ChangeState just produced.
            return Manager.NextTransaction();
        }

        #endregion
    }
}
