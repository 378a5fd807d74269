using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using System;
using System.Reflection;
using System.Windows.Forms;

using ControllerStatusRes = SELDALOR.Micro800.Globalization.ControllerStatusRes;
using CCWException = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException;
using ExceptionRes = SELDALOR.Micro800.Globalization.ExceptionRes;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Upload logical values configuration Transaction is created when uploading controller configration.
    /// This object help to define the changing states.
    /// This object can determine what to do when certain actions failed (notifying the user, etc.)
    /// </summary>
    public sealed class LogicalValuesUploadTransaction : DownloadUploadTransactionBase
    {

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="mgr">DownloadUploadManager object for this Transaction object.</param>
        public LogicalValuesUploadTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public LogicalValuesUploadTransaction(DownloadUploadTransactionBase old) : base(old) { }

        /// <summary>
        /// Check whether Logical Value will be uploaded.
        /// </summary>
        private bool IsLogicalValueValid
        {
            // Each rule below skips the logical-value upload, so all three must pass. For example,
            // MajorRev 6 skips it and MajorRev 7 allows it.
            get
            {
                if (this.Manager.Controller.ProductID.Revision.MajorRev < 7)
                {
                    return false;
                }

                // The controller here comes from DeviceInfo.Instance, not from Manager.Controller.
                if (DeviceInfo.Instance.Controller.IsMicro810())
                {
                    return false;
                }

                // Uncommitted changes in the connected controller also skip the upload, even on a
                // supported revision.
                if (ConnectedController.Instance.HaveUncommittedChanges())
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // Needs the controller online and either a download in progress or a finished yield
            // operation.
            return Manager.Controller.IsOnline &&
                   (
                       this.Manager.ControllerStatus.IsInDownload ||
                       this.Manager.YieldOperationCompleted
                   );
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
            // The project is saved before anything is read from the controller.
            SolutionItemsUtil.SaveProject();
            logger_.DebugFormat("Execute the action: upload logical values configuration");
            // When any rule above fails, nothing is uploaded, but the state still advances below.
            if (IsLogicalValueValid)
            {
                Manager.Controller.UploadLogicalValuesConfiguration();
            }
            Succeeded = Manager.ChangeState();
            // The out-of-box status is written after the state change, whether or not that change
            // succeeded.
            if (this.Manager.IsOutOfBoxUpload)
            {
                Manager.WriteOutOfBoxControllerUploadStatus();
            }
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
            string MSG_TITLE = ControllerStatusRes.DownloadUploadUploadingCaption;
            string queryMsg = String.Empty;

            logger_.DebugFormat("HandleFailureStates");
            DialogResult response;
            // A lost connection and any other failure offer the same Yes/No choice; only the
            // message text differs.
            if (false == Manager.Controller.IsOnline)
            {
                queryMsg = string.Format(ControllerStatusRes.ProgramModeTransactionNotConnectedMessage, this.UserActionName);
                MessageBoxButtons boxButtons = MessageBoxButtons.YesNo;
                response = CCWMessageBox.Show(queryMsg, MSG_TITLE, boxButtons, MessageBoxIcon.Exclamation);
                // Yes restarts the whole upload. Any other answer, including a closed dialog,
                // stops it.
                if (response == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: restart {0}", this.UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart); // start the upload over
                    Manager.ChangeState();
                }
                else // assume a null or No response
                {
                    logger_.DebugFormat("No: stop the {0}", this.UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                    Manager.ChangeState();
                }
            }
            else // not sure what other scenario to handle so let's ask for retry
            {
                queryMsg = string.Format(ControllerStatusRes.DeviceInfoUploadTransactionUpTransUploadFailedMessage, this.UserActionName);
                MessageBoxButtons boxButtons = MessageBoxButtons.YesNo;
                response = CCWMessageBox.Show(queryMsg, MSG_TITLE, boxButtons, MessageBoxIcon.Exclamation);
                // Same choice as above: Yes starts over, anything else stops.
                if (response == DialogResult.Yes)
                {
                    logger_.DebugFormat("Yes: start over");
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                    Manager.ChangeState();
                }
                else // assume a null or No response
                {
                    logger_.DebugFormat("No: stop the {0}", this.UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                    Manager.ChangeState();
                }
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
