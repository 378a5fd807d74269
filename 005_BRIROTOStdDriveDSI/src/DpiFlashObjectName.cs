/*
 * Reads a flash object's name asynchronously, choosing between two translator requests by the
 * device's Unicode flag. Both requests carry the caller's token and callback in a ValuePair and
 * complete in the same ReadCallback. ReadCallback restores the caller's token, wraps a successful
 * string as KindredData whose text equals the value, and passes the result to ReadHandled.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    //===========================================================/

    internal class DpiFlashObjectName : BasicReadableValue<string>, IDpiFlashObjectName
    {
        internal DpiFlashObject m_owner;
        public DpiFlashObjectName( DpiFlashObject owner ) :
            base(owner.m_owner.m_owner)
        { m_owner = owner; }

        protected override void AsyncRead( MessagePriority priority, object userToken, Response<KindredData<string>> callback )
        {
            // When DeviceInfo.Unicode is true the international name is requested; otherwise the
            // plain name is requested, so either way the caller receives a string.
            if (m_owner.m_owner.m_owner.DeviceInfo.Unicode == true)
            {
                ValuePair<object, Response<KindredData<string>>> container = new ValuePair<object, Response<KindredData<string>>>( userToken, callback );
                m_owner.m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiFlashObjectInternationalName(m_owner.m_owner.Owner.Port, m_owner.FlashObjectInstance, container, priority, ReadCallback );
            }
            else
            {
                ValuePair<object, Response<KindredData<string>>> container = new ValuePair<object, Response<KindredData<string>>>( userToken, callback );
                m_owner.m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiFlashObjectName(m_owner.m_owner.Owner.Port, 
                    m_owner.FlashObjectInstance, container, priority, 
                    ReadCallback);
            }
        }

        private void ReadCallback( ResponseMessage<string> response )
        {
            // The cast depends on AsyncRead having put a ValuePair of token and callback, in that
            // order, into the user token slot.
            ValuePair<object, Response<KindredData<string>>> container = (ValuePair<object, Response<KindredData<string>>>)response.UserToken;
            ResponseMessage<KindredData<string>> rm = new ResponseMessage<KindredData<string>>( response );
            rm.UserToken = container.Value1;
            // A failed read leaves ResponseData unset but still reaches ReadHandled with the
            // copied result info.
            if( response.ResultInfo.IsSuccess )
            {
                rm.ResponseData = new KindredData<string>( response.ReceiveTimeStamp, response.ResponseData, response.ResponseData );
            }
            ReadHandled( rm, container.Value2 );
        }

        protected override KindredData<string> GetFullData( string data, DateTime timeStamp )
        {
            return new KindredData<string>( timeStamp, data, data );
        }
        
        public IDpiFlashObject Owner
        {
            get { return m_owner; }
        }

        public DataUsage DataUsage
        {
            // Reported as monitor data, unlike the checksum and count, which report Diagnostic.
            get { return BasicObjects.DataUsage.Monitor; }
        }

        public IReadableValue ReadSource
        {
            get { return this; }
        }
    }

    //===========================================================/
}
