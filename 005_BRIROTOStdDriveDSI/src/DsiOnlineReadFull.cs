/*
 * Reads the full online record of one DSI parameter and feeds it back into its parameter item.
 * AsyncRead checks the device's CanRead. A failure is posted to the callback, a communicating
 * device gets a translator request answered by ReadHandler, and any other working state falls back
 * to the item's InternalRead and posts an empty record. ReadHandler updates the item from a
 * successful record, raises a data-read event, then calls back.
 */
namespace BRIROTO.StdDrive.DSI
{
	using System;
	using BRIROTO.BasicObjects;
	using BRIROTO.DataModel;
	using BRIROTO.StdDrive.DPI;
	using ElnoVan;

	internal class DsiOnlineReadFull : BasicReadableValue<DsiOnlineFull>, IDsiOnlineReadFull
	{
		/// <summary>
		/// The parameter item this read serves; its InternalOwner is the base class's owner and
		/// supplies the translator and the event.
		/// </summary>
		private readonly DsiParameterItem m_owner;
		public IDsiParameterItem Owner
		{
			get
			{
				return m_owner;
			}
		}

		public DsiOnlineReadFull(DsiParameterItem owner)
			: base(owner.InternalOwner)
		{
			m_owner = owner;
		}
		
		protected override KindredData<DsiOnlineFull> GetFullData(DsiOnlineFull data, DateTime timeStamp)
		{
			return new KindredData<DsiOnlineFull>(timeStamp, data, data.ToString());
		}

		#region Full Read Implementation
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DsiOnlineFull>> callback)
		{
			var canWork = m_owner.Owner.CanRead();
			if (!canWork.IsSuccess)
			{
				if (callback != null)
				{
					ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DsiOnlineFull>>(canWork));
				}

				return;
			}

			if (canWork.CanWork == CanWork.Communicating)
			{
				m_owner.InternalOwner.ParTranslator.BeginReadOnlineFull(m_owner.Owner.DeviceInfo.Port, this.Owner.Number, new UpdateToken<DsiOnlineFull>(userToken, callback), ReadHandler);
			}
			else
			{
				ResponseMessage<KindredData<DsiInternalValue>> valueResponse;
				ResponseMessage<KindredData<DsiScaledValue>> scaledResponse;

				m_owner.InternalRead(new DsiParameterItem.ReadToken(), out valueResponse, out scaledResponse);
				if (callback != null)
				{
					ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DsiOnlineFull>>(userToken,
						new KindredData<DsiOnlineFull>(valueResponse.ReceiveTimeStamp, null, string.Empty),
						valueResponse.ReceiveTimeStamp));
				}
			}
		}

		private void ReadHandler(ResponseMessage<DsiOnlineFull> response)
		{
			KindredData<DsiOnlineFull> fullResult = null;
			if (response.ResultInfo.IsSuccess)
			{
				m_owner.UpdateStaticForOnlineFull(response.ResponseData, response.ReceiveTimeStamp);
				// The record's Value, narrowed to ushort, goes through the item's ordinary read
				// handler with a fresh token, so the plain value follows the full read.
				m_owner.ReadHandler(new ResponseMessage<ushort>(new DsiParameterItem.ReadToken(),
					response.ResultInfo, (ushort)response.ResponseData.Value, response.ReceiveTimeStamp));
				fullResult = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
			}
			m_owner.InternalOwner.FireDataRead(new DataChangingDatum(fullResult, this, response.ResultInfo));

			// AsyncRead wrapped the caller's token and callback in an UpdateToken, so this cast
			// recovers both. The record itself reaches listeners through FireDataRead, while the
			// callback gets the result and timestamp.
			var updateToken = (UpdateToken<DsiOnlineFull>)response.UserToken;
			if (updateToken.Callback != null)
			{
				updateToken.Callback(new ResponseMessage<KindredData<DsiOnlineFull>>(updateToken.UserToken,
					response.ResultInfo, 
					new KindredData<DsiOnlineFull>(response.ReceiveTimeStamp, null, string.Empty),
					response.ReceiveTimeStamp));
			}
		}
		#endregion

	}
}
