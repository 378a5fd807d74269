/*
 * Presents one enumerated drive parameter as a boolean that is true when the subclass rules judge
 * that the parameter's raw value matches the port of the module connected to the owner's node.
 * Subclasses supply ParameterToValue, which maps a raw value to that boolean, and
 * ValueToParameter, which gives the raw value to write so the port is selected. Reads and writes
 * go to Parameter.InternalValue, and every answer from the parameter passes through
 * InterpretResponse to become a timestamped boolean. UpdateValue receives raw values from the
 * owning drive info and from subclass constructors, stores them in LastRead under a lock and
 * raises a data-read event on the owner.
 */
using System;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI.DriveInfo
{
	internal abstract class BasePortSelect : IDsiPortSelect_Internal
	{
		/// <summary>
		/// Returned both as Owner and as EventSource.
		/// </summary>
		private IDsiDriveInfo m_owner;

		#region Constructors
		public BasePortSelect(IDsiDriveInfo owner, IDsiParameterEnumItem parameter)
		{
			m_owner = owner;
			Parameter = parameter;
		}
		#endregion


		#region protected functions
		/// <summary>
		/// Maps a raw parameter value to the selected state; both subclasses return false when no
		/// module is connected.
		/// </summary>
		protected abstract Boolean ParameterToValue(Int32 paramValue);

		/// <summary>
		/// Gives the raw value that selects the port; a failed ResultInfo stops both write paths
		/// before anything is sent to the parameter.
		/// </summary>
		protected abstract ResponseMessage<UInt16> ValueToParameter();
		#endregion

		#region IDsiPortSelect_Internal members

		/// <summary>
		/// The conversion runs outside the lock, and only the new LastRead snapshot is swapped in
		/// under lock(this); the event fires after the lock is released, so handlers run without
		/// holding it. The cast requires the owner to derive from ModuleData. Example: a raw value
		/// that maps to true gives the text "True" and 1 in both numeric fields.
		/// </summary>
		public void UpdateValue(Int32 paramValue, DateTime timestamp)
		{
			Boolean data = ParameterToValue(paramValue);

			KindredData<Boolean> update;

			lock (this)
			{
				update = new KindredData<Boolean>(timestamp, data, data.ToString(), data ? 1 : 0, (data ? 1 : 0));
				LastRead = update;
			}

			((ModuleData)Owner).FireDataRead(new DataChangingDatum(update, this, ResultInfo.GetSuccessResult()));
		}

		#endregion

		#region IDsiPortSelect members

		public IDsiDriveInfo Owner
		{ get { return m_owner; } }

		public IDsiParameterEnumItem Parameter
		{ get; private set; }

		/// <summary>
		/// The caller's token and callback ride inside an UpdateToken as the read's user token, so
		/// ReadWriteCallback can unwrap them when the parameter answers.
		/// </summary>
		public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<Boolean>> callback)
		{
			Parameter.InternalValue.BeginRead(priority, new UpdateToken<Boolean>(userToken, callback), (response) => ReadWriteCallback(response));
		}

		public ResponseMessage<KindredData<Boolean>> SynchronousRead(MessagePriority priority)
		{
			ResponseMessage<KindredData<DsiInternalValue>> response = Parameter.InternalValue.SynchronousRead(priority);

			return InterpretResponse(response);
		}

		public KindredData<Boolean> LastRead
		{ get; private set; }
		KindredData IChangingValue.LastRead
		{ get { return LastRead; } }

		public IEventSource EventSource
		{ get { return m_owner; } }

		/// <summary>
		/// Adapts the untyped callback to the typed overload; a null callback stays null, so no
		/// completion is delivered.
		/// </summary>
		public void BeginRead(MessagePriority priority, object userToken, Response callback)
		{
			BeginRead(priority, userToken, callback.IsNull() ? null : new Response<KindredData<Boolean>>((response) => callback(response)));
		}

		public CanWorkResult CanRead()
		{
			return Parameter.InternalValue.CanRead();
		}

		ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
		{ return SynchronousRead(priority); }

		/// <summary>
		/// Only true can be written: false, or a port the subclass cannot encode, is answered with
		/// an invalid-value error posted through ThreadInvoker when a callback exists, and nothing
		/// reaches the parameter.
		/// </summary>
		public void BeginWrite(Boolean data, MessagePriority priority, object userToken, Response<KindredData<Boolean>> callback)
		{
			if (data == false)
			{
				if (callback.IsNotNull())
				{
					ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<Boolean>>(new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty))));
				}

				return;
			}

			ResponseMessage<UInt16> value = ValueToParameter();
			if ((value.ResultInfo.IsSuccess == false))
			{
				if (callback.IsNotNull())
				{
					ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<Boolean>>(new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty))));
				}

				return;
			}

			// Wraps the raw value with the parameter's descriptor type, the form the parameter's
			// internal value accepts.
			DsiInternalValue valueData = new DsiInternalValue(value.ResponseData, Parameter.Descriptor.ParameterType);

			Parameter.InternalValue.BeginWrite(valueData, priority, new UpdateToken<Boolean>(userToken, callback), (response) => ReadWriteCallback(response));
		}

		public CanWorkResult CanWrite()
		{ return Parameter.InternalValue.CanWrite(); }

		/// <summary>
		/// Same rules as BeginWrite, but an encoding failure returns the subclass's own ResultInfo
		/// instead of the generic invalid-value error.
		/// </summary>
		public ResponseMessage<KindredData<Boolean>> SynchronousWrite(Boolean data, MessagePriority priority)
		{
			if (data == false)
			{
				return new ResponseMessage<KindredData<Boolean>>(new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty)));
			}

			ResponseMessage<UInt16> value = ValueToParameter();
			if ((value.ResultInfo.IsSuccess == false))
			{
				return new ResponseMessage<KindredData<Boolean>>(value.ResultInfo);
			}

			DsiInternalValue valueData = new DsiInternalValue(value.ResponseData, Parameter.Descriptor.ParameterType);

			ResponseMessage<KindredData<DsiInternalValue>> response = Parameter.InternalValue.SynchronousWrite(valueData, priority);

			return InterpretResponse(response);
		}

		/// <summary>
		/// Ignores strData and yields true with the current UTC time, in line with Validate, which
		/// accepts only true.
		/// </summary>
		public ResultInfo TryParse(String strData, out KindredData<Boolean> data)
		{
			data = new KindredData<Boolean>(DateTime.UtcNow, true, true.ToString(), 1, 1);
			return ResultInfo.GetSuccessResult();
		}

		public ValidateResponse<Boolean> Validate(Boolean data)
		{
			if (data == false)
			{
				return new ValidateResponse<Boolean>(new ValidateResultInfo(ValidateResult.NOK_InvalidValue, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), String.Empty)));
			}

			return new ValidateResponse<Boolean>(data);
		}

		#endregion

		#region private functions

		/// <summary>
		/// Runs when the parameter answers an asynchronous read or write; it restores the caller's
		/// original token on the converted message before invoking the caller's callback, if there
		/// is one.
		/// </summary>
		private void ReadWriteCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
		{
			ResponseMessage<KindredData<Boolean>> rm = InterpretResponse(response);

			UpdateToken<Boolean> token = (UpdateToken<Boolean>)response.UserToken;
			rm.UserToken = token.UserToken;

			if (token.Callback.IsNotNull())
			{
				token.Callback(rm);
			}
		}

		/// <summary>
		/// On failure the data stays null while the token, result and receive timestamp are carried
		/// over; on success the raw value is mapped through ParameterToValue again, so the result
		/// reflects the module connection at the time of the answer.
		/// </summary>
		private ResponseMessage<KindredData<Boolean>> InterpretResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
		{
			KindredData<Boolean> data = null;
			if (response.ResultInfo.IsSuccess == true)
			{
				Boolean valueData = ParameterToValue(response.ResponseData.Value_Data.Value);
				data = new KindredData<Boolean>(response.ReceiveTimeStamp, valueData, valueData.ToString(), valueData ? 1 : 0, (valueData ? 1 : 0));
			}

			return new ResponseMessage<KindredData<Boolean>>(response.UserToken, response.ResultInfo, data, response.ReceiveTimeStamp);
		}

		#endregion
	}
}
