/*
 * Writes an NVS command to a DPI device through the owning parameter class's Translator. After a
 * successful write, it resets cached module values. TryParse turns text into a command, and
 * AsyncWrite sends it with an UpdateToken carrying the caller's token and callback. WriteCallback
 * unwraps that token, wraps the reply with its receive time, and passes it to WriteHandled.
 * OnWriteDone then resets the owner's module data and, for a defaults load on the primary module,
 * the virtual ports' data too.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// DpiNvsCommandValue is an instance of a Value class that provides a way for services to write the NVS command on a DPI device.
	/// </summary>
    internal class DpiNvsCommandValue : BasicWritableValue<NVSWriteCommand>, IDpiNvsCommandValue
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
		/// Initializes a new instance of the DpiNvsCommandValue class.
		/// </summary>
		/// <param name="owner">The instance of the parameter class that owns this value.</param>
        public DpiNvsCommandValue(DpiParameterClass owner) : base(owner)
		{
			m_owner = owner;
		}

		#endregion Contructors
		#region Public Methods

        #region IWritableValue<NVSWriteCommand> Members

        public override ResultInfo TryParse(string strData, out KindredData<NVSWriteCommand> data)
        {
            NVSWriteCommand val;
            // Text is tried first as an enum value through EnumHelper. If that fails, it is tried
            // as a plain byte, so "3" becomes (NVSWriteCommand)3. The cast takes any value from 0
            // to 255, whether or not it names a member.
            if (EnumHelper.TryParseValueEnum(strData, out val))
            {
                data = GetFullData(val, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            byte val2;
            if (Byte.TryParse(strData, out val2))
            {
                data = GetFullData((NVSWriteCommand)val2, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            // Text that is neither form, such as "300", leaves data null and returns an error that
            // quotes the input.
            data = null;
            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(Resources.ErrorParseLang_Message, strData)));
        }

        public override ValidateResponse<NVSWriteCommand> Validate(NVSWriteCommand data)
        {
            // Every command is accepted unchanged.
            return new ValidateResponse<NVSWriteCommand>(data);
        }

        protected override void AsyncWrite(NVSWriteCommand data, MessagePriority priority, Object userToken, Response<KindredData<NVSWriteCommand>> callback)
        {
            // The UpdateToken bundles the caller's userToken and callback so that WriteCallback
            // can recover both from response.UserToken.
            m_owner.Translator.WriteNVSCommand(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<NVSWriteCommand>(userToken, callback), priority, WriteCallback);
        }

        private void WriteCallback(ResponseMessage<NVSWriteCommand> response)
        {
            // The cast relies on AsyncWrite having passed an UpdateToken<NVSWriteCommand> as the
            // user token.
            UpdateToken<NVSWriteCommand> token = (UpdateToken<NVSWriteCommand>)response.UserToken;
            ResponseMessage<KindredData<NVSWriteCommand>> full = new ResponseMessage<KindredData<NVSWriteCommand>>(response);
            // The caller's own token replaces the wrapper, so callers never see UpdateToken.
            full.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                full.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // The failure header names the port number and the command echoed in the response.
                full.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantWriteNvsCommandWrite_Header, m_owner.Port.Number, response.ResponseData.ToString());
            }
            WriteHandled(full, token.Callback);
        }

        protected override KindredData<NVSWriteCommand> GetFullData(NVSWriteCommand data, DateTime timeStamp)
        {
            // The result carries the command, its name as text, and its numeric value as a
            // decimal.
            return new KindredData<NVSWriteCommand>(timeStamp, data, data.ToString(), (decimal)data);
        }

        #endregion

        protected override void OnWriteDone(ResponseMessage<KindredData<NVSWriteCommand>> writeResponse, Response<KindredData<NVSWriteCommand>> callback)
        {
            // Resets happen only when the write succeeded and CanWrite still reports Yes.
            // base.OnWriteDone runs in every case.
            if (writeResponse.ResultInfo.IsSuccess && CanWrite().CanWork == CanWork.Yes)
            {
                System.Collections.Generic.List<IConfigModuleData> moduleData;
                m_owner.Owner.Data_GetAllOfInterface(out moduleData);
                // Only a LoadHostAndSIDefaults command sent from the node's primary module also
                // gathers the module data of each port's virtual device.
                if (ReferenceEquals(m_owner.Owner, m_owner.Node.PrimaryModule) && writeResponse.ResponseData.Value_Data == NVSWriteCommand.LoadHostAndSIDefaults)
                {
                    foreach (DpiPort port in m_owner.Node.Ports.Values)
                    {
                        // Ports without a virtual device add nothing.
                        if (ReferenceEquals(port.Virtual, null) == false)
                        {
                            System.Collections.Generic.List<IConfigModuleData> virtData;
                            port.Virtual.Data_GetAllOfInterface(out virtData);
                            moduleData.AddRange(virtData);
                        }
                    }
                }
                foreach (IConfigModuleData data in moduleData)
                {
                    // Each reset is stamped with the write response's receive time.
                    data.ResetInternalValues(writeResponse.ReceiveTimeStamp);
                }
            }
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
