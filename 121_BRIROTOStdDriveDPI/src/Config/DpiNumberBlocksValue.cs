/*
 * Exposes the number of configuration blocks of an instance as a readable ushort value. AsyncRead
 * asks the device owner's Translator for the count, using the port number, the virtual-device flag
 * and the instance. ReadCallback unwraps the caller's token, fills in the data or an error header,
 * and passes the result to the base class. SetLastRead stores a count known by other means.
 */
using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Config
{
	///////////////////////////////////////////////////////////////////////////////
	internal class DpiNumberBlocksValue : BasicReadableValue<ushort>, IDpiNumberBlocksValue
	{
		private DpiConfigInstance m_owner;
		public IDpiConfigInstance Owner { [DebuggerStepThrough] get { return m_owner; } }

		public DpiNumberBlocksValue(DpiConfigInstance owner)
			: base(owner.m_owner)
		{
			m_owner = owner;
		}

		///////////////////////////////////////////////////////////////////////////////
		protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
		{
			// The display text is the decimal count, for example 12 gives "12".
			return new KindredData<ushort>(timeStamp, data, data.ToString(), data, data);
		}

		///////////////////////////////////////////////////////////////////////////////
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
		{
			// The UpdateToken carries the caller's token and callback through the request to
			// ReadCallback.
			m_owner.m_owner.Translator.ReadNumberOfBlocks(m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.Instance, new UpdateToken<ushort>(userToken, callback), priority, ReadCallback);
		}

		///////////////////////////////////////////////////////////////////////////////
		private void ReadCallback(ResponseMessage<ushort> response)
		{
			var token = (UpdateToken<ushort>)response.UserToken;

			// The caller sees its own user token again, not the wrapper.
			var retResponse = new ResponseMessage<KindredData<ushort>>(response);
			retResponse.UserToken = token.UserToken;

			if (response.ResultInfo.IsSuccess)
			{
				// The count is kept as read and stamped with the receive time.
				retResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
			}
			else
			{
				// A failed read keeps its result and gets a header naming the port number.
				retResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantReadConfigInstanceNumBlocks_Header, m_owner.m_owner.Port.Number);
			}

			base.ReadHandled(retResponse, token.Callback);
		}

		///////////////////////////////////////////////////////////////////////////////
		internal void SetLastRead(ushort count, DateTime utcTimeStamp)
		{
			// Stores the count directly as the cached value, with the given UTC time stamp.
			LastRead = GetFullData(count, utcTimeStamp);
		}
	}
}
