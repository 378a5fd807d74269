/*
 * Uploads a DPI node by reading each of its ports' real and virtual devices, either queued through
 * ThreadInvoker or synchronously. Every entry point first calls CanRead, where an offline node
 * becomes an upload-specific error. Entry points that take a port list also check each port
 * against the owner's Ports. The arguments are then packed into UploadData and passed to
 * PerformUpload. PerformUpload splits the progress task into weighted subtasks, reads ports in
 * order, stops at the first failure or cancellation, and optionally pushes everything to the base
 * cache. It invokes any callback on every exit path.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using ElnoVan;
using NodeUtilities = BRIROTO.DataModel.DataObjectUtilities;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.DeviceInfo;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiUploadNode : IDpiUploadNode
    {
        /// <summary>
        /// The owner node supplies the port table, the read check and the base cache, and it also
        /// serves as the event source.
        /// </summary>
        private DpiNode m_owner;
        
        public DpiUploadNode(DpiNode owner)
        {
            m_owner = owner;
            // LastRead starts at DateTime.MinValue with an empty string. Its setter is private,
            // and within this class it is assigned only here.
            this.LastRead = new KindredData(DateTime.MinValue, String.Empty);
        }

        public IDpiNode Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        #region Helper Classes

        /// <summary>
        /// Bundles the call arguments so PerformUpload can be queued through a single-argument Func
        /// delegate.
        /// </summary>
        private class UploadData
        {
            public LongTaskData TaskData;
            public Response Callback;
            public DpiUploadOptions Options;
            public MessagePriority Priority;
            public IEnumerable<byte> Ports;
        }

        #endregion
        #region ReadData Methods

        /// <summary>
        /// Uploads every port of the owner. When CanRead fails, the callback, if any, is queued
        /// with the failure and no upload starts; a null callback means the failure goes
        /// unreported.
        /// </summary>
        public void BeginRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority, Response callback)
        {
            CanWorkResult canRead = this.CanRead();

            if (!canRead.IsSuccess)
            {
                if (callback != null)
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(taskData.UserToken, canRead, DateTime.UtcNow));
                return;
            }

            UploadData data = new UploadData() { Callback = callback, Options=options, Ports = m_owner.Ports.Keys, Priority=priority, TaskData=taskData };
            ThreadInvoker.BeginInvoke(new Func<UploadData, ResponseMessage>(this.PerformUpload), data);
        }

        public void BeginRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority, IEnumerable<byte> ports, Response callback)
        {
            CanWorkResult canRead = CanRead();
            if (!canRead.IsSuccess)
            {
                if (callback != null)
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(taskData.UserToken, canRead, DateTime.UtcNow));
                return;
            }

            // Validation runs before anything is queued, so an unknown port throws on the caller's
            // thread and nothing is started.
            foreach (byte item in ports)
            {
                if (!m_owner.Ports.ContainsKey(item))
                    throw new ArgumentOutOfRangeException("ports", "Ports contains a port that is not in this Node");
            }

            UploadData data = new UploadData() { Callback = callback, Options = options, Ports = ports, Priority = priority, TaskData = taskData };
            ThreadInvoker.BeginInvoke(new Func<UploadData, ResponseMessage>(this.PerformUpload), data);
        }

        /// <summary>
        /// The callback is null on this path, so the result is only returned, never delivered
        /// through a callback.
        /// </summary>
        public ResponseMessage SynchronousRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority)
        {
            CanWorkResult canRead = CanRead();
            if (!canRead.IsSuccess)
                return new ResponseMessage(taskData.UserToken, canRead, DateTime.UtcNow);

            UploadData data = new UploadData() { Callback = null, Options = options, Ports = m_owner.Ports.Keys, Priority = priority, TaskData = taskData };
            return this.PerformUpload(data);
        }

        public ResponseMessage SynchronousRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority, IEnumerable<byte> ports)
        {
            CanWorkResult canRead = CanRead();
            if (!canRead.IsSuccess)
                return new ResponseMessage(taskData.UserToken, canRead, DateTime.UtcNow);

            foreach (byte item in ports)
            {
                if (!m_owner.Ports.ContainsKey(item))
                    throw new ArgumentOutOfRangeException("ports", "Ports contains a port that is not in this Node");
            }

            UploadData data = new UploadData() { Callback = null, Options = options, Ports = ports, Priority = priority, TaskData = taskData };
            return this.PerformUpload(data);
        }

        /// <summary>
        /// Shorthand that wraps the user token in a new LongTaskData and uses DpiUploadOptions.None
        /// for all of the owner's ports.
        /// </summary>
        public void BeginRead(MessagePriority priority, Object userToken, Response callback)
        {
            BeginRead(new LongTaskData(userToken), DpiUploadOptions.None, priority, callback);
        }

        public ResponseMessage SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(LongTaskData.GetDefault(), DpiUploadOptions.None, priority);
        }

        public KindredData LastRead { get; private set; }
        #endregion

        public IEventSource EventSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// Delegates to the owner, replacing only an Offline answer with the upload-specific
        /// offline error. Other results pass through unchanged.
        /// </summary>
        public CanWorkResult CanRead()
        {
            CanWorkResult result = m_owner.CanRead();

            if (result.CanWork == CanWork.Offline)
                result = new CanWorkResult(CommonStrings.OfflineUploadError());

            return result;
        }

        private ResponseMessage PerformUpload(UploadData uploadData)
        {
            ResponseMessage response = new ResponseMessage(uploadData.TaskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            try
            {
                // Progress weights are assigned per port: port 0 gets 100, every other port gets
                // 20, plus another 20 when it is dual. For example, ports {0, 1, 2 dual} give
                // [100, 20, 20, 20]. taskIndex later advances once per Real and per Virtual device
                // actually read, so each device relies on having a matching entry in this list.
                List<UInt32> taskProportions = new List<uint>();
                List<byte> ports = new List<byte>(uploadData.Ports);

                //Based on the ports figure out how the progress should be portioned.
                foreach (byte port in ports)
                {
                    if (port == 0)
                        taskProportions.Add(100);
                    else
                    {
                        taskProportions.Add(20);
                        if (Owner.Ports[port].IsDual)
                            taskProportions.Add(20);
                    }
                }
                IList<ProgressTask> tasks = uploadData.TaskData.ProgressTask.CreateSubTasks(taskProportions);

                int taskIndex = 0;

                foreach (byte port in ports)
                {
                    // Cancellation is checked only between ports. Once a port's device reads have
                    // begun, they run to completion.
                    if (uploadData.TaskData.ProgressTask.Cancel)
                    {
                        response.ResultInfo = ResultInfo.GetCanceledResult();
                        return response;
                    }

                    DpiPort nodePort = m_owner.Ports[port];
                    if (!Object.ReferenceEquals(nodePort.Real, null))
                    {
                        // Each device's own upload port is read synchronously under its own
                        // subtask. The first failing result is returned at once, and later ports
                        // are left unread.
                        ResultInfo result = nodePort.Real.Data_GetValue<IDpiDeviceInfoClass>().UploadPort.SynchronousRead(new LongTaskData(tasks[taskIndex], uploadData.TaskData), uploadData.Options, uploadData.Priority).ResultInfo;
                        if (!result.IsSuccess)
                        {
                            response.ResultInfo = result;
                            return response;
                        }
                        ++taskIndex;
                    }

                    if (!Object.ReferenceEquals(nodePort.Virtual, null))
                    {
                        ResultInfo result = nodePort.Virtual.Data_GetValue<IDpiDeviceInfoClass>().UploadPort.SynchronousRead(new LongTaskData(tasks[taskIndex], uploadData.TaskData), uploadData.Options, uploadData.Priority).ResultInfo;

                        if (!result.IsSuccess)
                        {
                            response.ResultInfo = result;
                            return response;
                        }
                        ++taskIndex;
                    }
                }

                // The push happens only after every port has succeeded, and only when a base cache
                // exists and the PushToBaseCache bit is set.
                if (!Object.ReferenceEquals(Owner.BaseCache, null) && EnumHelper.IsBitSetUInt32(uploadData.Options, DpiUploadOptions.PushToBaseCache))
                    Owner.PushAllDataToBaseCache(LoadConfigOptions.HardwareWEvent);

                return response;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged at error level when that is enabled, and
                // returned as an ExceptionResult rather than rethrown.
                if (DpiNode.logger.IsErrorEnabled)
                    DpiNode.logger.Error("Unexpected exception: Uploading node", ex);

                response.ResultInfo = new ExceptionResult(ex);
                return response;
            }
            finally
            {
                // Runs on every exit, including cancellation, failure and exception, so an
                // asynchronous caller always gets exactly one callback. The callback runs on
                // whatever thread executed PerformUpload.
                if (uploadData.Callback != null)
                    uploadData.Callback(response);
            }
        }

    }
}
