/*
 * A download toolbar button for DSI devices. StartDownload runs the standard modal download for
 * the selected module's port and shows any error. UpdateEnabled allows the button only for a
 * module carrying DSI device info on a node whose connection is the unconnected instance.
 */
using System.ComponentModel;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.BasicObjectsConnection;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    public class DsiDownloadActionButton : DownloadActionButton, ICatalogObject
    {
        internal new const string IDsiDownloadActionButton = "E7A429D2-6F54-4E95-A3B8-1A9407156175";

        public override void StartDownload()
        {
            // Stays null when the node is not a DSI node, so nothing is downloaded and no error is
            // shown.
            ResultInfo ri = null;
            if (CurrentModulePort.Node is IDsiNode)
            {
                ModalProcessModuleInfo pmInfo = new ModalProcessModuleInfo()
                {
                    ModulePort = ((IDsiNode)CurrentModulePort.Node).GetPort(CurrentModulePort.Module as Module),
                    Node = CurrentModulePort.Node,
                    NodeName = CurrentModulePort.Node.Description,
                    UserToken = null
                };
                ri = ModalProcess.StandardDownload(pmInfo, Win32Window, UDCHost);
            }
            if (ri.IsNotNull())
            {
                BRIROTO.GUI.Utilities.TaskManager.ShowIfError(ri, Win32Window);
            }
        }

        protected override void UpdateEnabled()
        {
            INode node = CurrentModulePort.Node;
            IDsiDeviceInfo di;
            Module mod = CurrentModulePort.Module as Module;
            if (mod.IsNotNull())
            {
                // A module without DSI device info, or no module at all, still reports Supported
                // but is disabled with a "not supported" tooltip.
                Supported = mod.Data_TryGetValue<IDsiDeviceInfo>(out di);
                if (!Supported)
                {
                    Supported = true;
                    Enabled = false;
                    ToolTipText = downloadText + " - " + notSupportedText;
                    return;
                }
            }
            else
            {
                Supported = true;
                Enabled = false;
                ToolTipText = downloadText + " - " + notSupportedText;
                return;
            }

            // The connection is compared by reference against the shared unconnected instance, and
            // any other connection disables the button.
            if (!object.ReferenceEquals(CurrentModulePort.Node.Connection, Connection_Unconnected.Instance))
            {
                Enabled = false;
                return;
            }

            Enabled = true;
        }

        public ICatalogObject CloneWithoutData()
        {
            // Returns a fresh button holding none of this instance's state.
            return new DsiDownloadActionButton();
        }
    }
}
