/*
 * Presents one drive parameter as a boolean that is true when the parameter's raw internal value
 * equals the value given to the constructor. Reads and writes go through the parameter's
 * InternalValue. Raw responses are turned into boolean data by GetIsValid and GetFullData. Async
 * callbacks find the caller's token and callback again through an UpdateToken wrapper. UpdateValue
 * stores LastRead under a lock and then raises a data-read event on the owning drive, so the
 * constructor and LoadConfigData both notify listeners.
 */
namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    using System;
    using System.Diagnostics;
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.DataModel.Storage;
    using BRIROTO.StdDrive.DSI.Properties;
    using ElnoVan;

    internal class DsiCommFormat : IDsiCommFormat, IReadableValue<bool>, IChangingValue<bool>, IReadableValue, IChangingValue, IWritableValue<bool>, IUpdateValue
    {
        #region Private Variables
        private DsiDriveModbus m_owner;
        /// <summary>
        /// Raw parameter value that reads as true; it comes from a ushort, so it lies in 0..65535.
        /// </summary>
        private int m_validInternalValue;
        #endregion

        #region Properties
        public IDsiParameterItem Parameter { get; private set; }
        #endregion

        #region Constructor
        public DsiCommFormat(DsiDriveModbus owner, IDsiParameterItem parameter, ushort validValue)
        {
            m_owner = owner;
            Parameter = parameter;
            m_validInternalValue = validValue;

            // Seeds LastRead from the parameter's last raw read so LastRead is set once
            // construction ends. m_owner and m_validInternalValue must already be assigned,
            // because UpdateValue uses both.
            KindredData<DsiInternalValue> lastInternalValue = parameter.InternalValue.LastRead;
            UpdateValue(GetIsValid(lastInternalValue.Value_Data.Value), lastInternalValue.UtcTimeStamp);
        }
        #endregion

        #region Methods
        public void UpdateValue(bool value, DateTime timestamp)
        {
            KindredData<bool> fullData;
            // The lock covers only building and storing the data; the event is fired after the
            // lock is released, so handlers never run while it is held.
            lock (this)
            {
                fullData = GetFullData(value, timestamp);
                LastRead = fullData;
            }
            m_owner.FireDataRead(new DataChangingDatum(fullData, this, ResultInfo.GetSuccessResult()));
        }

        protected KindredData<bool> GetFullData(bool value, DateTime timestamp)
        {
            // Example: true gives the text "True" and 1 for both integer fields; false gives
            // "False" and 0.
            int intValue = value ? 1 : 0;
            return new KindredData<bool>(timestamp, value, value.ToString(), intValue, intValue);
        }

        public bool GetIsValid(int parValue)
        {
            // Example: with a valid value of 5, a raw 5 gives true and any other value, 0
            // included, gives false.
            return parValue == m_validInternalValue;
        }

        public int GetParValue(bool valid)
        {
            // False maps to the parameter's default raw value instead of a dedicated value.
            return valid ? m_validInternalValue : Parameter.DefaultInternalData.Value_Data.Value;
        }

        public IDsiDriveModbus Owner
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }
        #endregion
        #region IValue<bool> Members
        public KindredData<bool> GetFullValue(bool value)
        {
            return GetFullData(value, DateTime.UtcNow);
        }

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
        {
            // Wraps the caller's token and callback so ReadCallback can recover them from the
            // response's UserToken.
            Parameter.InternalValue.BeginRead(priority, new UpdateToken<bool>(userToken, callback), ReadCallback);
        }

        public ResponseMessage<KindredData<bool>> SynchronousRead(MessagePriority priority)
        {
            ResponseMessage<KindredData<DsiInternalValue>> response = Parameter.InternalValue.SynchronousRead(priority);
            return InterpretResponse(response);
        }

        private void ReadCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            ResponseMessage<KindredData<bool>> interpretResponse = InterpretResponse(response);
            // This cast only works because BeginRead always passes an UpdateToken as the user
            // token.
            UpdateToken<bool> updateToken = (UpdateToken<bool>)response.UserToken;
            interpretResponse.UserToken = updateToken.UserToken;
            if (updateToken.Callback.IsNotNull())
            {
                updateToken.Callback(interpretResponse);
            }
        }

        private ResponseMessage<KindredData<bool>> InterpretResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<bool> data = null;
            // On failure the data stays null, but the result info and receive timestamp are still
            // passed on.
            if (response.ResultInfo.IsSuccess)
            {
                bool value = GetIsValid(response.ResponseData.Value_Data.Value);
                data = GetFullData(value, response.ReceiveTimeStamp);
            }
            // The token here is still the inner one; ReadCallback and WriteCallback replace it
            // with the caller's own token.
            return new ResponseMessage<KindredData<bool>>(response.UserToken, response.ResultInfo, data, response.ReceiveTimeStamp);
        }

        public KindredData<bool> LastRead { get; private set; }
        KindredData IChangingValue.LastRead
        {
            [DebuggerStepThrough]
            get { return LastRead; }
        }

        public IEventSource EventSource
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            // Adapts the non-generic callback with a lambda; a null callback stays null, so
            // ReadCallback invokes nothing.
            this.BeginRead(priority, userToken, callback.IsNull() ? null : new Response<KindredData<bool>>(r => { callback(r); }));
        }

        public CanWorkResult CanRead()
        {
            return Parameter.InternalValue.CanRead();
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return this.SynchronousRead(priority);
        }
        #endregion
        #region IWritableValue<bool> Members
        public void BeginWrite(bool data, MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
        {
            // Writing false is rejected with an exception before anything is sent.
            if (!data)
            {
                throw new ArgumentOutOfRangeException("Can only write 'true'.  There is no parameter value for 'false'.");
            }

            // Because only true gets this far, the raw value written is always
            // m_validInternalValue.
            DsiInternalValue internalData = new DsiInternalValue(GetParValue(data), Parameter.Descriptor.ParameterType);
            Parameter.InternalValue.BeginWrite(internalData, priority, new UpdateToken<bool>(userToken, callback), WriteCallback);
        }

        public CanWorkResult CanWrite()
        {
            return Parameter.InternalValue.CanWrite();
        }

        public void LoadConfigData(int parData, DateTime utcTimeStamp, LoadConfigOptions options)
        {
            ((DsiParameterItem)Parameter).LoadConfigData(new DsiParameterItemConfigDataV2() { Value = (ushort)parData }, utcTimeStamp, options);
            // The parameter is first loaded with parData truncated to ushort. Then the boolean is
            // refreshed from that value, which also fires the data-read event.
            UpdateValue(GetIsValid(parData), utcTimeStamp);
        }

        public ResponseMessage<KindredData<bool>> SynchronousWrite(bool data, MessagePriority priority)
        {
            if (!data)
            {
                throw new ArgumentOutOfRangeException("Can only write 'true'.  There is no parameter value for 'false'.");
            }

            DsiInternalValue internalData = new DsiInternalValue(GetParValue(data), Parameter.Descriptor.ParameterType);
            ResponseMessage<KindredData<DsiInternalValue>> response = Parameter.InternalValue.SynchronousWrite(internalData, priority);
            return InterpretWriteResponse(response);
        }

        private void WriteCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            ResponseMessage<KindredData<bool>> interpretWriteResponse = InterpretWriteResponse(response);
            UpdateToken<bool> updateToken = (UpdateToken<bool>)response.UserToken;
            interpretWriteResponse.UserToken = updateToken.UserToken;
            if (updateToken.Callback.IsNotNull())
            {
                updateToken.Callback(interpretWriteResponse);
            }
        }

        /// <summary>
        /// Interprets the value echoed back by the write the same way a read is interpreted, so the
        /// result shows what the device accepted.
        /// </summary>
        private ResponseMessage<KindredData<bool>> InterpretWriteResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<bool> data = null;
            if (response.ResultInfo.IsSuccess)
            {
                bool value = GetIsValid(response.ResponseData.Value_Data.Value);
                data = GetFullData(value, response.ReceiveTimeStamp);
            }
            return new ResponseMessage<KindredData<bool>>(response.UserToken, response.ResultInfo, data, response.ReceiveTimeStamp);
        }

        public ResultInfo TryParse(string strData, out KindredData<bool> data)
        {
            data = null;
            bool intData;
            // Only "true" or "false", in any case, parse; "1" or "yes" give an invalid-value error
            // and null data.
            if (!bool.TryParse(strData, out intData))
            {
                return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Resources.UnableToParse));
            }
            data = GetFullData(intData, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
        }

        public ValidateResponse<bool> Validate(bool data)
        {
            // Accepts every value, even false, which the write methods then reject.
            return new ValidateResponse<bool>(data);
        }
        #endregion
    }
}
