using System;
using System.Diagnostics;

using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// The IChangingValue that retrieves (and saves) information from the instrument.
    /// </summary>
    public abstract class ReadableValue2<TData, TExtraData> : 
        IReadableValue<TData> where TExtraData : class
    {
        /// <summary>
        /// The most recently read data.
        /// </summary>
        volatile KindredData<TData> m_lastRead;

        /// <summary>
        /// The DataManager that this was created in for events.
        /// </summary>
        DataManager m_dataManager;

        /// <summary>
        /// Subclass needs implement this.  If calling with only the time stamp doesn't determine everything,
        /// then you need to provide the additional capability to return that information. 
        /// </summary>
        /// <param name="data">The data read.</param>
        /// <param name="timeStamp">The time the data was read.</param>
        protected abstract KindredData<TData> GetFullData(TData data, DateTime timeStamp);

        /// <summary>
        /// Returns the extra data used for a read when none is given.  It allows the location of the read to
        /// be known.
        /// </summary>
        /// <param name="userToken">The token given with the read.</param>
        protected abstract TExtraData GetDefaultExtraData(object userToken);


        /// <summary>
        /// Called when reading data asynchronously.  The callback receives the response.
        /// </summary>
        protected abstract void AsyncRead(TExtraData extraData, MessagePriority priority, object userToken, Response<KindredData<TData>> callback);

        public ReadableValue2(DataManager dataManager)
        {
            m_dataManager = dataManager;
            // Starts with a MinValue time stamp and the default value, so LastRead is never null
            // before the first read.
            m_lastRead = new KindredData<TData>(DateTime.MinValue, default(TData));
        }
        
        #region IChangingData<TData> Members

        /// <summary>
        /// The data this holds from the last time the driver read the information.
        /// </summary>
        public virtual KindredData<TData> LastRead
        {
            [DebuggerStepThrough]
            get 
            {
                return m_lastRead; 
            }
            [DebuggerStepThrough]
            set
            {
                lock (this)
                {
                    m_lastRead = value;
                }
            }
        }

        /// <summary>
        /// The event source that this data exists in.
        /// </summary>
        public IEventSource EventSource { [DebuggerStepThrough] get { return m_dataManager; } }
        
        void IReadableValue.BeginRead(MessagePriority priority,
            object userToken, Response callback)
        {
            // Adapts the untyped callback to the typed one. A null callback stays null so
            // OnReadDone can skip it.
            BeginRead(priority, userToken, (callback == null) ? null :
                delegate(ResponseMessage<KindredData<TData>> response)
                {
                    callback(response);
                });
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        /// <summary>
        /// The data this holds from the last time the driver read the information.
        /// </summary>
        KindredData IChangingValue.LastRead { [DebuggerStepThrough] get { return LastRead; } }

        #endregion ILChangingValue<TData> Members
        
        #region IReadableValue<TData> Members

        public virtual CanWorkResult CanRead()
        {
            return CanRead(default(TExtraData));
        }

        protected virtual CanWorkResult CanRead(TExtraData extraData)
        {
            return EventSource.CanRead();
        }

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            BeginRead(GetDefaultExtraData(userToken), priority, userToken, callback);
        }

        protected void BeginRead(TExtraData extraData, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            // The CanWork value picks the path: asynchronous reads go to AsyncRead, synchronous
            // ones are served from InternalRead, and any other value reports the refusal through
            // OnReadDone on another thread.
            CanWorkResult canRead = CanRead(extraData);
            if (canRead.CanWork == CanWork.AsynchronousOnly)
            {
                AsyncRead(extraData, priority, userToken, callback);
            }
            else if (canRead.CanWork == CanWork.SynchronousOnly)
            {
                InternalRead(extraData, userToken, callback);
            }
            else
            {
                ThreadInvoker.BeginInvoke(
                    new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnReadDone),
                    new ResponseMessage<KindredData<TData>>(userToken, canRead),
                    callback, new DataChangingInfo(new DataChangingDatum(null, this, canRead)));
            }
        }

        /// <summary>
        /// Handles what happens when a read is complete.  I am exposing this so that TranslatorTypeA can access
        /// these for the general command responses.
        /// </summary>
        /// <param name="readResponse">The response of the read.</param>
        /// <param name="callback">The handler to receive the response.</param>
        /// <param name="readData">The information passed to the data read event.</param>
        protected virtual void OnReadDone(ResponseMessage<KindredData<TData>> readResponse, 
            Response<KindredData<TData>> callback, DataChangingInfo readData)
        {
            // The DataRead event is raised before the caller's callback, so event subscribers see
            // the result first.
            m_dataManager.FireDataRead(readData);
            if (!ReferenceEquals(callback, null))
                callback(readResponse);
        }

        protected virtual KindredData<TData> InternalRead(TExtraData extraData)
        {
            return LastRead;
        }

        /// <summary>
        /// Reads, stamps with the current UTC time and stores under the same lock, so two
        /// concurrent reads cannot leave LastRead holding the older stamp. The result is returned
        /// at once while listeners are told on another thread.
        /// </summary>
        ResponseMessage<KindredData<TData>> InternalRead(TExtraData extraData, object userToken, Response<KindredData<TData>> callback)
        {
            KindredData<TData> newData;
            ResponseMessage<KindredData<TData>> resultMessage;
            
            // Only one extra read at a time
            lock (this)
            {
                newData = InternalRead(extraData);
                newData = newData.ChangeTime(DateTime.UtcNow);

                LastRead = newData;
            }
            resultMessage = new ResponseMessage<KindredData<TData>>(userToken,
                ResultInfo.GetSuccessResult(), newData, newData.UtcTimeStamp);

            ThreadInvoker.BeginInvoke(
                new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnReadDone), 
                resultMessage, callback,
                new DataChangingInfo(new DataChangingDatum(newData, this,
                    ResultInfo.GetSuccessResult())));
            return resultMessage;
        }

        protected void ReadHandled(ResponseMessage<KindredData<TData>> newValue, 
            Response<KindredData<TData>> callback)
        {
            // A failed read leaves LastRead untouched but is still reported to listeners and the
            // callback.
            if (newValue.ResultInfo.IsSuccess)
                LastRead = newValue.ResponseData;
            OnReadDone(newValue, callback, new DataChangingInfo(new DataChangingDatum(
                    newValue.ResponseData, this, newValue.ResultInfo)));
        }

        public ResponseMessage<KindredData<TData>> SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(GetDefaultExtraData(null), priority);
        }

        protected ResponseMessage<KindredData<TData>> SynchronousRead(TExtraData extraData, MessagePriority priority)
        {
            // Test to see if it is possible to read
            CanWorkResult canRead = CanRead(extraData);
            // Only used as the starting value; every branch below replaces it.
            ResponseMessage<KindredData<TData>> resultMessage = new ResponseMessage<KindredData<TData>>(canRead);
            
            if (canRead.CanWork == CanWork.AsynchronousOnly)
            {
                resultMessage = SyncRead(extraData, priority);
                if (resultMessage.ResultInfo.IsSuccess)
                    LastRead = resultMessage.ResponseData;
                ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>,
                    Response<KindredData<TData>>, DataChangingInfo>(OnReadDone),
                    resultMessage, null, new DataChangingInfo(new DataChangingDatum(
                    resultMessage.ResponseData, this, resultMessage.ResultInfo)));
            }
            else if (canRead.CanWork == CanWork.SynchronousOnly)
            {
                resultMessage = InternalRead(extraData, null, null);
            }
            else    // Can't read now.
            {
                resultMessage = new ResponseMessage<KindredData<TData>>(null, canRead);
                ThreadInvoker.BeginInvoke(
                    new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, 
                        DataChangingInfo>(OnReadDone),
                    resultMessage, null, new DataChangingInfo(new DataChangingDatum(
                    null, this, canRead)));
            }
            return resultMessage;
        }

        /// <summary>
        /// Turns the asynchronous read into a blocking call by passing a token as the userToken and
        /// waiting on its event. The wait has no timeout here, so it returns only when SyncHandler
        /// sets the event.
        /// </summary>
        protected virtual ResponseMessage<KindredData<TData>> SyncRead(TExtraData extraData, 
            MessagePriority priority)
        {

            BasicReadWriteToken<TData> extra = new BasicReadWriteToken<TData>();
            AsyncRead(extraData, priority, extra, SyncHandler);

            // Now wait until the Response comes back or a lot of time goes by (in irma thread there is an 
            // internal timer that does this)
            extra.MRE.WaitOne();
            return extra.Response;
        }

        void SyncHandler(ResponseMessage<KindredData<TData>> response)
        {
            // Responses whose token is not a BasicReadWriteToken are ignored, which would leave
            // the waiting caller blocked.
            BasicReadWriteToken<TData> extra = response.UserToken as BasicReadWriteToken<TData>;
            if (extra.IsNull())
                return;

            extra.Response = response;
            extra.MRE.Set();
        }
        #endregion
    }
    
    /// <summary>
    /// An implementation of IWritableValue
    /// </summary>
    public abstract class WritableValue2<TData, TExtraData> : 
        IWritableValue<TData> where TExtraData : class
    {
        /// <summary>
        /// The most recently written data.
        /// </summary>
        volatile KindredData<TData> m_lastWritten;

        /// <summary>
        /// The DataManager that this was created in for events.
        /// </summary>
        DataManager m_dataManager;

        public abstract ResultInfo TryParse(string strData, out KindredData<TData> data);
        public abstract ValidateResponse<TData> Validate(TData data);
        protected abstract KindredData<TData> GetFullData(TData data, DateTime timeStamp);
        protected abstract TExtraData GetDefaultExtraData(object userToken);
        /// <summary>
        /// Writes the data asynchronously.  It is called when the write can only be done asynchronously; 
        /// the callback receives the response of the write.
        /// </summary>
        /// <param name="userToken">The object given in the method calls that this function is resulting from.
        /// </param>
        protected abstract void AsyncWrite(TData data, TExtraData extraData, MessagePriority priority, object userToken,
            Response<KindredData<TData>> callback);

        public WritableValue2(DataManager dataManager)
        {
            m_dataManager = dataManager;
            // As with reads, LastWritten starts non-null with a MinValue time stamp.
            m_lastWritten = new KindredData<TData>(DateTime.MinValue, default(TData));
        }


        /// <summary>
        /// The last value written to the instrument.
        /// </summary>
        public virtual KindredData<TData> LastWritten
        {
            [DebuggerStepThrough]
            get
            {
                return m_lastWritten;
            }
            [DebuggerStepThrough]
            set
            {
                lock (this)
                {
                    m_lastWritten = value;
                }
            }
        }

        public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
        {
            lock (this)
            {
                // The lock keeps LastWritten from being replaced between reading it and starting
                // the write, though the write then sets LastWritten again on the same thread.
                BeginWrite((TData)LastWritten, priority, userToken, (callback == null) ? null :
                    delegate(ResponseMessage<KindredData<TData>> response)
                    { callback(response); });
            }
        }

        /// <summary>
        /// The event source that this data exists in.
        /// </summary>
        public IEventSource EventSource { [DebuggerStepThrough] get { return m_dataManager; } }
        
        protected virtual void OnWriteDone(ResponseMessage<KindredData<TData>> writeResponse,
            Response<KindredData<TData>> callback)
        {
            if (!ReferenceEquals(callback, null))
                callback(writeResponse);
        }
        
        /// <summary>
        /// Blocks the caller until AsyncWrite answers through SyncHandler, with no timeout in this
        /// method.
        /// </summary>
        protected virtual ResponseMessage<KindredData<TData>> SyncWrite(TData data, TExtraData extraData, MessagePriority priority)
        {            
            BasicReadWriteToken<TData> extra = new BasicReadWriteToken<TData>();
            AsyncWrite(data, extraData, priority, extra, SyncHandler);

            // Now wait until the Response comes back or a lot of time goes by (in irma thread there is an 
            // internal timer that does this)
            extra.MRE.WaitOne();
            return extra.Response;
        }

        void SyncHandler(ResponseMessage<KindredData<TData>> response)
        {
            BasicReadWriteToken<TData> extra = response.UserToken as BasicReadWriteToken<TData>;
            if (extra.IsNull())
                return;
            extra.Response = response;
            extra.MRE.Set();
        }
        /// <summary>
        /// If this returns not in error, then the property may be set.
        /// </summary>
        /// <returns>So instructions are known, Result is returned, but only the request initiated is validated.
        /// </returns>
        public virtual CanWorkResult CanWrite()
        {
            return CanWrite(default(TExtraData));
        }

        /// <summary>
        /// If this returns not in error, then the property may be set.
        /// </summary>
        /// <param name="extraData">The extra data of the write.</param>
        /// <returns>So instructions are known, Result is returned, but only the request initiated is validated.
        /// </returns>
        protected virtual CanWorkResult CanWrite(TExtraData extraData)
        {
            return EventSource.CanWrite();
        }

        /// <summary>
        /// Starts writing the information.  The callback will recieve additional information, including information
        /// that the write has been completed.
        /// </summary>
        /// <param name="data">The value to write to the instrument to.</param>
        /// <param name="priority">The priority of the write.</param>
        /// <param name="userToken">The token to be passed to the callback about why it was called.</param>
        /// <param name="callback">The handler containing the information about why it was called (and user token)</param>
        public void BeginWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            BeginWrite(data, GetDefaultExtraData(userToken), priority, userToken, callback);
        }

        protected void BeginWrite(TData data, TExtraData extraData, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
        {
            TData validatedData;
            // Validation runs first and may change the value. Only the validated value is stored
            // and sent, and a failed validation skips CanWrite.
            CanWorkResult canWrite = TestWrite(data, extraData, out validatedData);
            // A refused write still reaches the callback, but on another thread and with no data.
            if (!canWrite.IsSuccess)
            {
                ThreadInvoker.BeginInvoke(
                    new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>>(OnWriteDone),
                    new ResponseMessage<KindredData<TData>>(userToken, canWrite), callback);
                return;
            }
            
            // Optimistically assume the write occured
            KindredData<TData> dataWritten = GetFullData(validatedData, DateTime.UtcNow);
            // LastWritten is updated before the write is sent and is not rolled back if the
            // instrument later reports failure.
            LastWritten = dataWritten;

            // A CanWork value other than the two handled here gets no callback, even though
            // TestWrite succeeded.
            if (canWrite.CanWork == CanWork.AsynchronousOnly)
            {
                AsyncWrite(validatedData, extraData, priority, userToken, callback);
            }
            else if (canWrite.CanWork == CanWork.SynchronousOnly)
            {
                // The test write should be quick here (irma only). Also, it is not possible to do a synchonous
                // write or guarantee the thread would not halt the operation.
                InternalWrite(dataWritten, extraData, userToken, callback);
            }
        }

        private CanWorkResult TestWrite(TData data, TExtraData extraData, out TData validatedData)
        {
            ValidateResponse<TData> validatedResponse = 
                Validate(data);
            validatedData = validatedResponse.ResponseData;
            CanWorkResult result;

            if (!validatedResponse.ResultInfo.IsSuccess)
            {
                // The validation error message becomes the CanWorkResult, so callers see
                // validation failures and access refusals the same way.
                result = new CanWorkResult(validatedResponse.ResultInfo.ErrorMessage);
            }
            else
            {
                result = CanWrite(extraData);
            }
            return result;
        }

        private ResponseMessage<KindredData<TData>> InternalWrite(KindredData<TData> data, 
            TExtraData extraData, object userToken, Response<KindredData<TData>> callback)
        {
            // The synchronous path reports success at once using the time stamp taken when the
            // data was built, without an instrument reply.
            ResponseMessage<KindredData<TData>> result = new ResponseMessage<KindredData<TData>>(
                userToken, ResultInfo.GetSuccessResult(), data, data.UtcTimeStamp);

            ThreadInvoker.BeginInvoke(
                new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>>(OnWriteDone), 
                result, callback);
            return result;
        }

        protected void WriteHandled(ResponseMessage<KindredData<TData>> 
            newValue, Response<KindredData<TData>> callback)
        {
            OnWriteDone(newValue, callback);
        }

        /// <summary>
        /// Writes a value to the instrument.
        /// </summary>
        /// <param name="data">The value to set.</param>
        /// <param name="priority">The priority of the write.</param>
        /// <returns>ResponseMessage with the instrument's reply and any success codes.</returns>
        public ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, MessagePriority priority)
        {
            return SynchronousWrite(data, GetDefaultExtraData(null), priority);
        }

        protected ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, TExtraData extraData, MessagePriority priority)
        {
            TData validatedData;
            CanWorkResult canWrite = TestWrite(data, extraData, out validatedData);
            ResponseMessage<KindredData<TData>> result = 
                new ResponseMessage<KindredData<TData>>(canWrite);
            if (!canWrite.IsSuccess)
            {
                ThreadInvoker.BeginInvoke(
                    new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>>(OnWriteDone),
                    result, null);
                return result;
            }

            // Optimistically assume the write occured
            KindredData<TData> dataWritten = GetFullData(validatedData, DateTime.UtcNow);
            // The same optimistic update as BeginWrite: a failed SyncWrite still leaves the new
            // value in LastWritten.
            LastWritten = dataWritten;

            if (canWrite.CanWork == CanWork.AsynchronousOnly)
            {
                result = SyncWrite(validatedData, extraData, priority);
                ThreadInvoker.BeginInvoke(
                    new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>>(OnWriteDone),
                    result, null);
            }
            else if (canWrite.CanWork == CanWork.SynchronousOnly)
            {
                // The test write should be quick here (irma only). Also, it is not possible to do a synchonous
                // write or guarantee the thread would not halt the operation.
                result = InternalWrite(dataWritten, extraData, null, null);
            }
            // For a CanWork value other than the two handled, this returns the CanWrite result
            // even though LastWritten was already changed.
            return result;
        }
    }
}
