/*
 * Transaction that reverts pending run-mode logic changes through the ZalveLia RMD operations and
 * then leaves RMD mode. CheckPreconditions requires an online connected controller and an active
 * RMD state. Execute runs the revert with a wait cursor shown and a monitor flag set, and records
 * each caught failure in currentExceptionType instead of letting it escape. With no recorded
 * failure, it exits the run-mode change, runs the ExitRmdMode task and stores ChangeState's result
 * in Succeeded. HandleFailureStates then reads the recorded type to choose a message, a retry
 * prompt or a stop of the state machine.
 */
using System;
using System.Windows.Forms;
using SELDALOR.RunModeDownload.StateMachine.Transactions;
using ZalveLia.CCW.ClientBase.Rmdd;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    class ExecuteZalveLiaRevertTrans : TransactionBase
    {
        private static SELDALOR.Logger.ICCWLogger _logger;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static SELDALOR.Logger.ICCWLogger Logger
        {
            get
            {
                return _logger ?? (_logger = SELDALOR.Logger.CCWLogger.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType));
            }
        }

        /// <summary>
        /// Indicates the current ZalveLia operation exception type.
        /// </summary>
        private ZalveLiaExceptionType currentExceptionType;

        public ExecuteZalveLiaRevertTrans(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        /// <summary>
        /// Both conditions must hold. The online flag comes from the shared ConnectedController
        /// singleton, and the RMD state comes from the facade's status querier.
        /// </summary>
        public override bool CheckPreconditions()
        {
            IRmdStatusQuerier instance = RmdFacade.GetRmdStatusQuerier();
            bool isConnectedControllerOnline;
            isConnectedControllerOnline = SELDALOR.Micro800Controller.ConnectedController.Instance.IsOnline;

            return (isConnectedControllerOnline &&
                    instance.IsInRmd());
        }

        public override void Execute()
        {
            ICcwRmddOperations ops = RmdUtilities.GetCcwRmddOperations();
			// Both operation objects are obtained before the try, so an exception here escapes
			// Execute without the cursor and flag handling below.
			ZalveLia.Acf.Control.IAcfResource ar = RmdFacade.GetAcfResource();
            try
            {
                // The flag is set for the duration of the ZalveLia call and cleared in finally, so
                // other readers of the monitor see it set only while the revert runs, including
                // when it throws.
                RmdOperationMonitor.Instance.IsExecutingZalveliaAcceptCancel = true;
                Cursor.Current = Cursors.WaitCursor;
                // Each ZalveLia failure below is recorded as its own exception type rather than
                // rethrown, so that HandleFailureStates can choose between a message and a retry.
                ops.RevertLogicChanges(ar);
            }
            catch (CcwRmddMissingBackupException e1)
            {
                this.currentExceptionType = ZalveLiaExceptionType.MissingBackup;
                RmdLogUtilities.Error(Logger, e1.Message);
            }
            catch (CcwRmddRevertFailedException e2)
            {
                this.currentExceptionType = ZalveLiaExceptionType.RevertFailed;
                RmdLogUtilities.Error(Logger, e2.Message);
            }
            catch (CcwRmddBuildFailedException e3)
            {
                this.currentExceptionType = ZalveLiaExceptionType.RevertBuildFailed;
                RmdLogUtilities.Error(Logger, e3.Message);
            }
            catch (CcwRmddDownloadFailedException e4)
            {
                this.currentExceptionType = ZalveLiaExceptionType.RevertDownloadFaild;
                RmdLogUtilities.Error(Logger, e4.Message);
            }
            catch (CcwRmddBackupProjectException e5)
            {
                this.currentExceptionType = ZalveLiaExceptionType.RevertBackupFailed;
                RmdLogUtilities.Error(Logger, e5.Message);
            }
            catch (Exception e)
            {
                // Any other exception is recorded as Unknown, which HandleFailureStates reports
                // with the generic message.
                this.currentExceptionType = ZalveLiaExceptionType.Unknown;
                RmdLogUtilities.Error(Logger, e.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                RmdOperationMonitor.Instance.IsExecutingZalveliaAcceptCancel = false;
            }
            // The success path runs only when no catch has changed the field away from None.
            if (this.currentExceptionType == ZalveLiaExceptionType.None)
            {
                ops.ExitRunModeChange(false);
                // We put CCW window in Edit mode here on successful Revert.
                IRmdExecutableTask task = RmdFacade.GetExecutableTask(TaskTypes.ExitRmdMode);
                // Runs the executable task that the facade returns for ExitRmdMode, before the
                // state change is attempted.
                task.Execute();
                // Succeeded takes ChangeState's result, so the transaction fails if the state
                // manager refuses the move, even after a clean revert.
                base.Succeeded = Manager.ChangeState();
            }
            else
            {
                base.Succeeded = false;
            }
            // Restore the General output pane
            TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.ActivateGeneralOutputPane();
        }

        public override void HandleFailureStates()
        {
            switch (this.currentExceptionType)
            {
                case ZalveLiaExceptionType.MissingBackup:
                case ZalveLiaExceptionType.RevertFailed:
                case ZalveLiaExceptionType.RevertBuildFailed:
                case ZalveLiaExceptionType.RevertBackupFailed:
                    RMDHandleZalveLiaExceptionUtils.HandleWithMessagePopUp(Manager, this.currentExceptionType);
                    break;
                case ZalveLiaExceptionType.RevertDownloadFaild:
                    // Only a failed download offers a retry. The helper receives UserCancelled as
                    // input, and its result is written back to UserCancelled.
                    UserCancelled = RMDHandleZalveLiaExceptionUtils.HandleWithRetryAction(Manager, this.currentExceptionType, UserCancelled);
                    break;
                case ZalveLiaExceptionType.None:
                    // None means Execute recorded no ZalveLia exception, so the state machine is
                    // stopped and exited without an error message.
                    RMDHandleZalveLiaExceptionUtils.StopStateMachineAndExit(Manager);
                    break;
                default:
                    // Unknown and any other unlisted value end up here and are reported as
                    // Unknown.
                    RMDHandleZalveLiaExceptionUtils.HandleWithMessagePopUp(Manager, ZalveLiaExceptionType.Unknown);
                    break;
            }
        }
    }
}
