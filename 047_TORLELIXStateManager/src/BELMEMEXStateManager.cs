/*
 * Runs each user action (connect, download, upload, verify) as a state machine whose state,
 * operation verb and current action are shared fields guarded by one lock. A public action method
 * calls InitiateUserAction. That method accepts the action only while idle, switches the operation
 * to NONE and asks the current state for its first transaction, which the TransactionManager then
 * runs. Transactions advance the machine through ChangeState, which replaces the state with
 * whatever the current state's NextState returns. On a return to IdleState the action either
 * restarts (operation CANCEL) or ends and the manager resets. InProgressChanged fires when an
 * action leaves idle and when it finishes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using TORLELIX.CommonDialog;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using SELDALOR.TransactionManager;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ServicesProvider;
using TORLELIX.Utility;
using TORLELIX.Vsx.Globalization;

namespace TORLELIX.StateManager
{
  public class BELMEMEXStateManager
  {
    #region Private fields

    /// <summary>
    /// Shared by all instances and created on the first read of Logger.
    /// </summary>
    private static BELMEMEXLogger logger_;

    private TransactionManager xMgr_;
    /// <summary>
    /// Guards state_, operation_ and currentUserAction_, so a reader never sees them half-updated
    /// by another thread.
    /// </summary>
    private object stateLock_;
    /// <summary>
    /// Starts as IdleState and is replaced only inside GetNextState, under the lock.
    /// </summary>
    private IState state_;
    /// <summary>
    /// Set by InitiateUserAction and put back to None by ChangeState when an action ends in idle
    /// without CANCEL.
    /// </summary>
    private UserAction currentUserAction_;

    #endregion

    #region Private properties

    private static BELMEMEXLogger Logger
    {
      get
      {
        if (logger_ == null)
        {
          logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }
        return logger_;
      }
    }

	#endregion

	#region Public fields

		/// <summary>
		/// Written under stateLock_ by InitiateUserAction, ChangeOperation and ChangeState, and
		/// read by states through StateMachineOperation to pick their next state and transaction.
		/// IDLE means no action; NONE lets an action proceed.
		/// </summary>
		public StateMachineVerbs operation_;

	#endregion

	#region Constructor

    /// <summary>
    /// Operation IDLE plus IdleState is the only combination in which InitiateUserAction accepts a
    /// new action.
    /// </summary>
    public BELMEMEXStateManager(IOnlineSession session)
    {
      Session = session;

      xMgr_ = new TransactionManager();
      operation_ = StateMachineVerbs.IDLE;
      stateLock_ = new object();
      //We start here because we could have been called after an unsafe condition occurred
      state_ = new IdleState(this);

      // Zeroes CurrentSafetyConfigCrc.
      ResetInternal();
    }

    #endregion

    #region Public properties

    public IOnlineSession Session
    {
      get;
      private set;
    }

    public IDeviceDataManager DataMgr
    {
      get
      {
        // Looked up on every read, not cached; the as-cast yields null if the registered service
        // is not an IDeviceDataManager.
        return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager))
               as IDeviceDataManager;
      }
    }

    public IDeviceConfiguration CurrentDeviceConfig
    {
      get
      {
        return DataMgr.ActiveDeviceConfiguration;
      }
    }

    /// <summary>
    /// Set by VerifySafetyTransaction to the CRC of the active safety configuration, and zeroed by
    /// ResetInternal.
    /// </summary>
    public ushort CurrentSafetyConfigCrc
    {
      get;
      set;
    }

    #endregion
    #region User Interface methods

    /// <summary>
    /// Returns false if the action could not start; otherwise returns IsUserActionSuccess as it
    /// stands once xMgr_.Run has returned.
    /// </summary>
    public Boolean Connect()
    {
      UserAction newUserAction = UserAction.Connect;

      Boolean isStarted = InitiateUserAction(newUserAction);

      return isStarted && IsUserActionSuccess;
    }

    public Boolean Download()
    {
      UserAction DownLoadUserAction = UserAction.Download;

      Boolean isStarted = InitiateUserAction(DownLoadUserAction);

      return isStarted && IsUserActionSuccess;
    }

    public Boolean Upload()
    {
      UserAction newUserAction = UserAction.Upload;

      Boolean isStarted = InitiateUserAction(newUserAction);

      return isStarted && IsUserActionSuccess;
    }

		public Boolean Verify()
		{
			UserAction verifyUserAction = UserAction.Verify;

			Boolean isStarted = InitiateUserAction(verifyUserAction);

			return isStarted && IsUserActionSuccess;
		}

		private bool Terminate()
		{
			return true;
		}
		
    #endregion
    #region General methods and properties

    /// <summary>
    /// Set to false when an action starts; nothing in this class sets it true, so the public action
    /// methods report false for an action that did not start, else whatever the transactions or
    /// other callers leave here.
    /// </summary>
    public Boolean IsUserActionSuccess {
			get;
			set;
		}

    /// <summary>
    /// Snapshot taken under the lock; it may be stale as soon as it is returned.
    /// </summary>
    public UserAction CurrentUserAction {
      get {
        UserAction returnValue;

        lock (stateLock_)
        {
          returnValue = currentUserAction_;
        }
        return returnValue;
      }
    }

    public StateMachineVerbs StateMachineOperation {
      get {
        StateMachineVerbs returnValue;

        lock (stateLock_)
        {
          returnValue = operation_;
        }
        return returnValue;
      }
    }

    public Boolean InProgress {
      get {
        Boolean returnValue;

        lock (stateLock_)
        {
          returnValue = state_.InProgress;
        }
        return returnValue;
      }
    }

    /// <summary>
    /// Reports None whenever the state says it is not in progress, even if currentUserAction_ still
    /// holds an action.
    /// </summary>
    public UserAction InProgressUserAction {
      get {
        UserAction returnValue;

        lock (stateLock_)
        {
          returnValue = state_.InProgress
                        ? currentUserAction_ : UserAction.None;
        }
        return returnValue;
      }
    }

    public event EventHandler InProgressChanged;

    protected virtual void OnInProgressChanged(EventArgs e)
    {
      EventHandler progressChanged = null;

      // Works on a local copy, so a handler that unsubscribes between the null check and the call
      // cannot cause a null invocation.
      Interlocked.Exchange(ref progressChanged, InProgressChanged);
      if (progressChanged != null)
      {
        progressChanged(this, e);
      }
    }

    /// <summary>
    /// Starts an action only if the state is not in progress, the action is None and the operation
    /// is IDLE. Otherwise it logs BUSY and returns false without running anything.
    /// </summary>
    private Boolean InitiateUserAction(UserAction newUserAction)
    {
      StateMachineVerbs currentOperation;
      UserAction currentUserAction;
      ITransaction xNextTransaction = null;
      Boolean returnValue = false;

      // Checked under its own lock, separately from the block below; the idle check inside that
      // block is what actually decides.
      if (InProgress)
      {
        Logger.DebugFormat("User action: {0} is still in progress.",
                           CurrentUserAction);
        return false;
      }

      lock (stateLock_)
      {
        // Save the current Operations.
        currentOperation = operation_;

        // Save the same values.
        currentUserAction = currentUserAction_;
        if (currentUserAction == UserAction.None &&
            currentOperation == StateMachineVerbs.IDLE)
        {
          // Cleared before the action runs, so a stale success from an earlier action cannot be
          // reported.
          IsUserActionSuccess = false;

          currentUserAction_ = newUserAction;
          operation_ = StateMachineVerbs.NONE;
          // Asked while state_ is still the idle state with the new action and operation already
          // set, so that state sees them when it chooses the first transaction.
          xNextTransaction = NextTransaction();

          if (xNextTransaction != null)
          {
            // Get the new values for the newUserAction.
            currentUserAction = currentUserAction_;
            currentOperation = operation_;
            returnValue = true;
          }
          else
          {
            // Else restore old values.
            currentUserAction_ = currentUserAction;
            // With no first transaction, the action and the IDLE operation are restored so the
            // manager stays free for the next request.
            operation_ = currentOperation;
          }
        }
      }
      if (returnValue)
      {
        Logger.DebugFormat("Initiating {0} current operation is {1}.",
                           currentUserAction.ToString(), currentOperation.ToString());

        // Runs outside the lock, so the lock is not held for the whole transaction.
        xMgr_.Run(xNextTransaction);
      }
      else
      {
        Logger.DebugFormat("Unable to start {0} - BUSY ({1} operation is {2}).",
                           newUserAction.ToString(), currentUserAction.ToString(),
                           currentOperation.ToString());
             }
      return returnValue;
    }

    public void ChangeOperation(StateMachineVerbs newOperation)
    {
      // The old value is read through the locked property before the lock below is taken, so the
      // log and the write are not atomic.
      Logger.DebugFormat("Change operation from {0} to {1}", StateMachineOperation.ToString(),
                         newOperation.ToString());

      lock (stateLock_)
      {
        operation_ = newOperation;
      }
    }

    /// <summary>
    /// Advances one step and reports whether the state object changed. States return new instances
    /// when they move and this when they stay, so the reference comparison detects a move. For
    /// example, UnconnectedState under NONE returns a new ConnectedState, so this returns true.
    /// </summary>
    public Boolean ChangeState()
    {
      IState oldState;
      UserAction oldUserAction;
      IState nextState;

      nextState = GetNextState(out oldUserAction, out oldState);

      string userActionStr = oldUserAction.ToString();
      Boolean isChanged = (nextState != oldState);

      if (isChanged)
      {
        Logger.DebugFormat("Change {0} state to {1} from {2}.",
                           userActionStr, nextState.ToString(), oldState.ToString());
      }
      else
      {
        Logger.DebugFormat("Failed to change {0} state: {1}.", userActionStr, nextState.ToString());
      }
      Boolean raiseEvent = false;

      if (nextState.GetType() == typeof(IdleState))
      {
        lock (stateLock_)
        {
          // CANCEL on reaching idle keeps currentUserAction_ and sets NONE, so the same action
          // starts again from idle instead of ending.
          if (operation_ == StateMachineVerbs.CANCEL)
          {
            Logger.DebugFormat("{0} user action restarting.", userActionStr);
            operation_ = StateMachineVerbs.NONE;
          }
          else
          {
            Logger.DebugFormat("{0} user action stopped.", userActionStr);
            operation_ = StateMachineVerbs.IDLE;
            currentUserAction_ = UserAction.None;

            // The end-of-action event fires only if the machine really moved into idle on this
            // call.
            raiseEvent = isChanged;
            ResetInternal();
          }
        }
      }
      // if we just exitted the Idle state, 
      // the user action is just beginning
      else if (isChanged && oldState.GetType() == typeof(IdleState))
      {
        raiseEvent = true;
      }

      if (raiseEvent)
      {
        Logger.Debug("Firing InProgressChanged event.");
        OnInProgressChanged(new EventArgs());
      }
      return isChanged;
    }

    /// <summary>
    /// Swaps in the next state under the lock and returns the previous state and the action as out
    /// values, so ChangeState logs a consistent triple.
    /// </summary>
    public IState GetNextState(out UserAction userAction, out IState oldState)
    {
      IState nextState = null;

      lock (stateLock_)
      {
        userAction = currentUserAction_;
        oldState = state_;

        state_ = oldState.NextState();
        nextState = state_;
      }
      return nextState;
    }

    public ITransaction NextTransaction()
    {
      ITransaction nextXaction;

      lock (stateLock_)
      {
        nextXaction = state_.NextTransaction();
      }
      return nextXaction;
    }

    public void CauseJumpToIdle()
    {
      lock (stateLock_)
      {
        // Monitor locks are re-entrant, so Reset can take stateLock_ again on this thread.
        Type curType = state_.GetType();

        if (curType != typeof(IdleState))
        {
          Logger.Debug("Returning to Idle");
          Reset();
        }
      }
    }

    /// <summary>
    /// Returns its argument unchanged; its only side effect is turning a pending TERMINATE back
    /// into NONE.
    /// </summary>
    public IState SkipToSpecificState(IState nextState)
    {
      if (StateMachineOperation == StateMachineVerbs.TERMINATE)
      {
        ChangeOperation(StateMachineVerbs.NONE);
      }
      return nextState;
    }

    public void Reset()
    {
      lock (stateLock_)
      {
        ResetInternal();
      }
    }

    private void ResetInternal()
    {
      Logger.DebugFormat("ResetInternal in user action {0}.", currentUserAction_.ToString());

      CurrentSafetyConfigCrc = 0;
    }

    /// <summary>
    /// Returns an empty string for any action other than Download or Upload.
    /// </summary>
    internal string UserActionAsCaption()
    {
      string name = string.Empty;

      switch (CurrentUserAction)
      {
        case UserAction.Download:
          name = CommsRes.DownloadCaptionText;
          break;

        case UserAction.Upload:
          name = CommsRes.UploadCaptionText;
          break;
      }
      return name;
    }

    /// <summary>
    /// Maps actions to the same resource strings as UserActionAsCaption.
    /// </summary>
    internal string UserActionAsName()
    {
      string name = string.Empty;

      switch (CurrentUserAction)
      {
        case UserAction.Download:
          name = CommsRes.DownloadCaptionText;
          break;

        case UserAction.Upload:
          name = CommsRes.UploadCaptionText;
          break;
      }
      return name;
    }

    #endregion

    #region Private methods

    internal void WriteOutputMessage(string message)
    {
    }

    #endregion
    #region Event handlers

    private void IsOnlineChanged_EventHandler(object sender, EventArgs e)
    {

    }

    #endregion
  }
}
