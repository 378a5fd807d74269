using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
	#region DpiBasicParameterText
	/// <summary>
	/// Provides the resolution for the text of a DPI parameter
	/// </summary>
	internal class DpiBasicParameterText : IDpiBasicParameterText
	{
		/// <summary>
		/// The owning parameter item
		/// </summary>
		private IDpiBasicInternalParItem m_item;

		/// <summary>
		/// Initializes a new instance for the owning item
		/// </summary>
		/// <param name="parItem">The owning parameter item</param>
		public DpiBasicParameterText(IDpiBasicInternalParItem parItem)
		{
			m_item = parItem;
		}

		/// <summary>
		/// Gets the owning parameter item
		/// </summary>
		public IDpiBasicParameterItem Owner { get { return m_item; } }

		/// <summary>
		/// Gets the offline value of the parameter
		/// </summary>
		public KindredData<string> OfflineValue { get; internal set; }

		/// <summary>
		/// Gets the last value read from the parameter
		/// </summary>
		public KindredData<string> LastRead { get; internal set; }

		/// <summary>
		/// Gets the last value read from the parameter
		/// </summary>
		KindredData IChangingValue.LastRead { get { return this.LastRead; } }

		/// <summary>
		/// Gets the data source that owns this data
		/// </summary>
		public IEventSource EventSource { get { return m_item.ModDataOwner; } }

		/// <summary>
		/// How to use the data in the source.
		/// </summary>
		public DataUsage DataUsage { get { return DataUsage.Both; } }

		/// <summary>
		/// Gets the data source that owns this data
		/// </summary>
		public IReadableValue ReadSource { get { return m_item.OnlineReadFull; } }
	}
	#endregion

	#region DpiBasicParameterValue
	/// <summary>
	/// Provides concrete functionality for scaled or internal values of a DPI parameter.
	/// </summary>
	/// <remarks>
	/// All of the BeginRead/SynchronousRead/BeginWrite/SynchronousWrite methods just forward to the m_BothValues one,
	/// since that one has all the code for determining if the read should be only for the scaled or internal value.
	/// </remarks>
	internal class DpiBasicParameterValue : IDpiBasicParameterValue
	{
		/// <summary>
		/// The owning object this instance is inside of
		/// </summary>
		protected IDpiBasicInternalParItem m_owner;

		/// <summary>
		/// A reference to the 'both' value so we don't have to ask for it via m_owner's property every time
		/// </summary>
		private DpiBasicParameterValuePair m_bothValues;

		/// <summary>
		/// The state of whether this instance returns the internal or scaled values.
		/// </summary>
		protected bool m_IsInternal;

		/// <summary>
		/// Gets the owner that this instance is within
		/// </summary>
		public IDpiBasicParameterItem Owner
		{
			get { return m_owner; }
		}

		/// <summary>
		/// Checks whether read operations are currently possible
		/// </summary>
		/// <returns>An object indicating the result of the check</returns>
		public CanWorkResult CanRead()
		{
			// Both checks go to the owner's owner, so the internal and scaled views of one
			// parameter always give the same answer.
			return Owner.Owner.CanRead();
		}

		/// <summary>
		/// Checks whether write operations are currently possible
		/// </summary>
		/// <returns>An object indicating the result of the check</returns>
		public CanWorkResult CanWrite()
		{
			return Owner.Owner.CanWrite();
		}

		#region Constructor
		/// <summary>
		/// Initializes the internal state of the instance with the values provided
		/// </summary>
		/// <param name="owner">The owner of this instance</param>
		/// <param name="isInternal">Whether this instance returns internal or scaled values</param>
		public DpiBasicParameterValue(IDpiBasicInternalParItem owner, bool isInternal)
		{
			m_owner = owner;
			m_IsInternal = isInternal;

			// get the 'both' value from the owning item.
			m_bothValues = owner.BothValues;
		}
		#endregion

		#region Read
		/// <summary>
		/// Initiates a read operation for this parameter
		/// </summary>
		/// <param name="priority">The priority at which the request should run</param>
		/// <param name="userToken">A user-defined value to make matching requests with responses easier</param>
		/// <param name="callback">A user-supplied callback to receive the result of the operation</param>
		public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback)
		{
			// The read always asks for both values; the callback and the caller's token are
			// wrapped together so ReadWriteHandler can unwrap them and pick out one value.
			m_bothValues.BeginRead(priority, new UpdateToken<DpiParameterData>(userToken, callback), ReadWriteHandler);
		}

		/// <summary>
		/// Handles the response from the 'both' read, extracting the wanted value type, then invoking the original callback.
		/// </summary>
		/// <param name="response">The object containing the result and returned values</param>
		private void ReadWriteHandler(ResponseMessage<KindredData<BasicParameterValues>> response)
		{
			// The cast holds only because every request sent to m_bothValues from this class
			// passes an UpdateToken.
			UpdateToken<DpiParameterData> tempToken = (UpdateToken<DpiParameterData>)response.UserToken;
			ResponseMessage<KindredData<DpiParameterData>> callbackResponse = this.GetReadWriteReturn(response, tempToken.UserToken);
			// A null callback is allowed; the response is then dropped.
			if (tempToken.Callback != null)
			{
				tempToken.Callback(callbackResponse);
			}
		}

		/// <summary>
		/// Initiates a wait-for-response read operation for this parameter
		/// </summary>
		/// <param name="priority">The priority at which the request should run</param>
		/// <returns>The object containing the result and returned values</returns>
		public ResponseMessage<KindredData<DpiParameterData>> SynchronousRead(MessagePriority priority)
		{
			ResponseMessage<KindredData<BasicParameterValues>> response = m_bothValues.SynchronousRead(priority);
			return GetReadWriteReturn(response, null);
		}

		/// <summary>
		/// Gets the return value for the read or write operations
		/// </summary>
		/// <param name="response">The response extract values from</param>
		/// <param name="userToken">The user token to use in the returned response</param>
		/// <returns>The adapted response from a Read or Write operation</returns>
		private ResponseMessage<KindredData<DpiParameterData>> GetReadWriteReturn(ResponseMessage<KindredData<BasicParameterValues>> response, object userToken)
		{
			// On failure the data is null whichever kind this instance is, and the result and time
			// stamp are still passed on.
			if (!response.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<KindredData<DpiParameterData>>(userToken, response.ResultInfo, null, response.ReceiveTimeStamp);
			}
			else if (m_IsInternal)
			{
				// Only the half matching m_IsInternal is returned; the other half of the pair is
				// ignored.
				return new ResponseMessage<KindredData<DpiParameterData>>(userToken, response.ResultInfo, response.ResponseData.Value_Data.InternalValue, response.ReceiveTimeStamp);
			}
			else
			{
				return new ResponseMessage<KindredData<DpiParameterData>>(userToken, response.ResultInfo, response.ResponseData.Value_Data.ScaledValue, response.ReceiveTimeStamp);
			}
		}

		/// <summary>
		/// Gets the last retrieved value from the source.
		/// </summary>
		public KindredData<DpiParameterData> LastRead
		{
			get
			{
				if (m_IsInternal)
				{
					// LastRead on the pair must already hold data, because its Value_Data is read
					// with no null check.
					return m_bothValues.LastRead.Value_Data.InternalValue;
				}
				else
				{
					return m_bothValues.LastRead.Value_Data.ScaledValue;
				}
			}
		}

		/// <summary>
		/// Gets the last retrieved value from the source.
		/// </summary>
		KindredData IChangingValue.LastRead { get { return this.LastRead; } }

		/// <summary>
		/// Gets the source of the data for read/write operations.
		/// </summary>
		public IEventSource EventSource
		{
			get { return m_owner.Owner; }
		}

		/// <summary>
		/// Initiates a read operation for this parameter with an untyped callback
		/// </summary>
		/// <param name="priority">The priority at which the request should run</param>
		/// <param name="userToken">A user-defined value to make matching requests with responses easier</param>
		/// <param name="callback">A user-supplied callback to receive the result of the operation</param>
		public void BeginRead(MessagePriority priority, object userToken, Response callback)
		{
			// The untyped callback is wrapped only when present, so a null stays null all the way
			// to ReadWriteHandler.
			BeginRead(priority, userToken, callback == null ? null : new Response<KindredData<DpiParameterData>>(response => callback(response)));
		}

		/// <summary>
		/// Initiates a wait-for-response read operation for this parameter
		/// </summary>
		/// <param name="priority">The priority at which the request should run</param>
		/// <returns>The object containing the result and returned values</returns>
		ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
		{
			return SynchronousRead(priority);
		}
		#endregion

		#region Write
		/// <summary>
		/// Initiates a write operation for this parameter
		/// </summary>
		/// <param name="data">The new value</param>
		/// <param name="priority">The priority at which the request should run</param>
		/// <param name="userToken">A user-defined value to make matching requests with responses easier</param>
		/// <param name="callback">A user-supplied callback to receive the result of the operation</param>
		public void BeginWrite(DpiParameterData data, MessagePriority priority, object userToken, Response<KindredData<DpiParameterData>> callback)
		{
			BasicParameterValues bothData;

			if (m_IsInternal)
			{
				// Only the half that matches this instance is filled; the other is left null, and
				// the pair is expected to tell from which half is set whether to write the
				// internal or the scaled value.
				bothData = new BasicParameterValues(m_owner.GetFullInternalData(data, false, DateTime.UtcNow), null);
			}
			else
			{
				bothData = new BasicParameterValues(null, m_owner.GetFullScaledData(data, false, DateTime.UtcNow));
			}

			// The write completes through the same handler as a read, so the caller gets back only
			// the matching value.
			m_bothValues.BeginWrite(bothData, priority, new UpdateToken<DpiParameterData>(userToken, callback), ReadWriteHandler);
		}

		/// <summary>
		/// Initiates a wait-for-response write operation for this parameter
		/// </summary>
		/// <param name="data">The new value</param>
		/// <param name="priority">The priority at which the request should run</param>
		/// <returns>The object containing the result and returned values</returns>
		public ResponseMessage<KindredData<DpiParameterData>> SynchronousWrite(DpiParameterData data, MessagePriority priority)
		{
			BasicParameterValues bothData;

			if (m_IsInternal)
			{
				// Same split as BeginWrite: the synchronous path fills only the matching half.
				bothData = new BasicParameterValues(m_owner.GetFullInternalData(data, false, DateTime.UtcNow), null);
			}
			else
			{
				bothData = new BasicParameterValues(null, m_owner.GetFullScaledData(data, false, DateTime.UtcNow));
			}

			// The write response is cut down with the same rules as a read, using a null user
			// token.
			return this.GetReadWriteReturn(m_bothValues.SynchronousWrite(bothData, priority), null);
		}
		#endregion

		/// <summary>
		/// Converts a string into a typed and filled-in representation of its corresponding data in this instance.
		/// </summary>
		/// <param name="strData">The string version of the value to interpret</param>
		/// <param name="data">The typed and filled-in object for the value(s) given</param>
		/// <returns>The status of the conversion/validation</returns>
		public ResultInfo TryParse(string strData, out KindredData<DpiParameterData> data)
		{
			if (m_IsInternal)
			{
				return m_owner.TryParseInternal(strData, out data);
			}
			else
			{
				return m_owner.TryParseScaled(strData, out data);
			}
		}

		/// <summary>
		/// Validates a piece of data for use with this instance.
		/// </summary>
		/// <param name="data">The data to validate</param>
		/// <returns>The result of the validation</returns>
		public ValidateResponse<DpiParameterData> Validate(DpiParameterData data)
		{
			if (m_IsInternal)
			{
				return m_owner.ValidateInternal(data);
			}
			else
			{
				KindredData<DpiParameterData> fromParameter;
				// The scaled check also gives back a converted value, which is discarded because
				// only the validation result is needed.
				return m_owner.ValidateScaled(new KindredData<DpiParameterData>(data), out fromParameter);
			}
		}

		/// <summary>
		/// Generates a string representation of the indicated data within this instance.
		/// </summary>
		/// <param name="value">The data to convert</param>
		/// <returns>The string version of the data</returns>
		public string GetPrintedValue(double value)
		{
			if (m_IsInternal)
			{
				return m_owner.GetInternalPrintedValue(value);
			}
			else
			{
				return m_owner.GetScaledPrintedValue(value);
			}
		}

		/// <summary>
		/// How to use the data in the source.
		/// </summary>
		public DataUsage DataUsage { get; internal set; }

		/// <summary>
		/// Gets the data source that owns this data
		/// </summary>
		public IReadableValue ReadSource { get { return m_owner.OnlineReadFull; } }

		/// <summary>
		/// Generates a string representation of the indicated data within this instance.
		/// </summary>
		/// <param name="value">The data to convert</param>
		/// <returns>The string version of the data</returns>
		public string GetPrintedValue(decimal value)
		{
			if (m_IsInternal)
			{
				return m_owner.GetInternalPrintedValue(value);
			}
			else
			{
				return m_owner.GetScaledPrintedValue(value);
			}
		}

		/// <summary>
		/// Provides an explanation of this instance.
		/// </summary>
		/// <returns>A user-friendly string description of this object</returns>
		public override string ToString()
		{
			if (m_IsInternal)
			{
				return "Internal value # " + m_owner.Number + " for: " + m_owner.Owner.DeviceInfo.DeviceDescription;
			}
			else
			{
				return "Scaled value # " + m_owner.Number + " for: " + m_owner.Owner.DeviceInfo.DeviceDescription;
			}
		}

		/// <summary>
		/// Provides access to this instance as a configuration savable item if possible.
		/// </summary>
		/// <param name="data">The value to convert</param>
		/// <returns>Null as this item is never stored in the configuration data</returns>
		public virtual object SaveValueAsConfigData(KindredData data)
		{
			// Returns null for every input; a subclass may override this to save a value.
			return null;
		}
	}
	#endregion

	#region BasicParameterValues
	/// <summary>
	/// Temporarily holds an internal and scaled version of the parameter data for reading/writing of both values at once.
	/// </summary>
	class BasicParameterValues
	{
		/// <summary>
		/// Gets the value in internal format
		/// </summary>
		public KindredData<DpiParameterData> InternalValue { get; private set; }

		/// <summary>
		/// Gets the value in scaled format
		/// </summary>
		public KindredData<DpiParameterData> ScaledValue { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="BasicParameterValues"/> class
		/// </summary>
		/// <param name="internalValue">The internal value</param>
		/// <param name="scaledValue">The scaled value</param>
		public BasicParameterValues(KindredData<DpiParameterData> internalValue, KindredData<DpiParameterData> scaledValue)
		{
			InternalValue = internalValue;
			ScaledValue = scaledValue;
		}
	}
	#endregion
}
