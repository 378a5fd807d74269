/*
 * Readable and writable config-command value owned by a DpiConfigClass. Strings parse as an enum
 * name or a byte number. Reads and writes go through the owner's Translator with its port number
 * and virtual-device flag. The callbacks rebuild the caller's token and callback from an
 * UpdateToken and wrap raw results as KindredData. IsSupported stays false until Initialize is
 * called.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
    internal class DpiCommandValue : BasicReadWrite<DpiConfigCommands>, IDpiCommandValue
    {
        #region Constructor
        /// <summary>
        /// m_isSupported keeps its default of false here; Initialize sets it.
        /// </summary>
        public DpiCommandValue(DpiConfigClass owner) : base(owner)
        {
            m_owner = owner;
        }

        internal void Initialize()
        {
            // Requires both a supported owner and the SupportsConfigCommand descriptor bit; call
            // it once the owner's descriptor is loaded.
            m_isSupported = m_owner.IsSupported && m_owner.Descriptor.IsBitSetUInt32(DpiConfigClassDescriptor.SupportsConfigCommand);
        }
        #endregion

        #region Conversions
        /// <summary>
        /// Enum text is tried first, then a byte number. Any value 0–255 parses even without a
        /// named member, while "300" or "-1" fail both and return an error naming the input.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<DpiConfigCommands> data)
        {
            DpiConfigCommands tempData;
            
            //See if it's a valid enum description
            if(EnumHelper.TryParseValueEnum<DpiConfigCommands>(strData, out tempData))
            {
                data = GetFullData(tempData, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            //Try to do a number base conversion
            byte parseVal;
            if (byte.TryParse(strData, out parseVal))
            {
                data = GetFullData((DpiConfigCommands)parseVal, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            //Neither work, return failure
            data = null;
            return new ResultInfo( new ResultInfoErrorText(
                CommonStrings.Header_InvalidValue(), 
                string.Format(Resources.ErrorParseConfigCommand_Message, strData) ));
        }
        #endregion

        #region Writing
        /// <summary>
        /// Accepts every value unchanged.
        /// </summary>
        public override ValidateResponse<DpiConfigCommands> Validate(DpiConfigCommands data)
        {
            return new ValidateResponse<DpiConfigCommands>(data);
        }

        /// <summary>
        /// The caller's token and callback travel inside an UpdateToken so WriteCallback can hand
        /// the result back to them.
        /// </summary>
        protected override void AsyncWrite(DpiConfigCommands data, MessagePriority priority, object userToken, Response<KindredData<DpiConfigCommands>> callback)
        {
            m_owner.Translator.WriteConfigCommand(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<DpiConfigCommands>(userToken, callback), priority, new Response<DpiConfigCommands>(WriteCallback));
        }

        /// <summary>
        /// On success the raw command is wrapped with the receive timestamp. On failure the error
        /// header gets the port number and the response data. Either way the caller's own token and
        /// callback are restored before WriteHandled.
        /// </summary>
        private void WriteCallback(ResponseMessage<DpiConfigCommands> response)
        {
            UpdateToken<DpiConfigCommands> userToken = (UpdateToken<DpiConfigCommands>)response.UserToken;

            ResponseMessage<KindredData<DpiConfigCommands>> updatedResponse = new ResponseMessage<KindredData<DpiConfigCommands>>(response);
            updatedResponse.UserToken = userToken.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                updatedResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                updatedResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantWriteConfigCommand_Header, m_owner.Port.Number, response.ResponseData);
            }
            this.WriteHandled(updatedResponse, userToken.Callback);
        }

        /// <summary>
        /// The text is the enum's ToString, which is the member name or the number when unnamed.
        /// The same byte fills both numeric slots, so a command of 3 stores 3.0f and 3.
        /// </summary>
        protected override KindredData<DpiConfigCommands> GetFullData(DpiConfigCommands data, DateTime timeStamp)
        {
            return new KindredData<DpiConfigCommands>(timeStamp, data, data.ToString(), (float)(byte)data, (byte)data);
        }
        #endregion

        #region Reading
        /// <summary>
        /// Same token wrapping as AsyncWrite, unwrapped in ReadCallback.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiConfigCommands>> callback)
        {
            m_owner.Translator.ReadConfigCommand(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiConfigCommands>(userToken, callback), priority, new Response<DpiConfigCommands>(ReadCallback));
        }

        /// <summary>
        /// Like WriteCallback, but the failure header carries only the port number.
        /// </summary>
        private void ReadCallback(ResponseMessage<DpiConfigCommands> response)
        {
            UpdateToken<DpiConfigCommands> userToken = (UpdateToken<DpiConfigCommands>)response.UserToken;

            ResponseMessage<KindredData<DpiConfigCommands>> updatedResponse = new ResponseMessage<KindredData<DpiConfigCommands>>(response);
            updatedResponse.UserToken = userToken.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                updatedResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                updatedResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantReadConfigCommand_Header, m_owner.Port.Number);
            }
            this.ReadHandled(updatedResponse, userToken.Callback);
        }
        #endregion

        #region Display
        /// <summary>
        /// Values outside 0–255 are printed as plain numbers. Inside that range the decimal-to-byte
        /// cast drops any fraction, so 2.7 prints as command 2.
        /// </summary>
        public string GetPrintedValue(decimal value)
        {
            //Just check to make sure it's a valid enumeration 
            if ((value < 0) || (value > byte.MaxValue))
            {
                return value.ToString();
            }
            return ((DpiConfigCommands)(byte)value).ToString();
        }
        #endregion

        #region Properties
        public DataUsage DataUsage
        {
            get { return DataUsage.Config; }
        }

        public IDpiConfigClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough] get { return m_owner; }
        }

        public bool IsSupported
        {
            [System.Diagnostics.DebuggerStepThrough] get { return m_isSupported; }
        }

        /// <summary>
        /// The value is its own read source.
        /// </summary>
        public IReadableValue ReadSource
        {
            get { return this; }
        }
        #endregion

        #region Private vars
        private DpiConfigClass m_owner;
        /// <summary>
        /// Set only by Initialize.
        /// </summary>
        private bool m_isSupported;
        #endregion
    }
}
