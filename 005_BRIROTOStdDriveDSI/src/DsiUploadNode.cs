using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Defines the methods that read from the network to upload any data on the DSI.
    /// </summary>
    class DsiUploadNode : IDsiUploadNode
    {

        #region Private type

        /// <summary>
        /// Upload operation parameters.
        /// </summary>
        class UploadData
        {
            public LongTaskData TaskData;

            public Response Callback;

            public DsiUploadDataOptions Options;
        }


        #endregion

        #region Log4net

        static ILog logger = LogManager.GetLogger(typeof(DsiUploadNode));

        #endregion

        #region Private Methods

        /// <summary>
        /// Performs the actual upload operation.
        /// </summary>
        /// <param name="data">Upload parameters</param>
        /// <returns></returns>
        private ResponseMessage PerformUpload(UploadData data)
        {
            if (data.TaskData == null)
            {
                data.TaskData = LongTaskData.GetDefault();
            }
            ResultInfo result = ResultInfo.GetSuccessResult();
            ResponseMessage<KindredData> origResult;

            try
            {
                ReadOnlyDictionary<Byte, Module> ports = Owner.Ports;
                List<UInt32> subTaskWeights = new List<uint>();
                List<Byte> uploadPorts = new List<Byte>();

                // A single subtask of weight 100 wraps all port work; per-port subtasks are then
                // created beneath it.
                subTaskWeights.Add(100);
                System.Collections.ObjectModel.ReadOnlyCollection<ProgressTask> subTasks = data.TaskData.ProgressTask.CreateSubTasks(subTaskWeights);
                // The list is reused for the per-port weights, so it must be emptied after the
                // first subtask set is built.
                subTaskWeights.Clear();

                // Always true at this point, because result was just set to success.
                if (result.IsSuccess)
                {
                    Boolean isMultiDrive = m_owner.IsMultiDrive;

                    foreach (Byte port in ports.Keys)
                    {
                        if (isMultiDrive)
                        {
                            // Same weights as download: on a multi-drive node port 5 counts 20 and
                            // others 100; otherwise port 0 counts 100 and others 20.
                            subTaskWeights.Add((port == 5) ? 20 : (UInt32)100);
                        }
                        else
                        {
                            subTaskWeights.Add((port == 0) ? 100 : (UInt32)20);
                        }
                        uploadPorts.Add(port);
                    }

                    System.Collections.ObjectModel.ReadOnlyCollection<ProgressTask> portTasks = subTasks[0].CreateSubTasks(subTaskWeights);

                    for (int index = 0; index < uploadPorts.Count; ++index)
                    {
                        if (data.TaskData.ProgressTask.Cancel)
                        {
                            // The return passes through the finally block below, so a cancel still
                            // fires the read event and calls the callback, with the cancel result.
                            result = ResultInfo.GetCanceledResult();
                            return new ResponseMessage(data.TaskData.UserToken, result, DateTime.UtcNow);
                        }
                        Module module = ports[uploadPorts[index]];
                        IDsiDeviceInfo deviceConnection;
                        if (!module.Data_TryGetValue<IDsiDeviceInfo>(out deviceConnection))
                        {
                            // For now, assume that ports with nothing connected 
                            // succeed automatically by just updating completion and continuing.
                            portTasks[index].UpdateCompletion(1.0, String.Empty);
                            continue;
                        }
                        // The final false argument is passed to each port's upload; it is the same
                        // for every port.
                        result = deviceConnection.UploadPort.SynchronousRead(new LongTaskData(portTasks[index], data.TaskData), data.Options, false).ResultInfo;
                        if (!result.IsSuccess)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Unexpected exception: PerformUpload", exc);
                }
                result = new ExceptionResult(exc);
            }
            finally
            {
                // Runs on every exit path, including cancel and exceptions, so listeners and the
                // callback are always notified once.
                KindredData timeStamp = new KindredData(DateTime.UtcNow, String.Empty);
                if (result.IsSuccess)
                {
                    // LastRead only advances on success.
                    LastRead = timeStamp;
                }

                origResult = new ResponseMessage<KindredData>(data.TaskData.UserToken, result, timeStamp, timeStamp.UtcTimeStamp);

                // fire event
                DataChangingDatum datum = new DataChangingDatum(timeStamp, this, result);
                DataChangingInfo info = new DataChangingInfo(datum);
                m_owner.FireDataRead(info);

                if (data.Callback != null)
                {
                    data.Callback(origResult);
                }
            }
            return origResult;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiUploadNode"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public DsiUploadNode(DsiNode owner)
        {
            m_owner = owner;
            LastRead = new KindredData(String.Empty);
        }
        #endregion

        #region Private fields

        DsiNode m_owner;

        #endregion

        #region IDsiUploadNode Members

        /// <summary>
        /// Gets the Dsi Node that owns this object.
        /// </summary>
        /// <value>The owner.</value>
        public IDsiNode Owner
        {
            get { return m_owner; }
        }

        /// <summary>
        /// Uploads the data.
        /// </summary>
        /// <param name="taskData">The task data.</param>
        /// <param name="options">The behavior that the Dsi Upload should use to perform the upload.</param>
        /// <param name="callback">The callback.</param>
        public void BeginRead(LongTaskData taskData, DsiUploadDataOptions options, Response callback)
        {
            CanWorkResult canWork = CanRead();
            if (!canWork.IsSuccess)
            {
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow));
                }
                return;
            }

            UploadData data = new UploadData() { TaskData = taskData, Callback = callback, Options = options };

            ThreadInvoker.BeginInvoke(new Func<UploadData, ResponseMessage>(PerformUpload), data);
        }

        /// <summary>
        /// Uploads the data synchronously.
        /// </summary>
        /// <param name="taskData">The task data.</param>
        /// <param name="options">The behavior that the Dsi Upload should use to perform the upload.</param>
        /// <returns></returns>
        public ResponseMessage SynchronousRead(LongTaskData taskData, DsiUploadDataOptions options)
        {
            CanWorkResult canWork = CanRead();
            if (!canWork.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow);
            }

            UploadData data = new UploadData() { TaskData = taskData, Callback = null, Options = options };

            return PerformUpload(data);
        }

        /// <summary>
        /// Gets the time stamp for the last read operation performed on this value.
        /// </summary>
        /// <value>The last read.</value>
        public KindredData LastRead { get; private set; }
        #endregion

        #region IReadableValue Members

        /// <summary>
        /// Begins the read.
        /// </summary>
        /// <param name="priority">The priority.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="callback">The callback.</param>
        public void BeginRead(MessagePriority priority, Object userToken, Response callback)
        {
            // The priority is ignored; a generic read is a config-data upload with a fresh task
            // around the user token.
            BeginRead(new LongTaskData(userToken), DsiUploadDataOptions.ConfigData, callback);
        }

        /// <summary>
        /// Performs a read synchronously.
        /// </summary>
        /// <param name="priority">The priority.</param>
        /// <returns></returns>
        public ResponseMessage SynchronousRead(MessagePriority priority)
        {
            // The upload result is passed back, so a failed or refused upload is reported.
            return SynchronousRead(LongTaskData.GetDefault(), DsiUploadDataOptions.ConfigData);
        }


        /// <summary>
        /// Gets the object that owns this value and may fire events.
        /// </summary>
        /// <value>The event source.</value>
        public IEventSource EventSource
        {
            get { return m_owner; }
        }


        /// <summary>
        /// Gets the connection that this value is accessed through.
        /// </summary>
        /// <value>The connection.</value>
        public IConnection Connection
        {
            get { return m_owner.Connection; }
        }

        #endregion


        #region IReadable Members

        /// <summary>
        /// Determines whether this instance can read.  Indicates offline capabilities.
        /// </summary>
        /// <returns>
        /// True if this value can be read.
        /// </returns>
        public CanWorkResult CanRead()
        {
            CanWorkResult result = m_owner.CanRead();
            // A node that is offline only cannot be uploaded, so that state is turned into a
            // failure.
            if (result.CanWork == CanWork.OfflineOnly)
            {
                // Uploadable isn't a valid option for offline configs.
                return new CanWorkResult(CommonStrings.OfflineUploadError());
            }
            return result;
        }

        #endregion
    }

}
