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
    /// Download Logical Value configuration Transaction is created when trying to download controller configration.
    /// This object help to define the changing states.
    /// This object can determine what to do when certain actions failed (notifying the user, etc.)
    /// </summary>
    public sealed class LogicalValuesDownloadTransaction : DownloadUploadTransactionBase
    {

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="mgr">DownloadUploadManager object for this Transaction object.</param>
        public LogicalValuesDownloadTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public LogicalValuesDownloadTransaction(DownloadUploadTransactionBase old) : base(old) { }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // Needs the yield operation finished, the controller online, and the controller out of
            // Run mode.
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
            logger_.DebugFormat("Execute the action: download logical values configuration");
            // Runs only when the bit with value 2 is set in DownloadOption. For example, 3
            // downloads the values and 1 skips them.
            if ((Manager.DownloadOption & 2) != 0)
            {
                Manager.Controller.DownloadLogicalValuesConfiguration();
            }

            // The state advances whether or not the values were downloaded.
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

            // No dialog is shown in this method. Each branch records its message through
            // SetDownloadFailed and then changes the operation.
            String queryMsg = string.Empty;
            // A lost connection skips this step instead of stopping the whole download.
            if (false == this.Manager.Controller.IsOnline)
            {
                queryMsg = String.Format(ControllerStatusRes.CommsDownloadTransactionConnectionLostMessage,
                                 UserActionName);
                this.Manager.SetDownloadFailed(queryMsg);
                logger_.DebugFormat("OK: terminate the {0} operation", UserActionNameToLog);
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Skip);
                Manager.ChangeState();
            }
            else if (Manager.ControllerStatus.HasMajorError)
            {
                // The code is read from the current system status and is shown together with its
                // description.
                ushort majorErrCode = Manager.Controller.CurrentSystemStatus.MajorErrorCode;
                queryMsg = String.Format(ControllerStatusRes.CommsDownloadTransactionDownTransMajorErrorHaltedMessage                    
                    , UserActionName, majorErrCode, TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.SystemStatus.GetMajorErrorCodeDescription(majorErrCode));
                this.Manager.SetDownloadFailed(queryMsg);
                logger_.DebugFormat("Major Error Found, Stop the {0}", UserActionNameToLog);
                // A major fault is the only case that stops the download; the other branches skip.
                Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                Manager.ChangeState();    // Major fault: terminates the transaction, and stops the download process
            } // ControllerStatus.HasMajorError == true
            else // not sure what other scenario to handle so let's return a failed result, but still continue other transactions.
            {
                // Any other failure is recorded and skipped, so the remaining steps still run.
                queryMsg = String.Format(ControllerStatusRes.CommsDownloadTransactionActionFailedMessage, UserActionName);
                this.Manager.SetDownloadFailed(queryMsg);
                logger_.DebugFormat("OK: terminate the {0}", UserActionNameToLog);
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
