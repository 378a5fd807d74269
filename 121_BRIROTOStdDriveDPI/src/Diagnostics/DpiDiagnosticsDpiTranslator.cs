/*
 * Builds DpiMessage requests that read and write diagnostic items over a port path, and decodes
 * the byte replies into typed ResponseMessage results. Most single-item operations pair a private
 * builder, which fixes the service, class, instance and attribute, with two overloads. The
 * synchronous overload sends through SendSynchronous and decodes the reply at once. The
 * asynchronous overload hands the same message and a private handler to SendMessage, and the
 * handler decodes the reply and calls the client. m_enumOffset, filled by ReadEnumOffset, is added
 * to parameter numbers by the enum-text builders. Bulk reads run through nested MultiMessage
 * readers that queue one request per item.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
    /// <summary>
    /// The inherited helpers (SendSynchronous, SendMessage, MessagePath, InterpretBaseDpi and the
    /// string readers) do the sending and the common reply checks. The only state this class adds
    /// is m_enumOffset.
    /// </summary>
    internal class DpiDiagnosticsDpiTranslator : DpiCommTranslator, IDpiDiagnosticsTranslator, IDpiBasicParameterTranslator
    {
        /// <summary>
        /// Returns a fresh translator rather than a copy, so m_enumOffset starts again at -1 and
        /// the clone reads the offset again the first time it needs enum text.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiDiagnosticsDpiTranslator();
        }

        /// <summary>
        /// Reads attribute 2 of instance 0 as a UInt16, decoded by the shared InterpretUInt16Read
        /// with a null token because the caller receives the result directly.
        /// </summary>
        public ResponseMessage<UInt16> ReadNumberOfInstances(Byte portNumber, Boolean virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadNumberOfInstances(portNumber, virtualPort, priority));
            return InterpretUInt16Read(response, null);
        }

        /// <summary>
        /// The null passed to SendMessage is the context that would come back as
        /// response.UserToken, which this request does not need. The handler receives the caller's
        /// userToken separately and stamps it onto the result.
        /// </summary>
        public void ReadNumberOfInstances(
                Byte portNumber, Boolean virtualPort,
                Object userToken, MessagePriority priority,
                Response<UInt16> clientCallback)
        {
            SendMessage(
                    userToken, null, clientCallback,
                    ReadNumberOfInstancesHandler,
                    MessageReadNumberOfInstances(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Runs when the reply arrives and decodes it with the caller's token, so the callback can
        /// match the result to its request.
        /// </summary>
        private void ReadNumberOfInstancesHandler(OnlineResponseMessage response, Object userToken, Response<UInt16> clientCallback)
        {
            clientCallback(InterpretUInt16Read(response, userToken));
        }

        /// <summary>
        /// Targets instance 0 of class 0x21, like ReadEnumOffset, which differs only in using
        /// attribute 3. The bulk readers below address item instances starting from 1.
        /// </summary>
        private DpiMessage MessageReadNumberOfInstances(Byte portNumber, Boolean virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Read;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x21;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = 2;
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// Cached enum offset, where -1 means not yet read. Only a successful ReadEnumOffset,
        /// synchronous or asynchronous, sets it. A failed read leaves it at -1, so the next
        /// enum-text call tries again.
        /// </summary>
        private Int32 m_enumOffset = -1;
        /// <summary>
        /// Synchronous read of the enum offset. A failed read is still returned to the caller but
        /// leaves the cached value untouched.
        /// </summary>
        public ResponseMessage<UInt16> ReadEnumOffset(Byte portNumber, Boolean virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadEnumOffset(portNumber, virtualPort, priority));
            ResponseMessage<UInt16> result = InterpretUInt16Read(response, null);
            if (result.ResultInfo.IsSuccess)
            {
                // A UInt16 always fits in Int32 as a non-negative value, so once set the field can
                // never fall back to the -1 sentinel.
                m_enumOffset = result.ResponseData;
            }
            return result;
        }

        /// <summary>
        /// The handler, not this method, updates the cache, so m_enumOffset stays -1 until the
        /// reply has arrived and decoded successfully.
        /// </summary>
        public void ReadEnumOffset(
                Byte portNumber, Boolean virtualPort,
                Object userToken, MessagePriority priority,
                Response<UInt16> clientCallback)
        {
            SendMessage(
                    userToken, null, clientCallback,
                    ReadEnumOffsetHandler,
                    MessageReadEnumOffset(portNumber, virtualPort, priority));
        }

        private void ReadEnumOffsetHandler(OnlineResponseMessage response, Object userToken, Response<UInt16> clientCallback)
        {
            // The offset is stored before the client is called, so code inside the callback
            // already sees the cached value.
            ResponseMessage<UInt16> result = InterpretUInt16Read(response, userToken);
            if (result.ResultInfo.IsSuccess)
            {
                m_enumOffset = result.ResponseData;
            }
            clientCallback(result);
        }

        /// <summary>
        /// Same class and instance as the count request, but attribute 3.
        /// </summary>
        private DpiMessage MessageReadEnumOffset(Byte portNumber, Boolean virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Read;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x21;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = 3;
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// Reads attribute 0 of one instance, a fixed-size record decoded by InterpretReadFullInfo.
        /// </summary>
        public ResponseMessage<DpiDiagnosticOnlineFull> ReadFullInfo(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadFullInfo(portNumber, virtualPort, instance, priority));
            return InterpretReadFullInfo(response, null);
        }

        public void ReadFullInfo(
                Byte portNumber, Boolean virtualPort, UInt16 instance,
                Object userToken, MessagePriority priority,
                Response<DpiDiagnosticOnlineFull> clientCallback)
        {
            SendMessage(
                    userToken, null, clientCallback,
                    ReadFullInfoHandler,
                    MessageReadFullInfo(portNumber, virtualPort, instance, priority));
        }

        private void ReadFullInfoHandler(OnlineResponseMessage response, Object userToken, Response<DpiDiagnosticOnlineFull> clientCallback)
        {
            clientCallback(InterpretReadFullInfo(response, userToken));
        }

        /// <summary>
        /// Decodes the fixed record relative to baseOffset. The descriptor is at 0, and the value,
        /// minimum, maximum and default are UInt32 at 4, 8, 12 and 16. Four units characters follow
        /// at 24, then multiplier, divisor and base as UInt16 at 28, 30 and 32, a signed Int16
        /// offset at 34, and a 16-character name at 40. Bytes 20-23 and 36-39 are skipped.
        /// </summary>
        private ResponseMessage<DpiDiagnosticOnlineFull> InterpretReadFullInfo(OnlineResponseMessage response, Object userToken)
        {
            Int32 baseOffset = 0;
            // InterpretBaseDpi checks the reply status and moves baseOffset to where the record
            // begins. The 56 is the record size, ending with the name at 40 + 16.
            ResponseMessage<UInt16> result = InterpretBaseDpi<UInt16>(response, userToken, 56, ref baseOffset);
            DpiDiagnosticOnlineFull toRead = new DpiDiagnosticOnlineFull();
            if (!result.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo);
            }

            // This check covers the whole record past the header. With baseOffset 4 the name ends
            // at byte 60, so a 59-byte reply is rejected here rather than letting BitConverter or
            // GetString read past the array.
            if (response.ResponseData.Length < (56 + baseOffset))
            {
                result.ResultInfo = new ResultInfo(
                        new ResultInfoErrorText(
                            Resources.ResponseTooSmall_Header,
                            Resources.ResponseTooSmall_Message));
                return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo);
            }

            Byte[] data = response.ResponseData;
            // BitConverter reads each field in the host's byte order, little-endian on common .NET
            // platforms. The descriptor is read as a signed Int32 and cast to the enum.
            toRead.DpiDiagnosticDescriptor = (DpiDiagnosticDescriptor)BitConverter.ToInt32(data, baseOffset);
            toRead.DiagnosticValue = BitConverter.ToUInt32(data, baseOffset + 4);
            toRead.Minimum = BitConverter.ToUInt32(data, baseOffset + 8);
            toRead.Maximum = BitConverter.ToUInt32(data, baseOffset + 12);
            toRead.Default = BitConverter.ToUInt32(data, baseOffset + 16);
            // Units is a 4-byte text field at 24, placed between the default value and the
            // multiplier rather than next to the name.
            toRead.Units = OtherEncoding.WestEurope.GetString(data, baseOffset + 24, 4);
            toRead.Multiplier = BitConverter.ToUInt16(data, baseOffset + 28);
            toRead.Divisor = BitConverter.ToUInt16(data, baseOffset + 30);
            toRead.Base = BitConverter.ToUInt16(data, baseOffset + 32);
            // Offset is the only signed numeric field in the record.
            toRead.Offset = BitConverter.ToInt16(data, baseOffset + 34);
            toRead.DiagnosticName = OtherEncoding.WestEurope.GetString(data, baseOffset + 40, 16);

            // A successful result carries the reply's receive timestamp. The error paths above
            // return the status with no data and no timestamp.
            return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo, toRead, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// In this class, attribute 0 of an item instance is the fixed record. Attribute 1 is its
        /// value, 2 its international text and 3 its international record, as the builders below
        /// show.
        /// </summary>
        private DpiMessage MessageReadFullInfo(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Read;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x21;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = 0;
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// The diagnostic descriptor is cast to a DpiParameterDescriptor, so InterpretReadValue can
        /// size and decode the value exactly as it would for a parameter.
        /// </summary>
        public ResponseMessage<DpiParameterData> ReadValue(Byte portNumber, Boolean virtualPort, DpiDiagnosticDescriptor descriptor, UInt16 instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadValue(portNumber, virtualPort, instance, priority));
            return InterpretReadValue(response, (DpiParameterDescriptor)descriptor);
        }

        /// <summary>
        /// Takes the parameter descriptor directly and passes it as SendMessage's context.
        /// ReadValueHandler reads it back from response.UserToken.
        /// </summary>
        public void ReadValue(
                Byte portNumber, Boolean virtualPort, UInt16 instance,
                Object userToken, DpiParameterDescriptor descriptor, MessagePriority priority,
                Response<DpiParameterData> clientCallback)
        {
            SendMessage(
                    userToken, descriptor, clientCallback,
                    ReadValueHandler,
                    MessageReadValue(portNumber, virtualPort, instance, priority));
        }

        /// <summary>
        /// Writes attribute 1, the same attribute ReadValue reads.
        /// </summary>
        public ResponseMessage<DpiParameterData> WriteValue(Byte portNumber, Boolean virtualPort, UInt16 instance, DpiParameterData data, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageWriteValue(portNumber, virtualPort, instance, data, priority));
            // The written data is set as the response's token before interpreting. This matches
            // the asynchronous overload, which passes data as SendMessage's context, so
            // InterpretBasicWrite finds the same value on both paths.
            response.UserToken = data;
            return InterpretBasicWrite<DpiParameterData>(response, null);
        }

        public void WriteValue(
                Byte portNumber, Boolean virtualPort, UInt16 instance, DpiParameterData data,
                Object userToken, MessagePriority priority,
                Response<DpiParameterData> clientCallback)
        {
            SendMessage(
                    userToken, data, clientCallback,
                    BasicWriteHandler<DpiParameterData>,
                    MessageWriteValue(portNumber, virtualPort, instance, data, priority));
        }

        private void ReadValueHandler(OnlineResponseMessage response, Object userToken, Response<DpiParameterData> clientCallback)
        {
            // The descriptor comes from response.UserToken, not from the caller's token. The
            // caller's token is put on the result afterwards because InterpretReadValue passes
            // null to InterpretBaseDpi.
            DpiParameterDescriptor descriptor = (DpiParameterDescriptor)response.UserToken;
            ResponseMessage<DpiParameterData> result = InterpretReadValue(response, descriptor);
            result.UserToken = userToken;
            clientCallback(result);
        }

        private ResponseMessage<DpiParameterData> InterpretReadValue(OnlineResponseMessage response, DpiParameterDescriptor descriptor)
        {
            Int32 baseOffset = 0;

            // The expected size comes from descriptor.GetDataSize(), so the same code decodes
            // values of whatever width the descriptor gives.
            ResponseMessage<DpiParameterData> result = InterpretBaseDpi<DpiParameterData>(response, null, descriptor.GetDataSize(), ref baseOffset);

            // On failure the result from InterpretBaseDpi is returned as it is, carrying its error
            // status.
            if (result.ResultInfo.IsSuccess)
            {
                result.ResponseData = DpiParameterData.Create(response.ResponseData, baseOffset, descriptor);
            }

            return result;
        }

        /// <summary>
        /// Attribute 1 of an item instance is the value that WriteValue also writes.
        /// </summary>
        private DpiMessage MessageReadValue(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Read;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x21;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = 1;
            msg.Priority = priority;
            return msg;
        }

        private DpiMessage MessageWriteValue(Byte portNumber, Boolean virtualPort, UInt16 instance, DpiParameterData data, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Write;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x21;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = 1;
            // The payload comes from data.GetBytesToWrite(). Every other field matches the value
            // read built by MessageReadValue.
            msg.ServiceData = data.GetBytesToWrite();
            msg.Priority = priority;
            return msg;
        }


        /// <summary>
        /// Reads attribute 2 of an instance, a reply holding the name and then the units, each
        /// pulled out by PullOutStringN.
        /// </summary>
        public ResponseMessage<InternationalDiagnosticText> ReadIntnlDiagnosticItemText(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadIntnlDiagnosticItemText(portNumber, virtualPort, instance, priority));
            return InterpretReadDiagnosticItemText(response, null);
        }

        public void ReadIntnlDiagnosticItemText(
                Byte portNumber, Boolean virtualPort, UInt16 instance,
                Object userToken, MessagePriority priority,
                Response<InternationalDiagnosticText> clientCallback)
        {
            SendMessage(
                    userToken, null, clientCallback,
                    ReadIntnlDiagnosticItemTextHandler,
                    MessageReadIntnlDiagnosticItemText(portNumber, virtualPort, instance, priority));
        }

        private void ReadIntnlDiagnosticItemTextHandler(OnlineResponseMessage response, Object userToken, Response<InternationalDiagnosticText> clientCallback)
        {
            clientCallback(InterpretReadDiagnosticItemText(response, userToken));
        }

        private ResponseMessage<InternationalDiagnosticText> InterpretReadDiagnosticItemText(OnlineResponseMessage response, Object userToken)
        {
            Int32 offsetToData = 0;

            // The base status is checked before the strings are parsed, so a base error is
            // returned as it is. A later string failure overrides a successful base status
            // through baseResult.ResultInfo.
            ResponseMessage<UInt16> baseResult = InterpretBaseDpi<UInt16>(response, userToken, -1, ref offsetToData);
            InternationalDiagnosticText idtRead = new InternationalDiagnosticText();
            if (!baseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<InternationalDiagnosticText>(userToken, baseResult.ResultInfo);
            }

            Byte[] data = response.ResponseData;
            // PullOutStringN advances offsetToData past the name, so the units string is read from
            // where the name ended. The two reads must stay in this order.
            ResponseMessage<String> nameRead = DpiCommTranslator.PullOutStringN(data, ref offsetToData);
            if (!nameRead.ResultInfo.IsSuccess)
            {
                baseResult.ResultInfo = nameRead.ResultInfo;
            }
            ResponseMessage<String> unitRead = DpiCommTranslator.PullOutStringN(data, ref offsetToData);
            if (!unitRead.ResultInfo.IsSuccess)
            {
                baseResult.ResultInfo = unitRead.ResultInfo;
            }
            // Both strings are stored even when one read failed, so a caller can receive partial
            // text together with an error status.
            idtRead.Name = nameRead.ResponseData;
            idtRead.Units = unitRead.ResponseData;
            
            return new ResponseMessage<InternationalDiagnosticText>(userToken, baseResult.ResultInfo, idtRead, response.ReceiveTimeStamp);
        }

        private DpiMessage MessageReadIntnlDiagnosticItemText(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Read;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x21;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = 2;
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// Reads attribute 3 of an instance: fixed numeric fields followed by name and units
        /// strings.
        /// </summary>
        public ResponseMessage<DpiDiagnosticOnlineFull> ReadIntnlFullInfo(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadIntnlFullInfo(portNumber, virtualPort, instance, priority));
            return InterpretReadIntnlFullInfo(response, null);
        }

        public void ReadIntnlFullInfo(
                Byte portNumber, Boolean virtualPort, UInt16 instance,
                Object userToken, MessagePriority priority,
                Response<DpiDiagnosticOnlineFull> clientCallback)
        {
            SendMessage(
                    userToken, null, clientCallback,
                    ReadIntnlFullInfoHandler,
                    MessageReadIntnlFullInfo(portNumber, virtualPort, instance, priority));
        }

        private void ReadIntnlFullInfoHandler(OnlineResponseMessage response, Object userToken, Response<DpiDiagnosticOnlineFull> clientCallback)
        {
            clientCallback(InterpretReadIntnlFullInfo(response, userToken));
        }

        /// <summary>
        /// Decodes the international record field by field, advancing offsetToData as it goes.
        /// Descriptor, value, minimum, maximum and default sit at 0, 4, 8, 12 and 16 from the
        /// start, followed by four skipped bytes. Multiplier, divisor and base are at 24, 26 and
        /// 28, a signed offset at 30, then four skipped bytes, an extended descriptor at 36, and
        /// the name and units strings from 40.
        /// </summary>
        private ResponseMessage<DpiDiagnosticOnlineFull> InterpretReadIntnlFullInfo(OnlineResponseMessage response, Object userToken)
        {
            Int32 offsetToData = 0;

            // Passes -1 rather than a byte count, unlike the 56 of the fixed record, because the
            // length of this reply varies with its two strings.
            ResponseMessage<UInt16> result = InterpretBaseDpi<UInt16>(response, userToken, -1, ref offsetToData);
            DpiDiagnosticOnlineFull toRead = new DpiDiagnosticOnlineFull();
            if (!result.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo);
            }

            Byte[] data = response.ResponseData;
            toRead.DpiDiagnosticDescriptor = (DpiDiagnosticDescriptor)BitConverter.ToUInt32(data, offsetToData);
            offsetToData += 4;

            toRead.DiagnosticValue = BitConverter.ToUInt32(response.ResponseData, offsetToData);
            offsetToData += 4;

            toRead.Minimum = BitConverter.ToUInt32(response.ResponseData, offsetToData);
            offsetToData += 4;

            toRead.Maximum = BitConverter.ToUInt32(response.ResponseData, offsetToData);
            offsetToData += 4;

            toRead.Default = BitConverter.ToUInt32(response.ResponseData, offsetToData);
            offsetToData += 4;

            // After bytes 20-23 are skipped the multiplier sits at 24. That is four bytes earlier
            // than in the fixed record, which keeps four units characters at 24.
            offsetToData += 2;

            offsetToData += 2;

            toRead.Multiplier = BitConverter.ToUInt16(data, offsetToData);
            offsetToData += 2;

            toRead.Divisor = BitConverter.ToUInt16(data, offsetToData);
            offsetToData += 2;

            toRead.Base = BitConverter.ToUInt16(data, offsetToData);
            offsetToData += 2;

            toRead.Offset = BitConverter.ToInt16(data, offsetToData);
            offsetToData += 2;

            // Bytes 32-35 are skipped before the extended descriptor, which the fixed record does
            // not carry.
            offsetToData += 4;

            toRead.DpiDiagnosticExtendedDescriptor = (DpiDiagnosticExtendedDescriptor)BitConverter.ToUInt32(data, offsetToData);
            offsetToData += 4;

            // If both string reads fail, the units error is the one reported because it is
            // assigned last. A name error alone survives a successful units read.
            ResponseMessage<String> nameRead = DpiCommTranslator.PullOutStringN(data, ref offsetToData);
            if (!nameRead.ResultInfo.IsSuccess)
            {
                result.ResultInfo = nameRead.ResultInfo;
            }
            ResponseMessage<String> unitRead = DpiCommTranslator.PullOutStringN(data, ref offsetToData);
            if (!unitRead.ResultInfo.IsSuccess)
            {
                result.ResultInfo = unitRead.ResultInfo;
            }
            toRead.DiagnosticName = nameRead.ResponseData;
            toRead.Units = unitRead.ResponseData;

            return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo, toRead, response.ReceiveTimeStamp);
        }

        private DpiMessage MessageReadIntnlFullInfo(Byte portNumber, Boolean virtualPort, UInt16 instance, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Read;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x21;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = 3;
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// Makes sure the enum offset is known before any request is built. On first use it reads
        /// the offset synchronously at high priority, and if that fails it returns the error
        /// without sending any enum request.
        /// </summary>
        public ResponseMessage<List<KeyValuePair<Byte, String>>> ReadEnumText(Byte portNumber, Boolean virtualPort, UInt16 parameter, Byte minimumValue, Byte maximumValue, ProgressTask progressTask)
        {
            ResponseMessage<UInt16> readOffset;
            if (m_enumOffset < 0)
            {
                 readOffset= ReadEnumOffset(portNumber, virtualPort, MessagePriority.High);
                if (!readOffset.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<KeyValuePair<Byte, String>>> (
                            readOffset.ResultInfo);
                }
            }
            // A new reader per call keeps the per-call range and owner out of the translator's own
            // fields.
            EnumTextReader reader = new EnumTextReader();
            return reader.ReadEnumText(this, portNumber, virtualPort, parameter, minimumValue, maximumValue, progressTask);
        }

        /// <summary>
        /// Reads a range of enum values of one parameter, one request per value, and returns
        /// value-text pairs with the 12-byte text of each.
        /// </summary>
        private class EnumTextReader : MultiMessage<KeyValuePair<Byte, String>>
        {
            /// <summary>
            /// Minimum of the range, used to turn each reply's attribute number back into a list
            /// index.
            /// </summary>
            private Int32 m_minValue;
            private DpiDiagnosticsDpiTranslator m_owner;
            public ResponseMessage<List<KeyValuePair<Byte, String>>> ReadEnumText(DpiDiagnosticsDpiTranslator owner, Byte portNumber, Boolean virtualPort, UInt16 parameter, Byte minimumValue, Byte maximumValue, ProgressTask progressTask)
            {
                m_owner = owner;
                m_minValue = minimumValue;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                // The counter is Int32 so that a range ending at 255 stops; a Byte counter would
                // wrap to 0 and loop forever. If minimumValue is above maximumValue no request is
                // queued.
                for (Int32 value = minimumValue; value <= maximumValue; value++)
                {
                    messages.Add(owner.MessageReadEnumText(portNumber, virtualPort, parameter, (Byte)value));
                }
                return ReadData(owner.Connection, messages, progressTask);
            }
            /// <summary>
            /// The list slot comes from the attribute of the request that produced this reply, not
            /// from arrival order. With minimumValue 3, the reply for attribute 5 goes to index 2.
            /// </summary>
            protected override ResponseMessage<KeyValuePair<Byte, String>> InterpretResponse(OnlineResponseMessage response, Int32 messageSentIndex, out Int32 listIndex)
            {
                Int32 baseOffset = 0;
                Byte attribute = ((DpiMessage)response.OriginalMessage).AttributeNumber;
                listIndex = attribute - m_minValue;
                // Expects 12 bytes of text after the header. On error only the status is returned
                // for this slot, with no pair.
                ResultInfo resultInfo = m_owner.InterpretBaseDpi<Int32>(response, null, 12, ref baseOffset).ResultInfo;
                if (!resultInfo.IsSuccess)
                {
                    return new ResponseMessage<KeyValuePair<Byte, String>>(resultInfo);
                }
                // The key is the enum value itself and the value is its 12 bytes decoded with the
                // West European encoding. DateTime.MinValue stands in as the timestamp.
                return new ResponseMessage<KeyValuePair<Byte, String>> (
                        new KeyValuePair<Byte, String>(
                            attribute,
                            OtherEncoding.WestEurope.GetString(response.ResponseData, baseOffset, 12)),
                        DateTime.MinValue);
            }
            /// <summary>
            /// This override does nothing, so progress updates routed through it for this reader
            /// are dropped.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, Double percentDone, Int32 messagesReceived)
            {
            }
        }
        /// <summary>
        /// Enum texts come from class 0x05. The instance is the parameter number plus the cached
        /// offset, and the attribute is the enum value. For parameter 10 and offset 200 the
        /// instance is 210. The UInt16 sum wraps past 65535 unless checked arithmetic is on.
        /// </summary>
        DpiMessage MessageReadEnumText(Byte portNumber, Boolean virtualPort, UInt16 parameter, Byte enumToGet)
        {
            DpiMessage result = new DpiMessage();
            result.ServiceType = DpiService.Read;
            result.Path = MessagePath(portNumber, virtualPort);
            result.ClassNumber = 0x05;
            parameter += (UInt16)m_enumOffset;
            result.InstanceNumber = parameter;
            result.AttributeNumber = enumToGet;
            return result;
        }

        /// <summary>
        /// Same guard as ReadEnumText, needed because the international builder also adds the
        /// offset to the parameter number.
        /// </summary>
        public ResponseMessage<List<KeyValuePair<Byte, String>>> ReadIntnlEnumText(Byte portNumber, Boolean virtualPort, UInt16 parameter, Byte minimumValue, Byte maximumValue, ProgressTask progressTask)
        {
            ResponseMessage<UInt16> readOffset;
            if (m_enumOffset < 0)
            {
                readOffset = ReadEnumOffset(portNumber, virtualPort, MessagePriority.High);
                if (!readOffset.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<KeyValuePair<Byte, String>>>(
                            readOffset.ResultInfo);
                }
            }
            IntnlEnumTextReader reader = new IntnlEnumTextReader();
            return reader.ReadEnumText(this, portNumber, virtualPort, parameter, minimumValue, maximumValue, progressTask);
        }

        /// <summary>
        /// Works like EnumTextReader, but each reply is a string of varying length read by
        /// InterpretStringNRead rather than a fixed 12-byte field.
        /// </summary>
        private class IntnlEnumTextReader : MultiMessage<KeyValuePair<Byte, String>> {
            private Int32 m_minValue;
            private DpiDiagnosticsDpiTranslator m_owner;
            public ResponseMessage<List<KeyValuePair<Byte, String>>> ReadEnumText(DpiDiagnosticsDpiTranslator owner, Byte portNumber, Boolean virtualPort, UInt16 parameter, Byte minimumValue, Byte maximumValue, ProgressTask progressTask)
            {
                m_owner = owner;
                m_minValue = minimumValue;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                for (Int32 value = minimumValue; value <= maximumValue; value++)
                {
                    messages.Add(owner.MessageReadIntnlEnumText(portNumber, virtualPort, parameter, (Byte)value));
                }
                return ReadData(owner.Connection, messages, progressTask);
            }
            protected override ResponseMessage<KeyValuePair<Byte, String>> InterpretResponse(OnlineResponseMessage response, Int32 messageSentIndex, out Int32 listIndex)
            {
                Byte attribute = ((DpiMessage)response.OriginalMessage).AttributeNumber;
                // Same attribute-based slotting as EnumTextReader: with minimumValue 0, attribute
                // 4 goes to index 4.
                listIndex = attribute - m_minValue;
                ResponseMessage<String> sread = m_owner.InterpretStringNRead(response, null);
                if (!sread.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<KeyValuePair<Byte, String>>(sread.ResultInfo);
                }

                return new ResponseMessage<KeyValuePair<Byte, String>> (
                        new KeyValuePair<Byte, String>(attribute, sread.ResponseData),
                        DateTime.MinValue);
            }
            protected override void UpdateProgress(ProgressTask progressTask, Double percentDone, Int32 messagesReceived)
            {
            }
        }
        /// <summary>
        /// International texts come from class 0x29, addressed as in MessageReadEnumText: the
        /// parameter plus the offset is the instance, and the enum value is the attribute.
        /// </summary>
        private DpiMessage MessageReadIntnlEnumText(Byte portNumber, Boolean virtualPort, UInt16 parameter, Byte enumToGet)
        {
            DpiMessage result = new DpiMessage();
            result.ServiceType = DpiService.Read;
            result.Path = MessagePath(portNumber, virtualPort);
            result.ClassNumber = 0x29;
            parameter += (UInt16)m_enumOffset;
            result.InstanceNumber = parameter;
            result.AttributeNumber = enumToGet;
            return result;
        }

        /// <summary>
        /// Reads the international record of instances 1 to numberOfParameter in one bulk
        /// operation. Unlike the enum readers it needs no offset.
        /// </summary>
        public ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllIntnlOnlineReadFull(Byte portNumber, Boolean virtualPort, UInt16 numberOfParameter, ProgressTask progressTask)
        {
            IntnlOnlineFullReader reader = new IntnlOnlineFullReader();
            return reader.ReadAllOnlineFull(this, portNumber, virtualPort, numberOfParameter, progressTask);
        }
        /// <summary>
        /// Decodes replies inline rather than through InterpretReadIntnlFullInfo, so a change to
        /// the international layout must be made in both places.
        /// </summary>
        private class IntnlOnlineFullReader : MultiMessage<DpiDiagnosticOnlineFull>
        {
            private Int32 m_numberOfDiagnostics;
            private Boolean m_isVirtual;
            private DpiDiagnosticsDpiTranslator m_owner;
            public ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllOnlineFull(DpiDiagnosticsDpiTranslator owner, Byte portNumber, Boolean virtualPort, UInt16 numberOfDiagnostics, ProgressTask progressTask)
            {
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_numberOfDiagnostics = numberOfDiagnostics;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                // Reports 0% before any request is queued. With messagesReceived 0, the text names
                // item 1.
                UpdateProgress(progressTask, 0.0, 0);
                // Instances are numbered from 1, and a count of 0 queues nothing.
                for (Int32 diagnostic = 1; diagnostic <= numberOfDiagnostics; diagnostic++)
                {
                    messages.Add(owner.MessageReadIntnlFullInfo(portNumber, virtualPort, (UInt16)diagnostic, MessagePriority.High));
                }
                return ReadData(owner.Connection, messages, progressTask);
            }
            protected override ResponseMessage<DpiDiagnosticOnlineFull> InterpretResponse(OnlineResponseMessage response, Int32 messageSentIndex, out Int32 listIndex)
            {
                // Replies are slotted by send order, so instance n lands at index n - 1.
                listIndex = messageSentIndex;
                Int32 baseOffset = 0;
                DpiDiagnosticOnlineFull toRead = new DpiDiagnosticOnlineFull();
                // The base check uses the final result type so its error result can be returned
                // directly. ResponseData is filled only after the numeric fields have been read.
                ResponseMessage<DpiDiagnosticOnlineFull> result = m_owner.InterpretBaseDpi<DpiDiagnosticOnlineFull>(response, null, -1, ref baseOffset);
                if (result.ResultInfo.IsSuccess)
                {
                    Byte[] data = response.ResponseData;
                    // Rejects replies shorter than 57 bytes in all, before any field is read,
                    // returning NotEnoughData with an empty header.
                    if (data.Length < 57)
                    {
                        result.ResultInfo = new ResultInfo(
                                new ResultInfoErrorText(
                                    String.Empty,
                                    Resources.NotEnoughData));
                        return result;
                    }
                    
                    toRead.DpiDiagnosticDescriptor = (DpiDiagnosticDescriptor)BitConverter.ToUInt32(data, baseOffset);
                    baseOffset += 4;

                    toRead.DiagnosticValue = BitConverter.ToUInt32(response.ResponseData, baseOffset);
                    baseOffset += 4;

                    toRead.Minimum = BitConverter.ToUInt32(response.ResponseData, baseOffset);
                    baseOffset += 4;

                    toRead.Maximum = BitConverter.ToUInt32(response.ResponseData, baseOffset);
                    baseOffset += 4;

                    toRead.Default = BitConverter.ToUInt32(response.ResponseData, baseOffset);
                    baseOffset += 4;

                    // Same layout as InterpretReadIntnlFullInfo: bytes 20-23 are skipped and the
                    // multiplier sits at 24.
                    baseOffset += 2;
                    baseOffset += 2;

                    toRead.Multiplier = BitConverter.ToUInt16(data, baseOffset);
                    baseOffset += 2;

                    toRead.Divisor = BitConverter.ToUInt16(data, baseOffset);
                    baseOffset += 2;

                    toRead.Base = BitConverter.ToUInt16(data, baseOffset);
                    baseOffset += 2;

                    toRead.Offset = BitConverter.ToInt16(data, baseOffset);
                    baseOffset += 2;

                    baseOffset += 4;

                    toRead.DpiDiagnosticExtendedDescriptor = (DpiDiagnosticExtendedDescriptor)BitConverter.ToUInt32(data, baseOffset);
                    baseOffset += 4;

                    // As in InterpretReadIntnlFullInfo, a failed string read keeps the record but
                    // marks the result with the later failure.
                    ResponseMessage<String> nameRead = DpiCommTranslator.PullOutStringN(data, ref baseOffset);
                    if (!nameRead.ResultInfo.IsSuccess)
                    {
                        result.ResultInfo = nameRead.ResultInfo;
                    }
                    ResponseMessage<String> unitRead = DpiCommTranslator.PullOutStringN(data, ref baseOffset);
                    if (!unitRead.ResultInfo.IsSuccess)
                    {
                        result.ResultInfo = unitRead.ResultInfo;
                    }
                    toRead.DiagnosticName = nameRead.ResponseData;
                    toRead.Units = unitRead.ResponseData;

                    // The record is attached even when a string read failed, so partial names or
                    // units come back along with the error.
                    result.ResponseData = toRead;
                }
                return result;
            }
            protected override void UpdateProgress(ProgressTask progressTask, Double percentDone, Int32 messagesReceived)
            {
                // messagesReceived + 1 names the item now being read, so after 4 replies the text
                // shows 5. The host text is used for virtual ports.
                progressTask.UpdateCompletion(
                        percentDone,
                        String.Format(m_isVirtual ? Resources.SettingUpHostDiagnostic : Resources.SettingUpDiagnostic, messagesReceived + 1)
                        );
            }
        }

        /// <summary>
        /// Bulk read of the fixed record for instances 1 to numberOfDiagnostic at high priority,
        /// with progress reported through the given task.
        /// </summary>
        public ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllOnlineFull(Byte portNumber, Boolean virtualPort, UInt16 numberOfDiagnostic, ProgressTask progressTask)
        {
            OnlineFullReader reader = new OnlineFullReader();
            return reader.ReadAllOnlineFull(this, portNumber, virtualPort, numberOfDiagnostic, progressTask);
        }

        /// <summary>
        /// Unlike IntnlOnlineFullReader, this reader decodes each reply through the translator's
        /// InterpretReadOnlineReadFull, so it follows any change made to that method.
        /// </summary>
        private class OnlineFullReader : MultiMessage<DpiDiagnosticOnlineFull>
        {
            private Int32 m_numberOfDiagnostics;
            private Byte m_portNumber;
            private Boolean m_isVirtual;
            private DpiDiagnosticsDpiTranslator m_owner;
            private ProgressTask m_progressTask;
            public ResponseMessage<List<DpiDiagnosticOnlineFull>> ReadAllOnlineFull(DpiDiagnosticsDpiTranslator owner, Byte portNumber, Boolean virtualPort, UInt16 numberOfDiagnostics, ProgressTask progressTask)
            {
                m_progressTask = progressTask;
                m_portNumber = portNumber;
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_numberOfDiagnostics = numberOfDiagnostics;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                UpdateProgress(progressTask, 0.0, 0);
                for (Int32 diagnostic = 1; diagnostic <= numberOfDiagnostics; diagnostic++)
                {
                    messages.Add(owner.MessageReadFullInfo(portNumber, virtualPort, (UInt16)diagnostic, MessagePriority.High));
                }
                return ReadData(owner.Connection, messages, progressTask);
            }
            protected override ResponseMessage<DpiDiagnosticOnlineFull> InterpretResponse(OnlineResponseMessage response, Int32 messageSentIndex, out Int32 listIndex)
            {
                // Slotted by send order: instance n at index n - 1.
                listIndex = messageSentIndex;
                ResponseMessage<DpiDiagnosticOnlineFull> result = m_owner.InterpretReadOnlineReadFull(response, null);
                return result;
            }
            protected override void UpdateProgress(ProgressTask progressTask, Double percentDone, Int32 messagesReceived)
            {
                progressTask.UpdateCompletion(
                        percentDone,
                        String.Format(m_isVirtual ? Resources.SettingUpHostDiagnostic : Resources.SettingUpDiagnostic, messagesReceived + 1)
                        );
            }
        }

        /// <summary>
        /// Synchronous single read of the fixed record at high priority, decoded by the same method
        /// the bulk reader uses.
        /// </summary>
        public ResponseMessage<DpiDiagnosticOnlineFull> ReadOnlineReadFull(Byte portNumber, Boolean virtualPort, UInt16 instance)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadFullInfo(portNumber, virtualPort, instance, MessagePriority.High));
            return InterpretReadOnlineReadFull(response, null);
        }

        /// <summary>
        /// Parses the same fixed 56-byte layout as InterpretReadFullInfo, so a layout change must
        /// be made in both.
        /// </summary>
        private ResponseMessage<DpiDiagnosticOnlineFull> InterpretReadOnlineReadFull(OnlineResponseMessage response, Object userToken)
        {
            Int32 baseOffset = 0;
            ResponseMessage<UInt16> result = InterpretBaseDpi<UInt16>(response, userToken, 56, ref baseOffset);
            DpiDiagnosticOnlineFull toRead = new DpiDiagnosticOnlineFull();
            if (!result.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo);
            }

            // With baseOffset 2, for example, the reply must hold at least 58 bytes.
            if (response.ResponseData.Length < (56 + baseOffset))
            {
                result.ResultInfo = new ResultInfo(
                        new ResultInfoErrorText(
                            Resources.ResponseTooSmall_Header,
                            Resources.ResponseTooSmall_Message));
                return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo);
            }

            Byte[] data = response.ResponseData;
            toRead.DpiDiagnosticDescriptor = (DpiDiagnosticDescriptor)BitConverter.ToInt32(data, baseOffset);
            toRead.DiagnosticValue = BitConverter.ToUInt32(data, baseOffset + 4);
            toRead.Minimum = BitConverter.ToUInt32(data, baseOffset + 8);
            toRead.Maximum = BitConverter.ToUInt32(data, baseOffset + 12);
            toRead.Default = BitConverter.ToUInt32(data, baseOffset + 16);
            toRead.Units = OtherEncoding.WestEurope.GetString(data, baseOffset + 24, 4);
            toRead.Multiplier = BitConverter.ToUInt16(data, baseOffset + 28);
            toRead.Divisor = BitConverter.ToUInt16(data, baseOffset + 30);
            toRead.Base = BitConverter.ToUInt16(data, baseOffset + 32);
            toRead.Offset = BitConverter.ToInt16(data, baseOffset + 34);
            toRead.DiagnosticName = OtherEncoding.WestEurope.GetString(data, baseOffset + 40, 16);

            return new ResponseMessage<DpiDiagnosticOnlineFull>(userToken, result.ResultInfo, toRead, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Reads attribute 6 of an instance in class 0x03 over the same port path as the other
        /// builders.
        /// </summary>
        private DpiMessage MessageReadOfflineReadFull(Byte portNumber, Boolean virtualPort, UInt16 instance)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.Read;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = 0x03;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = 0x06;
            return msg;
        }
    }
}
