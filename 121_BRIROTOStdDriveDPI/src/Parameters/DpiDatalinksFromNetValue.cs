using System;
using System.Collections.ObjectModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// DpiDatalinksFromNetValue is an instance of a Value class that provides a way for services to read a value from the converter.
	/// </summary>
	internal class DpiDatalinksFromNetValue: BasicReadableValue<ReadOnlyCollection<UInt16>>, IDpiDatalinksFromNetValue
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
		/// Initializes a new instance of the DpiDatalinksFromNetValue class.
		/// </summary>
		/// <param name="owner">The instance of the parameter class that owns this value.</param>
        public DpiDatalinksFromNetValue(DpiParameterClass owner) : base(owner)
		{
			m_owner = owner;
		}
		#endregion Contructors
		#region Public Methods
        /// <summary>
        /// The display text comes from the collection's ToString, so it shows the type name rather
        /// than the individual datalink values.
        /// </summary>
        protected override KindredData<ReadOnlyCollection<UInt16>> GetFullData(ReadOnlyCollection<UInt16> data, DateTime timeStamp)
        {
            return new KindredData<ReadOnlyCollection<UInt16>>(timeStamp, data, data.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, Object userToken, Response<KindredData<ReadOnlyCollection<UInt16>>> callback)
        {
            // The read covers m_owner.NumberSiDatalinks words. The UpdateToken carries the
            // caller's token and callback through the translator so that ReadCallback can restore
            // them.
            m_owner.Translator.ReadDatalinksFromNet(m_owner.Port.Number, m_owner.IsVirtualDevice, 
                m_owner.NumberSiDatalinks, new UpdateToken<ReadOnlyCollection<UInt16>>(userToken, callback), 
                priority, ReadCallback);
        }

        /// <summary>
        /// This is the completion handler for the translator read. It unwraps the UpdateToken so
        /// the caller receives its own UserToken, and it wraps the List in a ReadOnlyCollection.
        /// </summary>
        private void ReadCallback(ResponseMessage<System.Collections.Generic.List<UInt16>> response)
        {
            UpdateToken<ReadOnlyCollection<UInt16>> token = (UpdateToken<ReadOnlyCollection<UInt16>>)response.UserToken;
            ResponseMessage<KindredData<ReadOnlyCollection<UInt16>>> full = new ResponseMessage<KindredData<ReadOnlyCollection<UInt16>>>(response);
            full.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                full.ResponseData = GetFullData(new ReadOnlyCollection<ushort>(response.ResponseData), response.ReceiveTimeStamp);
            }
            else
            {
                // On failure, no data is set, and only the error header is replaced with a message
                // naming the port.
                full.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantReadDatalinksFromNet_Header, m_owner.Port.Number);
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
