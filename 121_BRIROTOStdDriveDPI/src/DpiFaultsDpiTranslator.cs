/*
 * Builds, sends and decodes DPI requests against object class 19, the fault queue, at the port
 * that MessagePath selects. Each request comes in two forms: a synchronous one that calls
 * SendSynchronous and decodes the reply at once, and an asynchronous one that hands SendMessage a
 * private handler, which decodes the reply the same way and passes it to the client callback.
 * Queue-wide values are attributes 2 to 7 of instance 0. A single fault entry is read through its
 * own instance number: attribute 0 returns the whole record and attribute 2 returns its text. The
 * class keeps no state of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Faults;


namespace BRIROTO.StdDrive.DPI
{
    #region HandleTranslators
    //############################# Class Implementation of the DPI Translator #################################

    internal class DpiFaultsDpiTranslator : DpiCommTranslator, IDpiFaultsTranslator
    {
        #region Read Number Of Instances
        /// <summary>
        /// Blocks until the drive answers, then decodes the reply as a 16-bit value with no user
        /// token.
        /// </summary>
        public ResponseMessage<ushort> ReadNumberOfInstances( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            OnlineResponseMessage response = this.SendSynchronous( MessageReadNumberOfInstances( portNumber, virtualPort, priority ) );
            return InterpretUInt16Read( response, null );
        }

        /// <summary>
        /// Returns at once. SendMessage later routes the reply to ReadNumberOfInstancesHandler,
        /// which carries userToken back to clientCallback.
        /// </summary>
        public void ReadNumberOfInstances( Byte portNumber, bool virtualPort, object userToken, 
            MessagePriority priority, Response<ushort> clientCallback )
        {
            SendMessage<ushort>( userToken, null, clientCallback, ReadNumberOfInstancesHandler, MessageReadNumberOfInstances( portNumber, virtualPort, priority ) );
        }

        /// <summary>
        /// Decodes the reply exactly as the synchronous overload does, so both paths report results
        /// and errors in the same shape.
        /// </summary>
        private void ReadNumberOfInstancesHandler( OnlineResponseMessage response, object userToken, Response<ushort> clientCallback )
        {
            clientCallback.Invoke( InterpretUInt16Read( response, userToken ) );
        }

        /// <summary>
        /// Get Attribute Single on class 19, instance 0, attribute 2. The reply is the 16-bit count
        /// that InterpretUInt16Read decodes.
        /// </summary>
        private DpiMessage MessageReadNumberOfInstances( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            // Instance 0 addresses attributes of the fault queue as a whole, not one fault entry.
            message.InstanceNumber = 0;
            message.AttributeNumber = 2;
            message.Priority = priority;

            return message;
        }
        #endregion

        #region Fault Command
        /// <summary>
        /// Writes a command to attribute 3 of the fault queue and waits for the drive's
        /// acknowledgement.
        /// </summary>
        public ResponseMessage<DpiFaultService> WriteFaultCommand( Byte portNumber, bool virtualPort, DpiFaultService data, MessagePriority priority )
        {
            // ----- synchronous -----        
            OnlineResponseMessage response = this.SendSynchronous( MessageWriteFaultCommand( portNumber, virtualPort, data, priority ) );
            // Puts the written value in the slot that the asynchronous overload fills through
            // SendMessage's second argument, so InterpretBasicWrite receives the same input on
            // both paths.
            response.UserToken = data;
            return this.InterpretBasicWrite<DpiFaultService>( response, null );
        }

        /// <summary>
        /// Passes data as SendMessage's second argument, and the shared BasicWriteHandler builds
        /// the client's response.
        /// </summary>
        public void WriteFaultCommand( Byte portNumber, bool virtualPort, DpiFaultService data, object userToken,
            MessagePriority priority, Response<DpiFaultService> clientCallback )
        {
            // ---- asynchronous -----
            // Send the Message
            SendMessage<DpiFaultService>( userToken, data, clientCallback, BasicWriteHandler<DpiFaultService>,
                MessageWriteFaultCommand( portNumber, virtualPort, data, priority ) );
        }

        private DpiMessage MessageWriteFaultCommand( Byte portNumber, bool virtualPort, DpiFaultService data, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.SetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            message.InstanceNumber = 0;
            message.AttributeNumber = 3;
            // The payload is one byte, so the cast keeps only the low 8 bits of the enum value.
            message.ServiceData = new byte[] { (byte)data };
            message.Priority = priority;

            return message;
        }
        #endregion

        #region Fault Trip
        /// <summary>
        /// Reads attribute 4 of the fault queue as a 16-bit value and returns the raw number
        /// without interpreting it.
        /// </summary>
        public ResponseMessage<ushort> ReadFaultTripInstance( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            OnlineResponseMessage response = this.SendSynchronous( MessageReadFaultTripInstance( portNumber, virtualPort, priority ) );
            return InterpretUInt16Read( response, null );
        }

        public void ReadFaultTripInstance( Byte portNumber, bool virtualPort, object userToken,
            MessagePriority priority, Response<ushort> clientCallback )
        {
            SendMessage<ushort>( userToken, null, clientCallback, ReadFaultTripInstanceHandler, MessageReadFaultTripInstance( portNumber, virtualPort, priority ) );
        }

        private void ReadFaultTripInstanceHandler( OnlineResponseMessage response, object userToken, Response<ushort> clientCallback )
        {
            clientCallback.Invoke( InterpretUInt16Read( response, userToken ) );
        }

        private DpiMessage MessageReadFaultTripInstance( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            message.InstanceNumber = 0;
            message.AttributeNumber = 4;
            message.Priority = priority;

            return message;
        }
        #endregion

        #region Fault Data List
        /// <summary>
        /// Reads attribute 5, a counted list of 16-bit words, and returns it as a dictionary
        /// numbered from 1.
        /// </summary>
        public ResponseMessage<Dictionary<ushort, ushort>> ReadFaultDataList( Byte portNumber, bool virtualPort,
            MessagePriority priority )
        {
            OnlineResponseMessage response = this.SendSynchronous( MessageReadFaultDataList( portNumber, virtualPort, priority ) );
            return InterpretReadFaultDataList( response, null );
        }

        public void ReadFaultDataList( Byte portNumber, bool virtualPort, object userToken,
            MessagePriority priority, Response<Dictionary<ushort, ushort>> clientCallback )
        {
            SendMessage<Dictionary<ushort, ushort>>( userToken, null, clientCallback, ReadFaultDataListHandler, MessageReadFaultDataList( portNumber, virtualPort, priority ) );
        }

        private void ReadFaultDataListHandler( OnlineResponseMessage response, object userToken, Response<Dictionary<ushort, ushort>> clientCallback )
        {
            clientCallback.Invoke( InterpretReadFaultDataList( response, userToken ) );
        }


        /// <summary>
        /// InterpretBaseDpi checks the result and moves index past the reply header. Only its
        /// ResultInfo is used here; on failure the caller's token is returned with no data.
        /// </summary>
        private ResponseMessage<Dictionary<ushort, ushort>> InterpretReadFaultDataList( OnlineResponseMessage response,
            object userToken )
        {
            int index = 0;
            ResultInfo ri = this.InterpretBaseDpi<Dictionary<ushort, ushort>>( response, null, -1, ref index ).ResultInfo;
            if( !ri.IsSuccess )
            {
                return new ResponseMessage<Dictionary<ushort, ushort>>( userToken, ri );
            }

            // The count is read from its low byte only, yet it occupies two bytes, so index skips
            // both before the first element.
            byte numberOfElements = Convert.ToByte( response.ResponseData[index] );
            index += 2;
            Dictionary<UInt16, UInt16> responseData = new Dictionary<UInt16, UInt16>();
            // Keys run from 1 to the count, and each value is the next two bytes. With a count of
            // 3, keys 1, 2 and 3 take bytes index+2 to index+7 of the reply. A count of 0 gives an
            // empty dictionary.
            for( UInt16 i = 1; i <= numberOfElements; i++ )
            {
                // BitConverter uses the machine's byte order.
                UInt16 data = BitConverter.ToUInt16( response.ResponseData, index );
                responseData.Add( i, data );
                index += 2;
            }

            return new ResponseMessage<Dictionary<ushort, ushort>>( userToken, responseData, response.ReceiveTimeStamp );
        }

        private DpiMessage MessageReadFaultDataList( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            message.InstanceNumber = 0;
            message.AttributeNumber = 5;
            message.Priority = priority;

            return message;
        }
        #endregion

        #region FaultLog Num Of Rec Faults
        /// <summary>
        /// Reads attribute 6 of the fault queue as a 16-bit value.
        /// </summary>
        public ResponseMessage<ushort> ReadNumberOfRecordedFaults( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            OnlineResponseMessage response = this.SendSynchronous( MessageReadNumberOfRecordedFaults( portNumber, virtualPort, priority ) );
            return InterpretUInt16Read( response, null );
        }

        public void ReadNumberOfRecordedFaults( Byte portNumber, bool virtualPort, object userToken,
            MessagePriority priority, Response<ushort> clientCallback )
        {
            SendMessage<ushort>( userToken, null, clientCallback, ReadNumberOfRecordedFaultsHandler, MessageReadNumberOfRecordedFaults( portNumber, virtualPort, priority ) );
        }

        private void ReadNumberOfRecordedFaultsHandler( OnlineResponseMessage response, object userToken, Response<ushort> clientCallback )
        {
            clientCallback.Invoke( InterpretUInt16Read( response, userToken ) );
        }
        private DpiMessage MessageReadNumberOfRecordedFaults( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            message.InstanceNumber = 0;
            message.AttributeNumber = 6;
            message.Priority = priority;

            return message;
        }
        #endregion

        #region DpiParam Reference Of Faults
        /// <summary>
        /// Reads attribute 7 of the fault queue as a 16-bit value.
        /// </summary>
        public ResponseMessage<ushort> ReadFaultParameterReference( Byte portNumber, bool virtualPort,
            MessagePriority priority )
        {
            OnlineResponseMessage response = this.SendSynchronous( MessageReadFaultParameterReference( portNumber, virtualPort, priority ) );
            return InterpretUInt16Read( response, null );
        }

        public void ReadFaultParameterReference( Byte portNumber, bool virtualPort, object userToken,
           MessagePriority priority, Response<ushort> clientCallback )
        {
            SendMessage<ushort>( userToken, null, clientCallback, ReadFaultParameterReferenceHandler, MessageReadFaultParameterReference( portNumber, virtualPort, priority ) );
        }

        private void ReadFaultParameterReferenceHandler( OnlineResponseMessage response, object userToken, Response<ushort> clientCallback )
        {
            clientCallback.Invoke( InterpretUInt16Read( response, userToken ) );
        }

        private DpiMessage MessageReadFaultParameterReference( Byte portNumber, bool virtualPort, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            message.InstanceNumber = 0;
            message.AttributeNumber = 7;
            message.Priority = priority;

            return message;
        }
        #endregion

        /// <summary>
        /// Reads the full record of one fault entry. Without a translator token the record comes
        /// back with an empty FaultData list. isInternational takes no part in the request.
        /// </summary>
        public ResponseMessage<DpiFaultReadFullAllInfo> ReadFullAllInfo( byte portNumber, bool virtualPort, ushort instance, bool isInternational, MessagePriority priority )
        {
            OnlineResponseMessage response = this.SendSynchronous( MessageReadFullAllInfo( portNumber, virtualPort, instance, priority ) );
            return InterpretReadFullAllInfo( response, null );
        }

        /// <summary>
        /// translatorToken travels as SendMessage's second argument, and InterpretReadFullAllInfo
        /// reads it back from response.UserToken to know which parameter values follow the fixed
        /// part of the record.
        /// </summary>
        public void ReadFullAllInfo( byte portNumber, bool virtualPort, ushort instance, bool isInternational, object translatorToken, object userToken, MessagePriority priority, Response<DpiFaultReadFullAllInfo> clientCallback )
        {
            SendMessage<DpiFaultReadFullAllInfo>( userToken, translatorToken, clientCallback, ReadFullAllInfoHandler, MessageReadFullAllInfo( portNumber, virtualPort, instance, priority ) );
        }

        private void ReadFullAllInfoHandler( OnlineResponseMessage response, object userToken, Response<DpiFaultReadFullAllInfo> clientCallback )
        {
            clientCallback.Invoke( InterpretReadFullAllInfo( response, userToken ) );
        }

        /// <summary>
        /// After the header, the record starts with a fixed 32-byte block: a 2-byte code, a port
        /// byte, a device object instance byte, 16 bytes of text and the timestamp starting 20
        /// bytes in. Four-byte parameter values may follow this block.
        /// </summary>
        private ResponseMessage<DpiFaultReadFullAllInfo> InterpretReadFullAllInfo( OnlineResponseMessage response, object userToken )
        {
            int index = 0;

            ResultInfo ri = this.InterpretBaseDpi<DpiFaultReadFullAllInfo>( response, null, -1, ref index ).ResultInfo;
            if( !ri.IsSuccess )
            {
                return new ResponseMessage<DpiFaultReadFullAllInfo>( userToken, ri );
            }

            DpiFaultReadFullAllInfo responseData = new DpiFaultReadFullAllInfo();

            // The instance number comes from the request, because the reply body does not repeat
            // it.
            responseData.FaultInstance = ( response.OriginalMessage as DpiMessage ).InstanceNumber;
            responseData.FaultCode = BitConverter.ToUInt16( response.ResponseData, index );

            FaultSource faultSource = new FaultSource();
            // The source is split into two single bytes that follow the fault code.
            faultSource.PortNumber = Convert.ToByte( response.ResponseData[index + 2] );
            faultSource.DeviceObjectInstance = Convert.ToByte( response.ResponseData[index + 3] );
            responseData.FaultSource = faultSource;

            // The text is a fixed 16 bytes, decoded with a Western European encoding, so any
            // padding the drive sends is kept in the string.
            responseData.FaultText = ElnoVan.OtherEncoding.WestEurope.GetString( response.ResponseData, index + 4, 16 );
            responseData.FaultTimeStamp = DpiTime.InterpretTimeStamp( response.ResponseData, index + 20 );

            // Skips the rest of the fixed block, so index now points at the first parameter value.
            index += 32;

            // is there fault data to follow? The synchronous read sends no translator token, so
            // it reads no fault data.
            TranslatorToken translatorToken = response.UserToken as TranslatorToken;
            // SupportsOnlyFirstInstance marks a device that sends parameter values only with the
            // first entry. A missing token counts as false and leaves dataList null.
            bool onlyFirstInstance = translatorToken != null && translatorToken.SupportsOnlyFirstInstance;
            ElnoVan.ReadOnlyDictionary<ushort, DpiParameterDescriptor> dataList = translatorToken != null ? translatorToken.DataList : null;
            SortedList<ushort, DpiParameterData> responseDataList = new SortedList<ushort, DpiParameterData>();
            // For such a device, any entry above 1 returns the fixed fields with an empty
            // FaultData list, without reading past the fixed block.
            if( onlyFirstInstance && ( responseData.FaultInstance > 1 ) )
            {
                responseData.FaultData = new ElnoVan.ReadOnlySortedList<ushort, DpiParameterData>( responseDataList );
                return new ResponseMessage<DpiFaultReadFullAllInfo>( userToken, responseData, response.ReceiveTimeStamp );
            }
            if( !object.ReferenceEquals( dataList, null ) )
            {
                // Values are read in the order dataList enumerates. Each descriptor takes 4 bytes
                // whether or not Create returns data, so a null result drops that key but keeps
                // later values aligned. With three descriptors, bytes index+32 to index+43 are
                // read.
                foreach( KeyValuePair<UInt16, DpiParameterDescriptor> param in dataList )
                {
                    DpiParameterData data = DpiParameterData.Create( response.ResponseData, index, param.Value );
                    if( !object.ReferenceEquals( data, null ) )
                    {
                        responseDataList.Add( param.Key, data );
                    }
                    index += 4;
                }
            }

            // The collected values are wrapped read-only and keyed by descriptor key. If dataList
            // is null the list is empty.
            responseData.FaultData = new ElnoVan.ReadOnlySortedList<ushort, DpiParameterData>( responseDataList );
            return new ResponseMessage<DpiFaultReadFullAllInfo>( userToken, responseData, response.ReceiveTimeStamp );
        }

        /// <summary>
        /// Attribute 0 on a fault instance asks for all of that entry's attributes in one reply,
        /// which is the layout InterpretReadFullAllInfo expects.
        /// </summary>
        private DpiMessage MessageReadFullAllInfo( byte portNumber, bool virtualPort, ushort instance, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            message.InstanceNumber = instance;
            message.AttributeNumber = 0;
            message.Priority = priority;

            return message;
        }

        /// <summary>
        /// Reads the text attribute of one fault entry as a string, using the generic
        /// InterpretStringNRead decoder.
        /// </summary>
        public ResponseMessage<string> ReadIntnlFaultText( byte portNumber, bool virtualPort, ushort instance, MessagePriority priority )
        {
            OnlineResponseMessage response = this.SendSynchronous( MessageReadIntnlFaultText( portNumber, virtualPort, instance, priority ) );
            return InterpretStringNRead( response, null );
        }

        public void ReadIntnlFaultText( byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<string> clientCallback )
        {
            SendMessage<string>( userToken, null, clientCallback, ReadIntnlFaultTextHandler, MessageReadIntnlFaultText( portNumber, virtualPort, instance, priority ) );
        }

        private void ReadIntnlFaultTextHandler( OnlineResponseMessage response, object userToken, Response<string> clientCallback )
        {
            clientCallback.Invoke( InterpretStringNRead( response, userToken ) );
        }


        /// <summary>
        /// Attribute 2 here is read on the given fault instance. The same attribute number on
        /// instance 0 returns the queue's instance count instead.
        /// </summary>
        private DpiMessage MessageReadIntnlFaultText( byte portNumber, bool virtualPort, ushort instance, MessagePriority priority )
        {
            // Assemble message
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = DpiCommTranslator.MessagePath( portNumber, virtualPort );
            message.ClassNumber = 19;
            message.InstanceNumber = instance;
            message.AttributeNumber = 2;
            message.Priority = priority;

            return message;
        }

        /// <summary>
        /// The translator holds no fields, so a fresh instance is a complete copy.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiFaultsDpiTranslator();
        }
    }
    #endregion
}
