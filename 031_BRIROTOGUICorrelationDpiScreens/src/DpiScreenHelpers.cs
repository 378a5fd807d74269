/*
 * Connects the GUI to DPI devices by choosing or revalidating a communication path, opening it on
 * a background task, building a device node and checking that node. ValidatePath re-resolves a
 * saved path and, if the path has moved, asks the user to accept it, browse for a new one or
 * cancel. BrowseAndChildCache either browses anew or reconnects through the saved connection. It
 * then checks that the device matches the project node and passes port verification, and it
 * separates the project's child cache when either check fails. Node creation runs through
 * TaskManager, with the private overloads serving as task bodies, and outcomes are carried in
 * ResponseMessage and ResultInfo values.
 */
using System;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Correlation.DpiScreens.Properties;
using BRIROTO.GUI.Correlation.SelectDevice;
using BRIROTO.GUI.PortVerification.DpiPortVerification;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Node;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
    public static class DpiScreenHelpers
    {
        public static ResponseMessage<ConnectionInfo> ValidatePath(IWin32Window owner, ConnectionInfo connInfo)
        {
            // The connection resolves its own path; a failed resolution is passed straight back to
            // the caller.
            ValidateResponse<string> path = connInfo.ValidatePath();

            if (!path.ResultInfo.IsSuccess)
                return new ResponseMessage<ConnectionInfo>(path);

            // The dialog appears only when the resolved path differs from the saved one; otherwise
            // connInfo is returned unchanged at the end.
            if (path.ResponseData != connInfo.ConnectionPath)
            {
                var text = string.Format(Resources.PathChange_Message, connInfo.ConnectionPath, path.ResponseData);

                // Buttons map by index: Index0 updates the path and is the default, Index1
                // browses, Index2 cancels.
                BRIROTO.GUI.Utilities.CustomMessageBox.Data data = new BRIROTO.GUI.Utilities.CustomMessageBox.Data
                {
                    Owner = new Win32WindowWrapperWpf(owner.Handle),
                    Text = text, 
                    Caption = Resources.PathChange_Header, 
                    
                    ButtonText = new[] { Resources.PathChange_UpdateTxt, Resources.PathChange_BrowseTxt, Resources.PathChange_CancelTxt },
                    ButtonToolTip = new[] { Resources.PathChange_UpdateTT, Resources.PathChange_BrowseTT, Resources.PathChange_CancelTT },
                    DefaultButton = CustomMessageBox.ButtonIndex.Index0,
                    CancelButton = CustomMessageBox.ButtonIndex.Index2
                };

                var dialogResult = CustomMessageBox.Show(data);

                // Any result other than Index2 or Index0 falls through to the browse branch.
                if (dialogResult == CustomMessageBox.ButtonIndex.Index2)
                    return new ResponseMessage<ConnectionInfo>(ResultInfo.GetCanceledResult());
                else if (dialogResult == CustomMessageBox.ButtonIndex.Index0)
                {
                    connInfo = connInfo.ChangePath(path.ResponseData);
                    return new ResponseMessage<ConnectionInfo>(connInfo, DateTime.UtcNow);
                }
                else
                {
                    CommConnection comm;
                    string connectionPath;
                    var results = BrowseForComm(owner, out comm, out connectionPath);

                    if (!results.IsSuccess)
                        return new ResponseMessage<ConnectionInfo>(results);

                    // Builds a new connection from the browsed comm while reusing the node creator
                    // of the old connection, then applies the browsed path.
                    connInfo = ConnectionInfo.Create(comm, connInfo.GetNodeCreator()).ChangePath(connectionPath);
                }
            }

            return new ResponseMessage<ConnectionInfo>(connInfo, DateTime.UtcNow);
        }

        public static ResponseMessage<INode> BrowseAndChildCache(IDpiNode projectNode, IWin32Window owner, bool forceRecreate)
        {
            // Any forced recreate is kept only while the connection is wholly offline. A missing
            // last connection always forces it, because there is nothing to reconnect to.
            forceRecreate &= projectNode.Connection.IsWhollyOffline();
            forceRecreate |= projectNode.SavedConnection.LastConnection.IsNull();

            ResponseMessage<INode>       onlineResp = null;
            ResponseMessage<ConnectionInfo> reconnect = null;

            if (forceRecreate)
            {
                onlineResp = ScreenHelpers.BrowseAndCreateNode(owner, projectNode);
            }
            else
            {
                // May show the path-change dialog; a cancel or failure there ends the whole
                // operation.
                reconnect = ValidatePath(owner, projectNode.SavedConnection.LastConnection);

                if (!reconnect.ResultInfo.IsSuccess)
                    return new ResponseMessage<INode>(reconnect.ResultInfo);

                onlineResp = ScreenHelpers.CreateNode(owner, projectNode, reconnect.ResponseData);
            }

            if (!onlineResp.ResultInfo.IsSuccess)
                return onlineResp;

            // On a mismatch the error replaces the result, but the online node stays in
            // ResponseData.
            var result = VerifyUserChosenDrive(onlineResp.ResponseData, projectNode);

            if (!result.IsSuccess)
            {
                projectNode.SeparateChildCache(true);
                onlineResp.ResultInfo = result;
                return onlineResp;
            }

            if (onlineResp.ResponseData is IDpiNode)
            {
                // Port verification can turn a success into a canceled result, which also
                // separates the child cache.
                VerifyPorts(onlineResp);

                if (onlineResp.ResultInfo.IsCanceled)
                {
                    projectNode.SeparateChildCache(true);
                }
            }

            return onlineResp;
        }

        /// <summary>
        /// Fails if the modules are incompatible, the online primary module ID is not a DpiId, or
        /// the online node is not an IDpiNode. The error text names both nodes' descriptions.
        /// </summary>
        private static ResultInfo VerifyUserChosenDrive(INode onlineNode, IDpiNode projectNode)
        {
            if (!projectNode.AreModulesCompatible(projectNode.PrimaryModule, onlineNode.PrimaryModule)
                || !(onlineNode.PrimaryModule.ModuleID is DpiId)
                || !(onlineNode is IDpiNode))
            {
                var text = string.Format(Resources.Mismatch2_Message, onlineNode.Description, projectNode.Description);
                return new ResultInfo(new ResultInfoErrorText(Resources.DeviceDoesNotMatchTitle, text));
            }

            return ResultInfo.GetSuccessResult();
        }

        public static ResultInfo BrowseForComm(IWin32Window ownerWindow, out CommConnection comm, out string connectionPath)
        {
            using (SelectBrowser browser = new SelectBrowser(ownerWindow))
            {
                // The dialog is shown only if it has no result yet, so a browser that settles its
                // result while being constructed is not shown.
                if (browser.DialogResult == DialogResult.None)
                    browser.ShowDialog(ownerWindow);

                // Any result other than OK counts as a cancel and leaves both out values null.
                if (browser.DialogResult != DialogResult.OK)
                {
                    comm = null;
                    connectionPath = null;
                    return ResultInfo.GetCanceledResult();
                }

                comm = browser.Comm;
                connectionPath = browser.ConnectionString;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Lets the user browse for a connection, then opens it and builds the node on a
        /// TaskManager task, passing the connection path as the last argument to CreateTask.
        /// </summary>
        public static ResponseMessage<INode> BrowseAndCreateNode(IWin32Window topWindow)
        {
            CommConnection comm;
            string connectionPath;
            var results = BrowseForComm(topWindow, out comm, out connectionPath);

            if (!results.IsSuccess)
                return new ResponseMessage<INode>(results);

            TaskManager tm = new TaskManager(topWindow, LongTaskOptions.StartAndForget, CommonStrings.ConnectingTitle);
            var task       = tm.CreateTask<BrowseCommInfo, INode>(BrowseAndCreateNode,
                new BrowseCommInfo
                    {
                        Comm           = comm,
                        ConnectionPath = connectionPath,
                        TopWindow      = topWindow,
                        MainInvoker    = ThreadInvoker.Current
                    }, null, null, connectionPath);
            var ret = task.Run();

            // On failure the comm chosen in the browser is disposed here, since the task did not
            // produce a node to own it.
            if (!ret.ResultInfo.IsSuccess)
            {
                if (comm.IsNull())
                    throw new ArrayTypeMismatchException();
                comm.Dispose();
            }

            if (ret.ResponseData is IDpiNode)
            {
                VerifyPorts(ret);
            }

            return ret;
        }

        /// <summary>
        /// Casts the primary module's node to IDpiNode; a failed check downgrades the response to
        /// canceled but leaves its node in place.
        /// </summary>
        private static void VerifyPorts(ResponseMessage<INode> response)
        {
            if (!DpiPortVerificationGui.PassesPortVerification((IDpiNode)response.ResponseData.PrimaryModule.Node))
                response.ResultInfo = ResultInfo.GetCanceledResult();
        }

        /// <summary>
        /// Carries the browse results into the background task; MainInvoker captures
        /// ThreadInvoker.Current of the thread that starts the task.
        /// </summary>
        class BrowseCommInfo
        {
            public CommConnection      Comm           { get; set; }
            public string              ConnectionPath { get; set; }
            public IWin32Window        TopWindow      { get; set; }
            public ThreadInvoker       MainInvoker    { get; set; }
        };


        /// <summary>
        /// Task body: opens the comm, sets the primary connection type, wraps both in a
        /// ConnectionInfo and creates the node. The Tag is set to info before Open.
        /// </summary>
        private static ResponseMessage<INode> BrowseAndCreateNode(LongTaskData taskData, BrowseCommInfo info)
        {
            info.Comm.Tag = info;
            var connectRes = info.Comm.Open(info.ConnectionPath);

            if (!connectRes.IsSuccess)
                return new ResponseMessage<INode>(taskData.UserToken, connectRes);

            CommNodeCreator ncr = new CommNodeCreator();
            ModuleId mi;
            var creatorResult = ncr.SetPrimaryConnectionType(info.Comm, out mi);

            if (!creatorResult.IsSuccess)
                return new ResponseMessage<INode>(taskData.UserToken, creatorResult);

            var ci = ConnectionInfo.Create(info.Comm, ncr);

            var result = CreateNode(taskData, ci);

            if (!result.ResultInfo.IsSuccess)
                return result;

            IDpiDeviceInfoClass dpiDeviceInfo;
            // The user text is read only when device info exists and the last-read support bits
            // show the device is not in boot mode.
            if (result.ResponseData.PrimaryModule.Data_TryGetValue(out dpiDeviceInfo) && !DpiInterpreter.IsInBootMode(dpiDeviceInfo.SupportBits.LastRead.Value_Data))
            {
                connectRes = dpiDeviceInfo.UserText.SynchronousRead().ResultInfo;
                if (!connectRes.IsSuccess)
                {
                    // If that read fails, the freshly created node is disposed and only the error
                    // is returned.
                    result.ResponseData.Dispose();
                    return new ResponseMessage<INode>(connectRes);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the node from a saved connection on a background task, then runs port
        /// verification on DPI nodes.
        /// </summary>
        public static ResponseMessage<INode> CreateNode(IWin32Window topWindow, ConnectionInfo savedConnection)
        {
            TaskManager tm   = new TaskManager(topWindow, LongTaskOptions.StartAndForget, CommonStrings.ConnectingTitle);
            var         task = tm.CreateTask<ConnectionInfo, INode>(CreateNode, savedConnection, null, null, savedConnection.ConnectionPath);
            var         resp = task.Run();

            if (resp.ResponseData is IDpiNode)
            {
                VerifyPorts(resp);
            }

            return resp;
        }
        
        /// <summary>
        /// Task body that builds the node from the saved connection and copies the task's user
        /// token onto the response.
        /// </summary>
        private static ResponseMessage<INode> CreateNode(LongTaskData taskData, ConnectionInfo savedConnection)
        {
            var node            = savedConnection.CreateNode(taskData);
            node.UserToken      = taskData.UserToken;

            return node;
        }
    }
}
