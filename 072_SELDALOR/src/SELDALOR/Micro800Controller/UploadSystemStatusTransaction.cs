using System;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;


namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Scan item that refreshes the controller's system status during polling.
    /// </summary>
    public sealed class UploadSystemStatusTransaction : ScanItemTransaction
    {
        /// <summary>
        /// Uploads the system status of the controller and goes offline
        /// if the upload fails.
        /// </summary>
        public override void Execute(object obj)
        {
            // The argument must be an IMicro800ConnectedController; any other type makes
            // controller null and the next line throws.
            IMicro800ConnectedController controller = obj as IMicro800ConnectedController;
            bool success = controller.UploadSystemStatus();
            if (! success)
            {
                // Going offline on a failed read stops polling a device that no longer answers.
                controller.GoOffline();
            }
        }

        public override String Name
        {
            get { return this.GetType().Name; }
        }
    }
}
