using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// DpiLinkCommandValue is an instance of a Value class that provides a way for services to write the link command on a DPI device.
	/// </summary>
    internal class DpiLinkCommandValue : BasicWritableValue<LinkCommand>, IDpiLinkCommandValue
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
		/// Initializes a new instance of the DpiLinkCommandValue class.
		/// </summary>
		/// <param name="owner">The instance of the parameter class that owns this value.</param>
		public DpiLinkCommandValue(DpiParameterClass owner) : base(owner)
		{
			m_owner = owner;
		}

		#endregion Contructors
		#region Public Methods

        #region IWritableValue<LinkCommand> Members

        public override ResultInfo TryParse(string strData, out KindredData<LinkCommand> data)
        {
            LinkCommand val;
            // Enum names are tried first; a plain byte is the fallback, so a number outside the
            // declared members is still accepted and is cast unchecked.
            if (EnumHelper.TryParseValueEnum(strData, out val))
            {
                data = GetFullData(val, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            byte val2;
            if (Byte.TryParse(strData, out val2))
            {
                data = GetFullData((LinkCommand)val2, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            data = null;
            // Text that is neither an enum name nor a number from 0 to 255 fails here with data
            // set to null.
            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(Resources.ErrorParseLang_Message, strData)));
        }

        public override ValidateResponse<LinkCommand> Validate(LinkCommand data)
        {
            // Every command value passes validation unchanged, so range checking relies entirely
            // on TryParse and the drive.
            return new ValidateResponse<LinkCommand>(data);
        }

        protected override void AsyncWrite(LinkCommand data, MessagePriority priority, Object userToken, Response<KindredData<LinkCommand>> callback)
        {
            m_owner.Translator.WriteLinkCommand(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<LinkCommand>(userToken, callback), priority, WriteCallback);
        }

        private void WriteCallback(ResponseMessage<LinkCommand> response)
        {
            UpdateToken<LinkCommand> token = (UpdateToken<LinkCommand>)response.UserToken;
            ResponseMessage<KindredData<LinkCommand>> full = new ResponseMessage<KindredData<LinkCommand>>(response);
            full.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                full.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // The error header names both the port and the command sent, taken from the
                // response data.
                full.ResultInfo.ErrorMessage.Header = String.Format(Properties.Resources.CantWriteLinkCommand_Header, m_owner.Port.Number, response.ResponseData.ToString());
            }
            WriteHandled(full, token.Callback);
        }

        protected override KindredData<LinkCommand> GetFullData(LinkCommand data, DateTime timeStamp)
        {
            return new KindredData<LinkCommand>(timeStamp, data, data.ToString(), (decimal)data);
        }

        #endregion

        protected override void OnWriteDone(ResponseMessage<KindredData<LinkCommand>> writeResponse, Response<KindredData<LinkCommand>> callback)
        {
            // After a write, every parameter's cached link value is reset to its DefaultLink,
            // stamped with the reply time, so reads no longer show links the command may have
            // changed.
            if (CanWrite().CanWork == CanWork.Yes)
            {
                // The class lock is taken before each parameter's lock. Keeping this order
                // matters, because another path taking the locks in reverse order could deadlock.
                lock (m_owner.LockObject_1)
                {
                    foreach (DpiParameterInstance parameter in m_owner.Parameters.Values)
                    {
                        lock (parameter.LockObject_2)
                        {
                            // The method name carries "_Unlocked", and it is called only while
                            // parameter.LockObject_2 is held.
                            parameter.m_Link.SetLastRead_Unlocked_1(parameter.m_Link.GetFullData2(parameter.DefaultLink, writeResponse.ReceiveTimeStamp));
                        }
                    }
                }
            }
            // The base handler runs after the caches are refreshed, so callbacks triggered from it
            // see the new values.
            base.OnWriteDone(writeResponse, callback);
        }

		#endregion Public Methods
        #region private Methods
        #endregion private Methods

        #region Data Members

        private DpiParameterClass m_owner;
        #endregion
    }
}
