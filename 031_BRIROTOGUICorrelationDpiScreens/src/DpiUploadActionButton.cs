/*
 * Upload action for DPI devices. Starting it runs a modal standard upload on the current port. Its
 * supported and enabled state comes from device-info data on that port and its node, and boot mode
 * in the last-read support bits can disable it.
 */
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
	public class DpiUploadActionButton : UploadActionButton, ICatalogObject
	{
		internal const string IDpiUploadActionButton = "C205009D-8C4A-433C-8779-0428F2899C95";

		/// <summary>
		/// Does nothing unless the current node is a DPI node. A failed upload result is shown as
		/// an error against the same window.
		/// </summary>
		public override void StartUpload()
		{
			if (CurrentModulePort.Node is IDpiNode)
			{
				var proc = new DpiModalProcess();
				ResultInfo res = proc.StandardUpload((DpiPort)CurrentModulePort.Module, Win32Window, DeviceName, false, UDCHost);

				TaskManager.ShowIfError(res, Win32Window);
			}
		}

		/// <summary>
		/// A module that is not a port gets a supported but disabled button with a not-supported
		/// tooltip. A port counts as supported only when its default module holds device info.
		/// </summary>
		protected override void UpdateEnabled()
		{
			IDpiDeviceInfoClass di;
			var node = CurrentModulePort.Node as IDpiNode;
			var port = CurrentModulePort.Module as DpiPort;
			if (CurrentModulePort.Module is DpiPort)
				Supported = (CurrentModulePort.Module as DpiPort).DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out di);
			else
			{
				Supported = true;
				Enabled = false;
				ToolTipText = uploadTitle + " - " + notSupportedText;
				return;
			}

			if (!Supported)
				return;

			// An unconnected node skips the boot-mode checks and stays enabled.
			if (object.ReferenceEquals(CurrentModulePort.Node.Connection, BRIROTO.DataModel.Connection_Unconnected.Instance))
			{
				Enabled = true;
				return;
			}

			// Disable if the device is in boot mode
			bool gen = true;
			bool boot = true;
			if (CurrentModulePort.Module is DpiPort)
			{
				if (node.PrimaryModule.Data_TryGetValue<IDpiDeviceInfoClass>(out di))
					if (DpiInterpreter.IsInBootMode(di.SupportBits.LastRead.Value_Data))
						boot = false;

				if (port.DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out di))
					if (DpiInterpreter.IsInBootMode(di.SupportBits.LastRead.Value_Data))
						gen = false;
			}

			// Disabled only when both the node's primary module and the port's device report boot
			// mode.
			Enabled = (gen) ? true : boot;
		}

        public ICatalogObject CloneWithoutData()
        {
            return new DpiUploadActionButton();
        }
    }
}
