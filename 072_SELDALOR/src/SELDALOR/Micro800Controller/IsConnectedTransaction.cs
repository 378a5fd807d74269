using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.Micro800Controller
{
    using System.Windows.Forms;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.TransactionManager;
    using SELDALOR.UI.Framework;

    /// <summary>
    /// Transaction to take action as per connection status
    /// </summary>
    public sealed class IsConnectedTransaction : ScanItemTransaction
    {
        /// <summary>
        /// Checks whether the controller is connected or not
        /// Handles connection lost situation
        /// </summary>
        /// <param name="obj">Controller object</param>
        public override void Execute(object obj)
        {
            // The cast yields null for any other object type, and the next line would then throw,
            // so this transaction must only be scanned with a connected Micro800 controller.
            IMicro800ConnectedController controller = obj as IMicro800ConnectedController;

            //// Check Connection Lost.
            if (!controller.IsConnected() && controller.IsOnline)
            {
                // The flag is set before going offline so that code reacting to the offline change
                // can tell a lost link from a user disconnect.
                controller.IsConnectionLost = true;
                // Polling is stopped first so no further scan items run against a dead link while
                // the controller goes offline.
                controller.ScanManager.Stop();
                controller.GoOffline();
                
                // Show Connection Lost message
                CCWMessageBox.Show(
                    ControllerStatusRes.ConnectionLostMessage,
                    ControllerStatusRes.ConnectionLostCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        public override string Name
        {
            get { return this.GetType().Name; }
        }
    }
}
