/*
 * Exposes a configuration instance's name as a readable string value. AsyncRead asks the device
 * owner's Translator for the name, using the port number, the virtual-device flag and the
 * instance. ReadCallback then turns the reply into a KindredData result and hands it to the base
 * class. SetLastRead lets the owning instance store a name it already knows, without a device
 * read.
 */
using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
	///////////////////////////////////////////////////////////////////////////////
	internal class DpiNameValue : BasicReadableValue<string>, IDpiNameValue
	{
		private DpiConfigInstance m_owner;
		public IDpiConfigInstance Owner { [DebuggerStepThrough] get { return m_owner; } }

		public DpiNameValue(DpiConfigInstance owner)
			: base(owner.m_owner)
		{
			m_owner = owner;

			// Seeds the value with an empty name stamped DateTime.MinValue, so a value exists
			// before any read.
			LastRead = GetFullData(string.Empty, DateTime.MinValue);
		}

		///////////////////////////////////////////////////////////////////////////////
		protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
		{
			// For a string, the display text is the value itself.
			return new KindredData<string>(timeStamp, data, data.ToString());
		}

		///////////////////////////////////////////////////////////////////////////////
		protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
		{
			// The caller's token and callback are wrapped in an UpdateToken so ReadCallback can
			// recover both.
			m_owner.m_owner.Translator.ReadName(m_owner.m_owner.Port.Number, m_owner.m_owner.IsVirtualDevice, m_owner.Instance, new UpdateToken<string>(userToken, callback), priority, ReadCallback);
		}

		///////////////////////////////////////////////////////////////////////////////
		private void ReadCallback(ResponseMessage<string> response)
		{
			var token = (UpdateToken<string>)response.UserToken;

			// Builds the typed response from the raw one and restores the caller's own user token
			// in place of the wrapper.
			var retResponse = new ResponseMessage<KindredData<string>>(response);
			retResponse.UserToken = token.UserToken;

			if (response.ResultInfo.IsSuccess)
			{
				// On success, the name is cleaned with TrimNullWhite and stamped with the receive
				// time.
				retResponse.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(), response.ReceiveTimeStamp);
			}
			else
			{
				// On failure, the error header names the port number. No data is set.
				retResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantReadConfigInstanceName_Header, m_owner.m_owner.Port.Number);
			}

			base.ReadHandled(retResponse, token.Callback);
		}

		///////////////////////////////////////////////////////////////////////////////
		internal void SetLastRead(string name, DateTime utcTimeStamp)
		{
			LastRead = GetFullData(name, utcTimeStamp);
		}
	}
}
