/*
 * Implements a value that can be read and written through either a subclass-supplied asynchronous
 * channel or a locally cached copy, with each result reported to the DataManager and to an
 * optional callback. Every read or write first asks CanRead/CanWrite how it can proceed. On the
 * asynchronous path the work goes to the abstract AsyncRead/AsyncWrite. On the synchronous path
 * the cached LastRead is read or replaced directly. Otherwise a failure response is produced. The
 * blocking SynchronousRead/SynchronousWrite variants run the asynchronous path by waiting on a
 * token that SyncHandler completes. Completion notifications are queued through
 * ThreadInvoker.BeginInvoke rather than called inline.
 */
using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.DataModel
{
	/// <summary>
	/// TExtraData is per-call context that subclasses supply through GetDefaultExtraData. The class
	/// constraint makes default(TExtraData) null in the parameterless CanRead and CanWrite.
	/// </summary>
	public abstract class ReadWriteValue2<TData, TExtraData> : IReadableValue<TData>, IChangingValue<TData>, IReadableValue, IChangingValue, IWritableValue<TData>, IUpdateValue where TExtraData : class
	{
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
				// Writers lock on the instance, and InternalRead holds the same lock across its
				// read, restamp and store, so those three steps are not interleaved with another
				// store.
				lock(this)
				{
					m_lastRead = value;
				}
			}
		}

		/// <summary>
		/// Wraps the non-generic callback in a generic delegate but keeps null as null, so the null
		/// check in OnReadDone still skips it.
		/// </summary>
		void IReadableValue.BeginRead(MessagePriority priority, object userToken, Response callback)
		{
			BeginRead(priority, userToken,
				(callback == null) ? null : delegate (ResponseMessage<KindredData<TData>> response) { callback(response); }
                );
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

		public ReadWriteValue2(DataManager dataManager)
		{
			m_dataManager = dataManager;
			// Until the first successful read or write, LastRead holds default(TData) stamped
			// DateTime.MinValue. A synchronous read before then returns that default value
			// restamped with the current time.
			m_lastRead = new KindredData<TData>(DateTime.MinValue, default(TData));
		}

		public abstract ResultInfo TryParse(string strData, out KindredData<TData> data);

		public abstract ValidateResponse<TData> Validate(TData data);

		public IEventSource EventSource
		{
			[DebuggerStepThrough]
			get { return m_dataManager; }
		}

		/// <summary>
		/// Notifies the DataManager of every read outcome, success or failure, and only then
		/// invokes the callback, if one is given.
		/// </summary>
		protected virtual void OnReadDone(ResponseMessage<KindredData<TData>> readResponse, Response<KindredData<TData>> callback, DataChangingInfo readData)
		{
			m_dataManager.FireDataRead(readData);
			if(!Object.ReferenceEquals(callback, null))
				callback(readResponse);
		}
		protected virtual void OnWriteDone(ResponseMessage<KindredData<TData>> writeResponse, Response<KindredData<TData>> callback, DataChangingInfo readData)
		{
			// Only successful writes reach the DataManager. The failure branch of BeginWrite can
			// therefore pass a null DataChangingInfo here without it being used.
			if(writeResponse.ResultInfo.IsSuccess)
				m_dataManager.FireDataRead(readData);
			if(!Object.ReferenceEquals(callback, null))
				callback(writeResponse);
		}

		/// <summary>
		/// Turns the asynchronous read into a blocking one. AsyncRead must eventually invoke the
		/// callback with a response whose UserToken is this token, or WaitOne does not return.
		/// </summary>
		protected virtual ResponseMessage<KindredData<TData>> SyncRead(TExtraData extraData, MessagePriority priority)
		{
			BasicReadWriteToken<TData> token = new BasicReadWriteToken<TData>();
			AsyncRead(extraData, priority, token, SyncHandler);
			token.MRE.WaitOne();
			return token.Response;
		}

		protected virtual ResponseMessage<KindredData<TData>> SyncWrite(TData data, TExtraData extraData, MessagePriority priority)
		{
			BasicReadWriteToken<TData> token = new BasicReadWriteToken<TData>();
			AsyncWrite(data, extraData, priority, token, SyncHandler);
			token.MRE.WaitOne();
			return token.Response;
		}

		/// <summary>
		/// Any response whose UserToken is not a BasicReadWriteToken is ignored, so only waits
		/// started by SyncRead or SyncWrite are released.
		/// </summary>
		private void SyncHandler(ResponseMessage<KindredData<TData>> response)
		{
			BasicReadWriteToken<TData> token = response.UserToken as BasicReadWriteToken<TData>;
			if(token.IsNull())
				return;
			token.Response = response;
			token.MRE.Set();
		}

		public virtual CanWorkResult CanRead()
		{
			return CanRead(default(TExtraData));
		}

		public virtual CanWorkResult CanWrite()
		{
			return CanWrite(default(TExtraData));
		}

		/// <summary>
		/// The base version ignores extraData and defers to the DataManager. Overrides can decide
		/// per context.
		/// </summary>
		protected virtual CanWorkResult CanRead(TExtraData extraData)
		{
			return EventSource.CanRead();
		}

		protected virtual CanWorkResult CanWrite(TExtraData extraData)
		{
			return EventSource.CanWrite();
		}
	
		public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
		{
			BeginRead(GetDefaultExtraData(userToken), priority, userToken, callback);
		}

		protected void BeginRead(TExtraData extraData, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
		{
			var canWorkResult = CanRead(extraData);
			// Three-way dispatch. Asynchronously hands off to the subclass, Synchronously serves
			// the cached value, and any other CanWork value queues a failure built from the
			// CanWorkResult itself.
			if(canWorkResult.CanWork == CanWork.Asynchronously)
			{
				AsyncRead(extraData, priority, userToken, callback);
			}
			else if(canWorkResult.CanWork == CanWork.Synchronously)
			{
				InternalRead(extraData, userToken, callback);
			}
			else
			{
				ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnReadDone), new ResponseMessage<KindredData<TData>>(userToken, canWorkResult), 
					callback, new DataChangingInfo(new DataChangingDatum(null, this, canWorkResult)));
			}
		}

		/// <summary>
		/// Subclasses may override this to produce the synchronous value. The base version returns
		/// the cache unchanged.
		/// </summary>
		protected virtual KindredData<TData> InternalRead(TExtraData extraData)
		{
			return LastRead;
		}
		private ResponseMessage<KindredData<TData>> InternalRead(TExtraData extraData, object userToken, Response<KindredData<TData>> callback)
		{
			KindredData<TData> result;
			lock(this)
			{
				result = InternalRead(extraData);
				// Restamps the value with the read time before caching it. For example, a value of
				// 5 cached at 10:00 and read at 10:05 comes back and is stored as 5 at 10:05.
				result = result.ChangeTime(DateTime.UtcNow);
				LastRead = result;
			}
			var response = new ResponseMessage<KindredData<TData>>(userToken, ResultInfo.GetSuccessResult(), result, result.UtcTimeStamp);
			ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnReadDone),
				response, callback,
				new DataChangingInfo(new DataChangingDatum(result, this, ResultInfo.GetSuccessResult())));
			return response;
		}
		/// <summary>
		/// Completion helper for asynchronous reads. The cache changes only on success, but
		/// OnReadDone runs in both cases.
		/// </summary>
		protected void ReadHandled(ResponseMessage<KindredData<TData>> newValue, Response<KindredData<TData>> callback)
		{
			if(newValue.ResultInfo.IsSuccess)
				LastRead = newValue.ResponseData;
			OnReadDone(newValue, callback, new DataChangingInfo(new DataChangingDatum(newValue.ResponseData, this, newValue.ResultInfo)));
		}

		public ResponseMessage<KindredData<TData>> SynchronousRead(MessagePriority priority)
		{
			return SynchronousRead(GetDefaultExtraData(null), priority);
		}

		protected ResponseMessage<KindredData<TData>> SynchronousRead(TExtraData extraData, MessagePriority priority)
		{
			var result = CanRead(extraData);
			var response = new ResponseMessage<KindredData<TData>>(result);
			if(result.CanWork == CanWork.Asynchronously)
			{
				// This path, unlike BeginRead, updates LastRead itself because the response is
				// consumed here rather than through ReadHandled.
				response = SyncRead(extraData, priority);
				if(response.ResultInfo.IsSuccess)
					LastRead = response.ResponseData;
				ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnReadDone), response, null,
				                          new DataChangingInfo(new DataChangingDatum(response.ResponseData, this, response.ResultInfo)));
			}
			else if(result.CanWork == CanWork.Synchronously)
			{
				response = InternalRead(extraData, null, null);
			}
			else
			{
				// The failure response has a null user token because the synchronous caller
				// supplied none.
				response = new ResponseMessage<KindredData<TData>>(null, result);
				ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnReadDone), response, null,
				                          new DataChangingInfo(new DataChangingDatum(null, this, result)));
			}
			return response;
		}

		public void BeginWrite(TData data, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
		{
			BeginWrite(data, GetDefaultExtraData(userToken), priority, userToken, callback);
		}

		/// <summary>
		/// Validation runs before the capability check. Validate may replace the value, and
		/// validData, not data, is what gets written.
		/// </summary>
		protected void BeginWrite(TData data, TExtraData extraData, MessagePriority priority, object userToken, Response<KindredData<TData>> callback)
		{
			TData validData;
			var result = TestWrite(data, extraData, out validData);
			if(!result.IsSuccess)
			{
				// Rejected writes still report through OnWriteDone, but only the callback sees
				// them because the result is not a success.
				ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnWriteDone), new ResponseMessage<KindredData<TData>>(userToken, result), callback, null);
				return;
			}
			var kindredData = GetFullData(validData, DateTime.UtcNow);
			if(result.CanWork == CanWork.Asynchronously)
				AsyncWrite(validData, extraData, priority, userToken, callback);
			else if(result.CanWork == CanWork.Synchronously)
				InternalWrite(kindredData, extraData, userToken, callback);
		}

		/// <summary>
		/// A validation failure becomes a CanWorkResult carrying the validation error message, so
		/// callers handle both kinds of rejection through one IsSuccess check.
		/// </summary>
		private CanWorkResult TestWrite(TData data, TExtraData extraData, out TData validatedData)
		{
			var validate = Validate(data);
			validatedData = validate.ResponseData;
			CanWorkResult result;
			if(!validate.ResultInfo.IsSuccess)
			{
				result = new CanWorkResult(validate.ResultInfo.ErrorMessage);
			}
			else
			{
				result = CanWrite(extraData);
			}
			return result;
		}

		/// <summary>
		/// Write-side data is built with an extra true argument that read-side data never carries.
		/// A synchronous write simply replaces the cache and reports success.
		/// </summary>
		private ResponseMessage<KindredData<TData>> InternalWrite(KindredData<TData> data, TExtraData extraData, 
			object userToken, Response<KindredData<TData>> callback)
		{
			LastRead = data;
			var resPonse = new ResponseMessage<KindredData<TData>>(userToken, ResultInfo.GetSuccessResult(), data, data.UtcTimeStamp);
			ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnWriteDone), resPonse, callback,
				new DataChangingInfo(new DataChangingDatum(data, this, true, ResultInfo.GetSuccessResult())));
			return resPonse;
		}
		/// <summary>
		/// Completion helper for asynchronous writes. It mirrors ReadHandled but reports through
		/// OnWriteDone, which notifies the DataManager only on success.
		/// </summary>
		protected void WriteHandled(ResponseMessage<KindredData<TData>> newValue, Response<KindredData<TData>> callback)
		{
			if(newValue.ResultInfo.IsSuccess)
				LastRead = newValue.ResponseData;
			OnWriteDone(newValue, callback, new DataChangingInfo(new DataChangingDatum(newValue.ResponseData, this, true, newValue.ResultInfo)));
		}

		public ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, MessagePriority priority)
		{
			return SynchronousWrite(data, GetDefaultExtraData(null), priority);
		}

		protected ResponseMessage<KindredData<TData>> SynchronousWrite(TData data, TExtraData extraData, MessagePriority priority)
		{
			TData validData;
			var result = TestWrite(data, extraData, out validData);
			// If CanWork matches neither branch below, this response, built from the
			// CanWorkResult, is what gets returned.
			var response = new ResponseMessage<KindredData<TData>>(result);
			if(!result.IsSuccess)
			{
				ThreadInvoker.BeginInvoke(new Action<ResponseMessage<KindredData<TData>>, Response<KindredData<TData>>, DataChangingInfo>(OnWriteDone), response, null,
					new DataChangingInfo(new DataChangingDatum(response.ResponseData, this, true, response.ResultInfo)));
				return response;
			}
			var kindredData = GetFullData(validData, DateTime.UtcNow);
			// On the asynchronous path the response comes back from SyncWrite as captured by
			// SyncHandler. The cache changes only if the subclass reports through WriteHandled.
			if(result.CanWork == CanWork.Asynchronously)
				response = SyncWrite(validData, extraData, priority);
			else if(result.CanWork == CanWork.Synchronously)
				response = InternalWrite(kindredData, extraData, null, null);
			return response;
		}

		/// <summary>
		/// Implementations must eventually call the callback, or ReadHandled with it, for SyncRead
		/// to unblock and for LastRead to update.
		/// </summary>
		protected abstract void AsyncRead(TExtraData extraData, MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
		protected abstract void AsyncWrite(TData data, TExtraData extraData, MessagePriority priority, object userToken, Response<KindredData<TData>> callback);
		/// <summary>
		/// Called with the caller's userToken for public calls, and with null for the blocking
		/// variants.
		/// </summary>
		protected abstract TExtraData GetDefaultExtraData(object userToken);
		/// <summary>
		/// Wraps a raw value with a timestamp. BeginWrite and SynchronousWrite pass the current UTC
		/// time.
		/// </summary>
		protected abstract KindredData<TData> GetFullData(TData data, DateTime timeStamp);
		private KindredData<TData> m_lastRead;
		private DataManager m_dataManager;
	}
}
