using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using EnvDTE;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.ProjectType;
using ZalveLia.Acf.ProjectType.Concrete;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.GUI.Utilities;
using ElnoVan;
using SELDALOR.DeviceManager.Utilities;

namespace SELDALOR.DeviceManager
{
	/// <summary>
	/// Tree node type for controller devices. Device nodes appear only under the project node, and
	/// each device keeps at most one tool window, tracked by its WindowID.
	/// </summary>
	[Guid("75D061AA-C605-428a-9FC4-8B3D29C6D9F3")]
	public class RADeviceNodeType : AcfTreeNodeType
	{
		// Device Command Buttons
		private static readonly CommandID RaDeviceOfflineCatalog = new CommandID(VSCT.GuidRADeviceMenuCmdSet,
		                                                                         VSCT.CmdCatalog);

		private static readonly CommandID RaDeviceOfflineImport = new CommandID(VSCT.GuidRADeviceMenuCmdSet,
		                                                                        VSCT.CmdImport);

		private static readonly CommandID RaDevicePopupOpenDeviceWindow = new CommandID(VSCT.GuidRADeviceMenuCmdSet,
		                                                                                VSCT.CmdOpenDeviceWindow);

		private ThreadInvoker m_mainInvoker;

		public RADeviceNodeType()
		{
			// Captures the invoker of the thread that creates this type, which is used as the main
			// thread. SetThreadInvoker can replace it.
			m_mainInvoker = ThreadInvoker.Current;
		}

		public void SetThreadInvoker(ThreadInvoker mainInvoker)
		{
			m_mainInvoker = mainInvoker;
		}

		/// <summary>
		/// The catalog and import handlers are attached to the project node type, so those commands
		/// act on the project node. Open Device Window is attached to the device node type.
		/// </summary>
		public override void InitCommands()
		{
			IAcfTreeNodeType projectNodeType = Service.GetNodeType(NodeTypes.Project);

			IAcfTreeNodeCommand offlineCatalog = projectNodeType.GetCommandHandler(RaDeviceOfflineCatalog);
			offlineCatalog.Query += CmdRADevice_Offline_Catalog_Query;
			offlineCatalog.Invoke += CmdRADevice_Offline_Catalog_Invoke;

			IAcfTreeNodeCommand offlineImport = projectNodeType.GetCommandHandler(RaDeviceOfflineImport);
			offlineImport.Query += CmdRADevice_Offline_Import_Query;
			offlineImport.Invoke += CmdRADevice_Offline_Import_Invoke;

			IAcfTreeNodeType raDeviceNodeType = Service.GetNodeType(VSCT.GuidRADeviceNode);
			IAcfTreeNodeCommand raPopupOpenDeviceWindow = raDeviceNodeType.GetCommandHandler(RaDevicePopupOpenDeviceWindow);
			raPopupOpenDeviceWindow.Query += CmdRADevice_Popup_OpenDeviceWindow_Query;
			raPopupOpenDeviceWindow.Invoke += CmdRADevice_Popup_OpenDeviceWindow_Invoke;

			OnDoubleClick += RADeviceNodeType_OnDoubleClick;
		}

		public override Guid ContextMenuGuid
		{
			get { return VSCT.GuidRADeviceMenuCmdSet; }
		}

		public override int ContextMenuId
		{
			get { return VSCT.IdmxRaDeviceNode; }
		}

		public override Guid[] Parents
		{
			get { return new[] {NodeTypes.Project}; }
		}

		public override Guid StyleDefault
		{
			get { return VSCT.GuidRADeviceNode; }
		}

