using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.DataModel.UseComm;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    #region Class Pf520MultiDriveCfg
    /// <summary>
    /// Represents an object that allows reading and writing of writable parameters.
    /// </summary>
    class Pf520MultiDriveCfg : IPf520MultiDriveCfg
    {
        private DsiModuleData m_owner;  //Owner of this object; 

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="parameter"></param>
        public Pf520MultiDriveCfg(DsiModuleData owner, IDsiParameterItem parameter)
        {
            m_owner = owner;
            Parameter = parameter;
        }

        /// <summary>
        /// Whether an external device is using multidrive functionality.
        /// </summary>
        public IDsiParameterItem Parameter { get; private set; }

        #region IUpdateValue Members

        /// <summary>
        /// Updates the value of this item as an outside entity but this item's device should
        /// be treated as the authorized source of the update.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="timestamp">Timestamp.</param>
        /// <remarks>This method is used to provide a data item with new values within
        /// its own data group.  By default, only group aggregators should be the callers of this method.
        /// The use cases should be a hardware read or a cached read.  A group aggregator should normally be configured
        /// to not allow updating by an external entity.
        /// External updates for this data item would be transmitted to the underlying device if possible.</remarks>
        public void UpdateValue(bool value, DateTime timestamp)
        {
            KindredData<bool> fullData;
            // Building the value and assigning LastRead happen together under the lock so
            // concurrent updates cannot interleave. The event is raised after the lock is
            // released, so handlers never run while it is held.
            lock (this)
            {
                fullData = GetFullData(value, timestamp);
                LastRead = fullData;
            }

            m_owner.FireDataRead(new DataChangingDatum(fullData, this, ResultInfo.GetSuccessResult()));
        }

        #endregion

        #region Utility

        /// <summary>
        /// Converts data for this DSI to a full <see cref="KindredData{T}"/>.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="timestamp">Time stamp.</param>
        /// <returns>KindredData.</returns>
        protected KindredData<bool> GetFullData(bool value, DateTime timestamp)
        {
            // True maps to 1 and false to 0. The same number fills both the double and the decimal
            // fields of the full data.
            decimal dec = value ? 1 : 0;
            return new KindredData<bool>(timestamp, value, value.ToString(), (double)dec, dec);
        }

        /// <summary>
        /// Attempts to get the actual boolean value from the given int value.
        /// </summary>
        /// <param name="parValue"></param>
        /// <returns></returns>
        public bool GetIsValid(int parValue)
        {
            // The flag is stored as a number, so reading it is an equality test against the value
            // a write of true would send now. The result changes with this module's port and the
            // primary module's master type, so the same stored number can read true under one
            // setup and false under another.
            return parValue == GetParValue( true );
        }

        /// <summary>
        /// Gets an integer value suitable to pass to device depending on whether is valid.
        /// </summary>
        /// <param name="valid">if set to <c>true</c> [valid].</param>
        /// <returns></returns>
        public int GetParValue(bool valid)
        {
            if (valid)
            {
                // A module on a port above zero is a drive behind a master, so it always writes 0.
                // Only a module on port zero or below goes on to the primary module's master type.
                if (m_owner.Port > 0)
                {
                    return 0;
                }
                else if (m_owner.Node.PrimaryModule.IsNull())
                {
                    // With no primary module there is no master type to send, so the parameter's
                    // default is used.
                    return Parameter.DefaultInternalData.Value_Data.Value;
                }
                IDsiCommModbus commModbus;
                if (m_owner.Node.PrimaryModule.Data_TryGetValue<IDsiCommModbus>(out commModbus))
                {
                    // The master type enum is cast to its underlying number, so the enum values
                    // are the numbers written to the device.
                    return (int)commModbus.MasterType;
                }
            }

            // This covers false, and a primary module that has no IDsiCommModbus data. Both give
            // the parameter default.
            return Parameter.DefaultInternalData.Value_Data.Value;
        }

        #endregion

        #region IPf520MultiDriveCfg Members

        public IDsiModuleData Owner { get { return m_owner; } }

        /// <summary>
        /// Upcasts the given data into the full data type.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public KindredData<bool> GetFullValue(bool value)
        {
            return GetFullData(value, DateTime.UtcNow);
        }

        /// <summary>
        /// Begins an asynchronous read of this value.
        /// </summary>
        /// <param name="priority">Message priority.</param>
        /// <param name="userToken">Token supplied back when a response is received.</param>
        /// <param name="callback">Callback for a response.  Set to null to disable callbacks.</param>
        /// <remarks>This method is the preferred read method.</remarks>
        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
        {
            // The caller's token and callback travel inside an UpdateToken so that ReadCallback
            // can convert the raw value to bool before handing it back.
            Parameter.InternalValue.BeginRead(priority,
                new UpdateToken<bool>(userToken, callback), ReadCallback);
        }

        /// <summary>
        /// Reads the value synchronously.
        /// </summary>
        /// <param name="priority">Message Priority.</param>
        /// <returns>Result of the read operation.</returns>
        /// <remarks>Normal error handling does not apply to this method.</remarks>
        public ResponseMessage<KindredData<bool>> SynchronousRead(MessagePriority priority)
        {
            ResponseMessage<KindredData<DsiInternalValue>> response = Parameter.InternalValue.SynchronousRead(priority);

            return InterpretResponse(response);
        }

        /// <summary>
        /// Receives response data from base reader and calls actual callback.
        /// </summary>
        /// <param name="response"></param>
        private void ReadCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            ResponseMessage<KindredData<bool>> fix = InterpretResponse(response);
            // The cast holds only because BeginRead always passes an UpdateToken. A user token
            // supplied in any other way would fail here.
            UpdateToken<bool> token = (UpdateToken<bool>)response.UserToken;
            // The caller's original token replaces the wrapper, so the caller never sees the
            // UpdateToken.
            fix.UserToken = token.UserToken;
            if (token.Callback.IsNotNull())
            {
                token.Callback(fix);
            }
        }

        /// <summary>
        /// Given a response of the base internal type, create a styled response of the 
        /// correct outside data type.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private ResponseMessage<KindredData<bool>> InterpretResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<bool> data = null;
            // On failure the data stays null, while the result info and timestamp are still passed
            // through.
            if (response.ResultInfo.IsSuccess)
            {
                bool isValid = GetIsValid(response.ResponseData.Value_Data.Value);

                data = GetFullData(isValid, response.ReceiveTimeStamp);
            }
            return new ResponseMessage<KindredData<bool>>(response.UserToken, response.ResultInfo, data,
                response.ReceiveTimeStamp);
        }

        #endregion

        #region IChangingValue<KindredData<bool>> Members

        /// <summary>
        /// Last Updated Data.  Null if never updated.
        /// </summary>
        public KindredData<bool> LastRead { get; private set; }

        //Explicitly declare for interface
        KindredData IChangingValue.LastRead { get { return LastRead; } }

        #endregion

        #region IEventSource Members

        public IEventSource EventSource { get { return m_owner; } }

        #endregion

        #region IReadableValue Members

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            // A null callback is passed on as null rather than wrapped, so no empty delegate is
            // created. The lambda forwards the typed response to the untyped callback.
            BeginRead(priority, userToken, callback.IsNull() ? null :
                delegate(ResponseMessage<KindredData<bool>> r) { callback(r); });
        }
        public CanWorkResult CanRead()
        {
            return Parameter.InternalValue.CanRead();
        }
        //Explicitly declare for interface
        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        #endregion

        #region IWritableValue<bool> Members

        public void BeginWrite(bool data, MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
        {
            // False has no parameter value of its own, because any number other than the current
            // true value already reads as false. Writing is therefore limited to true.
            if (!data)
            {
                throw new ArgumentOutOfRangeException("Can only write 'true'.  There is no parameter value for 'false'.");
            }

            DsiInternalValue value = new DsiInternalValue(GetParValue(data), 
                                                          Parameter.Descriptor.ParameterType);
            Parameter.InternalValue.BeginWrite(value, priority, new UpdateToken<bool>(userToken, callback),
                WriteCallback);
        }

        public CanWorkResult CanWrite()
        {
            return Parameter.InternalValue.CanWrite();
        }

        /// <summary>
        /// Called to set configuration data only.  Does NOT communicate with device (except to write a default negative value).
        /// </summary>
        /// <param name="parDdata">The par ddata.</param>
        /// <param name="utcTimeStamp">The UTC time stamp.</param>
        /// <param name="options">The options.</param>
        public void LoadConfigData(Int32 parDdata, DateTime utcTimeStamp, LoadConfigOptions options)
        {
            ((DsiParameterItem)Parameter).LoadConfigData(new DsiParameterItemConfigDataV2() { Value = (ushort)parDdata }, utcTimeStamp, options);
            // The stored number is saved first, then turned back into a bool for LastRead and the
            // read event. LastRead is only as current as the port and master type at this moment.
            UpdateValue(GetIsValid(parDdata), utcTimeStamp);
        }

        public ResponseMessage<KindredData<bool>> SynchronousWrite(bool data, MessagePriority priority)
        {
            if (!data)
            {
                throw new ArgumentOutOfRangeException("Can only write 'true'.  There is no parameter value for 'false'.");
            }

            DsiInternalValue value = new DsiInternalValue(GetParValue(data),
                                                          Parameter.Descriptor.ParameterType);
            ResponseMessage<KindredData<DsiInternalValue>> response = 
                Parameter.InternalValue.SynchronousWrite(value, priority);

            return InterpretWriteResponse(response);
        }

        private void WriteCallback(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            ResponseMessage<KindredData<bool>> fix = InterpretWriteResponse(response);

            UpdateToken<bool> token = (UpdateToken<bool>)response.UserToken;
            fix.UserToken = token.UserToken;
            if (token.Callback.IsNotNull())
            {
                token.Callback(fix);
            }
        }

        /// <summary>
        /// Given a response of the base internal type, create a styled response of the 
        /// correct outside data type.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private ResponseMessage<KindredData<bool>> InterpretWriteResponse(ResponseMessage<KindredData<DsiInternalValue>> response)
        {
            KindredData<bool> data = null;
            if (response.ResultInfo.IsSuccess)
            {
                // The value echoed back by the write is checked again, so a write the device
                // changes shows up as false.
                bool isValid = GetIsValid(response.ResponseData.Value_Data.Value);

                data = GetFullData(isValid, response.ReceiveTimeStamp);
            }
            return new ResponseMessage<KindredData<bool>>(response.UserToken, response.ResultInfo, data,
                response.ReceiveTimeStamp);
        }

        #endregion

        #region IParsable<KindredData<bool>> Members

        public ResultInfo TryParse(string strData, out KindredData<bool> data)
        {
            data = null;
            bool boolData;
            if (!bool.TryParse(strData, out boolData))
            {
                // Only the strings that bool.TryParse accepts, "true" or "false" in any case, can
                // be parsed. Any other string returns an error and data stays null.
                return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), Properties.Resources.UnableToParse));
            }
            data = this.GetFullData(boolData, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region IValidateAble<KindredData<bool>> Members

        public ValidateResponse<bool> Validate(bool data)
        {
            return new ValidateResponse<bool>( data);
        }

        #endregion
    }
    #endregion
}
