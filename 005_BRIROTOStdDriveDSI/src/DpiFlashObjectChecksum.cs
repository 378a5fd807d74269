/*
 * Reads a flash object's 16-bit checksum asynchronously through the translator held two levels
 * above the flash object, addressed by the component's port and the flash object's instance
 * number. AsyncRead packs the caller's token and callback into a ValuePair that travels as the
 * translator's user token. ReadCallback unpacks it, wraps the raw value as KindredData with its
 * decimal text, and hands the result to ReadHandled.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    //===========================================================/

    internal class DpiFlashObjectChecksum : BasicReadableValue<ushort>, IDpiFlashObjectChecksum
    {
        internal DpiFlashObject m_owner;
        public DpiFlashObjectChecksum( DpiFlashObject owner ) :
            base(owner.m_owner.m_owner)
        { m_owner = owner; }

        protected override void AsyncRead( MessagePriority priority, object userToken, Response<KindredData<ushort>> callback )
        {
            // Value1 is the caller's token and Value2 the caller's callback; ReadCallback depends
            // on this exact layout when it casts the token back.
            ValuePair<object, Response<KindredData<ushort>>> container = new ValuePair<object, Response<KindredData<ushort>>>( userToken, callback );
            m_owner.m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiFlashObjectChecksum(m_owner.m_owner.Owner.Port, m_owner.FlashObjectInstance, container, priority, ReadCallback );
        }

        private void ReadCallback( ResponseMessage<ushort> response )
        {
            ValuePair<object, Response<KindredData<ushort>>> container = (ValuePair<object, Response<KindredData<ushort>>>)response.UserToken;
            ResponseMessage<KindredData<ushort>> rm = new ResponseMessage<KindredData<ushort>>( response );
            rm.UserToken = container.Value1;
            // On failure the response keeps the copied result info but gets no data, and
            // ReadHandled is still called with the caller's callback.
            if( response.ResultInfo.IsSuccess )
            {
                rm.ResponseData = new KindredData<ushort>( response.ReceiveTimeStamp, response.ResponseData, response.ResponseData.ToString(), response.ResponseData );
            }
            ReadHandled( rm, container.Value2 );
        }

        protected override KindredData<ushort> GetFullData( ushort data, DateTime timeStamp )
        {
            return new KindredData<ushort>( timeStamp, data, data.ToString(), data );
        }
        
        public IDpiFlashObject Owner
        {
            get { return m_owner; }
        }

        public string GetPrintedValue( decimal value )
        {
            return value.ToString();
        }

        public DataUsage DataUsage
        {
            get { return DataUsage.Diagnostic; }
        }

        public IReadableValue ReadSource
        {
            get { return this; }
        }
    }

    //===========================================================/
}
