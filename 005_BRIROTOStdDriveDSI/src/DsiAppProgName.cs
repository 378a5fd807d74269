/*
 * Reads the device's application program name as a string through the owner's device-info
 * translator, using the international read when the owner's Unicode flag is set and the plain read
 * otherwise. AsyncRead packs the caller's token and callback into a ValuePair and sends that pair
 * as the translator's user token. ReadCallback unpacks the pair, wraps the string with its receive
 * time stamp, and passes the result to the base ReadHandled. AppProgNameSupported reads the
 * owner's support bits, sets Supported from the Flash bit, and when the name is unsupported puts
 * an empty value in LastRead.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
	internal class DsiAppProgName : BasicReadableValue<string>, IDsiAppProgName
	{
		#region IDSIAppProgName Members
		public new IDsiDeviceInfo Owner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}
		public bool Supported
		{
			get;
			private set;
		}
		#endregion //IDSIAppProgName Members


		#region Lifetime management
		DsiDeviceInfo m_owner;
		/// <summary>
		/// The owner is kept typed as DsiDeviceInfo so that the translator, Port and Unicode can be
		/// reached, while Owner exposes only the interface.
		/// </summary>
		public DsiAppProgName(DsiDeviceInfo owner)
			: base(owner)
		{
			m_owner = owner;
		}
		/// <summary>
		/// A failed support-bit read returns that read's ResultInfo, and an exception returns an
		/// ExceptionResult; Supported is false in both cases. Success is returned even when the
		/// Flash bit is clear.
		/// </summary>
		internal ResultInfo AppProgNameSupported()
		{
			try
			{
				//look at Support Bits saved on power up.
				ResponseMessage<KindredData<DsiSupportBits>> res = UpdateValue.OpeningRead(Owner.SupportBits, MessagePriority.Normal);
				if (!res.ResultInfo.IsSuccess)
				{
					Supported = false;
					return res.ResultInfo;
				}
				// Supported is true only when the Flash flag is set in the 16-bit support value.
				Supported = EnumHelper.IsBitSetUInt16(res.ResponseData.Value_Data, DsiSupportBits.Flash);
				if (!Supported)
					this.LastRead = new KindredData<string>(DateTime.MinValue, string.Empty, string.Empty);
				return ResultInfo.GetSuccessResult();
			}
			catch (Exception ex)
			{
				Supported = false;
				return new ExceptionResult(ex);
			}
		}
		#endregion
		#region DataManager Overrides
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
		{
			// Both branches pass the same ValuePair token and the same ReadCallback, so only the
			// translator call differs.
			if (m_owner.Unicode)
			{
				m_owner.DevInfoTranslator.ReadInternationalApplicationProgramName(
					m_owner.Port,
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
				m_owner.DevInfoTranslator.ReadApplicationProgramName(
					m_owner.Port,
					new ValuePair<object, Response<KindredData<string>>>(
						userToken,
						callback
					),
					priority,
					new Response<string>(ReadCallback)
				);
			}
		}
		protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
		{
			// The raw string serves as both the value and its text form.
			return new KindredData<string>(timeStamp, data, data);
		}
		private void ReadCallback(ResponseMessage<string> response)
		{
			// This cast expects the token to be the ValuePair built in AsyncRead. When the read
			// fails, only the token is restored before the response is handed on.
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
		#endregion DataManager Overrides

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
