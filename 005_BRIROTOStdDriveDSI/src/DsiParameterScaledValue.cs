using BRIROTO.BasicObjects;
using log4net;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI
{
	/// <summary>
	/// Implementation of the <see cref="BRIROTO.BasicObjects.IReadableValue{T}"/> interface
	/// and <see cref="BRIROTO.BasicObjects.IReadableValue{T}"/>, for a <see cref="DsiParameterItem"/>
	/// </summary>
	internal class DsiParameterScaledValue : IDsiParameterValue<DsiScaledValue>
	{
		#region Instance Variables

		/// <summary>
		/// Each value class keeps its own logger, so the subclass below declares a second one under
		/// its own type rather than reusing this one.
		/// </summary>
		private static ILog logger = LogManager.GetLogger (typeof (DsiParameterScaledValue));
		private DsiParameterItem m_owner;
		private KindredData<DsiScaledValue> m_lastWritten;

		#endregion

		#region ToString

		public override string ToString()
		{
			return "DSI Par " + m_owner.Number.ToString() + " - " + m_owner.Name + ": Scaled Value";
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Construstor
		/// </summary>
		/// <param name="owner">The parameter item that owns this value</param>
		/// <param name="definition">The definition this value should use initially</param>
		public DsiParameterScaledValue (DsiParameterItem owner, KindredData<DsiScaledValue> definition)
		{
			// The owner must be set before LastRead is assigned, since ToString and the read paths
			// go through it.
			m_owner = owner;
			// The definition's timestamp is cleared so the starting value does not look like data
			// read from the device.
			LastRead = definition.ClearTimeStamp ();
			// LastWritten starts as the same object as LastRead, so both report the definition
			// until a read or write replaces them.
			LastWritten = LastRead;
		}

		#endregion
	
		#region Public Properties

		public IDsiParameterItem ParameterItem
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}
		/// <summary>
		/// Tests that the module-info parameter containing this read source can be read
		/// </summary>
		/// <returns></returns>
		public virtual CanWorkResult CanRead ()
		{
			// Readability is decided by the module data that owns the parameter, not by the
			// parameter item, which is why the owner is cast to IDsiModuleData here.
			return m_owner.Owner.CanRead();
		}

		/// <summary>
		/// Tests that this value can be written at the present time
		/// </summary>
		/// <returns></returns>
		public virtual CanWorkResult CanWrite ()
		{
			return m_owner.CanWrite();
		}

		/// <summary>
		/// Performs a synchronous Read request
		/// </summary>
		/// <returns>The response message containing the read data</returns>
		public ResponseMessage<KindredData<DsiScaledValue>> SynchronousRead (MessagePriority priority)
		{
			KindredData<DsiInternalValue> rawInternalData;
			KindredData<DsiScaledValue> rawScaledData;
			// The owner reads once and returns both the internal and the scaled form; only the
			// scaled form is passed back to the caller.
			ResponseMessage result = m_owner.SyncRead (priority, this, out rawInternalData, out rawScaledData);
			return new ResponseMessage<KindredData<DsiScaledValue>> (result)
			{ ResponseData = rawScaledData };
		}

		/// <summary>
		/// Performs an asynchronous Read
		/// </summary>
		/// <param name="priority">The priority of the request message</param>
		/// <param name="userToken">A user-token to be returned in the response</param>
		/// <param name="callback">The method to be called when the response is returned</param>
		public void BeginRead (MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
		{
			// The scaled callback goes in the second callback slot and the internal one is null,
			// the reverse of the internal value class.
			m_owner.BeginRead (priority, userToken, this, null, callback);
		}

		/// <summary>
		/// Gets or sets the last data that was read from this value
		/// </summary>
		public KindredData<DsiScaledValue> LastRead { get; protected internal set; }

		KindredData IChangingValue.LastRead { [System.Diagnostics.DebuggerStepThrough] get { return this.LastRead; } }

		#endregion

		#region Public Methods

		/// <summary>
		/// Converts the data value to its printed representation.  This may be used, eg. to
		/// display the value in a GUI.
		/// </summary>
		/// <param name="value">The value to be displayed, as a double-precision floating point number.</param>
		/// <returns>The printed representation of the value with appropriate formatting, or
		/// null if the value cannot be printed because it is an Enumerated type.</returns>
		/// <remarks>For most parameter value types, this returns an identitical printed value
		/// to the IGraphableValue.PrintedValue and IChangingValue's LastData.Value_String.  
		/// However, for certain value types (ie. 'power' values), the method has been included to allow entering
		/// values of different magnitudes.  For example, the values would be displayed in Watts (W) by default, but with
		/// this method, it would be possible to specify a value in Horse Power (hp).</remarks>
		public string GetPrintedValue (double value)
		{
			KindredData<DsiScaledValue> scaledData;
			// The double is turned into text with the current culture and parsed back through the
			// scaled parser, so the printed text follows the parameter's scaling rules.
			ResultInfo result = m_owner.TryParseScaled (value.ToString(), out scaledData);
			if (!result.IsSuccess)
			{
				// An unparseable value prints as an empty string, not as null.
				return string.Empty;
			}
			return scaledData.Value_String;
		}

		/// <summary>
		/// Parses the specified string into a data value.
		/// </summary>
		/// <param name="strData">The string to be parsed.</param>
		/// <param name="data">Receives a KinredData&lt;decimal&gt; containing the parsed value, or containing the value 0 if the conversion
		/// was unsuccessful.</param>
		/// <returns>A ResultInfo indicating success or failure.  If successful, 'data' will
		/// contain the parsed value.  If it failed, 'data' will have been set to 0, and this
		/// ResultInfo will receive failure reason information.</returns>
		/// <remarks>This is identical to the TryParse methods of the IConfigValue and IChangingValue
		/// interfaces.  But this allows parsing with a 'non stadard' engineer scale, ie:
		/// power displayed in kW, and parsing in MW.</remarks>
		public ResultInfo TryParse (string strData, out KindredData<DsiScaledValue> data)
		{
			return m_owner.TryParseScaled (strData, out data);
		}

		/// <summary>
		/// Converts the data value to its printed representation.  This may be used, eg. to
		/// display the value in a GUI.
		/// </summary>
		/// <param name="value">The value to be displayed, as a decimal.</param>
		/// <returns>The printed representation of the value with appropriate formatting, or
		/// null if the value cannot be printed because it is an Enumerated type.</returns>
		/// <remarks>For most parameter value types, this returns an identitical printed value
		/// to the IGraphableValue.PrintedValue and IChangingValue's LastData.Value_String.  
		/// However, for certain value types (ie. 'power' values), the method has been included to allow entering
		/// values of different magnitudes.  For example, the values would be displayed in Watts (W) by default, but with
		/// this method, it would be possible to specify a value in Horse Power (hp).</remarks>
		public string GetPrintedValue (decimal value)
		{
			KindredData<DsiScaledValue> scaledData;
			// The decimal overload parses through the scaled parser, so its text follows the
			// parameter's scaling rules.
			ResultInfo result = m_owner.TryParseScaled (value.ToString (), out scaledData);
			if (!result.IsSuccess)
			{
				return string.Empty;
			}
			return scaledData.Value_String;
		}
		#endregion

		#region Public implementation of IChangingValue

		public virtual IEventSource EventSource
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner.Owner; }
		}

		public virtual IConnection Connection
		{
			get { return m_owner.Owner.Node.Connection; }
		}

		#endregion

		#region Internal implementations of IReadableValue

		void IReadableValue.BeginRead (MessagePriority priority, object userToken, Response callback)
		{
			// A null callback stays null instead of being wrapped, so the owner sees no callback
			// rather than a lambda that would call null.
			this.BeginRead(priority,userToken,callback == null ? null : response => callback(response)); 
		}

		[System.Diagnostics.DebuggerStepThrough]
		ResponseMessage IReadableValue.SynchronousRead (MessagePriority priority)
		{
			return SynchronousRead (priority);
		}

		#endregion


		/// <summary>
		/// Gets or sets the last data that was written to this value
		/// </summary>
		public KindredData<DsiScaledValue> LastWritten
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_lastWritten; }
			[System.Diagnostics.DebuggerStepThrough]
			internal set
			{
				// Writes to LastWritten are locked on this instance; reads through the getter take
				// no lock.
				lock (this)
				{
					m_lastWritten = value;
				}
			}
		}

		#region Public Methods - write path

		/// <summary>
		/// Writes the specific data to the device.
		/// </summary>
		/// <param name="data">The value to be written.</param>
		/// <param name="callback">A function to be called, which will be notified of when the
		/// write has completed.</param>
		public void BeginWrite (DsiScaledValue data, MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
		{
			// Construct a copy of the data, with the correct parameter type and scaling
			// This is important, as the module-info contains the unchanging master copy of the 
			// parameter definition, and sharing it with the rest of the application could
			// potentially allow the app to change the scaling of the arm module parameter itself.
			data = new DsiScaledValue (data.Value, m_owner.Descriptor.ParameterType, m_owner.Descriptor.ScaleDivisor);

			// The copy built above is what is handed on, so the owner never receives the caller's
			// instance.
			m_owner.BeginWriteScaled (data, priority, userToken, callback);
		}

		/// <summary>
		/// Writes the specific data to the device.
		/// </summary>
		/// <param name="data">The value to be written.</param>
		public ResponseMessage<KindredData<DsiScaledValue>> SynchronousWrite (DsiScaledValue data, MessagePriority priority)
		{
			// Construct a copy of the data, with the correct parameter type and scaling
			// This is important, as the module-info contains the unchanging master copy of the 
			// parameter definition, and sharing it with the rest of the application could
			// potentially allow the app to change the scaling of the arm module parameter itself.
			data = new DsiScaledValue (data.Value, m_owner.Descriptor.ParameterType, m_owner.Descriptor.ScaleDivisor);

			return m_owner.SyncWriteScaled (data, priority);
		}

		/// <summary>
		/// Confirms whether or not the specific value is valid for this value
		/// </summary>
		/// <param name="data">The value to test</param>
		public ValidateResponse<DsiScaledValue> Validate (DsiScaledValue data)
		{
			// Only a range failure returns the failure info; otherwise the response holds the
			// value as passed in.
			ValidateResultInfo validateResult = m_owner.IsValueInRange (data);

			if (!validateResult.IsSuccess)
				return new ValidateResponse<DsiScaledValue> (validateResult);

			return new ValidateResponse<DsiScaledValue> (data);
		}

		#endregion


		#region helper methods

		public DataUsage DataUsage
		{
			get 
			{ 
				// A scale divisor of 1 marks the value as diagnostic; any other divisor marks it
				// for save and restore.
				if (m_owner.Descriptor.ScaleDivisor == 1)
				{
					return DataUsage.Diagnostic;
				}
				return DataUsage.SaveAndRestore;
			}
		}

		#endregion

		#region IParameterValue<T> Members

		public virtual IReadableValue ReadSource
		{
			get { return this; }
		}

		#endregion

		/// <summary>
		/// Tests for equality with another object.
		/// </summary>
		/// <param name="obj">An object to be tested.</param>
		/// <returns>True if 'obj' is an instance of a DsiParameterScaledValue with the same value as
		/// this instance, or false otherwise.</returns>
		public override bool Equals (object obj)
		{
			DsiParameterScaledValue data = obj as DsiParameterScaledValue;
			if (data == null)
				return false;
			// Equality and the hash code both use only the last read value, so two values for
			// different parameters compare equal when their readings match, and the hash changes
			// whenever LastRead changes.
			return (LastRead.Value_Data.Value == data.LastRead.Value_Data.Value);
		}

		/// <summary>
		/// Returns the hash code for this instance, based on its value.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode ()
		{
			return LastRead.Value_Data.Value.GetHashCode();
		}

		#region IParameterValue<DsiScaledValue> Members

		/// <summary>
		/// Converts a scaled value into an 'MELVIZA Data Value', i.e. an obect which can be saved
		/// and restored for MELVIZA Profile use.
		/// </summary>
		/// <param name="data">The data value to be saved.</param>
		/// <returns>An MELVIZA data value.</returns>
		public object SaveValueAsConfigData (KindredData data)
		{
			// Scaled values are never written into a configuration profile, whatever DataUsage
			// reports.
			return null;		// Diagnostic data, not saved.
		}

		#endregion
	}

	/// <summary>
	/// Implementation of the <see cref="IDsiDiagnosticValue"/> interface.
	/// </summary>
	internal class DsiDiagnosticScaledValue : DsiParameterScaledValue, IDsiDiagnosticValue<DsiScaledValue>
	{

		private static ILog logger = LogManager.GetLogger (typeof (DsiDiagnosticScaledValue));

		public DsiDiagnosticScaledValue (DsiParameterItem owner, KindredData<DsiScaledValue> definition)
			: base (owner, definition)
		{
		}

		public override CanWorkResult CanRead ()
		{
			// Diagnostic values ask the owning item's owner directly instead of going through the
			// module data cast used by the base class.
			return ParameterItem.Owner.CanRead(); 
		}

		public override CanWorkResult CanWrite ()
		{
			return ParameterItem.Owner.CanWrite();
		}

        public new IDsiDiagnosticItem ParameterItem
        {
            // The hiding property returns null when the base item is not an IDsiDiagnosticItem,
            // and the base class's own code still sees the base property.
            get { return base.ParameterItem as IDsiDiagnosticItem; }
        }
	}
}
