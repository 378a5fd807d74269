/*
 * Provides a download action for DPI device ports. When the port has DPI device info, the action
 * is supported, and it is enabled only while the node is unconnected. On click it runs a standard
 * download through DpiModalProcess and reports any error. Nodes that are not DPI nodes get a
 * supported but disabled button with a not-supported tooltip.
 */
using BRIROTO.ActionButton;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
    public class DpiDownloadActionButton : DownloadActionButton, ICatalogObject
    {
        internal const string IDpiDownloadActionButton = "9C417B8B-642D-4CE6-89E3-80EA7BB328EB";


        /// <summary>
        /// Only DPI nodes start a download; for any other node resultInfo stays null and nothing is
        /// shown.
        /// </summary>
        public override void StartDownload()
        {
            BasicObjects.ResultInfo resultInfo = null;
            if (CurrentModulePort.Node is StdDrive.DPI.Node.IDpiNode)
            {
                DpiModalProcess smpdmp = new DpiModalProcess();
                resultInfo = smpdmp.StandardDownload((DpiPort) CurrentModulePort.Module, Win32Window, DeviceName,
                    false, UDCHost);
            }

            if (!ReferenceEquals(resultInfo, null))
            {
                TaskManager.ShowIfError(resultInfo, Win32Window);
            }
        }

        protected override void UpdateEnabled()
        {
            if (CurrentModulePort.Node is StdDrive.DPI.Node.IDpiNode)
            {
                // Native DPI nodes:
                // Simply check if module is DPI port and has a Device Info
                IDpiDeviceInfoClass info;
                // Supported depends on device info alone, while Enabled is decided below
                // regardless of it.
                Supported = (CurrentModulePort.Module as DpiPort).DefaultModule.Data_TryGetValue(out info);
            }
            else
            {
                Supported = true;
                Enabled = false;
                ToolTipText = downloadText + " - " + notSupportedText;
                return;
            }

            // check if the port is connected
            if (!ReferenceEquals(CurrentModulePort.Node.Connection, DataModel.Connection_Unconnected.Instance))
            {
                // Any connection other than the unconnected singleton disables the button.
                Enabled = false;
                return;
            }

            Enabled = true;
        }

        /// <summary>
        /// Returns a fresh button in its default state; nothing is copied from this instance.
        /// </summary>
        public ICatalogObject CloneWithoutData()
        {
            return new DpiDownloadActionButton();
        }
    }
}
