/*
 * Adapts a DSI drive reference to write-only value interfaces in two forms, raw internal and
 * scaled, and reads the reference and feedback definition data that sets their limits.
 * DsiReferenceInternalValue and DsiReferenceScaledValue each wrap a DsiReference and, after
 * Initialize, share that owner's DsiCommandReference. Every write goes through a private
 * TestWrite: it range-checks the value, converts it to the other form and asks the drive whether
 * it can write, then hands a RefWriteToken carrying both forms to the command reference.
 * LastWritten on either adapter reads its own half of the record the shared command reference
 * keeps. DsiRefFdbkDefinition reads definition data through the drive's translator, may replace
 * the reference preload with a value read from diagnostics, and loads the result into the drive's
 * Reference and Feedback objects.
 */
#region Using directives

using System;
using BRIROTO.BasicObjects;
using BRIROTO.DeviceOther;
using BRIROTO.Cip.Basic;
using BRIROTO.Cip.Basic.CipObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Config;
using BRIROTO.DataModel.Storage;
using BRIROTO.GuiDataModel;
using BRIROTO.Visualization;
using BRIROTO.Visualization.Cip;
using BRIROTO.StdDrive;
using ElnoVan;

#endregion

namespace BRIROTO.StdDrive.DSI
{
	#region DsiReferenceInternalValue

	/// <summary>
	/// Write-only adapter that exposes a DsiReference as raw internal values; it keeps no value of
	/// its own and leaves storage and network I/O to the owner's command reference.
	/// </summary>
	internal class DsiReferenceInternalValue : IDsiReferenceValue<DsiInternalValue>, IDsiParameterValue<DsiInternalValue>
	{
		#region Fields

		/// <summary>
		/// The reference this adapter belongs to; supplies the descriptor, the range check and the
		/// conversion to scaled form.
		/// </summary>
		private DsiReference m_owner;
		
		/// <summary>
		/// Null until Initialize runs, so CanRead, CanWrite, Connection, LastWritten and every
		/// write need Initialize to have been called first.
		/// </summary>
		private DsiCommandReference m_cmdRef;

        #endregion

		#region Construction

		public DsiReferenceInternalValue(DsiReference owner)
		{
			m_owner = owner;
		}

        #endregion

		#region Public Methods


        #endregion

        /// <summary>
        /// Answers for the command reference's owner, not for this adapter, even though every read
        /// member here throws.
        /// </summary>
        public CanWorkResult CanRead()
        {
            return m_cmdRef.Owner.CanRead();
        }

        public CanWorkResult CanWrite()
        {
            return m_cmdRef.Owner.CanWrite();
        }

		#region Public Properties

		#region IReadableValue<DsiInternalValue> implementation


        #region IDsiReferenceValue<DsiInternalValue> Members


		/// <summary>
		/// Copies the owner's CmdRef, so the owner must already have it; the scaled adapter of the
		/// same owner picks up the same object, which is why both lock on it.
		/// </summary>
		internal void Initialize()
		{
			m_cmdRef = m_owner.CmdRef;
		}

		/// <summary>
		/// Returns the owning reference; the explicit IDsiParameterValue version further down
		/// throws instead.
		/// </summary>
		public IDsiReference ParameterItem
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
		}

		/// <summary>
		/// Blocking write that also sends a network command; a failed check returns a response
		/// stamped with the current UTC time without touching the network, and no callback fires
		/// because TestWrite is given none.
		/// </summary>
		public ResponseMessage SynchronousWrite(DsiInternalValue internalValue, DsiNetworkCommands command, MessagePriority priority)
		{
			RefWriteToken token;
			ResultInfo result = TestWrite(internalValue, command, priority, null, null, out token);
            if (!result.IsSuccess)
            {
                return new ResponseMessage(null, result, DateTime.UtcNow);
            }
            return m_cmdRef.SynchronousWrite(token, false, priority);
		}

