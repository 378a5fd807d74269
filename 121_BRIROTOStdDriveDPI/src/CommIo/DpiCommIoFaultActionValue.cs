/*
 * Presents one enum-typed drive parameter as a typed fault-action value, converting between its
 * raw unsigned integer and the DpiFaultAction enum. Reads, writes and validation go through
 * Parameter.InternalValue, and InterpretResponse turns each raw reply into KindredData carrying
 * the enum, a display string and numeric forms. Asynchronous calls wrap the caller's token and
 * callback in an UpdateToken, which ReadWriteCallback unwraps when the reply arrives. UpdateValue
 * refreshes LastRead and raises a data-read event on the owning module.
 */
using System;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal class DpiCommIoFaultActionValue : IDpiCommIoFaultActionValue, IUpdatable
    {
        #region Data Members

        /// <summary>
        /// Owner.Owner is the event source handed out by EventSource, and UpdateValue casts it to
        /// ModuleData, so it must be a ModuleData instance.
        /// </summary>
        public IDpiCommIoFaultAction Owner { get; private set; }
        public IDpiParameterInstanceEnum Parameter { get; private set; }

        #endregion Data Members


        #region Construction & Destruction

        public DpiCommIoFaultActionValue( IDpiCommIoFaultAction owner, IDpiParameterInstanceEnum parameter )
        {
            Owner = owner;
            Parameter = parameter;

            // LastRead is seeded from the parameter's cached reading, so a data-read event is
            // already fired while the constructor runs.
            var initData = parameter.InternalValue.LastRead;
            UpdateValue( initData.Value_Data.GetUIntToWrite(), initData.UtcTimeStamp );
        }
        #endregion Construction & Destruction


        #region Methods

        public void UpdateValue( uint value, DateTime timestamp )
        {
            // The raw number is cast to the enum without a range check, so a value with no named
            // member is still stored.
            var valueData = GetFullData( (DpiFaultAction)value, timestamp );
            LastRead = valueData;

            ((ModuleData)Owner.Owner).FireDataRead( new DataChangingDatum( valueData, this, ResultInfo.GetSuccessResult() ) );
        }

        /// <summary>
        /// On failure fullData stays null, while the result info, token and receive time are passed
        /// through unchanged.
        /// </summary>
        private ResponseMessage<KindredData<DpiFaultAction>> InterpretResponse( ResponseMessage<KindredData<BasicParameters.DpiParameterData>> response )
        {
            KindredData<DpiFaultAction> fullData = null;
            if( response.ResultInfo.IsSuccess )
            {
                fullData = GetFullData( (DpiFaultAction)response.ResponseData.Value_Data.GetUIntToWrite(), response.ReceiveTimeStamp );
            }

            return new ResponseMessage<KindredData<DpiFaultAction>>( response.UserToken, response.ResultInfo, fullData, response.ReceiveTimeStamp );
        }

        private KindredData<DpiFaultAction> GetFullData( DpiFaultAction value, DateTime timestamp )
        {
            string strVal;
            // The lookup key is the low byte of the value in an unchecked context, so 258 would
            // look up key 2.
            if( !Parameter.EnumValues.TryGetValue( (byte)value, out strVal ) )
            {
                // Without a table entry, the enum's own name is used, or its digits if it has no
                // named member.
                strVal = value.ToString();
            }

            // The same number is stored in double and decimal form next to the enum and its text.
            return new KindredData<DpiFaultAction>( timestamp, value, strVal, (double)value, (decimal)value );
        }

        private void ReadWriteCallback( ResponseMessage<KindredData<BasicParameters.DpiParameterData>> response )
        {
            var newResp = InterpretResponse( response );
            // The cast holds because BeginRead and BeginWrite both pass an UpdateToken as the user
            // token.
            var userToken = (UpdateToken<DpiFaultAction>)response.UserToken;
            // The caller sees its own token, not the internal wrapper.
            newResp.UserToken = userToken.UserToken;
            if( userToken.Callback.IsNotNull() )
            {
                userToken.Callback.Invoke( newResp );
            }
        }

        public void BeginRead( MessagePriority priority, object userToken, Response<KindredData<DpiFaultAction>> callback )
        {
            Parameter.InternalValue.BeginRead( priority, new UpdateToken<DpiFaultAction>( userToken, callback ), ReadWriteCallback );
        }

        public ResponseMessage<KindredData<DpiFaultAction>> SynchronousRead( MessagePriority priority )
        {
            var response = Parameter.InternalValue.SynchronousRead( priority );
            return InterpretResponse( response );
        }

        #endregion Methods


        #region IReadableValue<DpiFaultAction> Members

        public KindredData<DpiFaultAction> LastRead { get; private set; }


        #endregion IReadableValue<DpiFaultAction> Members


        #region IChangingValue Members

        KindredData IChangingValue.LastRead { [System.Diagnostics.DebuggerStepThrough] get { return LastRead; } }


        public IEventSource EventSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return Owner.Owner; }
        }


        public void BeginRead( MessagePriority priority, object userToken, Response callback )
        {
            // A null callback stays null, so ReadWriteCallback skips the call; otherwise the typed
            // reply is forwarded to the untyped delegate.
            this.BeginRead( priority, userToken, callback.IsNull() ? (Response<KindredData<DpiFaultAction>>)null : (r)=>{ callback( r ); } );
        }


        public CanWorkResult CanRead()
        {
            return Parameter.InternalValue.CanRead();
        }


        ResponseMessage IReadableValue.SynchronousRead( MessagePriority priority )
        {
            return this.SynchronousRead( priority );
        }
        #endregion IChangingValue Members


        #region IWritableValue<DpiFaultAction> Members

        public void BeginWrite( DpiFaultAction data, MessagePriority priority, object userToken, Response<KindredData<DpiFaultAction>> callback )
        {
            // The enum is sent as its unsigned integer, encoded according to the parameter's
            // descriptor.
            var cipData = BasicParameters.DpiParameterData.Create( (uint)data, Parameter.Descriptor );
            Parameter.InternalValue.BeginWrite( cipData, priority, new UpdateToken<DpiFaultAction>( userToken, callback ), ReadWriteCallback );
        }

        public CanWorkResult CanWrite()
        {
            return Parameter.InternalValue.CanWrite();
        }

        public ResponseMessage<KindredData<DpiFaultAction>> SynchronousWrite( DpiFaultAction data, MessagePriority priority )
        {
            var cipData = BasicParameters.DpiParameterData.Create( (uint)data, Parameter.Descriptor );
            var resp = Parameter.InternalValue.SynchronousWrite( cipData, priority );
            return InterpretResponse( resp );
        }

        public ResultInfo TryParse( string strData, out KindredData<DpiFaultAction> data )
        {
            data = null;
            DpiFaultAction val;
            KindredData<BasicParameters.DpiParameterData> scaledData;
            // Parsing is done by the scaled parameter view; the enum is then taken from its
            // integer form.
            var ret = Parameter.ScaledValue.TryParse( strData, out scaledData );
            if( ret.IsSuccess )
            {
                val = (DpiFaultAction)scaledData.Value_Integer;
                data = new KindredData<DpiFaultAction>( scaledData.UtcTimeStamp, val, scaledData.Value_String, scaledData.Value_Real, scaledData.Value_Integer );
            }

            return ret;
        }

        public ValidateResponse<DpiFaultAction> Validate( DpiFaultAction data )
        {
            var valResp = Parameter.InternalValue.Validate( DpiParameterData.Create( (uint)data, Parameter.Descriptor ) );
            // The validated value is cast back to the enum, and its result info, timestamp and
            // token are copied across.
            return new ValidateResponse<DpiFaultAction>( (DpiFaultAction)valResp.ResponseData.GetUIntToWrite() ) { ReceiveTimeStamp = valResp.ReceiveTimeStamp, ResultInfo = valResp.ResultInfo, UserToken = valResp.UserToken };
        }
        #endregion IWritableValue<DpiFaultAction> Members
    }
}
