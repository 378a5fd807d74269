using System.Drawing;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using ElnoVan;
using log4net;

namespace BRIROTO.Comm{
    /// <summary>
    /// Abstract class allowing applications to return dependent information to the Communication browsers
    /// </summary>
    public abstract class BrowserItemDependency{
        /// <summary>
        /// Default approves every selection; override to reject a device whose selection path does
        /// not satisfy the application's dependency.
        /// </summary>
        public virtual bool IsDeviceSelectedOK(string deviceName, string assignedName, string selectionPath){
            return true;
        }

        /// <summary>
        /// Default reports no status text or image and returns true.
        /// </summary>
        public virtual bool DeviceSelectionMessage(string deviceName, string assignedName, string selectionPath, out string statusMsg, out Image statusImage){
            statusMsg = string.Empty;
            statusImage = null;
            return true;
        }
    }
}
