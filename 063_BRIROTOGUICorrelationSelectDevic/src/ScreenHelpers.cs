/*
 * Turns a user's choice of communication device into an opened node, in two ways.
 * BrowseAndCreateNode lets the user pick a browser and device through SelectBrowser, then opens
 * the connection and builds the node on a cancelable task with a modal progress window. CreateNode
 * rebuilds a node from a saved ConnectionInfo on the same kind of task. Both paths end in
 * CreateNode_Thread, so building a node from a ConnectionInfo happens in one place. ValidatePath
 * checks a saved connection's path before it is reused, and may let the user accept a corrected
 * path or browse for a new device.
 */
using System;
using System.Windows.Forms;
using BRIROTO.GUI.Utilities;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.GUI.Correlation.SelectDevice.Properties;

namespace BRIROTO.GUI.Correlation.SelectDevice
{
    //==========================================================================

    /// <summary>
    /// This class implements utility routines for selecting and creating a
    /// device to browse.
    /// </summary>
    public static class ScreenHelpers
    {
        //----------------------------------------------------------------------

        /// <summary>
        /// This method asks the user to choose a communication device.
        /// </summary>
        /// <param name="ownerWindow">
        /// The parent window for this process. Used to disable user input to
        /// the parent while we are managing the dialog.
        /// </param>
        /// <param name="comm">
        /// For purposes of communicating with the new thread.
        /// </param>
        /// <param name="connectionString">
        /// A string that represents the communication device that was chosen.
        /// This string is normally passed to the comm object's Open method.
        /// </param>
        /// <returns>
        /// A code that indicates if the device was chosen. If this code does
        /// not indicate success, neither comm or
        /// connectionString will be valid.
        /// </returns>
        public static ResultInfo BrowseForComm(IWin32Window ownerWindow,
            out CommConnection comm, out string connectionString)
        {
            // The SelectBrowser constructor already builds its buttons, and with zero or one
            // browser it settles DialogResult itself without being shown, so the dialog is only
            // displayed while the result is still None.
            using (SelectBrowser selectBrowser = new SelectBrowser(ownerWindow))
            {
                if (selectBrowser.DialogResult == DialogResult.None)
                    selectBrowser.ShowDialog(ownerWindow);

                // Any result other than OK, whether from the dialog, the single-browser path or
                // the no-browser path, is reported as a cancel with both outputs null.
                if (selectBrowser.DialogResult != DialogResult.OK)
                {
                    comm = null;
                    connectionString = null;
                    return ResultInfo.GetCanceledResult();
                }

                // Comm and ConnectionString are copied out before the using block disposes the
                // form; the comm object itself is not disposed here and passes to the caller.
                comm = selectBrowser.Comm;
                connectionString = selectBrowser.ConnectionString;
            }

            return ResultInfo.GetSuccessResult();
        }



        //----------------------------------------------------------------------

        public static ResultInfo PromptForDbCreate(SelectBrowser selectBrowser)
        {
            // Pass-through so callers that only use ScreenHelpers can reach the yes/no database
            // prompt of a given SelectBrowser.
            return selectBrowser.PromptForDbCreate();
        }

        //----------------------------------------------------------------------