		/// <summary>
		/// On a failed check TestWrite has already posted the error to the callback, so returning
		/// here still lets the caller hear of the failure.
		/// </summary>
		public void BeginWrite(DsiInternalValue internalValue, DsiNetworkCommands command, MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
		{
			RefWriteToken token;
			ResultInfo result = TestWrite(internalValue, command, priority, userToken, callback, out token);
            if (!result.IsSuccess)
            {
                return;
            }

            m_cmdRef.BeginWrite(token, priority);
		}

        /// <summary>
        /// Runs the three checks in order (range, conversion to scaled form, drive write
        /// permission) and stops at the first failure. On success it packs both forms and the
        /// optional command into a token; on failure the token stays null and a non-null callback
        /// is posted the error together with the user token.
        /// </summary>
        private ResultInfo TestWrite(DsiInternalValue internalValue, DsiNetworkCommands? command, MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback, out RefWriteToken token)
	    {
	        token = null;
	        // Rebuilds the value with the descriptor's parameter type, so any type tag the caller
	        // set is discarded and the raw value is cast to 16 bits.
	        internalValue = new DsiInternalValue((ushort)internalValue.Value, m_owner.Descriptor.ParameterType);
	        // This record, with its display string and decimal form, becomes the internal half of
	        // the write.
	        KindredData<DsiInternalValue> writeSourceData = new KindredData<DsiInternalValue>(internalValue, internalValue.ToString(), (decimal)internalValue.Value);

	        ResultInfo result = Validate(writeSourceData).ResultInfo;
	        KindredData<DsiScaledValue> scaledRef = null;
            if (result.IsSuccess)
            {
                result = m_owner.TryConvertInternalToScaled(writeSourceData, out scaledRef);
            }
            if (result.IsSuccess)
            {
                // Drive permission is asked only after the value has passed, so a bad value is
                // reported ahead of any refusal from the drive.
                result = m_owner.m_owner.CanWrite();
            }

            if (!result.IsSuccess)
            {
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DsiInternalValue>>(userToken, result));
                }

                return result;
            }