		/// <summary>
		/// Recreates the saved device nodes when the project node is built. The rethrow means one
		/// file that fails to load stops the files after it from loading.
		/// </summary>
		protected override void OnParentBuild(IAcfTreeNode parentNode, IAcfTreeNodeFactory factory)
		{
			MelvizaCamLibrary camProject = parentNode.Selection.CamProject as MelvizaCamLibrary;
			FileInfo camLibraryFileInfo = camProject.FileInfo;

			FileInfo[] raDeviceFileList = GetUsedRADeviceFiles(camLibraryFileInfo);
			foreach (FileInfo raDeviceFile in raDeviceFileList)
			{
				try
				{
					LoadFile(parentNode, raDeviceFile.FullName);
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Builds the list of device files to load from the device list file. Each line of that
		/// file is a file name relative to the list file's folder. If neither the list file nor
		/// "Library2.melviza" exists, the result is empty. A read error is swallowed, so the result may
		/// hold only the lines read before the failure.
		/// </summary>
		private FileInfo[] GetUsedRADeviceFiles(FileInfo deviceListFileInfo)
		{
			List<FileInfo> fileInfos = new List<FileInfo>();
			FileInfo v1manifestFile = new FileInfo(deviceListFileInfo.DirectoryName + "//Library2.melviza");

			if (!deviceListFileInfo.Exists && !v1manifestFile.Exists)
				return fileInfos.ToArray();

			// When the older "Library2.melviza" manifest is present, the old-version reader decides
			// which manifest to trust. The main list file is passed there as the first manifest.
			if (v1manifestFile.Exists)
				return GetUsedRADeviceFilesFromOldVersions(deviceListFileInfo, v1manifestFile);

			try
			{
				StreamReader sr = deviceListFileInfo.OpenText();
				string line = sr.ReadLine();
				while ((line != null))
				{
					fileInfos.Add(new FileInfo(deviceListFileInfo.Directory.FullName + "\\" + line));
					line = sr.ReadLine();
				}
				sr.Close();
			}
			catch
			{
			}
			return fileInfos.ToArray();
		}

		/// <summary>
		/// Chooses between two manifests. When both exist with equal UTC write times, the second
		/// manifest is read. Otherwise the first one wins, and if only one exists, that one is
		/// read. The second manifest is deleted afterwards when it was read without error and the
		/// first manifest exists, so the next project open goes straight to the first manifest.
		/// </summary>
		private FileInfo[] GetUsedRADeviceFilesFromOldVersions(FileInfo v1Manifest, FileInfo v2Manifest)
		{
			List<FileInfo> fileInfos = new List<FileInfo>();
			try
			{
				if (v2Manifest.Exists && v1Manifest.Exists)
				{
					if (v2Manifest.LastWriteTimeUtc == v1Manifest.LastWriteTimeUtc)
					{
						StreamReader sr = v2Manifest.OpenText();
						string line = sr.ReadLine();
						while ((line != null))
						{
							fileInfos.Add(new FileInfo(v2Manifest.Directory.FullName + "\\" + line));
							line = sr.ReadLine();
						}
						sr.Close();
					}
					else
					{
						StreamReader sr = v1Manifest.OpenText();
						string line = sr.ReadLine();
						while ((line != null))
						{
							fileInfos.Add(new FileInfo(v1Manifest.Directory.FullName + "\\" + line));
							line = sr.ReadLine();
						}
						sr.Close();
					}
				}
				else if (v1Manifest.Exists)
				{
					StreamReader sr = v1Manifest.OpenText();
					string line = sr.ReadLine();
					while ((line != null))
					{
						fileInfos.Add(new FileInfo(v1Manifest.Directory.FullName + "\\" + line));
						line = sr.ReadLine();
					}
					sr.Close();
				}
				else if (v2Manifest.Exists)
				{
					StreamReader sr = v2Manifest.OpenText();
					string line = sr.ReadLine();
					while ((line != null))
					{
						fileInfos.Add(new FileInfo(v2Manifest.Directory.FullName + "\\" + line));
						line = sr.ReadLine();
					}
					sr.Close();
				}
			}
			catch
			{
				return fileInfos.ToArray();
			}

			// The delete runs only after a successful read and only when the first manifest exists,
			// so a manifest that could not be read, or the only one, is kept for the next open.
			if (v2Manifest.Exists && v1Manifest.Exists)
				v2Manifest.Delete();

			return fileInfos.ToArray();
		}

		///////////////////////////////////////////////////////////////////////////////////
		// Perform actions when RADevices are double clicked in CAMEditor
		///////////////////////////////////////////////////////////////////////////////////
		private void RADeviceNodeType_OnDoubleClick(IAcfTreeNode acfNode)
		{
			OpenDeviceToolWindow(acfNode);
		}

		/////////////////////////////////////////////////
		// Public method used by Double Click and Popup
		// Menu Command Open Device Window 
		/////////////////////////////////////////////////
		public bool OpenDeviceToolWindow(IAcfTreeNode acfNode)
		{
			// Insure Tool is open
			LaunchSelectedItem(acfNode);
			return true;
		}

		////////////////////////////////
		// Offline Catalog Menu command
		////////////////////////////////
		private void CmdRADevice_Offline_Catalog_Query(IAcfTreeNode node, ref AcfCommandStatus status, ref string text)
		{
			status = AcfCommandStatus.Visible | AcfCommandStatus.Enabled;
			text = "Catalog";
		}

		private void CmdRADevice_Offline_Catalog_Invoke(IAcfTreeNode acfParentNode)
		{
			MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "Offline Catalog Invoke - Not Implemented");
		}

		////////////////////////////////
		// Offline Import Menu command
		////////////////////////////////
		private void CmdRADevice_Offline_Import_Query(IAcfTreeNode node, ref AcfCommandStatus status, ref string text)
		{
			status = AcfCommandStatus.Visible | AcfCommandStatus.Enabled;
			text = "Import";
		}

		private void CmdRADevice_Offline_Import_Invoke(IAcfTreeNode acfParentNode)
		{
			AddOfflineViaFileImport(acfParentNode, null);
		}

		////////////////////////////////////////////////
		// Open Device Window Popup Menu command
		////////////////////////////////////////////////
		private void CmdRADevice_Popup_OpenDeviceWindow_Query(IAcfTreeNode node, ref AcfCommandStatus status,
		                                                      ref string text)
		{
			status = AcfCommandStatus.Visible | AcfCommandStatus.Enabled;
			text = "Open Device Window";
		}

		private void CmdRADevice_Popup_OpenDeviceWindow_Invoke(IAcfTreeNode acfNode)
		{
			OpenDeviceToolWindow(acfNode);
		}

		/// <summary>
		/// A null path opens a file dialog. Cancelling the dialog returns true without adding
		/// anything.
		/// </summary>
		public bool AddOfflineViaFileImport(IAcfTreeNode acfParentNode, string strFilePath)
		{
			bool bRetVal = true;
			string strFileName = strFilePath;
			if (strFilePath == null)
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = FileNodeCreator.GetOpenFileFilter();
				openFileDialog.CheckFileExists = true;
				openFileDialog.Multiselect = false;

				if (openFileDialog.ShowDialog(Win32WindowWrapper.CurrentProcessWindow) == DialogResult.OK)
				{
					strFileName = openFileDialog.FileName;
				}
				else
				{
					return bRetVal;
				}
			}

			bRetVal = ImportFile(acfParentNode, strFileName);
			return bRetVal;
		}

		public bool AddOfflineViaStream(IAcfTreeNode acfParentNode, Stream streamData)
		{
			return LoadStream(acfParentNode, streamData);
		}

		/// <summary>
		/// Same setup as LoadStream, but completion goes through NodeCopied. The copy gets a new
		/// name and the network settings prompt.
		/// </summary>
		public bool CopyOfflineViaStream(IAcfTreeNode acfParentNode, Stream streamData)
		{
			if (acfParentNode.IsNull())
			{
				return false;
			}

			ProjectOwnedRADeviceNodes v2Nodes = GetProjectOwnedRADeviceNodes(acfParentNode);
			if (v2Nodes.IsNull())
			{
				return false;
			}

			RADeviceNodeInfo raDeviceNodeInfo = v2Nodes.AddRADeviceNode("RADevice_Node_");
			if (raDeviceNodeInfo.IsNull())
			{
				return false;
			}

			IAcfTreeNode raDeviceAcfNode = acfParentNode.GetFactory(VSCT.GuidRADeviceNode).AddChildNode(null, raDeviceNodeInfo);
			if (raDeviceAcfNode.IsNull())
			{
				return false;
			}

			SetProjectDirty(acfParentNode);

			NodeTypeUserToken userToken = new NodeTypeUserToken();
			userToken.IAcfTreeNode = raDeviceAcfNode;
			userToken.RADeviceNodeInfo = raDeviceNodeInfo;

			Node.Load(streamData, userToken, NodeCopied);
			return true;
		}

		/// <summary>
		/// Any exception from the catalog item, or an item that is not INewDeviceData, returns
		/// false before any node or collection entry is created.
		/// </summary>
		public bool AddOfflineViaCatalog(IAcfTreeNode acfParentNode, object deviceCatalogItem)
		{
			ResponseMessage<INode> nodeResult;
			try
			{
				INewDeviceData dd = deviceCatalogItem as INewDeviceData;
				if (dd != null)
				{
					nodeResult = dd.CreateMe();
				}
				else
				{
					throw new NotSupportedException("This Device class is not supported in CCW v1");
				}
			}
			catch
			{
				return false;
			}

			if (acfParentNode == null)
				return false;

			ProjectOwnedRADeviceNodes v2Nodes = GetProjectOwnedRADeviceNodes(acfParentNode);
			if (v2Nodes == null)
				return false;

			RADeviceNodeInfo raDeviceNodeInfo = v2Nodes.AddRADeviceNode("RADevice_Node_");
			if (raDeviceNodeInfo == null)
				return false;

			var offlineDeviceAcfNode = acfParentNode.GetFactory(VSCT.GuidRADeviceNode).AddChildNode(null, raDeviceNodeInfo);
			if (offlineDeviceAcfNode == null)
				return false;

			SetProjectDirty(acfParentNode);

			NodeTypeUserToken userToken = new NodeTypeUserToken();
			userToken.IAcfTreeNode = offlineDeviceAcfNode;
			userToken.RADeviceNodeInfo = raDeviceNodeInfo;

			nodeResult.UserToken = userToken;
			NodeCreated(nodeResult);
			return true;
		}

		/// <summary>
		/// Adds a live device. Only one device per connection path is allowed: an existing device
		/// is matched by its root connection path, or by its saved path when it has no root yet.
		/// </summary>
		public bool AddOnlineViaCommResponse(IAcfTreeNode acfParentNode, CommConnection commResponseData, TaskManager taskManager)
		{
			if (acfParentNode == null)
				throw new ArgumentNullException("acfParentNode");
			if (commResponseData == null)
				throw new ArgumentNullException("commResponseData");

			ProjectOwnedRADeviceNodes v2Nodes = GetProjectOwnedRADeviceNodes(acfParentNode);
			foreach (RADeviceNodeInfo nodeInfo in v2Nodes.RADeviceNodes)
			{
				string v = nodeInfo.RootNode == null ? nodeInfo.ConnectionPath : nodeInfo.RootNode.Connection.ConnectionPath;
				if (v == commResponseData.ConnectionPath)
				{
					MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, string.Format(Resources.DeviceAlreadyOpen, commResponseData.ConnectionPath));
					return false;
				}
			}

			RADeviceNodeInfo raDeviceNodeInfo = v2Nodes.AddRADeviceNode("RADevice_Node_");
		    raDeviceNodeInfo.ConnectionPath = commResponseData.ConnectionPath;

            IAcfTreeNode raDeviceAcfNode = acfParentNode.GetFactory(VSCT.GuidRADeviceNode).AddChildNode(null, raDeviceNodeInfo);
            
            SetProjectDirty(acfParentNode);
			
            NodeTypeUserToken userToken = new NodeTypeUserToken();
			userToken.IAcfTreeNode = raDeviceAcfNode;
			userToken.RADeviceNodeInfo = raDeviceNodeInfo;
			userToken.Connection = commResponseData;

			// The node is built from the connection on a task, and the result goes to NodeCreated.
			// The task output is the connection path.
			var task = taskManager.CreateTask<CommConnection, INode>(
				(ltd, comm) => new CommNodeCreator().CreateNode(ltd, null, comm, Guid.Empty),
				commResponseData,
				taskCompleteOutput: commResponseData.ConnectionPath);
			task.Connection = commResponseData;

			task.Begin(userToken, NodeCreated);
			return true;
		}

