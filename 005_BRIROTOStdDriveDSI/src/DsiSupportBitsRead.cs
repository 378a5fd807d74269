/*
 * Reads the device's 16-bit support-bit flags through the owner's translator and keeps each value
 * with its enum ToString text. SetInitValue seeds LastRead from a stored value stamped
 * DateTime.MinValue. The overridden LastRead setter marks the owner's node dirty whenever the
 * flags change, so both seeding and completed reads can dirty the node. GetPrintedValue turns a
 * numeric graph value back into the flag text.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
	internal class DsiSupportBitsRead : BasicReadableValue<DsiSupportBits>, IDsiSupportBits
	{
		#region IDSISupportBits Members
		public new IDsiDeviceInfo Owner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}
		#endregion //IDSISupportBits Members


		#region Lifetime management
		DsiDeviceInfo m_owner;
		public DsiSupportBitsRead(DsiDeviceInfo owner)
			: base(owner)
		{
			m_owner = owner;
		}
		#endregion

		#region Legacy value compatibility support
		internal void SetInitValue(DsiSupportBits value)
		{
			// This goes through the overridden LastRead setter, so a value that differs from the
			// current one sets Owner.Node.IsDirty.
			LastRead = GetFullData(value, DateTime.MinValue);
		}
		#endregion

		#region DataManager Overrides
		protected override KindredData<DsiSupportBits> GetFullData(DsiSupportBits data, DateTime timeStamp)
		{
			// The text form is the enum's ToString of the flags.
			return new KindredData<DsiSupportBits>(timeStamp, data, data.ToString());
		}
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DsiSupportBits>> callback)
		{
			m_owner.DevInfoTranslator.ReadSupportBits(
				m_owner.Port,
				//userToken 
				new ValuePair<object, Response<KindredData<DsiSupportBits>>>(
					userToken,
					callback
				),
				priority,
				new Response<DsiSupportBits>(ReadCallback)
			);
		}
		private void ReadCallback(ResponseMessage<DsiSupportBits> response)
		{
			// This cast expects the ValuePair built in AsyncRead; ToString is applied only when
			// the read succeeded.
			ValuePair<object, Response<KindredData<DsiSupportBits>>> usrTknPlSpReadCb =
				(ValuePair<object, Response<KindredData<DsiSupportBits>>>)response.UserToken;
			ResponseMessage<KindredData<DsiSupportBits>> sResp = new ResponseMessage<KindredData<DsiSupportBits>>(response);
			sResp.UserToken = usrTknPlSpReadCb.Value1;
			if (response.ResultInfo.IsSuccess)
			{
				//Create message with Specific response type for specific anonymous method
				sResp.ResponseData = new KindredData<DsiSupportBits>(
					response.ReceiveTimeStamp,
					response.ResponseData,
					response.ResponseData.ToString());
			}
			base.ReadHandled(sResp, usrTknPlSpReadCb.Value2);
		}
		public override KindredData<DsiSupportBits> LastRead
		{
			get
			{
				return base.LastRead;
			}
			set
			{
				// The lock keeps the read of the old value, the store and the dirty check together
				// as one step.
				lock (this)
				{
					KindredData<DsiSupportBits> old = LastRead;
					base.LastRead = value;
					// The node is marked dirty only on a change and is never cleared here. For
					// example, if the old value had Flash set and the new one does not, IsDirty
					// becomes true; writing identical bits leaves it as it was.
					if (old.Value_Data != (DsiSupportBits)value)
						Owner.Node.IsDirty = true;
				}
			}
		}
		#endregion

		#region IGraphableInteger Members
		public string GetPrintedValue(decimal value)
		{
			// The explicit decimal to UInt16 conversion drops any fraction (3.7 becomes 3) and
			// throws OverflowException for values outside 0 to 65535.
			DsiSupportBits data = (DsiSupportBits)(UInt16)value;
			return data.ToString();
		}
		#endregion

		#region IReadableValueObject Members
		public DataUsage DataUsage
		{
			// Unlike the string readers, which report InformationPanelStateControl, this value
			// reports GeneralEventHandling.
			[System.Diagnostics.DebuggerStepThrough]
			get { return DataUsage.GeneralEventHandling; }
		}

		public IReadableValue ReadSource
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this; }
		}
		#endregion
	}
}
