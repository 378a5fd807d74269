/*
 * Exposes a component's hardware change number as a readable byte value. AsyncRead asks the
 * owner's translator for it, using the component's instance on the owner's port. ReadCallback then
 * turns the translator's reply into the form the base class expects.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DSI
{
    internal class DpiComponentChangeNumber : BasicReadableValue<byte>, IDpiComponentChangeNumber
    {
        DpiComponent m_owner;

        public DpiComponentChangeNumber(DpiComponent owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            // The caller's token and callback travel inside a ValuePair as the request's user
            // token, so ReadCallback can recover both when the reply arrives.
            m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiComponentHardwareChangeNumber(Owner.Owner.Port, m_owner.ComponentInstance, new ValuePair<object, Response<KindredData<byte>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<byte> response)
        {
            // The cast assumes the token is the ValuePair built in AsyncRead. The caller's own
            // token is put back on the wrapped message. On failure ResponseData stays unset, but
            // the message still goes to the base class so the failure is reported.
            ValuePair<object, Response<KindredData<byte>>> all = (ValuePair<object, Response<KindredData<byte>>>)response.UserToken;
            ResponseMessage<KindredData<byte>> message = new ResponseMessage<KindredData<byte>>(response);
            message.UserToken = all.Value1;

            if (response.ResultInfo.IsSuccess)
                message.ResponseData = new KindredData<byte>(response.ReceiveTimeStamp, response.ResponseData, response.ResponseData.ToString(), response.ResponseData);

            base.ReadHandled(message, all.Value2);
        }

        protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp)
        {
            return new KindredData<byte>(timeStamp, data, data.ToString(), data);
        }

        public IDpiComponent Owner
        {
            get { return m_owner; }
        }
        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public DataUsage DataUsage
        {
            // Optional, whereas the name and revision of the same component report Used.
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
