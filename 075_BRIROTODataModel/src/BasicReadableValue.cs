/*
 * Reads a value through a DataManager, and the CanWork answer from CanRead decides how each read
 * is done. It can go to the subclass's AsyncRead, refresh the cached LastRead in memory, or fail
 * at once with that answer. Every route ends in OnReadDone, which raises the manager's data-read
 * event and queues any callback on ThreadInvoker. Asynchronous results are meant to come back
 * through ReadHandled, which stores successful data before reporting. SynchronousRead reuses
 * AsyncRead by blocking on a ManualResetEvent until SyncHandler receives the response carrying its
 * token.
 */
using System;
using BRIROTO.BasicObjects;
using System.Threading;
using ElnoVan;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Passed as the user token of a blocking call; the handler stores Response before setting MRE,
    /// so the waiting thread finds the response filled in once WaitOne returns.
    /// </summary>
    internal class BasicReadWriteToken<TData>
    {
        public ResponseMessage<KindredData<TData>> Response;
        public ManualResetEvent MRE = new ManualResetEvent(false);
    }

    public abstract class BasicReadableValue<TData> : IReadableValue<TData>
    {
        private KindredData<TData> m_lastRead;
        private DataManager m_dataManager;

        public readonly object LockObject = new object();

        public BasicReadableValue(DataManager dataManager)
        {
            m_dataManager = dataManager;
            // Placeholder with DateTime.MinValue and default data, so a Synchronous read before
            // any real data still returns a value, re-stamped with the current time.
            m_lastRead = new KindredData<TData>(DateTime.MinValue, default(TData));
        }

        public virtual KindredData<TData> LastRead
        {
            get { return m_lastRead; }
            // Only the setter locks; InternalRead takes the same LockObject around its own
            // read-modify-write and assigns LastRead inside it, which works because Monitor locks
            // are re-entrant on one thread.
            set { lock (LockObject) { m_lastRead = value; } }
        }

        public IEventSource EventSource
        {
            get { return m_dataManager; }
        }

        /// <summary>
        /// Non-generic interface entry: wraps the untyped callback in a typed one, or passes null
        /// so no callback is queued.
        /// </summary>
        void IReadableValue.BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            BeginRead(priority, userToken,
                      callback == null ?
                      null :
                      new Response<KindredData<TData>>(response => callback(response)));
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        KindredData IChangingValue.LastRead
        {
            get { return LastRead; }
        }

        public virtual CanWorkResult CanRead()
        {
            return EventSource.CanRead();
        }

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            CanWorkResult canWork = CanRead();
            // A result that is neither Asynchronous nor Synchronous is reported as a failed read
            // carrying the CanWorkResult itself, with no data.
            if (canWork.CanWork == CanWork.Asynchronous)
                AsyncRead(priority, userToken, callback);
            else if (canWork.CanWork == CanWork.Synchronous)
                InternalRead(userToken, callback);
            else
                OnReadDone(
                    new ResponseMessage<KindredData<TData>>(userToken, canWork),
                    callback,
                    new DataChangingInfo(
                        new DataChangingDatum(null, this, canWork)));
        }

        protected abstract void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
        protected abstract KindredData<TData> GetFullData(TData data, DateTime timeStamp);

        /// <summary>
        /// The data-read event fires on the calling thread before the callback is only queued, so
        /// event handlers run first.
        /// </summary>
        protected virtual void OnReadDone(ResponseMessage<KindredData<TData>> readResponse, Response<KindredData<TData>> callback,
            DataChangingInfo readData)
        {
            m_dataManager.FireDataRead(readData);
            if (!ReferenceEquals(callback, null))
                ThreadInvoker.BeginInvoke(callback, readResponse);
        }

        /// <summary>
        /// Synchronous path: there is no source to query, so the cached value gets the current UTC
        /// time and is stored back under the lock.
        /// </summary>
        protected virtual KindredData<TData> InternalRead(DateTime utcTimeStamp)
        {
            KindredData<TData> data;

            lock (LockObject)
            {
                data = LastRead;
                data = data.ChangeTime(DateTime.UtcNow);
                LastRead = data;
            }

            return data;
        }

        /// <summary>
        /// Wraps the re-stamped value in a success response whose timestamp equals the value's own.
        /// </summary>
        private ResponseMessage<KindredData<TData>> InternalRead(object userToken, Response<KindredData<TData>> callback)
        {
            KindredData<TData> newValue = InternalRead(DateTime.UtcNow);

            ResponseMessage<KindredData<TData>> rValue = new ResponseMessage<KindredData<TData>>(userToken, ResultInfo.GetSuccessResult(), newValue, newValue.UtcTimeStamp);

            OnReadDone(rValue, callback, new DataChangingInfo(
                new DataChangingDatum(newValue, this, ResultInfo.GetSuccessResult())));

            return rValue;
        }

        /// <summary>
        /// Subclasses call this when an AsyncRead completes; a failed result leaves LastRead as it
        /// was but is still passed to the event and callback.
        /// </summary>
        protected void ReadHandled(ResponseMessage<KindredData<TData>> newValue, Response<KindredData<TData>> callback)
        {
            if (newValue.ResultInfo.IsSuccess)
                LastRead = newValue.ResponseData;

            OnReadDone(newValue, callback, new DataChangingInfo(
                new DataChangingDatum(newValue.ResponseData, this, newValue.ResultInfo)));
        }

        /// <summary>
        /// Uses the same three-way choice as BeginRead but returns the response instead of passing
        /// it to a callback; the failure branch has no user token.
        /// </summary>
        public ResponseMessage<KindredData<TData>> SynchronousRead(MessagePriority priority)
        {
            CanWorkResult canWork = CanRead();
            ResponseMessage<KindredData<TData>> rValue = new
                ResponseMessage<KindredData<TData>>(canWork);
            if (canWork.CanWork == CanWork.Asynchronous)
                rValue = SyncRead(priority);
            else if (canWork.CanWork == CanWork.Synchronous)
                rValue = InternalRead(null, null);
            else
            {
                rValue = new
                    ResponseMessage<KindredData<TData>>(null, canWork);
                OnReadDone(
                    rValue,
                    null,
                    new DataChangingInfo(
                        new DataChangingDatum(null, this, canWork)));
            }

            return rValue;
        }

        /// <summary>
        /// WaitOne has no timeout, so this returns only after the subclass delivers a response for
        /// this token through SyncHandler.
        /// </summary>
        private ResponseMessage<KindredData<TData>> SyncRead(MessagePriority priority)
        {
            BasicReadWriteToken<TData> token = new BasicReadWriteToken<TData>();
            AsyncRead(priority, token, SyncHandler);
            token.MRE.WaitOne();

            return token.Response;
        }

        private void SyncHandler(ResponseMessage<KindredData<TData>> response)
        {
            // A response whose token is not a BasicReadWriteToken belongs to no blocked caller and
            // is ignored.
            BasicReadWriteToken<TData> token = response.UserToken as BasicReadWriteToken<TData>;
            if (token.IsNull())
                return;

            token.Response = response;
            token.MRE.Set();
        }
    }
}