        public static ResponseMessage<ConnectionInfo> ValidatePath(
            IWin32Window owner, ConnectionInfo connInfo)
        {
            // ValidatePath yields the path the connection should use; a failure is returned as is,
            // with no prompt.
            ValidateResponse<string> pathResult = connInfo.ValidatePath();
            if (!pathResult.ResultInfo.IsSuccess)
                return new ResponseMessage<ConnectionInfo>(pathResult.ResultInfo);

            // Strings are compared by value, ordinally, so any difference, even in letter case
            // alone, leads to the three-way prompt; when the paths match, connInfo is returned
            // unchanged at the end.
            if (pathResult.ResponseData != connInfo.ConnectionPath)
            {
                // The format receives the current path first and the validated path second.
                string message = string.Format(
                    SelectDevice.Properties.Resources.PathChange_Message,
                    connInfo.ConnectionPath, pathResult.ResponseData);

                // Buttons are indexed 0 for update, 1 for browse and 2 for cancel; update is the
                // default and index 2 is declared the cancel button, and the checks below test
                // these indexes.
                int button = CustomMessageBox.Show(new CustomMessageBox.Data() {
                    Owner = new Win32WindowWrapperWpf(owner.Handle),
                    Text = message,
                    Caption = SelectDevice.Properties.Resources.PathChange_Header,
                    ButtonText = new[] {
                        SelectDevice.Properties.Resources.PathChange_UpdateTxt,
                        SelectDevice.Properties.Resources.PathChange_BrowseTxt,
                        SelectDevice.Properties.Resources.PathChange_CancelTxt },
                    ButtonToolTip = new[] {
                        SelectDevice.Properties.Resources.PathChange_UpdateTT,
                        SelectDevice.Properties.Resources.PathChange_BrowseTT,
                        SelectDevice.Properties.Resources.PathChange_CancelTT },
                    DefaultButton = 0,
                    CancelButton = 2
                });

                if (button == 2)
                    return new ResponseMessage<ConnectionInfo>(
                        ResultInfo.GetCanceledResult());

                if (button == 0) // Accepted
                {
                    // Change the connection
                    connInfo = connInfo.ChangePath(pathResult.ResponseData);
                    // The response is stamped with the current UTC time, as is the one at the end
                    // of the method.
                    return new ResponseMessage<ConnectionInfo>(connInfo,
                        DateTime.UtcNow);
                }
                else  // Browse
                {
                    // Any index other than 0 and 2 reaches this branch and opens the device
                    // chooser; if that is canceled or fails, its result is returned instead of a
                    // connection.
                    CommConnection newComm;
                    string connectionString;
                    ResultInfo result = BrowseForComm(owner, out newComm, out connectionString);
                    if (!result.IsSuccess)
                        return new ResponseMessage<ConnectionInfo>(result);

                    // The new ConnectionInfo keeps the old node creator but uses the newly chosen
                    // comm object and connection string.
                    connInfo = ConnectionInfo.Create(newComm, connInfo.GetNodeCreator()).ChangePath(connectionString);
                }
            }

            return new ResponseMessage<ConnectionInfo>(connInfo, DateTime.UtcNow);
        }

        //----------------------------------------------------------------------

        public static ResponseMessage<INode> BrowseAndCreateNode(
            IWin32Window topWindow)
        {
            // These overloads supply no base cache and no forced reload.
            return BrowseAndCreateNode(topWindow, null, ForceReloadOptions.None);
        }

        //----------------------------------------------------------------------

        public static ResponseMessage<INode> BrowseAndCreateNode(
            IWin32Window topWindow, INode baseCache)
        {
            return BrowseAndCreateNode(topWindow, baseCache, ForceReloadOptions.None);
        }

        //----------------------------------------------------------------------

        public static ResponseMessage<INode> BrowseAndCreateNode(
            IWin32Window topWindow, INode baseCache, 
            ForceReloadOptions reloadOptions)
        {
            CommConnection comm;
            string connectionString;
            // The device is chosen on the calling thread before any task exists; a cancel returns
            // here without creating a task or opening a connection.
            var result = BrowseForComm(topWindow, out comm, out connectionString);
            if (!result.IsSuccess)
                return new ResponseMessage<INode>(result);

            // The task can be canceled by the user and shows a modal progress window titled with
            // the shared connecting text.
            TaskManager taskManager = new TaskManager(topWindow, 
                LongTaskOptions.IsCancelable | LongTaskOptions.ShowModalProgress,
                CommonStrings.ConnectingTitle);

            // Everything the worker needs is packed into BrowseCommInfo, including the caller's
            // ThreadInvoker; the last argument passes a display form of the connection, taken from
            // the comm's ConnectionPathDisplay when it implements IConnectionDisplay and otherwise
            // the raw connection string.
            var task = taskManager.CreateTask<BrowseCommInfo, INode>(
                BrowseAndCreateNode_Thread, new BrowseCommInfo() { 
                    Comm = comm, ConnectionString = connectionString, 
                    BaseCache = baseCache,
                    TopWindow = topWindow, MainInvoker = ThreadInvoker.Current,
                    ReloadOptions = reloadOptions },
                null, null, comm is IConnectionDisplay ? ((IConnectionDisplay)comm).ConnectionPathDisplay : connectionString);

            // Run returns the response built by BrowseAndCreateNode_Thread; on success the opened
            // comm is left open and not disposed.
            var response = task.Run();
            if (!response.ResultInfo.IsSuccess)
                comm.Dispose();   // The node did not get opened and is not a valid return

            return response;
        }

