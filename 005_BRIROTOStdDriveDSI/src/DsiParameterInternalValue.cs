using System;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI
{
	/// <summary>
	/// Implementation of the <see cref="IDsiParameterValue{T}"/> interface,
	/// for a <see cref="DsiParameterItem"/>
	/// </summary>
	internal class DsiParameterInternalValue : IDsiParameterValue<DsiInternalValue>
	{
		#region Instance Variables

		private static ILog logger = LogManager.GetLogger (typeof (DsiParameterInternalValue));
		private DsiParameterItem m_owner;
		private KindredData<DsiInternalValue> m_lastRead;
		private KindredData<DsiInternalValue> m_lastWritten;
		private bool m_makeDirty;

		#endregion

		#region ToString

		public override string ToString()
		{
			return "DSI Par " + m_owner.Number.ToString() + " - " + m_owner.Name + ": Internal Value";
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Construstor
		/// </summary>
		/// <param name="owner">The parameter item that owns this value</param>
		/// <param name="definition">The definition this value should use initially</param>
		public DsiParameterInternalValue (DsiParameterItem owner, KindredData<DsiInternalValue> definition, bool makeDirty)
		{
			m_owner = owner;
			// This goes through the LastRead setter, which reads the previous value; at this point
			// m_lastRead is still null, and m_makeDirty is still false because it is only set two
			// lines later.
			LastRead = definition.ClearTimeStamp();
			LastWritten = LastRead;
			// Setting the flag last means the constructor's own assignment never marks the
			// configuration as changed.
			m_makeDirty = makeDirty;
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
			return ParameterItem.Owner.CanRead();
		}

		/// <summary>
		/// Tests that this value can be written at the present time
		/// </summary>
		/// <returns></returns>
		public virtual CanWorkResult CanWrite ()
		{
			return ((DsiParameterItem)ParameterItem).CanWrite();
		}

		/// <summary>
		/// Performs a synchronous Read request
		/// </summary>
		/// <returns>The response message containing the read data</returns>
		public ResponseMessage<KindredData<DsiInternalValue>> SynchronousRead (MessagePriority priority)
		{
			KindredData<DsiInternalValue> rawInternalData;
			KindredData<DsiScaledValue> rawScaledData;
			ResponseMessage result = m_owner.SyncRead (priority, this, out rawInternalData, out rawScaledData);
			return new ResponseMessage<KindredData<DsiInternalValue>> (result)
			{ ResponseData = rawInternalData };
		}

		/// <summary>
		/// Performs an asynchronous read
		/// </summary>
		/// <param name="priority">The priority of the request message</param>
		/// <param name="userToken">A user-token to be returned in the response</param>
		/// <param name="callback">The method to be called when the response is returned</param>
		public void BeginRead (MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
		{
			// The internal callback goes in the first callback slot and the scaled one is null.
			m_owner.BeginRead (priority, userToken, this, callback,null);
		}

		/// <summary>
		/// Gets or sets the last data that was read by this value
		/// </summary>
		public KindredData<DsiInternalValue> LastRead
		{
			get { return m_lastRead; }
			protected internal set
			{
				lock (this)
				{
					// The previous value is captured inside the lock so the comparison and the
					// swap happen together.
					KindredData<DsiInternalValue> previousData = m_lastRead;
					m_lastRead = value;

					// Set dirty flag of the DSI device container, if data is different.
					if (m_makeDirty )	
					{
						// Only writable, non-RAM-only parameters are flagged, since only those are
						// saved into a profile.
						if (! m_owner.Descriptor.ReadOnly && ! m_owner.Descriptor.RamOnly)
						{
							// The device configuration is marked changed only when the raw value
							// actually differs, using the new data's UTC timestamp.
							if ( (previousData.Value_Data.Value != value.Value_Data.Value))
							{
                                m_owner.Owner.DeviceInfo.ConfigValueChanged (value.UtcTimeStamp);
							}
						}
					}
				}
			}
		}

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
			// The double overload is not supported for raw values, so callers must use the decimal
			// form.
			throw new System.NotSupportedException ();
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
			// Raw values print as plain decimal text, without any scaling.
			return value.ToString ();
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
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner.Owner.Node.Connection; }
		}

		#endregion

		#region Internal implementations of IReadableValue

		void IReadableValue.BeginRead (MessagePriority priority, object userToken, Response callback)
		{
			this.BeginRead (priority, userToken, callback == null ? null : response => callback (response)); 
		}

		ResponseMessage IReadableValue.SynchronousRead (MessagePriority priority)
		{
			return SynchronousRead(priority);
		}

		#endregion


		/// <summary>
		/// Gets or sets the last data that was written to this value
		/// </summary>
		public KindredData<DsiInternalValue> LastWritten
		{
			get { return m_lastWritten; }
			internal set
			{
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
		public void BeginWrite (DsiInternalValue data, MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
		{
			// Construct a copy of the data, with the correct parameter type and scaling
			// This is important, as the module-info contains the unchanging master copy of the 
			// parameter definition, and sharing it with the rest of the application could
			// potentially allow the app to change the scaling of the arm module parameter itself.
			data = new DsiInternalValue ((ushort)(data.Value), m_owner.Descriptor.ParameterType);

			m_owner.BeginWriteInternal (data, priority, userToken, callback);
		}

		/// <summary>
		/// Writes the given data to the device synchronously.
		/// </summary>
		/// <param name="data"></param>
		public ResponseMessage<KindredData<DsiInternalValue>> SynchronousWrite (DsiInternalValue data, MessagePriority priority)
		{
			// Construct a copy of the data, with the correct parameter type and scaling
			// This is important, as the module-info contains the unchanging master copy of the 
			// parameter definition, and sharing it with the rest of the application could
			// potentially allow the app to change the scaling of the arm module parameter itself.
			data = new DsiInternalValue ((ushort)(data.Value), m_owner.Descriptor.ParameterType);
			return m_owner.SyncWriteInternal (data, priority);
		}

		/// <summary>
		/// Confirms whether or not the specific value is valid for this value
		/// </summary>
		/// <param name="data">The value to test</param>
		public ValidateResponse<DsiInternalValue> Validate (DsiInternalValue data)
		{
			// Unlike the scaled class, the range result is always attached alongside the data,
			// whether or not the check succeeded.
			return new ValidateResponse<DsiInternalValue> (data, m_owner.IsValueInRange (data));
		}

		#endregion

		#region helper methods

		public DataUsage DataUsage
		{
			get 
			{ 
				// Internal diagnostic values should NEVER be atuo-printed on the restore.
				return DataUsage.Diagnostic;
			}
		}
		#endregion

		#region IParameterValue<T> Members

		public virtual IReadableValue ReadSource
		{
			get { return this; }
		}

		#endregion


		public ResultInfo TryParse (string strData, out KindredData<DsiInternalValue> data)
		{
			return m_owner.TryParseInternal (strData, out data);
		}
		#region IParameterValue Members


		public object SaveValueAsConfigData (KindredData d)
		{
			object tempData = null;

			// RAM-only, read-only or non-dirtying parameters return null, so they are left out of
			// the profile.
			if (m_owner.Descriptor.RamOnly || m_owner.Descriptor.ReadOnly || !m_makeDirty)
			{
				return tempData;
			}

			// The cast throws when the passed data is not internal-value data.
			KindredData<DsiInternalValue> data = (KindredData<DsiInternalValue>) d;
			// The result holds a single-entry dictionary keyed by parameter number, with the raw
			// value truncated to ushort.
			DsiParametersConfigDataV2 melvizaData = new DsiParametersConfigDataV2()
			{
				ParameterData = new Dictionary<ushort, DsiParameterItemConfigDataV2> ()
                                {
									{   
                                       m_owner.Number, 
                                       new DsiParameterItemConfigDataV2()
                                       {
                                           Value = (ushort)data.Value_Data.Value,
                                       }
                                    },
                                },
			};

			// UpdateMelvizaData fills in the remaining profile fields from the owning module before
			// the object is returned.
			melvizaData.UpdateMelvizaData (m_owner.Owner, true);
			tempData = melvizaData;
			return tempData;
		}

		#endregion

	}

	/// <summary>
	/// Implementation of the <see cref="IDsiDiagnosticValue"/> interface.
	/// </summary>
	internal class DsiDiagnosticInternalValue : DsiParameterInternalValue, IDsiDiagnosticValue<DsiInternalValue>
	{
		private static ILog logger = LogManager.GetLogger (typeof (DsiDiagnosticInternalValue));

		public DsiDiagnosticInternalValue (DsiParameterItem owner, KindredData<DsiInternalValue> definition )
			: base (owner, definition, false)
		{
		}

		public override CanWorkResult CanRead ()
		{
			return ParameterItem.Owner.CanRead(); 
		}

		public override CanWorkResult CanWrite ()
		{
			return ParameterItem.Owner.CanWrite();
		}

        public new IDsiDiagnosticItem ParameterItem
        {
            get { return base.ParameterItem as IDsiDiagnosticItem; }
        }
	}

}
