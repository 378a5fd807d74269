using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using System;
using System.Reflection;
using System.Windows.Forms;

using ControllerStatusRes = SELDALOR.Micro800.Globalization.ControllerStatusRes;
using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;
using ExceptionRes = SELDALOR.Micro800.Globalization.ExceptionRes;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Download communication configuration Transaction is created when trying to download controller configration.
    /// This object help to define the changing states.
    /// This object can determine what to do when certain actions failed (notifying the user, etc.)
    /// </summary>
    public sealed class CommunicationDownloadTransaction : DownloadUploadTransactionBase
    {

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="mgr">DownloadUploadManager object for this Transaction object.</param>
        public CommunicationDownloadTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public CommunicationDownloadTransaction(DownloadUploadTransactionBase old) : base(old) { }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // The download is allowed only after the yield operation, while online, and when the
            // controller is not in Run mode.
            return Manager.YieldOperationCompleted && Manager.Controller.IsOnline && (!Manager.ControllerStatus.IsInRunMode);
        }

        /// <summary>
        ///  Take some action if the transaction can not proceed.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
            // there's nothing we can do.
        }

        /// <summary>
        /// Execute the transaction.
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: download communication configuration");
            bool isChanged = false;
            // When the download reports a change, the current link is dropped and the rest of the
            // operation is skipped.
            Manager.Controller.DownloadCommsConfiguration(out isChanged);
            if (isChanged)
            {
                logger_.DebugFormat("Existing communication is disrupted, disconnect.");
                Manager.Controller.GoOffline();
                // Skip is set before ChangeState, so the state change that follows already uses
                // it.
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Skip);
            }            
            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Validate the result of the transaction.
        /// </summary>
        /// <returns>True if the transaction delivered the expected results.</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");
            return Succeeded; // nothing to check except the result of the controller read.
        }

        /// <summary>
        /// Take some action based on the results of the transaction.
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");
            // The title here is a literal, not a resource string as in the other transactions.
            string MSG_TITLE = "Connected Components Workbench";
            string queryMsg = string.Empty;
            string queryMsg1 = string.Empty;
            string queryMsg_OnOutputPane = string.Empty;
            MessageBoxButtons boxButtons;

            // Every branch shows an OK-only error box and writes the message to the output
            // window's General pane. It then changes the operation.
            if (false == this.Manager.Controller.IsOnline)
            {
                queryMsg = String.Format(ControllerStatusRes.CommsDownloadTransactionConnectionLostMessage,
                    UserActionName);
                // The box wraps the message in OperationUnableContinueMessage, while the output
                // pane gets only the inner message.
                queryMsg1 = String.Format(ControllerStatusRes.OperationUnableContinueMessage, UserActionName, queryMsg);
                boxButtons = MessageBoxButtons.OK;
                CCWMessageBox.Show(queryMsg1, MSG_TITLE, boxButtons, MessageBoxIcon.Error);
                queryMsg_OnOutputPane = string.Format(Micro800.Globalization.PresentationAndUIRes.ErrorOutputMessageFormat, queryMsg);
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(
                    queryMsg_OnOutputPane, false);
                logger_.DebugFormat("OK: terminate the {0} operation", UserActionNameToLog);
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Skip);
                Manager.ChangeState();
            }
            else if (Manager.ControllerStatus.HasMajorError)
            {
                ushort majorErrorCode = Manager.Controller.CurrentSystemStatus.MajorErrorCode;
                queryMsg = String.Format(ControllerStatusRes.CommsDownloadTransactionDownTransMajorErrorHaltedMessage
                    , UserActionName, majorErrorCode, TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.SystemStatus.GetMajorErrorCodeDescription(majorErrorCode));
                // This box shows the major-error message directly, without the wrapping used in
                // the other two branches.
                CCWMessageBox.Show(queryMsg, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                queryMsg_OnOutputPane = string.Format(Micro800.Globalization.PresentationAndUIRes.ErrorOutputMessageFormat, queryMsg);
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(
                    queryMsg_OnOutputPane, false);
                logger_.DebugFormat("Major Error Found, Stop the {0}", UserActionNameToLog);
                // A major fault stops the download; the other two branches only skip this step.
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                Manager.ChangeState();    // Major fault: terminates the transaction, and stops the download process
            } // ControllerStatus.HasMajorError == true
            else // not sure what other scenario to handle so let's return a failed result, but still continue other transactions.
            {
                queryMsg = String.Format(ControllerStatusRes.CommsDownloadTransactionActionFailedMessage, UserActionName);
                queryMsg1 = String.Format(ControllerStatusRes.OperationUnableContinueMessage, UserActionName, queryMsg);

                boxButtons = MessageBoxButtons.OK;
                CCWMessageBox.Show(queryMsg1, MSG_TITLE, boxButtons, MessageBoxIcon.Error);
                queryMsg_OnOutputPane = string.Format(Micro800.Globalization.PresentationAndUIRes.ErrorOutputMessageFormat, queryMsg);
                CCWShellUtilities.CCWShellUtilities.Instance.WriteToOutputWindowGeneralPane(
                    queryMsg_OnOutputPane, false);
                logger_.DebugFormat("OK: terminate the {0}", UserActionNameToLog);
                // Any other failure is reported and skipped, so later transactions still run.
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Skip);
                Manager.ChangeState();
            }
        }

        #region member variables

        /// <summary>
        /// Logger object.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion member variables
    }
}
