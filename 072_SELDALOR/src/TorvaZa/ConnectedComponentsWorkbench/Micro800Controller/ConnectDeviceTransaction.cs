/*
 * Connects a controller inside a transaction and decides what happens when the connection fails.
 * Execute first asks the shared connection manager for permission, and only connects the
 * controller if permission is granted. The controller's ChangeState result becomes Succeeded,
 * which CheckPostconditions returns and HandleFailureStates tests. On failure, the user sees one
 * of two messages. A missing permission sends the Offline verb. Any other failure offers Retry,
 * which restarts the pipe server and sends Restart, or Cancel, which sends Offline.
 */
using CCWLogger = SELDALOR.Logger;
using Micro800 = SELDALOR.Micro800;
using System;
using System.Windows.Forms;
using SELDALOR.CommsUtility;
using SELDALOR.Micro800Controller;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// transaction that initiates a connection.
    /// </summary>
    public sealed class ConnectDeviceTransaction : ConnectedControllerBaseTransaction
    {
        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectDeviceTransaction" /> class. 
        /// </summary>
        /// <param name="controller">The controller to connect.</param>
        public ConnectDeviceTransaction(ConnectedController controller) : base(controller)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectDeviceTransaction" /> class. 
        /// </summary>
        /// <param name="old">old transaction (simple copy ctor)</param>
        public ConnectDeviceTransaction(ConnectDeviceTransaction old) : base(old)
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
            // A missing controller is the only failing case, and it throws instead of returning
            // false, so the method otherwise returns true.
            if (Controller == null)
            {
                throw new ArgumentNullException();
            }

            logger_.DebugFormat("Check Preconditions");

            return true;
        }

        /// <summary>
        /// Execute the transaction
        /// </summary>
        public override void Execute()
        {
            logger_.DebugFormat("Execute the action: connect to the controller.");

            // Succeeded first holds the permission result; when it is false, no connection is
            // attempted and HandleFailureStates runs with Succeeded still false.
            Succeeded = CCWControllerConnectionManager.Instance.RequestConnPermission();

            if (Succeeded)
            {
                // The outcome of ConnectToDevice is not kept; Succeeded takes ChangeState's result
                // instead.
                Controller.ConnectToDevice();

                // even if above method failed, we must check the controller state here and change the c.f.manager state accordingly.
                Succeeded = Controller.ChangeState();
            }
        }

        /// <summary>
        /// Check Postconditions
        /// </summary>
        /// <returns>true, if postconditions satisfied</returns>
        public override bool CheckPostconditions()
        {
            logger_.DebugFormat("Check Postconditions");

            // Returns only the Succeeded value that Execute left; no controller state is re-read
            // here.
            return Succeeded;
        }

        /// <summary>
        /// Handle Failure States
        /// </summary>
        public override void HandleFailureStates()
        {
            logger_.DebugFormat("HandleFailureStates");

            // Nothing is shown or changed after a successful connection.
            if (!Succeeded)
            {
                // When permission is missing, there is no retry option: the user only acknowledges
                // the message, and the controller is sent the Offline verb.
                if (!CCWControllerConnectionManager.Instance.HasConnPermission)
                {
                    CCWMessageBox.Show(
                        Micro800.Globalization.GeneralUtilitesRes.ControllerConnectionPermissionExceptionMessage,
                        Micro800.Globalization.PresentationAndUIRes.ConnectedComponentsCaption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);

                    logger_.DebugFormat("Cancel: quit the transaction stream due to connection permission.");
                    // Each branch sets a verb with ChangeOperation and then calls ChangeState, so
                    // the controller's next step follows that verb.
                    Controller.ChangeOperation(ConnectedController.eVerbs.Offline);
                    Controller.ChangeState();
                }
                else
                {
                    string caption = Micro800.Globalization.ControllerStatusRes.OnlineOflineConnectToDeviceCaption;
                    string msg = string.Empty;

                    msg = Micro800.Globalization.ControllerStatusRes.ConnectDeviceTransactionConnectionFailedMessage;

                    MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
                    // With RetryCancel, any result other than Retry, including closing the dialog,
                    // falls into the Offline branch.
                    DialogResult result = CCWMessageBox.Show(msg, caption, buttons, MessageBoxIcon.Exclamation);

                    if (result == DialogResult.Retry)
                    {
                        // Before retrying, the pipe communication server is restarted, and then
                        // the Restart verb makes the controller repeat the connection.
                        CCWControllerConnectionManager.Instance.RestartPipeCommunicationServer();
                        logger_.DebugFormat("Retry: repeat the transaction");
                        Controller.ChangeOperation(ConnectedController.eVerbs.Restart);
                        Controller.ChangeState();
                    }
                    else
                    {
                        logger_.DebugFormat("Cancel: quit the transaction stream");
                        Controller.ChangeOperation(ConnectedController.eVerbs.Offline);
                        Controller.ChangeState();
                    }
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
