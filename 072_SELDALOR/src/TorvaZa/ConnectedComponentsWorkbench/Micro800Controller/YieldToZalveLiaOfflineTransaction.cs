using CCWLogger = SELDALOR.Logger;
using Micro800 = SELDALOR.Micro800;
using System.Windows.Forms;
using SELDALOR.UI.Framework;
using SELDALOR.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// represents the Yield to ZalveLia transactionn
    /// </summary>
    public sealed class YieldToZalveLiaOfflineTransaction : DownloadUploadTransactionBase
    {
        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="YieldToZalveLiaOfflineTransaction" /> class. 
        /// </summary>
        /// <param name="mgr">The c.f.manager context (Tally object).</param>
        public YieldToZalveLiaOfflineTransaction(DownloadUploadManager mgr) 
            : base(mgr)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="YieldToZalveLiaOfflineTransaction" /> class. 
        /// </summary>
        /// <param name="old">old transaction (simple copy ctor)</param>
        public YieldToZalveLiaOfflineTransaction(DownloadUploadTransactionBase old) 
            : base(old)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Check Preconditions
        /// </summary>
        /// <returns>true, if preconditions satisfied</returns>
        public override bool CheckPreconditions()
        {
            logger_.DebugFormat("Check Preconditions");

            return true;
        }

        /// <summary>
        /// attempt to fix unsatisfied preconditions.
        /// </summary>
        public override void TakeCorrectiveAction()
        {
        }

        /// <summary>
        /// Execute the transaction
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: yield to ZalveLia (offline).");

            // set Manager.SetYieldToZalveLia()
            // and push this transaction, so we'll pick it up when we disconnect
            if (!Manager.YieldToZalveLia)
            {
                Manager.SetYieldToZalveLia();
                // This transaction is pushed back onto the stack so it is picked up again on
                // disconnect.
                Manager.PushTransaction(this);
            }

            Succeeded = Manager.ChangeState();
        }

        /// <summary>
        /// Check Postconditions
        /// </summary>
        /// <returns>true, if postconditions satisfied</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            return Succeeded;
        }

        /// <summary>
        /// Handle Failure States
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            // this should not happen, really. for the moment, ask at user's discretion.
            if (!Manager.DeviceInfoXchgCompleted)
            {
                // show the user
                string caption = Micro800.Globalization.ControllerStatusRes.DownloadUploadBuildingCaption;
                string msg = Micro800.Globalization.ControllerStatusRes.YieldToZalveLiaTransactionDataExchangeFailedMessage;

                // Retry is offered only after the yield operation has completed. Otherwise only OK
                // is shown, which falls into the stop branch below.
                MessageBoxButtons buttons = Manager.YieldOperationCompleted ? MessageBoxButtons.RetryCancel : MessageBoxButtons.OK;
                DialogResult result = CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Exclamation);

                if (result == DialogResult.Retry)
                {
                    logger_.DebugFormat("Retry: restart {0}", UserActionNameToLog);
                    // The controller goes online again before the restart verb is set, so the
                    // restarted operation begins from a connected state.
                    Manager.Controller.GoOnline(Manager.CurrentUserAction);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Restart);
                    Manager.ChangeState();
                }
                else
                {
                    logger_.DebugFormat("{0}: stop the {1}", result.ToString(), UserActionNameToLog);
                    Manager.ChangeOperation(DownloadUploadManager.eVerbs.Stop);
                    Manager.ChangeState();
                }
            }
        }

        #endregion  
        #region Fields
        /// <summary>
        /// logger
        /// </summary>
        private static CCWLogger.CCWLogger logger_ = CCWLogger.CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Fields
    }
}
