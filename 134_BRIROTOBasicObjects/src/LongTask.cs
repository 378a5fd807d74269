/*
 * LongTaskData runs work that can fail, retrying it until it succeeds or is cancelled, and lets
 * subscribers decide what happens after each failure. Each TryTask overload stores the delegate
 * and its arguments in a new DoTask subclass, and the shared loop in DoTask calls RunTask
 * repeatedly. Each failure goes first to the owning ITask and then to this object's ErrorOccurred
 * handlers. A handler that sets UserWillHandle blocks the worker thread on an AutoResetEvent until
 * UserHandledError is called or the ProgressTask is cancelled. Instances built from a base task
 * share its handler list and wait handle, so one subscription covers nested work.
 */
using System;
using System.Diagnostics;
using System.Threading;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public class LongTaskData
    {
        /// <summary>
        /// A default instance with no owner task; the constructor replaces the null progress task
        /// with a fresh one.
        /// </summary>
        public static LongTaskData GetDefault()
        {
            return new LongTaskData(null, (ITask)null);
        }

        public ProgressTask ProgressTask { get; private set; }

        public ITask OwnerTask { get; private set; }

        //Convenience property as nearly all callers want to use this
        public object UserToken { get { return ProgressTask.UserToken; } }

        /// <summary>
        /// Stays null when the progress task has a parent and no base task is given. In that case
        /// handlers cannot be added and ErrorEncountered returns at once.
        /// </summary>
        private WeakEvent<EventArgs<TaskErrorInfo>> m_errorOccurred;
        /// <summary>
        /// Starts unsignaled. Each Set releases one WaitOne, and the handle is shared with every
        /// instance built from this one as a base task.
        /// </summary>
        private AutoResetEvent m_errorCallbackEvent = new AutoResetEvent(false);

        /// <summary>
        /// Subscribing or unsubscribing is silently ignored when this instance has no handler list.
        /// </summary>
        public event EventHandler<EventArgs<TaskErrorInfo>> ErrorOccurred
        {
            add
            {
                if (m_errorOccurred.IsNotNull())
                    m_errorOccurred.Add(value);
            }
            remove
            {
                if (m_errorOccurred.IsNotNull())
                    m_errorOccurred.Remove(value);
            }
        }

        public LongTaskData(object userToken)
            : this(new ProgressTask(null, userToken), (ITask)null)
        { }

        /// <summary>
        /// Only a top-level progress task, one with no Parent, gets its own handler list and cancel
        /// hook. Instances for child progress tasks get them from a base task through the other
        /// constructor.
        /// </summary>
        public LongTaskData(ProgressTask progressTask, ITask owner)
        {
            OwnerTask = owner;
            if (progressTask.IsNull())
                progressTask = new ProgressTask(null, null);
            ProgressTask = progressTask;
            if (ProgressTask.Parent.IsNull())
            {
                m_errorOccurred = new WeakEvent<EventArgs<TaskErrorInfo>>();
                // Cancelling the progress task sets the wait handle, so a thread blocked in
                // ErrorEncountered is released instead of waiting forever.
                ProgressTask.CancelEvent += ProgressTask_CancelEvent;
            }
        }

        /// <summary>
        /// The chained constructor runs first and may create its own list and cancel hook. The base
        /// task's list and wait handle then replace them, so errors reach the base task's
        /// subscribers. The cancel hook reads the field when it fires, so it releases the shared
        /// handle.
        /// </summary>
        public LongTaskData(ProgressTask progressTask, LongTaskData baseTask)
            : this(progressTask, baseTask.IsNotNull() ? baseTask.OwnerTask : null)
        {
            if (baseTask.IsNotNull())
            {
                m_errorOccurred = baseTask.m_errorOccurred;
                m_errorCallbackEvent = baseTask.m_errorCallbackEvent;
            }
        }

        public void ErrorEncountered(ReplyResponseMessage error)
        {
            if (m_errorOccurred.IsNull())
                return;
            TaskErrorInfo errorInfo = new TaskErrorInfo(error);
            // Reset before raising the event so an earlier Set does not let the wait below pass
            // straight through, while a handler that answers or a cancel during the event still
            // releases it.
            m_errorCallbackEvent.Reset();
            m_errorOccurred.Invoke(this, new EventArgs<TaskErrorInfo>(errorInfo));
            // When no handler claimed the error, the caller continues at once with whatever reply
            // the handlers left.
            if (!errorInfo.UserWillHandle)
                return;
            // Blocks the calling thread with no timeout until UserHandledError is called or the
            // progress task is cancelled.
            m_errorCallbackEvent.WaitOne();
            // A reply marked cancelled stops the whole task, so the retry loop sees Cancel set and
            // makes no more attempts.
            if (error.Reply.IsCanceled)
                ProgressTask.Cancel = true;
        }

        /// <summary>
        /// To be called after a handler set UserWillHandle and filled in its reply. A Set with no
        /// thread waiting is cleared by the Reset in the next ErrorEncountered.
        /// </summary>
        public void UserHandledError()
        {
            m_errorCallbackEvent.Set();
        }

        private void ProgressTask_CancelEvent(object sender, EventArgs<bool> e)
        {
            m_errorCallbackEvent.Set();
        }

        //This method makes repeated calls to the given task until a success or cancel response is returned.
        //Each unsuccessful response fires an error event that allows subcribers to handle the situation.
        public ResponseMessage TryTask(Func<ResponseMessage> task)
        {
            // Each call gets a new runner because the delegate and its arguments live in the
            // runner's fields; a shared runner would mix arguments between concurrent calls. The
            // other overloads follow the same pattern.
            return new DoTaskBasic().TryTask(this, task);
        }

        public ResponseMessage TryTask(Func<MessagePriority, ResponseMessage> task, MessagePriority priority)
        {
            return new DoTaskPriority().TryTask(this, task, priority);
        }

        public ResponseMessage TryTask<TData>(Func<TData, MessagePriority, ResponseMessage> task, TData data, MessagePriority priority)
        {
            return new DoTaskDataPriority<TData>().TryTask(this, task, data, priority);
        }

        public ResponseMessage TryTask<TData1, TData2>(Func<TData1, TData2, MessagePriority, ResponseMessage> task, TData1 data1, TData2 data2, MessagePriority priority)
        {
            return new DoTaskData2Priority<TData1, TData2>().TryTask(this, task, data1, data2, priority);
        }

        /// <summary>
        /// The generic overloads cast the loop's result back to ResponseMessage&lt;TRet&gt;. Both
        /// paths yield that type: the delegate returns it, and the cancel response is built as it.
        /// </summary>
        public ResponseMessage<TRet> TryTask<TRet>(Func<ResponseMessage<TRet>> task)
        {
            return new DoTaskRet<TRet>().TryTask(this, task);
        }

        public ResponseMessage<TRet> TryTask<TRet>(Func<MessagePriority, ResponseMessage<TRet>> task, MessagePriority priority)
        {
            return new DoTaskPriorityRet<TRet>().TryTask(this, task, priority);
        }

        public ResponseMessage<TRet> TryTask<TData, TRet>(Func<TData, ResponseMessage<TRet>> task, TData data)
        {
            return new DoTaskDataRet<TData, TRet>().TryTask(this, task, data);
        }

        public ResponseMessage<TRet> TryTask<TData, TRet>(Func<TData, MessagePriority, ResponseMessage<TRet>> task, TData data, MessagePriority priority)
        {
            return new DoTaskDataPriorityRet<TData, TRet>().TryTask(this, task, data, priority);
        }

        public ResponseMessage<TRet> TryTask<TData1, TData2, TRet>(Func<TData1, TData2, ResponseMessage<TRet>> task, TData1 data1, TData2 data2)
        {
            return new DoTaskData2Ret<TData1, TData2, TRet>().TryTask(this, task, data1, data2);
        }

        public ResponseMessage<TRet> TryTask<TData1, TData2, TRet>(Func<TData1, TData2, MessagePriority, ResponseMessage<TRet>> task, TData1 data1, TData2 data2, MessagePriority priority)
        {
            return new DoTaskData2PriorityRet<TData1, TData2, TRet>().TryTask(this, task, data1, data2, priority);
        }

        /// <summary>
        /// Base of the runners. A subclass stores its delegate and arguments, then calls the
        /// protected TryTask, whose loop reaches them only through RunTask and the response
        /// builders.
        /// </summary>
        private abstract class DoTask
        {
            protected abstract ResponseMessage RunTask();
            protected abstract ResponseMessage GetCanceledResponse();
            protected abstract ResponseMessage GetSuccessResponse();

            protected LongTaskData Owner { get; private set; }

            /// <summary>
            /// Loop trace: check for cancel, run the work, and stop on success or a cancelled
            /// result. Any other result is wrapped in a ReplyResponseMessage and sent to the owner
            /// task and then to local handlers, each of which may change Reply. A RetryResult reply
            /// repeats the attempt, and any other reply becomes the returned result. Example:
            /// attempt one fails and a handler answers with a RetryResult, attempt two succeeds,
            /// and the second response is returned carrying the owner's token.
            /// </summary>
            protected ResponseMessage TryTask(LongTaskData owner)
            {
                // Stored so the response builders in subclasses can read the owner's UserToken.
                Owner = owner;
                ResponseMessage response;
                while (true)
                {
                    // Checked before every attempt, so a cancel made during error handling stops
                    // the loop before the work runs again.
                    if (owner.ProgressTask.Cancel)
                        return GetCanceledResponse();
                    response = RunTask();
                    if (response.ResultInfo.IsSuccess || response.ResultInfo.IsCanceled)
                        break;
                    ReplyResponseMessage errorMessage =
                        new ReplyResponseMessage(owner.UserToken, response.ResultInfo, response.ReceiveTimeStamp);
                    // Checked again after a failed attempt, since the work may have taken long
                    // enough for a cancel to arrive, and a cancelled task should not raise error
                    // events.
                    if (owner.ProgressTask.Cancel)
                        return GetCanceledResponse();
                    if (Owner.OwnerTask.IsNotNull())
                        Owner.OwnerTask.ErrorEncountered(errorMessage);
                    Owner.ErrorEncountered(errorMessage);
                    // A retry reply skips the cancel and result updates below and starts another
                    // attempt.
                    if (errorMessage.Reply is RetryResult)
                        continue;
                    if (errorMessage.Reply.IsCanceled)
                        owner.ProgressTask.Cancel = true;
                    // The handlers' reply replaces the failed result, so the caller sees their
                    // decision rather than the raw error.
                    response.ResultInfo = errorMessage.Reply;
                    break;
                }
                // Every response that leaves the loop carries the owner's token, even when the
                // delegate built it with another.
                response.UserToken = owner.UserToken;
                return response;
            }
        }

        [DebuggerStepThrough]
        private class DoTaskBasic : DoTask
        {
            private Func<ResponseMessage> m_task;

            protected override ResponseMessage RunTask()
            {
                return m_task();
            }
            /// <summary>
            /// The non-generic runners stamp their cancel response with the current UTC time.
            /// </summary>
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            }

            /// <summary>
            /// The fields must be set before the base loop starts, because RunTask reads them on
            /// each attempt.
            /// </summary>
            public ResponseMessage TryTask(LongTaskData owner, Func<ResponseMessage> task)
            {
                m_task = task;
                return TryTask(owner);
            }
        }

        [DebuggerStepThrough]
        private class DoTaskPriority : DoTask
        {
            private Func<MessagePriority, ResponseMessage> m_task;
            private MessagePriority m_priority;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_priority);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            }

            public ResponseMessage TryTask(LongTaskData owner, Func<MessagePriority, ResponseMessage> task, MessagePriority priority)
            {
                m_task = task;
                m_priority = priority;
                return TryTask(owner);
            }
        }

        [DebuggerStepThrough]
        private class DoTaskDataPriority<TData> : DoTask
        {
            private Func<TData,MessagePriority, ResponseMessage> m_task;
            private TData m_data;
            private MessagePriority m_priority;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_data, m_priority);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            }

            public ResponseMessage TryTask(LongTaskData owner, Func<TData, MessagePriority, ResponseMessage> task, TData data, MessagePriority priority)
            {
                m_task = task;
                m_data = data;
                m_priority = priority;
                return TryTask(owner);
            }
        }
        [DebuggerStepThrough]
        private class DoTaskData2<TData1, TData2> : DoTask
        {
            private Func<TData1, TData2, ResponseMessage> m_task;
            private TData1 m_data1;
            private TData2 m_data2;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_data1, m_data2);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            }

            public ResponseMessage TryTask(LongTaskData owner, Func<TData1, TData2, ResponseMessage> task, TData1 data1, TData2 data2)
            {
                m_task = task;
                m_data1 = data1;
                m_data2 = data2;
                return TryTask(owner);
            }
        }
        [DebuggerStepThrough]
        private class DoTaskData2Priority<TData1, TData2> : DoTask
        {
            private Func<TData1, TData2, MessagePriority, ResponseMessage> m_task;
            private TData1 m_data1;
            private TData2 m_data2;
            private MessagePriority m_priority;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_data1, m_data2, m_priority);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage(Owner.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
            }

            public ResponseMessage TryTask(LongTaskData owner, Func<TData1, TData2, MessagePriority, ResponseMessage> task, TData1 data1, TData2 data2, MessagePriority priority)
            {
                m_task = task;
                m_data1 = data1;
                m_data2 = data2;
                m_priority = priority;
                return TryTask(owner);
            }
        }

        [DebuggerStepThrough]
        private class DoTaskRet<TRet> : DoTask
        {
            private Func<ResponseMessage<TRet>> m_task;

            protected override ResponseMessage RunTask()
            {
                return m_task();
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                // The generic runners build a ResponseMessage<TRet>, which the public TryTask
                // needs so its cast succeeds on the cancel path.
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetCanceledResult());
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetSuccessResult());
            }

            public ResponseMessage<TRet> TryTask(LongTaskData owner, Func<ResponseMessage<TRet>> task)
            {
                m_task = task;
                return (ResponseMessage<TRet>)TryTask(owner);
            }
        }

        [DebuggerStepThrough]
        private class DoTaskPriorityRet<TRet> : DoTask
        {
            private Func<MessagePriority, ResponseMessage<TRet>> m_task;
            private MessagePriority m_priority;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_priority);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetCanceledResult());
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetSuccessResult());
            }

            public ResponseMessage<TRet> TryTask(LongTaskData owner, Func<MessagePriority, ResponseMessage<TRet>> task, MessagePriority priority)
            {
                m_task = task;
                m_priority = priority;
                return (ResponseMessage<TRet>)TryTask(owner);
            }
        }

        [DebuggerStepThrough]
        private class DoTaskDataRet<TData, TRet> : DoTask
        {
            private Func<TData, ResponseMessage<TRet>> m_task;
            private TData m_data;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_data);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetCanceledResult());
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetSuccessResult());
            }

            public ResponseMessage<TRet> TryTask(LongTaskData owner, Func<TData, ResponseMessage<TRet>> task, TData data)
            {
                m_task = task;
                m_data = data;
                return (ResponseMessage<TRet>)TryTask(owner);
            }
        }

        [DebuggerStepThrough]
        private class DoTaskDataPriorityRet<TData, TRet> : DoTask
        {
            private Func<TData, MessagePriority, ResponseMessage<TRet>> m_task;
            private TData m_data;
            private MessagePriority m_priority;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_data, m_priority);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetCanceledResult());
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetSuccessResult());
            }

            public ResponseMessage<TRet> TryTask(LongTaskData owner, Func<TData, MessagePriority, ResponseMessage<TRet>> task, TData data, MessagePriority priority)
            {
                m_task = task;
                m_data = data;
                m_priority = priority;
                return (ResponseMessage<TRet>)TryTask(owner);
            }
        }
        [DebuggerStepThrough]
        private class DoTaskData2Ret<TData1, TData2, TRet> : DoTask
        {
            private Func<TData1, TData2, ResponseMessage<TRet>> m_task;
            private TData1 m_data1;
            private TData2 m_data2;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_data1, m_data2);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetCanceledResult());
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetSuccessResult());
            }

            public ResponseMessage<TRet> TryTask(LongTaskData owner, Func<TData1, TData2, ResponseMessage<TRet>> task, TData1 data1, TData2 data2)
            {
                m_task = task;
                m_data1 = data1;
                m_data2 = data2;
                return (ResponseMessage<TRet>)TryTask(owner);
            }
        }
        [DebuggerStepThrough]
        private class DoTaskData2PriorityRet<TData1, TData2, TRet> : DoTask
        {
            private Func<TData1, TData2, MessagePriority, ResponseMessage<TRet>> m_task;
            private TData1 m_data1;
            private TData2 m_data2;
            private MessagePriority m_priority;

            protected override ResponseMessage RunTask()
            {
                return m_task(m_data1, m_data2, m_priority);
            }
            protected override ResponseMessage GetCanceledResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetCanceledResult());
            }
            protected override ResponseMessage GetSuccessResponse()
            {
                return new ResponseMessage<TRet>(Owner.UserToken, ResultInfo.GetSuccessResult());
            }

            public ResponseMessage<TRet> TryTask(LongTaskData owner, Func<TData1, TData2, MessagePriority, ResponseMessage<TRet>> task, TData1 data1, TData2 data2, MessagePriority priority)
            {
                m_task = task;
                m_data1 = data1;
                m_data2 = data2;
                m_priority = priority;
                return (ResponseMessage<TRet>)TryTask(owner);
            }
        }
    }

    /// <summary>
    /// Event data for a task's life cycle. With the four-argument constructor exactly one of
    /// IsStarting and IsEnding is true.
    /// </summary>
    public class TaskEventArgs : EventArgs
    {
        public bool IsStarting { get; private set; }
        public bool IsEnding { get; private set; }
        public LongTaskData TaskData { get; private set; }
        public ResponseMessage EndingResponse { get; private set; }
        public ITask Owner { get; private set; }
        
        public TaskEventArgs(ITask owner, bool isStarting, LongTaskData taskData, ResponseMessage response)
        {
            Owner = owner;
            IsStarting = isStarting;
            IsEnding = !isStarting;
            TaskData = taskData;
            EndingResponse = response;
        }

        /// <summary>
        /// Both flags are false and there is no response, for a notification that is neither a
        /// start nor an end.
        /// </summary>
        public TaskEventArgs(ITask owner, LongTaskData taskData)
        {
            Owner = owner;
            IsStarting = false;
            IsEnding = false;
            TaskData = taskData;
            EndingResponse = null;
        }
    }

    /// <summary>
    /// A retry-or-abort decision: the parameterless constructor means retry, and the other means
    /// abort with the given result. The two flags are always opposite.
    /// </summary>
    public class RetryAbortEventArgs : EventArgs
    {
        public bool Retry { get; private set; }
        public bool Abort { get; private set; }
        public ResultInfo AbortResult { get; private set; }

        public RetryAbortEventArgs()
        {
            Retry = true;
            Abort = false;
        }
        
        public RetryAbortEventArgs(ResultInfo result)
        {
            Retry = false;
            Abort = true;
            AbortResult = result;
        }

    }

    /// <summary>
    /// Passed to ErrorOccurred handlers, which read the failed reply and can claim the error.
    /// </summary>
    public class TaskErrorInfo
    {
        public ReplyResponseMessage ErrorReply { get; private set; }
        /// <summary>
        /// A handler sets this to make ErrorEncountered wait until UserHandledError is called or
        /// the task is cancelled.
        /// </summary>
        public bool UserWillHandle { get; set; }
        public bool AllowIgnoreError { get; set; }

        public TaskErrorInfo(ReplyResponseMessage errorReply)
        {
            ErrorReply = errorReply;
        }
    }
}
