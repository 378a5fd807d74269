/*
 * Reads how many components the owner reports. On each successful read it makes the owner rebuild
 * its component list to match, before the result is passed on. The request and the reply use the
 * same token-wrapping path as the other DPI readers.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DSI
{
    internal class DpiComponentCount : BasicReadableValue<byte>, IDpiComponentCount
    {
        DsiDpiExtensions m_owner;

        public DpiComponentCount(DsiDpiExtensions owner)
            : base(owner)
        {
            m_owner = owner;
        }

        public IDsiDpiExtensions Owner
        {
            get { return m_owner; }
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            // The count is not tied to one component, so only the owner's port is sent.
            m_owner.DsiDpiExtensionsTranslator.ReadDpiNumberOfComponents(m_owner.Port, new ValuePair<object, Response<KindredData<byte>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<byte> response)
        {
            ValuePair<object, Response<KindredData<byte>>> all = (ValuePair<object, Response<KindredData<byte>>>)response.UserToken;
            ResponseMessage<KindredData<byte>> message = new ResponseMessage<KindredData<byte>>(response);
            message.UserToken = all.Value1;

            if (response.ResultInfo.IsSuccess)
            {
                message.ResponseData = new KindredData<byte>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData.ToString(), response.ResponseData);
                // This runs before ReadHandled, so whatever the base class passes the result to
                // can already see the updated component list. A failed read leaves the list
                // untouched.
                m_owner.UpdateComponentList(response.ResponseData);
            }

            // The caller's callback, Value2, is handed to the base class with the rewrapped
            // message.
            base.ReadHandled(message, all.Value2);
        }

        protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp)
        {
            return new KindredData<byte>(timeStamp, data, data.ToString(), data);
        }
        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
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
