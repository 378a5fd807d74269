/*
 * Reads the link settings of every link-sink parameter on a drive in one request and stores each
 * result on its parameter instance. Both read entry points end in DoRead: BeginRead hands it to
 * ThreadInvoker, and SynchronousRead calls it directly with no callback. DoRead checks the owner's
 * read permission, gathers parameter numbers and asks the owner's Translator for their links. It
 * writes each reply back under the owner's lock and the instance's lock, then completes progress,
 * fires the owner's data-read event and calls any callback.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;
    using System;
    using System.Collections.Generic;

    internal class DpiUploadLinksValue : IDpiUploadLinksValue, IReadableValue, IChangingValue, IUpdateValue
    {
        private DpiParameterClass m_owner;
        public IDpiParameterClass Owner
        {
            get
            {
                return this.m_owner;
            }
        }

        public CanWorkResult CanRead()
        {
            return Owner.CanRead();
        }

        public DpiUploadLinksValue(DpiParameterClass owner)
        {
            this.m_owner = owner;
            // LastRead starts as a KindredData stamped DateTime.MinValue.
            this.LastRead = new KindredData(DateTime.MinValue);
        }

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            this.BeginRead(new LongTaskData(userToken), priority, callback);
        }

        public ResponseMessage SynchronousRead(MessagePriority priority)
        {
            return this.SynchronousRead(LongTaskData.GetDefault(), priority);
        }

        public KindredData LastRead
        {
            get;
            private set;
        }

        public IEventSource EventSource
        {
            get
            {
                return this.m_owner;
            }
        }

        public void BeginRead(LongTaskData taskData, MessagePriority messagePriority, Response callback)
        {
            ThreadInvoker.BeginInvoke(new Func<LongTaskData, MessagePriority, Response, ResponseMessage>(this.DoRead), new object[] { taskData, messagePriority, callback });
        }

        public ResponseMessage SynchronousRead(LongTaskData taskData, MessagePriority messagePriority)
        {
            return this.DoRead(taskData, messagePriority, null);
        }

        private ResponseMessage DoRead(LongTaskData taskData, MessagePriority priority, Response callback)
        {
            // The message starts as a success stamped with the current UTC time; later steps
            // replace only its ResultInfo.
            ResponseMessage message = new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            try
            {
                CanWorkResult result = this.m_owner.CanRead();
                // A No answer returns the owner's result as the message's ResultInfo; a Limited
                // answer returns a success message without reading anything.
                if (result.CanWork == CanWork.No)
                {
                    message.ResultInfo = result;
                    return message;
                }
                if (result.CanWork == CanWork.Limited)
                {
                    return message;
                }
                List<ushort> list = new List<ushort>();
                foreach (IDpiParameterInstance instance in this.m_owner.Parameters.Values)
                {
                    // Only parameters whose descriptor lacks the NotALinkSink bit are read; if
                    // none qualify, no request is sent and the message stays a success.
                    if (!instance.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotALinkSink))
                    {
                        list.Add(instance.Number);
                    }
                }
                if (list.Count > 0)
                {
                    // A single request carries all the numbers. Entry i of ResponseData is matched
                    // to list[i], so the reply must keep the request's order and length.
                    ResponseMessage<List<ushort>> message2 = this.m_owner.Translator.ReadLinks(this.m_owner.Port.Number, this.m_owner.IsVirtualDevice, list, taskData.ProgressTask, priority);
                    if (!message2.ResultInfo.IsSuccess)
                    {
                        message.ResultInfo = message2.ResultInfo;
                        return message;
                    }
                    // The owner lock is taken before each instance lock, in that order, while each
                    // instance's link record is replaced with data stamped at the reply's receive
                    // time.
                    lock (this.m_owner.LockObject_1)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            DpiParameterInstance instance2 = (DpiParameterInstance)this.m_owner.Parameters[list[i]];
                            lock (instance2.LockObject_2)
                            {
                                instance2.m_Link.SetLastRead_Unlocked_1(instance2.m_Link.GetFullData2(message2.ResponseData[i], message2.ReceiveTimeStamp));
                            }
                        }
                    }
                }
            }
            finally
            {
                // The finally block runs on every exit, including the early returns above, so
                // progress reaches 1.0 and the data-read event fires even when nothing was read.
                taskData.ProgressTask.UpdateCompletion(1.0, string.Empty);
                this.m_owner.FireDataRead(new DataChangingInfo());
                if (!object.ReferenceEquals(callback, null))
                {
                    // The callback receives the same message object that DoRead returns.
                    callback(message);
                }
            }
            return message;
        }
    }
}
