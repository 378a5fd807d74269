/*
 * Disconnects an online DSI node, optionally uploading its in-memory module data to the device
 * first, then detaches or deletes the offline configuration behind it. Disconnect returns success
 * at once if the connection is already wholly offline. Otherwise it gets an answer from one of two
 * prompt methods, which differ only in owner window and Cancel buttons. A Yes answer runs the
 * upload as a long task, and a failed upload ends the call. Then the cache chain is handled in one
 * of two ways depending on whether the base cache had loaded data.
 */
using System;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI;
using BRIROTO.GUI.Utilities;
using System.Windows;
using ElnoVan;
using LongTask = BRIROTO.GUI.Utilities.Task;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    class DisconnectProc
    {
        internal DisconnectProc()
        {
        }

        /// <summary>
        /// Returns success, a canceled result when the user cancels the prompt, or the failed
        /// upload's result. With uploadRequested false no prompt is shown; allowCancel selects the
        /// YesNoCancel/OKCancel prompt owned by topWindow instead of the YesNo/OK one, and only
        /// that prompt can produce Cancel.
        /// </summary>
        internal ResultInfo Disconnect(IWin32Window topWindow, IDsiNode onlineNode, bool uploadRequested, bool allowCancel, Action<Node> nodeChanged)
        {
            // If connection is offline, it's because this node was disconnected as a result
            // of a disconnect request from a child node being disconnected.

            ResultInfo retVal;
            // Returning here skips the prompt and all cache handling below.
            if (onlineNode.Connection.IsWhollyOffline())
            {
                return ResultInfo.GetSuccessResult();
            }

            // Ends up Yes to upload, No to skip it, or Cancel to abort; any other answer falls
            // through like No.
            DialogResult bootPrompt;

            // The user may request that the data in memory be uploaded to the device
            // before disconnecting.

            if (uploadRequested)
            {
                if (allowCancel)
                {
                    bootPrompt = this.PromptForUploadWithCancel(onlineNode, topWindow);
                }
                else
                {
                    bootPrompt = this.PromptForUploadNoCancel(onlineNode);
                }
            }
            else
            {
                // Without an upload request, No lets the cache handling below still run.
                bootPrompt = DialogResult.No;
            }

            if (bootPrompt == DialogResult.Cancel)
            {
                return ResultInfo.GetCanceledResult();
            }

            if (bootPrompt == DialogResult.Yes)
            {
                // The connection is paused for the upload and resumed as soon as Run returns,
                // before the result is checked, so it is resumed after a failed upload as well.
                TaskManager tm = new TaskManager(topWindow, LongTaskOptions.ProgressDialog | LongTaskOptions.PowerPopup, CommonStrings.UploadingTitle);
                onlineNode.Connection.Pause();

                // The task label uses ConnectionPathDisplay when the connection implements
                // IConnectionDisplay, otherwise ConnectionPath.
                LongTask lt = tm.CreateTask(onlineNode.UploadModuleData, null, onlineNode.LargeImage, (onlineNode.Connection is IConnectionDisplay) ? ((IConnectionDisplay)onlineNode.Connection).ConnectionPathDisplay : onlineNode.Connection.ConnectionPath);
                retVal = lt.Run().ResultInfo;
                onlineNode.Connection.Resume();
                // On failure the error is shown and returned, and the cache chain is left as it
                // was.
                if (retVal.IsSuccess == false)
                {
                    tm.ShowIfError(retVal);
                    return retVal;
                }

                // Only after a successful upload is the module data pushed down into the base
                // cache.
                onlineNode.PushAllDataToBaseCache(LoadConfigOptions.ModuleData);
            }

            // For a session in which configuration data comes from a file rather than the
            // device, DataLoaded will be false.
            IDsiNode offlineNode;
            // BaseCache.DataLoaded is read after any push above. For a chain online -> A -> B with
            // B.BaseCache null, the loop stops at B, which is deleted through ModalProcess and
            // disposed.
            if (onlineNode.BaseCache.DataLoaded == false)
            {
                offlineNode = onlineNode;
                while (offlineNode.BaseCache != null) offlineNode = offlineNode.BaseCache;

                ModalProcess.DeleteNodeRequest((Node)offlineNode);
                offlineNode.Dispose();
            }
            else
            {
                // The walk always takes at least one step, starting at onlineNode.BaseCache, and
                // stops at the first node whose connection is wholly offline.
                offlineNode = onlineNode;
                do {
                    offlineNode = offlineNode.BaseCache;
                } while (offlineNode.Connection.IsWhollyOffline() == false);

                // At this point, we're removing configuration from a node in which 
                // there was configuration from two sources.

                offlineNode.SeparateChildCache(true);

                // The caller is told about the kept offline node only in this branch; the delete
                // branch does not call nodeChanged.
                nodeChanged((Node)offlineNode);
            }
            return ResultInfo.GetSuccessResult();
        }

        #region PromptForUpload

        /// <summary>
        /// Shows the prompt without an owner window and with no Cancel option, so the result is Yes
        /// or No, or No after a boot-mode OK.
        /// </summary>
        private DialogResult PromptForUploadNoCancel(IDsiNode onlineNode)
        {
            DialogResult bootPrompt = DialogResult.None;
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            IDsiDeviceInfo devInfo;

            Boolean foundMB = false;
            int bootPromptPort = 0;

            // note that there may be ports with RapidArc current properties for ports
            // where the session failed.  Check to see if this node is RapidArc M.B.
            foreach (Module module in onlineNode.Ports.Values)
            {
                // Modules without device info are skipped.
                if (module.Data_TryGetValue(out devInfo))
                {
                    // The first module with the RapidArcMB support bit set ends the search, and
                    // its port from GetPort goes into the boot-mode message.
                    foundMB = EnumHelper.IsBitSetUInt16(devInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.RapidArcMB);
                    if (foundMB)
                    {
                        bootPromptPort = onlineNode.GetPort(module);
                        break;
                    }
                }
            }

            // The ShowBootMode indicator is only supported on legacy RapidArc Master
            // Blocks and Hub rev 3 and greater
            if (foundMB)
            {
                // Only the message text depends on DataLoaded; both boot-mode notices have just an
                // OK button here.
                if (onlineNode.BaseCache.DataLoaded)
                {
                    bootPrompt = MessageBoxLocalized.Show(String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnBoot, bootPromptPort),
                    Correlation.DsiScreens.Properties.Resources.BootMode,
                    MessageBoxButtons.OK);
                }
                else
                {
                    bootPrompt = MessageBoxLocalized.Show(String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnBootModeNoOffline, bootPromptPort),
                        Correlation.DsiScreens.Properties.Resources.BootMode,
                        MessageBoxButtons.OK);
                }

                // Mapping OK to No makes Disconnect skip the upload for a boot-mode node.
                if (bootPrompt == DialogResult.OK) bootPrompt = DialogResult.No;
            }
            else if (onlineNode.BaseCache.DataLoaded)
            {
                // The title is formatted with the node's ApplicationName, and the message depends
                // on whether the base cache has loaded data.
                bootPrompt = MessageBoxLocalized.Show(
                    BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnect,
                    String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnectTitle, ((Node)onlineNode).ApplicationName),
                    buttons);
            }
            else
            {
                bootPrompt = MessageBoxLocalized.Show(
                    BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnectNoOffline,
                    String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnectTitle, ((Node)onlineNode).ApplicationName),
                    buttons);
            }
            return bootPrompt;
        }

        /// <summary>
        /// Works like PromptForUploadNoCancel, but the boxes are owned by topWindow and add a
        /// Cancel button; Cancel is returned unchanged so Disconnect returns a canceled result.
        /// </summary>
        private DialogResult PromptForUploadWithCancel(IDsiNode onlineNode, IWin32Window topWindow)
        {
            DialogResult bootPrompt = DialogResult.None;
            MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;
            IDsiDeviceInfo devInfo;

            Boolean foundMB = false;
            int bootPromptPort = 0;

            // note that there may be ports with RapidArc current properties for ports
            // where the session failed.  Check to see if this node is RapidArc M.B.
            foreach (Module module in onlineNode.Ports.Values)
            {
                if (module.Data_TryGetValue(out devInfo))
                {
                    foundMB = EnumHelper.IsBitSetUInt16(devInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.RapidArcMB);
                    if (foundMB)
                    {
                        bootPromptPort = onlineNode.GetPort(module);
                        break;
                    }
                }
            }

            // The ShowBootMode indicator is only supported on legacy RapidArc Master
            // Blocks and Hub rev 3 and greater
            if (foundMB)
            {
                if (onlineNode.BaseCache.DataLoaded)
                {
                    bootPrompt = MessageBoxLocalized.Show(topWindow, String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnBoot, bootPromptPort),
                                Correlation.DsiScreens.Properties.Resources.BootMode,
                                MessageBoxButtons.OKCancel);
                }
                else
                {
                    bootPrompt = MessageBoxLocalized.Show(topWindow, String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnBootModeNoOffline, bootPromptPort),
                                                Correlation.DsiScreens.Properties.Resources.BootMode,
                                                MessageBoxButtons.OKCancel);
                }

                // OK becomes No so no upload runs, while Cancel is kept.
                if (bootPrompt == DialogResult.OK) bootPrompt = DialogResult.No;
            }
            else if (onlineNode.BaseCache.DataLoaded)
            {
                bootPrompt = MessageBoxLocalized.Show(topWindow,
                    BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnect,
                    String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnectTitle, ((Node)onlineNode).ApplicationName),
                    buttons);
            }
            else
            {
                bootPrompt = MessageBoxLocalized.Show(topWindow,
                    BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnectNoOffline,
                    String.Format(BRIROTO.GUI.Correlation.DsiScreens.Properties.Resources.UploadOnDisconnectTitle, ((Node)onlineNode).ApplicationName),
                    buttons);
            }
            return bootPrompt;
        }
        #endregion
    }
}
