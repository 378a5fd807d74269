using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// DpiNvsLinkChecksumValue is an instance of a Value class that provides a way for services to read a value from the converter.
	/// </summary>
    internal class DpiNvsLinkChecksumValue : BasicReadableValue<ushort>, IDpiNvsLinkChecksumValue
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
		/// Initializes a new instance of the DpiNvsLinkChecksumValue class.
		/// </summary>
		/// <param name="owner">The instance of the parameter class that owns this value.</param>
        public DpiNvsLinkChecksumValue(DpiParameterClass owner) : base(owner)
		{
			m_owner = owner;		
		}
		#endregion Contructors
		#region Public Methods

        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            // The checksum is kept both as decimal text and as a numeric value. For example,
            // 0x1A2B gives the text "6699" and the number 6699.
            return new KindredData<ushort>(timeStamp, data, data.ToString(), (decimal)data);
        }

        protected override void AsyncRead(MessagePriority priority, Object userToken, Response<KindredData<ushort>> callback)
        {
            // No count is passed, because the drive returns a single 16-bit checksum for the port.
            m_owner.Translator.ReadNVSLinkChecksum(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<ushort>(userToken, callback),
            priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<ushort> response)
        {
            // The cast relies on AsyncRead always passing an UpdateToken<ushort>.
            UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> full = new ResponseMessage<KindredData<ushort>>(response);
            full.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                full.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // On failure, the response data is left unset, and the port number is placed in
                // the header.
                full.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantReadNvsLinkChecksum_Header, m_owner.Port.Number);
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
