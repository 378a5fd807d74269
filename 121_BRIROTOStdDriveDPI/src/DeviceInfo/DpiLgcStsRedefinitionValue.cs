/*
 * Reads a DpiCmnLgcStsBit2_3Redef setting from the drive through the owner's Translator, but only
 * when the drive reports support. Initialize must run after the owner's standard support bits are
 * known; until then CanRead refuses the read. AsyncRead sends the request with the caller's token
 * and callback wrapped in an UpdateToken. ReadCallback then unwraps it, InterpretRead converts the
 * reply, and ReadHandled delivers it. There is no write path, so the value is only ever read from
 * the drive.
 */
using System;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    internal class DpiLgcStsRedefinitionValue : BasicReadableValue<DpiCmnLgcStsBit2_3Redef>, IDpiLgcStsRedefinitionValue
    {
        DpiDeviceInfoClass m_owner = null;

        /// <summary>
        /// Set by Initialize from the CmnLgcSts_2_3_Redifine bit, and false before that.
        /// </summary>
        bool m_isSupported = false;

        public DpiLgcStsRedefinitionValue(DpiDeviceInfoClass owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public void Initialize()
        {
            m_isSupported = EnumHelper.IsBitSetUInt64(m_owner.SupportBits.ConstantOptions, DpiProductSupportOptions.CmnLgcSts_2_3_Redifine);
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiCmnLgcStsBit2_3Redef>> callback)
        {
            m_owner.Translator.ReadLgcStsRedef(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiCmnLgcStsBit2_3Redef>(userToken, callback), priority,
                new Response<DpiCmnLgcStsBit2_3Redef>(ReadCallback));
        }

        private void ReadCallback(ResponseMessage<DpiCmnLgcStsBit2_3Redef> response)
        {
            UpdateToken<DpiCmnLgcStsBit2_3Redef> userToken = (UpdateToken<DpiCmnLgcStsBit2_3Redef>)response.UserToken;
            ReadHandled(InterpretRead(userToken.UserToken, response), userToken.Callback);
        }

        public IDpiDeviceInfoClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// True if the functionality is supported
        /// </summary>
        public bool IsSupported
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_isSupported; }

        }

        /// <summary>
        /// Support is tested first, so an unsupported drive gets the redefinition message before
        /// any base check runs.
        /// </summary>
        public override CanWorkResult CanRead()
        {
            if (!IsSupported)
            {
                return new CanWorkResult(new ResultInfoErrorText(Resources.NotSupported_Header,
                    Resources.BitRedefNotSupport_Msg));
            }
            return base.CanRead();
        }

        protected override KindredData<DpiCmnLgcStsBit2_3Redef> GetFullData(DpiCmnLgcStsBit2_3Redef data, DateTime timeStamp)
        {
            // Only the timestamp and the value are stored; no text or numeric form is supplied.
            return new KindredData<DpiCmnLgcStsBit2_3Redef>(timeStamp, data);
        }

        /// <summary>
        /// On success the reply becomes KindredData stamped with its receive time. On failure
        /// ResponseData stays unset and the error header carries the port number.
        /// </summary>
        private ResponseMessage<KindredData<DpiCmnLgcStsBit2_3Redef>> InterpretRead(object userToken, ResponseMessage<DpiCmnLgcStsBit2_3Redef> response)
        {
            ResponseMessage<KindredData<DpiCmnLgcStsBit2_3Redef>> retVal = new ResponseMessage<KindredData<DpiCmnLgcStsBit2_3Redef>>(response);
            retVal.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
            {
                retVal.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                retVal.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantGetLgcStsRedef_Header, m_owner.Port.Number);
            }
            return retVal;
        }
    }
}
