/*
 * Wraps one enum-typed drive parameter as a peer I/O status value, mapping its raw unsigned
 * integer to DpiPeerStatus. Every read, write and validation is delegated to
 * Parameter.InternalValue, and InterpretResponse rebuilds each reply as KindredData with the enum,
 * a display name and numeric forms. For asynchronous requests the caller's token and callback
 * travel inside an UpdateToken that ReadWriteCallback unpacks. UpdateValue stores the new LastRead
 * and raises a data-read event through the owning module.
 */
using System;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    internal class DpiPeerIoStatusValue : IDpiPeerIoStatusValue
    {
        #region Data Members

        /// <summary>
        /// Owner.Owner is cast to ModuleData when firing events and is also returned as
        /// EventSource.
        /// </summary>
        public IDpiPeerIo Owner { get; private set; }
        public IDpiParameterInstanceEnum Parameter { get; private set; }

        #endregion Data Members


        #region Construction & Destruction

        public DpiPeerIoStatusValue( IDpiPeerIo owner, IDpiParameterInstanceEnum parameter )
        {
            Owner = owner;
            Parameter = parameter;

            // The parameter's last cached reading initialises LastRead, which already fires a
            // data-read event during construction.
            var initData = parameter.InternalValue.LastRead;
            UpdateValue( initData.Value_Data.GetUIntToWrite(), initData.UtcTimeStamp );
        }
        #endregion Construction & Destruction


        #region Methods

        public void UpdateValue( uint value, DateTime timestamp )
        {
            // There is no range check, so numbers without a matching DpiPeerStatus member are kept
            // as they are.
            var valueData = GetFullData( (DpiPeerStatus)value, timestamp );
            LastRead = valueData;

            ((ModuleData)Owner.Owner).FireDataRead( new DataChangingDatum( valueData, this, ResultInfo.GetSuccessResult() ) );
        }

        /// <summary>
        /// A failed reply yields null data, while the result info, token and receive time are still
        /// carried over.
        /// </summary>
        private ResponseMessage<KindredData<DpiPeerStatus>> InterpretResponse( ResponseMessage<KindredData<BasicParameters.DpiParameterData>> response )
        {
            KindredData<DpiPeerStatus> fullData = null;
            if( response.ResultInfo.IsSuccess )
            {
                fullData = GetFullData( (DpiPeerStatus)response.ResponseData.Value_Data.GetUIntToWrite(), response.ReceiveTimeStamp );
            }

            return new ResponseMessage<KindredData<DpiPeerStatus>>( response.UserToken, response.ResultInfo, fullData, response.ReceiveTimeStamp );
        }

        private KindredData<DpiPeerStatus> GetFullData( DpiPeerStatus value, DateTime timestamp )
        {
            string strVal;
            // The enum table is keyed by byte, so only the low eight bits of the value are used
            // for the lookup.
            if( !Parameter.EnumValues.TryGetValue( (byte)value, out strVal ) )
            {
                // The enum name, or the number as text, is used when the table has no entry.
                strVal = value.ToString();
            }

            return new KindredData<DpiPeerStatus>( timestamp, value, strVal, (double)value, (decimal)value );
        }

        private void ReadWriteCallback( ResponseMessage<KindredData<BasicParameters.DpiParameterData>> response )
        {
            var newResp = InterpretResponse( response );
            // BeginRead and BeginWrite always supply an UpdateToken, which makes this cast valid.
            var userToken = (UpdateToken<DpiPeerStatus>)response.UserToken;
            // The wrapper is swapped for the caller's original token before the reply is passed
            // on.
            newResp.UserToken = userToken.UserToken;
            if( userToken.Callback.IsNotNull() )
            {
                userToken.Callback.Invoke( newResp );
            }
        }

        public void BeginRead( MessagePriority priority, object userToken, Response<KindredData<DpiPeerStatus>> callback )
        {
            Parameter.InternalValue.BeginRead( priority, new UpdateToken<DpiPeerStatus>( userToken, callback ), ReadWriteCallback );
        }

        public ResponseMessage<KindredData<DpiPeerStatus>> SynchronousRead( MessagePriority priority )
        {
            var response = Parameter.InternalValue.SynchronousRead( priority );
            return InterpretResponse( response );
        }

        #endregion Methods


        #region IReadableValue<DpiPeerStatus> Members

        public KindredData<DpiPeerStatus> LastRead { get; private set; }


        #endregion IReadableValue<DpiPeerStatus> Members


        #region IChangingValue Members

        KindredData IChangingValue.LastRead { [System.Diagnostics.DebuggerStepThrough] get { return LastRead; } }


        public IEventSource EventSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return Owner.Owner; }
        }


        public void BeginRead( MessagePriority priority, object userToken, Response callback )
        {
            // A missing callback is passed down as null, and ReadWriteCallback then invokes
            // nothing.
            this.BeginRead( priority, userToken, callback.IsNull() ? (Response<KindredData<DpiPeerStatus>>)null : (r)=>{ callback( r ); } );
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


        #region Write Members

        public void BeginWrite( DpiPeerStatus data, MessagePriority priority, object userToken, Response<KindredData<DpiPeerStatus>> callback )
        {
            // The descriptor decides how the enum's unsigned integer is packed for the drive.
            var cipData = BasicParameters.DpiParameterData.Create( (uint)data, Parameter.Descriptor );
            Parameter.InternalValue.BeginWrite( cipData, priority, new UpdateToken<DpiPeerStatus>( userToken, callback ), ReadWriteCallback );
        }

        public CanWorkResult CanWrite()
        {
            return Parameter.InternalValue.CanWrite();
        }

        public ResponseMessage<KindredData<DpiPeerStatus>> SynchronousWrite( DpiPeerStatus data, MessagePriority priority )
        {
            var cipData = BasicParameters.DpiParameterData.Create( (uint)data, Parameter.Descriptor );
            var resp = Parameter.InternalValue.SynchronousWrite( cipData, priority );
            return InterpretResponse( resp );
        }

        public ResultInfo TryParse( string strData, out KindredData<DpiPeerStatus> data )
        {
            data = null;
            DpiPeerStatus val;
            KindredData<BasicParameters.DpiParameterData> scaledData;
            // The scaled view parses the text, and a failed parse leaves data null while returning
            // its result.
            var ret = Parameter.ScaledValue.TryParse( strData, out scaledData );
            if( ret.IsSuccess )
            {
                val = (DpiPeerStatus)scaledData.Value_Integer;
                data = new KindredData<DpiPeerStatus>( scaledData.UtcTimeStamp, val, scaledData.Value_String, scaledData.Value_Real, scaledData.Value_Integer );
            }

            return ret;
        }

        public ValidateResponse<DpiPeerStatus> Validate( DpiPeerStatus data )
        {
            var valResp = Parameter.InternalValue.Validate( DpiParameterData.Create( (uint)data, Parameter.Descriptor ) );
            // The value returned by validation may differ from the input, and it is converted back
            // to the enum.
            return new ValidateResponse<DpiPeerStatus>( (DpiPeerStatus)valResp.ResponseData.GetUIntToWrite() ) { ReceiveTimeStamp = valResp.ReceiveTimeStamp, ResultInfo = valResp.ResultInfo, UserToken = valResp.UserToken };
        }
        #endregion Write Members
    }
}