		/// <summary>
		/// called by delegate (offline copy complete).
		/// all communications must take place on the main thread, therefore
		/// I have to use Invokes to bounce this whole event onto the main thread.
		/// </summary>
		/// <param name="node"></param>
		private void NodeCopied(ResponseMessage<INode> node)
		{
			// Same main-thread handoff as NodeCreated, for the copy path.
			m_mainInvoker.TryThreadInvoke(new TimeSpan(0, 3, 0), new Response<INode>(
			                                                     	NodeCopied2), node);
		}

		/// <summary>
		/// called by delegate when the INode has been created.  May be success or failure.
		/// </summary>
		/// <param name="node">connection message</param>
		private void NodeCopied2(ResponseMessage<INode> node)
		{
			// Copy path completion. Unlike NodeCreated2, any load failure aborts the copy.
			if (node.IsNull())
			{
				MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "DataModel returned node = null");
				return;
			}

			NodeTypeUserToken userToken = node.UserToken as NodeTypeUserToken;

			if (userToken.IsNull())
			{
				MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "DataModel returned UserToken = null");
				return;
			}

			if (!node.ResultInfo.IsSuccess)
			{
				AbortCreateNode(userToken);
				return;
			}

			INode rootNode = node.ResponseData;
			if (rootNode.IsNull())
			{
				MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "DataModel returned ResponseData(rootNode) = null");
				return;
			}

			userToken.RADeviceNodeInfo.Creating = true;

			userToken.RADeviceNodeInfo.RootNode = rootNode;
			ProjectOwnedRADeviceNodes v2Nodes = GetProjectOwnedRADeviceNodes(userToken.IAcfTreeNode.Parent);

			string name = string.Empty;
			string refreshName = string.Empty;
			Image icon = null;

			name = userToken.RADeviceNodeInfo.RootNode.Name;
			icon = userToken.RADeviceNodeInfo.RootNode.LargeImage;
			// The copied root drops its last connection, so the copy does not point at the source
			// device's connection.
			userToken.RADeviceNodeInfo.RootNode.SavedConnection.LastConnection = null;

			if (userToken.RADeviceNodeInfo.RootNode.ApplicationName != string.Empty)
			{
				// A device with an application name gets a copy name from that name; otherwise a
				// unique name is built from the device name.
				refreshName = v2Nodes.GetUniqueCopyName(userToken.RADeviceNodeInfo.RootNode.ApplicationName);
			}
			else
			{
				refreshName = v2Nodes.GetUniqueName(name.TrimEnd(new[] { ' ' }));
			}

			userToken.RADeviceNodeInfo.Name = refreshName;

			// The network settings prompt is queued on the main thread rather than run here. The
			// rest of this method finishes first, and the dialog shows afterwards.
			m_mainInvoker.BeginThreadInvoke(new Response<NodeTypeUserToken>(
                                                                            CopyDevicePrompt), new ResponseMessage<NodeTypeUserToken>(userToken, DateTime.UtcNow));

			// A 1x1 bitmap stands in for a missing icon, so thumbnail creation always has an
			// image.
			if (icon.IsNull())
				icon = new Bitmap(1, 1);

			if (ProjectOwnedRADeviceNodes.ImageGuids.ContainsKey(name)
				&& ProjectOwnedRADeviceNodes.OnlineImageGuids.ContainsKey(name))
			{
				userToken.RADeviceNodeInfo.OfflineImageGuid = ProjectOwnedRADeviceNodes.ImageGuids[name];
				userToken.RADeviceNodeInfo.OnlineImageGuid = ProjectOwnedRADeviceNodes.OnlineImageGuids[name];
			}
			else
			{
				IAcfStyleManager styleManager = Package.GetGlobalService(typeof (IAcfStyleManager)) as IAcfStyleManager;
				Guid offlineStyleGuid = Guid.NewGuid();
				Guid onlineStyleGuid = Guid.NewGuid();

				userToken.RADeviceNodeInfo.OfflineImageGuid = offlineStyleGuid;
				userToken.RADeviceNodeInfo.OnlineImageGuid = onlineStyleGuid;

				Image offlineIcon = getThumb(icon);
				styleManager.RegisterStyle(offlineStyleGuid, name, string.Empty, offlineIcon);
				Image onlineIcon = getOnlineThumb(offlineIcon);
				styleManager.RegisterStyle(onlineStyleGuid, name + "_online", string.Empty, onlineIcon);

				ProjectOwnedRADeviceNodes.ImageGuids.Add(name, offlineStyleGuid);
				ProjectOwnedRADeviceNodes.OnlineImageGuids.Add(name, onlineStyleGuid);
			}

			if (!userToken.CreateFromProjectOpen)
			{
				userToken.RADeviceNodeInfo.DeviceGuid = Guid.NewGuid();
			}

			userToken.RADeviceNodeInfo.State = rootNode.Connection.IsOnline && rootNode.Connection.IsConnected ? NodeState.Online : NodeState.Offline;
			userToken.RADeviceNodeInfo.Creating = false;
			userToken.RADeviceNodeInfo.Dirty = userToken.RADeviceNodeInfo.RootNode.IsDirty;
			userToken.IAcfTreeNode.Refresh();
            
            if(userToken.RADeviceNodeInfo.IsOnline)
                LaunchSelectedItem(userToken.IAcfTreeNode);
		}
        
        private void CopyDevicePrompt(ResponseMessage<NodeTypeUserToken> nodeUserToken)
		{
            // Shows the network settings dialog only when the view model can be built. The model
            // receives the addresses already used in the project.
            ProjectOwnedRADeviceNodes projectOwn = GetProjectOwnedRADeviceNodes(nodeUserToken.ResponseData.IAcfTreeNode.Parent);
            NetworkSettingsViewModel viewModel;

			if (NetworkSettingsViewModel.CreateNetworkSettingsViewModel(nodeUserToken.ResponseData, out viewModel,projectOwn.GetNodeAddresses()))
			{
				NetworkSettingsWindow networkSettingsWindow = new NetworkSettingsWindow();
				networkSettingsWindow.DataContext = viewModel;
				networkSettingsWindow.ShowDialog();
			}
		}

		private bool ImportFile(IAcfTreeNode acfParentNode, string strFilePath)
		{
			if (acfParentNode == null)
				return false;

			FileInfo fileInfo = new FileInfo(strFilePath);
			if (!fileInfo.Exists)
				return false;

			ProjectOwnedRADeviceNodes v2Nodes = GetProjectOwnedRADeviceNodes(acfParentNode);
			if (v2Nodes == null)
				return false;

			RADeviceNodeInfo raDeviceNodeInfo = v2Nodes.AddRADeviceNode("RADevice_Node_");
			if (raDeviceNodeInfo == null)
				return false;

			var offlineDeviceAcfNode = acfParentNode.GetFactory(VSCT.GuidRADeviceNode).AddChildNode(null, raDeviceNodeInfo);
			if (offlineDeviceAcfNode == null)
				return false;

			SetProjectDirty(acfParentNode);

			NodeTypeUserToken userToken = new NodeTypeUserToken();
			userToken.IAcfTreeNode = offlineDeviceAcfNode;
			userToken.RADeviceNodeInfo = raDeviceNodeInfo;

			FileNodeCreator fileNodeCreator = new FileNodeCreator();
			var task = fileNodeCreator.CreateNode(new LongTaskData(null), strFilePath);
			task.UserToken = userToken;

            // CreateNode runs synchronously here, but its result is still routed through
            // NodeCreated so it follows the same main-thread path.
            NodeCreated(task);
			return true;
		}

		/// <summary>
		/// Loads one saved device at project open. The project is not marked dirty, and
		/// LastSavedFileName keeps the source path.
		/// </summary>
		private bool LoadFile(IAcfTreeNode acfParentNode, string strFilePath)
		{
			if (acfParentNode == null)
				return false;

			ProjectOwnedRADeviceNodes v2Nodes = GetProjectOwnedRADeviceNodes(acfParentNode);
			if (v2Nodes == null)
				return false;

			RADeviceNodeInfo raDeviceNodeInfo = v2Nodes.AddRADeviceNode(Resources.DefaultDeviceNodeName);
			if (raDeviceNodeInfo == null)
				return false;

			var onlineDeviceAcfNode = acfParentNode.GetFactory(VSCT.GuidRADeviceNode).AddChildNode(null, raDeviceNodeInfo);
			if (onlineDeviceAcfNode == null)
				return false;

			raDeviceNodeInfo.CreateFromFile(strFilePath);
			raDeviceNodeInfo.LastSavedFileName = strFilePath;
			NodeTypeUserToken userToken = new NodeTypeUserToken();
			userToken.IAcfTreeNode = onlineDeviceAcfNode;
			userToken.RADeviceNodeInfo = raDeviceNodeInfo;
			userToken.CreateFromProjectOpen = true;

			string fileExtension = Path.GetExtension(strFilePath);


			// Use New 3.26 NativeFileMethod for upgrading any V2 devices
			if (fileExtension == ".iuu")
			{
				NativeFileSave nativeLoader = new NativeFileSave();
				var result = nativeLoader.Load(strFilePath);
				result.UserToken = userToken;

                ThreadInvoker.BeginInvoke(new Response<INode>(NodeCreated), result);
			}
			else
			{
				Node.Load(strFilePath, userToken, NodeCreated);
			}
			return true;
		}

		private bool LoadStream(IAcfTreeNode acfParentNode, Stream streamData)
		{
			if (acfParentNode == null)
				return false;

			ProjectOwnedRADeviceNodes v2Nodes = GetProjectOwnedRADeviceNodes(acfParentNode);
			if (v2Nodes == null)
				return false;

			RADeviceNodeInfo raDeviceNodeInfo = v2Nodes.AddRADeviceNode("RADevice_Node_");
			if (raDeviceNodeInfo == null)
				return false;

			var offlineDeviceAcfNode = acfParentNode.GetFactory(VSCT.GuidRADeviceNode).AddChildNode(null, raDeviceNodeInfo);
			if (offlineDeviceAcfNode == null)
				return false;

			SetProjectDirty(acfParentNode);

			NodeTypeUserToken userToken = new NodeTypeUserToken();
			userToken.IAcfTreeNode = offlineDeviceAcfNode;
			userToken.RADeviceNodeInfo = raDeviceNodeInfo;

			Node.Load(streamData, userToken, NodeCreated);
			return true;
		}

		/// <summary>
		/// called by delegate (offline card discovery complete).  typically called by nodecreator class.
		/// all communications must take place on the main thread, therefore
		/// I have to use Invokes to bounce this whole event onto the main thread.
		/// </summary>
		/// <param name="node"></param>
		private void NodeCreated(ResponseMessage<INode> node)
		{
			// Data-model callbacks may arrive on worker threads. The result is sent to the main
			// thread, waiting up to 3 minutes, because all communication must happen there.
			m_mainInvoker.TryThreadInvoke(new TimeSpan(0, 3, 0), new Response<INode>(
			                                                     	NodeCreated2), node);
		}


		/// <summary>
		/// called by delegate when the INode has been created.  May be success or failure.
		/// </summary>
		/// <param name="node">connection message</param>
		private void NodeCreated2(ResponseMessage<INode> node)
		{
			// Handles every create path: project open, import, stream, catalog and online. The
			// CreateFromProjectOpen flag on the token decides naming and GUID handling.
			if (node == null)
			{
				MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "DataModel returned node = null");
				return;
			}

			NodeTypeUserToken userToken = node.UserToken as NodeTypeUserToken;
			if (userToken == null)
			{
				MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "DataModel returned UserToken = null");
				return;
			}

			// The result is stored before the failure check, so a device loaded at project open
			// can still be built and later show its error from GetDeviceWindow.
			userToken.RADeviceNodeInfo.RootNodeCreateResult = node.ResultInfo;

			INode rootNode = node.ResponseData;

			// During project open a failed load is not aborted. The node stays in the tree with
			// the error icon, and rootNode may be null from here on.
			if (!node.ResultInfo.IsSuccess)
			{
				if (!userToken.CreateFromProjectOpen)
				{
					TaskManager.ShowIfError(node.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);

					AbortCreateNode(userToken);
					return;
				}
			}
			else if (rootNode == null)
			{
				MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "DataModel returned ResponseData(rootNode) = null");
				return;
			}

			// Creating stays true while the node info is being filled, and is cleared just before
			// the refresh.
			userToken.RADeviceNodeInfo.Creating = true;
			userToken.RADeviceNodeInfo.RootNode = rootNode;
			var v2Nodes = GetProjectOwnedRADeviceNodes(userToken.IAcfTreeNode.Parent);
			string name = userToken.RADeviceNodeInfo.Name;
			string refreshName = name;
			var icon = Images.RADeviceError;
			if (userToken.RADeviceNodeInfo.RootNode.IsNotNull() && userToken.RADeviceNodeInfo.RootNode.Name.IsNotNull())
			{
				refreshName = userToken.RADeviceNodeInfo.RootNode.Name;
				// A '/' in the device name is replaced with '_' before the name is used as a style
				// key and node name.
				refreshName = refreshName.Replace('/', '_');
				icon = userToken.RADeviceNodeInfo.RootNode.LargeImage;
			}

			// Make sure the device didn't disconnect on us before we got to this point...
			if (rootNode.IsNotNull() &&
			    userToken.RADeviceNodeInfo.RootNode.Connection.IsConnected &&
			    userToken.RADeviceNodeInfo.RootNode.Connection.IsOnline)
			{
				// A hidden main page is used only to verify that an online device still answers.
				// If it does not, the device is aborted and removed from the list, so no tree node
				// or window remains.
				var dummyHost = new DummyMainPageHost();
				dummyHost.SetDeviceData(userToken.RADeviceNodeInfo);

				if (!dummyHost.MainPage.MainDevicePage.VerifyConnection())
				{
					dummyHost.MainPage.MainDevicePage.UdcHost = null;
					dummyHost.MainPage.Dispose();

					AbortCreateNode(userToken);

					// Device no longer exists in v1 (no toolwindow for v2), so remove it from the list
					userToken.RADeviceNodeInfo.Creating = false;
					v2Nodes.RADeviceNodes.Remove(userToken.RADeviceNodeInfo);

					return;
				}

				dummyHost.MainPage.MainDevicePage.UdcHost = null;
				dummyHost.MainPage.Dispose();
			}

			string newAppendUniqueName = null;
			// Saved files keep their stored name. AppendUniqueName reserves that name instead of
			// generating a new one.
			if (userToken.CreateFromProjectOpen)
			{
				if (rootNode.IsNotNull())
				{
					rootNode.IsDirty = false;
					// This should just be the V1 nodeTag case
					if (rootNode.CustomXmlTag.IsNotNull() && rootNode.CustomXmlTag.LastChild.Name == "RANodeTag2")
					{
						MemoryStream memoryStream = new MemoryStream();
						StreamWriter streamWriter = new StreamWriter(memoryStream);

						streamWriter.Write(rootNode.CustomXmlTag.LastChild.OuterXml);
						streamWriter.Flush();
						memoryStream.Position = 0;

						XmlSerializer v2Serializer = new XmlSerializer(typeof (RANodeTag2));
						RANodeTag2 v2NodeTag = (RANodeTag2) v2Serializer.Deserialize(memoryStream);
						refreshName = v2NodeTag.Name;
						newAppendUniqueName = refreshName;
						v2Nodes.AppendUniqueName(refreshName);
						userToken.RADeviceNodeInfo.DeviceGuid = new Guid(v2NodeTag.UniqueId);
					}
					// New V3 mixed V1 V2 case
					else if (!string.IsNullOrEmpty(rootNode.ApplicationName))
					{
						refreshName = rootNode.ApplicationName;
						newAppendUniqueName = refreshName;
						v2Nodes.AppendUniqueName(refreshName);
						// The other legacy forms get a new GUID. Marking the root dirty forces the
						// resave below, so the GUID is written to the file.
						userToken.RADeviceNodeInfo.DeviceGuid = Guid.NewGuid(); // Generate a new Guid
						// and save so it doesn't become an orphan next time it's saved
						rootNode.IsDirty = true;
					}
					else if (rootNode.Tag.IsNotNull()) // This should just be the V1 nodeTag case
					{
						refreshName = (rootNode.Tag as RANodeTag).Name;
						newAppendUniqueName = refreshName;
						v2Nodes.AppendUniqueName(refreshName);
						userToken.RADeviceNodeInfo.DeviceGuid = Guid.NewGuid(); // Generate a new Guid
						// and save so it doesn't become an orphan next time it's saved
						rootNode.IsDirty = true;
					}
				}
			}
			else
			{
				// New devices get a unique name built from the device name with trailing spaces
				// removed.
				if (refreshName.IsNotNull())
				{
					refreshName = refreshName.TrimEnd(new[] {' '});
					newAppendUniqueName = v2Nodes.GetUniqueName(refreshName);
				}
			}

			if (newAppendUniqueName.IsNotNull())
			{
				userToken.RADeviceNodeInfo.Name = newAppendUniqueName;
				userToken.RADeviceNodeInfo.RootNode.ApplicationName = newAppendUniqueName;
			}

			if (!userToken.RADeviceNodeInfo.RootNodeCreateResult.IsSuccess)
			{
				icon = Images.RADeviceError;
				name = "Error";
			}

			// Icon styles are cached in static dictionaries keyed by name, so devices with the
			// same name share one registered offline and online style pair.
			if (ProjectOwnedRADeviceNodes.ImageGuids.ContainsKey(refreshName)
			    && ProjectOwnedRADeviceNodes.OnlineImageGuids.ContainsKey(refreshName))
			{
				userToken.RADeviceNodeInfo.OfflineImageGuid = ProjectOwnedRADeviceNodes.ImageGuids[refreshName];
				userToken.RADeviceNodeInfo.OnlineImageGuid = ProjectOwnedRADeviceNodes.OnlineImageGuids[refreshName];
			}
			else
			{
				IAcfStyleManager styleManager = Package.GetGlobalService(typeof (IAcfStyleManager))
				                                as IAcfStyleManager;
				Guid offlineStyleGuid = Guid.NewGuid();
				Guid onlineStyleGuid = Guid.NewGuid();

				userToken.RADeviceNodeInfo.OfflineImageGuid = offlineStyleGuid;
				userToken.RADeviceNodeInfo.OnlineImageGuid = onlineStyleGuid;


				Image offlineIcon = getThumb(icon);
				styleManager.RegisterStyle(offlineStyleGuid, refreshName, string.Empty, offlineIcon);

				Image onlineIcon = getOnlineThumb(offlineIcon);
				styleManager.RegisterStyle(onlineStyleGuid, refreshName + "_online", string.Empty, onlineIcon);


				ProjectOwnedRADeviceNodes.ImageGuids.Add(refreshName, offlineStyleGuid);
				ProjectOwnedRADeviceNodes.OnlineImageGuids.Add(refreshName, onlineStyleGuid);
			}

			// Only new devices get a fresh GUID here. Devices loaded at project open keep the GUID
			// loaded or assigned above.
			if (!userToken.CreateFromProjectOpen)
			{
				userToken.RADeviceNodeInfo.DeviceGuid = Guid.NewGuid();
			}

			if (rootNode.IsNotNull())
			{
				userToken.RADeviceNodeInfo.State = rootNode.Connection.IsOnline &&
				                                   rootNode.Connection.IsConnected ? NodeState.Online : NodeState.Offline;
			}
			else
			{
				userToken.RADeviceNodeInfo.State = NodeState.Offline;
			}

			// Resave the file to get rid of any upgraded old nodes in this CCW Project.
			if (userToken.CreateFromProjectOpen &&
			    userToken.RADeviceNodeInfo.RootNode.IsNotNull() && userToken.RADeviceNodeInfo.RootNode.IsDirty && (userToken.IAcfTreeNode as RADeviceNode).IsNotNull())
			{
				var acfNode = userToken.IAcfTreeNode as RADeviceNode;
				acfNode.SaveUpgradedFile();

				// Update the Device List File to remove any old nodes as well
				var melvizaLibrary = acfNode.Selection.CamProject as MelvizaCamLibrary;
				melvizaLibrary.UpdateDeviceManifest(melvizaLibrary.FileInfo, v2Nodes);
			}

			userToken.RADeviceNodeInfo.Creating = false;
			if (rootNode.IsNotNull())
			{
				userToken.RADeviceNodeInfo.Dirty = userToken.RADeviceNodeInfo.RootNode.IsDirty;
			}
			userToken.IAcfTreeNode.Refresh();

			// A device that came up online gets its window opened right away.
			if (userToken.RADeviceNodeInfo.IsOnline)
				LaunchSelectedItem(userToken.IAcfTreeNode);
		}

		/// <summary>
		/// Opens the designated device tool window.
		/// </summary>
		/// <param name="raDeviceWindow">Device Tool Window.</param>
		private static void LaunchDeviceWindow(DeviceWindow raDeviceWindow)
		{
			if (raDeviceWindow.IsNotNull())
			{
				IVsWindowFrame windowFrame = (IVsWindowFrame) raDeviceWindow.Frame;
				ErrorHandler.ThrowOnFailure(windowFrame.Show());
			}
		}

		/// <summary>
		/// gets the device window associated with a certain RADevice.
		/// </summary>
		/// <param name="raDeviceNode">raDevice with a certain DeviceNodeInfo</param>
		/// <returns>DeviceWindow</returns>
		private static DeviceWindow GetDeviceWindow(RADeviceNode raDeviceNode)
		{
			if (raDeviceNode == null)
				return null;

			RADeviceNodeInfo nodeInfo = (RADeviceNodeInfo) raDeviceNode.Selection.Tag;

			// A device whose creation failed shows its stored error instead of a window. Failed
			// devices loaded at project open reach this point.
			if (!nodeInfo.RootNodeCreateResult.IsSuccess)
			{
				TaskManager.ShowIfError(nodeInfo.RootNodeCreateResult, Win32WindowWrapper.CurrentProcessWindow, true);
				return null;
			}

			if (nodeInfo.RootNode == null)
			{
				MessageBoxLocalized.Show(Win32WindowWrapper.CurrentProcessWindow, "RootNode does not exist");
				return null;
			}

			ToolWindowPane toolWindow = null;
			// An ID of 0 or less means no window has been assigned yet. Only a positive ID is
			// looked up without creating a window.
			if (nodeInfo.WindowID > 0)
			{
				toolWindow = SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.FindToolWindow(typeof (DeviceWindow),
				                                                                          nodeInfo.WindowID, false);
			}
			// The package counter is first moved past any ID in use, then given to this device and
			// advanced. This keeps IDs unique even when saved IDs were reset to zero.
			if (toolWindow == null || toolWindow.Frame == null)
			{
				SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.m_nNextWindowID =
					GetValidWindowID(SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.m_nNextWindowID, raDeviceNode.Parent);
				nodeInfo.WindowID = SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.m_nNextWindowID;
				SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.m_nNextWindowID++;
				toolWindow = SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.FindToolWindow(typeof (DeviceWindow),
				                                                                         nodeInfo.WindowID, true);
			}

			// Creation with create=true is expected to succeed; if it does not, the exception
			// stops the open instead of returning a half-made window.
			if (toolWindow == null || toolWindow.Frame == null)
			{
				throw new NotSupportedException("Cannot Create Window");
			}

			((DeviceWindow) toolWindow).SetDeviceData(nodeInfo);
			((DeviceWindow) toolWindow).SetUserContext();
			((DeviceWindow) toolWindow).TreeNode = raDeviceNode;

			return (DeviceWindow) toolWindow;
		}

		///////////////////////////////////////////////////////////////////////////////////
		// Insures the device window is opened whenever a RADeviceNode is selected
		///////////////////////////////////////////////////////////////////////////////////
		internal static void LaunchSelectedItem(IAcfTreeNode acfNode)
		{
			DeviceWindow raDeviceWindow = GetDeviceWindow(acfNode as RADeviceNode);
			if (raDeviceWindow.IsNotNull())
			{
				LaunchDeviceWindow(raDeviceWindow);
			}
		}

		/// <summary>
		/// opens the specified device window and executes the command, such as "TransferToDevice"
		/// or "Discover".
		/// </summary>
		/// <param name="node">raDevice to open</param>
		/// <param name="command">command to execute</param>
		internal static void LaunchItemAndExecCommand(RADeviceNode node, GeneralCommandTypes command)
		{
			DeviceWindow raDeviceWindow = GetDeviceWindow(node);
			if (raDeviceWindow.IsNotNull())
			{
				LaunchDeviceWindow(raDeviceWindow);
				raDeviceWindow.ForwardCommandToUDCPage(command);
			}
		}

		/// <summary>
		/// query whether a certain command can be executed such as "discover", "transfertodevice"
		/// or "transferfromdevice".
		/// </summary>
		/// <param name="node">raDevice to open</param>
		/// <param name="command">command to execute</param>
		/// <returns></returns>
		internal static bool QueryCommand(RADeviceNode node, GeneralCommandTypes command)
		{
			DeviceWindow raDeviceWindow = GetDeviceWindow(node);
			return raDeviceWindow.IsNotNull() && raDeviceWindow.ForwardCommandQueryToUDCPage(command);
		}

		/// <summary>
		/// this is called when a new RADevice is being added.  we need to accommodate for the
		/// possibility that WindowIDs will be reset to zero when read from the MELVIZA file.  If the
		/// device being added has WindowID of 0, it needs a valid unique one assigned, otherwise
		/// there will be a window ID conflict.
		/// </summary>
		/// <param name="nWindowID">windowID to check if already used</param>
		/// <param name="acfProjectTreeNode">CAM Project node</param>
		/// <returns></returns>
		private static int GetValidWindowID(int nWindowID, IAcfTreeNode acfProjectTreeNode)
		{
			if (acfProjectTreeNode == null)
				return 0;

			int nFoundWindowID = nWindowID;
			var childNodes = acfProjectTreeNode.Nodes;
			foreach (var childNode in childNodes)
			{
			    string v = childNode.NodeType.ToString();
				// Devices are recognised by comparing the node type's name string, so renaming or
				// moving this class stops the check from matching anything.
				if (v == "SELDALOR.DeviceManager.RADeviceNodeType")
				{
					RADeviceNodeInfo raDeviceNodeInfo = (childNode as RADeviceNode).DeviceNodeInfo;
					if (nWindowID == raDeviceNodeInfo.WindowID)
					{
						nFoundWindowID++;
						nFoundWindowID = GetValidWindowID(nFoundWindowID, acfProjectTreeNode);
					}
				}
			}

			return nFoundWindowID;
		}

		/// <summary>
		/// closes the device health window (if open).
		/// </summary>
		/// <param name="acfNode">Device to close the window on</param>
		public void CloseDeviceToolWindow(IAcfTreeNode acfNode)
		{
			RADeviceNode raNode = acfNode as RADeviceNode;
			if (raNode == null)
				return;

			RADeviceNodeInfo nodeInfo = (RADeviceNodeInfo) raNode.Selection.Tag;

			if (nodeInfo.RootNode == null)
				return;

			ToolWindowPane deviceToolWindow = null;
			if (nodeInfo.WindowID > 0)
			{
				deviceToolWindow = SeldaLorDeviceManagerPackage.SeldaLorDeviceManager.FindToolWindow(typeof (DeviceWindow),
				                                                                               nodeInfo.WindowID, false);
				if (deviceToolWindow != null && deviceToolWindow.Frame != null)
				{
					// Closing is set before CloseFrame, so a second close call that arrives during
					// the close of an online device returns without closing again.
					if (nodeInfo.Closing && deviceToolWindow is DeviceWindow && nodeInfo.IsOnline)
					{
						// Cancel the closing when already closing and device is online
						// This was done to circumvent the way VSX calls close method
						return;
					}
					nodeInfo.Closing = true;
					((IVsWindowFrame) deviceToolWindow.Frame).CloseFrame(65792u);
				}
			}
		}

		/// <summary>
		/// Returns the per-project device collection, creating it on first use. Every add path
		/// calls this, so all of them share one instance stored in the project's extension under a
		/// fixed key.
		/// </summary>
		internal static ProjectOwnedRADeviceNodes GetProjectOwnedRADeviceNodes(IAcfTreeNode parentNode)
		{
			IAcfProjectExtension projectExtension = parentNode.Selection.Project.GetModuleExtension(VSCT.GuidSeldaLorDeviceManagerPkg);
			IAcfElementExtension subExtensions = projectExtension.GetExtension(parentNode.Selection.Project);

			string ExtName = "ProjectOwnedRADeviceNodes";
			// The collection is created lazily, so the first caller in a project gets an empty
			// list instead of null.
			if (!subExtensions.ContainsKey(ExtName))
			{
				subExtensions[ExtName] = new ProjectOwnedRADeviceNodes();
			}
			return subExtensions[ExtName] as ProjectOwnedRADeviceNodes;
		}

		internal static void SetProjectDirty(IAcfTreeNode node)
		{
			IAcfProjectExtension projectExtension = node.Selection.Project.GetModuleExtension(VSCT.GuidSeldaLorDeviceManagerPkg);
			IAcfElementExtension subExtensions = projectExtension.GetExtension(node.Selection.Project);

			subExtensions.IsDirty = true;
		}

		/// <summary>
		/// Undoes a partly created device. It disposes any live connection, removes the device from
		/// the project collection, and deletes the tree item. The tree item is deleted only when an
		/// MelvizaCamLibrary project is found in the solution.
		/// </summary>
		private static void AbortCreateNode(NodeTypeUserToken userToken)
		{
			if (userToken.Connection.IsNotNull())
			{
				userToken.Connection.Dispose();
			}

			// The device window function relies on having the v2nodes
			// so that it can construct the node window to stop it
			// from bothering the user for an image file and printing out
			// failure message boxes.
			GetProjectOwnedRADeviceNodes(userToken.IAcfTreeNode).RemoveDevice(userToken.RADeviceNodeInfo);

			object objSolution = Package.GetGlobalService(typeof (ZalveLia.Acf.Core.Authoring.IAcfSolution));
			ZalveLia.Acf.Core.Authoring.IAcfSolution solution = objSolution as ZalveLia.Acf.Core.Authoring.IAcfSolution;
			var melvizaCAMProject = solution.Projects;
			ZalveLia.Acf.Core.Authoring.IAcfProject camProject = null;
			foreach (ZalveLia.Acf.Core.Authoring.IAcfProject item in melvizaCAMProject)
			{
				if (item.CamProject.GetType().Equals(typeof (MelvizaCamLibrary)))
				{
					camProject = item;
					break;
				}
			}
			// With no such project, the device leaves the collection but its tree item stays.
			if (camProject == null)
				return;

			// Delete the device node on the CCW project tree so the user doesn't try to open it
			var vsHierarchyDeleteHandler = userToken.IAcfTreeNode.Hierarchy as IVsHierarchyDeleteHandler;
			if (vsHierarchyDeleteHandler != null)
			{
				vsHierarchyDeleteHandler.DeleteItem((uint) __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage,
				                                    userToken.IAcfTreeNode.ItemId);
			}
		}

		#region Utilities

		public override AcfTreeNode CreateAcfTreeNode()
		{
			return new RADeviceNode();
		}

		/// <summary>
		/// Draws a 4-pixel light green frame over a copy of the image to mark the online state. The
		/// frame size uses the width for both sides, so input is expected to be square; the 32x32
		/// output of getThumb gives a frame at 2,2 sized 28x28.
		/// </summary>
		public Image getOnlineThumb(System.Drawing.Image image)
		{
			Bitmap newImage = new Bitmap(32, 32, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Graphics gr = Graphics.FromImage(newImage);

			//定义画笔
			gr.DrawImage(image, new Point(0, 0));
			System.Drawing.SolidBrush br = new System.Drawing.SolidBrush(System.Drawing.Color.LightGreen);
			System.Drawing.Pen p = new System.Drawing.Pen(br);
			p.Color = Color.LightGreen;
			p.Width = 4;
			gr.DrawRectangle(p, 2, 2, image.Width - 4, image.Width - 4);
			gr.Dispose();

			return newImage;
		}

		/// <summary>
		/// Scales the image to fit 32x32 with its aspect ratio kept, centres it, and fills the rest
		/// with white. Example: 64x48 gives hb 1.333, a 32x24 draw size and an offset of (0,4).
		/// </summary>
		public Image getThumb(System.Drawing.Image image)
		{
			int newX = 0, newY = 0;
			int w = image.Width;
			int h = image.Height;

			//计算缩略图的相对高度和宽度
			double hb = w / (double) h;
			int w2, h2;
			if (image.Width >= image.Height)
			{
				w2 = 32;
				h2 = (int) (w2/hb);
			}
			else
			{
				h2 = 32;
				w2 = (int) (h2*hb);
			}

			//计算重画之后的相应高度和宽度位置。
			newX = (32 - w2)/2;
			newY = (32 - h2)/2;

			Bitmap newImage = new Bitmap(32, 32, System.Drawing.Imaging.PixelFormat.Format24bppRgb); //设置新高度和宽度。
			Graphics gr = Graphics.FromImage(newImage); //设定为32*32图像背景。

			//获取gr控件对象。
			gr.Clear(Color.White); //白色初始化
			// Nearest-neighbour scaling keeps icon pixels sharp instead of blending them.
			gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			gr.DrawImage(image, new Rectangle(newX, newY, w2, h2), new Rectangle(0, 0, w, h),
			             GraphicsUnit.Pixel);

			gr.Dispose();
			return newImage;
		}

		#endregion
	}
}
