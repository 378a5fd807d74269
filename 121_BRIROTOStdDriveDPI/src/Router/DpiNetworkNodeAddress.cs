/*
 * Exposes a router's network node address as a value that can be read and written. Reads and
 * writes both go through the owner's translator, using the owner's port number and virtual-device
 * flag. The translator answers through ReadCallback or WriteCallback, which turn the raw address
 * into a timestamped value and return it with the caller's own token and callback. When a write
 * returns data, OnWriteDone pushes the new address to the owner before the base class finishes the
 * write. Writing is offered only when the owner's network descriptor marks the node address as
 * writable.
 */
using System;

using ElnoVan;
using BRIROTO.Comm.Message;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.Support;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Router
    {
    // ===============================================================
    // DpiNetworkNodeAddress
    // ===============================================================
    internal class DpiNetworkNodeAddress : BasicReadWrite<DpiRouterNodeAddress>, IDpiNetworkNodeAddress
        {
        private DpiRouter m_owner;

        public IDpiRouter Owner
            {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_owner; }
            }

        public DpiNetworkNodeAddress(DpiRouter owner) : base(owner)
            {
            m_owner = owner;
            }

        /// <summary>
        /// Returns success for any string. It wraps the text without converting it to an address
        /// and performs no range or format check.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<DpiRouterNodeAddress> data)
            {
            // this creates the new data object, but doesn't signal the event
            data = new KindredData<DpiRouterNodeAddress>(null, strData);
            return ResultInfo.GetSuccessResult();
            }

        /// <summary>
        /// Runs no checks, so every address comes back inside the response as valid.
        /// </summary>
        public override ValidateResponse<DpiRouterNodeAddress> Validate(DpiRouterNodeAddress data)
            {
            return new ValidateResponse<DpiRouterNodeAddress>(data);
            }

        protected override void AsyncWrite(DpiRouterNodeAddress data, MessagePriority priority, object userToken, Response<KindredData<DpiRouterNodeAddress>> callback)
            {
            // Wrapping the token and callback in an UpdateToken lets WriteCallback restore both
            // from the translator's reply.
            m_owner.Translator.WriteNetworkNodeAddress(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<DpiRouterNodeAddress>(userToken, callback), priority, WriteCallback);
            }

        void WriteCallback(ResponseMessage<DpiRouterNodeAddress> response)
            {
            var userInfo = (UpdateToken<DpiRouterNodeAddress>)response.UserToken;            
            var newResponse = new ResponseMessage<KindredData<DpiRouterNodeAddress>>(response);
            newResponse.UserToken = userInfo.UserToken;
            if (response.ResultInfo.IsSuccess)
                {
                // A successful write reply carries the address, and this becomes the value that
                // OnWriteDone syncs to the owner.
                newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);                
                }
            else
                newResponse.ResultInfo.ErrorMessage.Header = string.Empty;
            WriteHandled(newResponse,  userInfo.Callback);
            }

        protected override void OnWriteDone(ResponseMessage<KindredData<DpiRouterNodeAddress>> writeResponse, Response<KindredData<DpiRouterNodeAddress>> callback, DataChangingInfo readData)
            {
            // ResponseData is null when the write failed, so the owner is synced only with an
            // address the device sent back.
            if (writeResponse.ResponseData != null)
                m_owner.SyncNetworkNodeAddress(writeResponse.ResponseData.Value_Data);
            base.OnWriteDone (writeResponse, callback, readData);
            }

        protected override KindredData<DpiRouterNodeAddress> GetFullData(DpiRouterNodeAddress data, DateTime timeStamp)
            {
            return new KindredData<DpiRouterNodeAddress>(timeStamp, data, data.ToString());
            }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiRouterNodeAddress>> callback)
            {
            // Unlike the write, the read also gives the translator the owner's current network
            // descriptor and node-address size, in a RouterTranslatorToken.
            m_owner.Translator.ReadNetworkNodeAddress(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiRouterNodeAddress>(userToken, callback), new RouterTranslatorToken(m_owner.NetworkDescriptor, m_owner.SizeOfNetworkNodeAddress), priority, ReadCallback);
            }

        void ReadCallback(ResponseMessage<DpiRouterNodeAddress> response)
            {
            var userInfo = (UpdateToken<DpiRouterNodeAddress>)response.UserToken;            
            var newResponse = new ResponseMessage<KindredData<DpiRouterNodeAddress>>(response);
            newResponse.UserToken = userInfo.UserToken;
            if (response.ResultInfo.IsSuccess)
			    {
                newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
			    }
            else
                newResponse.ResultInfo.ErrorMessage.Header = string.Empty;
            // Failed reads reach the caller too, with no data and a cleared error header.
            ReadHandled(newResponse,  userInfo.Callback);
            }

        public override CanWorkResult CanWrite()
            {
            // Example: a descriptor that contains NodeAddressWritable defers to the base rule.
            // Without that flag the result is InternalOnly, whatever the base would return.
            if ((m_owner.NetworkDescriptor & DpiNetworkDescriptorOptions.NodeAddressWritable) == DpiNetworkDescriptorOptions.NodeAddressWritable)
                return base.CanWrite();
            else
                return CanWorkResult.InternalOnly;
            }

        public object  SaveValueAsConfigData(KindredData data)
            {
            // Returns null for any data passed in.
            return null;
            }
        }
    }
