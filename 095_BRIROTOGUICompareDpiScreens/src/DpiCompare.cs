using System;
using System.Collections.Generic;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.Compare.DpiScreens.Properties;  // Needed for Resources.
using BRIROTO.GUI.Correlation.SelectDevice;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using Task = BRIROTO.GUI.Utilities.Task;
using Utilities = ElnoVan;

using System.Windows.Forms;



namespace BRIROTO.GUI.Compare.DpiScreens
{
    public partial class DpiCompare
    {
        #region members

        List<Task> tasks;

        #endregion

        #region Ctor.

        #endregion

        #region Operations.

        #region Control methods.

        /// <summary>
        /// Main entry point to start a comparison of device or port to reference.
        /// </summary>
        /// <param name="topWindow">Handle to parent window.</param>
        /// <param name="sourcePort">Port to compare.</param>
        /// <param name="host">Host of the user controls.</param>
        public void StartCompare(IWin32Window topWindow, DpiPort sourcePort, IUDCHost host)
        {
            // Any exception from the dialogs, uploads or the result window ends the comparison
            // silently, so no error dialog ever appears from this method itself.
            try
            {
                // Start comparing the node with the default informations.

                SelectCompare selectCompare = new SelectCompare(
                    new CompareOptions()
                    {
                        SelectedCompareType = CompareType.ToDefault,
                        SelectedCompareMode = (sourcePort.Number == 0)  // Only show option to compare all ports for port 1.
                          ? CompareMode.EntireDevice
                          : CompareMode.ThisPortOnly
                    }, host);
                // A failed or dismissed selection dialog ends the flow here without running any
                // comparison.
                ResponseMessage<CompareOptions> selectCompareResponse = selectCompare.GetChoice(topWindow);
                if (!selectCompareResponse.ResultInfo.IsSuccess)
                    return;

                switch (selectCompareResponse.ResponseData.SelectedCompareType)
                {
                    case CompareType.ToDefault:
                        CompareToDefaults(sourcePort, topWindow, host,
                          (selectCompareResponse.ResponseData.SelectedCompareMode == CompareMode.EntireDevice));
                        break;

                    case CompareType.ToOnline:
                        CompareToOnline(sourcePort, topWindow, host,
                          (selectCompareResponse.ResponseData.SelectedCompareMode == CompareMode.EntireDevice));
                        break;

                    case CompareType.ToFile:
                        CompareToFile(sourcePort, topWindow, host,
                          (selectCompareResponse.ResponseData.SelectedCompareMode == CompareMode.EntireDevice));
                        break;

                    // Unknown and any unlisted value throw, but the exception is swallowed by the
                    // catch below, so the user sees nothing.
                    case CompareType.Unknown:  // This should not happen.
                    default:
                        throw new InvalidOperationException("Unknown Selection");
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Diferrent targets.

        /// <summary>
        /// Compares the selected port to the Default database of this port
        /// </summary>
        /// <param name="topWindow">Handle of parent window for any message dialogs.</param>
        void CompareToDefaults(DpiPort sourcePort, IWin32Window topWindow, IUDCHost host, bool allPorts)
        {
            // A null target makes the upload run against the factory defaults instead of a second
            // node.
            ResultInfo result = UploadSourceAndTarget(sourcePort, null, topWindow, allPorts);
            if (!result.IsSuccess)
            {
                TaskManager.ShowIfError(result, topWindow);
                return;
            }

            // Compare results.
            DpiCompareResults dpiCompareWindow = new DpiCompareResults(sourcePort, allPorts, host);
            // The results window is shown modeless, so this method returns while the window stays
            // open.
            dpiCompareWindow.Show(topWindow);
        }

        /// <summary>
        /// Compares the port to a previously stored device file.
        /// </summary>
        /// <param name="topWindow">Handle of parent window for any message dialogs.</param>
        void CompareToFile(DpiPort sourcePort, IWin32Window topWindow, IUDCHost host, bool allPorts)
        {
            // Request file to compare to.
            IDpiNode targetNode;
            ResultInfo result = GetFileTargetNode(out targetNode, topWindow);
            // A cancel from the file dialog is not an error, so only a real failure opens the
            // result form.
            if (!result.IsSuccess && !result.IsCanceled)
            {
                ResultInfoForm resultInfoFornm = new ResultInfoForm(result);
                resultInfoFornm.ShowDialog(topWindow);
                return;
            }

            // A canceled selection leaves targetNode null, so the method must stop before
            // uploading.
            if (result.IsCanceled)
                return;

            // Capture source and target.
            result = UploadSourceAndTarget(sourcePort, targetNode, topWindow, allPorts);
            if (!result.IsSuccess)
            {
                TaskManager.ShowIfError(result, topWindow);
                return;
            }

            // Compare results.
            DpiCompareResults dpiCompareWindow = new DpiCompareResults(sourcePort, targetNode, allPorts, host);
            dpiCompareWindow.Show(topWindow);
        }

        /// <summary>
        /// Compares the port to an online device.
        /// </summary>
        /// <param name="topWindow">Handle of parent window for any message dialogs.</param>
        void CompareToOnline(DpiPort sourcePort, IWin32Window topWindow, IUDCHost host, bool allPorts)
        {
            // Request to connect to an online device to compare to.
            IDpiNode targetNode;
            ResultInfo result = GetOnlineTargetNode(out targetNode, topWindow);
            // Same split as for files: a failure is reported, a cancel just returns quietly.
            if (!result.IsSuccess && !result.IsCanceled)
            {
                ResultInfoForm resultInfoFornm = new ResultInfoForm(result);
                resultInfoFornm.ShowDialog(topWindow);
                return;
            }

            if (result.IsCanceled)
                return;

            // Capture source and target.
            result = UploadSourceAndTarget(sourcePort, targetNode, topWindow, allPorts);
            if (!result.IsSuccess)
            {
                TaskManager.ShowIfError(result, topWindow);
                return;
            }

            // Compare results.
            DpiCompareResults dpiCompareWindow = new DpiCompareResults(sourcePort, targetNode, allPorts, host);
            dpiCompareWindow.Show(topWindow);
        }

        #endregion

        #region Task control

        /// <summary>
        /// Callback during task operation.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Task event information.</param>
        private void task_StartStop(object sender, TaskEventArgs e)
        {
            // Only an ending task that was canceled matters; cancelling one task then cancels
            // every task in the list so none keeps running.
            if (e.IsEnding)
            {
                if (e.EndingResponse.ResultInfo.IsCanceled)
                {
                    foreach (Task task in tasks)
                        task.CancelTask();
                }
            }
        }

        #endregion

        #region Upload

        /// <summary>
        /// Uploads the source node (the port or, for allPorts, every port) and the target node, if any,
        /// so the results window compares current data.
        /// </summary>
        /// <param name="sourcePort">Port to compare.</param>
        /// <param name="targetNode">Node to compare to; null when comparing to defaults.</param>
        /// <param name="topWindow">Parent window of the task dialog.</param>
        /// <param name="allPorts">Upload every port rather than only the source port.</param>
        /// <returns>The first failed result, else success.</returns>
        ResultInfo UploadSourceAndTarget(DpiPort sourcePort, IDpiNode targetNode, IWin32Window topWindow, bool allPorts)
        {
            TaskManager taskManager = new TaskManager(topWindow, LongTaskOptions.DPITask, CommonStrings.UploadingTitle);
            tasks = new List<Task>();
            tasks.Add(taskManager.CreateTask<IDpiNode, byte?>(UploadNode, sourcePort.Node, allPorts ? null : sourcePort.Number, null, null, sourcePort.Node.ToString()));
            if (!object.ReferenceEquals(targetNode, null))
                tasks.Add(taskManager.CreateTask<IDpiNode, byte?>(UploadNode, targetNode, allPorts ? null : sourcePort.Number, null, null, targetNode.ToString()));

            List<ResponseMessage> responses = new List<ResponseMessage>();
            foreach (Task task in tasks)
            {
                task.StartStop += task_StartStop;
                ResponseMessage response = task.Run();
                responses.Add(response);
                if (!response.ResultInfo.IsSuccess)
                    break;
            }

            foreach (ResultInfo result in responses.ConvertAll(extractResultInfo))
            {
                if (!result.IsSuccess)
                    return result;
            }
            return responses[responses.Count - 1].ResultInfo;
        }

        /// <summary>
        /// Uploads a node: one port, or every port when port is null.
        /// </summary>
        ResponseMessage UploadNode(LongTaskData data, IDpiNode node, byte? port)
        {
            if (port.HasValue && node.Ports.ContainsKey(port.Value))
                return node.UploadNode.SynchronousRead(data, DpiUploadOptions.None, MessagePriority.Normal, new byte[] { port.Value });
            return node.UploadNode.SynchronousRead(data, DpiUploadOptions.None, MessagePriority.Normal);
        }

        #endregion

        #region Get compare records

        /// <summary>
        /// Gets file target node.
        /// </summary>
        /// <param name="targetNode">Target node.</param>
        /// <returns>Success flag.</returns>
        ResultInfo GetFileTargetNode(out IDpiNode targetNode, IWin32Window topWindow)
        {
            // The out value is cleared first so every early return, including cancel and
            // exceptions, leaves it null.
            targetNode = null;

            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    CheckFileExists = true,
                    Multiselect = false,
                    Filter = FileNodeCreator.GetOpenFileFilter()
                };
                // The dialog is parented to the current process window rather than topWindow.
                if (openFileDialog.ShowDialog(ElnoVan.Win32WindowWrapper.CurrentProcessWindow) != DialogResult.OK)
                    return ResultInfo.GetCanceledResult();

                string fileName = openFileDialog.FileName;

                FileInfo fileInfo = new FileInfo(fileName);

                // The wait cursor is set before the task starts because building a node from a
                // file can take a while.
                Cursor.Current = Cursors.WaitCursor;
                TaskManager TaskManager = new TaskManager(topWindow, LongTaskOptions.DPITask, CommonStrings.ConnectingTitle);
                // The file name is passed as the task's display text.
                Task<INode> task = TaskManager.CreateTask<FileInfo, INode>(CreateNode, fileInfo, null, null, fileInfo.Name);
                ResponseMessage<INode> nodeResult = task.Run();

                if (!nodeResult.ResultInfo.IsSuccess)
                {
                    // The failure is returned as a new ResultInfo built from the task's result,
                    // unlike the online path, which returns it unchanged.
                    return new ResultInfo(nodeResult.ResultInfo);
                }

                // A node that is not a DPI node cannot be compared, so it becomes a failure with
                // its own message instead of a null target.
                targetNode = nodeResult.ResponseData as IDpiNode;
                if (object.ReferenceEquals(targetNode, null))
                {
                    return new ResultInfo(false, new ResultInfoErrorText(Resources.InvalidComparisonHeader, Resources.InvalidComparisonBody));
                }

                // On success the task's own result is returned, so any details it carries reach
                // the caller.
                return nodeResult.ResultInfo;
            }
            catch (Exception ex)
            {
                return new ExceptionResult(ex);
            }

        }

        /// <summary>
        /// Get target node for compare to online.
        /// </summary>
        /// <param name="targetNode">Target node.</param>
        /// <returns>Success flag.</returns>
        ResultInfo GetOnlineTargetNode(out IDpiNode targetNode, IWin32Window topWindow)
        {
            targetNode = null;

            try
            {
                // Get an online device.
                SelectBrowser selectBrowser = BrowseForComm(topWindow);
                // A null browser means the user did not confirm a connection, which is treated as
                // a cancel.
                if (object.ReferenceEquals(selectBrowser, null))
                {
                    return ResultInfo.GetCanceledResult();
                }

                // Create a node for compare to.
                Cursor.Current = Cursors.WaitCursor;
                TaskManager TaskManager = new TaskManager(topWindow, LongTaskOptions.DPITask, CommonStrings.ConnectingTitle);
                // The connection string doubles as the task's display text.
                Task<INode> task = TaskManager.CreateTask<SelectBrowser, INode>(CreateNode, selectBrowser, null, null, selectBrowser.ConnectionString);
                ResponseMessage<INode> nodeResult = task.Run();

                if (!nodeResult.ResultInfo.IsSuccess)
                {
                    return nodeResult.ResultInfo;
                }

                // Make sure it is valid.
                targetNode = nodeResult.ResponseData as IDpiNode;
                if (object.ReferenceEquals(targetNode, null))
                {
                    return new ResultInfo(false, new ResultInfoErrorText(Resources.InvalidComparisonHeader, Resources.InvalidComparisonBody));
                }

                return nodeResult.ResultInfo;

            }
            catch (Exception ex)
            {
                return new ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Creates ODS node based on file.
        /// </summary>
        /// <param name="data">Task data.</param>
        /// <param name="fileInfo">File information</param>
        /// <returns>Operation response.</returns>
        ResponseMessage<INode> CreateNode(LongTaskData data, FileInfo fileInfo)
        {
            FileNodeCreator FileNodeCreator = new FileNodeCreator();

            // Can convert file?
            ResponseMessage<bool> canCreateNodeResponse = FileNodeCreator.CanCreateNode(fileInfo.FullName);
            // Both a failed check and a check that answers false stop here; in the false case the
            // returned result is the check's own result.
            if (!canCreateNodeResponse.ResultInfo.IsSuccess || !canCreateNodeResponse.ResponseData)
            {
                return new ResponseMessage<INode>(canCreateNodeResponse.ResultInfo);
            }

            return FileNodeCreator.CreateNode(data, fileInfo.FullName);
        }

        /// <summary>
        /// Creates a node out of select browser.
        /// </summary>
        /// <param name="data">Task data.</param>
        /// <param name="selectBrowser">Browser with connection string.</param>
        /// <returns>Operation result.</returns>
        ResponseMessage<INode> CreateNode(LongTaskData data, SelectBrowser selectBrowser)
        {
            // Open the system driven connection.
            ResultInfo result = selectBrowser.Comm.Open(selectBrowser.ConnectionString);
            // The connection must be open before the node creator reads from it; a failed open is
            // returned without creating a node.
            if (!result.IsSuccess)
            {
                return new ResponseMessage<INode>(result);
            }

            // Create a node.
            CommNodeCreator commNodeCreator = new CommNodeCreator();
            // No parent node, an empty Guid and no forced reload are passed.
            ResponseMessage<INode> response = commNodeCreator.CreateNode(data, null, selectBrowser.Comm, Guid.Empty, ForceReloadOptions.None);

            return response;
        }
        #endregion

        #region Get selects for compares

        /// <summary>
        /// Facilitates editing of comms.
        /// </summary>
        /// <param name="topWindow">Parent window.</param>
        protected SelectBrowser BrowseForComm(IWin32Window topWindow)
        {
            SelectBrowser selectBrowser = new SelectBrowser(topWindow);

            // The browser may already have closed with a result during construction; the dialog is
            // shown only when no result is set yet.
            if (selectBrowser.DialogResult == DialogResult.None)
                selectBrowser.ShowDialog(topWindow);

            // Any result other than OK, including Cancel, gives null, which callers read as a
            // cancel.
            if (selectBrowser.DialogResult != DialogResult.OK)
                return null;

            return selectBrowser;
        }
        #endregion
        #endregion

        static readonly Converter<ResponseMessage, ResultInfo> extractResultInfo =
            delegate(ResponseMessage response) { return response.ResultInfo; };
    }
}
