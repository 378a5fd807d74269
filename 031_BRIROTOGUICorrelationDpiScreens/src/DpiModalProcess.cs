/*
 * Runs the connect, disconnect, download and upload flows between a project DPI node and an online
 * device node. The standard download and upload entry points show a selection form, then dispatch
 * on the chosen type (whole node, one port, or several ports) to a method that builds a
 * TaskManager task. That task's worker receives a LongTaskData and splits its progress into
 * subtasks. Every download and upload path disposes the online node in a finally block, and the
 * whole-node paths also separate the project node's child cache. The instance fields m_taskManager
 * and m_isDownload are set on each call, and the reconnect handler reads m_isDownload to choose
 * its download or upload wording.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Correlation.DpiScreens.Properties;
using BRIROTO.StdDrive.DPI;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using ElnoVan;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
   /// <summary>
   /// Static members need no instance. The instance fields are overwritten by each standard
   /// download or upload call, so they describe only the most recent operation.
   /// </summary>
   public class DpiModalProcess
   {
      /// <summary>
      /// Returns true only when the node implements IDpiNode; for any other INode, and for null,
      /// the is-test yields false.
      /// </summary>
      public static bool WorksWithNode(INode node)
      {
         return node is IDpiNode;
      }

      /// <summary>
      /// Backing store for DeleteNode. The event's add and remove accessors forward to this
      /// WeakEvent instead of a plain delegate field.
      /// </summary>
      private static WeakEvent<EventArgs<INode>> m_deleteNodeEvent = new WeakEvent<EventArgs<INode>>();
      public static event EventHandler<EventArgs<INode>> DeleteNode
      {
         [System.Diagnostics.DebuggerStepThrough]
         add { m_deleteNodeEvent.Add(value); }
         [System.Diagnostics.DebuggerStepThrough]
         remove { m_deleteNodeEvent.Remove(value); }
      }

      /// <summary>
      /// Follows BaseCache links up to the outermost base node before raising DeleteNode, so
      /// subscribers get the root even when a cache layer is passed in. The node must not be null,
      /// since its BaseCache is read at once.
      /// </summary>
      protected internal static void DeleteNodeRequest(INode node)
      {
         while (node.BaseCache != null)
            node = node.BaseCache;

         // The event is raised with a null sender; the node travels only in the EventArgs.
         m_deleteNodeEvent.Invoke(null, new EventArgs<INode>(node));
      }

      TaskManager m_taskManager;
      bool m_isDownload;

      /// <summary>
      /// Static wrapper that creates a fresh DisconnectProc for every call. It passes the same
      /// values on with topWindow moved to the front.
      /// </summary>
      public static ResultInfo Disconnect(BRIROTO.StdDrive.DPI.Node.IDpiNode onlineNode, bool uploadRequested, bool allowCancel, IWin32Window topWindow, Action<BRIROTO.DataModel.Node> nodeChanged)
      {
         DisconnectProc proc = new BRIROTO.GUI.Correlation.DpiScreens.DisconnectProc();
         return proc.Disconnect(topWindow, onlineNode, uploadRequested, allowCancel, nodeChanged);
      }

      /// <summary>
      /// Host-aware overload of Connect. BrowseAndChildCache is called with false as its last
      /// argument; on success the resulting node goes to the nodeChanged callback and a success
      /// result is returned.
      /// </summary>
      internal static ResultInfo Connect(IDpiNode offlineNode, IWin32Window topWindow, Action<Node> nodeChanged,IBaseUserControl.IUDCHost iUDCHost)
      {
         SelectUploadForm fUp = new SelectUploadForm(iUDCHost);
         // ResponseData is later cast to Node, so on success it must be a concrete Node or the
         // cast throws InvalidCastException.
         ResponseMessage<INode> storeResponse = DpiScreenHelpers.BrowseAndChildCache(offlineNode, topWindow, false);
         if (!storeResponse.ResultInfo.IsSuccess)
         {
            // The error is shown to the user here, and the same ResultInfo is then returned. The
            // caller therefore gets a failure that has already been displayed.
            TaskManager.ShowIfError(storeResponse.ResultInfo, topWindow);
            return storeResponse.ResultInfo;
         }
         nodeChanged((Node)storeResponse.ResponseData);
         return ResultInfo.GetSuccessResult();
      }
      /// <summary>
      /// Same flow as the host-aware overload above, with the selection form built without a host.
      /// </summary>
      public static ResultInfo Connect(IDpiNode offlineNode, IWin32Window topWindow, Action<Node> nodeChanged)
      {
         SelectUploadForm fUp = new SelectUploadForm();
         ResponseMessage<INode> storeResponse = DpiScreenHelpers.BrowseAndChildCache(offlineNode, topWindow, false);
         if (!storeResponse.ResultInfo.IsSuccess)
         {
            TaskManager.ShowIfError(storeResponse.ResultInfo, topWindow);
            return storeResponse.ResultInfo;
         }
         nodeChanged((Node)storeResponse.ResponseData);
         return ResultInfo.GetSuccessResult();
      }

      #region Download
      /// <summary>
      /// The public download overloads differ only in how SelectDownloadForm is constructed; both
      /// end in the private overload below.
      /// </summary>
      public ResultInfo StandardDownload(DpiPort projectPort, IWin32Window topWindow, string projectText, bool autoCloseProgress)
      {
         return StandardDownload(projectPort, topWindow, projectText, autoCloseProgress, new SelectDownloadForm());
      }

		public ResultInfo StandardDownload(DpiPort projectPort, IWin32Window topWindow, string projectText, bool autoCloseProgress, IUDCHost iUDCHost)
		{
			return StandardDownload(projectPort, topWindow, projectText, autoCloseProgress, new SelectDownloadForm(iUDCHost));
		}
		
		/// <summary>
		/// Sets m_isDownload before anything else so that a reconnect during the task reports the
		/// download wording. Any exception, including the unknown-selection throw, is returned as
		/// an ExceptionResult rather than propagated.
		/// </summary>
		private ResultInfo StandardDownload(DpiPort projectPort, IWin32Window topWindow, string projectText, bool autoCloseProgress, SelectDownloadForm form)
		{
			m_isDownload = true;
			try
			{
				// The form returns the user's choice together with the online node to work
				// against. An unsuccessful response is passed back unchanged, and no task is
				// started.
				ResponseMessage<SelectionData> dloadDataResponse = form.GetChoice(projectPort, topWindow, projectText);
				if (!dloadDataResponse.ResultInfo.IsSuccess)
					return dloadDataResponse.ResultInfo;
				// Entire downloads the whole node, Port downloads only the port this call was made
				// for, and MultiPort downloads the listed port numbers. autoCloseProgress becomes
				// HideProgressIfNoError in each branch.
				switch (dloadDataResponse.ResponseData.SelectType)
				{
					case SelectType.Entire:
						return DownloadNode(projectPort.Node, dloadDataResponse.ResponseData.OnlineNode, dloadDataResponse.ResponseData.ErrorCheckLoad, topWindow, autoCloseProgress ? LongTaskOptions.HideProgressIfNoError : LongTaskOptions.None);
					case SelectType.Port:
						return DownloadPort(projectPort, dloadDataResponse.ResponseData.OnlineNode, dloadDataResponse.ResponseData.ErrorCheckLoad, topWindow, autoCloseProgress ? LongTaskOptions.HideProgressIfNoError : LongTaskOptions.None);
					case SelectType.MultiPort:
						return DownloadMultiPort(projectPort.Node, dloadDataResponse.ResponseData.OnlineNode, dloadDataResponse.ResponseData.ErrorCheckLoad, topWindow, autoCloseProgress ? LongTaskOptions.HideProgressIfNoError : LongTaskOptions.None, dloadDataResponse.ResponseData.MultiPortsToLoad);
					default:
						throw new InvalidOperationException("Unknown selection");
				}
			}
			catch (Exception ex)
			{
				return new ExceptionResult(ex);
			}
		}

      /// <summary>
      /// Replaces m_taskManager with a new one, registers for reconnect notices, and runs a task
      /// whose worker is the DownloadMultiPort(LongTaskData, MultiPortData) overload. Connection,
      /// ErrorQuestion and RetryAbortTask give the task its connection, its ignore/retry prompt and
      /// the reconnect task used on retry.
      /// </summary>
      private ResultInfo DownloadMultiPort(IDpiNode projectNode, IDpiNode onlineNode, bool errorCheckLoad, IWin32Window topWindow, LongTaskOptions taskOptions, System.Collections.ObjectModel.ReadOnlyCollection<byte> portsToDownload)
      {
         //now, prepare and run the download
         try
         {
            m_taskManager = new TaskManager(topWindow, ThreadInvoker.Current, taskOptions, Resources.DownloadText);
            // Registration happens before the task runs, so a reconnect to a different device
            // during the download is answered by ManageConnection_ReconnectFinishing.
            SignUpForReconnect(onlineNode);
            // The method group binds to the worker overload taking MultiPortData. The read-only
            // port collection is stored as IList<byte>, and the title is formatted with the online
            // connection path.
            Task task = m_taskManager.CreateTask<MultiPortData>(DownloadMultiPort, new MultiPortData() { ProjectNode = projectNode, OnlineNode = onlineNode, PortsToLoad = portsToDownload, ErrorCheckLoad = errorCheckLoad }, null, projectNode.LargeImage, string.Format(Resources.DownloadTitle, onlineNode.Connection.ConnectionPath), Resources.DownloadSuccess);
            task.Connection = onlineNode.Connection;
            task.ErrorQuestion = Resources.DownloadError_IgnoreRetryQuestion;
            task.RetryAbortTask = onlineNode.ManageConnection.ReconnectTask;
            ResultInfo retResult = task.Run().ResultInfo;
            if (!retResult.IsSuccess)
               return retResult;
         }
         finally
         {
            // The online node is disposed here whatever the outcome, including exceptions. Callers
            // must not reuse the OnlineNode returned by the selection form.
            onlineNode.Dispose();
         }
         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Argument bundle carried through CreateTask to the multi-port workers; both the download
      /// and the upload multi-port paths use it.
      /// </summary>
      class MultiPortData
      {
         public IDpiNode ProjectNode;
         public IDpiNode OnlineNode;
         public IList<Byte> PortsToLoad;
         public bool ErrorCheckLoad;
      }

      /// <summary>
      /// Gives port 0 a progress weight of 100 and every other port 30. For ports {0, 2, 3}, the
      /// weights are 100, 30 and 30, so port 0 covers 100/160 = 62.5% of the bar. Ports run in list
      /// order, and the first failure is returned at once.
      /// </summary>
      private ResponseMessage DownloadMultiPort(LongTaskData taskData, MultiPortData data)
      {
         List<uint> subTaskSizes = new List<uint>();
         foreach (byte portNum in data.PortsToLoad)
         {
            if (portNum == 0)
               subTaskSizes.Add(100);
            else
               subTaskSizes.Add(30);
         }
         // CreateSubTasks yields one subtask per weight. The index walks the same list in the same
         // order, which keeps each port matched to its own subtask.
         IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(subTaskSizes);
         int index = 0;
		   foreach (byte portNum in data.PortsToLoad)
		   {
            LongTaskData subTaskData = new LongTaskData(subTasks[index], taskData);
            // ProjectNode is left unset here; the download worker reads only the two ports and the
            // error-check flag.
            PortData pData = new PortData() { ProjectPort = data.ProjectNode.GetPort(portNum), OnlinePort = data.OnlineNode.GetPort(portNum), ErrorCheckLoad = data.ErrorCheckLoad };
            ResponseMessage retVal = DownloadPort(subTaskData, pData);
            if (!retVal.ResultInfo.IsSuccess)
               return retVal;
            // Cancel is checked only after a port finishes, so a port already started runs to its
            // end. A cancel seen after the last port still produces a canceled result.
            if (taskData.ProgressTask.Cancel)
               return new ResponseMessage(taskData.UserToken, ResultInfo.GetCanceledResult(), DateTime.MinValue);
            index++;
         }
         return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.MinValue);
      }

      /// <summary>
      /// Downloads one port. The online port is found by the project port's number on the online
      /// node. The title uses the device description of the real module if it has device info,
      /// otherwise that of the virtual module.
      /// </summary>
      private ResultInfo DownloadPort(DpiPort projectPort, BRIROTO.StdDrive.DPI.Node.IDpiNode onlineNode, bool errorCheckLoad, IWin32Window topWindow, LongTaskOptions taskOptions)
      {
         //now, prepare and run the download
         try
         {
            DpiPort onlinePort = onlineNode.Ports[projectPort.Number];
            m_taskManager = new TaskManager(topWindow, ThreadInvoker.Current, taskOptions, Resources.DownloadText);
            SignUpForReconnect(onlineNode);
            string taskTitle = string.Empty;
            IDpiDeviceInfoClass deviceInfo = null;
            // The real module is tried first. If neither module yields device info, the title
            // stays empty and the task gets no image.
            if (!object.ReferenceEquals(onlinePort.Real, null) && onlinePort.Real.Data_TryGetValue(out deviceInfo))
            {
               taskTitle = string.Format(Resources.DownloadTitle, deviceInfo.DeviceDescription);
            }
            else if (!object.ReferenceEquals(onlinePort.Virtual, null) && onlinePort.Virtual.Data_TryGetValue(out deviceInfo))
            {
               taskTitle = string.Format(Resources.DownloadTitle, deviceInfo.DeviceDescription);
            }
            // deviceInfo is null-checked before its Image is read, because both lookups above may
            // leave it unset.
            Task task = m_taskManager.CreateTask<PortData>(DownloadPort, new PortData() { ProjectPort = projectPort, OnlinePort = onlinePort, ErrorCheckLoad = errorCheckLoad }, null, deviceInfo.IsNotNull() ? deviceInfo.Image : null, taskTitle, Resources.DownloadSuccess);
            task.Connection = onlineNode.Connection;
            task.ErrorQuestion = Resources.DownloadError_IgnoreRetryQuestion;
            task.RetryAbortTask = onlineNode.ManageConnection.ReconnectTask;
            ResultInfo retResult = task.Run().ResultInfo;
            if (!retResult.IsSuccess)
               return retResult;
         }
         finally
         {
            // The online node is disposed after the task whatever the outcome, just as in the
            // multi-port path.
            onlineNode.Dispose();
         }
         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Per-port argument bundle for the port workers. ProjectNode is set only by the upload
      /// paths.
      /// </summary>
      class PortData
      {
          public IDpiNode ProjectNode;
          public DpiPort ProjectPort;
          public DpiPort OnlinePort;
          public bool ErrorCheckLoad;
      }

      /// <summary>
      /// Splits progress by which modules the online port has: Convert.ToUInt32 maps true to 1 and
      /// false to 0. A port with both modules gets weights {1, 1}, half each; a port with only a
      /// real module gets {1, 0}, so the real write fills the whole bar.
      /// </summary>
      private ResponseMessage DownloadPort(LongTaskData taskData, PortData portData)
      {
         bool realExists = !object.ReferenceEquals(portData.OnlinePort.Real, null);
         bool virtualExists = !object.ReferenceEquals(portData.OnlinePort.Virtual, null);
         IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(new uint[] { Convert.ToUInt32(realExists), Convert.ToUInt32(virtualExists) });
         IDpiDeviceInfoClass deviceInfo;
         // For each present module that has device info, the project module's config is saved and
         // loaded into the online module with the VerStamp option, then written to the device. The
         // real module goes before the virtual one, and a failed real write skips the virtual
         // module.
         if (realExists)
         {
            if (portData.OnlinePort.Real.Data_TryGetValue(out deviceInfo))
            {
               // This dereferences ProjectPort.Real, so whenever the online port has a real
               // module, the project port must have one too.
               MelvizaModuleStoreSection sectionToStore = portData.ProjectPort.Real.SaveConfigData(SaveConfigOptions.None);
               portData.OnlinePort.Real.LoadConfigData(sectionToStore, LoadConfigOptions.VerStamp);
               ResponseMessage retMsg = deviceInfo.DownloadPort.SynchronousWrite(new LongTaskData(subTasks[0], taskData), portData.ErrorCheckLoad ? DpiDownloadOptions.ErrorCheckLoad : DpiDownloadOptions.None, MessagePriority.Normal);
               if (!retMsg.ResultInfo.IsSuccess)
                  return retMsg;
            }
         }
         if (virtualExists)
         {
            if (portData.OnlinePort.Virtual.Data_TryGetValue(out deviceInfo))
            {
               MelvizaModuleStoreSection sectionToStore = portData.ProjectPort.Virtual.SaveConfigData(SaveConfigOptions.None);
               portData.OnlinePort.Virtual.LoadConfigData(sectionToStore, LoadConfigOptions.VerStamp);
               // The virtual write passes DpiDownloadOptions.None, so ErrorCheckLoad affects only
               // the real module's write.
               ResponseMessage retMsg = deviceInfo.DownloadPort.SynchronousWrite(new LongTaskData(subTasks[1], taskData), DpiDownloadOptions.None, MessagePriority.Normal);
               if (!retMsg.ResultInfo.IsSuccess)
                  return retMsg;
            }
         }
         return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.MinValue);
      }

      /// <summary>
      /// Downloads the whole node through a child cache that the worker creates. The inner finally
      /// separates that child cache even when the task fails. The outer finally, which runs after
      /// it, disposes the online node.
      /// </summary>
      private ResultInfo DownloadNode(IDpiNode projectNode, IDpiNode onlineNode, bool errorCheckLoad, IWin32Window topWindow, LongTaskOptions taskOptions)
      {
         try
         {
            try
            {
               m_taskManager = new TaskManager(topWindow, ThreadInvoker.Current, taskOptions, Resources.DownloadText);
               // TaskRet carries an IDpiNode result type, and it gets the same connection, error
               // prompt and reconnect task as the port downloads.
               TaskRet<NodeData, IDpiNode> task = m_taskManager.CreateTask<NodeData, IDpiNode>(DownloadNode2, new NodeData() { ProjectNode = projectNode, OnlineNode = onlineNode, ErrorCheckLoad = errorCheckLoad }, null, projectNode.LargeImage, string.Format(Resources.DownloadTitle, onlineNode.Connection.ConnectionPath));
               task.Connection = onlineNode.Connection;
               task.ErrorQuestion = Resources.DownloadError_IgnoreRetryQuestion;
               task.RetryAbortTask = onlineNode.ManageConnection.ReconnectTask;
               ResultInfo retResult = task.Run().ResultInfo;
               if (!retResult.IsSuccess)
                  return retResult;
               // Reached only on success, so the project node records the online node's last
               // connection only after a completed download.
               projectNode.SavedConnection.LastConnection = onlineNode.SavedConnection.LastConnection;
            }
            finally
            {
               projectNode.SeparateChildCache(true);
            }
         }
         finally
         {
            onlineNode.Dispose();
         }
         return ResultInfo.GetSuccessResult();
      }

      class NodeData
      {
         public IDpiNode ProjectNode;
         public IDpiNode OnlineNode;
         public bool ErrorCheckLoad;
      }

      /// <summary>
      /// Worker for the whole-node download. It creates a child cache of the project node bound to
      /// the online node and registers that cache's root for reconnect notices. It then resets
      /// compatible module data from the base cache, and writes the node using the module numbers
      /// that reset reports as changed.
      /// </summary>
      private ResponseMessage<IDpiNode> DownloadNode2(LongTaskData taskData, NodeData nodeData)
      {
         taskData.ProgressTask.UpdateCompletion(Resources.Initializing);
         ResponseMessage<INode> childResponse = nodeData.ProjectNode.CreateChildCache(nodeData.OnlineNode);
         // A failed child-cache creation is returned before any registration or write takes place.
         if (!childResponse.ResultInfo.IsSuccess)
            return new ResponseMessage<IDpiNode>(childResponse.ResultInfo);

         // SignUpForReconnect walks to the root through BaseCache, so the handler attaches to the
         // root node's ManageConnection, not to the cache itself.
         SignUpForReconnect(childResponse.ResponseData);

         // The write goes through the project node's ChildCache, not the project node itself.
         // DownloadNode later separates this cache.
         IDpiNode projectCache = nodeData.ProjectNode.ChildCache;
         ResponseMessage<IEnumerable<byte>> modChangedResponse = projectCache.ResetCompatibleModuleDataFromBaseCache();
         if (!modChangedResponse.ResultInfo.IsSuccess)
            return new ResponseMessage<IDpiNode>(modChangedResponse);
         // Replaces the Initializing text with an empty status before the long write begins.
         taskData.ProgressTask.UpdateCompletion(String.Empty);
         ResponseMessage retResponse = projectCache.DownloadNode.SynchronousWrite(taskData, nodeData.ErrorCheckLoad ? DpiDownloadOptions.ErrorCheckLoad : DpiDownloadOptions.None, MessagePriority.Normal, modChangedResponse.ResponseData);
         return new ResponseMessage<IDpiNode>(retResponse);
      }
      #endregion

      #region Upload
      /// <summary>
      /// The upload entry points mirror the download ones, with SelectUploadForm built with or
      /// without a host.
      /// </summary>
      public ResultInfo StandardUpload(DpiPort projectPort, IWin32Window topWindow, string projectText, bool autoCloseProgress)
      {
         return StandardUpload(projectPort, topWindow, projectText, autoCloseProgress, new SelectUploadForm());
      }
		
		public ResultInfo StandardUpload(DpiPort projectPort, IWin32Window topWindow, string projectText, bool autoCloseProgress, IUDCHost iUDCHost)
		{
			return StandardUpload(projectPort, topWindow, projectText, autoCloseProgress, new SelectUploadForm(iUDCHost));
		}
		
		/// <summary>
		/// Clears m_isDownload so that a device change during reconnect reports the upload wording.
		/// Exceptions are returned as ExceptionResult, as in the download path.
		/// </summary>
		private ResultInfo StandardUpload(DpiPort projectPort, IWin32Window topWindow, string projectText, bool autoCloseProgress, SelectUploadForm form)
		{
			m_isDownload = false;
			try
			{
				ResponseMessage<SelectionData> ulDataResponse = form.GetChoice(projectPort, topWindow, projectText);
				if (!ulDataResponse.ResultInfo.IsSuccess)
					return ulDataResponse.ResultInfo;
				// The Port branch also passes the project node, since the port upload compares
				// ports and applies replacements on it. The MultiPort branch copies the port
				// numbers into a new List<byte>.
				switch (ulDataResponse.ResponseData.SelectType)
				{
					case SelectType.Entire:
						return UploadNode(projectPort.Node, ulDataResponse.ResponseData.OnlineNode, ulDataResponse.ResponseData.ErrorCheckLoad, topWindow, autoCloseProgress);
					case SelectType.Port:
						return UploadPort(projectPort.Node, projectPort, ulDataResponse.ResponseData.OnlineNode, ulDataResponse.ResponseData.ErrorCheckLoad, topWindow, autoCloseProgress);
					case SelectType.MultiPort:
						return UploadMultiPort(projectPort.Node, ulDataResponse.ResponseData.OnlineNode, ulDataResponse.ResponseData.ErrorCheckLoad, topWindow, autoCloseProgress, new List<Byte>(ulDataResponse.ResponseData.MultiPortsToLoad));
					default:
						throw new InvalidOperationException("Unknown selection");
				}
			}
			catch (Exception ex)
			{
				return new ExceptionResult(ex);
			}
		}

      /// <summary>
      /// Reads the selected ports from the device through the worker. On success it applies module
      /// replacements on the project node for those ports, then copies each online module's config
      /// into the matching project module with the VerStamp option. The online node is always
      /// disposed.
      /// </summary>
      private ResultInfo UploadMultiPort(IDpiNode projectNode, IDpiNode onlineNode, bool errorCheckLoad, IWin32Window topWindow, bool autoCloseProgress, IList<Byte> portsToUpload)
      {
         try
         {
            SignUpForReconnect(onlineNode);
            //prepare the upload
            m_taskManager = new TaskManager(topWindow, ThreadInvoker.Current, autoCloseProgress ? LongTaskOptions.HideProgressIfNoError : LongTaskOptions.None, Resources.UploadText);

            //now, upload all ports
            Task task = m_taskManager.CreateTask<MultiPortData>(UploadMultiPort, new MultiPortData() { ProjectNode=projectNode, OnlineNode = onlineNode, PortsToLoad = portsToUpload, ErrorCheckLoad = errorCheckLoad }, null, projectNode.LargeImage, string.Format(Resources.UploadTitle, onlineNode.Connection.ConnectionPath), Resources.UploadSuccess);
            task.Connection = onlineNode.Connection;
            task.ErrorQuestion = Resources.UploadError_IgnoreRetryQuestion;
            task.RetryAbortTask = onlineNode.ManageConnection.ReconnectTask;
            ResultInfo retResult = task.Run().ResultInfo;
            if (!retResult.IsSuccess)
               return retResult;

            //now, do displacements if needed
            retResult = projectNode.PortManagement.DoMultipleModuleReplacements(onlineNode, portsToUpload);
            if (!retResult.IsSuccess)
               return retResult;

            // Real and virtual modules are handled separately for each port. A project port must
            // have a real or virtual module wherever the online port has one, or the
            // LoadConfigData call dereferences null.
            foreach (byte portNum in portsToUpload)
            {
               DpiPort onlinePort = onlineNode.Ports[portNum];
               DpiPort projectPort = projectNode.Ports[portNum];
               if (onlinePort.Real.IsNotNull())
               {
                  MelvizaModuleStoreSection verStamp = onlinePort.Real.SaveConfigData(SaveConfigOptions.None);
                  projectPort.Real.LoadConfigData(verStamp, LoadConfigOptions.VerStamp);
               }
               if (onlinePort.Virtual.IsNotNull())
               {
                  MelvizaModuleStoreSection verStamp = onlinePort.Virtual.SaveConfigData(SaveConfigOptions.None);
                  projectPort.Virtual.LoadConfigData(verStamp, LoadConfigOptions.VerStamp);
               }
            }

         }
         finally
         {
            onlineNode.Dispose();
         }
         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Uses the same progress weights as the download, 100 for port 0 and 30 for any other port.
      /// It likewise returns at the first failed port and checks Cancel only between ports.
      /// </summary>
      private ResponseMessage UploadMultiPort(LongTaskData taskData, MultiPortData data)
      {
         List<uint> subTaskSizes = new List<uint>();
         foreach (byte portNum in data.PortsToLoad)
         {
            if (portNum == 0)
               subTaskSizes.Add(100);
            else
               subTaskSizes.Add(30);
         }
         IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(subTaskSizes);
         int index = 0;
         foreach (byte portNum in data.PortsToLoad)
         {
            LongTaskData subTaskData = new LongTaskData(subTasks[index], taskData);
            // Unlike the download bundle, this one includes ProjectNode.
            PortData pData = new PortData() { ProjectNode = data.ProjectNode, ProjectPort = data.ProjectNode.GetPort(portNum), OnlinePort = data.OnlineNode.GetPort(portNum), ErrorCheckLoad = data.ErrorCheckLoad };
            ResponseMessage retVal = UploadPort(subTaskData, pData);
            if (!retVal.ResultInfo.IsSuccess)
               return retVal;
            if (taskData.ProgressTask.Cancel)
               return new ResponseMessage(taskData.UserToken, ResultInfo.GetCanceledResult(), DateTime.MinValue);
            index++;
         }
         return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.MinValue);
      }

      /// <summary>
      /// Uploads one port. The port difference is computed before the task, so it reflects the
      /// state before the read. After a successful read, a changed BasicId or HostId triggers a
      /// module replacement for that port alone. Version stamps are then copied, and a virtual
      /// module ID mismatch may require an extra displacement.
      /// </summary>
      private ResultInfo UploadPort(IDpiNode projectNode, DpiPort projectPort, BRIROTO.StdDrive.DPI.Node.IDpiNode onlineNode, bool errorCheckLoad, IWin32Window topWindow, bool autoCloseProgress)
      {
         //now, prepare and run the upload
         try
         {
            DpiPort onlinePort = onlineNode.Ports[projectPort.Number];
            SignUpForReconnect(onlineNode);
            string taskTitle = string.Empty;
            // The device info found here only picks the task image; the task title below is
            // formatted with the connection path.
            IDpiDeviceInfoClass deviceInfo = null;
            if (!object.ReferenceEquals(onlinePort.Real, null) && onlinePort.Real.Data_TryGetValue(out deviceInfo))
            {
               taskTitle = string.Format(Resources.UploadTitle, deviceInfo.DeviceDescription);
            }
            else if (!object.ReferenceEquals(onlinePort.Virtual, null) && onlinePort.Virtual.Data_TryGetValue(out deviceInfo))
            {
               taskTitle = string.Format(Resources.UploadTitle, deviceInfo.DeviceDescription);
            }
            // Captured before the upload changes anything. It is used only at the end to test the
            // VirtualModuleIdsDontMatch bit.
            DpiPortDifference difference = projectNode.ComparePort(projectPort.Number, onlineNode);
            m_taskManager = new TaskManager(topWindow, ThreadInvoker.Current, autoCloseProgress ? LongTaskOptions.HideProgressIfNoError : LongTaskOptions.None, Resources.UploadText);
            Task task = m_taskManager.CreateTask<PortData>(UploadPort, new PortData() { ProjectNode = projectNode, ProjectPort = projectPort, OnlinePort = onlinePort, ErrorCheckLoad = errorCheckLoad }, null, deviceInfo.IsNotNull() ? deviceInfo.Image : null, string.Format(Resources.UploadTitle, onlineNode.Connection.ConnectionPath), Resources.UploadSuccess);
            task.Connection = onlineNode.Connection;
            task.ErrorQuestion = Resources.UploadError_IgnoreRetryQuestion;
            task.RetryAbortTask = onlineNode.ManageConnection.ReconnectTask;
            ResultInfo retResult = task.Run().ResultInfo;
            if (!retResult.IsSuccess)
               return retResult;

            //if this port has been replaced, then remember the new module ID
            if ((onlinePort.BasicId != projectPort.BasicId) || (onlinePort.HostId != projectPort.HostId))
            {
               List<byte> portList = new List<byte>();
               portList.Add(projectPort.Number);
               // DoMultipleModuleReplacements takes a list, so this port's number is wrapped in a
               // one-element list.
               retResult = projectNode.PortManagement.DoMultipleModuleReplacements(onlineNode, portList);
               if (!retResult.IsSuccess)
                  return retResult;
               // The project port is looked up again after the replacement so that the stamps
               // below go to the port object now on the project node.
               projectPort = projectNode.GetPort(projectPort.Number);
            }

            //remember the VerStamps that were uploaded
            if (onlinePort.Real.IsNotNull())
            {
               MelvizaModuleStoreSection verStamp = onlinePort.Real.SaveConfigData(SaveConfigOptions.None);
               projectPort.Real.LoadConfigData(verStamp, LoadConfigOptions.VerStamp);
            }
            if (onlinePort.Virtual.IsNotNull())
            {
               MelvizaModuleStoreSection verStamp = onlinePort.Virtual.SaveConfigData(SaveConfigOptions.None);
               projectPort.Virtual.LoadConfigData(verStamp, LoadConfigOptions.VerStamp);
            }

            //this refers to the extra displacement that might be required if a module has been replaced with one of a different type
            if (EnumHelper.IsBitSetUInt32(difference, DpiPortDifference.VirtualModuleIdsDontMatch))
            {
               ResponseMessage<IDpiPortDisplace> correction = projectNode.PortManagement.GetModuleCorrection();
               if (correction.ResultInfo.IsSuccess && correction.ResponseData.ExtraChangesNeeded)
               {
                  projectNode.PortManagement.DoDisplace(correction.ResponseData);
               }
            }
         }
         finally
         {
            onlineNode.Dispose();
         }
         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Worker for the port upload. Progress uses the same 1/0 weights as the download worker.
      /// Each present module with device info is read through its UploadPort, the real module
      /// first. Here both reads honour ErrorCheckLoad, and the worker itself changes nothing on the
      /// project side.
      /// </summary>
      private ResponseMessage UploadPort(LongTaskData taskData, PortData portData)
      {
         bool realExists = !object.ReferenceEquals(portData.OnlinePort.Real, null);
         bool virtualExists = !object.ReferenceEquals(portData.OnlinePort.Virtual, null);
         IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(new uint[] { Convert.ToUInt32(realExists), Convert.ToUInt32(virtualExists) });
         IDpiDeviceInfoClass deviceInfo;
         if (realExists)
         {
            if (portData.OnlinePort.Real.Data_TryGetValue(out deviceInfo))
            {
               ResponseMessage retMsg = deviceInfo.UploadPort.SynchronousRead(new LongTaskData(subTasks[0], taskData), portData.ErrorCheckLoad ? DpiUploadOptions.ErrorCheckLoad : DpiUploadOptions.None, MessagePriority.Normal);
               if (!retMsg.ResultInfo.IsSuccess)
                  return retMsg;
            }
         }
         if (virtualExists)
         {
            if (portData.OnlinePort.Virtual.Data_TryGetValue(out deviceInfo))
            {
               ResponseMessage retMsg = deviceInfo.UploadPort.SynchronousRead(new LongTaskData(subTasks[1], taskData), portData.ErrorCheckLoad ? DpiUploadOptions.ErrorCheckLoad : DpiUploadOptions.None, MessagePriority.Normal);
               if (!retMsg.ResultInfo.IsSuccess)
                  return retMsg;
            }
         }
         return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.MinValue);
      }


      /// <summary>
      /// Uploads the whole node. The worker reads the device into a child cache and returns that
      /// cache. Its data is then pushed to its base cache with the ModuleId and VerStamp options,
      /// followed by the project node unless its connection is wholly offline. The child cache is
      /// then separated, and the online node is disposed.
      /// </summary>
      private ResultInfo UploadNode(IDpiNode projectNode, BRIROTO.StdDrive.DPI.Node.IDpiNode onlineNode, bool errorCheckLoad, IWin32Window topWindow, bool autoCloseProgress)
      {
         try
         {
            try
            {
               m_taskManager = new TaskManager(topWindow, ThreadInvoker.Current, autoCloseProgress ? LongTaskOptions.HideProgressIfNoError : LongTaskOptions.None, Resources.UploadText);
               TaskRet<NodeData, IDpiNode> taskRet = m_taskManager.CreateTask<NodeData, IDpiNode>(UploadNode2, new NodeData() { OnlineNode = onlineNode, ProjectNode = projectNode, ErrorCheckLoad = errorCheckLoad }, null, projectNode.LargeImage, string.Format(Resources.UploadTitle, onlineNode.Connection.ConnectionPath));
               taskRet.Connection = onlineNode.Connection;
               taskRet.ErrorQuestion = Resources.UploadError_IgnoreRetryQuestion;
               taskRet.RetryAbortTask = onlineNode.ManageConnection.ReconnectTask;
               // ResponseData holds the child cache that UploadNode2 filled; a failed read returns
               // before anything is pushed.
               ResponseMessage<IDpiNode> retMsg = taskRet.Run();
               if (!retMsg.ResultInfo.IsSuccess)
                  return retMsg.ResultInfo;
               IDpiNode onlineNodeFromLoad = retMsg.ResponseData;

               // The child cache pushes first. The project node pushes only when its connection is
               // not wholly offline.
               onlineNodeFromLoad.PushAllDataToBaseCache(LoadConfigOptions.ModuleId | LoadConfigOptions.VerStamp);
               if (!projectNode.Connection.IsWhollyOffline())
                  projectNode.PushAllDataToBaseCache(LoadConfigOptions.ModuleId | LoadConfigOptions.VerStamp);
            }
            finally
            {
               projectNode.SeparateChildCache(true);
            }
         }
         finally
         {
            onlineNode.Dispose();
         }
         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Same child-cache setup as DownloadNode2. Instead of writing, it reads the whole node into
      /// the cache, and on success returns that cache stamped with the current UTC time.
      /// </summary>
      private ResponseMessage<IDpiNode> UploadNode2(LongTaskData taskData, NodeData uploadData)
      {
         taskData.ProgressTask.UpdateCompletion(Resources.Initializing);
         ResponseMessage<INode> childResponse = uploadData.ProjectNode.CreateChildCache(uploadData.OnlineNode);
         if (!childResponse.ResultInfo.IsSuccess)
            return new ResponseMessage<IDpiNode>(childResponse.ResultInfo);

         SignUpForReconnect(childResponse.ResponseData);

         //now bring the upload into the child cache
         IDpiNode childCache = uploadData.ProjectNode.ChildCache;
         // ErrorCheckLoad is added as a flag, so the options are either None or just
         // ErrorCheckLoad.
         DpiUploadOptions options = DpiUploadOptions.None;
         if (uploadData.ErrorCheckLoad)
            options |= DpiUploadOptions.ErrorCheckLoad;
         taskData.ProgressTask.UpdateCompletion(String.Empty);
         ResponseMessage retResponse = childCache.UploadNode.SynchronousRead(taskData, options, MessagePriority.Normal);
         if (!retResponse.ResultInfo.IsSuccess)
            return new ResponseMessage<IDpiNode>(retResponse);
         return new ResponseMessage<IDpiNode>(childCache, DateTime.UtcNow);
      }

      #endregion Upload

      /// <summary>
      /// Walks BaseCache links to the root node and adds the reconnect handler there. Each call
      /// adds the handler once more; nothing in this class removes it.
      /// </summary>
      private void SignUpForReconnect(INode node)
      {
         while (node.BaseCache != null)
            node = node.BaseCache;
         node.ManageConnection.ReconnectFinishing += new EventHandler<ReconnectReply>(ManageConnection_ReconnectFinishing);
      }

      /// <summary>
      /// Answers only reconnects whose type is not SameDevice. It sets an error reply with a
      /// header, a download or upload message chosen by m_isDownload, two causes and one solution.
      /// For SameDevice, Reply is left untouched.
      /// </summary>
      void ManageConnection_ReconnectFinishing(object sender, ReconnectReply e)
      {
         if (e.ReconnectedType != ReconnectType.SameDevice)
         {
            ResultInfo retInfo = new ResultInfo(new ResultInfoErrorText(Resources.DeviceChanged_Header, m_isDownload ? Resources.DeviceChanged_DownloadMessage : Resources.DeviceChanged_UploadMessage, new string[] { Resources.DeviceChanged_Cause1, Resources.DeviceChanged_Cause2 }, new string[] { Resources.DeviceChanged_Solution1 }));
            e.Reply = retInfo;
         }
      }

   }
}
