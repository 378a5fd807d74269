/*
 * Reads a component's revision as a 16-bit word and presents it as a Version, shown as text with
 * the minor part padded to three digits. Read results and values built locally through GetFullData
 * use the same text format, so both paths display alike.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DSI
{
    internal class DpiComponentRevision : BasicReadableValue<Version>, IDpiComponentRevision
    {
        DpiComponent m_owner;

        public DpiComponentRevision(DpiComponent owner)
            : base(owner.m_owner)
        {
            m_owner = owner;
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<Version>> callback)
        {
            m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiComponentRevision(Owner.Owner.Port, m_owner.ComponentInstance, new ValuePair<object, Response<KindredData<Version>>>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(ResponseMessage<ushort> response)
        {
            ValuePair<object, Response<KindredData<Version>>> all = (ValuePair<object, Response<KindredData<Version>>>)response.UserToken;
            ResponseMessage<KindredData<Version>> message = new ResponseMessage<KindredData<Version>>(response);
            message.UserToken = all.Value1;

            if (response.ResultInfo.IsSuccess)
            {
                // BitConverter follows the host byte order. On a little-endian host bytes[0] is
                // the low byte, so a reply of 0x0205 becomes Version(5, 2) and is shown as
                // "5.002".
                byte[] bytes = BitConverter.GetBytes(response.ResponseData);
                message.ResponseData = new KindredData<Version>(response.ReceiveTimeStamp, new Version(bytes[0], bytes[1]), bytes[0].ToString() + "." + bytes[1].ToString("D3"));
            }

            base.ReadHandled(message, all.Value2);            
        }

        protected override KindredData<Version> GetFullData(Version data, DateTime timeStamp)
        {
            // Matches the text ReadCallback builds, so a Version of 3.7 shows as "3.007" whichever
            // path produced it.
            return new KindredData<Version>(timeStamp, data, data.Major.ToString() + "." + data.Minor.ToString("D3"));
        }

        public IDpiComponent Owner
        {
            get { return m_owner; }
        }

        public DataUsage DataUsage
        {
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
