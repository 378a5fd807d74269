/*
 * Runs the controller's download, upload, build, debug and online-change actions as a state
 * machine. Each state object picks both its successor and the transaction to run next. A start
 * call checks that no action is active and the verb is Stop, then sets the action and Go and runs
 * the transaction that the Idle state offers on a TransactionManager. ChangeState advances state_
 * from the current action, the verb and shared flags, all guarded by stateLock_ and set through
 * the public setters. Partway through, control is yielded to ZalveLia and resumed by a Finish or
 * Terminate call, which runs the transaction held by PushTransaction.
 */
#region Using directives

using System;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using SELDALOR.Micro800Controller.DownloadUpload;
using SELDALOR.TransactionManager;
using TransactMgr = SELDALOR.TransactionManager;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

#endregion

namespace SELDALOR.Micro800Controller
{
    #region Class Public DownloadUploadManager

    /// <summary>
    /// Every mutable field is read and written under stateLock_, except in the online handler.
    /// State methods run while ChangeState already holds that lock and call manager properties that
    /// lock again. That works because a Monitor lock can be re-entered by the thread that holds it.
    /// </summary>
    public class DownloadUploadManager
    {
        #region Construction

        /// <summary>
        /// stateLock_ is created before the first state so that properties can be read at once. The
        /// Idle state receives this manager so that every later state reaches it through Manager.
        /// ResetInternal runs here without the lock because no other thread holds a reference yet.
        /// currentUserAction_ is left at its default value.
        /// </summary>
        public DownloadUploadManager( ConnectedController controller )
        {
            Controller = controller;
            xMgr_ = new TransactMgr.TransactionManager();
            operation_ = eVerbs.Stop;
            stateLock_ = new object();
            state_ = new Idle( this );
            ResetInternal();
        }

        #endregion

        #region Enumerations

        /// <summary>
        /// These are the verbs every state reads. Go advances only when the state's condition
        /// holds. Skip advances without that check in most states; ExchangeDeviceInfo and
        /// UploadDownloadLogicalValues end at Idle instead. For the action it handles, every
        /// non-Idle state sends both Stop and Restart to Idle. At Idle, ChangeState turns Restart
        /// back into Go for the same action.
        /// </summary>
        public enum eVerbs
        {
            Go,
            Skip,
            Stop,
            Restart
        }

        #endregion

        #region Events

        public event EventHandler InProgressChanged;

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed on another thread between
        /// the null check and the call cannot cause a null invocation. ChangeState is the only
        /// caller, and it calls this after releasing the lock.
        /// </summary>
        protected virtual void OnInProgressChanged( EventArgs e )
        {
            var handler = InProgressChanged;
            if ( handler != null )
            {
                handler( this, e );
            }
        } // OnInProgressChanged
        

        #endregion

        #region Properties

        public ConnectedController Controller { get; private set; }
        /// <summary>
        /// This is true whenever state_ is anything but Idle, because Idle is the only state whose
        /// InProgress returns false. An action that has been started but has not yet left Idle
        /// therefore reads false here.
        /// </summary>
        public bool InProgress
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = state_.InProgress;
                }

