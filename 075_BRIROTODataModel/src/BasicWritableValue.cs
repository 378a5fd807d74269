/*
 * Writes a value through a DataManager after checking it twice: first with the subclass's
 * Validate, then with CanWrite. Only data that passes both is time-stamped by GetFullData and
 * recorded as LastWritten before it is sent. An Asynchronous answer hands the validated data to
 * AsyncWrite, whose completion comes back through WriteHandled. A Synchronous answer completes at
 * once with a success response carrying the recorded value. SynchronousWrite blocks on a
 * BasicReadWriteToken until SyncHandler receives the response. Completion only queues the callback
 * on ThreadInvoker and raises no manager event.
 */
using System;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel
{
    public abstract class BasicWritableValue<TData> : IWritableValue<TData>
    {
        private KindredData<TData> m_lastWritten;
        private DataManager m_dataManager;

        public abstract ResultInfo TryParse(string strData, out KindredData<TData> data);

        public BasicWritableValue(DataManager dataManager)
        {
            m_dataManager = dataManager;
            // Placeholder with DateTime.MinValue and default data, so there is a LastWritten to
            // resend even before any write.
            m_lastWritten = new KindredData<TData>(DateTime.MinValue, default(TData));
        }
        
        public readonly object LockObject = new object();

        public virtual KindredData<TData> LastWritten
        {
            get { return m_lastWritten; }
            set { lock (LockObject) { m_lastWritten = value; } }
        }

        /// <summary>
        /// Resends the recorded value: the default(TData) argument is replaced inside
        /// SelfBeginWrite because useLastWritten is true, and the untyped callback is wrapped or
        /// left null.
        /// </summary>
        public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
        {
            Response<KindredData<TData>> tempCallback;

            tempCallback = 
                callback == null ?
                null :
                new Response<KindredData<TData>>(response => callback(response));

            SelfBeginWrite(default(TData), true, priority, userToken, tempCallback);
        }

        public IEventSource EventSource
        {
            get { return m_dataManager; }
        }

        public abstract ValidateResponse<TData> Validate(TData data);

        /// <summary>
        /// Only queues the callback; a null callback means the result is dropped here.
        /// </summary>
        protected virtual void OnWriteDone(ResponseMessage<KindredData<TData>> writeResponse, Response<KindredData<TData>> callback)
        {
            if (!ReferenceEquals(callback, null))
                ThreadInvoker.BeginInvoke(callback, writeResponse);
        }

        /// <summary>
        /// Same blocking pattern as reads: the token is the user token, and WaitOne returns once
        /// SyncHandler stores the response and sets MRE.
        /// </summary>
        private ResponseMessage<KindredData<TData>> SyncWrite(TData data, MessagePriority priority)
        {
            BasicReadWriteToken<TData> token = new BasicReadWriteToken<TData>();
            AsyncWrite(data, priority, token, SyncHandler);
            token.MRE.WaitOne();

            return token.Response;
        }

        private void SyncHandler(ResponseMessage<KindredData<TData>> response)
        {
            BasicReadWriteToken<TData> token = response.UserToken as BasicReadWriteToken<TData>;
            if (token.IsNull())
                return;

            token.Response = response;
            token.MRE.Set();
        }

        public virtual CanWorkResult CanWrite()
        {
            return EventSource.CanWrite();
        }

        public void BeginWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            SelfBeginWrite(data, false, priority, userToken, callback);
        }

        /// <summary>
        /// The lock covers fetching LastWritten, validating and recording the new value, so two
        /// writes cannot interleave between checking and recording; the actual send happens after
        /// the lock is released.
        /// </summary>
        private void SelfBeginWrite(TData data, Boolean useLastWritten, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            TData validatedData;
            CanWorkResult canWork;
            KindredData<TData> fullData;

            lock (LockObject)
            {
                if (useLastWritten)
                    data = (TData)LastWritten;
                
                // On a validation or CanWrite failure, the callback gets the failure and
                // LastWritten stays unchanged.
                canWork = TestWrite(data, out validatedData);
                if (!canWork.IsSuccess)
                {
                    OnWriteDone(new ResponseMessage<KindredData<TData>>(userToken, canWork), callback);
                    return;
                }
                
                // LastWritten is set before sending, so it holds the requested value even if an
                // asynchronous write later fails; WriteHandled does not touch it.
                fullData = GetFullData(validatedData, DateTime.UtcNow);
                LastWritten = fullData;
            }

            // AsyncWrite receives the validated raw data, not the stamped fullData, while the
            // Synchronous path returns fullData directly.
            if (canWork.CanWork == CanWork.Asynchronous)
                AsyncWrite(validatedData, priority, userToken, callback);
            else if (canWork.CanWork == CanWork.Synchronous)
                InternalWrite(fullData, userToken, callback);
        }

        /// <summary>
        /// Validate may return changed data, so callers use validatedData from its response;
        /// CanWrite is consulted only when validation succeeds, and a validation error becomes a
        /// CanWorkResult built from its message.
        /// </summary>
        private CanWorkResult TestWrite(TData data, out TData validatedData)
        {
            ValidateResponse<TData> validateResponse = Validate(data);
            validatedData = validateResponse.ResponseData;

            CanWorkResult canWork;
            if (!validateResponse.ResultInfo.IsSuccess)
                canWork = new CanWorkResult(validateResponse.ResultInfo.ErrorMessage);
            else
                canWork = CanWrite();

            return canWork;
        }

        /// <summary>
        /// Builds a success response from the already stamped value, timestamp included, and
        /// reports it.
        /// </summary>
        private ResponseMessage<KindredData<TData>> InternalWrite(KindredData<TData> data, object userToken, Response<KindredData<TData>> callback)
        {
            ResponseMessage<KindredData<TData>> newValue = 
                new ResponseMessage<KindredData<TData>>(userToken, ResultInfo.GetSuccessResult(), data, data.UtcTimeStamp);

            OnWriteDone(newValue, callback);

            return newValue;
        }

        protected abstract void AsyncWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
        
        /// <summary>
        /// Subclasses call this when an AsyncWrite completes, to pass the response to the callback.
        /// </summary>
        protected void WriteHandled(ResponseMessage<KindredData<TData>> newValue, Response<KindredData<TData>> callback)
        {
            OnWriteDone(newValue, callback);
        }

        protected abstract KindredData<TData> GetFullData(TData data, DateTime timeStamp);

        /// <summary>
        /// Runs the same checks as SelfBeginWrite but outside LockObject; a failure is reported
        /// with no callback and returned as a response built from the CanWorkResult alone.
        /// </summary>
        public ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, MessagePriority priority)
        {
            TData validatedData;
            CanWorkResult canWork = TestWrite(data, out validatedData);
            ResponseMessage<KindredData<TData>> rValue = new ResponseMessage<KindredData<TData>>(canWork);

            if (!canWork.IsSuccess)
            {
                OnWriteDone(rValue, null);
                return rValue;
            }

            KindredData<TData> fullData = GetFullData(validatedData, DateTime.UtcNow);
            LastWritten = fullData;
            if (canWork.CanWork == CanWork.Asynchronous)
                rValue = SyncWrite(validatedData, priority);
            else if (canWork.CanWork == CanWork.Synchronous)
                rValue = InternalWrite(fullData, null, null);

            return rValue;
        }
    }
}
