/*
 * Holds a DPI parameter's value as a pair of internal and scaled data and moves it between the
 * device and the owning parameter item. Reads go through the owner's translator to ReadCallback.
 * ReadCallback converts the raw internal value to scaled form and passes the pair to ReadHandled.
 * Writes send only the internal value, and WriteCallback reports back the pair that was sent. The
 * OnReadDone and OnWriteDone overrides build a change list in UpdateAllReadInfo, which also pushes
 * the new values into the owner's parts. Assignments to LastRead in this class go through the
 * overridden setter, which notifies the device info when a config parameter's internal value
 * changes.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel; 

namespace BRIROTO.StdDrive.DPI.BasicParameters {

	
	
	/// <summary>
	/// Everything it knows about the parameter (its number, descriptor, scaling conversion, locks
	/// and translator) comes from the owner passed to the constructor.
	/// </summary>
	internal class DpiBasicParameterValuePair : BasicReadWrite<BasicParameterValues> {
		
		#region Private Members


		/// <summary>
		/// Carries the caller's token and callback through the translator's write, together with
		/// the pair that was sent, so WriteCallback can return that pair as the written result.
		/// </summary>
		private class WriteToken {
			public object UserToken;
			public Response<KindredData<BasicParameterValues>> Callback;
			public BasicParameterValues WrittenData;

			public WriteToken(object userToken, Response<KindredData<BasicParameterValues>> callback, 
							  BasicParameterValues writtenData) {
				UserToken = userToken;
				Callback = callback;
				WrittenData = writtenData;
			} // constructor
		} // WriteToken



		#endregion
		#region Internal Properties


		/// <summary>
		/// Kept as the internal interface because validation, conversion and locking need members
		/// that the public Owner property's type doesn't expose.
		/// </summary>
		private IDpiBasicInternalParItem m_owner;

		public IDpiBasicParameterItem Owner {
			get { return m_owner; }
		} // Owner property

		#endregion
		#region Constructors
		
		/// <summary>
		/// LastRead starts at DateTime.MinValue with null internal and scaled data, so nothing
		/// looks read until a real read or write replaces it.
		/// </summary>
		public DpiBasicParameterValuePair(IDpiBasicInternalParItem owner) : base(owner.ModDataOwner){
			m_owner = owner;
			LastRead = new KindredData<BasicParameterValues>(DateTime.MinValue,
									new BasicParameterValues(new KindredData<DpiParameterData>(DateTime.MinValue, null),
															 new KindredData<DpiParameterData>(DateTime.MinValue, null)));
		} // constructor

		#endregion

		#region Public Functions		 

		/// <summary>
		/// The pair can't be parsed from text; any call throws NotSupportedException.
		/// </summary>
		public override ResultInfo TryParse(string strData, out KindredData<BasicParameterValues> data) {
			throw new NotSupportedException();
		}

		
		/// <summary>
		/// An internal value, when present, takes priority: it is validated and then converted to
		/// its scaled form. Otherwise the scaled value is validated and the owner yields the
		/// matching internal value. On success the response carries a complete pair, built from the
		/// input half and the derived half.
		/// </summary>
		public override ValidateResponse<BasicParameterValues> Validate(BasicParameterValues data) {
			ValidateResponse<DpiParameterData> responseVal;
			KindredData<DpiParameterData> scaledValue;

			if (!ReferenceEquals(data.InternalValue, null)) {
				responseVal = m_owner.ValidateInternal(data.InternalValue.Value_Data);
				if (!responseVal.ResultInfo.IsSuccess) {
					return new ValidateResponse<BasicParameterValues>(responseVal.ResultInfo);
				}

				// A conversion failure is reported as ValidationErrorValue carrying the
				// conversion's own error message.
				ResultInfo converResult = m_owner.TryConvertInternalToScaled(data.InternalValue, false, out scaledValue);
				if (!converResult.IsSuccess) {
					return new ValidateResponse<BasicParameterValues>(new ValidateResultInfo(ValidateResult.ValidationErrorValue, converResult.ErrorMessage));
				}

				return new ValidateResponse<BasicParameterValues>(new BasicParameterValues(data.InternalValue, scaledValue));
			} else  {
				// The out value from ValidateScaled goes into the internal slot below, so in this
				// branch the variable holds the internal form.
				responseVal = m_owner.ValidateScaled(data.ScaledValue, out scaledValue);
				if (!responseVal.ResultInfo.IsSuccess) {
					return new ValidateResponse<BasicParameterValues>(responseVal.ResultInfo);
				}

				return new ValidateResponse<BasicParameterValues>(new BasicParameterValues(scaledValue, data.ScaledValue));
			}
		}


		

		#endregion

		#region Private Functions

		/// <summary>
		/// Only the internal value goes to the device, so the pair must carry a non-null internal
		/// value. The full pair rides along in a WriteToken.
		/// </summary>
		protected override void AsyncWrite(BasicParameterValues data, MessagePriority priority, object userToken, 
										   Response<KindredData<BasicParameterValues>> callback) {
			m_owner.OwnerTranslator.WriteValue(m_owner.ModDataOwner.Port.Number, m_owner.ModDataOwner.IsVirtualDevice,
				m_owner.Number, data.InternalValue.Value_Data, new WriteToken(userToken, callback, data), priority, 
				WriteCallback);
		}

		/// <summary>
		/// Swaps the WriteToken back for the caller's token. On success it reports the written
		/// pair, time-stamped with the receive time. On failure it keeps the translator's result
		/// and sets an error header naming the port, the parameter number and the attempted
		/// internal value.
		/// </summary>
		private void WriteCallback(ResponseMessage<DpiParameterData> response) {
			WriteToken token = (WriteToken)response.UserToken;
			var innerResponse = new ResponseMessage<KindredData<BasicParameterValues>>(response);
			innerResponse.UserToken = token.UserToken;

			if (response.ResultInfo.IsSuccess) {
				innerResponse.ResponseData = new KindredData<BasicParameterValues>(response.ReceiveTimeStamp, token.WrittenData);
			} else {
				innerResponse.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantWriteParameterValue_Header, 
												m_owner.Owner.Port.Number, m_owner.Number, 
												((WriteToken)response.UserToken).WrittenData.InternalValue);
			}

			WriteHandled(innerResponse, token.Callback);
		}


		/// <summary>
		/// Restamps both halves and the outer wrapper with a single time stamp so all three agree.
		/// Both halves must be non-null here.
		/// </summary>
		protected override KindredData<BasicParameterValues> GetFullData(BasicParameterValues data, DateTime timeStamp) {
			return new KindredData<BasicParameterValues>(timeStamp, 
														 new BasicParameterValues(data.InternalValue.ChangeTime(timeStamp),
																				  data.ScaledValue.ChangeTime(timeStamp)));
		}
		

		/// <summary>
		/// The descriptor is passed so the translator can decode the raw reply into the right data
		/// type.
		/// </summary>
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<BasicParameterValues>> callback) {
			m_owner.OwnerTranslator.ReadValue(m_owner.Owner.Port.Number, m_owner.Owner.IsVirtualDevice, m_owner.Number, 
											  new UpdateToken<BasicParameterValues>(userToken, callback), 
											  m_owner.Descriptor, priority, ReadCallback);
		}

		/// <summary>
		/// On success the raw value is completed through GetFullInternalData and then scaled. The
		/// conversion's result replaces the response result, so a reply that arrived but couldn't
		/// be scaled is reported with the conversion's outcome.
		/// </summary>
		private void ReadCallback(ResponseMessage<DpiParameterData> response) {
			UpdateToken<BasicParameterValues> token = (UpdateToken<BasicParameterValues>)response.UserToken;
			var innerResponse = new ResponseMessage<KindredData<BasicParameterValues>>(response);
			innerResponse.UserToken = token.UserToken;

			if (response.ResultInfo.IsSuccess) {
				KindredData<DpiParameterData> internalRV = m_owner.GetFullInternalData(response.ResponseData, false, response.ReceiveTimeStamp);
				KindredData<DpiParameterData> scaledRV;
				ResultInfo convertResult = m_owner.TryConvertInternalToScaled(internalRV, false, out scaledRV);
				innerResponse.ResultInfo = convertResult;

				innerResponse.ResponseData = new KindredData<BasicParameterValues>(response.ReceiveTimeStamp,
					new BasicParameterValues(internalRV, scaledRV));
			} else {
				// On failure both halves are set to null data at the receive time, so later code
				// still receives a pair.
				innerResponse.ResponseData = new KindredData<BasicParameterValues>(response.ReceiveTimeStamp, 
					new BasicParameterValues(new KindredData<DpiParameterData>(response.ReceiveTimeStamp, null), 
											 new KindredData<DpiParameterData>(response.ReceiveTimeStamp, null)));

				innerResponse.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantReadParameterValue_Header, m_owner.Owner.Port.Number, m_owner.Number);
			}

			ReadHandled(innerResponse, token.Callback);
		} // ReadCallback


		/// <summary>
		/// Builds two change entries, internal first and then scaled, each pairing the new value
		/// with the owner's current one. Only the internal entry carries the fromWrite flag. On
		/// failure the list is returned before anything is updated.
		/// </summary>
		private System.Collections.Generic.List<DataChangingDatum> UpdateAllReadInfo(ResponseMessage<KindredData<BasicParameterValues>> response, bool fromWrite) {
			var readInfo = new System.Collections.Generic.List<DataChangingDatum>();
			readInfo.Add(new DataChangingDatum(response.ResponseData.Value_Data.InternalValue, m_owner.InternalValue, fromWrite, response.ResultInfo));
			readInfo.Add(new DataChangingDatum(response.ResponseData.Value_Data.ScaledValue, m_owner.ScaledValue, false, response.ResultInfo));


			if (!response.ResultInfo.IsSuccess) {
				return readInfo;
			}

			m_owner.UpdatePartsForValueRead(response.ReceiveTimeStamp, readInfo);

			KindredData<DpiParameterData> scaledData;
			// Reconverts the internal value so the scaled half reflects the owner's state after
			// the parts update; GetFullData then restamps the pair at the response's time.
			m_owner.TryConvertInternalToScaled(response.ResponseData.Value_Data.InternalValue, false, out scaledData);
			response.ResponseData =
				GetFullData(new BasicParameterValues(response.ResponseData.Value_Data.InternalValue, scaledData),
						response.ResponseData.UtcTimeStamp);

			return readInfo;
		} // UpdateAllReadInfo


		/// <summary>
		/// Builds the pair from the owner's offline value without any device traffic. The locks are
		/// taken in the order params, item, then this object. The utcTimeStamp argument is ignored
		/// and replaced with the current UTC time.
		/// </summary>
		protected override KindredData<BasicParameterValues> InternalRead(DateTime utcTimeStamp) {
			KindredData<BasicParameterValues> returnValue;
			lock (m_owner.ParamsLockObject)
			lock (m_owner.ItemLockObject)
			lock (LockObject) {
				utcTimeStamp = DateTime.UtcNow;
				KindredData<DpiParameterData> internalData = m_owner.GetFullInternalData(m_owner.InternalOfflineValueRead(), false, utcTimeStamp);

				KindredData<DpiParameterData> scaledData;
				m_owner.TryConvertInternalToScaled(internalData, true, out scaledData);
				KindredData<BasicParameterValues> fullData = GetFullData(new BasicParameterValues(internalData, scaledData), utcTimeStamp);
				LastRead = fullData;

				return fullData;
			}

		}

		/// <summary>
		/// The incoming readData is always replaced by the list from UpdateAllReadInfo, including
		/// on a failed read, so the base receives the failed entries as well.
		/// </summary>
		protected override void OnReadDone(ResponseMessage<KindredData<BasicParameterValues>> readResponse,
												   Response<KindredData<BasicParameterValues>> callback,
												   DataChangingInfo readData) {
			var changingData = UpdateAllReadInfo(readResponse, false);
			readData = new DataChangingInfo(changingData);

			base.OnReadDone(readResponse, callback, readData);
		}

		/// <summary>
		/// Only a successful write rebuilds the change list; a failed write passes the incoming
		/// readData through unchanged.
		/// </summary>
		protected override void OnWriteDone(ResponseMessage<KindredData<BasicParameterValues>> writeResponse,
												Response<KindredData<BasicParameterValues>> callback,
												DataChangingInfo readData) {
			if (writeResponse.ResultInfo.IsSuccess) {
				var changingData = UpdateAllReadInfo(writeResponse, true);
				readData = new DataChangingInfo(changingData);
			}

			base.OnWriteDone(writeResponse, callback, readData);
		}


		// Unlocked for parameter reset edit session.
		internal void SetLastRead_Unlocked(KindredData<BasicParameterValues> value) {
			LastRead = value;
		} // SetLastRead_Unlocked

		
		public override KindredData<BasicParameterValues> LastRead {
			get { return base.LastRead; }
			protected set {
				// Compares against the previous internal data before overwriting it, so the
				// config-change notice is raised only when a config parameter's internal value
				// actually differs. The notice uses the new value's time stamp.
				if (m_owner.IsConfigParameter && value.Value_Data.InternalValue.Value_Data != LastRead.Value_Data.InternalValue.Value_Data) {
					m_owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
				}

				base.LastRead = value;
			}
		}
		
		#endregion Private Members
	}
}
