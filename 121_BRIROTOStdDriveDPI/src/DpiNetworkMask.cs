/*
 * Reads and writes a router's network mask through the owning router's translator, turning raw
 * address results into timestamped KindredData values for the BasicReadWrite base class. AsyncRead
 * and AsyncWrite wrap the caller's token and callback in an UpdateToken, and the translator hands
 * it back to ReadCallback or WriteCallback. Those callbacks unwrap it, rebuild the response and
 * pass it to ReadHandled or WriteHandled. After a write, OnWriteDone gives the written value to
 * the router as its subnet address before the base handling runs.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using TELVEVIO.UTIL.MISC;
using BRIROTO.DataModel.DeviceDescriptor;
using BRIROTO.DataModel.GUI;
using BRIROTO.DataModel.Property;
using BELLANO.UTIL.MISC;
using BRIROTO.DataModel.BasicRead;

namespace BRIROTO.StdDrive.DPI
{
    namespace Router
    {
        internal class DpiNetworkMask: BasicReadWrite<DpiRouterNodeAddress>,
            IDpiNetworkMask
        {
            /// <summary>
            /// Kept as the concrete DpiRouter so the translator, port number, virtual-device flag
            /// and descriptor can be reached, while Owner exposes only IDpiRouter.
            /// </summary>
            private DpiRouter m_owner;
            public IDpiRouter Owner
            {
                [System.Diagnostics.DebuggerStepThrough]
                get { return m_owner; }
            }
            public DpiNetworkMask(DpiRouter owner)
                : base(owner)
            {
                m_owner = owner;
            }

            /// <summary>
            /// Always reports success without parsing. The result holds a null value alongside the
            /// original text.
            /// </summary>
            public override ResultInfo TryParse(string strData, out KindredData<DpiRouterNodeAddress> data)
            {
                data = new KindredData<DpiRouterNodeAddress>(null, strData);
                return ResultInfo.GetSuccessResult();
            }

            /// <summary>
            /// Performs no checks and returns the given address wrapped unchanged.
            /// </summary>
            public override ValidateResponse<DpiRouterNodeAddress> Validate(DpiRouterNodeAddress data)
            {
                return new ValidateResponse<DpiRouterNodeAddress>(
                    data);
            }

            protected override void AsyncWrite(
                DpiRouterNodeAddress data,
                MessagePriority priority,
                object userToken,
                Response<KindredData<DpiRouterNodeAddress>>
                callback)
            {
                // The port number and virtual-device flag select the target, and the UpdateToken
                // comes back to WriteCallback as response.UserToken.
                m_owner.Translator.WriteNetworkMask(
                    m_owner.Port.Number,
                    m_owner.IsVirtualDevice,
                    data,
                    new UpdateToken<DpiRouterNodeAddress>(userToken, callback), 
                    priority,
                    new Response<DpiRouterNodeAddress>(WriteCallback));
            }

            private void WriteCallback(
                ResponseMessage<DpiRouterNodeAddress>
                response)
            {
                // This cast depends on AsyncWrite having passed an UpdateToken as the user token.
                UpdateToken<DpiRouterNodeAddress> token = 
                    (UpdateToken<DpiRouterNodeAddress>)response.UserToken;

                ResponseMessage<KindredData<DpiRouterNodeAddress>> res =
                    new ResponseMessage<KindredData<DpiRouterNodeAddress>>(response);

                // Restores the caller's own token so the base class and callback see what they
                // originally supplied.
                res.UserToken = token.UserToken;


                if (response.ResultInfo.IsSuccess)
                {
                    res.ResponseData = GetFullData(
                        response.ResponseData, 
                        response.ReceiveTimeStamp);
                }
                else
                {
                    // On failure no data is built, and the error header is cleared before the
                    // response is passed on.
                    res.ResultInfo.ErrorMessage.Header = string.Empty;
                }

                WriteHandled(res, token.Callback);
            }

            protected override void OnWriteDone(
                ResponseMessage<KindredData<DpiRouterNodeAddress>> writeResponse,
                Response<KindredData<DpiRouterNodeAddress>> callback,
                DataChangingInfo readData)
            {
                if (writeResponse.ResponseData != null)
                {
                    // The written value must be a DpiIPv4Address here, or the cast throws.
                    m_owner.SyncSubnetAddress(
                        (DpiIPv4Address)writeResponse.ResponseData.Value_Data);
                }
               
                base.OnWriteDone(writeResponse, callback, readData);
            }

            protected override KindredData<DpiRouterNodeAddress> GetFullData(
                DpiRouterNodeAddress data,
                DateTime timeStamp)
            {
                // The display text comes from the address's ToString.
                return new KindredData<DpiRouterNodeAddress>(timeStamp, data, data.ToString());
            }

            protected override void AsyncRead(
                MessagePriority priority,
                object userToken,
                Response<KindredData<DpiRouterNodeAddress>> callback)
            {
                // Unlike the write, the read also passes the router's network descriptor and node
                // address size to the translator.
                m_owner.Translator.ReadNetworkMask(
                    m_owner.Port.Number,
                    m_owner.IsVirtualDevice,
                    new UpdateToken<DpiRouterNodeAddress>(userToken, callback),
                    new RouterTranslatorToken(
                        m_owner.NetworkDescriptor, m_owner.SizeOfNetworkNodeAddress),
                    priority, 
                    new Response<DpiRouterNodeAddress>(ReadCallback));
            }

            /// <summary>
            /// Mirrors WriteCallback: it restores the caller's token, builds full data only on
            /// success and finishes through ReadHandled.
            /// </summary>
            private void ReadCallback(ResponseMessage<DpiRouterNodeAddress> response)
            {
                UpdateToken<DpiRouterNodeAddress> token =
                    (UpdateToken<DpiRouterNodeAddress>)response.UserToken;

                ResponseMessage<KindredData<DpiRouterNodeAddress>> res =
                    new ResponseMessage<KindredData<DpiRouterNodeAddress>>(response);

                res.UserToken = token.UserToken;


                if (response.ResultInfo.IsSuccess)
                {
                    res.ResponseData = GetFullData(
                        response.ResponseData,
                        response.ReceiveTimeStamp);
                }
                else
                {
                    res.ResultInfo.ErrorMessage.Header = string.Empty;
                }

                ReadHandled(res, token.Callback);
            }

            /// <summary>
            /// Returns null for any input, so the mask yields no config data.
            /// </summary>
            public object SaveValueAsConfigData(KindredData data)
            {
                return null;
            }
        }
    }
}
