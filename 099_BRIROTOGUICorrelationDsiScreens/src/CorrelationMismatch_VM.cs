/*
 * Runs the screen shown when an offline drive node's configuration differs from the connected
 * online node on some ports. From it the user can copy the online data into the offline node,
 * download the offline data to the device, or open a compare window. Init must run first: it
 * stores the nodes, the host and the mismatched port numbers, builds per-port ignore sets, splits
 * the correlation progress into upload and download halves, and shows the GUI. Upload_NoApply
 * reads the ports from the device and keeps a snapshot of the online node in m_onlineConfigData,
 * which later actions reload instead of reading again. The ignore sets are put on the nodes'
 * parameters only around saves, compares and downloads, and cleared afterwards.
 */
namespace BRIROTO.GUI.Correlation.DsiScreens
{
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.DataModel.Storage;
    using BRIROTO.DataModel.UseFile;
    using BRIROTO.GUI.Compare.DsiScreens;
    using BRIROTO.GUI.IBaseUserControl;
    using BRIROTO.StdDrive;
    using BRIROTO.StdDrive.DSI;
    using BRIROTO.StdDrive.DSI.CommIo;
    using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
    using ElnoVan;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;

    /// <summary>
    /// Class CorrelationMismatch_VM.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    /// <seealso cref="System.IDisposable" />
    public class CorrelationMismatch_VM : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The m_correlate task
        /// </summary>
        private LongTaskData m_correlateTask;

        /// <summary>
        /// The m_node
        /// </summary>
        private IDsiNode m_offlineNode;

        /// <summary>
        /// The m_node
        /// </summary>
        private IDsiNode m_onlineNode;

        /// <summary>
        /// The m_UDC host
        /// </summary>
        private IUDCHost2 m_udcHost;

        /// <summary>
        /// The m_mismatched ports
        /// </summary>
        private IList<byte> m_mismatchedPorts;

        /// <summary>
        /// The m_upload task
        /// </summary>
        private LongTaskData m_uploadTask;

        /// <summary>
        /// The m_download task
        /// </summary>
        private LongTaskData m_downloadTask;

        /// <summary>
        /// Captured when the instance is constructed, so the compare window is created and closed
        /// on that thread and not on the worker thread that runs the actions.
        /// </summary>
        private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;

        /// <summary>
        /// The open compare window, or null; it is reset to null by the window's FormClosed
        /// handler, so a second ShowDiff reuses a window that is still open.
        /// </summary>
        private Form m_compareForm;

        /// <summary>
        /// Snapshot of the whole online node, saved only after every mismatched port has uploaded
        /// successfully. A non-null value marks the upload as done: RestartGui then shows upload
        /// progress as complete, and Action_Upload and Action_ShowDiff reload this snapshot instead
        /// of reading the device again.
        /// </summary>
        private MelvizaNodeStoreSection m_onlineConfigData;

