using System;
using System.Linq;
using System.Windows.Forms;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.GUI.Correlation.DpiScreens.Properties;

using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
	class DisconnectProc
	{
		internal DisconnectProc() { }

		/// <summary>
		/// Returns early with success when the node is wholly offline. A Cancel answer returns a
		/// canceled result before anything changes. Yes uploads first and returns the failure
		/// result, leaving the node connected, if the upload fails.
		/// </summary>
		internal ResultInfo Disconnect(IWin32Window topWindow, IDpiNode onlineNode, bool uploadRequested, bool allowCancel, Action<Node> nodeChanged)
		{
			DialogResult dr;

			// Don't mess with anything if node is not connected to anything
			if (onlineNode.Connection.IsWhollyOffline())
				return ResultInfo.GetSuccessResult();

			// **********************
			// Determine what to do about online data upload
			// **********************
			if (uploadRequested)
			{
				// Without cancel the prompt offers only Yes or No, and a boot mode device only
				// gets an OK notice that is turned into No.
				if (allowCancel)
					dr = PromptForUploadWithCancel(onlineNode, topWindow);
				else
					dr = PromptForUploadNoCancel(onlineNode);
			}
			else
			{
				// No upload was asked for, so the node is disconnected without prompting.
				dr = DialogResult.No;
			}

			if (dr == DialogResult.Cancel)
				return ResultInfo.GetCanceledResult();

			// **********************
			// Upload if requested
			// **********************
			if (dr == DialogResult.Yes)
			{
				TaskManager tm;
				Task task;
				ResultInfo res;

				// Upload the data from the online node.
				tm = new TaskManager(topWindow, LongTaskOptions.AllowCancel, CommonStrings.UploadingTitle);
				// Timed updates are paused during the upload and resumed right after it, before
				// the result is checked, so they are resumed on failure too.
				TimedUpdates.Pause(onlineNode.Connection);
				task = tm.CreateTask(onlineNode.UploadModuleData, null, onlineNode.LargeImage, onlineNode.Connection.ConnectionPath);
				res = task.Run().ResultInfo;
				TimedUpdates.Resume(onlineNode.Connection);
				if (!res.IsSuccess)
				{
					tm.ShowIfError(res);
					return res;
				}

				// Only reached after a successful upload, so base cache data is replaced only from
				// a complete upload.
				onlineNode.PushAllDataToBaseCache(LoadConfigOptions.DoEverything);
			}

			// **********************
			// Disconnect node
			// **********************
			if (!onlineNode.BaseCache.DataLoaded)
			{
				// Device removed without data being loaded.
				// Find topmost, delete it
				IDpiNode n = onlineNode;
				while (n.BaseCache != null) n = n.BaseCache;
				// With no loaded base data nothing is kept: the outermost cache node is removed
				// from the project and disposed.
				DpiModalProcess.DeleteNodeRequest((Node)n);
				n.Dispose();
			}
			else
			{
				// Get the most basic cached node, base node, disconnect it, separate the cached data
				
				IDpiNode n = onlineNode;
				// The walk starts at the first base cache, never at the online node itself, and
				// stops at the first wholly offline node. It relies on such a node existing in the
				// chain, otherwise it reaches a null base cache.
				do
				{
					n = n.BaseCache;
				} while (!n.Connection.IsWhollyOffline());

				// The offline node keeps the project data and is handed to the callback as the
				// changed node.
				n.SeparateChildCache(true);
				nodeChanged.Invoke((Node)n);
			}

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Boot mode is read only from the primary module's support bits. If the device info is
		/// absent the device is treated as not in boot mode.
		/// </summary>
		DialogResult PromptForUploadNoCancel(IDpiNode onlineNode)
		{
			DialogResult dr = DialogResult.None;
			MessageBoxButtons mbb = MessageBoxButtons.YesNo;

			IDpiDeviceInfoClass di;
			bool bootMode = false;
			int bootPort = 0;
			if (onlineNode.PrimaryModule.Data_TryGetValue<IDpiDeviceInfoClass>(out di))
			{
				bootMode = di.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.BootMode);
				if (bootMode)
				{
					bool tmp;
					bootPort = onlineNode.GetPort(onlineNode.PrimaryModule, out tmp).Number;
				}
			}

			if (bootMode)
			{
				if (onlineNode.BaseCache.DataLoaded)
				{
					// "The device attached to port {0} is in boot mode. Online data will be uploaded to {1} when exiting this mode."
					dr = MessageBoxLocalized.Show(
						string.Format(Resources.UploadOnBoot, bootPort),
						Resources.BootMode,
						MessageBoxButtons.OK);
				}
				else
				{
					// "The device attached to port {0} is in boot mode. The device will be disconnected without data being uploaded.{1}This mode is exited by pressing Ctrl+Click on the button on the device. The device must then be reconnected."				
					dr = MessageBoxLocalized.Show(
						string.Format(Resources.UploadOnBootModeNoOffline, bootPort),
						Resources.BootMode,
						MessageBoxButtons.OK);
				}

				// OK is mapped to No so the caller disconnects without uploading.
				if (dr == DialogResult.OK)
					dr = DialogResult.No;
			}
			else
			{
				if (onlineNode.BaseCache.DataLoaded)
				{
					dr = MessageBoxLocalized.Show(
					Resources.UploadOnDisconnect,
					string.Format(Resources.UploadOnDisconnectTitle, onlineNode.ApplicationName),
					mbb);
				}
				else
				{
					dr = MessageBoxLocalized.Show(
						Resources.UploadOnDisconnectNoOffline,
						string.Format(Resources.UploadOnDisconnectTitle, onlineNode.ApplicationName),
						mbb);
				}
			}

			return dr;
		}

		/// <summary>
		/// The host state comes from the primary module; the peripheral flag is true if any port's
		/// default module reports boot mode.
		/// </summary>
		void GetBootMode(IDpiNode node, out bool hostInBootMode, out bool periphInBootMode)
		{
			IDpiDeviceInfoClass di;

			// Get host mode
			if (node.PrimaryModule.Data_TryGetValue<IDpiDeviceInfoClass>(out di))
				hostInBootMode = DpiInterpreter.IsInBootMode(di.SupportBits.LastRead.Value_Data);
			else
				hostInBootMode = false;
			

			// Get attached
			periphInBootMode = false;
			foreach(var port in node.Ports.Values)
				if (port.DefaultModule.Data_TryGetValue<IDpiDeviceInfoClass>(out di))
					if (DpiInterpreter.IsInBootMode(di.SupportBits.LastRead.Value_Data))
					{
						periphInBootMode = true;
						break;
					}
		}

		DialogResult PromptForUploadWithCancel(IDpiNode onlineNode, IWin32Window topWindow)
		{
			DialogResult dr = DialogResult.None;
			MessageBoxButtons mbb = MessageBoxButtons.YesNoCancel;
			bool hostInBootMode, periphInBootMode;
			GetBootMode(onlineNode, out hostInBootMode, out periphInBootMode);

			// Only host boot mode stops the upload choice. A peripheral in boot mode just adds a
			// note to the normal prompt.
			if (hostInBootMode)
			{
				if (onlineNode.BaseCache.DataLoaded)
				{
					// "This device is in boot mode. Online data will be uploaded to in the project when this mode is exited.
					dr = MessageBoxLocalized.Show(
						topWindow,
						Resources.UploadOnBoot,
						Resources.BootMode,
						MessageBoxButtons.OKCancel);
				}
				else
				{
					// "The device attached to port {0} is in boot mode. The device will be disconnected without data being uploaded.{1}This mode is exited by pressing Ctrl+Click on the button on the device. The device must then be reconnected."				
					dr = MessageBoxLocalized.Show(
						topWindow,
						Resources.UploadOnBootModeNoOffline,
						Resources.BootMode,
						MessageBoxButtons.OKCancel);
				}

				// OK means disconnect without upload; Cancel is passed through unchanged.
				if (dr == DialogResult.OK)
					dr = DialogResult.No;
			}
			else
			{
				var msg = onlineNode.BaseCache.DataLoaded ?
					Resources.UploadOnDisconnect :
					Resources.UploadOnDisconnectNoOffline;

				if (periphInBootMode)
					msg += Environment.NewLine + Environment.NewLine + Resources.BootPeriph;

				dr = MessageBoxLocalized.Show(
					topWindow,
					msg,
					string.Format(Resources.UploadOnDisconnectTitle, onlineNode.ApplicationName),
					mbb);
			}

			return dr;
		}
	}
}
