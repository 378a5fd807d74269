/*
 * Runs the accept step of a run-mode logic change while the controller is online and in RMD.
 * Execute shows a wait cursor and raises the monitor's accept and cancel flag around the ZalveLia
 * accept call, and records any failure as an exception type instead of throwing. Only on success
 * does it exit run-mode change, advance the state machine and run the exit RMD task.
 * HandleFailureStates then acts on the recorded type by offering a retry, showing a message, or
 * stopping the machine.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ZalveLia.Acf.Control;
using ZalveLia.CCW.ClientBase.Rmdd;
using SELDALOR.Logger;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    /// <summary>
    /// Accepts the run-mode logic changes through the ZalveLia RMD operations, then leaves run-mode
    /// change and moves the state machine on.
    /// </summary>
    internal class ExecuteZalveLiaAcceptTrans : TransactionBase
    {
        private static ICCWLogger _logger;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static ICCWLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return _logger;
            }
        }
        /// <summary>
        /// Execute never resets this to None, so a type recorded by an earlier failed run of the
        /// same instance stays in place.
        /// </summary>
        private ZalveLiaExceptionType currentExceptionType = ZalveLiaExceptionType.None;

        public ExecuteZalveLiaAcceptTrans(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }

        public override bool CheckPreconditions()
        {
            IRmdStatusQuerier querier = RmdFacade.GetRmdStatusQuerier();
            // Both conditions must hold: the controller must be online, and RMD must already be
            // active.
            bool canAccept = ConnectedController.Instance.IsOnline && querier.IsInRmd();
            return canAccept;
        }

        public override void Execute()
        {
            ICcwRmddOperations ccwRmddOpteraions = RmdUtilities.GetCcwRmddOperations();
            IAcfResource acfResource = RmdFacade.GetAcfResource();

            // The specific exception types are caught before the general one, so each failure maps
            // to its own type, and anything else becomes Unknown.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                RmdOperationMonitor.Instance.IsExecutingZalveliaAcceptCancel = true;
                ccwRmddOpteraions.AcceptLogicChanges(acfResource);
            }
            catch (CcwRmddBackupProjectException backupEx)
            {
                currentExceptionType = ZalveLiaExceptionType.AcceptBackupFailed;
                RmdLogUtilities.Error(Logger, backupEx.Message);
            }
            catch (CcwRmddAcceptFailedException acceptEx)
            {
                currentExceptionType = ZalveLiaExceptionType.AcceptFailed;
                RmdLogUtilities.Error(Logger, acceptEx.Message);
            }
            catch (Exception ex)
            {
                currentExceptionType = ZalveLiaExceptionType.Unknown;
                RmdLogUtilities.Error(Logger, ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                RmdOperationMonitor.Instance.IsExecutingZalveliaAcceptCancel = false;
            }

            // The exit, state change and exit task run only after a clean accept, and in that
            // order.
            if (currentExceptionType == ZalveLiaExceptionType.None)
            {
                //exit remote debug mode
                ccwRmddOpteraions.ExitRunModeChange(false);

                // This is true only if ChangeState moved to a different state object.
                Succeeded = Manager.ChangeState();

                IRmdExecutableTask executableTask = RmdFacade.GetExecutableTask(TaskTypes.ExitRmdMode);
                executableTask.Execute();
            }
            else
            {
                Succeeded = false;
            }

            // The output pane is activated whether the accept succeeded or failed.
            Utility.ActivateGeneralOutputPane();
        }
        public override void HandleFailureStates()
        {
            switch (currentExceptionType)
            {
                case ZalveLiaExceptionType.AcceptFailed:
                    // Only AcceptFailed offers a retry, and the helper's answer replaces
                    // UserCancelled.
                    UserCancelled = RMDHandleZalveLiaExceptionUtils.HandleWithRetryAction(Manager, currentExceptionType, UserCancelled);
                    break;
                case ZalveLiaExceptionType.AcceptBackupFailed:
                    RMDHandleZalveLiaExceptionUtils.HandleWithMessagePopUp(Manager, currentExceptionType);
                    break;
                case ZalveLiaExceptionType.None:
                    // A clean accept still reaches this method, and here it stops the state
                    // machine.
                    RMDHandleZalveLiaExceptionUtils.StopStateMachineAndExit(Manager);
                    break;
                default:
                    RMDHandleZalveLiaExceptionUtils.HandleWithMessagePopUp(Manager, ZalveLiaExceptionType.Unknown);
                    break;
            }
        }
    }

}
