/*
 * Checks whether the configuration of the selected ports of `_node1` matches its `ChildCache`, and
 * lets the user settle any difference. The constructor pauses timed updates and starts a
 * background upload of those ports, shown as a WPF progress item inside `elementHost1`.
 * `UploadComplete` then resumes updates and compares the configurations. It sets `haveConfigData`
 * and swaps the progress view for the option buttons. Upload pushes the uploaded configuration
 * into the base cache. Download writes base-cache data to the device. Show Difference opens a
 * compare window. Upload and Download raise `OnCorrelationAction` when they finish, except when an
 * upload is cancelled, and the startup upload raises it only on a match.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Compare.DsiScreens;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using ElnoVan;
using DsiCompare = BRIROTO.GUI.Compare.DsiScreens.DsiCompare;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    public partial class CorrelationOptions : UserControl
    {
        /// <summary>
        /// `_node1` is the node whose `ChildCache` is uploaded, downloaded and compared. `_node2`
        /// is used only for the multidrive check and for the compare shown before any configuration
        /// data was uploaded.
        /// </summary>
        private IDsiNode _node1;
        private IDsiNode _node2;
        private IUDCHost _udcHost;
        private EventHandler m_correlationActionEvent;
        private ProgressItem m_progressItem;
        /// <summary>
        /// Becomes true once the startup upload succeeds, even if the compare found differences. It
        /// decides whether the upload button uploads again and which pair the difference button
        /// compares.
        /// </summary>
        private bool haveConfigData = false;
        /// <summary>
        /// Port numbers to work on. Their order matters, because progress subtask `i` belongs to
        /// the port at index `i`.
        /// </summary>
        private IList<byte> m_portsToCompare;

        /// <summary>
        /// Add and remove lock on the control, and `FireCorrelationAction` reads a single copy of
        /// the delegate.
        /// </summary>
        public event EventHandler OnCorrelationAction
        {
            add { lock (this) m_correlationActionEvent += value; }
            remove { lock (this) m_correlationActionEvent -= value; }
        }

        public CorrelationOptions(IDsiNode node1, IDsiNode node2, IUDCHost udcHost, IList<byte> portsToCompare)
        {
            InitializeComponent();

            _node1 = node1;
            _node2 = node2;
            _udcHost = udcHost;

            CompareFoundMatch = false;

            m_portsToCompare = portsToCompare;

            // Timed updates stay paused for the whole background upload and are resumed in
            // `UploadComplete`.
            TimedUpdates.Pause(_node1.ChildCache.Connection);
            TaskIndependent uploadTask = new TaskIndependent(UploadModuleData, null, _node1.ChildCache.LargeImage, _node1.ChildCache.Connection.ConnectionPath);
            m_progressItem = new ProgressItem(uploadTask);
            m_progressItem.Background = System.Windows.Media.Brushes.White;
            m_progressItem.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            elementHost1.Child = m_progressItem;
            m_progressItem.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // `UploadComplete` may run off the UI thread, so it checks `InvokeRequired` before
            // touching controls or raising the event.
            uploadTask.Begin(null, UploadComplete);
        }

        /// <summary>
        /// Only `CompareConfigData` sets this, and only to true. Once a match is found, it is never
        /// cleared.
        /// </summary>
        public bool CompareFoundMatch { get; private set; }

        private void ShowOptions()
        {
            tableLayoutPanel1.Visible = true;
            elementHost1.Visible = false;
        }

        /// <summary>
        /// Compares each port's `kUploadOnly` configuration text between `_node1` and its
        /// `ChildCache`. It returns false at the first missing port or mismatch, but checksums
        /// already copied for earlier matching ports stay in place. An empty port list returns true
        /// and sets `CompareFoundMatch`.
        /// </summary>
        private bool CompareConfigData()
        {
            foreach (byte port in m_portsToCompare)
            {
                Module node1Port = _node1.GetPort(port);
                Module node1CachePort = _node1.ChildCache.GetPort(port);

                if (node1Port == null || node1CachePort == null)
                    { return false; }

                if (node1Port.SaveConfigData(SaveConfigOptions.kUploadOnly)
                        != node1CachePort.SaveConfigData(SaveConfigOptions.kUploadOnly))
                    { return false; }
                else
                {
                    ApplyChecksumToBaseCache(port, _node1.ChildCache);
                }
            }

            CompareFoundMatch = true;

            return true;
        }

        /// <summary>
        /// Copies the last-read NVS CRC value and its UTC timestamp from the port in `childNode` to
        /// the same port in `childNode.BaseCache`. Nothing is copied when the read CRC is not
        /// valid.
        /// </summary>
        private void ApplyChecksumToBaseCache(byte port, IDsiNode childNode)
        {
            var portCacheDeviceInfo = childNode.GetPort(port).Data_GetValue<IDsiDeviceInfo>();
            if (portCacheDeviceInfo.NVSCRC.IsValid)
            {
                var readDevNvsCRC = portCacheDeviceInfo.NVSCRC.LastRead;
                var baseCacheDeviceInfo = childNode.BaseCache.GetPort(port).Data_GetValue<IDsiDeviceInfo>();
                baseCacheDeviceInfo.NVSCRC.SetLastRead(readDevNvsCRC.Value_Data, readDevNvsCRC.UtcTimeStamp, true);
            }
        }

        private void uploadButton_Click(object sender, EventArgs e)
        {
            // Starts as success so that, when `haveConfigData` is already true, the upload is
            // skipped and the later steps still run.
            ResultInfo resultInfo = ResultInfo.GetSuccessResult();

            if (!haveConfigData)
            {
                TaskManager taskManager = new TaskManager(Win32WindowWrapper.CurrentProcessWindow, LongTaskOptions.kCloseDialogWhenDone, CommonStrings.UploadingTitle);
                TimedUpdates.Pause(_node1.ChildCache.Connection);
                // The task runs synchronously under a modal progress dialog, unlike the
                // constructor's background upload.
                Task uploadTask = taskManager.CreateTask(UploadModuleData, null, _node1.ChildCache.LargeImage, _node1.ChildCache.Connection.ConnectionPath);
                resultInfo = uploadTask.Run().ResultInfo;

                TimedUpdates.Resume(_node1.ChildCache.Connection);

                // Only cancellation returns early. Any other failure skips every success-gated
                // block below but still raises the event.
                if (!resultInfo.IsSuccess)
                {
                    taskManager.ShowIfError(resultInfo);
                    if (resultInfo.IsCanceled)
                    {
                        return;
                    }
                }
            }

            IDsiCommModbus comm;
            // Multidrive values are loaded only when the host sets that support bit and `_node2`'s
            // primary module exposes a Modbus comm object.
            if (resultInfo.IsSuccess && _udcHost.SupportBits.HasBit(UDCHostSupportBits.kShowMultidriveLoadRequiredValuesDialog) &&
                _node2.IsMultiDrive && _node2.PrimaryModule.Data_TryGetValue(out comm))
            {
                comm.LoadRequiredMultidriveValues();
            }

            if (resultInfo.IsSuccess && _udcHost.SupportBits.IsBitSetUInt32(UDCHostSupportBits.kShowUploadSummaryDialog))
            {
                // Finds differences between `_node1` and its `ChildCache`. The summary window is
                // shown only when the network address, I/O or port differences are non-empty.
                UploadSummaryInfo uploadSummary = UploadSummaryInfo.DetermineDiffs(_node1, _node1.ChildCache);

                if (uploadSummary.ContainsNetworkAddressDiffs || uploadSummary.ContainsIoDiffs ||
                        uploadSummary.ContainsPortDiffs)
                {
                    UploadSummaryWindow diffWindow = new UploadSummaryWindow();
                    diffWindow.Init(uploadSummary, _udcHost);
                    // Unless the summary dialog returns true, nothing is pushed to the base cache,
                    // but the event is still raised.
                    if (diffWindow.ShowDialog() != true)
                    {
                        this.FireCorrelationAction();
                        return;
                    }
                }
            }

            if (resultInfo.IsSuccess)
            {
                // Pushes only the selected ports' drive configuration into the base cache, then
                // compares again. The return value is ignored, but a match still sets
                // `CompareFoundMatch`.
                foreach (byte port in m_portsToCompare)
                {                    
                    _node1.ChildCache.Ports[port].PushConfigDataToBaseCache(LoadConfigOptions.kDriveConfig);
                }
                CompareConfigData();
            }

            this.FireCorrelationAction();
        }

        private void downloadButton_Click(object sender, EventArgs e)
        {
            TaskManager taskManager = new TaskManager(Win32WindowWrapper.CurrentProcessWindow, LongTaskOptions.kCloseDialogWhenDone, CommonStrings.DownloadingTitle);
            // Compatible module data is reset from the base cache before the download task writes
            // the selected ports.
            _node1.ChildCache.ResetCompatibleModuleDataFromBaseCache();
            Task task = taskManager.CreateTask(DownloadModuleData, _node1.ChildCache, m_portsToCompare, null, _node1.ChildCache.LargeImage, _node1.ChildCache.Connection.ConnectionPath);
            ResultInfo resultInfo = task.Run().ResultInfo;

            if (resultInfo.IsSuccess)
            {
                // After a successful write, the compare runs again, and a match sets
                // `CompareFoundMatch`. A failure shows the error, and the event fires in both
                // cases.
                CompareConfigData();
            }
            else
            {
                taskManager.ShowIfError(resultInfo);
            }

            this.FireCorrelationAction();
        }

        private void showDifferenceButton_Click(object sender, EventArgs e)
        {
            // With uploaded data present, ports outside the selection are reset from the base
            // cache. The compare of `_node1` against its `ChildCache` then reflects uploaded
            // values only on the selected ports.
            if (haveConfigData)
            {
                foreach (byte port in _node1.Ports.Keys)
                {
                    if (!m_portsToCompare.Contains(port))
                    {
                        _node1.ChildCache.Ports[port].ResetConfigDataFromBaseCache(LoadConfigOptions.kDriveConfig);
                    }
                }
                DsiCompare.CompareToOnline(_node1, _node1.ChildCache, Win32WindowWrapper.CurrentProcessWindow, _udcHost, true, false);
            }
            else
            {
                DsiCompare.CompareToOnline(_node1, _node2, Win32WindowWrapper.CurrentProcessWindow, _udcHost, true);
            }
        }

        private void FireCorrelationAction()
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            EventHandler handler = m_correlationActionEvent;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Reads the configuration of each selected port of `ChildCache` from the device and
        /// reports progress. It returns the first failing result, or success.
        /// </summary>
        private ResponseMessage UploadModuleData(LongTaskData taskData)
        {
            List<UInt32> subTasks = new List<uint>();
            ResultInfo uploadResultInfo = ResultInfo.GetSuccessResult();
            ResponseMessage<KindredData> response;

            try
            {
                // One top-level subtask is split into one weighted subtask per selected port. Port
                // 0 gets weight 100 and every other port gets 20.
                subTasks.Add(100);
                var mainTasks = taskData.ProgressTask.CreateSubTasks(subTasks);

                subTasks.Clear();
                foreach (byte port in m_portsToCompare)
                {
                    // give port 0 100% of time and the others 20%
                    subTasks.Add(port == 0 ? 100u : 20u);
                }

                var uploadTasks = mainTasks[0].CreateSubTasks(subTasks);
                
                for (int i = 0; i < m_portsToCompare.Count; i++)
                {
                    // Cancellation is checked before each port. The canceled message returned here
                    // is the one the caller gets, even though the finally block still builds
                    // `response`.
                    if (taskData.ProgressTask.Cancel)
                    {
                        return new ResponseMessage(taskData.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
                    }
                    var module = _node1.ChildCache.GetPort(m_portsToCompare[i]);
                    if (!module.IsNull())
                    {
                        IDsiDeviceInfo dsiDeviceInfo;
                        // A port without device info is marked complete and skipped. A null module
                        // is skipped without any progress update.
                        if (!module.Data_TryGetValue(out dsiDeviceInfo))
                        {
                            uploadTasks[i].UpdateCompletion(1, string.Empty);
                            continue;
                        }
                        uploadResultInfo = dsiDeviceInfo.UploadPort.SynchronousRead(new LongTaskData(uploadTasks[i], taskData),
                                DsiUploadDataOptions.kUploadConfigData, false).ResultInfo;
                        // The first failed read stops the loop, so the remaining ports are not
                        // read and that failure becomes the task result.
                        if (!uploadResultInfo.IsSuccess)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions become an `ExceptionResult`, so the task reports a failure instead of
                // throwing.
                uploadResultInfo = new ExceptionResult(exception);
            }
            finally
            {
                var timestampValue = new KindredData(DateTime.UtcNow, String.Empty);
                response = new ResponseMessage<KindredData>(taskData.UserToken, uploadResultInfo, timestampValue,
                        timestampValue.UtcTimeStamp);
            }

            return response;
        }

        /// <summary>
        /// On success, a matching compare raises the event on the UI thread. `haveConfigData` is
        /// set whether or not the ports matched. The option buttons are shown whatever the result.
        /// </summary>
        private void UploadComplete(ResponseMessage response)
        {
            TimedUpdates.Resume(_node1.ChildCache.Connection);
            if (response.ResultInfo.IsSuccess)
            {
                if (CompareConfigData())
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(new Action(FireCorrelationAction));
                    }
                    else
                    {
                        this.FireCorrelationAction();
                    }
                }
                haveConfigData = true;
            }
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(ShowOptions));
            }
            else
            {
                ShowOptions();
            }
        }

        /// <summary>
        /// Mirrors `UploadModuleData`, with the same weighting, cancellation and skip rules. It
        /// writes each port of `attachedOnlineCache` to the device instead of reading it.
        /// </summary>
        private ResponseMessage DownloadModuleData(LongTaskData taskData, IDsiNode attachedOnlineCache, IList<byte> portsToDownload)
        {
            List<UInt32> subTasks = new List<uint>();
            ResultInfo downloadResultInfo = ResultInfo.GetSuccessResult();
            ResponseMessage<KindredData> response;

            try
            {
                subTasks.Add(100);
                var mainTasks = taskData.ProgressTask.CreateSubTasks(subTasks);

                subTasks.Clear();
                foreach (byte port in portsToDownload)
                {
                    // give port 0 100% of time and the others 20%
                    subTasks.Add(port == 0 ? 100u : 20u);
                }

                var uploadTasks = mainTasks[0].CreateSubTasks(subTasks);

                for (int i = 0; i < portsToDownload.Count; i++)
                {
                    if (taskData.ProgressTask.Cancel)
                    {
                        return new ResponseMessage(taskData.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
                    }
                    var module = attachedOnlineCache.GetPort(portsToDownload[i]);
                    if (!module.IsNull())
                    {
                        IDsiDeviceInfo dsiDeviceInfo;
                        if (!module.Data_TryGetValue(out dsiDeviceInfo))
                        {
                            uploadTasks[i].UpdateCompletion(1, string.Empty);
                            continue;
                        }
                        downloadResultInfo = dsiDeviceInfo.DownloadPort.SynchronousWrite(new LongTaskData(uploadTasks[i],
                                taskData)).ResultInfo;
                        if (!downloadResultInfo.IsSuccess)
                        {
                            break;
                        }
                        // After each successful write, the port's NVS CRC is copied into the base
                        // cache. A port that fails leaves its base-cache checksum unchanged, and
                        // the loop stops.
                        ApplyChecksumToBaseCache(portsToDownload[i], attachedOnlineCache);
                    }
                }
            }
            catch (Exception exception)
            {
                downloadResultInfo = new ExceptionResult(exception);
            }
            finally
            {
                var timestampValue = new KindredData(DateTime.UtcNow, String.Empty);
                response = new ResponseMessage<KindredData>(taskData.UserToken, downloadResultInfo, timestampValue,
                        timestampValue.UtcTimeStamp);
            }

            return response;
        }
    }
}
