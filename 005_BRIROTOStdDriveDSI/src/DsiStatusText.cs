/*
 * Reads the device's status text as a string through the owner's device-info translator, using the
 * international read when the owner's Unicode flag is set and the plain read otherwise. The
 * caller's token and callback travel together in a ValuePair as the translator's user token.
 * ReadCallback restores the caller's token, wraps a successful string with its receive time stamp,
 * and hands the result to the base ReadHandled along with the caller's callback.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
	internal class DsiStatusText : BasicReadableValue<string>, IDsiStatusText
	{
		#region IDSIStatusText Members
		public new IDsiDeviceInfo Owner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}
		#endregion

		#region Lifetime management
		DsiDeviceInfo m_owner;
		public DsiStatusText(DsiDeviceInfo owner)
			: base(owner)
		{
			m_owner = owner;
		}
		#endregion
		#region DataManager Overrides
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
		{
			// Both branches send the same ValuePair token and ReadCallback, so only the translator
			// call differs.
			if (m_owner.Unicode)
			{
				m_owner.DevInfoTranslator.ReadInternationalStatusText(
					m_owner.Port,
					//userToken 
					new ValuePair<object, Response<KindredData<string>>>(
						userToken,
						callback
					),
					priority,
					new Response<string>(ReadCallback)
				);
			}
			else
			{
				m_owner.DevInfoTranslator.ReadStatusText(
					m_owner.Port,
					//userToken 
					new ValuePair<object, Response<KindredData<string>>>(
						userToken,
						callback
					),
					priority,
					new Response<string>(ReadCallback)
				);
			}
		}
		private void ReadCallback(ResponseMessage<string> response)
		{
			// This cast expects the ValuePair built in AsyncRead; when the read fails, only the
			// token is restored before the response is passed on.
			ValuePair<object, Response<KindredData<string>>> usrTknPlSpReadCb =
				(ValuePair<object, Response<KindredData<string>>>)response.UserToken;
			ResponseMessage<KindredData<string>> sResp = new ResponseMessage<KindredData<string>>(response);
			sResp.UserToken = usrTknPlSpReadCb.Value1;
			if (response.ResultInfo.IsSuccess)
			{
				//Create message with Specific response type for specific anonymous method
				sResp.ResponseData = new KindredData<string>(
					response.ReceiveTimeStamp,
					response.ResponseData,
					response.ResponseData);
			}
			base.ReadHandled(sResp, usrTknPlSpReadCb.Value2);
		}
		protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
		{
			// The raw string serves as both the value and its text form.
			return new KindredData<string>(timeStamp, data, data);
		}
		#endregion

		#region IReadableValueObject Members
		public DataUsage DataUsage
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return DataUsage.InformationPanelStateControl; }
		}

		public IReadableValue ReadSource
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this; }
		}
		#endregion
	}
}
