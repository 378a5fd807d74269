/*
 * Reads a flash object's revision as a Version made of major, minor and build numbers. AsyncRead
 * requests the 16-bit revision word and passes the caller's token, callback and priority in a
 * TokenData. ReadCallback restores them and sends the response through InterpretRead before
 * ReadHandled. InterpretRead then reads the build number synchronously at the same priority and
 * combines both reads into a Version and its display text.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    //===========================================================/

    internal class DpiFlashObjectRevision : BasicReadableValue<Version>, IDpiFlashObjectRevision
    {
        internal DpiFlashObject m_owner;
        public DpiFlashObjectRevision( DpiFlashObject owner ) :
            base(owner.m_owner.m_owner)
        { m_owner = owner; }

        //-------------------------------------------------------/

        private class TokenData
        {
            public object userToken;
            public Response<KindredData<Version>> callback;
            /// <summary>
            /// Kept so that the build number read in InterpretRead runs at the caller's priority.
            /// </summary>
            public MessagePriority priority;
        }
        protected override void AsyncRead( MessagePriority priority, object userToken, Response<KindredData<Version>> callback )
        {
            TokenData td = new TokenData
            {
                userToken = userToken,
                callback = callback,
                priority = priority
            };
            m_owner.m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiFlashObjectRevision(m_owner.m_owner.Owner.Port, 
                m_owner.FlashObjectInstance, td, 
                priority, ReadCallback);
        }

        public IDpiFlashObject Owner
        {
            get { return m_owner; }
        }

        public DataUsage DataUsage
        {
            get { return BasicObjects.DataUsage.Monitor; }
        }

        public IReadableValue ReadSource
        {
            get { return this; }
        }

        private void ReadCallback( ResponseMessage<ushort> response )
        {
            TokenData td = (TokenData)response.UserToken;
            ReadHandled( InterpretRead( response, td.userToken, td.priority ), td.callback );
        }

        private ResponseMessage<KindredData<Version>> InterpretRead( ResponseMessage<ushort> verResponse, object userToken, MessagePriority priority )
        {
            ResponseMessage<KindredData<Version>> response = new ResponseMessage<KindredData<Version>>( verResponse );
            response.UserToken = userToken;

            // A failed revision read returns at once with no data and without requesting the build
            // number.
            if( !response.ResultInfo.IsSuccess ) return response;

            //build number portion of version value is (dec) max 99: &H63
            ResponseMessage<ushort> buildResponse = m_owner.m_owner.m_owner.DsiDpiExtensionsTranslator.ReadDpiFlashObjectBuildNumber( m_owner.m_owner.m_owner.Port, m_owner.FlashObjectInstance, priority );
            if( !buildResponse.ResultInfo.IsSuccess )
            {
                // If the build read fails, its result info replaces the revision's, so the caller
                // sees that failure and gets no data.
                response.ResultInfo = buildResponse.ResultInfo;
                return response;
            }

            //"translate" the WORD (16 bits) value from CDU to the three byte version numbers (8 bits each)
            //Byte 0: major version; byte 1: minor version; byte 2: build number (0-0x63; 0-99 dec)(in an integer variable?)
            byte[]temp = BitConverter.GetBytes( verResponse.ResponseData );
            // The timestamp comes from the build read; with major 3, minor 2 and build 5 the text
            // is 3.002.05.
            response.ResponseData = new KindredData<Version>( buildResponse.ReceiveTimeStamp, 
                                    new Version( temp[0], temp[1], buildResponse.ResponseData ),
                                    temp[0] + "." + temp[1].ToString("D3") + "." + buildResponse.ResponseData.ToString("D2"));
            return response;
        }

        protected override KindredData<Version> GetFullData( Version data, DateTime timeStamp )
        {
            string value = data.Major + "." + data.Minor.ToString( "D3" );
            // A Version built with only major and minor has Build -1, so the build part is left
            // out: Version(1, 2) prints 1.002 and Version(1, 2, 7) prints 1.002.07.
            if( data.Build >= 0 )
            {
                value += "." + data.Build.ToString( "D2" );
            }
            return new KindredData<Version>( timeStamp, data, value );
        }
    }

    //===========================================================/
}
