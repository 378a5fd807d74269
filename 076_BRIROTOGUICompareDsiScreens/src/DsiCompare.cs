using System;
using System.IO;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.Compare.DsiScreens.Properties;
using BRIROTO.GUI.Correlation.SelectDevice;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    /// <summary>
    /// Starts a compare of a DSI module with its defaults, a saved file or an online device, and shows
    /// the results window (the DSI counterpart of the DPI screens' DpiCompare).
    /// </summary>
    public class DsiCompare
    {
        /// <summary>
        /// Asks what to compare against, then compares the module (or its whole device) with it.
        /// </summary>
        public void StartCompare(IWin32Window topWindow, Module sourceModule, IUDCHost host)
        {
            try
            {
                // Compare to defaults is preselected. The whole device is offered when the module
                // is its node's primary module, otherwise only this port.
                SelectCompare selectCompare = new SelectCompare(new CompareOptions
                {
                    SelectedCompareType = CompareType.ToDefault,
                    SelectedCompareMode = sourceModule.Node.PrimaryModule == sourceModule ? CompareMode.EntireDevice : CompareMode.ThisPortOnly
                }, host);
                ResponseMessage<CompareOptions> choice = selectCompare.GetChoice(topWindow);
                // Cancelling the choice ends without a message or a window.
                if (!choice.ResultInfo.IsSuccess)
                    return;
                // This is read from the answer, since the user may have changed the preselected
                // mode.
                bool allPorts = choice.ResponseData.SelectedCompareMode == CompareMode.EntireDevice;
                IDsiNode sourceNode = (IDsiNode)sourceModule.Node;
                IDsiNode targetNode = null;
                ResultInfo result;
                switch (choice.ResponseData.SelectedCompareType)
                {
                    // There is no target node here. targetNode stays null, which below selects the
                    // results window that compares with the defaults.
                    case CompareType.ToDefault:
                        result = ResultInfo.GetSuccessResult();
                        break;
                    case CompareType.ToOnline:
                        result = GetTargetNode(topWindow, () => BrowseForComm(topWindow), out targetNode);
                        break;
                    case CompareType.ToFile:
                        result = GetTargetNode(topWindow, () => OpenFile(), out targetNode);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown Selection");
                }
                // A cancelled source dialog ends silently. Any other failure skips the upload and
                // is shown.
                if (result.IsCanceled)
                    return;
                if (result.IsSuccess)
                    result = Upload(sourceNode, targetNode, topWindow);
                if (!result.IsSuccess)
                {
                    TaskManager.ShowIfError(result, topWindow);
                    return;
                }
                DsiCompareResults window = targetNode == null
                    ? new DsiCompareResults(sourceModule, allPorts, host)
                    : new DsiCompareResults(sourceModule, targetNode, allPorts, host);
                window.Show(topWindow);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Compares two nodes (the correlation's project and device, or the device and its read copy),
        /// uploading both first unless told not to.
        /// </summary>
        public static void CompareToOnline(IDsiNode sourceNode, IDsiNode targetNode, IWin32Window topWindow, IUDCHost host, bool allPorts, bool upload = true)
        {
            // With upload false, the nodes' data is compared as it was last read.
            ResultInfo result = upload ? Upload(sourceNode, targetNode, topWindow) : ResultInfo.GetSuccessResult();
            if (!result.IsSuccess)
            {
                TaskManager.ShowIfError(result, topWindow);
                return;
            }
            new DsiCompareResults(sourceNode, targetNode, allPorts, host).Show(topWindow);
        }

        static ResultInfo Upload(IDsiNode sourceNode, IDsiNode targetNode, IWin32Window topWindow)
        {
            TaskManager taskManager = new TaskManager(topWindow, LongTaskOptions.DPITask, CommonStrings.UploadingTitle);
            // The source goes before the target, and null and offline nodes are skipped. The first
            // failed upload returns at once, so the target is then not uploaded.
            foreach (IDsiNode node in new[] { sourceNode, targetNode })
            {
                if (node == null || !node.Connection.IsOnline)
                    continue;
                // Configuration and non-configuration data are both read, and the task is named
                // after the node.
                ResponseMessage response = taskManager.CreateTask<IDsiNode, DsiUploadDataOptions>(UploadNode, node,
                    DsiUploadDataOptions.ConfigData | DsiUploadDataOptions.NonConfigData, null, null, node.ToString()).Run();
                if (!response.ResultInfo.IsSuccess)
                    return response.ResultInfo;
            }
            return ResultInfo.GetSuccessResult();
        }

        static ResponseMessage UploadNode(LongTaskData data, IDsiNode node, DsiUploadDataOptions options)
        {
            return node.UploadNode.SynchronousRead(data, options);
        }

        /// <summary>
        /// Creates the node to compare against from the chosen source; a node that is no DSI node is refused.
        /// </summary>
        static ResultInfo GetTargetNode(IWin32Window topWindow, Func<Func<LongTaskData, ResponseMessage<INode>>> choose, out IDsiNode targetNode)
        {
            // This is set first so every return, the catch included, leaves it null unless a DSI
            // node was made.
            targetNode = null;
            try
            {
                Func<LongTaskData, ResponseMessage<INode>> create = choose();
                // A null creator means the user closed the dialog without choosing.
                if (create == null)
                    return ResultInfo.GetCanceledResult();
                Cursor.Current = Cursors.WaitCursor;
                TaskManager taskManager = new TaskManager(topWindow, LongTaskOptions.DPITask, CommonStrings.ConnectingTitle);
                // The creator runs inside the task with the task's data, so opening the file or
                // connection happens under the progress display.
                ResponseMessage<INode> nodeResult = taskManager.CreateTask<Func<LongTaskData, ResponseMessage<INode>>, INode>((data, c) => c(data), create, null, null, string.Empty).Run();
                if (!nodeResult.ResultInfo.IsSuccess)
                    return nodeResult.ResultInfo;
                // A node of another kind is created without error but is then refused with the
                // invalid-comparison message.
                targetNode = nodeResult.ResponseData as IDsiNode;
                return targetNode == null
                    ? new ResultInfo(false, new ResultInfoErrorText(Resources.InvalidComparisonHeader, Resources.InvalidComparisonBody))
                    : nodeResult.ResultInfo;
            }
            catch (Exception ex)
            {
                return new ExceptionResult(ex);
            }
        }

        static Func<LongTaskData, ResponseMessage<INode>> OpenFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog { CheckFileExists = true, Multiselect = false, Filter = FileNodeCreator.GetOpenFileFilter() };
            if (openFileDialog.ShowDialog(ElnoVan.Win32WindowWrapper.CurrentProcessWindow) != DialogResult.OK)
                return null;
            // The full path is fixed now and captured, so the delegate does not depend on the
            // dialog once it runs in the task.
            string fileName = new FileInfo(openFileDialog.FileName).FullName;
            return data =>
            {
                FileNodeCreator creator = new FileNodeCreator();
                ResponseMessage<bool> canCreate = creator.CanCreateNode(fileName);
                if (!canCreate.ResultInfo.IsSuccess || !canCreate.ResponseData)
                    return new ResponseMessage<INode>(canCreate.ResultInfo);
                return creator.CreateNode(data, fileName);
            };
        }

        static Func<LongTaskData, ResponseMessage<INode>> BrowseForComm(IWin32Window topWindow)
        {
            SelectBrowser selectBrowser = new SelectBrowser(topWindow);
            // The browser can come back with a result already set. The dialog is shown only when
            // it has none.
            if (selectBrowser.DialogResult == DialogResult.None)
                selectBrowser.ShowDialog(topWindow);
            if (selectBrowser.DialogResult != DialogResult.OK)
                return null;
            return data =>
            {
                // The connection is opened in the task, and a failure to open is returned as the
                // response instead of a node.
                ResultInfo opened = selectBrowser.Comm.Open(selectBrowser.ConnectionString);
                if (!opened.IsSuccess)
                    return new ResponseMessage<INode>(opened);
                return new CommNodeCreator().CreateNode(data, null, selectBrowser.Comm, Guid.Empty, ForceReloadOptions.None);
            };
        }
    }
}
