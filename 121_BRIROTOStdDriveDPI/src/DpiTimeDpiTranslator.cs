/*
 * Turns requests against a drive's Time object into DPI Get Attribute Single and Set Attribute
 * Single messages, and parses the replies into typed ResponseMessage results. Most operations come
 * as a blocking overload and a callback overload that share one private message builder. The
 * blocking path passes the built message to SendSynchronous and interprets the reply at once. The
 * callback path gives the message, a private handler and the caller's token to SendMessage, and
 * the handler later interprets the reply and invokes the client callback. Class-level attributes
 * address instance DpiTimer, while per-timer attributes address a caller-supplied timer instance.
 * Write results echo the written value, which travels on the response's UserToken.
 */
using System;
using System.Timers;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Time;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Master;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// Relies on the DpiCommTranslator base for transport (SendSynchronous, SendMessage),
    /// addressing (MessagePath) and reply parsing (InterpretBaseDpi, InterpretUInt16Read and the
    /// other Interpret helpers). It declares no fields, so every call builds a fresh DpiMessage and
    /// no state is shared between requests.
    /// </summary>
    class DpiTimeDpiTranslator : DpiCommTranslator , IDpiTimeTranslator
    {
        #region DPI Time Object "Device Specific Timer Info" Implementation

        #region ReadNumberOfInstances (Instance 0, Attribute 2)

        /// <summary>
        /// Blocks until the reply arrives. It passes a null token because the blocking path has no
        /// caller token to hand back.
        /// </summary>
        public ResponseMessage<UInt16> ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            // The builder runs before the send, so the message is fully addressed and prioritised
            // when SendSynchronous takes it.
            OnlineResponseMessage response = SendSynchronous(MessageReadNumberOfInstances(portNumber, virtualPort, priority));
            return InterpretUInt16Read(response, null);
        }

        /// <summary>
        /// Callback overload. SendMessage gets the caller's token, null as the echo value because
        /// reads have nothing to echo, the client callback, and the handler that will parse the
        /// reply.
        /// </summary>
        public void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, null, clientCallback, ReadNumberOfInstancesHandler,
                                MessageReadNumberOfInstances(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Runs when the reply arrives. It passes the caller's token into InterpretUInt16Read so
        /// the client can match the result to its request.
        /// </summary>
        private void ReadNumberOfInstancesHandler(OnlineResponseMessage response, object userToken, Response<UInt16> clientCallback)
        {
            clientCallback(InterpretUInt16Read(response, userToken));
        }

        /// <summary>
        /// Builds a read request. MessagePath encodes the port number and whether it is virtual. No
        /// ServiceData is set because a Get carries no payload.
        /// </summary>
        private DpiMessage MessageReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.NumberOfInstances;
            msg.Priority = priority;
            return msg;
        }

        #endregion

        #region ReadFirstDeviceSpecificTimer (Instance 0, Attribute 3)

        /// <summary>
        /// Same blocking read pattern as ReadNumberOfInstances, but it targets the
        /// FirstDeviceSpecificTimer attribute and decodes a UInt16 the same way.
        /// </summary>
        public ResponseMessage<UInt16> ReadFirstDeviceSpecificTimer(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadFirstDeviceSpecificTimer(portNumber, virtualPort, priority));
            return InterpretUInt16Read(response, null);
        }

        /// <summary>
        /// The reply is delivered through ReadFirstDeviceSpecificTimerHandler on the callback
        /// passed here.
        /// </summary>
        public void ReadFirstDeviceSpecificTimer(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
                                                 Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, null, clientCallback, ReadFirstDeviceSpecificTimerHandler,
                                MessageReadFirstDeviceSpecificTimer(portNumber, virtualPort, priority));
        }

        private void ReadFirstDeviceSpecificTimerHandler(OnlineResponseMessage response, object userToken, Response<UInt16> clientCallback)
        {
            clientCallback(InterpretUInt16Read(response, userToken));
        }

        /// <summary>
        /// Differs from MessageReadNumberOfInstances only in its attribute number.
        /// </summary>
        private DpiMessage MessageReadFirstDeviceSpecificTimer(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.FirstDeviceSpecificTimer;
            msg.Priority = priority;
            return msg;
        }

        #endregion

        #region WriteTimeCommandWrite (Instance 0, Attribute 4)

        /// <summary>
        /// Blocking write. UserToken is set on the reply only after the send returns, so that
        /// InterpretBasicWrite can return the written byte as ResponseData.
        /// </summary>
        public ResponseMessage<byte> WriteTimeCommandWrite(byte portNumber, bool virtualPort, byte data, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageWriteTimeCommandWrite(portNumber, virtualPort, data, priority));
            // Without this assignment, the result would carry no echo of what was written.
            response.UserToken = data;
            return InterpretBasicWrite<byte>(response, null);
        }

        public void WriteTimeCommandWrite(byte portNumber, bool virtualPort, byte data, object userToken, MessagePriority priority,
                                         Response<byte> clientCallback)
        {
            // The data argument is the echo value. The handlers in this class read it back from
            // response.UserToken, for example ExecuteTimeCommandHndlr.
            SendMessage<byte>(userToken, data, clientCallback, WriteTimeCommandWriteHandler,
                               MessageWriteTimeCommandWrite(portNumber, virtualPort, data, priority));
        }

        /// <summary>
        /// Interprets through the same InterpretBasicWrite as the blocking overload, so both paths
        /// report success and echo identically.
        /// </summary>
        private void WriteTimeCommandWriteHandler(OnlineResponseMessage response, object userToken, Response<byte> clientCallback)
        {
            clientCallback(InterpretBasicWrite<byte>(response, userToken));
        }

        /// <summary>
        /// Set request on the TimeCommandWrite attribute. The payload comes from BitConverter, so
        /// its length follows the overload the byte is widened to.
        /// </summary>
        private DpiMessage MessageWriteTimeCommandWrite(byte portNumber, bool virtualPort, byte data, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectSetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.TimeCommandWrite;
            msg.ServiceData = BitConverter.GetBytes(data); // since the SintL is this data's format; 2byte (short) vs. 1 byte(SINT) is specified in the ODVA
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// Sends the service code as a single-byte payload, built by MessageCommandWrite rather
        /// than MessageWriteTimeCommandWrite. ResponseData is set to the requested service whatever
        /// the outcome, so callers must check ResultInfo to learn whether it ran.
        /// </summary>
        public ResponseMessage<DpiTimeService> ExecuteTimeCommandWriteService(byte portNumber, bool virtualPort, DpiTimeService service, MessagePriority priority)
        {
            // The enum value is narrowed to one byte, so only its low eight bits are sent.
            byte[] data = { (byte)service };
            DpiMessage msg = MessageCommandWrite(portNumber, virtualPort, data);
            OnlineResponseMessage response = SendSynchronous(msg);
            return new ResponseMessage<DpiTimeService>(response) { ResponseData = service };
        }

        public void ExecuteTimeCommandWriteService(byte portNumber,
                                                   bool virtualPort,
                                                   DpiTimeService service,
                                                   object userToken,
                                                   MessagePriority priority,
                                                   Response<DpiTimeService> callback)
        {
            // Same one-byte payload as the blocking overload, so both overloads put identical
            // bytes on the wire.
            byte[] data = { (byte)service };
            DpiMessage msg = MessageCommandWrite(portNumber, virtualPort, data);

            // The service is passed as the echo value, and ExecuteTimeCommandHndlr recovers it
            // from response.UserToken.
            SendMessage<DpiTimeService>(userToken, service, callback, ExecuteTimeCommandHndlr, msg);
        }

        /// <summary>
        /// Wraps the raw reply and sets the client's token. It restores the requested service by
        /// casting response.UserToken, which therefore must hold a DpiTimeService when this handler
        /// runs.
        /// </summary>
        private void ExecuteTimeCommandHndlr(OnlineResponseMessage response, object clientToken, Response<DpiTimeService> callback)
        {
            ResponseMessage<DpiTimeService> newResponse = new ResponseMessage<DpiTimeService>(response);
            newResponse.UserToken = clientToken;
            newResponse.ResponseData = (DpiTimeService)response.UserToken;

            callback(newResponse);
        }
        /// <summary>
        /// Shared builder for the command-service writes. It sets no Priority, so the message keeps
        /// DpiMessage's default priority.
        /// </summary>
        private DpiMessage MessageCommandWrite(byte port, bool virtualPort, byte[] serviceData)
        {

            return new DpiMessage()
            {
                ServiceType = DpiService.DeviceSpecificObjectSetAttributeSingle,
                ServiceData = serviceData,
                Path = MessagePath(port, virtualPort),
                ClassNumber = InternalDeviceObjectClasses.Time,
                InstanceNumber = DpiTimeObjectInstances.DpiTimer,
                AttributeNumber = DpiTimeObjectAttributes.TimeCommandWrite
            };
        }

        #endregion

        #region ReadNumberOfSupportedTimeZones (Instance 0, Attribute 5)

        /// <summary>
        /// Reads the count of supported time zones as a UInt16, following the same build, send and
        /// interpret steps as the other scalar reads.
        /// </summary>
        public ResponseMessage<UInt16> ReadNumberOfSupportedTimeZones(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadNumberOfSupportedTimeZones(portNumber, virtualPort, priority));

            return InterpretUInt16Read(response, null);
        }

        /// <summary>
        /// Callback overload. The reply reaches ReadNumberOfSupportedTimeZonesHandler and then
        /// clientCallback.
        /// </summary>
        public void ReadNumberOfSupportedTimeZones(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, null, clientCallback, ReadNumberOfSupportedTimeZonesHandler,
                                MessageReadNumberOfSupportedTimeZones(portNumber, virtualPort, priority));
        }

        private void ReadNumberOfSupportedTimeZonesHandler(OnlineResponseMessage response, object userToken, Response<UInt16> clientCallback)
        {
            clientCallback(InterpretUInt16Read(response, userToken));
        }

        /// <summary>
        /// Differs from the other class-level reads only in the NumberOfSupportedTimeZones
        /// attribute.
        /// </summary>
        private DpiMessage MessageReadNumberOfSupportedTimeZones(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.NumberOfSupportedTimeZones;
            msg.Priority = priority;
            return msg;
        }
        #endregion
        #endregion

        #region Common Time Object Attributes
        #region ReadTimeZoneListIndexPointer (Instance 0, Attribute 6)
        /// <summary>
        /// Asks the device for one time zone list entry, with the index sent as request data. It
        /// has no priority parameter, so the message keeps the default priority. It is blocking
        /// only.
        /// </summary>
        public ResponseMessage<DpiTimeZone> ReadTimeZoneListIndex(byte portNumber, bool virtualPort, UInt16 indexNumber)
        {
            // Convert.ToByte throws OverflowException for indexes above 255, so only 0 to 255 can
            // be requested.
            byte byteIndexNumber = System.Convert.ToByte(indexNumber);

            // Two-byte index, low byte first and high byte zero. For example, index 3 is sent as
            // {0x03, 0x00}.
            byte[] sData = new byte[2]
            {
                byteIndexNumber, 0x00,
            };

            DpiMessage msg = MessageTimeZoneListIndex(portNumber, virtualPort, sData);
            var response = SendSynchronous(msg);
            return InterpretTimeZoneListIndexRead(response, null);
        }

        /// <summary>
        /// Expected reply layout after the header: a two-byte time zone ID, then a string that
        /// PullOutStringN decodes. Each failure returns early with only ResultInfo set, and any
        /// later step is skipped.
        /// </summary>
        private ResponseMessage<DpiTimeZone> InterpretTimeZoneListIndexRead(OnlineResponseMessage response, object userToken)
        {
            int startingIndex = 0;
            // Only two things from this call are used: the ResultInfo, and startingIndex, which it
            // updates to where the attribute data begins.
            ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, -1, ref startingIndex).ResultInfo;
            if (!resultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiTimeZone>(userToken, resultInfo);
            }

            // The ID needs two bytes past startingIndex. A shorter reply becomes a
            // ResponseTooSmall error instead of an exception from BitConverter.
            if (response.ResponseData.Length < 2 + startingIndex)
            {
                resultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header,
                    Resources.ResponseTooSmall_Message));
                return new ResponseMessage<DpiTimeZone>(userToken, resultInfo);
            }
            // BitConverter uses the host's byte order to read the ID.
            UInt16 timeZoneID = BitConverter.ToUInt16(response.ResponseData, startingIndex);
            startingIndex += 2;
            // PullOutStringN reads the name starting right after the ID and moves startingIndex by
            // reference. A failure result from it is passed back unchanged.
            ResponseMessage<string> stringResponse = PullOutStringN(response.ResponseData, ref startingIndex);
            if (!stringResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiTimeZone>(userToken, stringResponse.ResultInfo);
            }
            string timeZoneName = stringResponse.ResponseData;

            DpiTimeZone readData = new DpiTimeZone(timeZoneID, timeZoneName);

            // The receive timestamp of the reply is kept so callers can tell when the entry was
            // read.
            return new ResponseMessage<DpiTimeZone>(userToken, readData, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// A Get request that still carries ServiceData, because the list index has to go to the
        /// device along with the attribute.
        /// </summary>
        private DpiMessage MessageTimeZoneListIndex(byte portNumber, bool virtualPort, byte[] sData)
        {
            return new DpiMessage
            {
                ServiceData = sData,
                ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = InternalDeviceObjectClasses.Time,
                InstanceNumber = DpiTimeObjectInstances.DpiTimer,
                AttributeNumber = DpiTimeObjectAttributes.TimeZoneList
            };
        }
        #endregion

        #region ReadActiveTimeZoneID (Instance 0, Attribute 7)

        /// <summary>
        /// Reads the active time zone ID as a UInt16.
        /// </summary>
        public ResponseMessage<UInt16> ReadActiveTimeZoneID(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadActiveTimeZoneID(portNumber, virtualPort, priority));
            return InterpretUInt16Read(response, null);
        }

        /// <summary>
        /// Callback form of the active time zone ID read. It is handled by
        /// ReadActiveTimeZoneIDHandler.
        /// </summary>
        public void ReadActiveTimeZoneID(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
                                         Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, null, clientCallback, ReadActiveTimeZoneIDHandler,
                                MessageReadActiveTimeZoneID(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Writes the Active Time Zone ID.
        /// </summary>
        public ResponseMessage<UInt16> WriteActiveTimeZoneID(byte portNumber, bool virtualPort, UInt16 data, MessagePriority priority)
        {
            // UserToken is set after the send so InterpretBasicWrite echoes the written ID in
            // ResponseData.
            OnlineResponseMessage response = SendSynchronous(MessageWriteActiveTimeZoneID(portNumber, virtualPort, data, priority));
            response.UserToken = data;
            return InterpretBasicWrite<UInt16>(response, null);
        }

        /// <summary>
        /// Uses the base class's BasicWriteHandler rather than a local handler. The written ID is
        /// passed as the echo value.
        /// </summary>
        public void WriteActiveTimeZoneID(byte portNumber, bool virtualPort, UInt16 data, object userToken, MessagePriority priority,
                                         Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, data, clientCallback, BasicWriteHandler,
                                MessageWriteActiveTimeZoneID(portNumber, virtualPort, data, priority));
        }

        /// <summary>
        /// Interprets with the caller's token so the callback result carries it.
        /// </summary>
        private void ReadActiveTimeZoneIDHandler(OnlineResponseMessage response, object userToken, Response<UInt16> clientCallback)
        {
            clientCallback(InterpretUInt16Read(response, userToken));
        }

        /// <summary>
        /// Read and write builders address the same ActiveTimeZoneID attribute and differ only in
        /// service type and payload.
        /// </summary>
        private DpiMessage MessageReadActiveTimeZoneID(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.ActiveTimeZoneID;
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// The UInt16 ID is sent as two bytes in host byte order, matching how
        /// InterpretUInt16Read-style decoding reads it back.
        /// </summary>
        private DpiMessage MessageWriteActiveTimeZoneID(byte portNumber, bool virtualPort, UInt16 data, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectSetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.ActiveTimeZoneID;
            msg.ServiceData = BitConverter.GetBytes(data);
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region ReadActiveTimeZoneData (Instance 0, Attribute 8)

        /// <summary>
        /// Active and custom time zone data share one 16-byte layout, so both reads use
        /// InterpretReadTimeZoneData.
        /// </summary>
        public ResponseMessage<DpiTimeZoneData> ReadActiveTimeZoneData(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadActiveTimeZoneData(portNumber, virtualPort, priority));
            return InterpretReadTimeZoneData(response, null);
        }

        /// <summary>
        /// Callback overload. ReadActiveTimeZoneDataHandler decodes the reply with the same
        /// interpreter.
        /// </summary>
        public void ReadActiveTimeZoneData(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
                                               Response<DpiTimeZoneData> clientCallback)
        {
            SendMessage<DpiTimeZoneData>(userToken, null, clientCallback, ReadActiveTimeZoneDataHandler,
                                MessageReadActiveTimeZoneData(portNumber, virtualPort, priority));
        }

        private void ReadActiveTimeZoneDataHandler(OnlineResponseMessage response, object userToken, Response<DpiTimeZoneData> clientCallback)
        {
            clientCallback(InterpretReadTimeZoneData(response, userToken));
        }

        /// <summary>
        /// Layout after the header: the standard block at offsets 0 to 7 (a two-byte signed bias,
        /// then month, day of week, week, hour, minute and second), then the daylight block in the
        /// same shape at offsets 8 to 15. MessageWriteCustomTimeZoneData writes this same layout.
        /// </summary>
        private ResponseMessage<DpiTimeZoneData> InterpretReadTimeZoneData(OnlineResponseMessage response, object userToken)
        {
            int startingIndex = 0;
            ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, -1, ref startingIndex).ResultInfo;
            if (!resultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiTimeZoneData>(userToken, resultInfo);
            }

            // All 16 bytes must be present before any field is read. A short reply returns
            // ResponseTooSmall and nothing is decoded.
            if (response.ResponseData.Length < 16 + startingIndex)
            {
                resultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header,
                    Resources.ResponseTooSmall_Message));
                return new ResponseMessage<DpiTimeZoneData>(userToken, resultInfo);
            }
            
            // The bias is signed, so offsets on either side of the base time can be represented.
            Int16 standardBias=BitConverter.ToInt16(response.ResponseData, startingIndex);
            byte standardMonth=System.Convert.ToByte(response.ResponseData[startingIndex + 2]);
            byte standardDayOfWeek=System.Convert.ToByte(response.ResponseData[startingIndex + 3]);
            byte standardWeek=System.Convert.ToByte(response.ResponseData[startingIndex + 4]);
            byte standardHour=System.Convert.ToByte(response.ResponseData[startingIndex + 5]);
            byte standardMinute = System.Convert.ToByte(response.ResponseData[startingIndex + 6]);
            byte standardSecond = System.Convert.ToByte(response.ResponseData[startingIndex + 7]);
            // The daylight bias sits at offset 8, directly after the six standard one-byte fields.
            Int16 daylightBias = BitConverter.ToInt16(response.ResponseData, startingIndex + 8);
            byte daylightMonth = System.Convert.ToByte(response.ResponseData[startingIndex + 10]);
            byte daylightDayOfWeek = System.Convert.ToByte(response.ResponseData[startingIndex + 11]);
            byte daylightWeek = System.Convert.ToByte(response.ResponseData[startingIndex + 12]);
            byte daylightHour = System.Convert.ToByte(response.ResponseData[startingIndex + 13]);
            byte daylightMinute = System.Convert.ToByte(response.ResponseData[startingIndex + 14]);
            byte daylightSecond = System.Convert.ToByte(response.ResponseData[startingIndex + 15]);

            // The fourteen decoded fields are passed positionally, so their order must match the
            // DpiTimeZoneData constructor.
            DpiTimeZoneData readData = new DpiTimeZoneData(standardBias, 
                                            standardMonth, 
                                            standardDayOfWeek, 
                                            standardWeek, 
                                            standardHour,
                                            standardMinute,
                                            standardSecond,
                                            daylightBias,
                                            daylightMonth,
                                            daylightDayOfWeek,
                                            daylightWeek,
                                            daylightHour,
                                            daylightMinute,
                                            daylightSecond);
               

            return new ResponseMessage<DpiTimeZoneData>(userToken, readData, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Get request for the ActiveTimeZoneData attribute.
        /// </summary>
        private DpiMessage MessageReadActiveTimeZoneData(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.ActiveTimeZoneData;
            msg.Priority = priority;
            return msg;
        }

        #endregion

        #region ReadCustomTimeZoneData (Instance 0, Attribute 9)

        /// <summary>
        /// Reads the custom time zone data, which is decoded exactly like the active one.
        /// </summary>
        public ResponseMessage<DpiTimeZoneData> ReadCustomTimeZoneData(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadCustomTimeZoneData(portNumber, virtualPort, priority));
            return InterpretReadTimeZoneData(response, null);
        }

        /// <summary>
        /// Callback overload. It is handled by ReadCustomTimeZoneDataHandler.
        /// </summary>
        public void ReadCustomTimeZoneData(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
                                         Response<DpiTimeZoneData> clientCallback)
        {
            SendMessage<DpiTimeZoneData>(userToken, null, clientCallback, ReadCustomTimeZoneDataHandler,
                                MessageReadCustomTimeZoneData(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Blocking write of the custom time zone. The data is attached to the reply after the send
        /// so InterpretWriteTimeZoneData can echo it.
        /// </summary>
        public ResponseMessage<DpiTimeZoneData> WriteCustomTimeZoneData(byte portNumber, bool virtualPort, DpiTimeZoneData data, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageWriteCustomTimeZoneData(portNumber, virtualPort, data, priority));
            response.UserToken = data;
            return InterpretWriteTimeZoneData(response, null);
        }

        /// <summary>
        /// Passes the data as the echo value, and WriteCustomTimeZoneDataHandler later finds it on
        /// response.UserToken.
        /// </summary>
        public void WriteCustomTimeZoneData(byte portNumber, bool virtualPort, DpiTimeZoneData data, object userToken, MessagePriority priority,
                                               Response<DpiTimeZoneData> clientCallback)
        {
            SendMessage<DpiTimeZoneData>(userToken, data, clientCallback, WriteCustomTimeZoneDataHandler,
                                MessageWriteCustomTimeZoneData(portNumber, virtualPort, data, priority));
        }

        private void ReadCustomTimeZoneDataHandler(OnlineResponseMessage response, object userToken, Response<DpiTimeZoneData> clientCallback)
        {
            clientCallback(InterpretReadTimeZoneData(response, userToken));
        }
        /// <summary>
        /// Interprets write replies for both paths the same way.
        /// </summary>
        private void WriteCustomTimeZoneDataHandler(OnlineResponseMessage response, object userToken, Response<DpiTimeZoneData> clientCallback)
        {
            clientCallback(InterpretWriteTimeZoneData(response, userToken));
        }

        /// <summary>
        /// Takes the status from InterpretBaseDpi and then overwrites ResponseData with the value
        /// that was written. response.UserToken must therefore hold the DpiTimeZoneData that was
        /// sent.
        /// </summary>
        private ResponseMessage<DpiTimeZoneData> InterpretWriteTimeZoneData(OnlineResponseMessage response, object userToken)
        {
            var startingIndex = 0;
            ResponseMessage<DpiTimeZoneData> basicResponse = InterpretBaseDpi<DpiTimeZoneData>(response, userToken, 0, ref startingIndex);
            basicResponse.ResponseData = (DpiTimeZoneData)response.UserToken;

            return basicResponse;
        }

        /// <summary>
        /// Read builder for the CustomTimeZoneData attribute.
        /// </summary>
        private DpiMessage MessageReadCustomTimeZoneData(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.CustomTimeZoneData;
            msg.Priority = priority;
            return msg;
        }
        /// <summary>
        /// Packs the time zone data into the same 16-byte layout that InterpretReadTimeZoneData
        /// decodes. The standard block goes at bytes 0 to 7 and the daylight block at bytes 8 to
        /// 15.
        /// </summary>
        private DpiMessage MessageWriteCustomTimeZoneData(byte portNumber, bool virtualPort, DpiTimeZoneData data, MessagePriority priority)
        {
            byte[] serviceData = new byte[16];
            byte[] tempBytes=new byte[2];

            // Only the first two converted bytes are copied, matching the two-byte bias slot. The
            // array allocated above is replaced by this assignment.
            tempBytes = BitConverter.GetBytes(data.StandardBias);
            serviceData[0] = tempBytes[0];
            serviceData[1] = tempBytes[1];
            serviceData[2] = data.StandardMonth;
            serviceData[3] = data.StandardDayOfWeek;
            serviceData[4] = data.StandardWeek;
            serviceData[5] = data.StandardHour;
            serviceData[6] = data.StandardMinute;
            serviceData[7] = data.StandardSecond;

            byte[] httempBytes = new byte[2];

            httempBytes = BitConverter.GetBytes(data.DaylightBias);
            // Array.Copy places the daylight bias at offsets 8 and 9, which has the same effect as
            // the two indexed assignments used for the standard bias.
            Array.Copy(httempBytes, 0, serviceData, 8, 2);
            serviceData[10] = data.DaylightMonth;
            serviceData[11] = data.DaylightDayOfWeek;
            serviceData[12] = data.DaylightWeek;
            serviceData[13] = data.DaylightHour;
            serviceData[14] = data.DaylightMinute;
            serviceData[15] = data.DaylightSecond;

            // A Set on the same attribute that MessageReadCustomTimeZoneData reads.
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectSetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.CustomTimeZoneData;
            msg.ServiceData = serviceData;
            msg.Priority = priority;
            return msg;
        }
        #endregion
        #region ReadActiveTimeZoneListIndex (Instance 0, Attribute 10)

        /// <summary>
        /// Reads the active time zone list index as a UInt16.
        /// </summary>
        public ResponseMessage<UInt16> ReadActiveTimeZoneListIndex(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadActiveTimeZoneListIndex(portNumber, virtualPort, priority));
            return InterpretUInt16Read(response, null);
        }

        /// <summary>
        /// Callback overload. It is handled by ReadActiveTimeZoneListIndexHandler.
        /// </summary>
        public void ReadActiveTimeZoneListIndex(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
                                         Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, null, clientCallback, ReadActiveTimeZoneListIndexHandler,
                                MessageReadActiveTimeZoneListIndex(portNumber, virtualPort, priority));
        }

        private void ReadActiveTimeZoneListIndexHandler(OnlineResponseMessage response, object userToken, Response<UInt16> clientCallback)
        {
            clientCallback(InterpretUInt16Read(response, userToken));
        }

        /// <summary>
        /// Get request for the ActiveTimeZoneListIndex attribute.
        /// </summary>
        private DpiMessage MessageReadActiveTimeZoneListIndex(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = DpiTimeObjectInstances.DpiTimer;
            msg.AttributeNumber = DpiTimeObjectAttributes.ActiveTimeZoneListIndex;
            msg.Priority = priority;
            return msg;
        }

        #endregion
        #endregion

        #region Device Specific Timer

        #region ReadTimerText (Instance !0, Attribute 1)

        /// <summary>
        /// Reads a timer's text. The 16 passed to InterpretStringRead is the text length the reply
        /// is decoded with.
        /// </summary>
        public ResponseMessage<string> ReadTimerText(byte portNumber, bool virtualPort, UInt16 instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadTimerText(portNumber, virtualPort, instance, priority));
            return InterpretStringRead(response, 16, null);
        }

        /// <summary>
        /// Callback overload. The handler decodes with the same length of 16.
        /// </summary>
        public void ReadTimerText(byte portNumber, bool virtualPort, UInt16 instance, object userToken, MessagePriority priority,
                                   Response<string> clientCallback)
        {
            SendMessage<string>(userToken, null, clientCallback, ReadTimerTextHandler,
                MessageReadTimerText(portNumber, virtualPort, instance, priority));
        }

        private void ReadTimerTextHandler(OnlineResponseMessage response, object userToken, Response<string> clientCallback)
        {
            clientCallback(InterpretStringRead(response, 16, userToken));
        }

        /// <summary>
        /// Per-timer attributes address the caller's timer instance instead of DpiTimer.
        /// </summary>
        private DpiMessage MessageReadTimerText(byte portNumber, bool virtualPort, UInt16 instance, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = DpiTimeDeviceSpecificTimerAttributes.TimerText;
            msg.Priority = priority;
            return msg;
        }

        #endregion

        #region ReadTimerValue (Instance !0, Attribute 2)

        /// <summary>
        /// Callback-only read. The caller's token is required by the interpreter to choose how the
        /// bytes are decoded.
        /// </summary>
        public void ReadTimerValue(byte portNumber, bool virtualPort, UInt16 timerInstance, object userToken, MessagePriority priority,
            Response<DpiTimerValueData> callback)
        {
            SendMessage<DpiTimerValueData>(userToken, null, callback, ReadTimerValueHandler, MessageTimerValue(portNumber, virtualPort,
                timerInstance, priority));
        }

        private void ReadTimerValueHandler(OnlineResponseMessage response, object clientToken, Response<DpiTimerValueData> callback)
        {
            callback(InterpretTimerValueDataRead(response, clientToken));
        }

        /// <summary>
        /// Chooses a decoding by timer type. The type is not taken from the reply but from the
        /// caller's token, so the same bytes decode differently for each type.
        /// </summary>
        private ResponseMessage<DpiTimerValueData> InterpretTimerValueDataRead(OnlineResponseMessage response, object userToken)
        {
            var startingIndex = 0;
            ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, -1, ref startingIndex).ResultInfo;
            if (!resultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiTimerValueData>(userToken, resultInfo);
            }

            // The check is for four bytes past the header before any timer type is considered.
            if (response.ResponseData.Length < 4 + startingIndex)
            {

                resultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header,
                    Resources.ResponseTooSmall_Message));
                return new ResponseMessage<DpiTimerValueData>(userToken, resultInfo);
            }

            // The token must be a ValueUserToken whose TimerValue.Owner is set. Any other token
            // makes the as-cast yield null, and this line then throws NullReferenceException.
            var timerType = ((userToken as ValueUserToken).TimerValue.Owner.TimerType);
            var timerDescriptor = ((userToken as ValueUserToken).TimerValue.Owner.TimerDescriptor);

            // Fallback result. Any timer type not handled below returns Unknown with all fields
            // zero, alongside the reply's ResultInfo.
            DpiTimerValueData timerValue=new DpiTimerValueData(DpiTimerType.Unknown,0,0,0,0,0,0,0);

            switch (timerType)
            {
                // Real-time clock layout: bytes 0 and 1 hold milliseconds, followed by one byte
                // each for second, minute, hour, day, month and a year offset.
                case DpiTimerType.RealTimeClock: //RTC
                    Int16 millisecond = BitConverter.ToInt16(response.ResponseData, startingIndex);
                    byte second = System.Convert.ToByte(response.ResponseData[startingIndex + 2]);
                    byte minute = System.Convert.ToByte(response.ResponseData[startingIndex + 3]);
                    byte hour = System.Convert.ToByte(response.ResponseData[startingIndex + 4]);
                    byte day = System.Convert.ToByte(response.ResponseData[startingIndex + 5]);
                    byte month = System.Convert.ToByte(response.ResponseData[startingIndex + 6]);
                    var tempYear = (int)System.Convert.ToByte(response.ResponseData[startingIndex + 7]);
                    // The year is stored as an offset from 1972. For example, a stored 52 gives
                    // 2024, and one byte can reach years up to 2227.
                    var year = tempYear + 1972;

                    timerValue = new DpiTimerValueData(DpiTimerType.RealTimeClock, millisecond,second,minute, hour,
                                                                                     day, month, year);    
                    break;

                // Elapsed time is an eight-byte count of milliseconds. For example, 3,723,456
                // gives 3,723 seconds and 456 milliseconds, which splits into hour 1, minute 2,
                // second 3.
                case DpiTimerType.ElapsedTime: //DCT
                     Int64 totalTimes = BitConverter.ToInt64(response.ResponseData, startingIndex);
                     var totalSeconds = (int)(totalTimes/1000);
                     var temporarySecond = (int)(totalTimes %1000);

                     var second1= totalSeconds % 60;
                     var minute1 = (totalSeconds / 60) % 60;
                     // Hours are not wrapped into days. For example, 90,000,000 ms gives hour 25,
                     // and the day, month and year fields stay zero.
                     var hour1 = totalSeconds / 60 / 60;
                     int day1 = 0;
                     int month1 = 0;
                     int year1 = 0;

                     timerValue = new DpiTimerValueData(DpiTimerType.ElapsedTime,temporarySecond, second1, minute1, hour1, day1, month1,
                              year1);    
                    break;

                // System time reads two four-byte values. The value at offset 4 is a count of
                // seconds since 1970-01-01, and the value at offset 0 is scaled by 0.000001 and
                // truncated into the milliseconds field.
                case DpiTimerType.SystemTime: //STC
                uint microSeconds = BitConverter.ToUInt32(response.ResponseData, startingIndex);
                uint seconds = BitConverter.ToUInt32(response.ResponseData, startingIndex + 4);
                var temporaryMilliSeconds = (int)(microSeconds * 0.000001);
                var seconds1 = (int)(seconds % 60);
                // Minutes and hours are peeled off the seconds count. For example, 90,061 seconds
                // gives second 1, minute 1 and hour 25 before the date roll-over below.
                var minute2 = System.Convert.ToInt32((seconds - seconds1) / 60) % 60;
                var hour2 = System.Convert.ToInt32((seconds - minute2*60) / 60 / 60);
                var time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                DateTime newTime = new DateTime();

                var tempTimeSpan = new TimeSpan(0,hour2,minute2,seconds1,temporaryMilliSeconds);
                // Adding the span to the 1970 epoch turns whole days into a date. Continuing the
                // example, 25:01:01 becomes 1970-01-02 01:01:01, so the stored hour becomes 1 and
                // the day becomes 2.
                newTime = time + tempTimeSpan;
                hour2 = newTime.Hour;
                var day2 = newTime.Day;
                var month2 = newTime.Month;
                var year2 = newTime.Year;

                timerValue = new DpiTimerValueData(DpiTimerType.SystemTime, temporaryMilliSeconds, seconds1, minute2, hour2, day2, month2,
                    year2);    
                
                break;

            }           

            // Uses the reply's own ResultInfo, which had already passed the success check above.
            return new ResponseMessage<DpiTimerValueData>(userToken, response.ResultInfo, timerValue, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Encodes the value into an eight-byte payload whose layout is picked by the type
        /// argument, not by anything on valueData. The message is then sent as a Set on the
        /// TimerValue attribute.
        /// </summary>
        public void WriteTimerValue(byte portNumber, bool virtualPort, UInt16 timerInstance, DpiTimerValueData valueData, DpiTimerType type,
                                     object userToken, MessagePriority priority,
                                     Response<DpiTimerValueData> callback)
        {
            byte[] serviceData = new byte[8] { 0,0,0,0,0,0,0,0 };

            switch (type)
            {
                case DpiTimerType.SystemTime :                    

                // The DateTime constructor throws ArgumentOutOfRangeException when any field of
                // valueData is out of range, for example month 13. In that case nothing is sent.
                var tempDateTime = new DateTime(valueData.Year, valueData.Month, valueData.Day, valueData.Hour, valueData.Minute, valueData.Second,
                                                valueData.Millisecond);

                DateTime time = new DateTime(1970,1,1);
                // The span since the 1970 epoch becomes the seconds count. The UInt32 casts below
                // drop the fractional part of TotalSeconds.
                TimeSpan tempTime = tempDateTime - time;
                
                serviceData[0] = 0;
                serviceData[1] = 0;
                serviceData[2] = 0;
                serviceData[3] = 0;
                // The seconds go out low byte first. For example, 1970-01-02 is 86,400 seconds
                // (0x00015180), sent as 0x80, 0x51, 0x01, 0x00 in bytes 4 to 7.
                serviceData[4] = (byte)(0xFF & (UInt32)(tempTime.TotalSeconds));
                serviceData[5] = (byte)((0xFF00 & (UInt32)(tempTime.TotalSeconds))>>8);
                serviceData[6] = (byte)((0xFF0000 & (UInt32)(tempTime.TotalSeconds))>>16);
                serviceData[7] = (byte)((0xFF000000 & (UInt32)(tempTime.TotalSeconds))>>24);
                break;

                case DpiTimerType.RealTimeClock :
                    var milliSecond = new byte[2];
                    // Only the first two converted bytes are used, matching the two-byte
                    // milliseconds slot that InterpretTimerValueDataRead reads.
                    milliSecond = BitConverter.GetBytes(valueData.Millisecond);
                    serviceData[0] = milliSecond[0];
                    serviceData[1] = milliSecond[1];
                    serviceData[2] = (byte)valueData.Second;
                    serviceData[3] = (byte)valueData.Minute;
                    serviceData[4] = (byte)valueData.Hour;
                    serviceData[5] = (byte)valueData.Day;
                    serviceData[6] = (byte)valueData.Month;
                    // This is the inverse of the +1972 applied on read. For example, 2024 is
                    // stored as 52.
                    serviceData[7] = (byte)(valueData.Year - 1972);
                break;

                case DpiTimerType.ElapsedTime:

                break;

            }

            // Reuses the read builder so the path, class, instance, attribute and priority match
            // the read exactly, then switches the service to Set.
            DpiMessage msg = MessageTimerValue(portNumber, virtualPort, timerInstance, priority);
            msg.ServiceType = DpiService.DeviceSpecificObjectSetAttributeSingle;

            msg.ServiceData = serviceData;
            
            // The result echoes valueData through BasicWriteHandler, and the reply carries no
            // decoded timer value.
            SendMessage<DpiTimerValueData>(userToken, valueData, callback, BasicWriteHandler, msg);
        }

        /// <summary>
        /// Shared by the timer value read and write. The builder itself always produces a Get.
        /// </summary>
        private DpiMessage MessageTimerValue(byte port, bool virtualPort, UInt16 timerInstance, MessagePriority priority)
        {

            return new DpiMessage()
            {
                ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle,
                Path = MessagePath(port, virtualPort),
                ClassNumber = InternalDeviceObjectClasses.Time,
                InstanceNumber = timerInstance,
                AttributeNumber = DpiTimeDeviceSpecificTimerAttributes.TimerValue,
                Priority = priority
            };
        }

        #endregion

        #region ReadTimerDescriptorBits (Instance !0, Attribute 3)

        /// <summary>
        /// Callback-only read of the timer descriptor bits.
        /// </summary>
        public void ReadTimerDescriptorBits(byte portNumber, bool virtualPort, UInt16 timerInstance, object userToken, MessagePriority priority,
            Response<DpiTimerDescriptorOptions> callback)
        {
            SendMessage<DpiTimerDescriptorOptions>(userToken, null, callback,
                ReadTimerDescriptorBitsHandler, MessageTimerDescriptorBits(portNumber, virtualPort, timerInstance, priority));
        }

        private void
            ReadTimerDescriptorBitsHandler(OnlineResponseMessage response, object clientToken,
            Response<DpiTimerDescriptorOptions> callback)
        {
            callback(InterpretTimerDescriptorBitsRead(response, clientToken));
        }

        /// <summary>
        /// Get request on the TimerDescriptorOptions attribute of the given timer instance.
        /// </summary>
        private DpiMessage MessageTimerDescriptorBits(byte port, bool virtualPort, UInt16 timerInstance, MessagePriority priority)
        {

            return new DpiMessage()
            {
                ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle,
                Path = MessagePath(port, virtualPort),
                ClassNumber = InternalDeviceObjectClasses.Time,
                InstanceNumber = timerInstance,
                AttributeNumber = DpiTimeDeviceSpecificTimerAttributes.TimerDescriptorOptions,
                Priority = priority
            };
        }

        /// <summary>
        /// The descriptor bits are a UInt16 reinterpreted as DpiTimerDescriptorOptions. The result
        /// info and timestamp are kept from the base read.
        /// </summary>
        private ResponseMessage<DpiTimerDescriptorOptions> InterpretTimerDescriptorBitsRead(OnlineResponseMessage response, object userToken)
        {
            ResponseMessage<UInt16> baseResponse = InterpretUInt16Read(response, userToken);
            return new ResponseMessage<DpiTimerDescriptorOptions>(userToken, baseResponse.ResultInfo, (DpiTimerDescriptorOptions)baseResponse.ResponseData, baseResponse.ReceiveTimeStamp);
        }

        #endregion
        #region ReadInternationalTimerText (Instance !0, Attribute 5)

        /// <summary>
        /// InterpretStringNRead is used instead of the fixed-length read, so the reply's own string
        /// encoding determines the length.
        /// </summary>
        public ResponseMessage<string> ReadInternationalTimerText(byte portNumber, bool virtualPort, UInt16 instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadInternationalTimerText(portNumber, virtualPort, instance, priority));
            return InterpretStringNRead(response, null);
        }

        /// <summary>
        /// Callback overload. It is handled by ReadInternationalTimerTextHandler.
        /// </summary>
        public void ReadInternationalTimerText(byte portNumber, bool virtualPort, UInt16 instance, object userToken, MessagePriority priority,
                                   Response<string> clientCallback)
        {
            SendMessage<string>(userToken, null, clientCallback, ReadInternationalTimerTextHandler,
                MessageReadInternationalTimerText(portNumber, virtualPort, instance, priority));
        }

        private void ReadInternationalTimerTextHandler(OnlineResponseMessage response, object userToken, Response<string> clientCallback)
        {
            clientCallback(InterpretStringNRead(response, userToken));
        }

        /// <summary>
        /// Get request on the InternationalTimerText attribute of the given timer instance.
        /// </summary>
        private DpiMessage MessageReadInternationalTimerText(byte portNumber, bool virtualPort, UInt16 instance, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = InternalDeviceObjectClasses.Time;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = DpiTimeDeviceSpecificTimerAttributes.InternationalTimerText;
            msg.Priority = priority;
            return msg;
        }

        #endregion

        #region ReadClockStatusBits (Instance !0, Attribute 6)

        /// <summary>
        /// Callback-only read of the clock status bits.
        /// </summary>
        public void ReadClockStatusBits(byte portNumber, bool virtualPort, UInt16 timerInstance, object userToken, MessagePriority priority,
            Response<DpiClockStatusOptions> callback)
        {
            SendMessage<DpiClockStatusOptions>(userToken, null, callback,
                ReadClockStatusBitsHandler, MessageClockStatusBits(portNumber, virtualPort, timerInstance, priority));
        }

        private void
            ReadClockStatusBitsHandler(OnlineResponseMessage response, object clientToken,
            Response<DpiClockStatusOptions> callback)
        {
            callback(InterpretClockStatusBitsRead(response, clientToken));
        }

        /// <summary>
        /// Get request on the ClockStatusBit attribute of the given timer instance.
        /// </summary>
        private DpiMessage MessageClockStatusBits(byte portNumber, bool virtualPort, UInt16 timerInstance, MessagePriority priority)
        {

            return new DpiMessage()
            {
                ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = InternalDeviceObjectClasses.Time,
                InstanceNumber = timerInstance,
                AttributeNumber = DpiTimeDeviceSpecificTimerAttributes.ClockStatusBit,
                Priority = priority
            };
        }
        /// <summary>
        /// The status is a 32-bit read cast to DpiClockStatusOptions, which is wider than the
        /// 16-bit descriptor bits.
        /// </summary>
        private ResponseMessage<DpiClockStatusOptions> InterpretClockStatusBitsRead(OnlineResponseMessage response, object userToken)
        {
            ResponseMessage<UInt32> baseResponse = InterpretUInt32Read(response, userToken);

            return new ResponseMessage<DpiClockStatusOptions>(userToken, baseResponse.ResultInfo, (DpiClockStatusOptions)baseResponse.ResponseData, baseResponse.ReceiveTimeStamp);

        }
        #endregion

        #region ReadClockOptionsBits (Instance !0, Attribute 9)

        /// <summary>
        /// Callback-only read of the clock options bits.
        /// </summary>
        public void ReadClockOptionsBits(byte portNumber, bool virtualPort, UInt16 timerInstance, object userToken, MessagePriority priority,
            Response<DpiClockOptions> callback)
        {
            SendMessage<DpiClockOptions>(userToken, null, callback,
                ReadClockOptionsBitsHandler, MessageClockOptionsBits(portNumber, virtualPort, timerInstance, priority));
        }

        private void
            ReadClockOptionsBitsHandler(OnlineResponseMessage response, object clientToken,
            Response<DpiClockOptions> callback)
        {
            callback(InterpretClockOptionsBitsRead(response, clientToken));
        }

        /// <summary>
        /// Get request on the ClockOptionsBit attribute of the given timer instance.
        /// </summary>
        private DpiMessage MessageClockOptionsBits(byte portNumber, bool virtualPort, UInt16 timerInstance, MessagePriority priority)
        {

            return new DpiMessage()
            {
                ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = InternalDeviceObjectClasses.Time,
                InstanceNumber = timerInstance,
                AttributeNumber = DpiTimeDeviceSpecificTimerAttributes.ClockOptionsBit,
                Priority = priority
            };
        }
        /// <summary>
        /// A 32-bit read cast to DpiClockOptions, with status and timestamp carried over from the
        /// base read.
        /// </summary>
        private ResponseMessage<DpiClockOptions> InterpretClockOptionsBitsRead(OnlineResponseMessage response, object userToken)
        {
            ResponseMessage<UInt32> baseResponse = InterpretUInt32Read(response, userToken);
            return new ResponseMessage<DpiClockOptions>(userToken, baseResponse.ResultInfo,
                                                        (DpiClockOptions)baseResponse.ResponseData,
                                                        baseResponse.ReceiveTimeStamp);

        }
        #endregion

        #region ReadClockOptionsEnableBits (Instance !0, Attribute 10)
        /// <summary>
        /// Callback-only read of the clock options enable bits.
        /// </summary>
        public void ReadClockOptionsEnableBits(byte portNumber, bool virtualPort, UInt16 timerInstance, object userToken, MessagePriority priority,
            Response<DpiClockOptionsEnableOptions> callback)
        {
            SendMessage<DpiClockOptionsEnableOptions>(userToken, null, callback,
                ReadClockOptionsEnableBitsHandler, MessageClockOptionsEnableBits(portNumber, virtualPort, timerInstance, priority));
        }

        private void
            ReadClockOptionsEnableBitsHandler(OnlineResponseMessage response, object clientToken,
            Response<DpiClockOptionsEnableOptions> callback)
        {
            callback(InterpretClockOptionsEnableBitsRead(response, clientToken));
        }

        public void WriteClockOptionsEnableBits(byte portNumber, bool virtualPort, UInt16 timerInstance, DpiClockOptionsEnableOptions enableOptions,
                                                object userToken, MessagePriority priority,
            Response<DpiClockOptionsEnableOptions> callback)
        {
            // This set is not supported
        }

        /// <summary>
        /// Get request on the ClockOptionsEnableBit attribute of the given timer instance.
        /// </summary>
        private DpiMessage MessageClockOptionsEnableBits(byte portNumber, bool virtualPort, UInt16 timerInstance, MessagePriority priority)
        {

            return new DpiMessage()
            {
                ServiceType = DpiService.DeviceSpecificObjectGetAttributeSingle,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = InternalDeviceObjectClasses.Time,
                InstanceNumber = timerInstance,
                AttributeNumber = DpiTimeDeviceSpecificTimerAttributes.ClockOptionsEnableBit,
                Priority = priority
            };
        }

        /// <summary>
        /// A 32-bit read cast to DpiClockOptionsEnableOptions, built the same way as the other
        /// option reads.
        /// </summary>
        private ResponseMessage<DpiClockOptionsEnableOptions> InterpretClockOptionsEnableBitsRead(OnlineResponseMessage response, object userToken)
        {
            ResponseMessage<UInt32> baseResponse = InterpretUInt32Read(response, userToken);
            return new ResponseMessage<DpiClockOptionsEnableOptions>(userToken, baseResponse.ResultInfo, (DpiClockOptionsEnableOptions)baseResponse.ResponseData, baseResponse.ReceiveTimeStamp);

        }
        #endregion
        #endregion
        #region Translator Implementation

        /// <summary>
        /// Returns a new, empty translator. The class holds no fields, so a fresh instance carries
        /// nothing that needs copying.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiTimeDpiTranslator();
        }

        #endregion

    }
}
