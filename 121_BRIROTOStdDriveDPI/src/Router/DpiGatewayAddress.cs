/*
 * Reads and writes a router's gateway address, as a DpiRouterNodeAddress, through the router's
 * translator. In both directions the caller's token and callback travel in an UpdateToken, which
 * the callbacks unwrap before wrapping the address into KindredData for the base class. Reads also
 * send a RouterTranslatorToken built from the router's network descriptor and node-address size;
 * writes do not. After a write whose response carries a value, the address is handed to the
 * router's SyncGatewayAddress as a DpiIPv4Address.
 */
using System;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.GUI.Utilities.Editors;
using BRIROTO.GUI.Utilities.Controls;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Utilities.Browser.Configure;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Defaults;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Parameters.Browser;
using BRIROTO.StdDrive.DPI.Parameters.Editors;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.Storage;

namespace BRIROTO.StdDrive.DPI.Router
{
    internal class DpiGatewayAddress : BasicReadWrite<DpiRouterNodeAddress>, IDpiGatewayAddress
    {
        private DpiRouter m_owner;
        public IDpiRouter Owner
        {
            get{ return this.m_owner; }
        }
        public DpiGatewayAddress(DpiRouter owner)
            : base(owner)
        {
            this.m_owner = owner;
        }

        public override ResultInfo TryParse(string strData, out KindredData<DpiRouterNodeAddress> data)
        {
            data = new KindredData<DpiRouterNodeAddress>(null, strData);
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<DpiRouterNodeAddress> Validate(DpiRouterNodeAddress data)
        {
            return new ValidateResponse<DpiRouterNodeAddress>(data);
        }

        /// <summary>
        /// The address object goes to the translator as given, and Validate accepts any value
        /// unchanged.
        /// </summary>
        protected override void AsyncWrite(DpiRouterNodeAddress data, MessagePriority priority, object userToken,
            Response<KindredData<DpiRouterNodeAddress>> callback)
        {
            m_owner.Translator.WriteGatewayAddress(
                m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<DpiRouterNodeAddress>(userToken, callback), priority, WriteCallback);
        }

        /// <summary>
        /// Restores the caller's user token and, on success only, wraps the returned address with
        /// its receive timestamp before WriteHandled.
        /// </summary>
        private void WriteCallback(BRIROTO.BasicObjects.ResponseMessage<DpiRouterNodeAddress> response)
        {
            UpdateToken<DpiRouterNodeAddress> updateToken = (UpdateToken<DpiRouterNodeAddress>)response.UserToken;

            ResponseMessage<KindredData<DpiRouterNodeAddress>> response2 =
                new ResponseMessage<KindredData<DpiRouterNodeAddress>>(response);
            response2.UserToken = updateToken.UserToken;

            if (response.ResultInfo.IsSuccess)
                response2.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                response2.ResultInfo.ErrorMessage.Header = string.Empty;

            base.WriteHandled(response2, updateToken.Callback);
        }

        /// <summary>
        /// Because the cast goes through object, it compiles for any address type, but at run time
        /// it throws InvalidCastException unless the written value is a DpiIPv4Address. Failed
        /// writes leave ResponseData null and skip the sync.
        /// </summary>
        protected override void OnWriteDone(ResponseMessage<KindredData<DpiRouterNodeAddress>> writeResponse,
            Response<KindredData<DpiRouterNodeAddress>> callback, DataChangingInfo readData)
        {
            if ( writeResponse.ResponseData != null )
                this.m_owner.SyncGatewayAddress((DpiIPv4Address)(object)writeResponse.ResponseData.Value_Data);

            base.OnWriteDone(writeResponse, callback, readData);
        }

        /// <summary>
        /// The display text comes from the address object's own ToString.
        /// </summary>
        protected override KindredData<DpiRouterNodeAddress> GetFullData(DpiRouterNodeAddress data, DateTime timeStamp)
        {
            return new KindredData<DpiRouterNodeAddress>(timeStamp, data, data.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiRouterNodeAddress>> callback)
        {
            // The token carries the network descriptor and node-address size, read from the router
            // at the moment of the call.
            RouterTranslatorToken  token=new RouterTranslatorToken(m_owner.NetworkDescriptor,m_owner.SizeOfNetworkNodeAddress);
            m_owner.Translator.ReadGatewayAddress(
                m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<DpiRouterNodeAddress>(userToken, callback),token, priority, ReadCallback);
        }

        /// <summary>
        /// Does the same unwrap-and-wrap as WriteCallback, ending in ReadHandled.
        /// </summary>
        private void ReadCallback(BRIROTO.BasicObjects.ResponseMessage<DpiRouterNodeAddress> response)
        {
            UpdateToken<DpiRouterNodeAddress> updateToken = (UpdateToken<DpiRouterNodeAddress>)response.UserToken;

            ResponseMessage<KindredData<DpiRouterNodeAddress>> response2 =
                new ResponseMessage<KindredData<DpiRouterNodeAddress>>(response);
            response2.UserToken = updateToken.UserToken;

            if (response.ResultInfo.IsSuccess)
                response2.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                response2.ResultInfo.ErrorMessage.Header = string.Empty;

            base.ReadHandled(response2, updateToken.Callback);
        }

        public object SaveValueAsConfigData(KindredData data)
        {
            return null;
        }
    }
}
