/*
 * Transaction that offers to download or upload the project when run-mode change is unavailable.
 * Execute shows the choice dialog on the synchronization context captured at construction, starts
 * the chosen action through the shell utilities and suspends itself in the state manager.
 * OnActionModeChanged watches the controller's downloading or uploading mode events; on a finish
 * or a cancel it unsubscribes and resumes the transaction. Three flags guarded by _syncroObj carry
 * progress, cancellation and outcome between the event handler, Execute, CheckPostconditions and
 * HandleFailureStates.
 */
using System;
using System.Threading;

using SELDALOR.CustomControls;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using SELDALOR.TransactionManager;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal class ProjSynchupTransaction : TransactionBase
    {
        /// <summary>
        /// Holds the last choice made in the dialog; Execute sets it back to None on every pass.
        /// </summary>
        private ProjOutSynchOption syncOperation;
        

        /// <summary>
        /// Captured from the constructing thread. If that thread has no SynchronizationContext,
        /// this stays null and the dialog cannot be shown.
        /// </summary>
        private SynchronizationContext syncContext;

        #region SynchupAction
        /// <summary>
        /// "if the condition is true:UploadAction not complete", but the code still may not catch it up.
        /// </summary>
        private bool _synchupActionInProgress = false;
        /// <summary>
        /// Set true when the user cancels or when the controller reports that the action stopped
        /// without finishing. While it is true, Execute skips the dialog and HandleFailureStates
        /// switches to Stop.
        /// </summary>
        private bool _synchupActionCancelled = false;

        /// <summary>
        /// "if the condition is true:UploadAction Successful"
        /// </summary>
        private bool _synchupActionWithError = false;
        #endregion
        public ProjSynchupTransaction(IStateMgr stateMgr) : base(stateMgr)
        {
            this.syncContext = SynchronizationContext.Current;
            this.syncOperation = ProjOutSynchOption.None;
        }

        #region virtual methods
        /// <summary>
        /// Does nothing when the controller is already offline.
        /// </summary>
        protected virtual void GoOffline()
        {
            if (!IsOnline)
            {
                return;
            }
            ConnectedController.GoOffline();
        }
        protected virtual ICCWShellUtilities GetCcwShellUtilites()
        {
            return RmdUtilities.GetCCWShellUtilities();
        }
        /// <summary>
        /// Success is judged by whether the controller's resource has started.
        /// </summary>
        protected virtual bool IsDownloadSucceeded()
        {
            return ConnectedController.ControllerState.IsResourceStarted;
        }

        /// <summary>
        /// Send runs the dialog synchronously on the captured context, so selectedItem is already
        /// set when Send returns.
        /// </summary>
        protected virtual ProjOutSynchOption ShowProjOutSynchOptionDialog()
        {
            CommandLinkItem selectedItem = null;
            syncContext.Send(o =>
            {
                CommandLinkDialog syncOptionDialog = new CommandLinkDialog()
                {
                    Title = PresentationAndUIRes.DownloadUploadConfirmation,
                    Message = PresentationAndUIRes.ControllerProjectContentMismatch
                };
                var commandItems = new System.Collections.Generic.List<CommandLinkItem>
                {
                    new CommandLinkItem(1, PresentationAndUIRes.DownloadCurrentProject),
                    new CommandLinkItem(2, PresentationAndUIRes.UploadProjectOverwrite),
                };
                syncOptionDialog.ShowDialogWindow(
                    TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.MainWindowWrapper.GetMainWindow(),
                    commandItems);
                selectedItem = syncOptionDialog.SelectedItem;
            }, null);

            // Closing the dialog without a choice leaves selectedItem null. That counts as Cancel
            // and returns before syncOperation is updated.
            ProjOutSynchOption option = ProjOutSynchOption.Cancel;
            if (null == selectedItem)
            {
                return option;
            }

            // Command ID 1 maps to DownloadProject and 2 to UploadProject; any other ID maps to
            // Cancel.
            switch (selectedItem.CommandID)
            {
                case 1:
                    option = ProjOutSynchOption.DownloadProject;
                    break;
                case 2:
                    option = ProjOutSynchOption.UploadProject;
                    break;
                default:
                    option = ProjOutSynchOption.Cancel;
                    break;
            }
            this.syncOperation = option;

            return option;
        }

        /// <summary>
        /// For Cancel, the flags are updated under the lock, and if the controller was offline at
        /// initiation it is taken offline again to restore that state. None and any other value do
        /// nothing.
        /// </summary>
        protected virtual void SynchupProject(ProjOutSynchOption option)
        {
            switch (option)
            {
                case ProjOutSynchOption.Cancel:
                {
                    lock (_syncroObj)
                    {
                        _synchupActionInProgress = false;
                        _synchupActionCancelled = true;
                        _synchupActionWithError = false;

                        if (!this.RmcStateManager.IsOnlineAtInitiation)
                        {
                            ConnectedController.GoOffline();
                        }
                    }
                }
                break;
                case ProjOutSynchOption.DownloadProject:
                {
                    this.DownloadProject();
                }
                break;
                case ProjOutSynchOption.UploadProject:
                {
                    this.UploadProject();
                }
                break;
                default:
                break;
            }
        }

        /// <summary>
        /// Debugging is stopped before the upload starts. Removing the handler before adding it
        /// keeps a single subscription on repeated calls, because delegates with the same target
        /// and method compare equal. The flags are marked in progress before ExecuteUpload so that
        /// IsActionFinishByRmdMode recognises the finish event, and the monitor flag is cleared so
        /// that only this upload's finish can set it.
        /// </summary>
        protected virtual void UploadProject()
        {
            if (ConnectedController.Debugging)
            {
                ConnectedController.StopDebugging();
            }

            ConnectedController.IsUploadingModeChanged -= new EventHandler(this.OnActionModeChanged);
            ConnectedController.IsUploadingModeChanged += new EventHandler(this.OnActionModeChanged);
            lock (_syncroObj)
            {
                _synchupActionInProgress = true;
                _synchupActionCancelled = false;
                _synchupActionWithError = false;
            }
            RmdOperationMonitor.Instance.ResetIsExecuteUploadDownlodByEnterRmc();
            this.GetCcwShellUtilites().ExecuteUpload();
        }

        /// <summary>
        /// Mirrors UploadProject, using the downloading event and ExecuteDownload, with the same
        /// flag setup done before the action starts.
        /// </summary>
        protected virtual void DownloadProject()
        {
            if (ConnectedController.Debugging)
            {
                ConnectedController.StopDebugging();
            }

            ConnectedController.IsDownloadingModeChanged -= new EventHandler(this.OnActionModeChanged);
            ConnectedController.IsDownloadingModeChanged += new EventHandler(this.OnActionModeChanged);
            lock (_syncroObj)
            {
                _synchupActionInProgress = true;
                _synchupActionCancelled = false;
                _synchupActionWithError = false;
            }
            RmdOperationMonitor.Instance.ResetIsExecuteUploadDownlodByEnterRmc();
            this.GetCcwShellUtilites().ExecuteDownload();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Expects e to be DownloadUploadChangeArgs. Example: IsFinished false and IsInProcess
        /// false means cancelled. IsFinished true and IsInProcess false, while
        /// _synchupActionInProgress is true, means finished here. IsInProcess true returns early
        /// and leaves the handler subscribed for the next change.
        /// </summary>
        private void OnActionModeChanged(object sender, EventArgs e)
        {
            var actionModeChangeArgs = e as DownloadUploadChangeArgs;
            bool actionCancelled = IsActionCancelled(actionModeChangeArgs);
            bool actionFinishByRmd = IsActionFinishByRmdMode(actionModeChangeArgs);

            if (!actionCancelled && !actionFinishByRmd)
            {
                return;
            }

            // Both events are detached because the handler cannot tell which one fired; removing a
            // handler that was never attached has no effect.
            ConnectedController.IsDownloadingModeChanged -= new EventHandler(OnActionModeChanged);
            ConnectedController.IsUploadingModeChanged -= new EventHandler(OnActionModeChanged);

            // On success the resume happens while _synchupActionInProgress is still true, so a
            // resumed Execute skips the dialog.
            if (!actionCancelled)
            {
                RmdOperationMonitor.Instance.IsExecuteUploadDownlodByEnterRmc = true;
                // The transaction is resumed here after a successful finish; after a cancel it is
                // resumed once the flags below are updated.
                if (Manager.IsTransactionSuspended(this))
                {
                    Manager.ResumeTransaction(false);
                }
            }

            // The flags change together under the lock so that Execute, CheckPostconditions and
            // HandleFailureStates always read a consistent set.
            lock (_syncroObj)
            {
                _synchupActionInProgress = false;
                _synchupActionCancelled = actionCancelled;
                _synchupActionWithError = IsDownloadSucceeded();
            }

            if (actionCancelled && Manager.IsTransactionSuspended(this))
            {
                Manager.ResumeTransaction(false);
            }
        }

        private static bool IsActionCancelled(DownloadUploadChangeArgs eArgs)
        {
            return !eArgs.IsFinished && !eArgs.IsInProcess;
        }

        private static bool IsActionFinished(DownloadUploadChangeArgs eArgs)
        {
            return eArgs.IsFinished && !eArgs.IsInProcess;
        }

        /// <summary>
        /// A finish counts only while this transaction's own action is marked in progress, so
        /// finish events from actions it did not start are ignored. Cancellations are not filtered
        /// this way.
        /// </summary>
        private bool IsActionFinishByRmdMode(DownloadUploadChangeArgs eArgs)
        {
            return IsActionFinished(eArgs) && _synchupActionInProgress;
        }
        #endregion

        #region override methods
        public override void Execute()
        {
            // The flags are copied under the lock, so the lock is not held while the dialog blocks
            // on the captured context.
            bool tempSynchupActionInProgress = false;
            bool tempSynchupActionCancelled = false;
            lock (_syncroObj)
            {
                tempSynchupActionInProgress = _synchupActionInProgress;
                tempSynchupActionCancelled = _synchupActionCancelled;
            }

            // The dialog is shown only when run-mode change is unavailable and no synch-up action
            // is running or was cancelled, so a resumed call does not ask again.
            if (!IsRmcAvailable && !tempSynchupActionInProgress && !tempSynchupActionCancelled)
            {
                // invoke the synchup options selection dialog first
                ProjOutSynchOption option = this.ShowProjOutSynchOptionDialog();
                // then proceed the synchup action according to the selection
                this.SynchupProject(option);

                // Suspending after the action has started lets the event handler find this
                // transaction through IsTransactionSuspended and resume it.
                this.Manager.SuspendTransaction(this);
            }

            this.syncOperation = ProjOutSynchOption.None;
            // The && short-circuits, so ChangeState is not called when the controller is offline,
            // and Succeeded is then false.
            Succeeded = (ConnectedController.IsOnline && this.Manager.ChangeState());
        }

        /// <summary>
        /// An offline controller clears the in-progress flag, so it never counts as an action still
        /// running. A running action counts as passing, so a pending download or upload is not
        /// treated as a failure.
        /// </summary>
        public override bool CheckPostconditions()
        {
            if (!ConnectedController.IsOnline)
            {
                lock (_syncroObj)
                {
                    _synchupActionInProgress = false;
                }
            }

            bool tempSynchupActionInProgress;
            lock (_syncroObj)
            {
                tempSynchupActionInProgress = _synchupActionInProgress;
            }

            return (tempSynchupActionInProgress || Succeeded);
        }

        /// <summary>
        /// Does nothing while an action is still running. After a cancel, it restores the offline
        /// state from initiation and switches to Stop; an offline controller also forces Stop.
        /// </summary>
        public override void HandleFailureStates()
        {
            bool isCancelled;
            bool actionInProgress;
            lock (_syncroObj)
            {
                isCancelled = _synchupActionCancelled;
                actionInProgress = _synchupActionInProgress;
            }

            if (actionInProgress)
            {
                return;
            }

            if (isCancelled)
            {
                if (RmcStateManager != null && !RmcStateManager.IsOnlineAtInitiation)
                {
                    GoOffline();
                }
                this.Manager.ChangeOperation(EVerbs.Stop);
            }

            if (!ConnectedController.IsOnline)
            {
                this.Manager.ChangeOperation(EVerbs.Stop);
            }
        }
        #endregion
    }
}