        /// <summary>
        /// Gets the main context.
        /// </summary>
        /// <value>The main context.</value>
        public ThreadInvoker MainContext { [System.Diagnostics.DebuggerStepThrough] get { return m_mainInvoker; } }

        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(CorrelationMismatch_VM));

        /// <summary>
        /// Gets the correlate result.
        /// </summary>
        /// <value>The correlate result.</value>
        public ResultInfo CorrelateResult { get; private set; }

        /// <summary>
        /// False when the host reports the ReadOnly support bit; it is refreshed by
        /// HostReadOnlyStatusChanged.
        /// </summary>
        public bool CanApplyUpload { get; private set; }

        private bool m_guiVisible;
        public bool GuiVisible
        {
            get
            {
                return m_guiVisible;
            }
            set
            {
                if (m_guiVisible == value)
                {
                    return;
                }
                m_guiVisible = value;
                // While the GUI is visible, the handler below reverts any cancel raised on the
                // correlation task; hiding the GUI unsubscribes it, so a cancel during the upload
                // in Action_ShowDiff can take effect. m_correlateTask must already be set, which
                // Init does before RestartGui sets this to true.
                if (value)
                {
                    m_correlateTask.ProgressTask.CancelEvent += ProgressTask_CancelEvent_UnCancel;
                }
                else
                {
                    m_correlateTask.ProgressTask.CancelEvent -= ProgressTask_CancelEvent_UnCancel;
                }
                OnPropertyChanged(nameof(GuiVisible));
            }
        }

        private void ProgressTask_CancelEvent_UnCancel(object sender, ElnoVan.EventArgs<bool> e)
        {
            // Only a cancel request (Value true) is undone. The flag is cleared and the progress
            // of the root task is refreshed, found by walking Parent links up to the task with no
            // parent.
            if (e.Value)
            {
                m_correlateTask.ProgressTask.Cancel = false;
                ProgressTask topTask = m_correlateTask.ProgressTask;
                while (topTask.Parent.IsNotNull())
                {
                    topTask = topTask.Parent;
                }
                topTask.UpdateCompletion(string.Empty);
            }
        }

        /// <summary>
        /// Initializes the specified correlation task.
        /// </summary>
        /// <param name="correlateTask">The correlate task.</param>
        /// <param name="offlineNode">The offline node.</param>
        /// <param name="onlineNode">The online node.</param>
        /// <param name="udcHost">The UDC host.</param>
        /// <param name="mismatchedPorts">The mismatched ports.</param>
        public void Init(LongTaskData correlateTask, IDsiNode offlineNode, IDsiNode onlineNode, IUDCHost2 udcHost, IList<byte> mismatchedPorts)
        {
            // Stores the nodes and ports before any of the steps below that use them.
            CorrelateResult = ResultInfo.GetSuccessResult();

            m_correlateTask = correlateTask;
            m_offlineNode = offlineNode;
            m_onlineNode = onlineNode;
            m_udcHost = udcHost;
            m_mismatchedPorts = mismatchedPorts;

            CreateParamsToIgnoreSet(m_offlineNode);

            // Two sub-tasks of weight 1 each, so upload and download each account for half of the
            // correlation progress.
            var subUploadTasks = correlateTask.ProgressTask.CreateSubTasks(new uint[] { 1, 1 });

            m_uploadTask = new LongTaskData(subUploadTasks[0], m_correlateTask);
            m_downloadTask = new LongTaskData(subUploadTasks[1], m_correlateTask);

            m_udcHost.OnHostReadOnlyStatusChanged += HostReadOnlyStatusChanged;
            // Invoked once by hand with null arguments so that CanApplyUpload matches the host's
            // current state before any change event arrives.
            HostReadOnlyStatusChanged(null, null);
            RestartGui();
        }

        /// <summary>
        /// Maps a port number to the parameter numbers to skip on that port. It is filled by
        /// CreateParamsToIgnoreSet from the offline node and copied onto the parameters of either
        /// node by SetParamsToIgnore.
        /// </summary>
        private Dictionary<byte, HashSet<ushort>> m_IgnoreList = new Dictionary<byte, HashSet<ushort>>();

        /// <summary>
        /// Empties ToIgnore on every port that has parameter data. It is called after each save or
        /// compare so the ignore sets do not stay on the nodes.
        /// </summary>
        private void ClearParamsToIgnore(IDsiNode node)
        {
            IDsiParameters paramNode;
            foreach (var port in node.Ports)
            {
                if (port.Value.Data_TryGetValue<IDsiParameters>(out paramNode))
                {
                    paramNode.ToIgnore.Clear();
                }
            }
        }

        /// <summary>
        /// Sets the parameters to ignore.
        /// </summary>
        /// <param name="node">The node.</param>
        private void SetParamsToIgnore(IDsiNode node)
        {
            IDsiParameters paramNode;
            HashSet<ushort> portList;
            foreach (var port in node.Ports)
            {
                if (port.Value.Data_TryGetValue<IDsiParameters>(out paramNode))
                {
                    // Cleared first, so a port with no entry in m_IgnoreList ends with an empty
                    // set instead of keeping old entries.
                    paramNode.ToIgnore.Clear();
                    if (m_IgnoreList.TryGetValue(port.Key, out portList))
                    {
                        paramNode.ToIgnore.UnionWith(portList);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds m_IgnoreList from the given node. For each datalink of the connected module's
        /// comm class, in both directions, two numbers are added to the set for the port that owns
        /// the datalink parameter: the parameter's own number, and its last read value cast to
        /// ushort. Each port whose DPI extension has a command/status select parameter also gets
        /// that parameter's number. The sets remove duplicates, so a number repeated across links
        /// is stored once.
        /// </summary>
        private void CreateParamsToIgnoreSet(IDsiNode node)
        {
            m_IgnoreList.Clear();
            if (node.ConnectedModule.IsNotNull())
            {
                IHsDsiCommIoClass hsClass;
                if (node.ConnectedModule.Data_TryGetValue(out hsClass))
                {
                    byte port;
                    HashSet<ushort> portList;
                    foreach (var link in hsClass.ToDriveHostDatalinks)
                    {
                        port = link.Parameter.Owner.Port;
                        if (!m_IgnoreList.TryGetValue(port, out portList))
                        {
                            portList = new HashSet<ushort>();
                            m_IgnoreList[port] = portList;
                        }
                        portList.Add(link.Parameter.Number);
                        portList.Add((ushort)link.Parameter.InternalValue.LastRead.Value_Data.Value);
                    }
                    foreach (var link in hsClass.ToNetworkHostDatalinks)
                    {
                        port = link.Parameter.Owner.Port;
                        if (!m_IgnoreList.TryGetValue(port, out portList))
                        {
                            portList = new HashSet<ushort>();
                            m_IgnoreList[port] = portList;
                        }
                        portList.Add(link.Parameter.Number);
                        portList.Add((ushort)link.Parameter.InternalValue.LastRead.Value_Data.Value);
                    }
                }
            }
            // Done whether or not a connected module exists, so the per-port entries are added
            // even when no datalinks are found.
            foreach (var portNode in node.Ports)
            {
                IDsiDpiExtensions dpiClass;
                if (portNode.Value.Data_TryGetValue(out dpiClass) && dpiClass.CmdStatSelectParameter.IsNotNull())
                {
                    HashSet<ushort> portList;
                    if (!m_IgnoreList.TryGetValue(portNode.Key, out portList))
                    {
                        portList = new HashSet<ushort>();
                        m_IgnoreList[portNode.Key] = portList;
                    }
                    portList.Add(dpiClass.CmdStatSelectParameter.Number);
                }
            }
        }

        /// <summary>
        /// Restarts the GUI.
        /// </summary>
        public void RestartGui()
        {
            // Sets upload progress from the snapshot (1 when one exists, 0 otherwise) and always
            // resets download progress to 0. It then shows the GUI, which again reverts cancels.
            m_correlateTask.ProgressTask.Cancel = false;
            if (m_onlineConfigData.IsNotNull())
            {
                m_uploadTask.ProgressTask.UpdateCompletion(1, string.Empty);
            }
            else
            {
                m_uploadTask.ProgressTask.UpdateCompletion(0, string.Empty);
            }
            m_downloadTask.ProgressTask.UpdateCompletion(0, string.Empty);
            GuiVisible = true;
        }

        private void HostReadOnlyStatusChanged(object sender, EventArgs e)
        {
            CanApplyUpload = !EnumHelper.HasBit(m_udcHost.SupportBits, UDCHostSupportBits.ReadOnly);
            OnPropertyChanged(nameof(CanApplyUpload));
        }

        internal ResultInfo Upload_NoApply()
        {
            // Sub-task weights per port: on a multidrive node port 5 gets 20 and every other port
            // 100; otherwise port 0 gets 100 and every other port 20. For example, non-multidrive
            // ports [0, 3] give weights 100 and 20, so port 0 covers 100/120 of the upload
            // progress.
            var subUploadTasks = m_uploadTask.ProgressTask.CreateSubTasks(
                from port in m_mismatchedPorts
                select m_onlineNode.IsMultiDrive ? port == 5 ? 20 : (uint)100 : port == 0 ? 100 : (uint)20);

            // Ports are read one at a time in list order. The first failure is returned at once
            // and the snapshot is not saved, so m_onlineConfigData stays as it was. With an empty
            // port list the snapshot is saved straight away.
            for (int modIndex = 0; modIndex < m_mismatchedPorts.Count; modIndex++)
            {
                var uploadResult = m_onlineNode.Ports[m_mismatchedPorts[modIndex]].Data_GetValue<IDsiDeviceInfo>().UploadPort.SynchronousRead(new LongTaskData(subUploadTasks[modIndex], m_uploadTask), DsiUploadDataOptions.UploadRenameAsMelvizaFormat).ResultInfo;
                if (!uploadResult.IsSuccess)
                {
                    return uploadResult;
                }
            }
            m_onlineConfigData = m_onlineNode.SaveConfigData(SaveConfigOptions.DataLink | SaveConfigOptions.CachePortInfo);
            return ResultInfo.GetSuccessResult();
        }

        internal ResultInfo Push_Download()
        {
            // Uses the same port weighting as Upload_NoApply.
            var subUploadTasks = m_downloadTask.ProgressTask.CreateSubTasks(
                from port in m_mismatchedPorts
                select m_onlineNode.IsMultiDrive ? port == 5 ? 20 : (uint)100 : port == 0 ? 100 : (uint)20);

            for (int modIndex = 0; modIndex < m_mismatchedPorts.Count; modIndex++)
            {
                // For each port, the offline port's configuration is copied into the online port
                // object and then written to the device. On a failure, the ports already written
                // stay written, and the failed port's online object keeps the offline data.
                var offlineModData = m_offlineNode.Ports[m_mismatchedPorts[modIndex]].SaveConfigData(SaveConfigOptions.DataLink | SaveConfigOptions.CachePortInfo);
                var onlineMod = m_onlineNode.Ports[m_mismatchedPorts[modIndex]];
                onlineMod.LoadConfigData(offlineModData, LoadConfigOptions.None);

                var downloadResult = onlineMod.Data_GetValue<IDsiDeviceInfo>().DownloadPort.SynchronousWrite(new LongTaskData(subUploadTasks[modIndex], m_downloadTask)).ResultInfo;
                if (!downloadResult.IsSuccess)
                {
                    return downloadResult;
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        internal ResultInfo Action_Upload()
        {
            // Uploads only when no snapshot exists; otherwise the online node is restored from the
            // snapshot. A cancel restarts the GUI before returning, while any other failure
            // returns without restarting it. After that, each mismatched port's online
            // configuration overwrites the matching offline port.
            m_correlateTask.ProgressTask.Cancel = false;
            if (m_onlineConfigData.IsNull())
            {
                var result = Upload_NoApply();
                if(result.IsCanceled || m_correlateTask.ProgressTask.Cancel)
                {
                    RestartGui();
                    return result;
                }

                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            else
            {
                m_onlineNode.LoadConfigData(m_onlineConfigData, LoadConfigOptions.ConfigData | LoadConfigOptions.Cache);
            }

            // Load up the required value data.
            if (EnumHelper.HasBit(m_udcHost.SupportBits, UDCHostSupportBits.DSIMultidrive) && m_onlineNode.IsMultiDrive)
            {
                IDsiCommModbus commClass;
                if (m_onlineNode.PrimaryModule.Data_TryGetValue(out commClass))
                {
                    commClass.LoadRequiredMultidriveValues();
                }
            }

            for (int modIndex = 0; modIndex < m_mismatchedPorts.Count; modIndex++)
            {
                var onlineModData = m_onlineNode.Ports[m_mismatchedPorts[modIndex]].SaveConfigData(SaveConfigOptions.DataLink | SaveConfigOptions.CachePortInfo);
                m_offlineNode.Ports[m_mismatchedPorts[modIndex]].LoadConfigData(onlineModData, LoadConfigOptions.None);
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Returns true only when the upload succeeds and both nodes, saved with the ignore sets
        /// applied, compare equal through the store section's == operator. On a difference the two
        /// snapshots are logged as XML at info level. Every false result restarts the GUI.
        /// </summary>
        internal bool Action_InitUpload()
        {
            m_correlateTask.ProgressTask.Cancel = false;
            var result = Upload_NoApply();
            if (result.IsSuccess)
            {
                SetParamsToIgnore(m_offlineNode);
                SetParamsToIgnore(m_onlineNode);
                var saveDataFile = m_offlineNode.SaveConfigData(SaveConfigOptions.DataLink | SaveConfigOptions.CachePortInfo);
                var saveDataOnline = m_onlineNode.SaveConfigData(SaveConfigOptions.DataLink | SaveConfigOptions.CachePortInfo);
                ClearParamsToIgnore(m_offlineNode);
                ClearParamsToIgnore(m_onlineNode);

                if (!(saveDataFile == saveDataOnline))
                {
                    System.Text.StringBuilder offlineSB = new System.Text.StringBuilder();
                    System.Text.StringBuilder onlineSB = new System.Text.StringBuilder();
                    SaveDataToString(saveDataFile, offlineSB, "Offline");
                    SaveDataToString(saveDataOnline, onlineSB, "Online");
                    if (logger.IsInfoEnabled)
                    {
                        logger.Info("Correlation Differences found:");
                        logger.Info(offlineSB.ToString());
                        logger.Info(onlineSB.ToString());
                    }

                }
                else
                {
                    return true;
                }
            }
            RestartGui();
            return false;
        }

        /// <summary>
        /// Writes the root element named by root, a NodeHeader element, then one PortHeader per
        /// module, each with a Data element per data item keyed by its GUID. Flush and Close are
        /// needed so the whole XML reaches the StringBuilder before the caller reads it.
        /// </summary>
        private static void SaveDataToString(MelvizaNodeStoreSection data, System.Text.StringBuilder offlineSB, string root)
        {
            var writer = System.Xml.XmlWriter.Create(offlineSB);
            writer.WriteStartElement(root);
            writer.WriteStartElement("NodeHeader");
            writer.WriteAttributeString("ID", data.Header.ModuleID.ToString());
            data.Header.SaveData(writer);
            writer.WriteEndElement();
            foreach (var module in data.Modules)
            {
                writer.WriteStartElement("PortHeader");
                writer.WriteAttributeString("ID", module.ModuleHeader.ModuleID.ToString());
                module.Header.SaveData(writer);
                foreach (var dataItem in module.ModuleData)
                {
                    writer.WriteStartElement("Data");
                    writer.WriteAttributeString("ID", dataItem.Value.DataGuid.ToString());
                    dataItem.Value.SaveData(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
        }


        /// <summary>
        /// The ignore sets are applied only to the online node, because that is the node whose
        /// ports are saved and written inside Push_Download. They are cleared again before the
        /// result is checked, whatever that result is.
        /// </summary>
        internal ResultInfo Action_Download()
        {
            m_correlateTask.ProgressTask.Cancel = false;
            SetParamsToIgnore(m_onlineNode);
            var result = Push_Download();
            ClearParamsToIgnore(m_onlineNode);
            if (result.IsCanceled || m_correlateTask.ProgressTask.Cancel)
            {
                RestartGui();
                return result;
            }
            if (!result.IsSuccess)
            {
                return result;
            }
            // only apply cksum if the data write action finished through to completion
            foreach (var port in m_mismatchedPorts)
            {
                ApplyChecksumToOfflineCache(port);
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The GUI is hidden before a fresh upload so that cancel is no longer reverted. On cancel,
        /// RestartGui shows it again; on any other failure it stays hidden.
        /// </summary>
        internal ResultInfo Action_ShowDiff()
        {
            m_correlateTask.ProgressTask.Cancel = false;
            if (m_onlineConfigData.IsNull())
            {
                GuiVisible = false;
                var result = Upload_NoApply();
                if (result.IsCanceled || m_correlateTask.ProgressTask.Cancel)
                {
                    RestartGui();
                    return result;
                }

                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            else
            {
                m_onlineNode.LoadConfigData(m_onlineConfigData, LoadConfigOptions.ConfigData | LoadConfigOptions.Cache);
            }

            // The window work is handed to the main thread through BeginThreadInvoke. This method
            // then returns success without waiting for the window.
            m_mainInvoker.BeginThreadInvoke(new Action(() =>
                {
                    if (m_compareForm.IsNotNull())
                    {
                        m_compareForm.BringToFront();
                        m_compareForm.Activate();
                    }
                    else
                    {
                        // The ignore sets are applied only while DsiCompareResults is constructed,
                        // then removed from both nodes.
                        SetParamsToIgnore(m_offlineNode);
                        SetParamsToIgnore(m_onlineNode);

                        DsiCompareResults results = new DsiCompareResults(m_offlineNode, m_onlineNode, true, m_udcHost);

                        ClearParamsToIgnore(m_offlineNode);
                        ClearParamsToIgnore(m_onlineNode);

                        results.FormClosed += (o, e) =>
                        {
                            m_compareForm = null;
                        };
                        results.Show(Win32WindowWrapper.CurrentProcessWindow);
                        // Assigned after Show. The FormClosed handler, attached before Show, sets
                        // it back to null.
                        m_compareForm = results;
                    }
                }));

            return ResultInfo.GetSuccessResult();
        }

        internal void HideCompare()
        {
            // Copied to a local so the null check and the close use the same window, even if
            // FormClosed clears the field meanwhile. The close runs on the main thread, with a
            // 30-second limit on TryThreadInvoke.
            var form = m_compareForm;
            if (form.IsNotNull())
            {
                m_mainInvoker.TryThreadInvoke(TimeSpan.FromSeconds(30), new Action<Form>(f =>
                    {
                        f.Close();
                    }), form);
            }
        }

        /// <summary>
        /// Copies the online port's NVS CRC value and timestamp into the offline port's cached CRC,
        /// but only when the online value is valid. The offline node then carries the checksum of
        /// the data just written.
        /// </summary>
        private void ApplyChecksumToOfflineCache(byte port)
        {
            IDsiDeviceInfo portInfo = m_onlineNode.GetPort(port).Data_GetValue<IDsiDeviceInfo>();
            if (portInfo.NVSCRC.IsValid)
            {
                var value = portInfo.NVSCRC.LastRead;
                m_offlineNode.GetPort(port).Data_GetValue<IDsiDeviceInfo>().NVSCRC.SetLastRead(value.Value_Data, value.UtcTimeStamp, true);
            }
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        private void OnPropertyChanged(params string[] properties)
        {
            PropertyChangedEventHandler handler;
            // The handler is read under a lock, then raised outside it, once per property name, in
            // the order given.
            lock (this)
            {
                handler = PropertyChanged;
            }
            if (handler.IsNotNull())
            {
                foreach (var item in properties)
                {
                    handler(this, new PropertyChangedEventArgs(item));
                }
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region IDisposable Members

        public void Dispose()
        {
            // Null check lets Dispose run even if Init never stored a host; only the host event
            // subscription is removed here.
            if (m_udcHost.IsNotNull())
            {
                m_udcHost.OnHostReadOnlyStatusChanged -= HostReadOnlyStatusChanged;
            }
        }

        #endregion
    }
}
