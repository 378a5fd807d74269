/*
 * Wraps a reference parameter of a drive node as a writable value that accepts DpiParameterData,
 * uint, float, double or string input. Input is range-checked against limits the owner has already
 * read. For a non-internal instance it is converted from scaled user units to unscaled form, and
 * the resulting unsigned word is written through the node's command reference. Each input type has
 * a synchronous and an asynchronous write, string input is parsed to DpiParameterData first, and
 * the shorter overloads forward with a null command. Initialize must run before any write, since
 * it captures the command reference. Reads never reach the device: read calls return a canceled
 * result, and LastRead mirrors LastWritten.
 */
using System;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities.AddInBase;
using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    /// <summary>
    /// The isInternal flag fixes three choices: which limits Validate uses, whether values go
    /// through TryUnscaleValue before sending, and which reference template TryParse fills.
    /// </summary>
    internal class DpiReferenceValue : IDpiReferenceValue, IDpiBasicParameterValue
    {
        /// <summary>
        /// The reference this value belongs to. It supplies the min/max limits, value conversion
        /// (GetValue), scaling (TryUnscaleValue), parse templates and the packing of command data.
        /// </summary>
        DpiReference m_owner;
        /// <summary>
        /// Null until Initialize runs. Every write path dereferences it, so no write can succeed
        /// before initialization.
        /// </summary>
        DpiCommandReferenceValue m_cmdRef;
        /// <summary>
        /// True means callers pass unscaled (internal) values, which are sent as they are. False
        /// means callers pass scaled user values, which are checked against scaled limits and
        /// unscaled before sending.
        /// </summary>
        readonly bool m_isInternal;

        public DpiReferenceValue( DpiReference owner, bool isInternal )
        {
            m_owner = owner;
            m_isInternal = isInternal;
            // LastWritten starts as a zero placeholder with a DateTime.MinValue timestamp. Until
            // SetLastWritten is called, LastRead reports this zero value.
            LastWritten = GetDefaultLastWritten( DateTime.MinValue, isInternal );
        }

        /// <summary>
        /// Builds a zero-valued KindredData: a DpiReal of 0 carrying the internal flag, the string
        /// form of 0, and 0 for both the real and the integer parts. The caller picks the
        /// timestamp, so it can also serve as a dated default elsewhere.
        /// </summary>
        internal static KindredData<DpiParameterData> GetDefaultLastWritten( DateTime timestamp, bool isInternal )
        {
            return new KindredData<DpiParameterData>( timestamp, new DpiReal( 0, isInternal ), 0.ToString(), 0, 0 ); 
        }


        /// <summary>
        /// Write permission is decided entirely by the owner's owner. This value adds no conditions
        /// of its own.
        /// </summary>
        public CanWorkResult CanWrite()
        {
            return Owner.Owner.CanWrite();
        }

        /// <summary>
        /// Casts the node's command reference to the concrete DpiCommandReferenceValue. If the node
        /// holds another implementation, the cast throws InvalidCastException.
        /// </summary>
        internal void Initialize()
        {
            m_cmdRef = (DpiCommandReferenceValue)(m_owner.Owner.Node.CommandReference );
        }
        #region IDpiReferenceValue Members

        /// <summary>
        /// Returns the reference passed to the constructor. The explicit
        /// IDpiBasicParameterValue.Owner further down returns null instead.
        /// </summary>
        public IDpiReference Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// Runs validate, then unscale (only for non-internal values), then a blocking write of the
        /// packed command word. Any failure before the write is returned at once, with no data and
        /// no device traffic.
        /// </summary>
        public ResponseMessage<KindredData<DpiParameterData>> SynchronousWrite( DpiParameterData data, uint? command, MessagePriority priority )
        {
            //TRY TO VALIDATE SCALED VALUE
            ValidateResponse<DpiParameterData> valResponse = this.Validate( data );
            if( !valResponse.ResultInfo.IsSuccess )
                return new ResponseMessage<KindredData<DpiParameterData>>( valResponse.ResultInfo );

            //TRY TO UNSCALE VALUE
            DpiParameterData newValue;
            if( !m_isInternal /*scale logic only applies to user values*/)
            {
                // TryUnscaleValue turns the scaled user value into the unscaled form whose
                // GetUIntToWrite result is what reaches the drive.
                var result = m_owner.TryUnscaleValue( data, out newValue );
                if( !result.IsSuccess )
                    return new ResponseMessage<KindredData<DpiParameterData>>( result );
            }
            else
            {
                // Internal values are already unscaled, so they are sent unchanged.
                newValue = data;
            }

            //WRITE DATA VALUE TO CMD REF
            ResponseMessage response = m_cmdRef.SynchronousWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority );

            //RETURN
            KindredData<DpiParameterData> returnValue = new KindredData<DpiParameterData>( response.ReceiveTimeStamp, data, data.ToString(), data.Value_Real, data.Value_Integer );
            // The returned data describes the value as the caller gave it, scaled for a
            // non-internal instance, not the raw word sent. It is stamped with the command
            // response's receive time. The user token is null because the synchronous path has
            // none.
            return new ResponseMessage<KindredData<DpiParameterData>>( null, response.ResultInfo, returnValue, response.ReceiveTimeStamp );
        }

        /// <summary>
        /// Asynchronous form of the DpiParameterData write. Validation and unscale failures are
        /// posted to the callback through ThreadInvoker rather than returned, and the drive is not
        /// contacted.
        /// </summary>
        public void BeginWrite( DpiParameterData data, uint? command, MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback )
        {
            //TRY TO VALIDATE SCALED VALUE
            ValidateResponse<DpiParameterData> valResponse = this.Validate( data );
            if( !valResponse.ResultInfo.IsSuccess )
            {
                ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<DpiParameterData>>( userToken, valResponse.ResultInfo, null, DateTime.UtcNow ) );
                return;
            }

            //TRY TO UNSCALE VALUE
            DpiParameterData newValue;
            if( !m_isInternal /*scale logic only applies to user values*/)
            {
                var result = m_owner.TryUnscaleValue( data, out newValue );
                if( !result.IsSuccess )
                {
                    // The failure message carries the caller's token and no data, so the callback
                    // can match it to its request.
                    ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<DpiParameterData>>( userToken, result, null, DateTime.UtcNow ) );
                    return;
                }
            }
            else
            {
                newValue = data;
            }

            //WRITE DATA VALUE TO CMD REF
            KindredData<DpiParameterData> returnValue = new KindredData<DpiParameterData>( DateTime.UtcNow, data, data.ToString(), data.Value_Real, data.Value_Integer );
            // UpdateTokenData bundles the caller's token, the prepared return value and the
            // callback into the command reference's user token. WriteHandler uses it to rebuild a
            // response typed for the caller. The return value is stamped when the write starts,
            // not when it completes.
            m_cmdRef.BeginWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority, new UpdateTokenData<DpiParameterData>( userToken, returnValue, callback ), new Response<KindredData<CommandReference>>( WriteHandler<DpiParameterData> ) ); 
        }
        /// <summary>
        /// Completion handler for every asynchronous write. TData must match the type used when the
        /// UpdateTokenData was created, or the cast throws. The command response's result and
        /// receive time are combined with the data prepared at send time, and the callback is
        /// skipped when none was given.
        /// </summary>
        void WriteHandler<TData>( ResponseMessage<KindredData<CommandReference>> response )
        {
            UpdateTokenData<TData> token = (UpdateTokenData<TData>)response.UserToken;

            ResponseMessage<KindredData<TData>> ret = new ResponseMessage<KindredData<TData>>( token.UserToken, response.ResultInfo, token.Data, response.ReceiveTimeStamp );

            if( token.Callback.IsNotNull() )
                token.Callback( ret );
        }



        /// <summary>
        /// The raw uint is validated first, which converts it once through GetValue. It is then
        /// converted again here to get the DpiParameterData to send, unscaled when the instance is
        /// not internal.
        /// </summary>
        public ResponseMessage<KindredData<UInt32>> SynchronousWrite( UInt32 data, uint? command, MessagePriority priority )
        {
            DpiParameterData newValue, scaled;

            //TRY TO VALIDATE SCALED VALUE
            ValidateResponse<UInt32> valResponse = this.Validate( data );
            if( !valResponse.ResultInfo.IsSuccess )
                return new ResponseMessage<KindredData<UInt32>>( valResponse.ResultInfo );

            //TRY TO GET MemData
            ResultInfo result = m_owner.GetValue( data, m_isInternal, out scaled );
            if( !result.IsSuccess )
                return new ResponseMessage<KindredData<uint>>( result );

            //TRY TO UNSCALE VALUE
            if( !m_isInternal /*scale logic only applies to user values*/)
            {
                result = m_owner.TryUnscaleValue( scaled, out newValue );
                if( !result.IsSuccess )
                    return new ResponseMessage<KindredData<UInt32>>( result );
            }
            else
            {
                newValue = scaled;
            }

            //WRITE DATA VALUE TO CMD REF
            ResponseMessage response = m_cmdRef.SynchronousWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority );

            //RETURN
            KindredData<UInt32> returnValue = new KindredData<UInt32>( response.ReceiveTimeStamp, data, scaled.ToString(), scaled.Value_Real, scaled.Value_Integer );
            // The result keeps the caller's uint as its value, while the string, real and integer
            // parts come from the converted value. This lets the caller see how its number was
            // interpreted.
            return new ResponseMessage<KindredData<UInt32>>( null, response.ResultInfo, returnValue, response.ReceiveTimeStamp );
        }

        /// <summary>
        /// All checks run inside try, and each failing check returns early. The finally block then
        /// decides what happens: on failure it posts the failure to the callback, on success it
        /// starts the write. Every exit from the try goes through exactly one of these branches.
        /// </summary>
        public void BeginWrite( UInt32 data, uint? command, MessagePriority priority, object userToken, Response<KindredData<UInt32>> callback )
        {
            DpiParameterData newValue = null;
            DpiParameterData scaled;
            KindredData<UInt32> valueData = null;

            // Starts as success. Each early return inside the try happens only after result has
            // been set to a failing value, so the finally branch sees that failure.
            ResultInfo result = ResultInfo.GetSuccessResult();

            try
            {
                //TRY TO VALIDATE SCALED VALUE
                result = this.Validate( data ).ResultInfo;
                if( !result.IsSuccess )
                    return;

                //TRY TO GET MemData
                result = m_owner.GetValue( data, m_isInternal, out scaled );
                if( !result.IsSuccess )
                    return;

                //TRY TO UNSCALE VALUE
                if( !m_isInternal /*scale logic only applies to user values*/)
                {
                    result = m_owner.TryUnscaleValue( scaled, out newValue );
                    if( !result.IsSuccess )
                        return;
                }
                else
                {
                    newValue = scaled;
                }

                // Built only after every check has passed, so failure callbacks carry null data.
                valueData = new KindredData<UInt32>( DateTime.UtcNow, data, scaled.ToString(), scaled.Value_Real, scaled.Value_Integer );
            }
            finally
            {
                //CHECK UNSUCCESSFUL RESULTS
                if( !result.IsSuccess )
                {
                    // The failure path uses ThreadInvoker, as the DpiParameterData overload does,
                    // so the caller is not called back inline from within BeginWrite.
                    ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<UInt32>>( userToken, result, valueData, DateTime.UtcNow ) );
                }
                else
                {
                    //WRITE DATA VALUE TO CMD REF
                    m_cmdRef.BeginWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority, new UpdateTokenData<UInt32>( userToken, valueData, callback ), new Response<KindredData<CommandReference>>( WriteHandler<UInt32> ) );
                }
            }
        }

        /// <summary>
        /// Same steps as the uint write: validate, convert with GetValue, unscale when not
        /// internal, then send. The float is kept as the returned value, with the converted form's
        /// string and numbers alongside it.
        /// </summary>
        public ResponseMessage<KindredData<float>> SynchronousWrite( float data, uint? command, MessagePriority priority )
        {
            DpiParameterData newValue, scaled;

            //TRY TO VALIDATE SCALED VALUE
            ValidateResponse<float> valResponse = this.Validate( data );
            if( !valResponse.ResultInfo.IsSuccess )
                return new ResponseMessage<KindredData<float>>( valResponse.ResultInfo );

            //TRY TO GET MemData
            ResultInfo result = m_owner.GetValue( data, m_isInternal, out scaled );
            if( !result.IsSuccess )
                return new ResponseMessage<KindredData<float>>( result );

            //TRY TO UNSCALE VALUE
            if( !m_isInternal /*scale logic only applies to user values*/)
            {
                result = m_owner.TryUnscaleValue( scaled, out newValue );
                if( !result.IsSuccess )
                    return new ResponseMessage<KindredData<float>>( result );
            }
            else
            {
                newValue = scaled;
            }

            //WRITE DATA VALUE TO CMD REF
            ResponseMessage response = m_cmdRef.SynchronousWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority );

            //RETURN
            KindredData<float> returnValue = new KindredData<float>( response.ReceiveTimeStamp, data, scaled.ToString(), scaled.Value_Real, scaled.Value_Integer );
            return new ResponseMessage<KindredData<float>>( null, response.ResultInfo, returnValue, response.ReceiveTimeStamp );
        }

        /// <summary>
        /// Same try/finally flow as the uint BeginWrite. Any failing step returns inside the try,
        /// and the finally either posts the failure or starts the command write with
        /// WriteHandler&lt;float&gt;.
        /// </summary>
        public void BeginWrite( float data, uint? command, MessagePriority priority, object userToken, Response<KindredData<float>> callback )
        {
            DpiParameterData newValue = null;
            DpiParameterData scaled;
            KindredData<float> valueData = null;

            ResultInfo result = ResultInfo.GetSuccessResult();

            try
            {
                //TRY TO VALIDATE SCALED VALUE
                result = this.Validate( data ).ResultInfo;
                if( !result.IsSuccess )
                    return;

                //TRY TO GET MemData
                result = m_owner.GetValue( data, m_isInternal, out scaled );
                if( !result.IsSuccess )
                    return;

                //TRY TO UNSCALE VALUE
                if( !m_isInternal /*scale logic only applies to user values*/)
                {
                    result = m_owner.TryUnscaleValue( scaled, out newValue );
                    if( !result.IsSuccess )
                        return;
                }
                else
                {
                    newValue = scaled;
                }

                // Timestamped when the request starts. The completed response later gets the
                // command reference's receive time separately.
                valueData = new KindredData<float>( DateTime.UtcNow, data, scaled.ToString(), scaled.Value_Real, scaled.Value_Integer );
            }
            finally
            {
                //CHECK UNSUCCESSFUL RESULTS
                if( !result.IsSuccess )
                {
                    ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<float>>( userToken, result, valueData, DateTime.UtcNow ) );
                }
                else
                {
                    //WRITE DATA VALUE TO CMD REF
                    m_cmdRef.BeginWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority, new UpdateTokenData<float>( userToken, valueData, callback ), new Response<KindredData<CommandReference>>( WriteHandler<float> ) );
                }
            }
        }

        /// <summary>
        /// Double variant of the typed synchronous write, with the same validate, convert, unscale
        /// and send order. The double is returned as the value, alongside the converted form's
        /// string and numbers.
        /// </summary>
        public ResponseMessage<KindredData<double>> SynchronousWrite( double data, uint? command, MessagePriority priority )
        {
            DpiParameterData newValue, scaled;

            //TRY TO VALIDATE SCALED VALUE
            ValidateResponse<double> valResponse = this.Validate( data );
            if( !valResponse.ResultInfo.IsSuccess )
                return new ResponseMessage<KindredData<double>>( valResponse.ResultInfo );

            //TRY TO GET MemData
            ResultInfo result = m_owner.GetValue( data, m_isInternal, out scaled );
            if( !result.IsSuccess )
                return new ResponseMessage<KindredData<double>>( result );

            //TRY TO UNSCALE VALUE
            if( !m_isInternal /*scale logic only applies to user values*/)
            {
                result = m_owner.TryUnscaleValue( scaled, out newValue );
                if( !result.IsSuccess )
                    return new ResponseMessage<KindredData<double>>( result );
            }
            else
            {
                newValue = scaled;
            }

            //WRITE DATA VALUE TO CMD REF
            ResponseMessage response = m_cmdRef.SynchronousWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority );

            //RETURN
            KindredData<double> returnValue = new KindredData<double>( response.ReceiveTimeStamp, data, scaled.ToString(), scaled.Value_Real, scaled.Value_Integer );
            return new ResponseMessage<KindredData<double>>( null, response.ResultInfo, returnValue, response.ReceiveTimeStamp );
        }

        /// <summary>
        /// Double variant of the try/finally asynchronous write. The finally block chooses between
        /// posting the failure and calling m_cmdRef.BeginWrite with WriteHandler&lt;double&gt;.
        /// </summary>
        public void BeginWrite( double data, uint? command, MessagePriority priority, object userToken, Response<KindredData<double>> callback )
        {
            DpiParameterData newValue = null;
            DpiParameterData scaled;
            KindredData<double> valueData = null;

            ResultInfo result = ResultInfo.GetSuccessResult();

            try
            {
                //TRY TO VALIDATE SCALED VALUE
                result = this.Validate( data ).ResultInfo;
                if( !result.IsSuccess )
                    return;

                //TRY TO GET MemData
                result = m_owner.GetValue( data, m_isInternal, out scaled );
                if( !result.IsSuccess )
                    return;

                //TRY TO UNSCALE VALUE
                if( !m_isInternal /*scale logic only applies to user values*/)
                {
                    result = m_owner.TryUnscaleValue( scaled, out newValue );
                    if( !result.IsSuccess )
                        return;
                }
                else
                {
                    newValue = scaled;
                }

                valueData = new KindredData<double>( DateTime.UtcNow, data, scaled.ToString(), scaled.Value_Real, scaled.Value_Integer );
            }
            finally
            {
                //CHECK UNSUCCESSFUL RESULTS
                if( !result.IsSuccess )
                {
                    ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<double>>( userToken, result, valueData, DateTime.UtcNow ) );
                }
                else
                {
                    //WRITE DATA VALUE TO CMD REF
                    m_cmdRef.BeginWrite( m_owner.GetCmdRefData( command, newValue.GetUIntToWrite() ), priority, new UpdateTokenData<double>( userToken, valueData, callback ), new Response<KindredData<CommandReference>>( WriteHandler<double> ) );
                }
            }
        }

        /// <summary>
        /// Parses the text into the reference's own data type, then hands it to the
        /// DpiParameterData write, which validates it and unscales it when needed. Parse failures
        /// return before any validation.
        /// </summary>
        public ResponseMessage<KindredData<DpiParameterData>> SynchronousWrite( string strData, uint? command, MessagePriority priority )
        {
            KindredData<DpiParameterData> newValue;

            //PARSE STRING VALUE
            ResultInfo result = TryParse( strData, out newValue );
            if( !result.IsSuccess )
                return new ResponseMessage<KindredData<DpiParameterData>>( result );

            //WRITE PARSED VALUE
            return SynchronousWrite( newValue.Value_Data, command, priority );
        }

        /// <summary>
        /// Unlike the other failure paths, this one skips posting when no callback is given. On
        /// failure, newValue is null because TryParse clears it before anything can fail.
        /// </summary>
        public void BeginWrite( string strData, uint? command, MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback )
        {
            KindredData<DpiParameterData> newValue;

            //PARSE STRING VALUE
            ResultInfo result = TryParse( strData, out newValue );
            if( !result.IsSuccess )
            {
                if( callback != null )
                    ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<DpiParameterData>>( userToken, result, newValue, DateTime.UtcNow ) );

                return;
            }

            //WRITE PARSED VALUE
            this.BeginWrite( newValue.Value_Data, command, priority, userToken, callback );
        }

        /// <summary>
        /// Besides the constructor, this is the only place that sets LastWritten. None of the write
        /// methods here update it, so callers that want LastRead to track writes must call it.
        /// </summary>
        internal void SetLastWritten( KindredData<DpiParameterData> data )
        {
            LastWritten = data;
        }

        /// <summary>
        /// Convenience overload that passes a null command to the full write.
        /// </summary>
        public void BeginWrite( DpiParameterData data, MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback )
        {
            BeginWrite( data, null, priority, userToken, callback );
        }



        /// <summary>
        /// Both LastRead implementations return this property, so reading reports only what was
        /// last set here.
        /// </summary>
        public KindredData<DpiParameterData> LastWritten { get; private set; }


        /// <summary>
        /// Synchronous counterpart of the overload above, also with a null command.
        /// </summary>
        public ResponseMessage<KindredData<DpiParameterData>> SynchronousWrite( DpiParameterData data, MessagePriority priority )
        {
            return SynchronousWrite( data, null, priority );
        }

        /// <summary>
        /// Fetches the reference's current unscaled and scaled values, stamped now, and uses the
        /// one matching the internal flag as a parse template. TryCreateFromString therefore yields
        /// a value of the same data type. The parsed result keeps the template's timestamp, and
        /// data stays null on any failure.
        /// </summary>
        public ResultInfo TryParse( string strData, out KindredData<DpiParameterData> data )
        {
            data = null;

            KindredData<DpiParameterData> unscaledValueData;
            KindredData<DpiParameterData> scaledValueData;
            // A failure to get the template stops parsing, so text cannot be parsed until the
            // owner can supply reference values.
            ResultInfo result = m_owner.GetReferenceValues( 0, System.DateTime.UtcNow, out unscaledValueData, out scaledValueData );
            if( !result.IsSuccess )
                return result;

            KindredData<DpiParameterData> oData;
            if( m_isInternal )
            {
                oData = unscaledValueData;
            }
            else
            {
                oData = scaledValueData;
            }

            DpiParameterData value;
            result = oData.Value_Data.TryCreateFromString( strData, out value );
            if( result.IsSuccess )
            {
                data = new KindredData<DpiParameterData>( oData.UtcTimeStamp, value, value.ToString(), value.Value_Real, value.Value_Integer );
            }

            return result;
        }

        /// <summary>
        /// Internal instances check against the internal limits, others against the scaled limits.
        /// The value itself is not converted here.
        /// </summary>
        public ValidateResponse<DpiParameterData> Validate( DpiParameterData data )
        {
            if( m_isInternal ) // values are the unscaled values
            {
                return ValidateUnscaled( data );
            }
            else //value are the scaled values
            {
                return ValidateScaled( data );
            }
        }

        /// <summary>
        /// Events for this value are raised by the node that owns the reference's owner.
        /// </summary>
        public IEventSource EventSource
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner.Owner.Node; }
        }
        #endregion

        #region IWritableValue<UInt32> Members

        /// <summary>
        /// The shorter uint, float and double overloads below all forward to the full form with a
        /// null command.
        /// </summary>
        public void BeginWrite( UInt32 data, MessagePriority priority, object userToken, Response<KindredData<UInt32>> callback )
        {
            BeginWrite( data, null, priority, userToken, callback );
        }

        public ResponseMessage<KindredData<UInt32>> SynchronousWrite( UInt32 data, MessagePriority priority )
        {
            return SynchronousWrite( data, null, priority );
        }

        /// <summary>
        /// Uses UInt32.TryParse with the current culture and integer style, so "12" gives 12 for
        /// the value, the real part and the integer part, while "-1" and "1.5" fail. The timestamp
        /// is the parse time.
        /// </summary>
        public ResultInfo TryParse( string strData, out KindredData<UInt32> data )
        {
            uint val;
            if( !UInt32.TryParse( strData, out val ) )
            {
                data = null;
                return new ResultInfo( new ResultInfoErrorText( Resources.UnableToParse, String.Format( Resources.NotInteger, strData ) ) );
            }

            data = new KindredData<uint>( DateTime.UtcNow, val, val.ToString(), val, val );

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Converts the raw number with GetValue and range-checks the converted value. A conversion
        /// failure becomes ValidateResult.Invalid with the owner's message. On success the response
        /// carries the original uint, not the converted value.
        /// </summary>
        public ValidateResponse<UInt32> Validate( UInt32 data )
        {
            DpiParameterData memData;
            ResultInfo result = m_owner.GetValue( data, m_isInternal, out memData );
            if( !result.IsSuccess )
                return new ValidateResponse<UInt32>( new ValidateResultInfo( ValidateResult.Invalid, result.ErrorMessage ) );

            ValidateResponse<DpiParameterData> response;
            if( m_isInternal ) // values are the unscaled values
            {
                response = this.ValidateUnscaled( memData );
            }
            else //value are the scaled values
            {
                response = this.ValidateScaled( memData );
            }

            // Range failures keep their specific result, BeyondMinimum or BeyondMaximum, and their
            // message. They are only rewrapped in the uint-typed response.
            if( !response.ResultInfo.IsSuccess )
                return new ValidateResponse<UInt32>( new ValidateResultInfo( response.ResultInfo.ValidationResult, response.ResultInfo.ErrorMessage ) );

            return new ValidateResponse<UInt32>( data );
        }
        #endregion

        #region IWritableValue<float> Members

        public void BeginWrite( float data, MessagePriority priority, object userToken, Response<KindredData<float>> callback )
        {
            BeginWrite( data, null, priority, userToken, callback );
        }

        public ResponseMessage<KindredData<float>> SynchronousWrite( float data, MessagePriority priority )
        {
            return SynchronousWrite( data, null, priority );
        }

        /// <summary>
        /// Single.TryParse follows the current culture. The stored string is val.ToString(), not
        /// the input text, so "1.50" is stored as "1.5".
        /// </summary>
        public ResultInfo TryParse( string strData, out KindredData<float> data )
        {
            float val;
            if( !Single.TryParse( strData, out val ) )
            {
                data = null;
                return new ResultInfo( new ResultInfoErrorText( Resources.UnableToParse, String.Format( Resources.NotValidNumber, strData ) ) );
            }

            // The decimal copy is a conversion of the float and may show float rounding. Values
            // outside the decimal range, along with NaN and infinity, keep 0 instead.
            decimal m = 0;
            if( (double)val < (double)decimal.MaxValue && (double)val > (double)decimal.MinValue ) m = (decimal)val;
            data = new KindredData<float>( DateTime.UtcNow, val, val.ToString(), val, m );

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Same conversion and range check as the uint Validate, applied to a float. A successful
        /// response returns the float unchanged.
        /// </summary>
        public ValidateResponse<float> Validate( float data )
        {
            DpiParameterData memData;
            ResultInfo result = m_owner.GetValue( data, m_isInternal, out memData );
            if( !result.IsSuccess )
                return new ValidateResponse<float>( new ValidateResultInfo( ValidateResult.Invalid, result.ErrorMessage ) );

            ValidateResponse<DpiParameterData> response;
            if( m_isInternal ) // values are the unscaled values
            {
                response = this.ValidateUnscaled( memData );
            }
            else //value are the scaled values
            {
                response = this.ValidateScaled( memData );
            }

            if( !response.ResultInfo.IsSuccess )
                return new ValidateResponse<float>( new ValidateResultInfo( response.ResultInfo.ValidationResult, response.ResultInfo.ErrorMessage ) );

            return new ValidateResponse<float>( data );
        }
        #endregion

        #region IWritableValue<double> Members

        public void BeginWrite( double data, MessagePriority priority, object userToken, Response<KindredData<double>> callback )
        {
            BeginWrite( data, null, priority, userToken, callback );
        }

        public ResponseMessage<KindredData<double>> SynchronousWrite( double data, MessagePriority priority )
        {
            return SynchronousWrite( data, null, priority );
        }

        /// <summary>
        /// double.TryParse follows the current culture. The stored string is the double's own
        /// ToString, not the caller's text.
        /// </summary>
        public ResultInfo TryParse( string strData, out KindredData<double> data )
        {
            double val;
            if( !double.TryParse( strData, out val ) )
            {
                data = null;
                return new ResultInfo( new ResultInfoErrorText( Resources.UnableToParse, String.Format( Resources.NotValidNumber, strData ) ) );
            }


            decimal m = 0;
            // NaN fails both comparisons and the infinities lie outside the range, so all three
            // leave the decimal part at 0.
            if ((double)val <= (double)decimal.MaxValue && (double)val >= (double)decimal.MinValue) m = (decimal)val;

            data = new KindredData<double>( DateTime.UtcNow, val, val.ToString(), val, m );

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Same conversion and range check as the other typed Validate methods. GetValue interprets
        /// the double according to the internal flag before limits are applied.
        /// </summary>
        public ValidateResponse<double> Validate( double data )
        {
            DpiParameterData memData;
            ResultInfo result = m_owner.GetValue( data, m_isInternal, out memData );
            if( !result.IsSuccess )
                return new ValidateResponse<double>( new ValidateResultInfo( ValidateResult.Invalid, result.ErrorMessage ) );

            ValidateResponse<DpiParameterData> response;
            if( m_isInternal ) // values are the unscaled values
            {
                response = this.ValidateUnscaled( memData );
            }
            else //value are the scaled values
            {
                response = this.ValidateScaled( memData );
            }

            if( !response.ResultInfo.IsSuccess )
                return new ValidateResponse<double>( new ValidateResultInfo( response.ResultInfo.ValidationResult, response.ResultInfo.ErrorMessage ) );

            return new ValidateResponse<double>( data );
        }

        #endregion

        #region Validate


        /// <summary>
        /// Checks internal values against the owner's last-read internal limits. A maximum never
        /// read still has the DateTime.MinValue timestamp and yields Invalid with the no-feedback
        /// message. The minimum's timestamp is not checked. Bounds are inclusive: with min 0 and
        /// max 100, 100 passes, 101 gives BeyondMaximum and -1 gives BeyondMinimum.
        /// </summary>
        private ValidateResponse<DpiParameterData> ValidateUnscaled( DpiParameterData value )
        {
            if( m_owner.MaximumInternalData.LastRead.UtcTimeStamp == System.DateTime.MinValue )
                return new ValidateResponse<DpiParameterData>( new ValidateResultInfo( ValidateResult.Invalid, new ResultInfoErrorText( Resources.NoRefFdbk_Header, 
                    Resources.NoRefFdbk_Message, new string[] { Resources.NoRefFdbk_Cause1, Resources.NoRefFdbk_Cause2 }, null ) ) );
            // The comparison uses DpiParameterData's operators against the KindredData from
            // LastRead. The error text quotes the limit's stored string.
            if( value < m_owner.MinimumInternalData.LastRead )
                return new ValidateResponse<DpiParameterData>( new ValidateResultInfo( ValidateResult.BeyondMinimum, new ResultInfoErrorText( Resources.PastRangeNumber_Header, String.Format( Resources.BeyondMin, value.ToString(), m_owner.MinimumInternalData.LastRead.Value_String ) ) ) );
            if( value > m_owner.MaximumInternalData.LastRead )
                return new ValidateResponse<DpiParameterData>( new ValidateResultInfo( ValidateResult.BeyondMaximum, new ResultInfoErrorText( Resources.PastRangeNumber_Header, String.Format( Resources.BeyondMax, value.ToString(), m_owner.MaximumInternalData.LastRead.Value_String ) ) ) );

            return new ValidateResponse<DpiParameterData>( value );
        }

        /// <summary>
        /// Scaled counterpart of ValidateUnscaled. It uses the scaled limits, with the same
        /// never-read check on the maximum and the same inclusive bounds.
        /// </summary>
        private ValidateResponse<DpiParameterData> ValidateScaled( DpiParameterData value )
        {
            if( m_owner.MaximumScaledData.LastRead.UtcTimeStamp == System.DateTime.MinValue )
                return new ValidateResponse<DpiParameterData>( new ValidateResultInfo( ValidateResult.Invalid, new ResultInfoErrorText( Resources.NoRefFdbk_Header,
                    Resources.NoRefFdbk_Message, new string[] { Resources.NoRefFdbk_Cause1, Resources.NoRefFdbk_Cause2 }, null ) ) );
            if( value < m_owner.MinimumScaledData.LastRead )
                return new ValidateResponse<DpiParameterData>( new ValidateResultInfo( ValidateResult.BeyondMinimum, new ResultInfoErrorText( Resources.PastRangeNumber_Header, String.Format( Resources.BeyondMin, value.ToString(), m_owner.MinimumScaledData.LastRead.Value_String ) ) ) );
            if( value > m_owner.MaximumScaledData.LastRead )
                return new ValidateResponse<DpiParameterData>( new ValidateResultInfo( ValidateResult.BeyondMaximum, new ResultInfoErrorText( Resources.PastRangeNumber_Header, String.Format( Resources.BeyondMax, value.ToString(), m_owner.MaximumScaledData.LastRead.Value_String ) ) ) );

            return new ValidateResponse<DpiParameterData>( value );
        }
        #endregion

        #region IDpiBasicParameterValue Members

        /// <summary>
        /// Through this interface the value reports no owning parameter item.
        /// </summary>
        IDpiBasicParameterItem IDpiBasicParameterValue.Owner
        {
            get { return null; }
        }

        #endregion

        #region IReadableValue<DpiParameterData> Members

        /// <summary>
        /// No device read happens. The callback always receives a canceled result, posted through
        /// ThreadInvoker.
        /// </summary>
        public void BeginRead( MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback )
        {
            ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<DpiParameterData>>( ResultInfo.GetCanceledResult() ) );
        }

        /// <summary>
        /// Returns a canceled result at once. Current data is available only through LastRead.
        /// </summary>
        public ResponseMessage<KindredData<DpiParameterData>> SynchronousRead( MessagePriority priority )
        {
            return new ResponseMessage<KindredData<DpiParameterData>>( ResultInfo.GetCanceledResult() );
        }

        /// <summary>
        /// Mirrors LastWritten, so it shows the constructor's zero placeholder until SetLastWritten
        /// is called.
        /// </summary>
        public KindredData<DpiParameterData> LastRead
        {
            get { return LastWritten; }
        }
        #endregion



        #region IReadableValue Members

        /// <summary>
        /// Reports Yes with an empty error text, even though every read method here returns a
        /// canceled result.
        /// </summary>
        public CanWorkResult CanRead()
        {
            return new CanWorkResult( CanWork.Yes, new ResultInfoErrorText() );
        }

        KindredData IChangingValue.LastRead
        {
            get { return LastWritten; }
        }

        /// <summary>
        /// Non-generic read, also canceled. The message is still built with the
        /// DpiParameterData-typed response class.
        /// </summary>
        ResponseMessage IReadableValue.SynchronousRead( MessagePriority priority )
        {
            return new ResponseMessage<KindredData<DpiParameterData>>( ResultInfo.GetCanceledResult() );
        }

        /// <summary>
        /// Non-generic asynchronous read. It posts the same canceled result as the typed BeginRead.
        /// </summary>
        public void BeginRead( MessagePriority priority, object userToken, Response callback )
        {
            ThreadInvoker.BeginInvoke( callback, new ResponseMessage<KindredData<DpiParameterData>>( ResultInfo.GetCanceledResult() ) );
        }

        #endregion

        #region IUpdateValue Members

        /// <summary>
        /// Uses the double's ToString in the current culture, with no scaling or units.
        /// </summary>
        public string GetPrintedValue( double value )
        {
            return value.ToString();
        }

        /// <summary>
        /// Marked ReadOnly even though the class exposes write methods.
        /// </summary>
        public DataUsage DataUsage
        {
            get { return DataUsage.ReadOnly; }
        }

        /// <summary>
        /// No separate read source is provided.
        /// </summary>
        public IReadableValue ReadSource
        {
            get { return null; }
        }

        /// <summary>
        /// Decimal counterpart of the method above, also a plain current-culture ToString.
        /// </summary>
        public string GetPrintedValue( decimal value )
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns null, so nothing from this value is stored as configuration data.
        /// </summary>
        public object SaveValueAsConfigData( KindredData data )
        {
            return null;
        }

        #endregion
    }
}