            DsiCmdRefData data = new DsiCmdRefData { InternalRef = writeSourceData, ScaledRef = scaledRef };
            if (command.HasValue)
            {
                // The command is stored with DateTime.MinValue as its timestamp, its enum name as
                // text and its numeric code as a ushort.
                data.Command = new KindredData<DsiNetworkCommands>(DateTime.MinValue, command.Value, command.Value.ToString(), (ushort)command.Value);
            }
            // Only InternalCallback is filled here; the scaled adapter fills ScaledCallback
            // instead.
            token = new RefWriteToken
            {
                WriteSourceData = writeSourceData,
                Data = data,
                InternalCallback = callback,
                UserToken = userToken,
                NetworkIo = (DsiDriveNetworkIo)m_owner.Owner
            };
	        return result;
	    }

    	/// <summary>
    	/// Same path as the command overload, but data.Command is left unset.
    	/// </summary>
    	public void BeginWrite(DsiInternalValue internalValue, MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
		{
			RefWriteToken token;
			ResultInfo result = TestWrite(internalValue, null, priority, userToken, callback, out token);
            if (!result.IsSuccess)
            {
                return;
            }

            m_cmdRef.BeginWrite(token, priority);
		}

	    public KindredData<DsiInternalValue> LastWritten
	    {
	        get
	        {
                // GetData_Unlocked expects the caller to hold the lock on m_cmdRef; the record is
                // per drive, and only its internal half is returned.
                lock (m_cmdRef)
                {
                    DsiCmdRefData data = m_cmdRef.GetData_Unlocked(m_owner.Owner);
                    return (data.InternalRef);
                }
	        }
	    }

	    /// <summary>
	    /// Resets the stored reference for this port under the same lock, using the given parameter
	    /// type and scale divisor.
	    /// </summary>
	    internal void ClearLastWritten(DsiParameterType parameterType, ushort scaleDivisor)
	    {
            lock (m_cmdRef)
            {
				m_cmdRef.ClearRef_Unlocked(m_owner.Owner.Port, parameterType, scaleDivisor);
            }
	    }

		/// <summary>
		/// On success the returned data is the internal value that was sent, paired with the
		/// command reference's result and receive time, even when that result is a failure.
		/// </summary>
		public ResponseMessage<KindredData<DsiInternalValue>> SynchronousWrite(DsiInternalValue internalValue, MessagePriority priority)
		{
            RefWriteToken token;
            ResultInfo result = TestWrite(internalValue, null, priority, null, null, out token);
            if (!result.IsSuccess)
            {
                return new ResponseMessage<KindredData<DsiInternalValue>>(null, result, null, DateTime.UtcNow);
            }
            ResponseMessage response = m_cmdRef.SynchronousWrite(token, false, priority);
            return new ResponseMessage<KindredData<DsiInternalValue>>(null, response.ResultInfo, (token.Data).InternalRef, response.ReceiveTimeStamp);
		}

		#endregion


		#region IEditableValue<DsiInternalValue> members

		/// <summary>
		/// Attempts convert the given internalString to a value of type DsiInternalValue and returns the ResultInfo
		/// and KindredData.
		/// </summary>
		/// <param name="internalString">The string to convert to a DsiInternalValue value.</param>
		/// <param name="internalData">The KindredData to return, null if no match was found.</param>
		/// <returns>ResultInfo.</returns>
		public ResultInfo TryParse(string internalString, out KindredData<DsiInternalValue> internalData)
		{
			// Stays null on every failure path.
			internalData = null;
		    int internalValueInt;
            // Only whole integers in int range are accepted; text such as "1.5" fails here as not
            // a number.
            if (!int.TryParse(internalString, out internalValueInt))
            {
                return new ResultInfo(CommonStrings.NotANumberError(internalString));
            }

		    DsiInternalValue internalValue;
            // Signed parameters allow -32768..32767 and every other type 0..65535, so "-1" passes
            // for a signed parameter but fails for an unsigned one.
            if (m_owner.Descriptor.ParameterType == DsiParameterType.SignedShort)
            {
                if (internalValueInt < short.MinValue || internalValueInt > short.MaxValue)
                {
                    return new ResultInfo(CommonStrings.OutOfRangeError(internalString, short.MinValue.ToString(), short.MaxValue.ToString()));
                }
            }
            else if (internalValueInt < ushort.MinValue || internalValueInt > ushort.MaxValue)
            {
                return new ResultInfo(CommonStrings.OutOfRangeError(internalString, ushort.MinValue.ToString(), ushort.MaxValue.ToString()));
            }


            // A negative signed value is kept as its 16-bit pattern, so -1 becomes 65535 tagged as
            // SignedShort.
            internalValue = new DsiInternalValue((ushort)internalValueInt, m_owner.Descriptor.ParameterType);
			
			// Stamped with the current UTC time; the descriptor's limits are not checked here but
			// left to Validate.
			internalData = m_owner.GetFullInternalData(internalValue, DateTime.UtcNow);
		    return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Tests if the value is acceptable to be written.
		/// </summary>
		/// <param name="internalValue">The value to test.</param>
		/// <returns>ValidateResponse holding the value, or the range error.</returns>
		public ValidateResponse<DsiInternalValue> Validate(DsiInternalValue internalValue)
		{
		    // Limits come from the owner; the response holds either the unchanged value or the
		    // owner's error.
		    ValidateResultInfo result = m_owner.IsValueInRange(internalValue);
		    if (result.IsSuccess)
		    {
		        return new ValidateResponse<DsiInternalValue>(internalValue);
		    }
		    return new ValidateResponse<DsiInternalValue>(result);
		}

		#endregion

		/// <summary>
		/// Asks the command reference to resend what it last wrote; no value passes through this
		/// adapter.
		/// </summary>
		public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
		{
		    m_cmdRef.BeginWriteLastWritten(priority, userToken, callback);
		}

        


		#region IEventSource implementation

		/// <summary>
		/// Taken from the command reference, so it is only available after Initialize.
		/// </summary>
		public IConnection Connection
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_cmdRef.Connection; }
		}

		/// <summary>
		/// Events come from the drive's node, not from this value.
		/// </summary>
		public IEventSource EventSource
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner.Owner.Node; }
		}

		#endregion

