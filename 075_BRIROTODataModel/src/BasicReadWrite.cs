/*
 * Provides an abstract base for a typed value that is read and written through a DataManager while
 * keeping a cached copy in LastRead. Every read or write first asks the DataManager, exposed as
 * EventSource, whether work is possible. Yes goes to the subclass's AsyncRead or AsyncWrite.
 * WithLastData serves the read from LastRead, or stores the write into it, without calling out.
 * Any other answer reports the refusal. The synchronous methods wrap the async calls with a token
 * holding a wait handle and block until SyncHandler receives the matching response. ReadHandled
 * and WriteHandled update the cache on success, then route through OnReadDone or OnWriteDone to
 * raise the DataManager event and queue the callback.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using log4net;
using BRIROTO.BasicObjects;
using ElnoVan;
namespace BRIROTO.DataModel
{
    public abstract class BasicReadWrite<TData> : IReadableValue<TData>, IChangingValue<TData>, IReadableValue, IChangingValue, IWritableValue<TData>, IUpdateValue
    {
        public BasicReadWrite(DataManager dataManager)
        {
            this.m_dataManager = dataManager;
            // Before any real read the cache holds default(TData) stamped DateTime.MinValue. A
            // WithLastData read at that point returns default(TData) restamped to the current
            // time.
            m_lastRead = new KindredData<TData>(DateTime.MinValue, default(TData));
        }


        public abstract ResultInfo TryParse(string strData, out KindredData<TData> data);
        public abstract ValidateResponse<TData> Validate(TData data);

        protected abstract void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
        protected abstract void AsyncWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback);

        /// <summary>
        ///   Tries to convert data (and any other needed info, such as dates and units) into KindredData.
        /// </summary>
        /// <param name = "data">The control (or whatever) to get the data from</param>
        /// <returns>The converted data</returns>
        protected abstract KindredData<TData> GetFullData(TData data, DateTime timeStamp);

        public virtual KindredData<TData> LastRead
        {
            [DebuggerStepThrough]
            get
            {
                return m_lastRead;
            }
            [DebuggerStepThrough]
            protected set
            {
                // Uses the same LockObject as InternalRead, so a restamp-and-store there cannot
                // interleave with a set from ReadHandled or WriteHandled. The getter takes no
                // lock.
                lock (LockObject)
                {
                    m_lastRead = value;
                }
            }
        }

        /// <summary>
        /// Adapts the non-generic interface call by wrapping the untyped callback in a typed
        /// Response. A null callback stays null, so OnReadDone skips the callback step.
        /// </summary>
        void IReadableValue.BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            BeginRead(priority, userToken,
                callback == null
                    ? null
                    : new Response<KindredData<TData>>(response => callback(response)));
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        KindredData IChangingValue.LastRead
        {
            [DebuggerStepThrough]
            get
            {
                return LastRead;
            }
        }

        public IEventSource EventSource
        {
            [DebuggerStepThrough]
            get
            {
                return m_dataManager;
            }
        }

        /// <summary>
        /// Raises the DataManager read event for every outcome, including refusals and failures,
        /// before handing the callback to ThreadInvoker.BeginInvoke with the response.
        /// </summary>
        protected virtual void OnReadDone(ResponseMessage<KindredData<TData>> readResponse, Response<KindredData<TData>> callback, DataChangingInfo readData)
        {
            m_dataManager.FireDataRead(readData);

            if (!ReferenceEquals(callback, null))
            {
                ThreadInvoker.BeginInvoke(callback, readResponse);
            }
        }
        /// <summary>
        /// Unlike OnReadDone, the DataManager event is raised only when the write succeeded. Failed
        /// writes reach only the callback.
        /// </summary>
        protected virtual void OnWriteDone(ResponseMessage<KindredData<TData>> writeResponse, Response<KindredData<TData>> callback, DataChangingInfo readData)
        {
            if (writeResponse.ResultInfo.IsSuccess)
            {
                m_dataManager.FireDataRead(readData);

            }

            if (!ReferenceEquals(callback, null))
            {
                ThreadInvoker.BeginInvoke(callback, writeResponse);
            }
        }

        /// <summary>
        /// Passes a fresh token as the userToken so SyncHandler can find the wait handle. This
        /// blocks with no timeout until the subclass completes AsyncRead by invoking the callback
        /// with a response carrying that same token.
        /// </summary>
        private ResponseMessage<KindredData<TData>> SyncRead(MessagePriority priority)
        {
            var token = new BasicReadWriteToken<TData>();
            AsyncRead(priority, token, SyncHandler);
            token.MRE.WaitOne();
            return token.Response;
        }

        private ResponseMessage<KindredData<TData>> SyncWrite(TData data, MessagePriority priority)
        {
            var token = new BasicReadWriteToken<TData>();
            AsyncWrite(data, priority, token, SyncHandler);
            token.MRE.WaitOne();
            return token.Response;
        }

        /// <summary>
        /// Shared completion handler for SyncRead and SyncWrite. A response whose UserToken is not
        /// a BasicReadWriteToken is ignored, and the waiting thread is then not released.
        /// </summary>
        private void SyncHandler(ResponseMessage<KindredData<TData>> response)
        {
            var token = response.UserToken as BasicReadWriteToken<TData>;
            if (token.IsNull())
            {
                return;
            }

            token.Response = response;
            token.MRE.Set();
        }

        public virtual CanWorkResult CanRead()
        {
            return EventSource.CanRead();
        }

        public virtual CanWorkResult CanWrite()
        {
            return EventSource.CanWrite();
        }

        /// <summary>
        ///   Starts a read; the callback receives the response.
        /// </summary>
        /// <param name = "priority"></param>
        /// <param name = "userToken"></param>
        /// <param name = "callback"></param>
        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            // Three-way dispatch on the capability check: Yes performs a real async read,
            // WithLastData answers from the cache, and anything else reports the CanWorkResult as
            // the failure.
            CanWorkResult canRead = CanRead();
            if (canRead.CanWork == CanWork.Yes)
            {
                AsyncRead(priority, userToken, callback);
            } 
            else if (canRead.CanWork == CanWork.WithLastData)
            {
                // The returned response is discarded here because InternalRead already delivers it
                // to the callback through OnReadDone.
                InternalRead(userToken, callback);
            }
            else
            {
                // A refused read carries no data, and the event still fires with a null datum
                // value and the refusal result.
                OnReadDone(new ResponseMessage<KindredData<TData>>(userToken, canRead),
                           callback,
                           new DataChangingInfo(new DataChangingDatum(null, this, canRead)));
            }
        }
        /// <summary>
        /// Restamps the cached value with the current UTC time and stores it back, all under
        /// LockObject. Later LastRead readers therefore see the same restamped value that this call
        /// returns.
        /// </summary>
        protected virtual KindredData<TData> InternalRead(DateTime utcTimeStamp)
        {
            lock (LockObject)
            {
                var readChange = LastRead;
                readChange = readChange.ChangeTime(DateTime.UtcNow); // set it to "now".
                LastRead = readChange;
                return readChange;
            }
        }

        private ResponseMessage<KindredData<TData>> InternalRead(object userToken, Response<KindredData<TData>> callback)
        {
            // Serves a WithLastData read. It builds a success response whose timestamp is the
            // restamped time and reports it as a normal completed read.
            var readChange = InternalRead(DateTime.UtcNow);

            // got the goods - can't cancel now...
            var response = new ResponseMessage<KindredData<TData>>(userToken,
                                                                   ResultInfo.GetSuccessResult(),
                                                                   readChange,
                                                                   readChange.UtcTimeStamp);

            OnReadDone(response, callback, new DataChangingInfo(new DataChangingDatum(readChange, this, ResultInfo.GetSuccessResult())));
            return response;
        }

        /// <summary>
        /// Completion path for subclass async reads. Only successful data replaces the cache, so a
        /// failed read leaves the previous LastRead intact but is still reported with its
        /// ResultInfo.
        /// </summary>
        protected void ReadHandled(ResponseMessage<KindredData<TData>> newValue, Response<KindredData<TData>> callback)
        {
            if (newValue.ResultInfo.IsSuccess)
            {
                LastRead = newValue.ResponseData;
            }
            OnReadDone(newValue, callback, new DataChangingInfo(new DataChangingDatum(newValue.ResponseData, this, newValue.ResultInfo)));
        }

        /// <summary>
        ///   Reads synchronously (Waits for a response).
        /// </summary>
        public ResponseMessage<KindredData<TData>> SynchronousRead(MessagePriority priority)
        {
            CanWorkResult canRead = CanRead();
            var response = new ResponseMessage<KindredData<TData>>(canRead);
            if (canRead.CanWork == CanWork.Yes)
            {
                // Blocks the calling thread until the subclass invokes the callback with this
                // call's token.
                response = SyncRead(priority); // will block until it gets response
            }
            else if (canRead.CanWork == CanWork.WithLastData)
            {
                response = InternalRead(null, null);
            }
            else
            {
                // With no callback to notify, the refusal is still published through the
                // DataManager event and returned directly.
                response = new ResponseMessage<KindredData<TData>>(null, canRead);

                OnReadDone(response, null, new DataChangingInfo(new DataChangingDatum(null, this, canRead)));

            }

            return response;
        }

        public void BeginWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            // Validation runs before the capability check, so invalid data fails without
            // consulting the DataManager.
            TData validatedData;
            var testWrite = TestWrite(data, out validatedData);
            if (!testWrite.IsSuccess)
            {
                OnWriteDone(new ResponseMessage<KindredData<TData>>(userToken, testWrite), callback, null);
                return;
            }

            // Stamped with the current UTC time; this is used only on the WithLastData path, where
            // it becomes the new cached value.
            KindredData<TData> forCache = GetFullData(validatedData, DateTime.UtcNow);

            if (testWrite.CanWork == CanWork.Yes)
            {
                // Sends validatedData rather than the caller's data, so any normalisation done by
                // Validate reaches the subclass.
                AsyncWrite(validatedData, priority, userToken, callback);
                return;
            }

            if (testWrite.CanWork == CanWork.WithLastData)
            {
                InternalWrite(forCache, userToken, callback);
                return;
            }
        }

        /// <summary>
        /// Turns a validation failure into a CanWorkResult carrying the validation error message.
        /// Only when validation succeeds is CanWrite consulted. validatedData is assigned either
        /// way.
        /// </summary>
        private CanWorkResult TestWrite(TData data, out TData validatedData)
        {
            ValidateResponse<TData> valResponse = Validate(data);
            validatedData = valResponse.ResponseData;
            CanWorkResult canWrite;
            if (!valResponse.ResultInfo.IsSuccess)
            {
                canWrite = new CanWorkResult(valResponse.ResultInfo.ErrorMessage);
            }
            else
            {
                canWrite = CanWrite();
            }
            return canWrite;
        }

        /// <summary>
        /// Handles WithLastData writes by putting the value straight into the cache and reporting
        /// success without any external call. The true argument marks the event datum as coming
        /// from a write.
        /// </summary>
        private ResponseMessage<KindredData<TData>> InternalWrite(KindredData<TData> data, object userToken, Response<KindredData<TData>> callback)
        {

            LastRead = data;

            // got the goods - can't cancel now...
            var response = new ResponseMessage<KindredData<TData>>(userToken,
                                                                   ResultInfo.GetSuccessResult(),
                                                                   data,
                                                                   data.UtcTimeStamp);

            OnWriteDone(response, callback, new DataChangingInfo(new DataChangingDatum(data, this, true, ResultInfo.GetSuccessResult())));
            
            return response;
        }

        /// <summary>
        /// Completion path for subclass async writes: success replaces the cache, and the response
        /// is reported as a write whatever its result.
        /// </summary>
        protected void WriteHandled(ResponseMessage<KindredData<TData>> newValue, Response<KindredData<TData>> callback)
        {
            if (newValue.ResultInfo.IsSuccess)
            {
                LastRead = newValue.ResponseData;
            }
            OnWriteDone(newValue, callback,
                            new DataChangingInfo(new DataChangingDatum(newValue.ResponseData, this, true, newValue.ResultInfo)));
        }

        /// <summary>
        /// Writes a value synchronously and blocks processing until the response returns.
        /// </summary>
        public ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, MessagePriority priority)
        {
            TData validatedData;
            // Uses the same validation-then-capability sequence as BeginWrite but returns the
            // response instead of using a callback.
            CanWorkResult testWrite = TestWrite(data, out validatedData);

            var response = new ResponseMessage<KindredData<TData>>(testWrite);

            if (!testWrite.IsSuccess)
            {
                OnWriteDone(response, null, new DataChangingInfo(new DataChangingDatum(response.ResponseData, this, true, response.ResultInfo)));
                return response;
            }

            KindredData<TData> forCache = GetFullData(validatedData, DateTime.UtcNow);

            if (testWrite.CanWork == CanWork.Yes)
            {
                // Blocks until the subclass completes AsyncWrite with this call's token.
                response = SyncWrite(validatedData, priority);
            }
            else if (testWrite.CanWork == CanWork.WithLastData)
            {
                response = InternalWrite(forCache, null, null);
            }

            return response;
        }

        /// <summary>
        /// Public so outside code can take the same lock that guards updates to the cached
        /// LastRead.
        /// </summary>
        public readonly object LockObject = new object();

        private KindredData<TData> m_lastRead;
        private DataManager m_dataManager;
    }
}
