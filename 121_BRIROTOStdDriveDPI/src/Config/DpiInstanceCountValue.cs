using System;
using System.Diagnostics.CodeAnalysis;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.Cip.Epath;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.Translation;
using BRIROTO.DataModel.Framework;
using BRIROTO.DataModel.Serialization;

namespace BRIROTO.StdDrive.DPI.Config {
	/// <summary>
	/// A class representing the instance count value in a DPI Configuration Class
	/// </summary>
	class DpiInstanceCountValue : BasicReadableValue<ushort>, IDpiInstanceCountValue {
		/// <summary>
		/// The instance of the configuration class that owns this data
		/// </summary>
		private DpiConfigClass m_owner;
		/// <summary>
		/// The configuration class that owns this data
		/// </summary>
		public IDpiConfigClass Owner {
			get { return m_owner; }
		}
		/// <summary>
		/// Creates an instance of a DpiInstanceCountValue
		/// </summary>
		/// <param name="owner">The owner of this class</param>
		public DpiInstanceCountValue(DpiConfigClass owner)
			: base(owner) {
				// The base constructor runs first, so any base behaviour that reads Owner during
				// construction sees null until this line.
				m_owner = owner;
		}
		/// <summary>
		/// Initializes the count value with a default value of 1 if the
		/// configuration class is supported, otherwise 0
		/// </summary>
		internal void Initialize() {
			// An unsupported class reports zero instances, so nothing is listed for it until a
			// real read replaces this value.
			if(m_owner.IsSupported) {
				// DateTime.MinValue marks the value as a default that has never come from the
				// device.
				LastRead = GetFullData(0x1, DateTime.MinValue);
			} else {
				LastRead = GetFullData(0x0, DateTime.MinValue);
			}
		}
		/// <summary>
		/// Creates a kindred data based on a binary input of a ushort
		/// </summary>
		/// <param name="data">The binary data of the value</param>
		/// <param name="timeStamp">The time associated with the binary data</param>
		/// <returns>A kindred data containing the binary value represented as a ushort</returns>
		protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp) {
			return new KindredData<ushort>(timeStamp, data, data.ToString(), data, data);
		}
		/// <summary>
		/// Reads the number of instances associated with 
		/// this configuration class
		/// </summary>
		/// <param name="priority">The priority of the message</param>
		/// <param name="userToken">a token send along with the message for asynchronous communication</param>
		/// <param name="callback">the method called when the request is complete</param>
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback) {
			// The caller's token and callback travel inside an UpdateToken so ReadCallback can
			// restore them after the translator answers.
			m_owner.Translator.ReadNumberOfInstances(m_owner.Port.Number, m_owner.IsVirtualDevice,
				new UpdateToken<ushort>(userToken, callback), priority, ReadCallback);
        }

		/// <summary>
		/// Handles the response from reading the instance count of a configuration class
		/// </summary>
		/// <param name="response">the response from reading the instance count</param>
		private void ReadCallback(ResponseMessage<ushort> response) {
			UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
			// The ushort response is rewrapped as KindredData so the base class sees the result
			// type it expects.
			ResponseMessage<KindredData<ushort>> resp = new ResponseMessage<KindredData<ushort>>(response);
			resp.UserToken = token.UserToken;
			if (response.ResultInfo.IsSuccess) {
				resp.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
				// The instance list is rebuilt from the count just read, and that result replaces
				// response, so later checks look at the list update rather than the read itself.
				response = m_owner.UpdateInstanceList(response.ResponseData, null);
				if (!response.ResultInfo.IsSuccess) {
					// If the list update fails, its data and error are reported instead, while the
					// timestamp of the original read is kept.
					resp.ResponseData = GetFullData(response.ResponseData, resp.ResponseData.UtcTimeStamp);
					resp.ResultInfo = response.ResultInfo;
				}
			} else {
				// Only the header is replaced here; the rest of the error information from the
				// failed read is passed on unchanged.
				resp.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantReadConfigInstanceCount_Header, Owner.Port.Number);
			}
			ReadHandled(resp, token.Callback);
		}
		/// <summary>
		/// Gets the printed value of this configuration
		/// </summary>
		/// <param name="value">the value to print</param>
		/// <returns>the printed value</returns>
		public string GetPrintedValue(decimal value) {
			return value.ToString();
		}
		/// <summary>
		/// the type of data that this is
		/// </summary>
		public DataUsage DataUsage {
			get { return DataUsage.Runtime; }
		}

		/// <summary>
		/// The readable value on which this value is based
		/// </summary>
		public IReadableValue ReadSource {
			get { return this; }
		}

		/// <summary>
		/// Used when the count arrives by some path other than AsyncRead; it updates the cached
		/// value and the instance list together.
		/// </summary>
		internal void SetLastRead(ushort count, DateTime utcTimeStamp, DpiConfigConfigData configData) {
			LastRead = GetFullData(count, utcTimeStamp);
			m_owner.UpdateInstanceList(count, configData);
		}
	}
}