        //----------------------------------------------------------------------

        private class BrowseCommInfo
        {
            /// <summary>
            /// Data handed from the UI thread to BrowseAndCreateNode_Thread; it is filled once,
            /// before the task is created.
            /// </summary>
            public CommConnection Comm;
            public string ConnectionString;
            public INode BaseCache;
            public IWin32Window TopWindow;
            public ThreadInvoker MainInvoker;
            public ForceReloadOptions ReloadOptions;
        }

        //----------------------------------------------------------------------

        private static ResponseMessage<INode> BrowseAndCreateNode_Thread(
            LongTaskData taskData, BrowseCommInfo info)
        {
            // Runs inside the task: the connection is opened first, and each failure is returned
            // carrying the task's user token.
            ResultInfo result = info.Comm.Open(info.ConnectionString);
            if (!result.IsSuccess)
                return new ResponseMessage<INode>(taskData.UserToken, result);

            // A fresh CommNodeCreator sets its primary connection type from the now open comm
            // before any node is built.
            CommNodeCreator nodeCreator = new CommNodeCreator();
            ModuleId idModule;
            result = nodeCreator.SetPrimaryConnectionType(
                info.Comm, out idModule);
            if (!result.IsSuccess)
                return new ResponseMessage<INode>(taskData.UserToken, result);

            // The opened comm and configured creator are wrapped in a ConnectionInfo and handed to
            // CreateNode_Thread on this same worker thread, so browsed and saved connections share
            // one node-building step.
            var connectionInfo = ConnectionInfo.Create(info.Comm, nodeCreator);

            return CreateNode_Thread(taskData, new CreateNodeInfo() { 
                BaseCache = info.BaseCache,
                SavedConnection = connectionInfo,
                ReloadOptions = info.ReloadOptions
            });
        }

        //----------------------------------------------------------------------

        private class CreateNodeInfo
        {
            /// <summary>
            /// Inputs for CreateNode_Thread, built either by CreateNode on the UI thread or by
            /// BrowseAndCreateNode_Thread on the worker.
            /// </summary>
            public ConnectionInfo SavedConnection;
            public INode BaseCache;
            public ForceReloadOptions ReloadOptions;
        }

        public static ResponseMessage<INode> CreateNode(
            IWin32Window topWindow, ConnectionInfo savedConnection)
        {
            // A saved connection with no base cache and no forced reload.
            return CreateNode( topWindow , null, savedConnection, ForceReloadOptions.None);
        }

        //----------------------------------------------------------------------

        private static ResponseMessage<INode> CreateNode_Thread(
            LongTaskData taskData, CreateNodeInfo info)
        {
            // The cast needs a concrete Node: null passes through, but any other INode
            // implementation throws InvalidCastException.
            ResponseMessage<INode> node = info.SavedConnection.CreateNode(taskData,
                (Node)info.BaseCache,info.ReloadOptions);
            // Tags the response with the task's user token, matching the failure responses of
            // BrowseAndCreateNode_Thread.
            node.UserToken = taskData.UserToken;
            return node;
        }

        //----------------------------------------------------------------------

        public static ResponseMessage<INode> CreateNode(
            IWin32Window topWindow, INode baseCache, ConnectionInfo savedConnection)
        {
            return (CreateNode(topWindow, baseCache, savedConnection, ForceReloadOptions.None));            
        }

        //----------------------------------------------------------------------

        public static ResponseMessage<INode> CreateNode(
            IWin32Window topWindow, INode baseCache, ConnectionInfo savedConnection, 
            ForceReloadOptions reloadOptions)
        {
            // Same cancelable, modal task as BrowseAndCreateNode, but no device is chosen and
            // nothing is disposed on failure; the saved connection supplies the display path.
            TaskManager taskManager = new TaskManager(topWindow,
                LongTaskOptions.IsCancelable | LongTaskOptions.ShowModalProgress,
                CommonStrings.ConnectingTitle);
            var task = taskManager.CreateTask<CreateNodeInfo, INode>(
                CreateNode_Thread, new CreateNodeInfo() 
                    { BaseCache = baseCache, SavedConnection = savedConnection, ReloadOptions = reloadOptions},
                null, null, savedConnection.ConnectionPathDisplay);
            return task.Run();
        }
    }

    //==========================================================================
}
