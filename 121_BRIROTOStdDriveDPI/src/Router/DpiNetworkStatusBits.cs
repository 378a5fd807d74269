/*
 * Exposes a router's network status flags as a read-only value. Reads go to the owner's translator
 * with the owner's port number and virtual-device flag. ReadCallback turns the reply into a
 * timestamped value carrying its text form, then passes it through ReadHandled to the caller's
 * callback with the caller's original token.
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
    // DpiNetworkStatusBits
    // ===============================================================
    internal class DpiNetworkStatusBits : BasicReadableValue<DpiNetworkStatusOptions>, IDpiNetworkStatusBits
        {
        private DpiRouter m_owner;

        public IDpiRouter Owner
            {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
            }

        public DpiNetworkStatusBits(DpiRouter owner)
            : base(owner)
            {
            m_owner = owner;
            }

        protected override KindredData<DpiNetworkStatusOptions> GetFullData(DpiNetworkStatusOptions data, DateTime timeStamp)
            {
            // The display text is the enum's own ToString, stored next to the receive time.
            return new KindredData<DpiNetworkStatusOptions>(timeStamp, data, data.ToString());
            }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiNetworkStatusOptions>> callback)
            {
            // An UpdateToken carries the caller's token and callback through the translator to
            // ReadCallback.
            m_owner.Translator.ReadNetworkStatus(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiNetworkStatusOptions>(userToken, callback), priority, ReadCallback);
            }

        void ReadCallback(ResponseMessage<DpiNetworkStatusOptions> response)
            {
            var userInfo = (UpdateToken<DpiNetworkStatusOptions>)response.UserToken;            
            var newResponse = new ResponseMessage<KindredData<DpiNetworkStatusOptions>>(response);
            newResponse.UserToken = userInfo.UserToken;
            // On failure no data is set, but the failure still reaches the caller with its error
            // header cleared.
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