#endregion

		#endregion


        #region IReadableValue<DsiInternalValue> Members

        /// <summary>
        /// This adapter is write-only: the explicit IDsiParameterValue item and every read,
        /// last-read, graph and trend member below throw NotSupportedException.
        /// </summary>
        IDsiParameterItem IDsiParameterValue<DsiInternalValue>.ParameterItem
        {
            get { throw new NotSupportedException(); }
        }

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<KindredData<DsiInternalValue>> SynchronousRead(MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public KindredData<DsiInternalValue> LastRead
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IChangingValue Members

        KindredData IChangingValue.LastRead
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IReadableValue Members

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            throw new NotSupportedException();
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IGraphableReal Members

        public string GetPrintedValue(double value)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IGraphableInteger Members

        public DataUsage DataUsage
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region ITrendable Members

        public IReadableValue ReadSource
        {
            get { throw new NotSupportedException(); }
        }

        public string GetPrintedValue(decimal value)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IUpdateValue Members

		/// <summary>
		/// Returns null, so nothing about this value is saved into configuration data.
		/// </summary>
		public object SaveValueAsConfigData(KindredData data)
		{
			return null;
		}

		#endregion
	}

	#endregion

	#region DsiReferenceScaledValue

	/// <summary>
	/// Scaled-unit counterpart of DsiReferenceInternalValue, with the same lifecycle and write
	/// path, except that the caller supplies the scaled value and the internal form is derived from
	/// it.
	/// </summary>
	internal class DsiReferenceScaledValue : IDsiReferenceValue<DsiScaledValue>, IDsiParameterValue<DsiScaledValue>
	{
		#region Fields

		private DsiReference m_owner;
		
		/// <summary>
		/// Null until Initialize; afterwards it is the same object the internal adapter of this
		/// DsiReference holds.
		/// </summary>
		private DsiCommandReference m_cmdRef;

        #endregion

		#region Construction

		public DsiReferenceScaledValue(DsiReference owner)
		{
			m_owner = owner;
        }

        #endregion

        #region Public Methods

        #endregion

        public CanWorkResult CanRead()
        {
            return m_cmdRef.Owner.CanRead();
        }

        public CanWorkResult CanWrite()
        {
            return m_cmdRef.Owner.CanWrite();
        }

		#region Properties

		#region IReadableValue<DsiScaledValue> implementation


        #region IDsiReferenceValue<DsiScaledValue> Members


		internal void Initialize()
		{
			m_cmdRef = m_owner.CmdRef;
		}

		public IDsiReference ParameterItem
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
		}

		public ResponseMessage SynchronousWrite(DsiScaledValue scaledValue, DsiNetworkCommands command, MessagePriority priority)
		{
            RefWriteToken token;
            ResultInfo result = TestWrite(scaledValue, command, priority, null, null, out token);
            if (!result.IsSuccess)
            {
                return new ResponseMessage(null, result, DateTime.UtcNow);
            }
            return m_cmdRef.SynchronousWrite(token, false, priority);
		}

		public void BeginWrite(DsiScaledValue scaledValue, DsiNetworkCommands command, MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
		{
            RefWriteToken token;
            ResultInfo result = TestWrite(scaledValue, command, priority, userToken, callback, out token);
            if (!result.IsSuccess)
            {
                return;
            }

            m_cmdRef.BeginWrite(token, priority);
		}

        /// <summary>
        /// Mirrors the internal precheck with the conversion reversed: the scaled value is
        /// range-checked, converted to internal form, and only then is the drive asked for write
        /// permission.
        /// </summary>
        private ResultInfo TestWrite(DsiScaledValue scaledValue, DsiNetworkCommands? command, MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback, out RefWriteToken token)
	    {
            token = null;
            // The numeric value is kept, but the caller's parameter type and scale divisor are
            // replaced by the descriptor's.
            scaledValue = new DsiScaledValue(scaledValue.Value, m_owner.Descriptor.ParameterType, m_owner.Descriptor.ScaleDivisor);
            // The cast to long drops any fraction, so a scaled value of 12.7 is carried with an
            // integer form of 12.
            KindredData<DsiScaledValue> writeSourceData = new KindredData<DsiScaledValue>(scaledValue, scaledValue.ToString(), scaledValue.Value, (long)scaledValue.Value);

	        ResultInfo result = Validate(writeSourceData).ResultInfo;
            KindredData<DsiInternalValue> internalRef = null;
            if (result.IsSuccess)
            {
                result = m_owner.TryConvertScaledToInternal(writeSourceData, out internalRef);
            }
            if (result.IsSuccess)
            {
                result = m_owner.m_owner.CanWrite();
            }

            if (!result.IsSuccess)
            {
                if (callback != null)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DsiScaledValue>>(userToken, result));
                }
                
                return result;
            }

            // Here the caller's data is the scaled half and the converted value the internal half,
            // the reverse of the internal adapter.
            DsiCmdRefData data = new DsiCmdRefData { InternalRef = internalRef, ScaledRef = writeSourceData };
            if (command.HasValue)
            {
                data.Command = new KindredData<DsiNetworkCommands>(DateTime.MinValue, command.Value, command.Value.ToString(), (ushort)command.Value);
            }
            token = new RefWriteToken
            {
                WriteSourceData = writeSourceData,
                Data = data,
                ScaledCallback = callback,
                UserToken = userToken,
                NetworkIo = (DsiDriveNetworkIo)m_owner.Owner
            };
	        return result;
	    }

		public void BeginWrite(DsiScaledValue scaledValue, MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
		{
			RefWriteToken token;
			ResultInfo result = TestWrite(scaledValue, null, priority, userToken, callback, out token);
            if (!result.IsSuccess)
            {
                return;
            }

            m_cmdRef.BeginWrite(token, priority);
		}

        /// <summary>
        /// Returns the scaled half of the same per-drive record that the internal adapter's
        /// LastWritten reads, under the same lock.
        /// </summary>
        public KindredData<DsiScaledValue> LastWritten
        {
            get
            {
                lock (m_cmdRef)
                {
                    DsiCmdRefData data = m_cmdRef.GetData_Unlocked(m_owner.Owner);
                    return (data.ScaledRef);
                }
            }
        }

		public ResponseMessage<KindredData<DsiScaledValue>> SynchronousWrite(DsiScaledValue scaledValue, MessagePriority priority)
		{
            RefWriteToken token;
            ResultInfo result = TestWrite(scaledValue, null, priority, null, null, out token);
            if (!result.IsSuccess)
            {
                return new ResponseMessage<KindredData<DsiScaledValue>>(null, result, null, DateTime.UtcNow);
            }
		    ResponseMessage response = m_cmdRef.SynchronousWrite(token, false, priority);
            // On success the returned data is the scaled value that was sent, with the command
            // reference's result and receive time.
            return new ResponseMessage<KindredData<DsiScaledValue>>(null, response.ResultInfo, (token.Data).ScaledRef, response.ReceiveTimeStamp);
		}

		#endregion


		#region IEditableValue<DsiScaledValue> members

		/// <summary>
		/// Attempts convert the given scaledString to a value of type DsiScaledValue and returns the ResultInfo
		/// and KindredData.
		/// </summary>
		/// <param name="scaledString">The string to convert to a DsiScaledValue value.</param>
		/// <param name="scaledData">The KindredData to return, null if no match was found.</param>
		/// <returns>ResultInfo.</returns>
		public BRIROTO.BasicObjects.ResultInfo TryParse(string scaledString, out BRIROTO.BasicObjects.KindredData<DsiScaledValue> scaledData)
		{
			scaledData = null;
			// Seeded with this reference's type and divisor so the string is parsed under them;
			// the parsed value replaces the seed only through the out argument.
			DsiScaledValue scaledValue = new DsiScaledValue(0d, m_owner.Descriptor.ParameterType, m_owner.Descriptor.ScaleDivisor);

			ResultInfo result = scaledValue.TryCreateFromString(scaledString, out scaledValue);

            if (result.IsSuccess)
            {
                // Built only on success, so scaledData stays null when parsing fails.
                scaledData = m_owner.GetFullScaledData(scaledValue, DateTime.UtcNow);
            }
            return result;
		}

		/// <summary>
		/// Tests if the value is acceptable to be written.
		/// </summary>
		/// <param name="data">The value to test.</param>
		/// <returns>ValidateResponse holding the value, or the range error.</returns>
		public BRIROTO.BasicObjects.ValidateResponse<DsiScaledValue> Validate(DsiScaledValue data)
		{
		    // Range check against the owner's limits for scaled values.
		    ValidateResultInfo result = m_owner.IsValueInRange(data);
            if (result.IsSuccess)
            {
                return new ValidateResponse<DsiScaledValue>(data);
            }
            return new ValidateResponse<DsiScaledValue>(result);
		}

		#endregion

		public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
		{
		    m_cmdRef.BeginWriteLastWritten(priority, userToken, callback);
		}

        


		#region IEventSource implementation

		public IConnection Connection
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_cmdRef.Connection; }
		}

		public IEventSource EventSource
		{
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner.Owner.Node; }
		}

		#endregion

		#endregion

		#endregion


        #region IReadableValue<DsiScaledValue> Members

        /// <summary>
        /// Write-only like the internal adapter: every read-side member below throws
        /// NotSupportedException.
        /// </summary>
        IDsiParameterItem IDsiParameterValue<DsiScaledValue>.ParameterItem
        {
            get { throw new NotSupportedException(); }
        }

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<KindredData<DsiScaledValue>> SynchronousRead(MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public KindredData<DsiScaledValue> LastRead
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IChangingValue Members

        KindredData IChangingValue.LastRead
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IReadableValue Members

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            throw new NotSupportedException();
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IGraphableReal Members

        public string GetPrintedValue(double value)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IGraphableInteger Members

        public DataUsage DataUsage
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region ITrendable Members

        public IReadableValue ReadSource
        {
            get { throw new NotSupportedException(); }
        }

        public string GetPrintedValue(decimal value)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IUpdateValue Members

		/// <summary>
		/// Nothing is saved to configuration data.
		/// </summary>
		public object SaveValueAsConfigData(KindredData data)
		{
			return null;
		}

		#endregion
    }

	#endregion

    #region DsiRefFdbkDefinition

    /// <summary>
    /// Readable value holding the drive's reference and feedback definitions; each successful read
    /// is pushed into the drive's Reference and Feedback objects.
    /// </summary>
    internal class DsiRefFdbkDefinition : BasicReadableValue<DsiRefFdbkDefinitionData>, IDsiRefFdbkDefinition
    {
        private DsiDriveNetworkIo m_owner;

        public DsiRefFdbkDefinition(DsiDriveNetworkIo owner)
            : base(owner)
        {
            m_owner = owner;

            // Placeholder so that, before the first read completes, callers see defaults of 0 in a
            // 0..100 range with no units; the two descriptors differ only in their first two
            // flags.
            LastRead = new KindredData<DsiRefFdbkDefinitionData>(
                new DsiRefFdbkDefinitionData
                {
                    FeedbackDefault = 0,
                    FeedbackDescriptor = new DsiParameterDescriptor(false, false, false, DsiParameterType.UnsignedShort, true, 1, 1, 1, 0),
                    FeedbackMaximum = 100,
                    FeedbackMinimum = 0,
                    FeedbackUnits = String.Empty,
                    ReferenceDefault = 0,
                    ReferenceDescriptor = new DsiParameterDescriptor(true, true, false, DsiParameterType.UnsignedShort, true, 1, 1, 1, 0),
                    ReferenceMaximum = 100,
                    ReferenceMinimum = 0,
                    ReferenceUnits = String.Empty,
                });
        }

        /// <summary>
        /// Compound assignment always evaluates its right side, so the feedback is loaded even when
        /// the reference load fails, and the two results are merged with ResultInfo's | operator.
        /// </summary>
        internal ResultInfo UpdateDefinitionData(DsiRefFdbkDefinitionData data)
        {
            ResultInfo result = (m_owner.Reference as DsiReference).LoadDefinitionData(data);
            result |= (m_owner.Feedback as DsiFeedback).LoadDefinitionData(data);
            return result;
        }

        /// <summary>
        /// The user token and callback travel as one ValuePair through the translator, so
        /// ReadHandler can route the answer back to the caller that started the read.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DsiRefFdbkDefinitionData>> callback)
        {
            m_owner.Translator.GetDefinitionData(m_owner.Port,
                                                 new ValuePair<object, Response<KindredData<DsiRefFdbkDefinitionData>>>(userToken, callback),
                                                 priority,
                                                 ReadHandler);
        }


        /// <summary>
        /// Wraps the data with the given timestamp and nothing else.
        /// </summary>
        protected override KindredData<DsiRefFdbkDefinitionData> GetFullData(DsiRefFdbkDefinitionData data, DateTime timeStamp)
        {
            return new KindredData<DsiRefFdbkDefinitionData>(timeStamp, data);
        }

        /// <summary>
        /// Completes a definition read: sets the reference preload, may replace it with the live
        /// reference read from diagnostics, loads the data into the drive and answers the caller.
        /// </summary>
        private void ReadHandler(ResponseMessage<DsiRefFdbkDefinitionData> data)
        {
            ValuePair<object, Response<KindredData<DsiRefFdbkDefinitionData>>> callbacks = (ValuePair<object, Response<KindredData<DsiRefFdbkDefinitionData>>>)data.UserToken;
            ResultInfo result = data.ResultInfo;
            Module module = Owner.Node.ConnectedModule;

            if (result.IsSuccess)
            {
                // By default the preload equals the reference default.
                data.ResponseData.ReferencePreload = data.ResponseData.ReferenceDefault;
            }

            IDsiDiagnostics diagnosticsValue;
            // The live reference is fetched only when the connected module has diagnostics data,
            // its device info reports the reference preset as not good, and the support bits
            // include DsiSupportBits.Diagnostics.
            if (result.IsSuccess && module.IsNotNull()
             && module.Data_TryGetValue(out diagnosticsValue)
             && !diagnosticsValue.DeviceInfo.IsRefPresetGood
             && EnumHelper.IsBitSetUInt16(diagnosticsValue.DeviceInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.Diagnostics))
            {
                // Starts at zero, so a missing key or a failed read leaves zero to be clamped.
                DsiInternalValue value = new DsiInternalValue(0, DsiParameterType.UnsignedShort);

                // Fallback key into the diagnostics parameter table, used when this port has no
                // CmdRefItems entry.
                const ushort defaultCmdRef = 3;
                bool canReadParameter = true;
                IDsiDriveNetworkIo driveNetworkIo;
                ushort localReference = defaultCmdRef;


                // With network I/O data on the module, the key comes from this port's CmdRefItems;
                // without it, a multi-drive node skips the live read and keeps the default
                // preload, while other nodes use the fallback key.
                if (module.Data_TryGetValue(out driveNetworkIo))
                {
                    DsiDriveNetworkIo networkIo = driveNetworkIo as DsiDriveNetworkIo;
                    CmdRefItems items;
                    if (networkIo.CmdItems.TryGetValue(Owner.Port, out items))
                    {
                        localReference = items.Reference;
                    }
                }
                else if (Owner.Node.IsMultiDrive)
                {
                    canReadParameter = false;
                }

                if (canReadParameter)
                {
                    IDsiDiagnosticItem referenceRequest;
                    if (diagnosticsValue.Parameters.TryGetValue(localReference, out referenceRequest))
                    {
                        // Blocking read issued from inside this response handler.
                        ResultInfo readResult = referenceRequest.OnlineReadFull.SynchronousRead().ResultInfo;
                        if (readResult.IsSuccess)
                        {
                            value = referenceRequest.InternalValue.LastRead.Value_Data;
                        }
                    }

                    // Clamped to the reference limits: with 0..100 a read of 150 gives 100, and
                    // with a minimum of 10 a failed read (0) gives 10.
                    ushort referencePreload = (ushort)value.Value;
                    referencePreload = Math.Min(referencePreload, data.ResponseData.ReferenceMaximum);
                    referencePreload = Math.Max(referencePreload, data.ResponseData.ReferenceMinimum);
                    data.ResponseData.ReferencePreload = referencePreload;
                }
            }


            // Definition data is loaded into the drive only when the read itself succeeded; a load
            // failure is merged into the result the caller receives along with the data.
            if (data.ResultInfo.IsSuccess)
            {
                result |= UpdateDefinitionData(data.ResponseData);
            }

            // Answers with the response's receive time as both the data and the message timestamp,
            // and with the user token and callback recovered from the ValuePair.
            ReadHandled(new ResponseMessage<KindredData<DsiRefFdbkDefinitionData>>(callbacks.Value1, result, new KindredData<DsiRefFdbkDefinitionData>(data.ReceiveTimeStamp, data.ResponseData), data.ReceiveTimeStamp), callbacks.Value2);
        }

        #region IRefFdbkDefinition Members

        /// <summary>
        /// The drive network I/O passed in at construction.
        /// </summary>
        public IDsiDriveNetworkIo Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// Module data store whose load and save do nothing, so no data is stored or restored through
    /// it.
    /// </summary>
    internal class DsiDriveNetworkIoDefData : MelvizaModuleDataStore
    {
        #region MelvizaModuleDataStore Members

        public override void LoadData(ElnoVan.XmlReaderEx reader)
        {
        }

        public override void SaveData(System.Xml.XmlWriter writer)
        {
        }

        #endregion
    }

    /// <summary>
    /// Four 16-bit values for one port, set once in the constructor; ReadHandler uses Reference as
    /// the key into the diagnostics parameters.
    /// </summary>
    public class CmdRefItems
    {
        public CmdRefItems(UInt16 command, UInt16 reference, UInt16 status, UInt16 feedback)
        {
            Command = command;
            Reference = reference;
            Status = status;
            Feedback = feedback;
        }

        public UInt16 Command { get; private set; }
        public UInt16 Reference { get; private set; }
        public UInt16 Status { get; private set; }
        public UInt16 Feedback { get; private set; }
    }
}
