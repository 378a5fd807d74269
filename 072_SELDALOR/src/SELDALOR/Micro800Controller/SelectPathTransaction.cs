/*
 * Makes sure the controller has a path to its device as one transaction step, and prompts for a
 * path only when none is set yet. Preconditions pass whenever a controller exists. Execute then
 * lets the controller change state and records the result as Succeeded. On failure the user may
 * retry, which restarts the controller's operation; otherwise the controller goes offline.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using SELDALOR.Micro800.Globalization;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// SelectPathTransaction
    /// </summary>
    public sealed class SelectPathTransaction : ConnectedControllerBaseTransaction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">Owner</param>
        public SelectPathTransaction(ConnectedController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="old">An existing SelectPathTransaction instance</param>
        public SelectPathTransaction(SelectPathTransaction old)
            : base(old)
        {
        }
        
        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override Boolean CheckPreconditions()
        {
            if (this.Controller == null)
            {
                throw new ArgumentNullException();
            }

            logger_.DebugFormat("Check Preconditions");
            // With a controller present nothing needs correcting, so the preconditions pass at
            // once.
            return true;
        }
        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: select a path to a controller.");

            // A path that is already set, for example by an earlier attempt, is reused without
            // prompting; only a null or empty path opens the selection.
            if (String.IsNullOrEmpty(this.Controller.SelectedPath))
            {
                this.Controller.SelectPathToDevice();
            }

            // Succeeded reflects the state change alone, not whether a path was selected.
            this.Succeeded = this.Controller.ChangeState();
        }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override Boolean CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            return this.Succeeded;
        }

        /// <see cref="SELDALOR.TransactionManager.ITransaction"/>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            if (!this.Succeeded)
            {
                // The Retry and Cancel choice is offered only when the controller reports a valid
                // selected path; otherwise the code falls through straight to going offline.
                if (this.Controller.HasValidSelectedPath)
                {
                    String caption = ControllerStatusRes.OnlineOflineConnectToDeviceCaption;

                    String message = ControllerStatusRes.SelectPathTransactionInvalidPathMessage;

                    MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
                    
                    DialogResult response = CCWMessageBox.Show(message, caption, buttons, MessageBoxIcon.Warning);

                    // Only Retry restarts the operation; Cancel, or closing the box, falls through
                    // to the offline step below.
                    if (response == DialogResult.Retry)
                    {
                        logger_.DebugFormat("Retry: repeat the transaction");

                        this.Controller.ChangeOperation(ConnectedController.eVerbs.Restart);

                        this.Controller.ChangeState();

                        return;
                    }
                }

                logger_.DebugFormat("Cancel: quit the transaction stream");

                // Reached when there is no valid path, or after any reply other than Retry.
                this.Controller.ChangeOperation(ConnectedController.eVerbs.Offline);

                this.Controller.ChangeState();
            }
        }

        /// <summary>
        /// Logger
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
