using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// DpiNvsParameterChecksumValue is an instance of a Value class that provides a way for services to read a value from the converter.
	/// </summary>
    internal class DpiNvsParameterChecksumValue : BasicReadableValue<ushort>, IDpiNvsParameterChecksumValue
	{
		#region Properties

		/// <summary>
		/// Returns the instance of the parameter class that owns this instance.
		/// </summary>
		/// <value>A value of type IDpiParameterClass.</value>
		/// <remarks>For all parameter values of a specific parameter class, they all share a reference to their parent parameter class. This reference is passed in in the constructor.</remarks>
		public IDpiParameterClass Owner
		{
			get { return m_owner; }
		}
		#endregion Properties
		#region Contructors
		/// <summary>
		/// Initializes a new instance of the DpiNvsParameterChecksumValue class.
		/// </summary>
		/// <param name="owner">The instance of the parameter class that owns this value.</param>
        public DpiNvsParameterChecksumValue(DpiParameterClass owner) : base(owner)
		{
			m_owner = owner;
		}
		#endregion Contructors
		#region Public Methods

        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            // The text form is decimal, not hex, so it differs from how ports are written in the
            // project file.
            return new KindredData<ushort>(timeStamp, data, data.ToString(), (decimal)data);
        }

        protected override void AsyncRead(MessagePriority priority, Object userToken, Response<KindredData<ushort>> callback)
        {
            // This is the same pattern as the link checksum read, but with the parameter checksum
            // request.
            m_owner.Translator.ReadNVSParameterChecksum(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<ushort>(userToken, callback),
            priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<ushort> response)
        {
            // The cast relies on the token created in AsyncRead; the caller's own token is handed
            // back through full.UserToken.
            UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> full = new ResponseMessage<KindredData<ushort>>(response);
            full.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                full.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // Only the header is replaced; the rest of the error info comes from the
                // translator's response.
                full.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantReadNvsParameterChecksum_Header, m_owner.Port.Number);
            }
            ReadHandled(full, token.Callback);
        }
        #endregion Public Methods
        #region private Methods
        #endregion private Methods

        #region Data Members

        private DpiParameterClass m_owner;
        #endregion
    }
}
