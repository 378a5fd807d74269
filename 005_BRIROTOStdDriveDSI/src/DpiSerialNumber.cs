/*
 * Reads the device serial number as an unsigned 32-bit value, taken directly from the owner rather
 * than from one component. Its callback reuses GetFullData to build the result, so read replies
 * and values built locally share one format. Failed replies are passed on without data.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DSI
{
    internal class DpiSerialNumber : BasicReadableValue<uint>, IDpiSerialNumber
    {
        DsiDpiExtensions m_owner;

        public DpiSerialNumber(DsiDpiExtensions owner)
            : base(owner)
        {
            m_owner = owner;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<uint>> callback)
        {
            // The caller's token and callback ride in a ValuePair as the request's user token
            // until ReadCallback unpacks them.
            m_owner.DsiDpiExtensionsTranslator.ReadDpiSerialNumber(m_owner.Port, new ValuePair<object, Response<KindredData<uint>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<uint> response)
        {
            ValuePair<object, Response<KindredData<uint>>> all = (ValuePair<object, Response<KindredData<uint>>>)response.UserToken;
            ResponseMessage<KindredData<uint>> message = new ResponseMessage<KindredData<uint>>(response);
            message.UserToken = all.Value1;

            if (response.ResultInfo.IsSuccess)
                message.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);

            base.ReadHandled(message, all.Value2);
        }

        protected override KindredData<uint> GetFullData(uint data, DateTime timeStamp)
        {
            // The number is used as the value, as the decimal display text and as the last
            // argument.
            return new KindredData<uint>(timeStamp, data, data.ToString(), data);
        }

        public IDsiDpiExtensions Owner
        {
            get { return m_owner; }
        }

        public DataUsage DataUsage
        {
            get { return DataUsage.Optional; }
        }

        #region Config Read and Write Support

        public IReadableValue ReadSource
        {
            get { return this; }
        }
        #endregion
    }
}
