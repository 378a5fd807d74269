/*
 * Downloads to the devices behind a node's ports, either queued through ThreadInvoker with a
 * completion callback or run on the caller's thread with a returned result. Each entry point first
 * checks CanWrite, then validates any explicit port list against the owner's Ports, packs its
 * arguments into a DownloadData and hands that to PerformDownload. PerformDownload splits the
 * task's progress into subtasks and downloads to each port's real device and then its virtual
 * device. It stops at the first failure or cancellation. When a callback is given, PerformDownload
 * invokes it from its finally block, so it runs for every outcome of the download itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using log4net;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiDownloadNode : IDpiDownloadNode
    {
        /// <summary>
        /// Owner whose Ports map supplies both the port numbers and the DpiPort entries used by
        /// every download; set once in the constructor.
        /// </summary>
        DpiNode m_owner;
        public DpiDownloadNode(DpiNode owner)
        {
            m_owner = owner;
        }

        public IDpiNode Owner { [DebuggerStepThrough]get { return m_owner; } }

        /// <summary>
        /// Downloads to every port of the owner with no options. When the node can't write, the
        /// failure is sent to the callback through ThreadInvoker rather than inline, and nothing is
        /// queued.
        /// </summary>
        public void BeginWrite(LongTaskData taskData, MessagePriority priority, Response callback)
        {
            var canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                if (callback.IsNotNull())
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow));
                }
                return;
            }

            DownloadData downloadData = new DownloadData();
            downloadData.Callback = callback;
            downloadData.Options = DpiDownloadOptions.None;
            downloadData.Ports = m_owner.Ports.Keys;
            downloadData.Priority = priority;
            downloadData.TaskData = taskData;

            ThreadInvoker.BeginInvoke(new Func<DownloadData, ResponseMessage>(PerformDownload), downloadData);
        }

        /// <summary>
        /// Runs PerformDownload on the calling thread and returns its result; Callback stays null,
        /// so the finally block there calls nothing.
        /// </summary>
        public ResponseMessage SynchronousWrite(LongTaskData taskData, DpiDownloadOptions options, MessagePriority priority)
        {
            var canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow);
            }

            DownloadData downloadData = new DownloadData{
                Callback = null,
                Options = options,
                Ports = m_owner.Ports.Keys,
                Priority = priority,
                TaskData = taskData
            };

            return PerformDownload(downloadData);
        }

        /// <summary>
        /// Every port is checked before work is queued, so an unknown port throws on the caller's
        /// thread and the callback is never invoked. The CanWrite check comes first, so when
        /// writing is refused an unknown port goes unreported.
        /// </summary>
        public void BeginWrite(LongTaskData taskData, MessagePriority priority, IEnumerable<byte> ports, Response callback)
        {
            var canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                if (callback.IsNotNull())
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow));
                }
                return;
            }

            foreach(var port in ports)
            {
                if (!m_owner.Ports.ContainsKey(port))
                {
                    throw new ArgumentOutOfRangeException("ports", "Ports contains a port that is not in this Node");
                }
            }

            DownloadData downloadData = new DownloadData
            {
                Callback = callback,
                Options = DpiDownloadOptions.None,
                Ports = ports,
                Priority = priority,
                TaskData = taskData
            };

            ThreadInvoker.BeginInvoke(new Func<DownloadData, ResponseMessage>(PerformDownload), downloadData);
        }

        /// <summary>
        /// Same validation order as the asynchronous overload; ports is enumerated here and again
        /// when PerformDownload copies it.
        /// </summary>
        public ResponseMessage SynchronousWrite(LongTaskData taskData, DpiDownloadOptions options, MessagePriority priority, IEnumerable<byte> ports)
        {
            var canWork = CanWrite();
            if (!canWork.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, canWork, DateTime.UtcNow);
            }

            foreach (var port in ports)
            {
                if (!m_owner.Ports.ContainsKey(port))
                {
                    throw new ArgumentOutOfRangeException("ports", "Ports contains a port that is not in this Node");
                }
            }

            DownloadData downloadData = new DownloadData
            {
                Callback = null,
                Options = options,
                Ports = ports,
                Priority = priority,
                TaskData = taskData
            };

            return PerformDownload(downloadData);
        }

        /// <summary>
        /// Passes the owner's CanWrite result through, except that the NoOffline case is replaced
        /// by a result carrying the offline download error text.
        /// </summary>
        CanWorkResult CanWrite()
        {
            var canWork = m_owner.CanWrite();
            if (canWork.CanWork == CanWork.NoOffline)
            {
                return new CanWorkResult(CommonStrings.OfflineDownloadError());
            }
            return canWork;
        }

        /// <summary>
        /// Bundles one request's arguments so the asynchronous path can queue PerformDownload with
        /// a single argument.
        /// </summary>
        class DownloadData
        {
            public LongTaskData TaskData;
            public Response Callback;
            public DpiDownloadOptions Options;
            public MessagePriority Priority;
            public IEnumerable<byte> Ports;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Args are validated earlier in the chain")]
        ResponseMessage PerformDownload(DownloadData downloadData)
        {
            // Starts as success, carrying the user token and the time the download began; later
            // steps only overwrite ResultInfo.
            ResponseMessage returnValue = new ResponseMessage(downloadData.TaskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            try
            {
                // One progress weight per subtask: port 0 gets 100, and any other port gets 20,
                // plus another 20 when it is dual. For ports {0, 3} with port 3 dual, the weights
                // are [100, 20, 20].
                List<uint> progDistribution = new List<uint>();
                // Copied so that both loops below walk the same sequence.
                List<byte> ports = new List<byte>(downloadData.Ports);


                foreach(var portByte in ports)
                {
                    if(portByte == 0)
                    {
                        progDistribution.Add(100);
                    }
                    else
                    {
                        progDistribution.Add(20);
                        if (Owner.Ports[portByte].IsDual)
                        {
                            progDistribution.Add(20);
                        }
                    }
                }

                var subtasks = downloadData.TaskData.ProgressTask.CreateSubTasks(progDistribution);

                int i = 0;
                foreach(var portByte in ports)
                {
                    // Cancellation is checked only before each port, so a device download already
                    // under way finishes before the canceled result is returned.
                    if (downloadData.TaskData.ProgressTask.Cancel)
                    {
                        returnValue.ResultInfo = ResultInfo.GetCanceledResult();
                        return returnValue;
                    }

                    DpiPort port = m_owner.Ports[portByte];
                    // A port may have a real device, a virtual device or both; the real one is
                    // handled first.
                    if (!object.ReferenceEquals(port.Real, null))
                    {
                        // we can't download to a device that's already in boot mode or one that can't update
                        if (!port.Real.Data_TryGetValue(out IDpiDeviceInfoClass devInfo) || DpiInterpreter.IsInBootMode(devInfo.SupportBits.LastRead.Value_Data))
                        {
                            // Marks the current subtask with completion 1 and empty text; continue
                            // then moves to the next port without looking at this port's virtual
                            // device.
                            subtasks[i].UpdateCompletion(1, string.Empty);
                            continue;
                        }
                        else
                        {
                            // Delegates to the device's own download port, with a LongTaskData
                            // built from this subtask and the parent task data, forwarding the
                            // caller's options and priority.
                            var result = devInfo.DownloadPort.SynchronousWrite(new LongTaskData(subtasks[i], downloadData.TaskData), downloadData.Options, downloadData.Priority).ResultInfo;
                            if (!result.IsSuccess)
                            {
                                // The first failing device ends the whole download, and the
                                // remaining ports are not attempted.
                                returnValue.ResultInfo = result;
                                return returnValue;
                            }
                            subtasks[i].UpdateCompletion(1, subtasks[i].CurrentTask);
                            i += 1;
                        }
                    }

                    if (!object.ReferenceEquals(port.Virtual, null))
                    {
                        // we can't download to a device that's already in boot mode or one that can't update
                        if (!port.Virtual.Data_TryGetValue(out IDpiDeviceInfoClass devInfo) || DpiInterpreter.IsInBootMode(devInfo.SupportBits.LastRead.Value_Data))
                        {
                            subtasks[i].UpdateCompletion(1, string.Empty);
                        }
                        else
                        {
                            var result = devInfo.DownloadPort.SynchronousWrite(new LongTaskData(subtasks[i], downloadData.TaskData), downloadData.Options, downloadData.Priority).ResultInfo;
                            if (!result.IsSuccess)
                            {
                                returnValue.ResultInfo = result;
                                return returnValue;
                            }
                            i += 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged through the owner's shared logger and turned into an
                // ExceptionResult, so an asynchronous caller still receives a response.
                if (DpiNode.logger.IsErrorEnabled)
                {
                    DpiNode.logger.Error("Unexpected exception: Downloading node", ex);
                }
                returnValue.ResultInfo = new ExceptionResult(ex);
            }
            finally
            {
                // Reached on success, failure, cancellation and exception alike, including the
                // early returns inside the try.
                if (downloadData.Callback.IsNotNull())
                {
                    downloadData.Callback(returnValue);
                }
            }

            return returnValue;
        }
    }
}