                return rc;
            }
        } // InProgress

        /// <summary>
        /// Returns None while state_ is Idle, even when an action is set. That happens between a
        /// start call and the first ChangeState, and while Idle waits for InitPreconditionOk.
        /// CurrentUserAction shows the set action during that window.
        /// </summary>
        public UserAction InProgressUserAction
        {
            get
            {
                UserAction rc = default(UserAction);

                lock ( stateLock_ )
                {
                    rc = ( state_.InProgress ) ? currentUserAction_ : UserAction.None;

                }

                return rc;
            }
        } // InProgressUserAction

        /// <summary>
        /// Set by InitiateUserAction. It goes back to None only when ChangeState reaches Idle under
        /// a verb other than Restart.
        /// </summary>
        public UserAction CurrentUserAction
        {
            get
            {
                UserAction rc = default(UserAction);

                lock ( stateLock_ )
                {



                    rc = currentUserAction_;
                }

                return rc;
            }
        } // CurrentUserAction

        /// <summary>
        /// Every state's NextState and NextTransaction read this. When they run inside ChangeState,
        /// the same thread already holds the lock and takes it again.
        /// </summary>
        public eVerbs StateMachineOperation
        {
            get
            {
                eVerbs rc = default(eVerbs);

                lock ( stateLock_ )
                {



                    rc = operation_;
                }

                return rc;
            }
        } // StateMachineOperation

        /// <summary>
        /// Set once device info has been exchanged. For an upload, ZalveLiaOperationComplete waits
        /// on this before moving to ExchangeDeviceInfo. It is cleared by ResetInternal.
        /// </summary>
        public bool DeviceInfoXchgCompleted
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = deviceInfoXchgCompleted_;
                }

                return rc;
            }
        } // DeviceInfoXchgCompleted

        /// <summary>
        /// Set once control has been handed to ZalveLia. For a download, ExchangeDeviceInfo waits on
        /// it. FinishOrTerminateOperationAfterYielding and the online-change handler only act while
        /// it is set.
        /// </summary>
        public bool YieldToZalveLia
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = yieldToZalveLia_;
                }

                return rc;
            }
        } // YieldToZalveLia

        /// <summary>
        /// Set once the yielded ZalveLia operation has finished or been cancelled.
        /// ZalveLiaOperationUnderway waits on it under Go.
        /// </summary>
        public bool YieldOperationCompleted
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = yieldOperationCompleted_;
                }

                return rc;
            }
        } // YieldOperationCompleted

        /// <summary>
        /// IsDownloadFailed and this message are set together by SetDownloadFailed and cleared by
        /// every InitiateUserAction call, including one rejected as busy. ResetInternal does not
        /// touch them, so a recorded failure is still readable after the machine returns to Idle.
        /// </summary>
        public string DownloadFailureMessage { get; private set; }
        public bool IsDownloadFailed { get; private set; }
        public int DownloadOption { get; set; }

        /// <summary>
        /// This is the gate for leaving Idle: Idle.NextState moves to Init only under Go with this
        /// set. The setter is internal and takes the lock. ResetInternal clears the flag when an
        /// action stops.
        /// </summary>
        public bool InitPreconditionOk
        {
            get
            {
                bool result = default(bool);

                lock ( stateLock_ )
                {



                    result = initPreconditionOk_;
                }

                return result;
            }
            internal set
            {
                lock ( stateLock_ )
                {
                    initPreconditionOk_ = value;
                }
            }
        } // InitPreconditionOk

        /// <summary>
        /// Set by SetUserOkay and cleared by ResetInternal, so it only ever describes the current
        /// action.
        /// </summary>
        public bool UserOk
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = userOk_;
                }

                return rc;
            }
        } // UserOk

        /// <summary>
        /// Set by SetOutOfBoxUpload and cleared by ResetInternal. Like the other flags, it lasts
        /// only until the action stops or is reset.
        /// </summary>
        public bool IsOutOfBoxUpload
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = outOfBoxUpload_;
                }

                return rc;
            }
        } // IsOutOfBoxUpload

        /// <summary>
        /// Snapshot copied by UpdateControllerStatus. After a failed refresh it keeps the last good
        /// values; after ResetInternal it is a freshly constructed SystemStatus. Init, ProgramMode,
        /// DownloadMode and NonHardRunMode gate their transitions on it, and the retry and
        /// mode-check helpers read it too.
        /// </summary>
        public SystemStatus ControllerStatus
        {
            get
            {
                SystemStatus rc = default(SystemStatus);

                lock ( stateLock_ )
                {



                    rc = controllerStatus_;
                }

                return rc;
            }
        } // ControllerStatus

        /// <summary>
        /// Tells whether the latest UpdateControllerStatus call succeeded, so a caller can tell a
        /// current ControllerStatus from one left over from an earlier read.
        /// </summary>
        public bool ControllerStatusIsOK
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = controllerStatusIsOK_;
                }

                return rc;
            }
        } // ControllerStatusIsOK

        /// <summary>
        /// Reported by ControllerModeHasBeenChanged only while the snapshot shows the controller in
        /// remote mode.
        /// </summary>
        public bool ModeChangeOptionOffered
        {
            get
            {
                bool rc = default(bool);

                lock ( stateLock_ )
                {



                    rc = modeChangeOptionOffered_;
                }

                return rc;
            }
        } // ModeChangeOptionOffered

        #endregion

        #region Methods

        #region Supported Download Upload commands

        /// <summary>
        /// Each Start method only names its action. InitiateUserAction does the busy check and
        /// returns false when another action is active or the Idle state offers no transaction.
        /// </summary>
        public bool StartDownload()
        {
            UserAction newUserAction = UserAction.Download;

            return InitiateUserAction( newUserAction );
        } // StartDownload

        /// <summary>
        /// Every Finish method makes the same call and none checks CurrentUserAction, so any of
        /// them resumes whichever action is currently yielded to ZalveLia.
        /// </summary>
        public bool FinishDownload()
        {
            return FinishOrTerminateOperationAfterYielding( false );
        } // FinishDownload

        public bool StartUpload()
        {
            UserAction newUserAction = UserAction.Upload;

            return InitiateUserAction( newUserAction );
        } // StartUpload

        public bool FinishUpload()
        {
            return FinishOrTerminateOperationAfterYielding( false );
        } // FinishUpload

        public bool StartDebug()
        {
            UserAction newUserAction = UserAction.Debug;

            return InitiateUserAction( newUserAction );
        } // StartDebug

        public bool FinishDebug()
        {
            return FinishOrTerminateOperationAfterYielding( false );
        } // FinishDebug

        public bool StartBuild()
        {
            UserAction newUserAction = UserAction.Build;

            return InitiateUserAction( newUserAction );
        } // StartBuild

        public bool FinishBuild()
        {
            return FinishOrTerminateOperationAfterYielding( false );
        } // FinishBuild

        public bool StartOnlineChange()
        {
            UserAction newUserAction = UserAction.OnlineChange;

            return InitiateUserAction( newUserAction );
        }

        public bool FinishOnlineChange()
        {
            return FinishOrTerminateOperationAfterYielding( false );
        }

        /// <summary>
        /// Takes the same path as the Finish methods but sets the verb to Stop before running the
        /// pushed transaction. The online-state handler also calls it.
        /// </summary>
        public bool Terminate()
        {
            return FinishOrTerminateOperationAfterYielding( true );
        } // Terminate

        #endregion

        /// <summary>
        /// Only records the failure under the lock. It changes neither operation_ nor state_.
        /// </summary>
        public void SetDownloadFailed( string message )
        {
            lock ( stateLock_ )
            {
                IsDownloadFailed = true;
                DownloadFailureMessage = message;

            }
        }



        /// <summary>
        /// An action starts only from a fully stopped machine: no current action and verb Stop. The
        /// action and Go are set before asking for the first transaction because
        /// Idle.NextTransaction reads both. A null answer restores the previous action and verb.
        /// The transaction runs after the lock is released, so the lock is not held while it
        /// executes.
        /// </summary>
        private bool InitiateUserAction( UserAction newUserAction )
        {
            eVerbs curOp = default(eVerbs);
            UserAction curUserAct = default(UserAction);
            ITransaction newTransaction = null;
            bool isActionInitiated = false;
            lock ( stateLock_ )
            {

                // Cleared on every call, before the busy check, so even a rejected start wipes the
                // previous failure.
                IsDownloadFailed = false;
                DownloadFailureMessage = string.Empty;

                curOp = operation_;
                curUserAct = currentUserAction_;

                // Example: with Upload running under Go, a StartDownload leaves both values
                // untouched, logs BUSY and returns false.
                if ( curUserAct == UserAction.None && curOp == eVerbs.Stop )
                {
                    currentUserAction_ = newUserAction;

                    operation_ = eVerbs.Go;

                    // NextTransaction takes stateLock_ again on this thread, which is allowed.
                    // state_ is still Idle here, so under Go the answer is an InitTransaction for
                    // any of the five actions. It is null only when the action is none of them.
                    newTransaction = NextTransaction();
                    if ( null != newTransaction )
                    {
                        // Re-read so that the log line below shows the new action and Go, not the
                        // values that were replaced.
                        curUserAct = currentUserAction_;
                        curOp = operation_;
                        isActionInitiated = true;
                    }
                    else
                    {
                        // Rolls both fields back, so a failed start leaves the machine exactly as
                        // it was.
                        currentUserAction_ = curUserAct;
                        operation_ = curOp;
                    }
                }
            }

            if ( isActionInitiated )
            {
                logger_.DebugFormat( "Initiating {0} current operation is {1}.", curUserAct.ToString(), curOp.ToString() );
                xMgr_.Run( newTransaction );
            }
            else
            {
                logger_.DebugFormat( "Unable to start {0} - BUSY ({1} operation is {2}).", newUserAction.ToString(), curUserAct.ToString(), curOp.ToString() );

            }

            return isActionInitiated;
        } // InitiateUserAction



        /// <summary>
        /// Sets the verb with no validation and no transition. The new verb takes effect at the
        /// next ChangeState or NextTransaction call.
        /// </summary>
        public void ChangeOperation( eVerbs newOperation )
        {
            logger_.DebugFormat( "Change operation from {0} to {1}", StateMachineOperation.ToString(), newOperation.ToString() );

            lock ( stateLock_ )
            {

                operation_ = newOperation;
            }
        } // ChangeOperation 

        /// <summary>
        /// Advances one step. The current state picks its successor under the lock. On reaching
        /// Idle, the action either restarts under Restart or stops and is reset. On leaving Idle,
        /// the online handler is attached. InProgressChanged fires after a real entry into Idle
        /// that stops the action, and after leaving Idle, always outside the lock. Returns whether
        /// state_ changed.
        /// </summary>
        public bool ChangeState()
        {
            UserAction curAct = default(UserAction);
            IState prevState, nextState;
            bool stateChanged;
            bool isOnlineChangeCompleted = false;
            lock ( stateLock_ )
            {

                curAct = currentUserAction_;

                prevState = state_;

                // NextState runs with stateLock_ held. OkayToProceed can change operation_ within
                // this same step through SkipToSpecificState.
                state_ = prevState.NextState();

                nextState = state_;
            }

            string strAct = curAct.ToString();
            // This is a reference comparison. States return this to stay and a new object to move,
            // so a state that moves to a new Idle counts as a change, while an Idle that returns
            // itself does not.
            stateChanged = ! ( nextState == prevState );
            if ( stateChanged )
            {

                logger_.DebugFormat( "Change {0} state to {1} from {2}.", strAct, nextState.ToString(), prevState.ToString() );
            }
            else
            {

                logger_.DebugFormat( "Failed to change {0} state: {1}.", strAct, nextState.ToString() );
            }
            isOnlineChangeCompleted = false;
            // This branch runs even when nothing changed. Example: Download under Go while
            // InitPreconditionOk is unset keeps Idle, and that still takes the stop branch below,
            // clearing the action without raising an event.
            if ( nextState.GetType() == typeof( Idle ) )
            {
                lock ( stateLock_ )
                {
                    // The action and every flag are kept, and the verb becomes Go. The next
                    // Idle.NextState re-enters Init if InitPreconditionOk is still set. No event
                    // fires on this path.
                    if ( eVerbs.Restart == operation_ )
                    {
                        logger_.DebugFormat( "{0} user action restarting.", strAct );
                        operation_ = eVerbs.Go;


                    }
                    else
                    {

                        logger_.DebugFormat( "{0} user action stopped.", strAct );
                        // Stop path: the verb becomes Stop, the action None, and every flag and
                        // the status snapshot are reset, so the next start begins clean.
                        operation_ = eVerbs.Stop;

                        currentUserAction_ = UserAction.None;
                        // The event fires only if this step really moved into Idle. Staying in
                        // Idle stops the action silently.
                        isOnlineChangeCompleted = stateChanged;
                        // Build never attached the handler (see the branch below), so it is not
                        // detached for Build. Removing a handler that is not attached does nothing
                        // for a C# event.
                        if ( curAct != UserAction.Build )
                            Controller.IsOnlineChanged -= Controller_IsOnlineChanged_EventHandler;
                        ResetInternal();
                    }
                }
            }
            else if ( stateChanged && prevState.GetType() == typeof( Idle ) )
            {
                // Leaving Idle means an action has just begun, so InProgress has gone from false
                // to true and listeners are told.
                isOnlineChangeCompleted = true;
                // Build is excluded, so a change in the controller's online state cannot cancel a
                // build. Every other action is cancelled through the handler if the change happens
                // while it is yielded.
                if ( curAct != UserAction.Build )
                    Controller.IsOnlineChanged += Controller_IsOnlineChanged_EventHandler;
            }

            if ( isOnlineChangeCompleted )
            {
                logger_.Debug( "Firing InProgressChanged event." );
                OnInProgressChanged( new EventArgs() );
            }

            return stateChanged;
        } // ChangeState



        /// <summary>
        /// Asks the current state, under the lock, for the transaction matching its action and
        /// verb. It does not change state_. A null result means the state has nothing to run, as
        /// under Go while ZalveLia holds control.
        /// </summary>
        public ITransaction NextTransaction()
        {
            ITransaction next;
            lock ( stateLock_ )
            {

                next = state_.NextTransaction();
            }

            return next;
        } // NextTransaction




        /// <summary>
        /// Acts only outside Idle, and only by clearing the flags and the status snapshot through
        /// Reset, which re-enters the lock on this thread. state_, operation_ and the action are
        /// not assigned here.
        /// </summary>
        public void CauseJumpToIdle()
        {
            Type stateType;
            lock ( stateLock_ )
            {
                stateType = state_.GetType();
                if ( stateType != typeof( Idle ) )
                {
                    logger_.Debug( "Returning to Idle" );
                    Reset();
                }
            }
        } // CauseJumpToIdle




        /// <summary>
        /// Passes nextState through unchanged. When the verb is Skip it becomes Go, so one skip
        /// moves exactly one step and later states run their normal Go checks.
        /// OkayToProceed.NextState calls this while ChangeState holds the lock.
        /// </summary>
        public IState SkipToSpecificState( IState nextState )
        {

            if ( eVerbs.Skip == StateMachineOperation )
            {
                ChangeOperation( eVerbs.Go );
            }

            return nextState;
        } // SkipToSpecificState

        /// <summary>
        /// Asks the controller to upload its system status, passing fireEvents through. On success
        /// the status is copied and marked OK. On failure only the OK flag drops, so
        /// ControllerStatus keeps the last known values and the failure log prints them. Returns
        /// the OK flag.
        /// </summary>
        internal bool UpdateControllerStatus( bool fireEvents )
        {
            if ( Controller.UploadSystemStatus( fireEvents ) )
            {
                lock ( stateLock_ )
                {
                    controllerStatus_ = Controller.CurrentSystemStatus;
                    controllerStatusIsOK_ = true;
                }

                logger_.DebugFormat( "UpdateControllerStatus: current InternalSysMode is {0}, mech sw position is {1}", controllerStatus_.InternalControllerMode.ToString(), controllerStatus_.MechanicalSwitchPosition.ToString() );
            }
            else
            {
                lock ( stateLock_ )
                {


                    controllerStatusIsOK_ = false;
                }

                logger_.DebugFormat( "UpdateControllerStatus - FAILED: last known InternalSysMode is {0}, mech sw position is {1}", controllerStatus_.InternalControllerMode.ToString(), controllerStatus_.MechanicalSwitchPosition.ToString() );


            }


            return controllerStatusIsOK_;
        } // UpdateControllerStatus




        /// <summary>
        /// Only requests the soft mode change. Unlike SetControllerToDownload, it does not refresh
        /// ControllerStatus, so the snapshot changes only at the next UpdateControllerStatus.
        /// </summary>
        public void SetControllerToProgram()
        {

            Controller.SetControllerSoftMode( SoftModeChange.GoToProgram, false );
        } // SetControllerToProgram



        /// <summary>
        /// Same as SetControllerToProgram but toward run mode. The snapshot is not refreshed here
        /// either.
        /// </summary>
        public void SetControllerToRun()
        {

            Controller.SetControllerSoftMode( SoftModeChange.GoToRun, false );
        } // SetControllerToRun




        /// <summary>
        /// The status is refreshed, with events, only when the controller reports success. On
        /// failure ControllerStatus stays as it was, so ProgramMode keeps waiting for IsInDownload.
        /// </summary>
        public void SetControllerToDownload()
        {


            if ( Controller.SetControllerToDownload() )
            {

                UpdateControllerStatus( true );
            }
        } // SetControllerToDownload



        /// <summary>
        /// Stays set until ResetInternal. ControllerModeHasBeenChanged reports it while the
        /// controller is in remote mode.
        /// </summary>
        public void SetModeChangeOptionOffered()
        {
            lock ( stateLock_ )
            {

                modeChangeOptionOffered_ = true;
            }
        } // SetModeChangeOptionOffered




        /// <summary>
        /// Reads only the cached snapshot, so the answer reflects the last UpdateControllerStatus.
        /// It is true when the controller is faulted, or when it is out of download with the
        /// mechanical switch in hard run. Example: hard run, not in download, no fault gives true;
        /// the same switch while in download gives false.
        /// </summary>
        public bool OnlineChangeActionNeedsRetry()
        {
            bool result = false;
            lock ( stateLock_ )
            {
                if ( controllerStatus_.IsFaulted || ( false == controllerStatus_.IsInDownload && PPICDConstants.IsHardRun( controllerStatus_.MechanicalSwitchPosition ) ) )
                {
                    result = true;
                }
            }

            return result;
        }// OnlineChangeActionNeedsRetry 


        /// <summary>
        /// True when the snapshot shows neither download nor program mode. This is the status half
        /// of the condition Init checks before a download may move to ProgramMode.
        /// </summary>
        public bool DownloadActionNeedsProgramModeChange()
        {
            bool result = false;
            lock ( stateLock_ )
            {
                if ( ! ( controllerStatus_.IsInDownload || controllerStatus_.IsInProgramMode ) )
                {
                    result = true;
                }
            }

            return result;
        } // DownloadActionNeedsProgramModeChange

        /// <summary>
        /// Same IsInDownload test that ProgramMode applies under Go before moving on to
        /// DownloadMode.
        /// </summary>
        public bool ReadyForDownload()
        {
            bool result = false;
            lock ( stateLock_ )
            {
                if ( controllerStatus_.IsInDownload )
                {
                    result = true;
                }
            }

            return result;
        } // ReadyForDownload

        /// <summary>
        /// Outside remote mode this is always true. In remote mode it answers whether
        /// SetModeChangeOptionOffered has been called since the last reset. Example: InRemote set
        /// and no offer made gives false.
        /// </summary>
        public bool ControllerModeHasBeenChanged()
        {
            bool result = false;
            lock ( stateLock_ )
            {


                if ( ! controllerStatus_.InRemote )
                {
                    result = true;
                }
                else
                {
                    result = modeChangeOptionOffered_;
                }


            }

            return result;
        } // ControllerModeHasBeenChanged
        


        /// <summary>
        /// Only ResetInternal clears this flag, so repeated calls have no further effect.
        /// </summary>
        public void SetDeviceInfoXchgCompleted()
        {
            lock ( stateLock_ )
            {



                deviceInfoXchgCompleted_ = true;
            }
        } // SetDeviceInfoXchgCompleted




        /// <summary>
        /// Opens the yield. From here on, the Finish methods and the online handler can act, and
        /// each Finish call before this returns false.
        /// </summary>
        public void SetYieldToZalveLia()
        {
            lock ( stateLock_ )
            {



                yieldToZalveLia_ = true;
            }
        } // SetYieldToZalveLia

        /// <summary>
        /// Sets the same flag a Finish call sets under Go, but runs no transaction and refreshes no
        /// status. A later Finish call still passes its checks, because it accepts a yield that is
        /// already marked complete.
        /// </summary>
        public void SetYieldOperationComplete()
        {
            lock ( stateLock_ )
            {



                yieldOperationCompleted_ = true;
            }
        } // SetYieldOperationComplete

        /// <summary>
        /// Set-only here; ResetInternal clears it when the action stops.
        /// </summary>
        public void SetUserOkay()
        {
            lock ( stateLock_ )
            {



                userOk_ = true;
            }
        } // SetUserOk

        /// <summary>
        /// Set-only here; ResetInternal clears it when the action stops.
        /// </summary>
        public void SetOutOfBoxUpload()
        {
            lock ( stateLock_ )
            {
                outOfBoxUpload_ = true;
            }
        } // SetOutOfBoxUpload



        #region Transaction related methods

        /// <summary>
        /// Holds a single transaction to resume with after the ZalveLia yield ends. A second push
        /// replaces the first. A null push is allowed and logged as an empty name.
        /// </summary>
        public void PushTransaction( ITransaction xaction )
        {
            lock ( stateLock_ )
            {



                logger_.DebugFormat( "Push {0} transaction {1}.", currentUserAction_.ToString(), ( null != xaction ) ? xaction.ToString(): string.Empty );
                xaction_ = xaction;
            }
        } // PushTransaction




        /// <summary>
        /// Returns the pushed transaction, or null if nothing was pushed, without emptying the
        /// slot. Only a new push or ResetInternal replaces it, so two pops return the same object.
        /// </summary>
        public ITransaction PopTransaction()
        {
            ITransaction xaction;
            lock ( stateLock_ )
            {


                logger_.DebugFormat( "Pop {0} transaction {1}.", currentUserAction_.ToString(), ( null != xaction_ ) ? xaction_.ToString() : string.Empty );
                xaction = xaction_;
            }

            return xaction;
        } // PopTransaction




        #endregion

        #region Misc operations



        /// <summary>
        /// Public entry to ResetInternal under the lock. state_, the current action and the verb
        /// are left unchanged.
        /// </summary>
        public void Reset()
        {
            lock ( stateLock_ )
            {
                ResetInternal();
            }
        } // Reset



        /// <summary>
        /// The caller must hold stateLock_, or be the constructor. Clears the status snapshot,
        /// every shared flag and the pushed transaction. It does not clear currentUserAction_,
        /// operation_, state_ or the download-failure fields. The log line prints the action, which
        /// is still set.
        /// </summary>
        private void ResetInternal()
        {

            controllerStatusIsOK_ = false;
            // A new SystemStatus replaces the snapshot, so ControllerStatus reads what a fresh
            // SystemStatus holds until the next successful UpdateControllerStatus.
            controllerStatus_ = new SystemStatus();


            deviceInfoXchgCompleted_ = false;

            yieldToZalveLia_ = false;
            yieldOperationCompleted_ = false;
            modeChangeOptionOffered_ = false;
            xaction_ = null;
            userOk_ = false;
            initPreconditionOk_ = false;
            outOfBoxUpload_ = false;

            logger_.DebugFormat( "ResetInternal in state {0}.", currentUserAction_.ToString() );
        } // ResetInternal



        /// <summary>
        /// Attached only while a non-Build action is running. If the controller's online state
        /// changes while control is yielded to ZalveLia and the yield has not finished, the action
        /// is cancelled through Terminate. These fields are read without the lock; Terminate
        /// re-checks them under it.
        /// </summary>
        private void Controller_IsOnlineChanged_EventHandler( object sender, EventArgs e )
        {
            if ( yieldToZalveLia_ && ! yieldOperationCompleted_ )
            {
                Terminate();

            }

        } // Controller_IsOnlineChanged_EventHandler


        /// <summary>
        /// Ends the yield to ZalveLia and resumes the state machine with the pushed transaction. It
        /// only proceeds when the operation is Go and a yield is active. If the yield is still
        /// open, it is marked complete here, so later calls in the same yield also pass the checks.
        /// With terminate, the operation becomes Stop before the transaction runs, so the machine
        /// heads for Idle. Otherwise, the controller status is refreshed without events first. The
        /// return value is false when nothing was resumed.
        /// </summary>
        private bool FinishOrTerminateOperationAfterYielding( bool terminate )
        {
            // CurrentUserAction is read through its own lock before the main block and is used
            // only in log lines.
            string userAction = CurrentUserAction.ToString();
            logger_.DebugFormat( "Finish {0} called with terminate = {1}.", userAction, terminate.ToString() );
            eVerbs curOper = default(eVerbs);
            IState curState;
            bool yieldedToZalveLia;
            bool yieldOperationComplete;
            lock ( stateLock_ )
            {
                curOper = operation_;
                curState = state_;
                // Marking the yield complete under the same lock as the reads is what lets
                // ZalveLiaOperationUnderway move on at the next ChangeState under Go.
                if ( eVerbs.Go == curOper )
                {
                    if ( yieldToZalveLia_ && ! yieldOperationCompleted_ )
                    {
                        yieldOperationCompleted_ = true;
                    }
                }
                // Copies are taken under the lock so the checks below work on one consistent view,
                // even if the flags change afterwards.
                yieldedToZalveLia = yieldToZalveLia_;
                yieldOperationComplete = yieldOperationCompleted_;

            }

            if ( eVerbs.Go == curOper )
            {
                if ( yieldedToZalveLia )
                {
                    if ( yieldOperationComplete )
                    {
                        if ( terminate )
                        {
                            logger_.DebugFormat( "Finish {0} - the controller went offline - cancel the user action.", userAction );
                            // With Stop set, each non-Idle state moves to Idle at its next
                            // ChangeState and offers an IdleTransaction. The pushed transaction
                            // still runs next.
                            ChangeOperation( eVerbs.Stop );

                        }
                        else
                        {
                            logger_.DebugFormat( "Finish {0} - the ZalveLia operation completed.", userAction );
                            // The status is refreshed without firing events, so the snapshot read
                            // by the following states and by the log line reflects the controller
                            // after the ZalveLia work.
                            UpdateControllerStatus( false );

                            lock ( stateLock_ )
                            {                                
                                // MajorErrorCode is printed only when HasMajorError is set;
                                // otherwise 0 is printed.
                                logger_.DebugFormat( "Finish {0} - current InternalSysMode is {1} MechSwPos is {2} MajorErrorCode is {3}.", userAction, controllerStatus_.InternalControllerMode.ToString(), controllerStatus_.MechanicalSwitchPosition.ToString(), ( controllerStatus_.HasMajorError ) ? controllerStatus_.MajorErrorCode : 0 );

                            }
                        }

                        // The popped transaction is run even when it is null, and the slot stays
                        // filled afterwards.
                        ITransaction newTransaction = PopTransaction();
                        xMgr_.Run( newTransaction );

                        return true;
                    }
                }

                // Under Go this is reached only when no yield has been opened, because an open
                // yield was just marked complete above. Example: Finish called before
                // SetYieldToZalveLia returns false.
                logger_.DebugFormat( "Unable to finish {0} - current state is {1}.", userAction, curState.GetType().ToString() );
            }
            else
            {
                // Under Skip, Stop or Restart nothing is marked or run, so a Terminate arriving
                // while the verb is Stop is ignored.
                logger_.DebugFormat( "Unable to finish {0} - busy (current operation {1}).", userAction, curOper.ToString() );
            }

            return false;
        } // FinishOrTerminateOperationAfterYielding

        /// <summary>
        /// Maps the current action to its localized progress caption. None, or any value not
        /// listed, yields an empty string.
        /// </summary>
        internal string UserActionAsCaption()
        {
            string result = string.Empty;

            switch ( CurrentUserAction )
            {
                case UserAction.Build:
                    {
                        result = ControllerStatusRes.DownloadUploadBuildingCaption;
                        break;
                    }
                case UserAction.Debug:
                    {
                        result = ControllerStatusRes.DownloadUploadDebuggingCaption;
                        break;
                    }
                case UserAction.Download:
                    {
                        result = ControllerStatusRes.DownloadUploadDownloadingCaption;
                        break;
                    }
                case UserAction.OnlineChange:
                    {
                        result = ControllerStatusRes.DownloadUploadOnlineChangingCaption;
                        break;
                    }
                case UserAction.Upload:
                    {
                        result = ControllerStatusRes.DownloadUploadUploadingCaption;
                        break;
                    }
            }

            return result;
        } // UserActionAsCaption

        /// <summary>
        /// Same mapping as UserActionAsCaption but to the action's display name, with the same
        /// empty result for None.
        /// </summary>
        internal string UserActionAsName()
        {
            string result = string.Empty;

            switch ( CurrentUserAction )
            {
                case UserAction.Build:
                    {
                        result = ControllerStatusRes.DownloadUploadManagerUserActionNameBuildCaption;
                        break;
                    }
                case UserAction.Debug:
                    {
                        result = ControllerStatusRes.DownloadUploadManagerUserActionNameDebugCaption;
                        break;
                    }
                case UserAction.Download:
                    {
                        result = ControllerStatusRes.DownloadUploadManagerUserActionNameDownloadCaption;
                        break;
                    }
                case UserAction.OnlineChange:
                    {
                        result = ControllerStatusRes.DownloadUploadManagerUserActionNameOnlineChangeCaption;
                        break;
                    }
                case UserAction.Upload:
                    {
                        result = ControllerStatusRes.DownloadUploadManagerUserActionNameUploadCaption;
                        break;
                    }
            }

            return result;
        } // UserActionAsName

        #endregion

        /// <summary>
        /// Clears the output window first, then writes the empty-controller line before the
        /// upload-succeeded line, so the window shows just these two lines in that order.
        /// </summary>
        internal void WriteOutOfBoxControllerUploadStatus()
        {
            Controller.ClearOutputWindow();
            Controller.WriteHeadOrFootToOutputWindow(ControllerStatusRes.DownloadUploadManagerOutputWindowControllerIsEmptyMessage);
            Controller.WriteHeadOrFootToOutputWindow(ControllerStatusRes.DownloadUploadManagerOutputWindowUploadSucceededMessage);
        } // WriteOutOfBoxControllerUploadStatus

        #endregion // Methods

        #region State Machine Classes and Interface

        /// <summary>
        /// A state holds nothing but Manager. All progress lives in the manager's fields, which is
        /// why a new instance can be created at every step.
        /// </summary>
        public interface IState
        {
            DownloadUploadManager Manager { get; }

            bool InProgress { get; }

            /// <summary>
            /// Must return this to stay put, because ChangeState detects a transition by reference.
            /// </summary>
            IState NextState();


            /// <summary>
            /// Returns the transaction for the current action and verb, or null when none applies.
            /// The implementations here only read manager state.
            /// </summary>
            ITransaction NextTransaction();
        } // interface IState

        /// <summary>
        /// Resting state, and the only one whose InProgress is false. Its transaction starts an
        /// action, and its NextState waits for InitPreconditionOk before handing over to Init.
        /// </summary>
        public class Idle : IState
        {
            public Idle( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            /// <summary>
            /// Every state has one constructor taking the manager and one taking the previous
            /// state. The second keeps the whole chain bound to one manager.
            /// </summary>
            public Idle( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return false; } }



            public IState NextState()
            {


                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct || UserAction.Upload == userAct || UserAction.Build == userAct || UserAction.Debug == userAct || UserAction.OnlineChange == userAct )
                {
                    eVerbs stateMachineOper = Manager.StateMachineOperation;
                    // Without the precondition, Idle returns itself. ChangeState then treats that
                    // unchanged Idle as a stop and clears the action.
                    if ( eVerbs.Go == stateMachineOper  && Manager.InitPreconditionOk )
                    {
                        return new Init( this );
                    }

                }

                return this;
            } // NextState

            public ITransaction NextTransaction()
            {

                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct || UserAction.Upload == userAct || UserAction.Build == userAct || UserAction.Debug == userAct || UserAction.OnlineChange == userAct )
                {
                    eVerbs stateMachineOper = Manager.StateMachineOperation;
                    // Only Go produces a transaction. This InitTransaction is the first one
                    // InitiateUserAction runs.
                    if ( eVerbs.Go == stateMachineOper  )
                    {

                        return new InitTransaction( Manager );
                    }
                    else
                    {
                        return null;
                    }
                }


                return null;
            } // NextTransaction

            #endregion
        } // class Idle



        #region User action common

        /// <summary>
        /// The first step of every action. It branches by action: download goes to ProgramMode,
        /// upload to OkayToProceed, online change to NonHardRunMode, and build and debug go
        /// straight to ZalveLiaOperationUnderway.
        /// </summary>
        public class Init : IState
        {
            public Init( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public Init( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }

            public IState NextState()
            {


                // The first step of every action; the branches differ only in the controller
                // checks applied under Go.
                switch ( Manager.CurrentUserAction )
                {
                    #region Download state transitions
                    case UserAction.Download:
                        {
                            switch ( Manager.StateMachineOperation )
                            {
                                case eVerbs.Go:
                                    {

                                        // A download under Go needs the controller online and
                                        // already in download or program mode, otherwise Init
                                        // stays. Example: online but in run mode keeps Init, which
                                        // is the case DownloadActionNeedsProgramModeChange reports
                                        // as true.
                                        if ( Manager.Controller.IsOnline && ( Manager.ControllerStatus.IsInDownload || Manager.ControllerStatus.IsInProgramMode ) )
                                        {
                                            return new ProgramMode( this );
                                        }
                                        else
                                        {

                                            break;
                                        }
                                    }
                                case eVerbs.Skip:
                                    {

                                        return new ProgramMode( this );
                                    }

                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {

                                        return new Idle( this );
                                    }

                            }
                            break;
                        }

                    #endregion

                    #region Upload state transitions
                    case UserAction.Upload:
                        {

                            switch ( Manager.StateMachineOperation )
                            {
                                // Upload has no controller check here; Go and Skip both move to
                                // OkayToProceed.
                                case eVerbs.Go:
                                    {
                                        return new OkayToProceed( this );
                                    }
                                case eVerbs.Skip:
                                    {

                                        return new OkayToProceed( this );
                                    }

                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {


                                        return new Idle( this );
                                    }
                            }
                            break;
                        }

                    #endregion

                    #region Online change
                    case UserAction.OnlineChange:
                        {
                            switch ( Manager.StateMachineOperation )
                            {
                                case eVerbs.Go:
                                    {
                                        // An online change under Go needs the controller online
                                        // and the mechanical switch outside hard run, otherwise
                                        // Init stays.
                                        if ( Manager.Controller.IsOnline && ! PPICDConstants.IsHardRun( Manager.ControllerStatus.MechanicalSwitchPosition ) )
                                        {
                                            return new NonHardRunMode( this );
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                case eVerbs.Skip:
                                    {

                                        return new NonHardRunMode( this );
                                    }

                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {
                                        return new Idle( this );
                                    }

                            }
                            break;
                        }

                    #endregion

                    #region ZalveLia actions state transitions
                    // Build and debug have no controller checks and go straight to the ZalveLia
                    // state.
                    case UserAction.Build:
                    case UserAction.Debug:
                        {
                            switch ( Manager.StateMachineOperation )
                            {
                                case eVerbs.Go:
                                    {

                                        return new ZalveLiaOperationUnderway( this );
                                    }
                                case eVerbs.Skip:
                                    {

                                        return new ZalveLiaOperationUnderway( this );
                                    }

                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {

                                        return new Idle( this );
                                    }
                            }
                            break;
                        }
                    #endregion

                    #region State transitions for unsupported user actions
                    // No action, or an unlisted one, leaves Init where it is.
                    case UserAction.None:
                    default:
                        {

                            break;
                        }
                        #endregion
                }

                return this;
            } // NextState



            /// <summary>
            /// Each action's Go transaction is paired with the state Init moves to next. Stop gives
            /// an IdleTransaction. Skip, Restart or no action give null.
            /// </summary>
            public ITransaction NextTransaction()
            {

                UserAction userAct = Manager.CurrentUserAction;
                switch ( userAct )
                {
                    case UserAction.Download:
                        {

                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new ProgramModeTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                case eVerbs.Skip:
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }


                    case UserAction.Upload:
                        {


                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new OkayTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                case eVerbs.Skip:
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }


                    case UserAction.OnlineChange:
                        {

                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new SELDALOR.Micro800Controller.DownloadUpload.NonHardRunModeTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                case eVerbs.Skip:
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                    case UserAction.Debug:
                        {
                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new YieldToZalveLiaTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                case eVerbs.Skip:
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                    case UserAction.Build:
                        {

                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        // Build gets the offline variant of the yield transaction;
                                        // debug gets the regular one.
                                        return ( new YieldToZalveLiaOfflineTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                case eVerbs.Skip:
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                    case UserAction.None:
                    default:
                        {

                            break;
                        }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class Init

        /// <summary>
        /// Online-change step reached once the switch is not in hard run. It re-checks the switch
        /// before handing off to ZalveLia, so turning the switch back to hard run holds the machine
        /// here.
        /// </summary>
        public class NonHardRunMode : IState
        {
            public NonHardRunMode( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public NonHardRunMode( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            public IState NextState()
            {


                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.OnlineChange == userAct )
                {
                    eVerbs operation = Manager.StateMachineOperation;
                    switch ( operation )
                    {
                        case eVerbs.Go:
                        case eVerbs.Skip:
                            {
                                // Skip does not bypass this check here, unlike in most states.
                                // Example: switch in hard run under Skip keeps the machine in this
                                // state.
                                if ( ! PPICDConstants.IsHardRun( Manager.ControllerStatus.MechanicalSwitchPosition ) )
                                {
                                    return new ZalveLiaOperationUnderway( this );
                                }
                                else
                                {
                                    return this;
                                }

                            }
                        case eVerbs.Stop:
                        case eVerbs.Restart:
                            {
                                return new Idle( this );
                            }
                    }
                }

                // Any other action stays here.
                return this;
            } // NextState



            public ITransaction NextTransaction()
            {

                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.OnlineChange == userAct )
                {
                    eVerbs oper = Manager.StateMachineOperation;
                    switch ( oper )
                    {
                        // The yield transaction is offered while the switch check is pending, so
                        // it runs before the machine enters ZalveLiaOperationUnderway.
                        case eVerbs.Go:
                            {
                                return ( new YieldToZalveLiaTransaction( Manager ) );
                            }
                        case eVerbs.Stop:
                            {
                                return ( new IdleTransaction( Manager ) );
                            }
                        case eVerbs.Skip:
                        default:
                            {
                                return null;
                            }
                    }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class NonHardRunMode

        #endregion

        #region Download specific classes

        /// <summary>
        /// Download step reached once the controller is in download or program mode. Under Go it
        /// waits for the snapshot to show download mode before moving to DownloadMode.
        /// </summary>
        public class ProgramMode : IState
        {
            public ProgramMode( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public ProgramMode( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            public IState NextState()
            {



                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct )
                {
                    eVerbs operation = Manager.StateMachineOperation;
                    switch ( operation )
                    {
                        case eVerbs.Go:
                            {
                                // Only IsInDownload counts here. Program mode alone, which was
                                // enough for Init, keeps the machine in ProgramMode until a
                                // refreshed snapshot shows download.
                                if ( Manager.ControllerStatus.IsInDownload )
                                {
                                    return new DownloadMode( this );
                                }
                                else
                                {
                                    break;
                                }
                            }
                        case eVerbs.Skip:
                            {

                                return new DownloadMode( this );
                            }
                        case eVerbs.Stop:
                        case eVerbs.Restart:
                            {

                                return new Idle( this );
                            }
                    }
                }

                return this;
            } // NextState



            /// <summary>
            /// Under Go this offers the download-mode transaction; Stop gives IdleTransaction, and
            /// Skip or Restart give null.
            /// </summary>
            public ITransaction NextTransaction()
            {

                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct )
                {
                    eVerbs oper = Manager.StateMachineOperation;
                    switch ( oper )
                    {
                        case eVerbs.Go:
                            {
                                return ( new DownloadModeTransaction( Manager ) );
                            }
                        case eVerbs.Stop:
                            {
                                return ( new IdleTransaction( Manager ) );
                            }
                        case eVerbs.Skip:
                        default:
                            {
                                return null;
                            }
                    }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class ProgramMode





        /// <summary>
        /// Download step that moves to ExchangeDeviceInfo once the controller is in download with
        /// no major error.
        /// </summary>
        public class DownloadMode : IState
        {
            public DownloadMode( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public DownloadMode( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            public IState NextState()
            {



                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct )
                {
                    eVerbs oper = Manager.StateMachineOperation;
                    switch ( oper )
                    {
                        case eVerbs.Go:
                            {
                                // Example: in download with a major error set stays here under Go.
                                // Skip moves on regardless.
                                if ( Manager.ControllerStatus.IsInDownload && ! Manager.ControllerStatus.HasMajorError )
                                {
                                    return new ExchangeDeviceInfo( this );
                                }
                                else
                                {
                                    break;
                                }
                            }
                        case eVerbs.Skip:
                            {

                                return new ExchangeDeviceInfo( this );
                            }
                        case eVerbs.Stop:
                        case eVerbs.Restart:
                            {

                                return new Idle( this );
                            }
                    }
                }

                return this;
            } // NextState

            /// <summary>
            /// Under Go this offers the device-info download, run while the machine waits here for
            /// the major-error check.
            /// </summary>
            public ITransaction NextTransaction()
            {

                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct )
                {
                    eVerbs oper = Manager.StateMachineOperation;
                    switch ( oper )
                    {
                        case eVerbs.Go:
                            {
                                return ( new DeviceInfoDownloadTransaction( Manager ) );
                            }
                        case eVerbs.Stop:
                            {
                                return ( new IdleTransaction( Manager ) );
                            }
                        case eVerbs.Skip:
                        default:
                            {
                                return null;
                            }
                    }
                }

                return null;
            } // NextTransaction


            #endregion
        } // class DownloadMode





        /// <summary>
        /// Shared by both directions. A download waits here for YieldToZalveLia and then goes to
        /// ZalveLia. An upload arrives after ZalveLia and moves on unconditionally to logical values.
        /// </summary>
        public class ExchangeDeviceInfo : IState
        {
            public ExchangeDeviceInfo( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public ExchangeDeviceInfo( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            public IState NextState()
            {



                // Here Skip ends the action at Idle instead of advancing, for both directions.
                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                        {
                            eVerbs operation = Manager.StateMachineOperation;
                            switch ( operation )
                            {
                                case eVerbs.Go:
                                    {
                                        if ( Manager.YieldToZalveLia )
                                        {
                                            return new ZalveLiaOperationUnderway( this );
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                case eVerbs.Skip:
                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {

                                        return new Idle( this );
                                    }
                            }
                            break;
                        }
                    case UserAction.Upload:
                        {

                            eVerbs operation = Manager.StateMachineOperation;
                            switch ( operation )
                            {
                                case eVerbs.Go:
                                    {

                                        return new UploadDownloadLogicalValues( this );
                                    }
                                case eVerbs.Skip:
                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {

                                        return new Idle( this );
                                    }
                            }
                            break;
                        }
                }

                // Only download and upload reach this state, and any other action would stay.
                return this;
            } // NextState

            /// <summary>
            /// Under Restart a download gets null while an upload gets an IdleTransaction.
            /// </summary>
            public ITransaction NextTransaction()
            {

                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                        {
                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new YieldToZalveLiaTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                case eVerbs.Skip:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                    case UserAction.Upload:
                        {

                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new LogicalValuesUploadTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                case eVerbs.Skip:
                                case eVerbs.Restart:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class ExchangeDeviceInfo

        #endregion

        #region ZalveLia compile, download, online change and debug operation classes

        /// <summary>
        /// Control is with ZalveLia. Under Go the machine stays here until the yield is marked
        /// complete. No transaction is issued under Go; FinishOrTerminateOperationAfterYielding
        /// supplies the follow-up from the pushed slot.
        /// </summary>
        public class ZalveLiaOperationUnderway : IState
        {
            public ZalveLiaOperationUnderway( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public ZalveLiaOperationUnderway( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            /// <summary>
            /// All five actions are handled alike. Skip moves on without the yield being complete,
            /// and Stop or Restart return to Idle.
            /// </summary>
            public IState NextState()
            {


                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                    case UserAction.Upload:
                    case UserAction.Build:
                    case UserAction.Debug:
                    case UserAction.OnlineChange:
                        {
                            switch ( Manager.StateMachineOperation )
                            {
                                case eVerbs.Go:
                                    {

                                        if ( Manager.YieldOperationCompleted )
                                        {

                                            return new ZalveLiaOperationComplete( this );
                                        }
                                        else
                                        {

                                            break;
                                        }
                                    }
                                case eVerbs.Skip:
                                    {

                                        return new ZalveLiaOperationComplete( this );
                                    }

                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {
                                        return new Idle( this );
                                    }
                            }
                            break;
                        }

                    case UserAction.None:
                    default:
                        {

                            break;
                        }
                }

                return this;
            } // NextState

            /// <summary>
            /// Go returns null because the follow-up comes from the pushed slot. Restart also
            /// returns null.
            /// </summary>
            public ITransaction NextTransaction()
            {

                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                    case UserAction.Upload:
                    case UserAction.Build:
                    case UserAction.Debug:
                    case UserAction.OnlineChange:
                        {


                            switch ( Manager.StateMachineOperation )
                            {
                                case eVerbs.Skip:
                                case eVerbs.Stop:
                                    {
                                        return new IdleTransaction( Manager );
                                    }
                                case eVerbs.Go:
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }

                    case UserAction.None:
                    default:
                        {

                            break;
                        }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class ZalveLiaOperationUnderway



        /// <summary>
        /// Post-ZalveLia step. Build, debug and online change end here. A download continues to
        /// logical values, or returns to Idle if the yield was never marked complete. An upload
        /// waits for DeviceInfoXchgCompleted.
        /// </summary>
        public class ZalveLiaOperationComplete : IState
        {
            public ZalveLiaOperationComplete( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public ZalveLiaOperationComplete( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            public IState NextState()
            {


                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                        {
                            eVerbs operation = Manager.StateMachineOperation;
                            switch ( operation )
                            {
                                case eVerbs.Go:
                                    {
                                        // Under Go the machine reaches this state only after the
                                        // yield was marked complete. The flag is checked again, so
                                        // a Reset in between, which clears it, ends the download
                                        // at Idle.
                                        if ( Manager.YieldOperationCompleted )
                                        {

                                            return new UploadDownloadLogicalValues( this );
                                        }
                                        else
                                        {
                                            return new Idle( this );
                                        }
                                    }
                                case eVerbs.Skip:
                                    {

                                        return new UploadDownloadLogicalValues( this );
                                    }
                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {

                                        return new Idle( this );
                                    }
                            }
                            break;
                        }
                    case UserAction.Upload:
                        {

                            eVerbs operation = Manager.StateMachineOperation;
                            switch ( operation )
                            {
                                case eVerbs.Go:
                                    {
                                        // An upload waits here under Go until
                                        // SetDeviceInfoXchgCompleted has been called.
                                        if ( Manager.DeviceInfoXchgCompleted )
                                        {

                                            return new ExchangeDeviceInfo( this );
                                        }
                                        else
                                        {

                                            break;
                                        }
                                    }
                                case eVerbs.Skip:
                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {

                                        return new Idle( this );
                                    }
                            }
                            break;
                        }

                    // These three actions always end at Idle here, whatever the verb.
                    case UserAction.Build:
                    case UserAction.Debug:
                    case UserAction.OnlineChange:
                        {


                            return new Idle( this );
                        }

                    case UserAction.None:
                    default:
                        {

                            break;
                        }
                }

                return this;
            } // NextState

            /// <summary>
            /// A download gets the logical-values transaction for Skip as well as Go. The three
            /// ZalveLia-only actions always get an IdleTransaction.
            /// </summary>
            public ITransaction NextTransaction()
            {

                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                        {
                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                case eVerbs.Skip:
                                    {
                                        return ( new LogicalValuesDownloadTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                    case UserAction.Upload:
                        {

                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new DeviceInfoUploadTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                case eVerbs.Skip:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                    case UserAction.Build:
                    case UserAction.Debug:
                    case UserAction.OnlineChange:
                        {
                            return ( new IdleTransaction( Manager ) );
                        }
                    case UserAction.None:
                    default:
                        {

                            break;
                        }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class ZalveLiaOperationComplete

        #endregion

        #region Upload specific classes

        /// <summary>
        /// Upload step before ZalveLia. A skip jumps straight to ExchangeDeviceInfo, bypassing
        /// ZalveLia, and the device-info upload runs instead of the yield.
        /// </summary>
        public class OkayToProceed : IState
        {
            public OkayToProceed( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public OkayToProceed( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            /// <summary>
            /// Under Go the upload hands control to ZalveLia. Under Skip, SkipToSpecificState turns
            /// the verb into Go, so the upload continues normally from ExchangeDeviceInfo.
            /// </summary>
            public IState NextState()
            {



                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Upload == userAct )
                {
                    eVerbs operation = Manager.StateMachineOperation;
                    switch ( operation )
                    {
                        case eVerbs.Go:
                            {
                                return ( new ZalveLiaOperationUnderway( this ) );
                            }
                        case eVerbs.Skip:
                            {

                                return Manager.SkipToSpecificState( new ExchangeDeviceInfo( this ) );
                            }
                        case eVerbs.Stop:
                        case eVerbs.Restart:
                            {

                                return new Idle( this );
                            }
                    }
                }

                return this;
            } // NextState

            public ITransaction NextTransaction()
            {

                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Upload == userAct )
                {
                    eVerbs oper = Manager.StateMachineOperation;
                    switch ( oper )
                    {
                        case eVerbs.Go:
                            {
                                return ( new YieldToZalveLiaTransaction( Manager ) );
                            }
                        case eVerbs.Skip:
                            {
                                return ( new DeviceInfoUploadTransaction( Manager ) );
                            }
                        case eVerbs.Stop:
                            {
                                return ( new IdleTransaction( Manager ) );
                            }
                        default:
                            {
                                return null;
                            }
                    }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class OkayToProceed

        /// <summary>
        /// Last download step. Every verb returns to Idle at the next ChangeState, and under Go the
        /// transaction offered is a RemoteRunTransaction.
        /// </summary>
        public class ExchangeCommunicationSetting : IState
        {
            public ExchangeCommunicationSetting( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public ExchangeCommunicationSetting( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            public IState NextState()
            {


                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct )
                {

                    eVerbs operation = Manager.StateMachineOperation;
                    switch ( operation )
                    {
                        case eVerbs.Go:
                        case eVerbs.Skip:
                        case eVerbs.Stop:
                        case eVerbs.Restart:
                            {

                                return new Idle( this );
                            }
                    }
                }

                return this;
            } // NextState

            public ITransaction NextTransaction()
            {

                UserAction userAct = Manager.CurrentUserAction;
                if ( UserAction.Download == userAct )
                {
                    eVerbs oper = Manager.StateMachineOperation;
                    switch ( oper )
                    {
                        case eVerbs.Go:
                            {
                                return ( new RemoteRunTransaction( Manager ) );
                            }
                        case eVerbs.Stop:
                        case eVerbs.Skip:

                            {
                                return ( new IdleTransaction( Manager ) );
                            }
                        default:
                            {
                                return null;
                            }
                    }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class ExchangeCommunicationSetting



        /// <summary>
        /// A download moves on to ExchangeCommunicationSetting under Go and ends at Idle otherwise.
        /// An upload ends at Idle under every verb, and so do build, debug and online change.
        /// </summary>
        public class UploadDownloadLogicalValues : IState
        {
            public UploadDownloadLogicalValues( DownloadUploadManager mgr )
            {
                Manager = mgr;

            }

            public UploadDownloadLogicalValues( IState prevState )
            {
                Manager = prevState.Manager;
            }

            #region IState Members

            public DownloadUploadManager Manager { get; private set; }
            public bool InProgress { get { return true; } }



            public IState NextState()
            {


                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                        {

                            eVerbs operation = Manager.StateMachineOperation;
                            switch ( operation )
                            {
                                case eVerbs.Go:
                                    {

                                        return new ExchangeCommunicationSetting( this );
                                    }
                                case eVerbs.Skip:
                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {

                                        return new Idle( this );
                                    }
                            }
                            break;
                        }
                    case UserAction.Upload:
                        {
                            eVerbs operation = Manager.StateMachineOperation;
                            switch ( operation )
                            {
                                case eVerbs.Go:
                                case eVerbs.Skip:
                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {
                                        return new Idle( this );
                                    }

                            }
                            break;
                        }
                    case UserAction.Build:
                    case UserAction.Debug:
                    case UserAction.OnlineChange:
                        {
                            return new Idle( this );
                        }
                    case UserAction.None:
                    default:
                        {

                            break;
                        }
                }

                return this;
            } // NextState

            /// <summary>
            /// An upload gets an IdleTransaction for every verb, since this is its last step.
            /// </summary>
            public ITransaction NextTransaction()
            {

                switch ( Manager.CurrentUserAction )
                {
                    case UserAction.Download:
                        {
                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                    {
                                        return ( new CommunicationDownloadTransaction( Manager ) );
                                    }
                                case eVerbs.Stop:
                                case eVerbs.Skip:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }
                                default:
                                    {
                                        return null;
                                    }
                            }
                        }
                    case UserAction.Upload:
                        {

                            eVerbs oper = Manager.StateMachineOperation;
                            switch ( oper )
                            {
                                case eVerbs.Go:
                                case eVerbs.Skip:
                                case eVerbs.Stop:
                                case eVerbs.Restart:
                                    {
                                        return ( new IdleTransaction( Manager ) );
                                    }

                                default:
                                    {
                                        return null;
                                    }

                            }
                        }
                }

                return null;
            } // NextTransaction

            #endregion
        } // class UploadDownloadLogicalValues

        #endregion

        #endregion

        #region Fields
        /// <summary>
        /// Gate read by Idle.NextState; written through the internal setter and cleared by
        /// ResetInternal.
        /// </summary>
        bool initPreconditionOk_;

        /// <summary>
        /// Runs each transaction handed out by InitiateUserAction and by the Finish and Terminate
        /// path.
        /// </summary>
        TransactMgr.TransactionManager xMgr_;
        /// <summary>
        /// Current state; replaced only by ChangeState, and always read under stateLock_.
        /// </summary>
        IState state_;
        /// <summary>
        /// Guards state_ and every field below. It is taken re-entrantly by properties called from
        /// inside ChangeState.
        /// </summary>
        private object stateLock_;
        /// <summary>
        /// Single pushed-transaction slot used to resume after the yield; reading it through
        /// PopTransaction does not clear it.
        /// </summary>
        ITransaction xaction_;
        /// <summary>
        /// Current verb. InitiateUserAction, ChangeOperation, SkipToSpecificState and ChangeState's
        /// Idle handling change it.
        /// </summary>
        public eVerbs operation_;
        bool controllerStatusIsOK_;
        /// <summary>
        /// Last successful controller status. It is replaced on refresh success and on reset, and
        /// kept on failure.
        /// </summary>
        SystemStatus controllerStatus_;
        bool deviceInfoXchgCompleted_;
        /// <summary>
        /// Yield lifecycle flags. This one is set when control goes to ZalveLia, and its completion
        /// partner below is set by a Finish call or SetYieldOperationComplete. Only ResetInternal
        /// clears either.
        /// </summary>
        bool yieldToZalveLia_;
        bool yieldOperationCompleted_;
        bool modeChangeOptionOffered_;
        /// <summary>
        /// Active action. It is set on a successful start and set to None when ChangeState stops
        /// the action at Idle.
        /// </summary>
        UserAction currentUserAction_;
        bool userOk_;
        bool outOfBoxUpload_;

        /// <summary>
        /// One logger for the whole class, named after the declaring type that reflection finds in
        /// this static initializer.
        /// </summary>
        private static SELDALOR.Logger.CCWLogger logger_ = SELDALOR.Logger.CCWLogger.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );


        #endregion
    } // class DownloadUploadManager

    #endregion

} // namespace SELDALOR.Micro800Controller
