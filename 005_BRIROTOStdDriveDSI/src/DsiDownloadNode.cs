using System;
using System.Collections.Generic;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Defines the methods that write to the network to downwload data on the DSI.
    /// </summary>
    class DsiDownloadNode: IDsiDownloadNode
    {

        #region Private type

        /// <summary>
        /// Download operation parameters.
        /// </summary>
        class DownloadData
        {
            public LongTaskData TaskData;

            public Response Callback;

            /// <summary>
            /// The ports to download, in order; progress subtasks are created in the same order.
            /// </summary>
            public IEnumerable<Byte> Ports;
        }

        #endregion
        #region Log4net

        static ILog logger = LogManager.GetLogger(typeof(DsiDownloadNode));

        #endregion

        #region Private fields

        DsiNode m_owner;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiDownloadNode"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public DsiDownloadNode(DsiNode owner)
        {
           m_owner = owner;
           // Starts with only empty text and no write time; it is replaced only after a successful
           // download.
           LastWritten = new KindredData(String.Empty);
        }

        #endregion

        #region IDsiDownloadNode Members

        /// <summary>
        /// Gets the owner of this value.
        /// </summary>
        /// <value>The owner.</value>
        public IDsiNode Owner
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Performs the downloads asynchronously.
        /// </summary>
        /// <param name="taskData">The task data.</param>
        /// <param name="callback">The callback.</param>
        public void BeginWrite(LongTaskData taskData, Response callback)
        {
            CanWorkResult canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow));
                }
                return;
            }
            // Captures the key collection now; if ports are added or removed before the queued
            // work runs, enumeration may fail.
            DownloadData data = new DownloadData() { TaskData = taskData, Callback = callback, Ports = m_owner.Ports.Keys };

            // The whole download runs on a queued thread; the callback is then called from that
            // thread.
            ThreadInvoker.BeginInvoke(new Func<DownloadData, ResponseMessage>(PerformDownload), data);
        }

        /// <summary>
        /// Performs the downloads synchronously.
        /// </summary>
        /// <param name="taskData">The task data.</param>
        /// <returns></returns>
        public ResponseMessage SynchronousWrite(LongTaskData taskData)
        {
            CanWorkResult canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow);
            }
            DownloadData data = new DownloadData() { TaskData = taskData, Callback = null, Ports = m_owner.Ports.Keys };

            return PerformDownload(data);
        }

        /// <summary>
        /// Performs the downloads asynchronously.
        /// </summary>
        /// <param name="taskData">The task data.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="ports">Determines which ports to perform the download on.</param>
        public void BeginWrite(LongTaskData taskData, Response callback, IEnumerable<Byte> ports)
        {
            CanWorkResult canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow));
                }
                return;
            }

            // Every port is checked before any work is queued, so an unknown port throws to the
            // caller and nothing is downloaded.
            foreach (Byte port in ports)
            {
                if (!m_owner.Ports.ContainsKey(port))
                {
                    throw new ArgumentOutOfRangeException("ports", "Ports contains a port that is not in this Node");
                }
            }

            DownloadData data = new DownloadData() { TaskData = taskData, Callback = callback, Ports = ports };

            ThreadInvoker.BeginInvoke(new Func<DownloadData, ResponseMessage>(PerformDownload), data);
        }

        /// <summary>
        /// Performs the downloads synchronously.
        /// </summary>
        /// <param name="taskData">The task data.</param>
        /// <param name="ports">Determines which ports to perform the download on.</param>
        /// <returns></returns>
        public ResponseMessage SynchronousWrite(LongTaskData taskData, IEnumerable<Byte> ports)
        {
            CanWorkResult canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow);
            }
            foreach (Byte port in ports)
            {
                if (!m_owner.Ports.ContainsKey(port))
                {
                    throw new ArgumentOutOfRangeException("ports", "Ports contains a port that is not in this Node");
                }
            }
            DownloadData data = new DownloadData() { TaskData = taskData, Callback = null, Ports = ports };

            return PerformDownload(data);
        }

        /// <summary>
        /// Gets information on the last write performed on this value.
        /// </summary>
        /// <value>The last written.</value>
        public KindredData LastWritten { get; private set; }

        #endregion

        #region IWriteableValue Members


        /// <summary>
        /// Gets the connection that this value is accessed through.
        /// </summary>
        /// <value>The connection.</value>
        public IConnection Connection
        {
            get { return m_owner.Connection; }
        }

        /// <summary>
        /// Gets the object that owns this value and may fire events.
        /// </summary>
        /// <value>The event source.</value>
        public IEventSource EventSource
        {
            get { return m_owner; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Determines whether this instance can write.
        /// </summary>
        /// <returns>
        /// True if this instance this instance's offline var was set.
        /// </returns>
        private CanWorkResult CanWrite()
        {
            CanWorkResult result = m_owner.CanWrite();
            // A node that is offline only cannot be downloaded, so that state is turned into a
            // failure.
            if (result.CanWork == CanWork.OfflineOnly)
            {
                // Downloadable isn't a valid option for offline configs.
                return new CanWorkResult(CommonStrings.OfflineDownloadError());
            }
            return result;
        }

        /// <summary>
        /// Performs the download operation.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private ResponseMessage PerformDownload(DownloadData data)
        {
            ResultInfo result = ResultInfo.GetSuccessResult();
            if (data.TaskData == null)
            {
                // A missing task data is replaced by defaults, so progress and user token lookups
                // below never see null.
                data.TaskData = LongTaskData.GetDefault();
            }
            try
            {
                ReadOnlyDictionary<Byte, Module> ports = Owner.Ports;
                List<UInt32> subTaskWeights = new List<UInt32>();

                Boolean isMultiDrive = m_owner.IsMultiDrive;

                foreach (Byte port in data.Ports)
                {
                    if (isMultiDrive)
                    {
                        // On a multi-drive node port 5 gets weight 20 and every other port 100;
                        // otherwise port 0 gets 100 and the rest 20. Ports 0,1,2 on a single drive
                        // give 100:20:20.
                        subTaskWeights.Add((port == 5) ? 20 : (UInt32)100);
                    }
                    else
                    {
                        subTaskWeights.Add((port == 0) ? 100 : (UInt32)20);
                    }
                }

                System.Collections.ObjectModel.ReadOnlyCollection<ProgressTask> mainTasks = data.TaskData.ProgressTask.CreateSubTasks(subTaskWeights);
                IEnumerator<ProgressTask> downloadPortTasks = mainTasks.GetEnumerator();

                foreach (Byte port in data.Ports)
                {
                    // Advanced once per port before any check, so Current always matches the port
                    // of this iteration.
                    downloadPortTasks.MoveNext();
                    if (data.TaskData.ProgressTask.Cancel)
                    {
                        // A cancel ends the download with the cancel result, without updating
                        // LastWritten; the callback is still called.
                        result = ResultInfo.GetCanceledResult();
                        break;
                    }
                    Module module = ports[port];
                    IDsiDeviceInfo deviceConnection;
                    if (!module.Data_TryGetValue<IDsiDeviceInfo>(out deviceConnection))
                    {
                        // For now, assume that ports with nothing connected 
                        // succeed automatically by just updating completion and continuing.
                        downloadPortTasks.Current.UpdateCompletion(1.0, String.Empty);
                        continue;
                    }
                    result = deviceConnection.DownloadPort.SynchronousWrite(new LongTaskData(downloadPortTasks.Current, data.TaskData)).ResultInfo;
                    if (!result.IsSuccess)
                    {
                        // The first failing port stops the rest; the failure becomes the overall
                        // result.
                        break;
                    }
                }

            }
            catch (Exception exc)
            {
                // Any exception is logged and turned into a failure result, so the callback is
                // still called.
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Unexpected exception: PerformDownload", exc);
                }
                result = new ExceptionResult(exc);
            }

            KindredData dateTime = new KindredData(DateTime.UtcNow, String.Empty);

            if (result.IsSuccess)
            {
                // Only a fully successful download advances LastWritten.
                LastWritten = dateTime;
            }

            ResponseMessage<KindredData> response = new ResponseMessage<KindredData>(data.TaskData.UserToken, result, dateTime, dateTime.UtcTimeStamp);            

            if(data.Callback != null)
            {
                data.Callback(response);
            }

            return response;
        }

        #endregion

    }

}
