using System;
using System.Collections.ObjectModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// DpiDatalinksToNetValue is an instance of a Value class that provides a way for services to read a value from the converter.
	/// </summary>
    internal class DpiDatalinksToNetValue : BasicReadableValue<ReadOnlyCollection<UInt16>>, IDpiDatalinksToNetValue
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
		/// Initializes a new instance of the DpiDatalinksToNetValue class.
		/// </summary>
		/// <param name="owner">The instance of the parameter class that owns this value.</param>
        public DpiDatalinksToNetValue(DpiParameterClass owner) : base(owner)
		{
			m_owner = owner;
		}
		#endregion Contructors
		#region Public Methods

        protected override KindredData<ReadOnlyCollection<UInt16>> GetFullData(ReadOnlyCollection<UInt16> data, DateTime timeStamp)
        {
            // No text form is supplied here, unlike the from-net value.
            return new KindredData<ReadOnlyCollection<UInt16>>(timeStamp, data);
        }

        protected override void AsyncRead(MessagePriority priority, Object userToken, Response<KindredData<ReadOnlyCollection<UInt16>>> callback)
        {
            // This mirrors the from-net read: the same port, virtual flag and datalink count are
            // used, but data flows in the opposite direction.
            m_owner.Translator.ReadDatalinksToNet(m_owner.Port.Number, m_owner.IsVirtualDevice, 
                m_owner.NumberSiDatalinks, new UpdateToken<ReadOnlyCollection<UInt16>>(userToken, callback), 
                priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<System.Collections.Generic.List<UInt16>> response)
        {
            // The translator returns the wrapped token, and the caller's original token is
            // restored before ReadHandled reports the result.
            UpdateToken<ReadOnlyCollection<UInt16>> token = (UpdateToken<ReadOnlyCollection<UInt16>>)response.UserToken;
            ResponseMessage<KindredData<ReadOnlyCollection<UInt16>>> full = new ResponseMessage<KindredData<ReadOnlyCollection<UInt16>>>(response);
            full.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                full.ResponseData = GetFullData(new ReadOnlyCollection<ushort>(response.ResponseData), response.ReceiveTimeStamp);
            }
            else
            {
                full.ResultInfo.ErrorMessage.Header = String.Format(Properties.Resources.CantReadDatalinkToNet_Header, m_owner.Port.Number);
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
