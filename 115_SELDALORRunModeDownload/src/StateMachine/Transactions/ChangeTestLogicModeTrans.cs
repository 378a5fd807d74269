namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    using System;
    using System.Windows.Forms;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.StateMachine;
    using ZalveLia.CCW.ClientBase.Rmdd;
    using ZalveLia.Acf.Control;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;
    using System.Reflection;
    using SELDALOR.Logger;

    /// <summary>
    /// Defines the Change Test Logic Mode transaction class
    /// </summary>
    internal class ChangeTestLogicModeTrans : TransactionBase
    {

        #region Constructors
        /// <summary>
        /// Defines the Logger
        /// </summary>
        private static ICCWLogger _logger;

        /// <summary>
        /// Internal flag that indicates the build/runtime exception type
        /// </summary>
        private ZalveLiaExceptionType currentExceptionType;

        /// <summary>
        /// Gets the logger instance.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static ICCWLogger Logger
        {

            get
            {
                // instantiate the logger if its null
                if (null == _logger)
                {
                    _logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return _logger;
            }
        }
        /// <summary>
        /// Initializes a new instance of the ChangeTestLogicModeTrans class.
        /// Constructor that takes the state manager
        /// </summary>
        /// <param name="stateMgr">the state manager</param>
        public ChangeTestLogicModeTrans(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Checks preconditions
        /// </summary>
        /// <returns>True if preconditions are true, otherwise false</returns>
        public override bool CheckPreconditions()
        {
            IRmdStatusQuerier rmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            // Both being online and being in the run-mode feature are required before the change
            // is attempted.
            bool preResult = ConnectedController.IsOnline && rmdStatusQuerier.IsInRmd();
            return preResult;
        }

        /// <summary>
        /// Executes next transition state
        /// </summary>
        public override void Execute()
        {
            IRmdStatusQuerier rmdStatusQuerier = RmdFacade.GetRmdStatusQuerier();
            bool isInTestLogic = rmdStatusQuerier.IsInTestLogic();
            // Both values come from the same query, taken before the operation, so each holds the
            // state before the switch.
            bool isChangeValid = rmdStatusQuerier.IsInTestLogic();
            ZalveLia.CCW.ClientBase.Rmdd.ICcwRmddOperations ccwRmddOperations = RmdUtilities.GetCcwRmddOperations();
            IAcfResource resource = RmdFacade.GetAcfResource();
            try
            {
                // The wait cursor is reset in finally, whatever the outcome.
                Cursor.Current = Cursors.WaitCursor;
                // In test logic, the operation returns to run-mode change. Otherwise it starts
                // testing the current changes on the resource.
                if (isInTestLogic)
                {
                    ccwRmddOperations.EnterRunModeChange();
                }
                else
                {
                    ccwRmddOperations.TestLogicChanges(resource);
                }
            }
            catch (ZalveLia.CCW.ClientBase.Rmdd.CcwRmddBuildFailedException ex)
            {
                // Build failed, but since user can't change the mode any way it goes to the same step, its better to just show a failure and quit remote mode gracefully
                currentExceptionType = ZalveLiaExceptionType.TestLogicBuildFailed;
                // Each catch records the failure type for HandleFailureStates and logs the message
                // without rethrowing.
                RmdLogUtilities.Error(Logger, ex.Message);
            }
            catch (ZalveLia.CCW.ClientBase.Rmdd.CcwRmddMemoryException ex)
            {
                // Out of memory means standard .NET out of memory exception, and we should follow the standard handling for this kind of issue
                currentExceptionType = ZalveLiaExceptionType.Memory;
                RmdLogUtilities.Error(Logger, ex.Message);
            }
            catch (ZalveLia.CCW.ClientBase.Rmdd.CcwRmddTestFailedException ex)
            {
                // If the failure occurs during testing Test Logic, the user will be asked to choose an action, Retry or Cancel.
                currentExceptionType = ZalveLiaExceptionType.TestFailed;
                RmdLogUtilities.Error(Logger, ex.Message);
            }
            catch (ZalveLia.CCW.ClientBase.Rmdd.CcwRmddDownloadFailedException ex)
            {
                // If the failure occurs during downloading of Test Logic, the user will see a message that Test Logic failed to download, requesting that they download the project, and then select 'Enter Test Logic' to try again
                currentExceptionType = ZalveLiaExceptionType.TestLogicDownloadFailed;
                RmdLogUtilities.Error(Logger, ex.Message);
            }
            catch (ZalveLia.CCW.ClientBase.Rmdd.CcwRmddDebugFailedException ex)
            {
                // If the failure occurs during debugging of Test Logic, the user will see that the Test Logic debug failed due to a communication failure, request that they go online to download TL and try to debug again
                currentExceptionType = ZalveLiaExceptionType.DebugFailed;
                RmdLogUtilities.Error(Logger, ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is recorded as Unknown, which maps to the default message.
                currentExceptionType = ZalveLiaExceptionType.Unknown;
                RmdLogUtilities.Error(Logger, ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Only when no failure was recorded does the state change and the follow-up tasks run.
            if (ZalveLiaExceptionType.None == currentExceptionType)
            {
                Succeeded = Manager.ChangeState();
                // The follow-up task is chosen from the state before the switch: leaving test
                // logic runs QuitTestLogic, and entering it runs EnterTestLogic.
                ExecuteTestLogicPostTasks(isChangeValid);
            }
            else
            {
                Succeeded = false;
            }

            // The output pane is activated on both success and failure.
            Utility.ActivateGeneralOutputPane();
        }

        /// <summary>
        /// Execute test logic post tasks
        /// </summary>
        /// <param name="testLogicInprogress">boolean that indicates whether TL is in progress or not</param>
        private void ExecuteTestLogicPostTasks(bool testLogicInprogress)
        {
            // True means test logic was running, so the quit tasks apply.
            TaskTypes type = testLogicInprogress ? TaskTypes.QuitTestLogic : TaskTypes.EnterTestLogic;
            IRmdExecutableTask rmdExecutableTask = RmdFacade.GetExecutableTask(type);
            rmdExecutableTask.Execute();
        }

        /// <summary>
        /// HandleFailureStates for the transition
        /// </summary>
        public override void HandleFailureStates()
        {
            switch (currentExceptionType)
            {
                case ZalveLiaExceptionType.TestLogicBuildFailed:
                case ZalveLiaExceptionType.TestFailed:
                case ZalveLiaExceptionType.Memory:
                    // Build, test and memory failures show nothing here.
                    RMDHandleZalveLiaExceptionUtils.HandleWithNoAction(Manager);
                    break;
                case ZalveLiaExceptionType.DebugFailed:
                    RMDHandleZalveLiaExceptionUtils.HandleWithMessagePopUp(Manager, currentExceptionType);
                    break;
                case ZalveLiaExceptionType.TestLogicDownloadFailed:
                    // The retry helper returns the updated cancel flag, and it is stored for later
                    // calls.
                    UserCancelled = RMDHandleZalveLiaExceptionUtils.HandleWithRetryAction(Manager, currentExceptionType, UserCancelled);
                    break;
                case ZalveLiaExceptionType.None:
                    // No recorded failure here means the state change itself failed, so the
                    // machine is stopped.
                    RMDHandleZalveLiaExceptionUtils.StopStateMachineAndExit(Manager);
                    break;
                default:
                    RMDHandleZalveLiaExceptionUtils.HandleWithMessagePopUp(Manager, ZalveLiaExceptionType.Unknown);
                    break;
            }
        }
        #endregion
    }
}
