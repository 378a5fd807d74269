using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Windows.Forms;
using Microsoft.Win32;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Compare.DsiScreens;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
	/// <summary>
	/// This class is to serve as the model for all the necessary user confirmation dialogs and progress bars
	/// for doing correlations and other associated activities. The abstract class is so that the beginning code
	/// is shared within the same basic method code.
	/// </summary>
	public abstract partial class ModalProcess
	{
		/// <summary>
		/// This struct passes the nodes and the warning form to DownloadNode as a single task
		/// argument.
		/// </summary>
		internal struct DownloadData
		{
			internal IDsiNode ProjectNode { get; set; }
			internal IDsiNode OnlineNode { get; set; }
			internal DownloadWarningFormDetailed WarningForm { get; set; }
		}

		internal static ILog logger = LogManager.GetLogger(typeof(ModalProcess));

		/// <summary>
		/// Handles asking for the online node, verifying, and getting the Upload going
		/// </summary>
		/// <param name="moduleInfo"></param>
		/// <param name="topWindow"></param>
		/// <returns></returns>
		public static ResultInfo StandardUpload(ModalProcessModuleInfo moduleInfo, IWin32Window topWindow)
		{
			var form = new SelectUploadForm();
			var uploadSelection = form.GetChoice(moduleInfo, topWindow);
			if(!uploadSelection.ResultInfo.IsSuccess)
				return uploadSelection.ResultInfo;
			// The progress dialog is closed automatically, and no summary page is shown. Without a
			// host, the library mode database check is also skipped.
			return UploadNode((IDsiNode)moduleInfo.Node, uploadSelection.ResponseData.OnlineNode, topWindow, null, true, false);
		}

		/// <summary>
		/// Handles asking for the online node, verifying, and getting the Upload going
		/// </summary>
		/// <param name="moduleInfo"></param>
		/// <param name="topWindow"></param>
		/// <returns></returns>
		public static ResultInfo StandardUpload(ModalProcessModuleInfo moduleInfo, IWin32Window topWindow, IUDCHost iUDCHost)
		{
			var form = new SelectUploadForm(iUDCHost);
			var uploadSelection = form.GetChoice(moduleInfo, topWindow);
			if (!uploadSelection.ResultInfo.IsSuccess)
				return uploadSelection.ResultInfo;
			return UploadNode((IDsiNode)moduleInfo.Node, uploadSelection.ResponseData.OnlineNode, topWindow, iUDCHost, true, false);
		}

		/// <summary>
		/// Handles asking for the online node, verifying, and getting the Upload going
		/// </summary>
		/// <param name="moduleInfo"></param>
		/// <param name="topWindow"></param>
		/// <returns></returns>
		public static ResultInfo SummaryUpload(ModalProcessModuleInfo moduleInfo, IWin32Window topWindow, IUDCHost iUDCHost)
		{
			var form = new SelectUploadForm(iUDCHost);
			var uploadSelection = form.GetChoice(moduleInfo, topWindow);
			if (!uploadSelection.ResultInfo.IsSuccess)
				return uploadSelection.ResultInfo;
			// This matches StandardUpload with a host, except that the upload summary of network,
			// IO and port differences is checked afterward.
			return UploadNode((IDsiNode)moduleInfo.Node, uploadSelection.ResponseData.OnlineNode, topWindow, iUDCHost, true, true);
		}

		/// <summary>
		/// Asks for the online node, warns about differences, and runs the download.
		/// </summary>
		/// <param name="moduleInfo"></param>
		/// <param name="topWindow"></param>
		/// <returns></returns>
		public static ResultInfo StandardDownload(ModalProcessModuleInfo moduleInfo, IWin32Window topWindow)
		{
			return StandardDownload(moduleInfo, topWindow, new SelectDownloadForm());
		}

		/// <summary>
		/// Asks for the online node, warns about differences, and runs the download.
		/// </summary>
		/// <param name="moduleInfo"></param>
		/// <param name="topWindow"></param>
		/// <returns></returns>
		public static ResultInfo StandardDownload(ModalProcessModuleInfo moduleInfo, IWin32Window topWindow, IUDCHost host)
		{
			return StandardDownload(moduleInfo, topWindow, new SelectDownloadForm(host));
		}

		private static ResultInfo StandardDownload(ModalProcessModuleInfo moduleInfo, IWin32Window topWindow, SelectDownloadForm form)
		{
			var selection = form.GetChoice(moduleInfo, topWindow);
			if (!selection.ResultInfo.IsSuccess)
				return selection.ResultInfo;

			var diffInfo = DownloadWarningInfo.DetermineDiffs((IDsiNode)moduleInfo.Node, selection.ResponseData.OnlineNode);
			// The warning form is always created, even when there are no differences, because
			// DownloadData carries it into the download task.
			var warningForm = new DownloadWarningFormDetailed();
			if (diffInfo.ContainsDiffs)
			{
				warningForm.Init(diffInfo, form.UDCHost);
				// The owner of this WPF dialog is set to the current process window through its
				// Win32 handle, so the dialog stays modal over the WinForms host.
				var helper = new System.Windows.Interop.WindowInteropHelper(warningForm);
				helper.Owner = Win32WindowWrapper.CurrentProcessWindow.Handle;
				var dialogResult = warningForm.ShowDialog();
				// ShowDialog returns a nullable bool, so closing the window (null) is treated the
				// same as pressing No (false): both cancel the download.
				if (dialogResult != true)
					return ResultInfo.GetCanceledResult();
			}

			var manager = new TaskManager(topWindow, LongTaskOptions.AllowCancel, CommonStrings.DownloadingTitle);
			var downloadData = new DownloadData() { ProjectNode = (IDsiNode)moduleInfo.Node, OnlineNode = selection.ResponseData.OnlineNode, WarningForm = warningForm };
			// The progress caption prefers the display form of the connection path when the
			// connection provides one, and falls back to the raw connection path otherwise.
			var task = manager.CreateTask(DownloadNode, downloadData, null, selection.ResponseData.OnlineNode.LargeImage,
				selection.ResponseData.OnlineNode.Connection is IConnectionDisplay ?
								((IConnectionDisplay)selection.ResponseData.OnlineNode.Connection).ConnectionPathDisplay :
								selection.ResponseData.OnlineNode.Connection.ConnectionPath);
			return task.Run().ResultInfo;
		}

		/// <summary>
		/// Running into a brick wall here. Disconnect doesn't focus on data, it focuses on the node. No pipes line up
		/// here at all. So no LongTask for you.
		/// </summary>
		/// <param name="onlineNode"></param>
		/// <param name="uploadRequested"></param>
		/// <param name="allowCancel"></param>
		/// <param name="topWindow"></param>
		/// <param name="nodeChanged"></param>
		/// <returns></returns>
		public static ResultInfo Disconnect(IDsiNode onlineNode, bool uploadRequested, bool allowCancel, IWin32Window topWindow, Action<Node> nodeChanged)
		{
			var disconnector = new DisconnectProc();
			return disconnector.Disconnect(topWindow, onlineNode, uploadRequested, allowCancel, nodeChanged);
		}

		/// <summary>
		/// For the given node, this will ask for the online node and then connect it to the online version.
		/// </summary>
		/// <param name="offlineNode">The node to work on.</param>
		/// <param name="topWindow"></param>
		/// <param name="nodeChanged">An event that will be fired when the node as seen by other apps should change.</param>
		/// <returns></returns>
		public static ResultInfo Connect(IDsiNode offlineNode, IWin32Window topWindow, Action<Node> nodeChanged, IUDCHost iUDCHost)
		{
			return Connect(offlineNode, topWindow, nodeChanged, new SelectUploadForm(iUDCHost));
		}

		/// <summary>
		/// For the given node, this will ask for the online node and then connect it to the online version.
		/// </summary>
		/// <param name="offlineNode">The node to work on.</param>
		/// <param name="topWindow"></param>
		/// <param name="nodeChanged">An event that will be fired when the node as seen by other apps should change.</param>
		/// <returns></returns>
		public static ResultInfo Connect(IDsiNode offlineNode, IWin32Window topWindow, Action<Node> nodeChanged)
		{
			return Connect(offlineNode, topWindow, nodeChanged, new SelectUploadForm());
		}

		/// <summary>
		/// For the given node, this will ask for the online node and then connect it to the online version.
		/// </summary>
		/// <param name="offlineNode">The node to work on.</param>
		/// <param name="topWindow"></param>
		/// <param name="nodeChanged">An event that will be fired when the node as seen by other apps should change.</param>
		/// <returns></returns>
		private static ResultInfo Connect(IDsiNode offlineNode, IWin32Window topWindow, Action<Node> nodeChanged, SelectUploadForm form)
		{
			var comm = form.BrowseAndCreateNode(offlineNode, topWindow, false);
			if (!comm.ResultInfo.IsSuccess)
				return comm.ResultInfo;
			try
			{
				// The browsed node is only used to build the child cache. It is disposed in the
				// finally block whether or not creation succeeds, and nodeChanged is raised only
				// on success.
				ResponseMessage<INode> commResult = offlineNode.CreateChildCache(comm.ResponseData);
				if (!commResult.ResultInfo.IsSuccess)
					return commResult.ResultInfo;
				nodeChanged((Node) commResult.ResponseData);
				return ResultInfo.GetSuccessResult();
			}
			finally
			{
				comm.ResponseData.Dispose();
			}
		}

		private static ResultInfo UploadNode(IDsiNode projectNode, IDsiNode onlineNode, IWin32Window topWindow, IUDCHost udcHost, bool autoCloseProgress, bool showSummaryPage)
		{
			try
			{
				// Update polling on the online connection is paused for the whole upload and
				// resumed in the finally block, so it is resumed on every exit path, including the
				// early canceled returns after the summary checks.
				TimedUpdates.Pause(onlineNode.Connection);
				ResultInfo rslt = ResultInfo.GetSuccessResult();

				// The language database check only runs when a host is given and it reports
				// library mode. A declined or failed check skips the upload but still reaches the
				// cleanup below.
				if (udcHost.IsNotNull() && EnumHelper.IsBitSetUInt64(udcHost.SupportBits, UDCHostSupportBits.IsLibraryMode))
					rslt = CheckForPreferredDatabases(onlineNode, topWindow);

				if(rslt.IsSuccess)
				{
					var manager = new TaskManager(topWindow, LongTaskOptions.AllowCancel, CommonStrings.UploadingTitle);
					var task = manager.CreateTask(UploadNode2, projectNode,
						onlineNode, null, onlineNode.LargeImage,
						onlineNode.Connection is IConnectionDisplay ?
										((IConnectionDisplay)onlineNode.Connection).ConnectionPathDisplay :
										onlineNode.Connection.ConnectionPath);
					rslt = task.Run().ResultInfo;
				}

				//ignores errors
				if (rslt.IsSuccess && udcHost.IsNotNull() && udcHost.SupportBits.HasBit(UDCHostSupportBits.SupportsProcessPids)
					&& projectNode.ChildCache.IsMultiDrive && projectNode.ChildCache.PrimaryModule.Data_TryGetValue(
					out IDsiCommModbus oDrive))
					oDrive.LoadRequiredMultidriveValues();

				if (rslt.IsSuccess)
				{
					if(showSummaryPage)
					{
						// Check for network address and IO Assembly differences between the node in Logix and the node in Studio 5000.
						if (projectNode.Connection.IsOnline && projectNode.BaseCache.IsNotNull())
						{
							UploadSummaryInfo changes = UploadSummaryInfo.DetermineDiffs(projectNode.BaseCache, projectNode.ChildCache);
							if (changes.ContainsNetworkAddressDiffs || changes.ContainsIoDiffs || changes.ContainsPortDiffs)
							{
								MessageBoxLocalized.Show(topWindow, Correlation.DsiScreens.Properties.Resources.ModDefDiffs_Message,
									Correlation.DsiScreens.Properties.Resources.ModDefDiffs_Header);
								projectNode.ManageConnection.ForceReconnect();
								return ResultInfo.GetCanceledResult();
							}
						}
						else // Offline
						{
							// When offline, the project node itself is compared with the uploaded
							// child cache. The user may accept the differences; any result other
							// than true cancels the upload.
							UploadSummaryInfo diffInfo = UploadSummaryInfo.DetermineDiffs(projectNode, projectNode.ChildCache);
							if (diffInfo.ContainsNetworkAddressDiffs || diffInfo.ContainsIoDiffs || diffInfo.ContainsPortDiffs)
							{
								var summaryForm = new UploadSummaryWindow();
								summaryForm.Init(diffInfo, udcHost);
								var dialogResult = summaryForm.ShowDialog();
								if (dialogResult != true)
									return ResultInfo.GetCanceledResult();
							}
						}
					}
				}

				if (rslt.IsSuccess)
				{
					//take the stuff just downloaded and push it to the primary cache right now.
					projectNode.ChildCache.PushAllDataToBaseCache(LoadConfigOptions.KnownValues | LoadConfigOptions.Status);
					//Only think about going online if we aren't wholly offline.
					//This avoids the Studio prompt about being offline and everything (for offline workflows in Studio)
					if (!projectNode.Connection.IsWhollyOffline())
						projectNode.PushAllDataToBaseCache(LoadConfigOptions.KnownValues | LoadConfigOptions.Status);
				}
				return rslt;
			}
			finally
			{
				TimedUpdates.Resume(onlineNode.Connection);
				projectNode.SeparateChildCache(true);
				onlineNode.Dispose();
			}
		}

		/// <summary>
		/// Checks down device for preferred databases and determines if any are missing.
		/// Performs creation if desired.
		/// </summary>
		/// <param name="iDsiNode"></param>
		private static ResultInfo CheckForPreferredDatabases(IDsiNode iDsiNode, IWin32Window topWindow)
		{
			// English must always be present, and the current UI language is also required when it
			// maps to a drive language. Each missing language adds one line to the list shown to
			// the user.
			bool showDialog = false;
			string missingLangs = string.Empty;

			//English always needed for password recovery and to prevent firmware comm errors!
			if (!iDsiNode.PrimaryModule.Data_TryGetValue(out IDsiDisplayLanguage dispLang))
				return new ResultInfo(new ResultInfoErrorText("Create Database Error", "Failed to determine existing databases"));

			if (!dispLang.AvailableLanguages.Contains(StdDrvLanguage.English))
			{
				showDialog = true;
				missingLangs += Environment.NewLine + StdDrvHelper.Language_Display[StdDrvLanguage.English];
			}

			//Always need the current UI language!
			if(StdDrvHelper.TryGetLanguageForLcid(System.Globalization.CultureInfo.CurrentUICulture.LCID, out StdDrvLanguage lang))
			{
				// English is excluded here so it is not listed twice when the UI language is
				// English.
				if (!dispLang.AvailableLanguages.Contains(lang) && lang != StdDrvLanguage.English)
				{
					showDialog = true;
					missingLangs += Environment.NewLine + StdDrvHelper.Language_Display[lang];
				}
			}

			if (!showDialog)
				return ResultInfo.GetSuccessResult();

			System.Windows.Forms.DialogResult result = new ResultInfoForm(new ResultInfo(new ResultInfoErrorText(Correlation.DsiScreens.Properties.Resources.ActionRequiresReset,
				string.Format(Correlation.DsiScreens.Properties.Resources.DbCreateResetReqdSummary, missingLangs))),
				Correlation.DsiScreens.Properties.Resources.AllowResetContinuePrompt, ResultMessageBoxButtons.YesNo,
				System.Drawing.SystemIcons.Warning)
				{ Text = Correlation.DsiScreens.Properties.Resources.CreateMissingLanguageDbs }.ShowDialog(topWindow);

			// A No answer still returns success, so the upload goes on without creating databases.
			// Only Cancel stops it.
			if (result == System.Windows.Forms.DialogResult.Cancel)
				return ResultInfo.GetCanceledResult();
			
			ResultInfo success = ResultInfo.GetSuccessResult();
			if (result == System.Windows.Forms.DialogResult.Yes)
			{
				var manager = new TaskManager(topWindow, LongTaskOptions.AllowCancel, CommonStrings.CreatingDatabaseTitle);
				var task = manager.CreateTask(CreatePreferredDatabases,
					iDsiNode, null, iDsiNode.LargeImage,
					iDsiNode.Connection is IConnectionDisplay ?
									((IConnectionDisplay)iDsiNode.Connection).ConnectionPathDisplay :
									iDsiNode.Connection.ConnectionPath);
				success = task.Run().ResultInfo;
			}
			return success;
		}

		internal static ResponseMessage CreatePreferredDatabases(LongTaskData taskData, IDsiNode node)
		{
			// Any registry read failure, including a value that is not an int, leaves createAll at
			// 0, so only the required databases are created. A positive value creates the
			// preferred set instead.
			int createAll = 0;
			try
			{
				// Check for fake config with addl languages data set as an arg
				RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Fenlevio Automation\\UDC", false);
				if (key.IsNotNull())
				{
					object value = key.GetValue("createAllLanguageDB");
					if (value.IsNotNull())
						createAll = (int)value;
				}
			}
			catch { }

			if (createAll > 0)
				return new ResponseMessage(null, node.CreateLanguageDbs(taskData, DbLanguagesToCreate.Preferred, false, false), System.DateTime.UtcNow);

			return new ResponseMessage(null, node.CreateLanguageDbs(taskData, DbLanguagesToCreate.OnlyRequired, false, false), System.DateTime.UtcNow);
		}

		protected IDsiNode Node { get; private set; }

		//ModalProcess.DeleteNode event

		private static WeakEvent<EventArgs<INode>> m_deleteNodeEvent = new WeakEvent<EventArgs<INode>>();

		/// <summary>
		/// This event is created when a delete node request is received in a module. Any subscribers to this event will respond according to their specific needs.
		/// </summary>
		/// <remarks>Example: idAdapter will anticipate a new node, and wait for it to be created. At that time, it will be automatically compared to the deleted node to map to a new virtual node.</remarks>
		public static event EventHandler<EventArgs<INode>> DeleteNode
		{
			[System.Diagnostics.DebuggerStepThrough]
			add { m_deleteNodeEvent.Add(value); }
			[System.Diagnostics.DebuggerStepThrough]
			remove { m_deleteNodeEvent.Remove(value); }
		}
		/// <summary>
		/// Subscribers are held through a WeakEvent, and the event is raised with a null sender.
		/// </summary>
		protected internal static void DeleteNodeRequest(INode node)
		{
			//Just fire the event the way it has been normally done.
			while (node.BaseCache.IsNotNull())
				node = node.BaseCache;
			m_deleteNodeEvent.Invoke(null, new EventArgs<INode>(node));
		}

		/// <summary>
		/// Each entry goes into exactly one list. A node counts as boot only when its device info
		/// is present, the support bits read succeeds, and the boot firmware bit is set. Null nodes
		/// and failed reads go into normalNodes.
		/// </summary>
		protected void SeparateBootList(IEnumerable<ModalProcessNodeInfo> allNodes, out List<ModalProcessNodeInfo> bootNodes, out List<ModalProcessNodeInfo> normalNodes)
		{
			bootNodes = new List<ModalProcessNodeInfo>();
			normalNodes = new List<ModalProcessNodeInfo>();
			foreach (var ni in allNodes)
			{
				// This performs an opening read of the support bits from the device for every node
				// before LastRead is inspected.
				if (!ReferenceEquals(ni.Node, null) && ni.Node.PrimaryModule.Data_TryGetValue(out IDsiDeviceInfo devInfo) && devInfo.SupportBits.OpeningRead().ResultInfo.IsSuccess
					&& devInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootFirmware))
					bootNodes.Add(ni);
				else
					normalNodes.Add(ni);
			}
		}

	}
}
