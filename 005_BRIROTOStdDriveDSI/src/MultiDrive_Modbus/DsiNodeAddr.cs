namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
	using Messages = Comm.Message.Messages;
	using BRIROTO.BasicObjects;
	using BRIROTO.DataModel;
	using ElnoVan;
	using System;

	/// <summary>Defines the DSI new node address when it is accessed through a Modbus hub.</summary>
	/// <seealso cref="IDsiCommNodeAddr"/>
	/// <remarks>Designed with both reading from and writing to the modbus hub.</remarks>
	class DsiNodeAddr : IDsiCommNodeAddr, IDsiDriveNodeAddr
	{
		/// <summary>Our modbus hub object</summary>
		DsiModuleData m_owner;

		/// <summary>Gets the <see cref="IDsiParameterItem"/> whose data is communicated with this value.</summary>
		public IDsiParameterItem Parameter { get; private set; }

		/// <summary>Initializes a new instance of the <see cref="DsiNodeAddr"/> class.</summary>
		/// <param name="owner">The <see cref="DsiModuleData"/> instance to which this belongs.</param>
		/// <param name="parameter">The <see cref="IDsiParameterItem"/> instance providing our internal communications.</param>
        public DsiNodeAddr(DsiModuleData owner, IDsiParameterItem parameter)
        {
            // Unlike the data rate, no stored value is loaded here, so LastRead stays null until a
            // read, UpdateValue or LoadConfigData sets it.
            m_owner = owner;
            Parameter = parameter;
        }

        /// <summary>Updates our internal value.</summary>
        public void UpdateValue(byte value, DateTime timestamp)
        {
            KindredData<byte> args;
            // The new value is stored under the lock, and the owner is notified outside it so
            // listeners never run while it is held.
            lock (this)
            {
                args = GetFullData(value, timestamp);
                LastRead = args;
            }

            // Any time this is read, we raise a notification to indicate it.
            m_owner.FireDataRead(new DataChangingDatum(args, this, ResultInfo.GetSuccessResult()));
        }

        protected KindredData<byte> GetFullData(byte value, DateTime timestamp)
        {
            // The byte fills every slot: the value, its decimal text and both numeric fields.
            return new KindredData<byte>(timestamp, value, value.ToString(), value, value);
        }

        /// <summary>Gets the owner of this value.</summary>
        IDsiCommModbus IDsiCommNodeAddr.Owner
        {
            // This cast succeeds only if the owning DsiModuleData also implements IDsiCommModbus;
            // otherwise it throws InvalidCastException.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (IDsiCommModbus)m_owner; }
        }
        public KindredData<byte> GetFullValue(byte value) { return GetFullData(value, DateTime.UtcNow); }

        /// <summary>Gets the owner of this value.</summary>
        IDsiDriveModbus IDsiDriveNodeAddr.Owner
        {
            // As above, the owner must also implement IDsiDriveModbus for this cast to succeed.
            [System.Diagnostics.DebuggerStepThrough]
            get { return (IDsiDriveModbus)m_owner; }
        }
		#region IChangingValue<byte> Members

		/// <inheritdoc />
		public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            Parameter.InternalValue.BeginRead(priority, new UpdateToken<byte>(userToken, callback), ReadCallback);
        }

        /// <summary>Read callback handler.</summary>
        private void ReadCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            var newResponse = InterpretResponse(response);
            // Safe to cast only because BeginRead always wraps the caller's token in an
            // UpdateToken<byte>.
            var userToken = (UpdateToken<byte>)response.UserToken;

            newResponse.UserToken = userToken.UserToken;
            if (userToken.Callback.IsNotNull())
                userToken.Callback(newResponse);
        }

        /// <summary>Converts the response from the internal parameter value to our external value.</summary>
        /// <param name="response">The response that indicates the success of the read or write and including a new value.</param>
        /// <returns>The converted response object which now reports the value.</returns>
        private ResponseMessage<KindredData<byte>> InterpretResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<byte> newData = null;
            if (response.ResultInfo.IsSuccess)
            {
                // The raw value is cut down to a byte without a check, so a raw value above 255
                // keeps only its low 8 bits, for example 300 becomes 44.
                newData = GetFullData((byte)response.ResponseData.Value_Data.Value, response.ReceiveTimeStamp);
            }

            var newResponse = new ResponseMessage<KindredData<byte>>(response.UserToken, response.ResultInfo, newData, response.ReceiveTimeStamp);

            return newResponse;
        }

        /// <inheritdoc />
        public ResponseMessage<KindredData<byte>> SynchronousRead(MessagePriority priority)
        {
            var response = Parameter.InternalValue.SynchronousRead(priority);
            return InterpretResponse(response);
        }

        /// <inheritdoc />
        public KindredData<byte> LastRead { get; private set; }
		/// <inheritdoc />
		KindredData IChangingValue.LastRead
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return LastRead; }
		}

		/// <inheritdoc />
		public IEventSource EventSource
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
		}
		public void BeginRead(MessagePriority priority, object userToken, Response callback)
		{
			// The untyped callback is wrapped so both read overloads go through one path; a null
			// callback stays null.
			BeginRead(priority, userToken, callback.IsNull() ? null : new Response<KindredData<byte>>(r => callback(r)));
		}

		/// <inheritdoc />
		public CanWorkResult CanRead()
		{
			return Parameter.InternalValue.CanRead();
		}

		ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority) { return SynchronousRead(priority); }
		#endregion

		#region IWritableValue<byte> Members

		/// <inheritdoc />
		public void BeginWrite(byte data, MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            // The address widens to ushort without loss; the range 1 to 247 is not checked here,
            // only in Validate.
            var parData = new DsiInternalValue(data, Parameter.Descriptor.ParameterType);
            Parameter.InternalValue.BeginWrite(parData, priority, new UpdateToken<byte>(userToken, callback), WriteCallback);
        }

        /// <summary>Write callback handler.</summary>
        private void WriteCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            var newResponse = InterpretWriteResponse(response);
            var userToken = (UpdateToken<byte>)response.UserToken;

            newResponse.UserToken = userToken.UserToken;
            if (userToken.Callback.IsNotNull())
                userToken.Callback(newResponse);
        }

        /// <summary>Converts the response from the internal parameter value to our external value.</summary>
        /// <param name="response">The response that indicates the success of the read or write and including a new value.</param>
        /// <returns>The converted response object which now reports the value.</returns>
        private ResponseMessage<KindredData<byte>> InterpretWriteResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<byte> newData = null;
            if (response.ResultInfo.IsSuccess)
            {
                newData = GetFullData((byte)response.ResponseData.Value_Data.Value, response.ReceiveTimeStamp);
            }

            var newResponse = new ResponseMessage<KindredData<byte>>(response.UserToken, response.ResultInfo, newData, response.ReceiveTimeStamp);

            return newResponse;
        }

        /// <inheritdoc />
        public CanWorkResult CanWrite() { return Parameter.InternalValue.CanWrite(); }

        /// <inheritdoc />
        public void LoadConfigData(byte data, DateTime utcTimeStamp, LoadConfigOptions options)
        {
            // Some units give a NAK response completely to ReadByte when attempting to read this value in a modbus environment.
            // Issue XML-2554 has revealed this scenario and now support extends to prevent critical failure of the unit when it
            // may not have an appropriate value stored in our configuration database.

            if (data == 0 && (options & LoadConfigOptions.IsModuleDataInvalid) == 0)
            {
                ((DsiParameterItem)Parameter).ResetInternalValues(utcTimeStamp);
                // An address of 0 is taken as "no stored value": the parameter is reset and its
                // value after the reset is used instead, unless the module data is flagged
                // invalid, in which case the 0 is kept.
                data = (byte)Parameter.InternalValue.LastRead.Value_Data.Value;
            }

            ((DsiParameterItem)Parameter).LoadConfigData(new DsiParameterItemConfigDataV2 { Value = data }, utcTimeStamp, options);
            // The stored parameter is loaded before UpdateValue publishes the value, so owners see
            // the stored value and the parameter agree.
            UpdateValue(data, utcTimeStamp);
        }

        /// <inheritdoc />
        public ResponseMessage<KindredData<byte>> SynchronousWrite(byte data, MessagePriority priority)
        {
            var parData = new DsiInternalValue(data, Parameter.Descriptor.ParameterType);
            var response = Parameter.InternalValue.SynchronousWrite(parData, priority);
            return InterpretWriteResponse(response);
        }
		#endregion

		#region IEditableValue<byte> Members
		/// <inheritdoc />
		public ResultInfo TryParse(string strData, out KindredData<byte> data)
		{
            data = null;
            byte value;
            // byte.TryParse accepts only 0 to 255 in decimal, so "300", "-1" and null fail here; 0
            // and 248 to 255 parse and are left for Validate to reject.
            if (byte.TryParse(strData, out value))
            {
                data = GetFullData(value, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Properties.Resources.UnableToParse));
		}
        /// <inheritdoc />
        public ValidateResponse<byte> Validate(byte data)
        {
            // Address 0 is rejected as below the minimum of 1.
            if (data == 0)
            {
                return new ValidateResponse<byte>(new ValidateResultInfo(ValidateResult.IsBelowMinimum, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(Properties.Resources.BeyondMin, data, 1))));
            }
            else if (data > 247)
            {
                // Anything from 248 to 255 is rejected against the maximum of 247, so valid
                // addresses run from 1 to 247.
                return new ValidateResponse<byte>(new ValidateResultInfo(ValidateResult.IsAboveMaximum, new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(Properties.Resources.BeyondMax, data, 247))));

            }
            return new ValidateResponse<byte>(data);
        }
        #endregion
    }
}
