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
    /// Upload controller identity Transaction is created when uploading controller configration.
    /// It uploads the controller device info and info model.
    /// This object help to define the changing states.
    /// This object can determine what to do when certain actions failed (notifying the user, etc.)
    /// </summary>
    public sealed class DeviceInfoUploadTransaction : DownloadUploadTransactionBase
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="mgr">DownloadUploadManager object for this Transaction object.</param>
        public DeviceInfoUploadTransaction(DownloadUploadManager mgr)
            : base(mgr)
        {
            // nothing else to do
        }

        /// <summary>
        /// The conversion constructor.
        /// </summary>
        /// <param name="old">Another transaction object</param>
        public DeviceInfoUploadTransaction(DownloadUploadTransactionBase old) : base(old) { }
 
        /// <summary>
        /// Validate if the transaction can proceed or not.
        /// </summary>
        /// <returns>True if the transaction can proceed, or False if the transaction can not proceed.</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");
            // Same rule as the logical-values upload: online, and either downloading or with the
            // yield operation finished.
            return Manager.Controller.IsOnline &&
                   (
                       this.Manager.ControllerStatus.IsInDownload
                       || this.Manager.YieldOperationCompleted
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
            logger_.DebugFormat("Execute the action: upload the controller configuration (DeviceInfo).");
            // Completion is marked only when PerformUpload returns true, but the state still
            // advances when it returns false.
            if (Manager.Controller.PerformUpload())
            {
                Manager.SetDeviceInfoXchgCompleted(); // mark it down.
            }
            Succeeded = Manager.ChangeState();
            // Written after the state change, whether or not that change succeeded.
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
            return Succeeded; // nothing to check except the result of the controller upload.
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
            // A lost connection and any other failure both offer Yes/No; only the message text
            // differs.
            if(false == Manager.Controller.IsOnline)
            {
                queryMsg = String.Format(ControllerStatusRes.DownloadUploadModeTransactionNotConnectedMessage, this.UserActionName);
                MessageBoxButtons boxButtons = MessageBoxButtons.YesNo; 
                response = CCWMessageBox.Show(queryMsg, MSG_TITLE, boxButtons, MessageBoxIcon.Exclamation);
                // Yes restarts the upload from the beginning. Any other result, including a closed
                // dialog, stops it.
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
                queryMsg = String.Format(ControllerStatusRes.DeviceInfoUploadTransactionUpTransUploadFailedMessage, this.UserActionName);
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
