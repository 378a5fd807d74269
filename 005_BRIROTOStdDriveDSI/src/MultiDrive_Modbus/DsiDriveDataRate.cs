namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
	using Messages = Comm.Message.Messages;
	using BRIROTO.BasicObjects;
	using BRIROTO.DataModel;
	using BRIROTO.DataModel.UseFile;
	using ElnoVan;
	using System;

	/// <summary>Implements the Data Rate (a.k.a. Baud rate) to or from a DSI drive when using Modbus protocol.</summary>
	/// <seealso cref="IDsiDriveDataRate"/>
	/// <remarks>Can be used for reading or writing to and from the drive.</remarks>
	/// <design>
	/// <para>
	/// It is internally a boolean value with a given valid value (just as <see cref="DsiDriveAbsoluteMovement"/> is a valid or invalid value).
	/// </para>
	/// </design>
	class DsiDriveDataRate : IDsiDriveDataRate
	{
		/// <summary>Our owner drive object.</summary>
		DsiDriveModbus m_owner;

		/// <summary>The internal value that indicates a valid <see cref="bool"/> value</summary>
		int m_validInternalValue;

		/// <summary>Gets the <see cref="IDsiParameterItem"/> whose data is communicated with this value.</summary>
		public IDsiParameterItem Parameter { get; private set; }

		/// <summary>Initializes a new instance of the <see cref="DsiDriveDataRate"/> class.</summary>
		/// <param name="owner">The <see cref="DsiDriveModbus"/> instance to which this belongs.</param>
		/// <param name="parameter">The <see cref="IDsiParameterItem"/> instance providing our internal communications.</param>
		/// <param name="validValue">The parameter value that indicates a valid drive data rate.</param>
		public DsiDriveDataRate(DsiDriveModbus owner, IDsiParameterItem parameter, ushort validValue)
		{
            m_owner = owner;
            Parameter = parameter;
			m_validInternalValue = validValue;

            // Read last known value from configuration database and translate into the external value
            var lastRead = parameter.InternalValue.LastRead;
            // The stored value is translated through GetIsValid, so LastRead is a bool from
            // construction on and the owner is told of it at once; m_validInternalValue must
            // already be set above this call.
            UpdateValue(GetIsValid(lastRead.Value_Data.Value), lastRead.UtcTimeStamp);
        }

        /// <summary>Updates our internal value.</summary>
        public void UpdateValue(bool value, DateTime timestamp)
        {
            KindredData<bool> args;
            lock (this)
            {
                // LastRead is built and stored under the lock so readers never see a half-built
                // value; the owner notification is raised outside it.
                args = GetFullData(value, timestamp);
                LastRead = args;
            }

            // Any time this is read, we raise a notification to indicate it.
            m_owner.FireDataRead(new DataChangingDatum(args, this, ResultInfo.GetSuccessResult()));
        }

        protected KindredData<bool> GetFullData(bool value, DateTime timestamp)
        {
            // True maps to 1 and false to 0 in both numeric slots, and the text form comes from
            // bool.ToString, so "True" or "False".
            return new KindredData<bool>(timestamp, value, value.ToString(), (value) ? 1 : 0, (value) ? 1 : 0);
        }

        /// <summary>Translate an internal parameter value into our external boolean value</summary>
        /// <param name="parValue">The internal value to translate</param>
        /// <returns><see langword="true"/> if the internal value indicates 'valid'.</returns>
        public bool GetIsValid(int parValue)
        {
            // Only an exact match counts as valid; every other raw value, including the parameter
            // default, reads as false.
            return parValue == m_validInternalValue;
        }

        /// <summary>Translate our external boolean value into an internal parameter value</summary>
        /// <param name="valid">The value to translate</param>
        public int GetParValue(bool valid)
        {
            if (valid)
                return m_validInternalValue;

            // False has no raw value of its own, so the parameter's default is written instead; if
            // that default happened to equal the valid value, writing false would read back as
            // true.
            return Parameter.DefaultInternalData.Value_Data.Value;
        }

        /// <summary>Gets the owner of this value.</summary>
        public IDsiDriveModbus Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }
        public KindredData<bool> GetFullValue(bool value) { return GetFullData(value, DateTime.UtcNow); }

        /// <inheritdoc />
        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
        {
            // The caller's token and callback travel inside an UpdateToken so ReadCallback can
            // unwrap them and hand back a bool response with the original token.
            Parameter.InternalValue.BeginRead(priority, new UpdateToken<bool>(userToken, callback), ReadCallback);
        }

        /// <inheritdoc />
        public ResponseMessage<KindredData<bool>> SynchronousRead(MessagePriority priority)
        {
            var response = Parameter.InternalValue.SynchronousRead(priority);
            return InterpretResponse(response);
        }

        /// <summary>Read callback handler.</summary>
        private void ReadCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            var newResponse = InterpretResponse(response);
            // This cast holds only because BeginRead always passes an UpdateToken<bool> as the
            // token.
            var userToken = (UpdateToken<bool>)response.UserToken;

            // The response is restored to the caller's own token before the callback runs.
            newResponse.UserToken = userToken.UserToken;
            if (userToken.Callback.IsNotNull())
                userToken.Callback(newResponse);
        }

        /// <summary>Converts the response from the internal parameter value to our external value.</summary>
        /// <param name="response">The response that indicates the success of the read or write and including a new value.</param>
        /// <returns>The converted response object which now reports the value.</returns>
        private ResponseMessage<KindredData<bool>> InterpretResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<bool> newData = null;
            // On failure the data is left null while the result info and timestamp are passed
            // through unchanged.
            if (response.ResultInfo.IsSuccess)
            {
                bool value = GetIsValid(response.ResponseData.Value_Data.Value);

                newData = GetFullData(value, response.ReceiveTimeStamp);
            }

            var newResponse = new ResponseMessage<KindredData<bool>>(response.UserToken, response.ResultInfo, newData, response.ReceiveTimeStamp);

            return newResponse;
        }

        #region IChangingValue<bool> Members

        /// <inheritdoc />
        public KindredData<bool> LastRead { get; private set; }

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
        #endregion

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            // The untyped callback is wrapped so both read overloads share one path; a null
            // callback stays null and the result is then dropped.
            BeginRead(priority, userToken, callback.IsNull() ? null : new Response<KindredData<bool>>(r => callback(r)));
        }

        public CanWorkResult CanRead() { return Parameter.InternalValue.CanRead(); }
        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority) { return SynchronousRead(priority); }

        /// <inheritdoc />
        public void BeginWrite(bool data, MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
        {
            // The bool is turned into the raw value first, so writing true sends the valid value
            // and writing false sends the default.
            var parData = new DsiInternalValue(GetParValue(data), Parameter.Descriptor.ParameterType);
            Parameter.InternalValue.BeginWrite(parData, priority, new UpdateToken<bool>(userToken, callback), WriteCallback);
        }
        public CanWorkResult CanWrite() { return Parameter.InternalValue.CanWrite(); }

        /// <inheritdoc />
        public void LoadConfigData(int parData, DateTime utcTimeStamp, LoadConfigOptions options)
        {
            ((DsiParameterItem)Parameter).LoadConfigData(new DsiParameterItemConfigDataV2 { Value = (ushort)parData  }, utcTimeStamp, options);
            // The raw config value is first loaded into the parameter, then translated to bool and
            // published through UpdateValue.
            UpdateValue(GetIsValid(parData), utcTimeStamp);
        }

        /// <inheritdoc />
        public ResponseMessage<KindredData<bool>> SynchronousWrite(bool data, MessagePriority priority)
        {
            var parData = new DsiInternalValue(GetParValue(data), Parameter.Descriptor.ParameterType);
            var response = Parameter.InternalValue.SynchronousWrite(parData, priority);
            return InterpretWriteResponse(response);
        }

        /// <summary>Write callback handler.</summary>
        private void WriteCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            var newResponse = InterpretWriteResponse(response);
            var userToken = (UpdateToken<bool>)response.UserToken;

            newResponse.UserToken = userToken.UserToken;
            if (userToken.Callback.IsNotNull())
                userToken.Callback(newResponse);
        }

        /// <summary>Converts the response from the internal parameter value to our external value.</summary>
        /// <param name="response">The response that indicates the success of the read or write and including a new value.</param>
        /// <returns>The converted response object which now reports the value.</returns>
        private ResponseMessage<KindredData<bool>> InterpretWriteResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<bool> newData = null;
            if (response.ResultInfo.IsSuccess)
            {
                // The written value as echoed in the response is translated back with the same
                // valid-value test used for reads.
                bool value = GetIsValid(response.ResponseData.Value_Data.Value);

                newData = GetFullData(value, response.ReceiveTimeStamp);
            }

            var newResponse = new ResponseMessage<KindredData<bool>>(response.UserToken, response.ResultInfo, newData, response.ReceiveTimeStamp);

            return newResponse;
        }

        /// <inheritdoc />
        public ResultInfo TryParse(string strData, out KindredData<bool> data)
        {
            data = null;
            bool value;
            // bool.TryParse takes only "true" or "false" in any letter case, with surrounding
            // spaces allowed; null or any other text fails with an UnableToParse error and leaves
            // data null.
            if (!bool.TryParse(strData, out value))
                return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Properties.Resources.UnableToParse));

            // A parsed value is stamped with the current UTC time rather than a device time.
            data = GetFullData(value, DateTime.UtcNow);

            return ResultInfo.GetSuccessResult();
        }

        /// <inheritdoc />
        public ValidateResponse<bool> Validate(bool data) { return new ValidateResponse<bool>(data); }
    }
}
