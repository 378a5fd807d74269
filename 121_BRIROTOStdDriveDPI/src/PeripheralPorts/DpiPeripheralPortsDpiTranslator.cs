/*
 * Turns reads and writes of class 0x02 attributes on port 0 into DpiMessage requests, and decodes
 * the reply bytes into typed results. Each attribute has the same chain of members. A Message…
 * builder fills the service type, path, class, instance, attribute, and any payload or priority. A
 * public method then either sends the request with SendSynchronous and interprets the reply at
 * once with a null user token, or passes it to SendMessage together with a private handler. That
 * handler interprets the reply and invokes the client callback. Each Interpret… method lets the
 * base helpers check the reply first, then reads fields from the offset those helpers return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    /// <summary>
    /// Inherits SendSynchronous, SendMessage, MessagePath, InterpretBaseDpi and the typed read and
    /// write interpreters from DpiCommTranslator. This class only chooses attribute numbers and
    /// byte layouts, and it keeps no per-call state beyond the constant below.
    /// </summary>
    internal class DpiPeripheralPortsDpiTranslator : DpiCommTranslator, IDpiPeripheralPortsTranslator
    {
        // The peripheral port objects are read from the host of the drive assembly, port 0.
        private const byte Assembly = 0;

        // ReadAvailablePeripheralPorts
        public ResponseMessage<PortBitFlags> ReadAvailablePeripheralPorts()
        {
            // The request for attribute 0x03 goes out with the DpiMessage default priority,
            // because this builder sets none.
            var response = SendSynchronous(MessageReadAvailablePeripheralPorts());

            // The synchronous path has no caller token, so null is passed through to the
            // interpreter and ends up in the result.
            return InterpretReadAvailablePeripheralPorts(response, null);
        }

        /// <summary>
        /// Shared shape with InterpretReadAvailablePorts: one 16-bit word is cast to PortBitFlags.
        /// </summary>
        private ResponseMessage<PortBitFlags> InterpretReadAvailablePeripheralPorts(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Passes 2 as the expected data length because the value is a single UInt16.
            // InterpretBaseDpi decides success and sets offset to the first data byte.
            var result = InterpretBaseDpi<PortBitFlags>(response, userToken, 2, ref offset);

            // Data is decoded only on success, so a failed reply returns whatever ResponseData
            // InterpretBaseDpi left in place.
            if (result.ResultInfo.IsSuccess)
            {
                // BitConverter reads in machine byte order, little-endian on common platforms. For
                // example, the bytes 05 00 give the flag value 5.
                result.ResponseData = (PortBitFlags)BitConverter.ToUInt16(response.ResponseData, offset);
            }

            return result;
        }

        /// <summary>
        /// Assembly-level request: instance 0, attribute 0x03, read service, no payload.
        /// </summary>
        private DpiMessage MessageReadAvailablePeripheralPorts()
        {
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 0x03,
            };
        }


        // ReadSmartParameterList
        public ResponseMessage<ParameterList> ReadSmartParameterList()
        {
            // Attribute 0x05 returns a variable-length list, so decoding is delegated to the
            // shared parameter-list interpreter.
            var response = SendSynchronous(MessageReadSmartParameterList());

            return InterpretReadSmartParameterList(response, null);
        }

        /// <summary>
        /// Asynchronous form. SendMessage receives the caller token, the callback and
        /// ReadSmartParameterListHandler, which turns the eventual reply into the callback
        /// argument.
        /// </summary>
        public void ReadSmartParameterList(object userToken, MessagePriority priority, Response<ParameterList> clientCallback)
        {
            SendMessage(userToken, null, clientCallback, ReadSmartParameterListHandler, MessageReadSmartParameterList());
        }

        /// <summary>
        /// Called with the reply and the caller's token. It interprets first and then invokes the
        /// callback once with the finished ResponseMessage.
        /// </summary>
        private void ReadSmartParameterListHandler(OnlineResponseMessage response, object userToken, Response<ParameterList> clientCallback)
        {
            clientCallback.Invoke(InterpretReadSmartParameterList(response, userToken));
        }

        /// <summary>
        /// The smart, status and control-source lists use the same wire format, so all three
        /// forward to InterpretReadParameterList.
        /// </summary>
        private ResponseMessage<ParameterList> InterpretReadSmartParameterList(OnlineResponseMessage response, object userToken)
        {
            return InterpretReadParameterList(response, userToken);
        }

        /// <summary>
        /// Attribute 0x05 of class 0x02, instance 0, with no priority field set.
        /// </summary>
        private DpiMessage MessageReadSmartParameterList()
        {
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 0x05,
            };
        }


        // ReadUserSetSelectionInstance
        public ResponseMessage<UInt32> ReadUserSetSelectionInstance()
        {
            // Attribute 0x06 is read as a 16-bit value but is exposed to callers as UInt32.
            var response = SendSynchronous(MessageReadUserSetSelectionInstance());

            return InterpretReadUserSetSelectionInstance(response, null);
        }

        private ResponseMessage<UInt32> InterpretReadUserSetSelectionInstance(OnlineResponseMessage response, object userToken)
        {
            // InterpretUInt16Read produces a UInt16 result. Its four fields are copied into a new
            // ResponseMessage<uint>, and the ushort widens implicitly with no loss (for example,
            // 300 stays 300).
            var result = InterpretUInt16Read(response, userToken);
            return new ResponseMessage<uint>
            {
                ReceiveTimeStamp = result.ReceiveTimeStamp, 
                ResponseData = result.ResponseData, 
                ResultInfo = result.ResultInfo,
				UserToken = result.UserToken
            };
        }

        /// <summary>
        /// Instance 0, attribute 0x06, read service.
        /// </summary>
        private DpiMessage MessageReadUserSetSelectionInstance()
        {
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 0x06,
            };
        }


        // UserSetCommandWrite
        public ResponseMessage<UserSetCommandData> WriteUserSetCommandWrite(UserSetCommandData data)
        {
            // The synchronous write is sent with MessagePriority.Urgent. Only the asynchronous
            // overload lets the caller choose the priority.
            var response = SendSynchronous(MessageWriteUserSetCommandWrite(data, MessagePriority.Urgent));

            // Writes return no decoded payload; the interpreter only reports the outcome of the
            // write reply.
            return InterpretWriteUserSetCommandWrite(response, null);
        }

        public void WriteUserSetCommandWrite(UserSetCommandData data, object userToken, MessagePriority priority, Response<UserSetCommandData> clientCallback)
        {
            // The caller's priority is passed into the message builder, which stores it in the
            // DpiMessage.
            SendMessage(userToken, null, clientCallback, WriteUserSetCommandWriteHandler, MessageWriteUserSetCommandWrite(data, priority));
        }

        private void WriteUserSetCommandWriteHandler(OnlineResponseMessage response, object userToken, Response<UserSetCommandData> clientCallback)
        {
            // Interprets the write reply with the caller's token before invoking the callback.
            clientCallback.Invoke(InterpretWriteUserSetCommandWrite(response, userToken));
        }

        private ResponseMessage<UserSetCommandData> InterpretWriteUserSetCommandWrite(OnlineResponseMessage response, object userToken)
        {
            // InterpretBasicWrite builds the whole result. Nothing is read from the reply bytes
            // here.
            var result = InterpretBasicWrite<UserSetCommandData>(response, userToken);
            return result;
        }

        private DpiMessage MessageWriteUserSetCommandWrite(UserSetCommandData data, MessagePriority priority)
        {
            // Write service to attribute 0x07. The payload bytes come entirely from
            // data.GetBytesToWrite(), so their layout is owned by UserSetCommandData.
            return new DpiMessage
                       {
                           ServiceType = DpiService.Write,
                           Path = MessagePath(Assembly, false),
                           ClassNumber = 0x02,
                           InstanceNumber = 0,
                           AttributeNumber = 0x07,
                           ServiceData = data.GetBytesToWrite(),
                           Priority = priority,
                       };
        }


        // ReadStatusParameterList
        public ResponseMessage<ParameterList> ReadStatusParameterList()
        {
            // Attribute 0x0a is requested with Urgent priority on the synchronous path.
            var response = SendSynchronous(MessageReadStatusParameterList(MessagePriority.Urgent));

            return InterpretReadStatusParameterList(response, null);
        }

        public void ReadStatusParameterList(object userToken, MessagePriority priority, Response<ParameterList> clientCallback)
        {
            // The caller's priority reaches the message through the builder argument.
            SendMessage(userToken, null, clientCallback, ReadStatusParameterListHandler, MessageReadStatusParameterList(priority));
        }

        private void ReadStatusParameterListHandler(OnlineResponseMessage response, object userToken, Response<ParameterList> clientCallback)
        {
            // Converts the reply with the shared list decoder and hands the result to the
            // callback.
            clientCallback.Invoke(InterpretReadStatusParameterList(response, userToken));
        }

        private ResponseMessage<ParameterList> InterpretReadStatusParameterList(OnlineResponseMessage response, object userToken)
        {
            // Same list format as the smart and control-source lists.
            return InterpretReadParameterList(response, userToken);
        }

        private DpiMessage MessageReadStatusParameterList(MessagePriority priority)
        {
            // Read of instance 0, attribute 0x0a, with the given priority.
            return new DpiMessage
                       {
                           ServiceType = DpiService.Read,
                           Path = MessagePath(Assembly, false),
                           ClassNumber = 0x02,
                           InstanceNumber = 0,
                           AttributeNumber = 0x0a,
                           Priority = priority,
                       };
        }


        // ReadReferenceAndFeedbackInformation
        public ResponseMessage<ReferenceAndFeedbackInformation> ReadReferenceAndFeedbackInformation()
        {
            // Assembly-level form, using attribute 11. The per-instance form further down sends
            // attribute 3 and reuses the same interpreter.
            var response = SendSynchronous(MessageReadReferenceAndFeedbackInformation(MessagePriority.Urgent));

            return InterpretReadReferenceAndFeedbackInformation(response, null);
        }

        public void ReadReferenceAndFeedbackInformation(object userToken, MessagePriority priority, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            // The asynchronous read uses the caller's priority and token.
            SendMessage(userToken, null, clientCallback, ReadReferenceAndFeedbackInformationHandler, MessageReadReferenceAndFeedbackInformation(priority));
        }

        private void ReadReferenceAndFeedbackInformationHandler(OnlineResponseMessage response, object userToken, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            // The caller's token is passed through so the callback can match the reply to its
            // request.
            clientCallback.Invoke(InterpretReadReferenceAndFeedbackInformation(response, userToken));
        }

        /// <summary>
        /// Shared by the assembly-level and per-instance reads. It decodes a fixed 52-byte record:
        /// a 28-byte reference block followed by a 24-byte feedback block.
        /// </summary>
        private ResponseMessage<ReferenceAndFeedbackInformation> InterpretReadReferenceAndFeedbackInformation(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // 52 is the exact record size; the feedback block ends at byte 51, with its unit label
            // at offsets 48–51.
            var result = InterpretBaseDpi<ReferenceAndFeedbackInformation>(response, userToken, 52, ref offset);

            // No field is read unless the base check succeeded, so a short or failed reply never
            // reaches the indexed reads below.
            if (result.ResultInfo.IsSuccess)
            {
                // Offsets 0–15 hold four UInt32 values: descriptor flags, value, minimum and
                // maximum.
                var refDesc = (ReferenceDescriptorFlags)BitConverter.ToUInt32(response.ResponseData, offset);
                var refVal = BitConverter.ToUInt32(response.ResponseData, offset + 4);
                var refMin = BitConverter.ToUInt32(response.ResponseData, offset + 8);
                var refMax = BitConverter.ToUInt32(response.ResponseData, offset + 12);
                // Offsets 16–21 are the unsigned scale multiplier, divisor and base, as UInt16
                // each.
                var refScaleMultiplier = BitConverter.ToUInt16(response.ResponseData, offset + 16);
                var refScaleDivisor = BitConverter.ToUInt16(response.ResponseData, offset + 18);
                var refScaleBase = BitConverter.ToUInt16(response.ResponseData, offset + 20);
                // Offset 22 is read as a signed Int16, so for example the bytes FE FF give -2
                // rather than 65534.
                var refScaleOffset = BitConverter.ToInt16(response.ResponseData, offset + 22);
                // Offsets 24–27 hold a fixed 4-byte unit label. It is decoded with
                // OtherEncoding.WestEurope and then passed through TrimNullWhite.
                var refUnitString = OtherEncoding.WestEurope.GetString(response.ResponseData, offset + 24, 4).TrimNullWhite();
                // The feedback block starts at 28 and has no maximum field. Flags sit at 28, value
                // at 32, minimum at 36, scale words at 40–45, the signed offset at 46 and the
                // label at 48–51.
                var fbkDesc = (FeedbackDescriptorFlags)BitConverter.ToUInt32(response.ResponseData, offset + 28);
                var fbkVal = BitConverter.ToUInt32(response.ResponseData, offset + 32);
                var fbkMin = BitConverter.ToUInt32(response.ResponseData, offset + 36);
                var fbkScaleMultiplier = BitConverter.ToUInt16(response.ResponseData, offset + 40);
                var fbkScaleDivisor = BitConverter.ToUInt16(response.ResponseData, offset + 42);
                var fbkScaleBase = BitConverter.ToUInt16(response.ResponseData, offset + 44);
                var fbkScaleOffset = BitConverter.ToInt16(response.ResponseData, offset + 46);
                var fbkUnitString = OtherEncoding.WestEurope.GetString(response.ResponseData, offset + 48, 4).TrimNullWhite();

                // The constructor takes the reference fields first and then the feedback fields,
                // in the same order they are read above.
                result.ResponseData = new ReferenceAndFeedbackInformation(refDesc, refVal, refMin, refMax, refScaleMultiplier, refScaleDivisor, refScaleBase,refScaleOffset,refUnitString,fbkDesc,fbkVal,fbkMin,fbkScaleMultiplier,fbkScaleDivisor,fbkScaleBase,fbkScaleOffset,fbkUnitString);
            }

            return result;
        }

        private DpiMessage MessageReadReferenceAndFeedbackInformation(MessagePriority priority)
        {
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 11,
                Priority = priority,
            };
        }


        // ReadManualReferenceInformation
        public ResponseMessage<ManualReferenceInformation> ReadManualReferenceInformation()
        {
            // Attribute 12 is read with Urgent priority on the synchronous path.
            var response = SendSynchronous(MessageReadManualReferenceInformation(MessagePriority.Urgent));

            return InterpretReadManualReferenceInformation(response, null);
        }

        public void ReadManualReferenceInformation(object userToken, MessagePriority priority, Response<ManualReferenceInformation> clientCallback)
        {
            // Asynchronous form, with the caller's priority placed in the message.
            SendMessage(userToken, null, clientCallback, ReadManualReferenceInformationHandler, MessageReadManualReferenceInformation(priority));
        }

        private void ReadManualReferenceInformationHandler(OnlineResponseMessage response, object userToken, Response<ManualReferenceInformation> clientCallback)
        {
            // Interprets with the caller's token and invokes the callback.
            clientCallback.Invoke(InterpretReadManualReferenceInformation(response, userToken));
        }

        private ResponseMessage<ManualReferenceInformation> InterpretReadManualReferenceInformation(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Eight bytes are expected. Byte 0 is the port and bytes 4–7 are a UInt32 preload;
            // bytes 1–3 are not read.
            var result = InterpretBaseDpi<ManualReferenceInformation>(response, userToken, 8, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                // Built only on success, so Port and Preload never come from a reply that failed
                // the base check.
                result.ResponseData = new ManualReferenceInformation
                {
                    Port = response.ResponseData[offset],
                    Preload = BitConverter.ToUInt32(response.ResponseData, offset+4)
                };
            }

            return result;
        }

        private DpiMessage MessageReadManualReferenceInformation(MessagePriority priority)
        {
	        // Read of instance 0, attribute 12, with the given priority.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 12,
		               Priority   = priority,
	               };
        }


        // ReadAccessLevelSelectionInstance
        public ResponseMessage<uint> ReadAccessLevelSelectionInstance()
        {
            // Attribute 0x0d is read as 16 bits and widened to UInt32, as for the user-set
            // selection instance.
            var response = SendSynchronous(MessageReadAccessLevelSelectionInstance());

            return InterpretReadAccessLevelSelectionInstance(response, null);
        }

        private ResponseMessage<UInt32> InterpretReadAccessLevelSelectionInstance(OnlineResponseMessage response, object userToken)
        {
            // The UInt16 result is rewrapped field by field so that the return type can be
            // ResponseMessage<uint>.
            var result = InterpretUInt16Read(response, userToken);
            return new ResponseMessage<uint>
            {
                ReceiveTimeStamp = result.ReceiveTimeStamp,
                ResponseData = result.ResponseData,
                ResultInfo = result.ResultInfo,
                UserToken = result.UserToken
            };
        }

        private DpiMessage MessageReadAccessLevelSelectionInstance()
        {
            // Instance 0, attribute 0x0d, with no priority set.
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 0x0d,
            };
        }


        // ReadControlSourceSelectParameterList
        public ResponseMessage<ParameterList> ReadControlSourceSelectParameterList()
        {
            // Attribute 0x0e is a parameter list decoded by the shared interpreter.
            var response = SendSynchronous(MessageReadControlSourceSelectParameterList());

            return InterpretReadControlSourceSelectParameterList(response, null);
        }

        private ResponseMessage<ParameterList> InterpretReadControlSourceSelectParameterList(OnlineResponseMessage response, object userToken)
        {
            // Same list format as the smart and status parameter lists.
            return InterpretReadParameterList(response, userToken);
        }

        private DpiMessage MessageReadControlSourceSelectParameterList()
        {
            // Instance 0, attribute 0x0e, read service.
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 0x0e,
            };
        }


        // ReadWriteMaskActive
        public ResponseMessage<PortMask> ReadWriteMaskActive()
        {
            // The write mask and the logic and port masks below each use one attribute for both
            // reading and writing. Here that attribute is 0x0f.
            var response = SendSynchronous(MessageReadWriteMaskActive(MessagePriority.Urgent));

            return InterpretReadWriteMaskActive(response, null);
        }

        public void ReadWriteMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            SendMessage(userToken, null, clientCallback, ReadWriteMaskActiveHandler, MessageReadWriteMaskActive(priority));
        }

        public ResponseMessage<PortMask> WriteWriteMaskActive(PortMask data)
        {
            // The write carries data.GetBytesToWrite() to the same attribute 0x0f and is sent with
            // Urgent priority.
            var response = SendSynchronous(MessageWriteWriteMaskActive(data, MessagePriority.Urgent));

            return InterpretWriteWriteMaskActive(response, null);
        }

        public void WriteWriteMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            // Asynchronous write. The caller's priority and token travel with the message.
            SendMessage(userToken, null, clientCallback, WriteWriteMaskActiveHandler, MessageWriteWriteMaskActive(data, priority));
        }

        private void ReadWriteMaskActiveHandler(OnlineResponseMessage response, object userToken, Response<PortMask> clientCallback)
        {
            // Decodes and key-checks the mask before invoking the callback.
            clientCallback.Invoke(InterpretReadWriteMaskActive(response, userToken));
        }

        private ResponseMessage<PortMask> InterpretReadWriteMaskActive(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Three bytes are expected: a 16-bit PortMaskFlags value followed by one key byte.
            var result = InterpretBaseDpi<PortMask>(response, userToken, 3, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                // The mask is built first so that the Key it reports for these ports can be
                // compared with the key byte the drive sent right after the flags.
                result.ResponseData = new PortMask
                {
                    Ports = (PortMaskFlags) BitConverter.ToUInt16(response.ResponseData, offset),
                };

                // check key
                if (result.ResponseData.Key != response.ResponseData[offset + 2])
                {
                    // On a key mismatch the decoded ports are dropped and a default PortMask is
                    // returned instead. Callers never receive flags that failed the check.
                    result.ResponseData = new PortMask();

                    // ResultInfo is replaced with an error built from the write-mask resource
                    // texts. A reply that passed the base check still ends up reported as an
                    // error.
                    result.ResultInfo = new ResultInfo(
                        new ResultInfoErrorText(Resources.CantReadWriteMaskActive_Header, Resources.CantReadWriteMaskActiveKey_Message));
                }
            }

            return result;
        }

        private void WriteWriteMaskActiveHandler(OnlineResponseMessage response, object userToken, Response<PortMask> clientCallback)
        {
            // Write replies are interpreted without payload decoding, then passed to the callback.
            clientCallback.Invoke(InterpretWriteWriteMaskActive(response, userToken));
        }

        private ResponseMessage<PortMask> InterpretWriteWriteMaskActive(OnlineResponseMessage response, object userToken)
        {
            // InterpretBasicWrite alone forms the result; no key check happens on writes.
            var result = InterpretBasicWrite<PortMask>(response, userToken);
            return result;
        }

        private DpiMessage MessageReadWriteMaskActive(MessagePriority priority)
        {
	        // Read of instance 0, attribute 0x0f, with the given priority.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 0x0f,
		               Priority   = priority,
	               };
        }

        private DpiMessage MessageWriteWriteMaskActive(PortMask data, MessagePriority priority)
        {
	        // Write of instance 0, attribute 0x0f. It shares the attribute number with the read
	        // above, and the payload comes from the PortMask.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Write,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 0x0f,
                       ServiceData = data.GetBytesToWrite(),
		               Priority   = priority,
	               };
        }


        // ReadLogicMaskActive
        public ResponseMessage<PortMask> ReadLogicMaskActive()
        {
            // Attribute 16 holds the logic mask, which is handled exactly like the write mask but
            // with its own error texts.
            var response = SendSynchronous(MessageReadLogicMaskActive(MessagePriority.Urgent));

            return InterpretReadLogicMaskActive(response, null);
        }

        public void ReadLogicMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            SendMessage(userToken, null, clientCallback, ReadLogicMaskActiveHandler, MessageReadLogicMaskActive(priority));
        }

        public ResponseMessage<PortMask> WriteLogicMaskActive(PortMask data)
        {
            // Synchronous write to attribute 16 with Urgent priority.
            var response = SendSynchronous(MessageWriteLogicMaskActive(data, MessagePriority.Urgent));

            return InterpretWriteLogicMaskActive(response, null);
        }

        public void WriteLogicMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            // Asynchronous write, passing the caller's priority and token.
            SendMessage(userToken, null, clientCallback, WriteLogicMaskActiveHandler, MessageWriteLogicMaskActive(data, priority));
        }

        private void ReadLogicMaskActiveHandler(OnlineResponseMessage response, object userToken, Response<PortMask> clientCallback)
        {
            // Decodes and key-checks the logic mask before the callback runs.
            clientCallback.Invoke(InterpretReadLogicMaskActive(response, userToken));
        }

        private ResponseMessage<PortMask> InterpretReadLogicMaskActive(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Same 3-byte layout as the write mask: two flag bytes and a key byte.
            var result = InterpretBaseDpi<PortMask>(response, userToken, 3, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                result.ResponseData = new PortMask
                {
                    Ports = (PortMaskFlags) BitConverter.ToUInt16(response.ResponseData, offset),
                };

                // check key
                if (result.ResponseData.Key != response.ResponseData[offset + 2])
                {
                    // A key mismatch discards the decoded flags and returns a default PortMask.
                    result.ResponseData = new PortMask();

                    // Uses the logic-mask resource texts, so the error tells which mask failed its
                    // key check.
                    result.ResultInfo = new ResultInfo(
                        new ResultInfoErrorText(Resources.CantReadLogicMaskActive_Header, Resources.CantReadLogicMaskActiveKey_Message));
                }
            }

            return result;
        }

        private void WriteLogicMaskActiveHandler(OnlineResponseMessage response, object userToken, Response<PortMask> clientCallback)
        {
            // The write reply is interpreted and forwarded with the caller's token.
            clientCallback.Invoke(InterpretWriteLogicMaskActive(response, userToken));
        }

        private ResponseMessage<PortMask> InterpretWriteLogicMaskActive(OnlineResponseMessage response, object userToken)
        {
            var result = InterpretBasicWrite<PortMask>(response, userToken);
            return result;
        }

        private DpiMessage MessageReadLogicMaskActive(MessagePriority priority)
        {
	        // Read of instance 0, attribute 16, with the given priority.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 16,
		               Priority   = priority,
	               };
        }

        private DpiMessage MessageWriteLogicMaskActive(PortMask data, MessagePriority priority)
        {
	        // Write of instance 0, attribute 16, carrying the PortMask bytes.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Write,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 16,
                       ServiceData = data.GetBytesToWrite(),
		               Priority   = priority,
	               };
        }


        // ReadPortMaskActive
        public ResponseMessage<PortMask> ReadPortMaskActive()
        {
            // Attribute 17 holds the port mask, with the same read, write and key-check pattern as
            // attributes 0x0f and 16.
            var response = SendSynchronous(MessageReadPortMaskActive(MessagePriority.Urgent));

            return InterpretReadPortMaskActive(response, null);
        }

        public void ReadPortMaskActive(object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            SendMessage(userToken, null, clientCallback, ReadPortMaskActiveHandler, MessageReadPortMaskActive(priority));
        }

        public ResponseMessage<PortMask> WritePortMaskActive(PortMask data)
        {
            // Synchronous write to attribute 17 with Urgent priority.
            var response = SendSynchronous(MessageWritePortMaskActive(data, MessagePriority.Urgent));

            return InterpretWritePortMaskActive(response, null);
        }

        public void WritePortMaskActive(PortMask data, object userToken, MessagePriority priority, Response<PortMask> clientCallback)
        {
            // Asynchronous write with the caller's priority.
            SendMessage(userToken, null, clientCallback, WritePortMaskActiveHandler, MessageWritePortMaskActive(data, priority));
        }

        private void ReadPortMaskActiveHandler(OnlineResponseMessage response, object userToken, Response<PortMask> clientCallback)
        {
            // Decodes and key-checks the port mask, then invokes the callback.
            clientCallback.Invoke(InterpretReadPortMaskActive(response, userToken));
        }

        private ResponseMessage<PortMask> InterpretReadPortMaskActive(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Expects 3 bytes, laid out as for the other two masks.
            var result = InterpretBaseDpi<PortMask>(response, userToken, 3, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                result.ResponseData = new PortMask
                {
                    Ports = (PortMaskFlags) BitConverter.ToUInt16(response.ResponseData, offset),
                };

                // check key
                if (result.ResponseData.Key != response.ResponseData[offset + 2])
                {
                    // On a mismatch a default PortMask replaces the decoded value.
                    result.ResponseData = new PortMask();

                    // Uses the port-mask resource texts for the error.
                    result.ResultInfo = new ResultInfo(
                        new ResultInfoErrorText(Resources.CantReadPortMaskActive_Header, Resources.CantReadPortMaskActiveKey_Message));
                }
            }

            return result;
        }

        private void WritePortMaskActiveHandler(OnlineResponseMessage response, object userToken, Response<PortMask> clientCallback)
        {
            // Forwards the interpreted write reply to the callback.
            clientCallback.Invoke(InterpretWritePortMaskActive(response, userToken));
        }

        private ResponseMessage<PortMask> InterpretWritePortMaskActive(OnlineResponseMessage response, object userToken)
        {
            var result = InterpretBasicWrite<PortMask>(response, userToken);
            return result;
        }

        private DpiMessage MessageReadPortMaskActive(MessagePriority priority)
        {
	        // Read of instance 0, attribute 17, with the given priority.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 17,
		               Priority   = priority,
	               };
        }

        private DpiMessage MessageWritePortMaskActive(PortMask data, MessagePriority priority)
        {
	        // Write of instance 0, attribute 17, carrying the PortMask bytes.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Write,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 17,
                       ServiceData = data.GetBytesToWrite(),
		               Priority   = priority,
	               };
        }


        // ReadAvailablePorts
        public ResponseMessage<PortBitFlags> ReadAvailablePorts()
        {
            // Attribute 0x12 has the same single-word PortBitFlags layout as attribute 0x03 and is
            // decoded the same way.
            var response = SendSynchronous(MessageReadAvailablePorts());

            return InterpretReadAvailablePorts(response, null);
        }

        private ResponseMessage<PortBitFlags> InterpretReadAvailablePorts(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Two bytes are expected, holding one UInt16 flag word.
            var result = InterpretBaseDpi<PortBitFlags>(response, userToken, 2, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                // Cast directly from the raw word, in BitConverter byte order.
                result.ResponseData = (PortBitFlags)BitConverter.ToUInt16(response.ResponseData, offset);
            }

            return result;
        }

        private DpiMessage MessageReadAvailablePorts()
        {
            // Instance 0, attribute 0x12, with no priority set.
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 0x12,
            };
        }


        // ReadSIReferenceAndFeedbackInformation
        public ResponseMessage<SIReferenceAndFeedbackInformation> ReadSIReferenceAndFeedbackInformation()
        {
            // Attribute 19 is read with Urgent priority on the synchronous path.
            var response = SendSynchronous(MessageReadSIReferenceAndFeedbackInformation(MessagePriority.Urgent));

            return InterpretReadSIReferenceAndFeedbackInformation(response, null);
        }

        public void ReadSIReferenceAndFeedbackInformation(object userToken, MessagePriority priority, Response<SIReferenceAndFeedbackInformation> clientCallback)
        {
            // Asynchronous form with the caller's priority and token.
            SendMessage(userToken, null, clientCallback, ReadSIReferenceAndFeedbackInformationHandler, MessageReadSIReferenceAndFeedbackInformation(priority));
        }

        private void ReadSIReferenceAndFeedbackInformationHandler(OnlineResponseMessage response, object userToken, Response<SIReferenceAndFeedbackInformation> clientCallback)
        {
            // Interprets the variable-length record and invokes the callback.
            clientCallback.Invoke(InterpretReadSIReferenceAndFeedbackInformation(response, userToken));
        }

        private ResponseMessage<SIReferenceAndFeedbackInformation> InterpretReadSIReferenceAndFeedbackInformation(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Passes -1 because the record ends in two strings, so its total length is not fixed
            // in advance.
            var result = InterpretBaseDpi<SIReferenceAndFeedbackInformation>(response, userToken, -1, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                // Bytes 0–3 are four single-byte values: a link and a descriptor for the
                // reference, then the same pair for the feedback.
                var refLink = response.ResponseData[offset + 0];
                var refDesc = response.ResponseData[offset + 1];
                var fbkLink = response.ResponseData[offset + 2];
                var fbkDesc = response.ResponseData[offset + 3];
                // Bytes 4–23 are five 4-byte floats, read with BitConverter.ToSingle in machine
                // byte order.
                var refDeadTimeRaw = BitConverter.ToSingle(response.ResponseData, offset + 4);
                var refMaxVelRaw = BitConverter.ToSingle(response.ResponseData, offset + 8);
                var refMaxAccelRaw = BitConverter.ToSingle(response.ResponseData, offset + 12);
                var refMaxDecelRaw = BitConverter.ToSingle(response.ResponseData, offset + 16);
                var refGearRatioPostRaw = BitConverter.ToSingle(response.ResponseData, offset + 20);

                // Moves past the fixed 24-byte part, so that the first PullOutStringN call starts
                // at the reference label. The calls then advance offset through the ref argument.
                offset += 24;

                // A failed extraction gives an empty label instead of failing the whole reply. The
                // numeric fields above are kept either way.
                var strOperator = DpiCommTranslator.PullOutStringN(response.ResponseData, ref offset);
                string refUnitLabelRaw;
                if (strOperator.ResultInfo.IsSuccess)
                {
                    refUnitLabelRaw = strOperator.ResponseData.TrimNullWhite();
                }
                else
                {
                    refUnitLabelRaw = string.Empty;
                }

                // Continues from the offset left by the first extraction, so the feedback label is
                // read right after the reference label.
                strOperator = DpiCommTranslator.PullOutStringN(response.ResponseData, ref offset);
                string fbkUnitLabelRaw;
                if (strOperator.ResultInfo.IsSuccess)
                {
                    fbkUnitLabelRaw = strOperator.ResponseData.TrimNullWhite();
                }
                else
                {
                    fbkUnitLabelRaw = string.Empty;
                }


                // Both labels are passed through TrimNullWhite or are empty, so the constructor
                // always receives non-null strings.
                var responseData = new SIReferenceAndFeedbackInformation(refLink, refDesc, fbkLink, fbkDesc, refDeadTimeRaw, refMaxVelRaw, refMaxAccelRaw, refMaxDecelRaw, refGearRatioPostRaw,refUnitLabelRaw,fbkUnitLabelRaw);
                result.ResponseData = responseData;
            }

            return result;
        }

        private DpiMessage MessageReadSIReferenceAndFeedbackInformation(MessagePriority priority)
        {
	        // Read of instance 0, attribute 19, with the given priority.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = 0,
		               AttributeNumber = 19,
		               Priority   = priority,
	               };
        }


        // ReadRequiredVirtualDevices
        public ResponseMessage<RequiredVirtualDevices> ReadRequiredVirtualDevices()
        {
            // Attribute 0x14 holds one 16-bit word that is cast to RequiredVirtualDevices.
            var response = SendSynchronous(MessageReadRequiredVirtualDevices());

            return InterpretReadRequiredVirtualDevices(response, null);
        }

        private ResponseMessage<RequiredVirtualDevices> InterpretReadRequiredVirtualDevices(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Two bytes are expected for the single word.
            var result = InterpretBaseDpi<RequiredVirtualDevices>(response, userToken, 2, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                // Decoded only on success, in BitConverter byte order.
                result.ResponseData = (RequiredVirtualDevices)BitConverter.ToUInt16(response.ResponseData, offset);
            }

            return result;
        }

        private DpiMessage MessageReadRequiredVirtualDevices()
        {
            // Instance 0, attribute 0x14, with no priority set.
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = 0,
                AttributeNumber = 0x14,
            };
        }


        // ReadPortAllocation
        public ResponseMessage<PortAllocationRead> ReadInstancePortAllocation(UInt16 instance)
        {
            // Per-instance request: the caller's instance number is sent with attribute 0.
            var response = SendSynchronous(MessageReadPortAllocation(instance, MessagePriority.Urgent));

            return InterpretReadPortAllocation(response, null);
        }

        public void ReadInstancePortAllocation(UInt16 instance, object userToken, MessagePriority priority, Response<PortAllocationRead> clientCallback)
        {
            // Asynchronous form. The caller's priority is applied to the per-instance message.
            SendMessage(userToken, null, clientCallback, ReadPortAllocationHandler, MessageReadPortAllocation(instance, priority));
        }

        private void ReadPortAllocationHandler(OnlineResponseMessage response, object userToken, Response<PortAllocationRead> clientCallback)
        {
            // Interprets the allocation bytes and invokes the callback.
            clientCallback.Invoke(InterpretReadPortAllocation(response, userToken));
        }

        private ResponseMessage<PortAllocationRead> InterpretReadPortAllocation(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Two bytes are expected: byte 0 is the allocation type flags and byte 1 is the device
            // code.
            var result = InterpretBaseDpi<PortAllocationRead>(response, userToken, 2, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                // Each byte is cast to its enum directly, so a value with no named member still
                // passes through unchanged.
                result.ResponseData = new PortAllocationRead
                {
                    AllocationType = (AllocationTypeFlags) response.ResponseData[offset],
                    DeviceCode = (DeviceCode)response.ResponseData[offset + 1],
                };
            }

            return result;
        }

        private DpiMessage MessageReadPortAllocation(UInt16 instance, MessagePriority priority)
        {
	        // Unlike the assembly-level reads, InstanceNumber is the caller's value and the
	        // attribute is 0.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = instance,
		               AttributeNumber = 0,
		               Priority   = priority
	               };
        }


        // ReadAccessLevel
        public ResponseMessage<byte> ReadInstanceAccessLevel(UInt16 instance)
        {
            // Attribute 1 on the given instance is read as a single byte with Urgent priority.
            var response = SendSynchronous(MessageReadAccessLevel(instance, MessagePriority.Urgent));

            return InterpretReadAccessLevel(response, null);
        }

        public void ReadInstanceAccessLevel(UInt16 instance, object userToken, MessagePriority priority, Response<byte> clientCallback)
        {
            // Asynchronous read; the handler decodes one byte for the callback.
            SendMessage(userToken, null, clientCallback, ReadAccessLevelHandler, MessageReadAccessLevel(instance, priority));
        }

        public ResponseMessage<byte> WriteInstanceAccessLevel(UInt16 instance, byte data)
        {
            // Synchronous write to attribute 1 on the given instance, with Urgent priority.
            var response = SendSynchronous(MessageWriteAccessLevel(instance, data, MessagePriority.Urgent));
            // The written byte is stored in the reply's UserToken before interpretation. The
            // asynchronous overload likewise hands data to SendMessage alongside the caller's
            // token.
            response.UserToken = data;

            return InterpretWriteAccessLevel(response, null);
        }

        public void WriteInstanceAccessLevel(UInt16 instance, byte data, object userToken, MessagePriority priority, Response<byte> clientCallback)
        {
            // The second SendMessage argument is data here, where every other call in this class
            // passes null.
            SendMessage(userToken, data, clientCallback, WriteAccessLevelHandler, MessageWriteAccessLevel(instance, data, priority));
        }

        private void ReadAccessLevelHandler(OnlineResponseMessage response, object userToken, Response<byte> clientCallback)
        {
            // Decodes the access-level byte and invokes the callback.
            clientCallback.Invoke(InterpretReadAccessLevel(response, userToken));
        }

        private ResponseMessage<byte> InterpretReadAccessLevel(OnlineResponseMessage response, object userToken)
        {
            // InterpretByteRead produces the single-byte result unchanged.
            var result = InterpretByteRead(response, userToken);
            return result;
        }

        private void WriteAccessLevelHandler(OnlineResponseMessage response, object userToken, Response<byte> clientCallback)
        {
            // Interprets the write reply and forwards it with the caller's token.
            clientCallback.Invoke(InterpretWriteAccessLevel(response, userToken));
        }

        private ResponseMessage<byte> InterpretWriteAccessLevel(OnlineResponseMessage response, object userToken)
        {
            // InterpretBasicWrite<byte> alone builds the result; no reply bytes are decoded here.
            var result = InterpretBasicWrite<byte>(response, userToken);
            return result;
        }

        /// <summary>
        /// Declared public and static, so the access-level read message can be built without a
        /// translator instance.
        /// </summary>
        public static DpiMessage MessageReadAccessLevel(UInt16 instance, MessagePriority priority)
        {
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = instance,
		               AttributeNumber = 1,
		               Priority   = priority,
	               };
        }

        private DpiMessage MessageWriteAccessLevel(UInt16 instance, byte data, MessagePriority priority)
        {
	        // Write to the caller's instance at attribute 1. The payload is produced by
	        // BitConverter.GetBytes from the byte argument.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Write,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = instance,
		               AttributeNumber = 1,
		               ServiceData = BitConverter.GetBytes(data),
		               Priority   = priority,
	               };
        }


        // ReadReferenceAndFeedbackInformation
        public ResponseMessage<ReferenceAndFeedbackInformation> ReadInstanceReferenceAndFeedbackInformation(UInt16 instance)
        {
            // Per-instance form, using attribute 3. Its reply has the same 52-byte layout as the
            // assembly-level attribute 11 and is decoded by the same interpreter.
            var response = SendSynchronous(MessageReadInstanceReferenceAndFeedbackInformation(instance, MessagePriority.Urgent));

            return InterpretReadReferenceAndFeedbackInformation(response, null);
        }

        public void ReadInstanceReferenceAndFeedbackInformation(UInt16 instance, object userToken, MessagePriority priority, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            // Asynchronous form with the caller's instance, priority and token.
            SendMessage(userToken, null, clientCallback, ReadInstanceReferenceAndFeedbackInformationHandler, MessageReadInstanceReferenceAndFeedbackInformation(instance, priority));
        }

        private void ReadInstanceReferenceAndFeedbackInformationHandler(OnlineResponseMessage response, object userToken, Response<ReferenceAndFeedbackInformation> clientCallback)
        {
            // Uses the shared 52-byte decoder before invoking the callback.
            clientCallback.Invoke(InterpretReadReferenceAndFeedbackInformation(response, userToken));
        }

        private DpiMessage MessageReadInstanceReferenceAndFeedbackInformation(UInt16 instance, MessagePriority priority)
        {
	        // Read of the given instance at attribute 3, with the given priority.
	        return new DpiMessage
	               {
		               ServiceType = DpiService.Read,
		               Path = MessagePath(Assembly, false),
		               ClassNumber = 0x02,
		               InstanceNumber = instance,
		               AttributeNumber = 3,
		               Priority   = priority,
	               };
        }


        // ReadNumberOfCompatibleDrivers
        public ResponseMessage<ushort> ReadInstanceNumberOfCompatibleDrivers(UInt16 instance)
        {
            // Attribute 4 on the given instance, read as a UInt16 with no priority set.
            var response = SendSynchronous(MessageReadNumberOfCompatibleDrivers(instance));

            return InterpretReadNumberOfCompatibleDrivers(response, null);
        }

        private ResponseMessage<UInt16> InterpretReadNumberOfCompatibleDrivers(OnlineResponseMessage response, object userToken)
        {
            // Returned as UInt16 as is, with no widening, unlike the selection-instance reads.
            var result = InterpretUInt16Read(response, userToken);
            return result;
        }

        private DpiMessage MessageReadNumberOfCompatibleDrivers(UInt16 instance)
        {
            // Per-instance read of attribute 4.
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = instance,
                AttributeNumber = 4,
            };
        }


        // ReadCompatibleDriversList
        public ResponseMessage<DriverInfo[]> ReadInstanceCompatibleDriversList(UInt16 instance, UInt16 index)
        {
            // The index travels as request payload, so each call reads one slice of the driver
            // list.
            var response = SendSynchronous(MessageReadCompatibleDriversList(instance, index));

            return InterpretReadCompatibleDriversList(response, null);
        }

        private ResponseMessage<DriverInfo[]> InterpretReadCompatibleDriversList(OnlineResponseMessage response, object userToken)
        {
            int offset = 0;
            // Rounds the data length down to whole 4-byte records after subtracting 3. For
            // example, a 15-byte reply gives 12, which is three records, and a 14-byte reply gives
            // 8.
            int totalLengthInclStatus = (response.ResponseData.Count() - 3) / 4 * 4;
            var result = InterpretBaseDpi<DriverInfo[]>(response, userToken, totalLengthInclStatus, ref offset);

            if (result.ResultInfo.IsSuccess)
            {
                // 24 is only the initial capacity; the loop adds as many records as the buffer
                // holds.
                var driverList = new List<DriverInfo>(24);
                // Loops until offset reaches the end of the buffer, stepping one 4-byte record at
                // a time.
                while (response.ResponseData.Count() > offset)
                {
                    // In each record, bytes 0–1 are a UInt16 passed as the second constructor
                    // argument. Byte 2 is reinterpreted as a signed SByte for the first argument,
                    // and byte 3 is passed unsigned as the third.
                    driverList.Add(new DriverInfo((SByte)response.ResponseData[offset + 2], BitConverter.ToUInt16(response.ResponseData, offset),response.ResponseData[offset+3]));
                    offset += 4;
                }
                result.ResponseData = driverList.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Per-instance read of attribute 0x05, with the index as payload.
        /// </summary>
        private DpiMessage MessageReadCompatibleDriversList(UInt16 instance, UInt16 index)
        {
            return new DpiMessage
            {
                ServiceType = DpiService.Read,
                Path = MessagePath(Assembly, false),
                ClassNumber = 0x02,
                InstanceNumber = instance,
                AttributeNumber = 0x05,
                ServiceData = BitConverter.GetBytes(index),
            };
        }


        // ReadParameterListGeneric
        private ResponseMessage<ParameterList> InterpretReadParameterList(OnlineResponseMessage response, object userToken)
        {
            // Decodes the list format shared by attributes 0x05, 0x0a and 0x0e. The first pass,
            // with length -1, only checks the reply and locates the data so that the count can be
            // read.
            int offset = 0;
            var result = InterpretBaseDpi<ParameterList>(response, userToken, -1, ref offset);

            if (result.ResultInfo.IsSuccess)
            {

                // With at least 5 bytes in the buffer, the byte at offset is taken as the
                // parameter count. Shorter replies go to the else branch.
                if (response.ResponseData.Count() >= 5)
                {
                    // first get count of parameters available
                    int parameterCount = response.ResponseData[offset];

                    // request one more word to check the list in its entirety
                    offset = 0;
                    // The second pass starts again from offset 0 and requires count*2+2 bytes. For
                    // example, 3 parameters require 8 bytes.
                    result = InterpretBaseDpi<ParameterList>(response, userToken, parameterCount * 2 + 2, ref offset);

                    if (result.ResultInfo.IsSuccess)
                    {
                        // The list is filled only if the second, length-checked pass also
                        // succeeded.
                        var paramsList = new List<UInt16>();

                        // The count word is skipped; the loop then runs while at least 2 bytes
                        // remain, so the last word in the buffer is added to the list.
                        offset += 2;
                        while (response.ResponseData.Count() >= (offset + 2))
                        {
                            // The loop is bounded by the buffer length, not by parameterCount, so
                            // every whole word after the count word becomes an entry.
                            paramsList.Add(BitConverter.ToUInt16(response.ResponseData, offset));
                            offset += 2;
                        }

                        // The collected words are wrapped as the result data.
                        result.ResponseData = new ParameterList(paramsList);
                    }
                }

                else
                {
                    // Short replies are interpreted again with a length of 2. No ParameterList is
                    // built here, so the caller gets whatever that check returns.
                    offset = 0;
                    result = InterpretBaseDpi<ParameterList>(response, userToken, 2, ref offset);
                }

            }

            return result;
        }

        protected override Translator CloneWithoutData()
        {
            // Returns a fresh translator. The only field is a constant, so no data is carried into
            // the copy.
            return new DpiPeripheralPortsDpiTranslator();
        }
    }
}
