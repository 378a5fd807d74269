/*
 * Reads one component's name as a string and chooses between two translator requests by the
 * owner's device Unicode setting. The reply is repackaged with the caller's original token and
 * handed to the base class.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DSI
{
    internal class DpiComponentName : BasicReadableValue<string>, IDpiComponentName
    {
        DpiComponent m_owner;

        public DpiComponentName(DpiComponent owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<string>> callback)
        {
            // Unicode devices are asked through the international-name request and other devices
            // through the plain name request. Both deliver a string to the same ReadCallback.
            if (m_owner.m_owner.DeviceInfo.Unicode)
                m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiComponentInternationalName(Owner.Owner.Port, m_owner.ComponentInstance, new ValuePair<object, Response<KindredData<string>>>(userToken, callback), priority, ReadCallback);
            else
                m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiComponentName(Owner.Owner.Port, m_owner.ComponentInstance, new ValuePair<object, Response<KindredData<string>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<string> response)
        {
            // The cast assumes the user token is the ValuePair built in AsyncRead: Value1 is the
            // caller's token and Value2 is its callback.
            ValuePair<object, Response<KindredData<string>>> all = (ValuePair<object, Response<KindredData<string>>>)response.UserToken;
            ResponseMessage<KindredData<string>> message = new ResponseMessage<KindredData<string>>(response);
            message.UserToken = all.Value1;

            if (response.ResultInfo.IsSuccess)
                message.ResponseData = new KindredData<string>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData);

            base.ReadHandled(message, all.Value2);
        }

        protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
        {
            return new KindredData<string>(timeStamp, data, data);
        }

        public IDpiComponent Owner
        {
            get { return m_owner; }
        }

        public DataUsage DataUsage
        {
            // Used, whereas the change number, the component count and the serial number report
            // Optional.
            get { return DataUsage.Used; }
        }

        #region Config Read and Write Support

        public IReadableValue ReadSource
        {
            get { return this; }
        }
        #endregion
    }
}
