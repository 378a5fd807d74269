/*
 * Reads the error count of one configuration instance as a ushort by asking the device translator
 * asynchronously, then wraps the reply as KindredData that also holds the count's text form.
 * Failed reads get a header naming the port, and both outcomes are passed to the base ReadHandled.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Config
{
    internal class DpiErrorCountValue : BasicReadableValue<ushort>, IDpiErrorCountValue
    {
        private DpiConfigInstance m_owner;
        public IDpiConfigInstance Owner { get { return m_owner; } }

        public DpiErrorCountValue(DpiConfigInstance owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            return new KindredData<ushort>(timeStamp, data, data.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            // The caller's token and callback are wrapped in an UpdateToken, which comes back as
            // the response's UserToken so ReadCallback can recover both.
            m_owner.m_owner.Translator.ReadErrorCount(m_owner.m_owner.Port.Number,
                m_owner.m_owner.IsVirtualDevice, m_owner.Instance,
                new UpdateToken<ushort>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
            // The new response is built from the translator's reply, and its UserToken is restored
            // to the caller's.
            ResponseMessage<KindredData<ushort>> newResponse = new ResponseMessage<KindredData<ushort>>(response);
            newResponse.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // Only the header of the error is replaced, with the port number formatted into
                // it; the device's error message is kept.
                newResponse.ResultInfo.ErrorMessage.Header = string.Format(Resources.CantReadConfigErrorCount_Header, m_owner.m_owner.Port.Number);
            }
            ReadHandled(newResponse, token.Callback);
        }

        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public DataUsage DataUsage { get { return DataUsage.Status; } }

        public IReadableValue ReadSource { get { return this; } }
    }
}
