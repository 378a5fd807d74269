/*
 * Reads how many flash objects a DPI component has and, when the read succeeds, rebuilds the
 * component's flash object list. AsyncRead sends the count request with a TokenData carrying the
 * caller's token, callback and priority. ReadCallback restores them and passes the response
 * through InterpretRead before ReadHandled. InterpretRead then reads the first flash object
 * instance synchronously at the same priority, and only when both reads succeed hands the count
 * and first instance to UpdateFlashObjectList.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI
{
    //===========================================================/

    internal class DpiFlashObjectCount : BasicReadableValue<byte>, IDpiFlashObjectCount
    {
        DpiComponent m_owner;
        public DpiFlashObjectCount( DpiComponent owner ) :
                        base(owner.m_owner)
        { m_owner = owner; }

        public DpiComponent Owner
        { get { return m_owner; } }


        //-------------------------------------------------------/

        private class TokenData
        {
            /// <summary>
            /// The priority is kept so that the follow-up first-instance read in InterpretRead runs
            /// at the same priority as the count read.
            /// </summary>
            public object userToken;
            public Response<KindredData<byte>> callback;
            public MessagePriority priority;
        }
        protected override void AsyncRead( MessagePriority priority, object userToken, Response<KindredData<byte>> callback )
        {
            TokenData td = new TokenData
            {
                userToken = userToken,
                callback = callback,
                priority = priority
            };
            m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiNumberOfFlashObjects( m_owner.m_owner.Port, m_owner.ComponentInstance, td, priority, ReadCallback );
        }

        private void ReadCallback( ResponseMessage<byte> response )
        {
            TokenData td = (TokenData)response.UserToken;
            ReadHandled( InterpretRead( response, td.userToken, td.priority ), td.callback );
        }

        //-------------------------------------------------------/

        public string GetPrintedValue( decimal value )
        {
            return value.ToString();
        }

        //-------------------------------------------------------/

        public DataUsage DataUsage
        {
            get { return DataUsage.Diagnostic; }
        }

        public IReadableValue ReadSource
        {
            get { return this; }
        }

        /// <summary>
        /// The explicit interface implementation returns the component as IDpiComponent, while the
        /// public Owner returns the concrete DpiComponent.
        /// </summary>
        IDpiComponent IDpiFlashObjectCount.Owner { get { return m_owner; } }

        //-------------------------------------------------------/
        private ResponseMessage<KindredData<byte>> InterpretRead( ResponseMessage<byte> numFlashObjResponse, object userToken, MessagePriority priority )
        {
            ResponseMessage<KindredData<byte>> response = new ResponseMessage<KindredData<byte>>( numFlashObjResponse );
            response.UserToken = userToken;
            // On a failed count read the response goes back with no data, and the flash object
            // list is left as it is.
            if( !response.ResultInfo.IsSuccess ) return response;

            //get the instance value for the first object and replace the list in this component
            ResponseMessage<ushort> instResponse = m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiFirstFlashObjectInstance( m_owner.m_owner.Port, m_owner.ComponentInstance, priority );
            if( !instResponse.ResultInfo.IsSuccess )
            {
                // A failed instance read replaces the result info, so the caller sees that
                // failure; the response has no data and the list is again not updated.
                response.ResultInfo = instResponse.ResultInfo;
                return response;
            }

            response.ResponseData = GetFullData( numFlashObjResponse.ResponseData, numFlashObjResponse.ReceiveTimeStamp );
            m_owner.UpdateFlashObjectList( numFlashObjResponse.ResponseData, instResponse.ResponseData );
            return response;
        }

        protected override KindredData<byte> GetFullData( byte data, DateTime timeStamp )
        {
            return new KindredData<byte>( timeStamp, data, data.ToString(), data );
        }
    }

    //===========================================================/
}
