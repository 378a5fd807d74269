/*
 * Exposes a router's network descriptor flags as a read-only value. A read goes through the
 * owner's translator, using the owner's port number and virtual-device flag. The translator
 * answers in ReadCallback, which turns the raw flags into a timestamped value and passes it on
 * with the caller's original token and callback.
 */
using System;

using ElnoVan;
using BRIROTO.Comm.Message;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Router
    {
    // ===============================================================
    // DpiNetworkDescriptorBits
    // ===============================================================
    internal class DpiNetworkDescriptorBits : BasicReadableValue<DpiNetworkDescriptorOptions>, IDpiNetworkDescriptorBits
        {
        /// <summary>
        /// Router whose translator, port and device type every read uses; set once in the
        /// constructor.
        /// </summary>
        private DpiRouter m_owner;

        public IDpiRouter Owner
            {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
            }

        public DpiNetworkDescriptorBits(DpiRouter owner)
            : base(owner)
            {
            m_owner = owner;
            }

        protected override KindredData<DpiNetworkDescriptorOptions> GetFullData(DpiNetworkDescriptorOptions data, DateTime timeStamp)
            {
            // Pairs the decoded flags with the receive time and with the enum's own ToString text
            // for display.
            return new KindredData<DpiNetworkDescriptorOptions>(timeStamp, data, data.ToString());
            }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiNetworkDescriptorOptions>> callback)
            {
            // The caller's token and callback are wrapped in an UpdateToken so ReadCallback can
            // recover both from the response.
            m_owner.Translator.ReadNetworkDescriptorBits(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiNetworkDescriptorOptions>(userToken, callback), priority, ReadCallback);
            }

        void ReadCallback(ResponseMessage<DpiNetworkDescriptorOptions> response)
            {
            // The cast only works for replies started by AsyncRead, which always sets this token
            // type.
            var userInfo = (UpdateToken<DpiNetworkDescriptorOptions>)response.UserToken;            
            var newResponse = new ResponseMessage<KindredData<DpiNetworkDescriptorOptions>>(response);
            newResponse.UserToken = userInfo.UserToken;
            // On failure ResponseData stays unset, and the error header is cleared before the
            // reply is forwarded.
            if (response.ResultInfo.IsSuccess)
                {
                newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
                }
            else
                newResponse.ResultInfo.ErrorMessage.Header = string.Empty;
            ReadHandled(newResponse,  userInfo.Callback);
            }
        }
    }
