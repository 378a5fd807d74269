/*
 * Builds DPI request messages that read device, component and flash object attributes and
 * user-definable text through a port, sends them, and decodes the replies into typed results. Most
 * reads follow one chain: a public method builds a DpiMessage with a Get...Message factory and
 * passes it to SendMessage together with a handler. The handler runs the matching Interpret...
 * method and hands the ResponseMessage to the caller's callback. Two reads use SendSynchronous
 * instead and return the decoded result directly. Every interpreter first calls InterpretBaseDpi
 * with an expected payload length, and it decodes the bytes only when ResultInfo.IsSuccess is set.
 * The class keeps no fields, so calls share no state and need no particular order.
 */
using System;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
/// <summary>
/// Adds DPI extension reads and writes to the DsiCommTranslator base, which does all sending and
/// the common response check; this class only builds requests and decodes payloads.
/// </summary>
internal class DsiDpiExtensionsDpiTranslator : DsiCommTranslator, IDsiDpiExtensionsTranslator
    {
        public DsiDpiExtensionsDpiTranslator()
        {
        }

        #region Translator

        /// <summary>
        /// Reports DPI support unconditionally, because nothing in this class could turn it off.
        /// </summary>
        public bool DpiSupported =>
            true;

        /// <summary>
        /// Returns a fresh instance; the class has no fields, so the clone has nothing to copy.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DsiDpiExtensionsDpiTranslator();
        }

        #endregion

        #region IDsiDpiExtensionsTranslator

        /// <summary>
        /// Asynchronous read of a 32-bit value from the device behind portNumber. userToken goes to
        /// SendMessage unchanged, and the second argument is null here; the write methods put their
        /// text in that slot instead.
        /// </summary>
        public void ReadDpiSerialNumber(byte portNumber, object userToken, MessagePriority priority, Response<uint> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiSerialNumberHandler,
                GetDpiSerialNumberMessage(portNumber, priority)
            );
        }
        /// <summary>
        /// Only adapts the raw response to the typed callback, so all decoding stays in the
        /// interpreter below.
        /// </summary>
        private void ReadDpiSerialNumberHandler(OnlineResponseMessage response, object userToken, Response<uint> callback)
        {
            callback(InterpretDpiSerialNumber(response, userToken));
        }
        /// <summary>
        /// Expects a four-byte payload. On success it reads those bytes at dataOffset as a UInt32
        /// in the host's byte order through BitConverter; for example, bytes 78 56 34 12 give
        /// 0x12345678 on a little-endian machine. On failure ResponseData keeps whatever
        /// InterpretBaseDpi set, so callers must check ResultInfo first.
        /// </summary>
        private ResponseMessage<uint> InterpretDpiSerialNumber(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 4;

            var dataOffset = 0;
            // dataOffset is passed by ref so the base check can set where the payload starts, and
            // the decode below reads from that offset rather than from zero.
            var responseMessage = InterpretBaseDpi<uint>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = BitConverter.ToUInt32(response.ResponseData, dataOffset);
            }
            return responseMessage;
        }
        /// <summary>
        /// Addresses instance 0 of class 0x01 through a subnet-address path segment built from the
        /// port number, and attribute 0x12 selects the value. CreateMessageMode is the service that
        /// every read factory in this class sets.
        /// </summary>
        private static DpiMessage GetDpiSerialNumberMessage(byte portNumber, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = 0x0000;
            dpiMessage.AttributeNumber = 0x12;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        /// <summary>
        /// Uses the same chain as the serial-number read, but the result is a single byte.
        /// </summary>
        public void ReadDpiNumberOfComponents(byte portNumber, object userToken, MessagePriority priority, Response<byte> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiNumberOfComponentsHandler,
                GetDpiNumberOfComponentsMessage(portNumber, priority)
            );
        }
        private void ReadDpiNumberOfComponentsHandler(OnlineResponseMessage response, object userToken, Response<byte> callback)
        {
            callback(InterpretDpiNumberOfComponents(response, userToken));
        }
        /// <summary>
        /// Expects one payload byte and takes it as-is at dataOffset, so the result ranges from 0
        /// to 255.
        /// </summary>
        private ResponseMessage<byte> InterpretDpiNumberOfComponents(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 1;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<byte>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = response.ResponseData[dataOffset];
            }
            return responseMessage;
        }
        /// <summary>
        /// Uses the same class 0x01 and attribute 0x04 as GetDpiComponentRevisionMessage. Only the
        /// instance differs: fixed at 0 here, and the caller's component instance there.
        /// </summary>
        private static DpiMessage GetDpiNumberOfComponentsMessage(byte portNumber, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = 0x0000;
            dpiMessage.AttributeNumber = 0x04;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        /// <summary>
        /// Reads the fixed-width name of one component, which dpiComponentInstance selects.
        /// </summary>
        public void ReadDpiComponentName(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiComponentNameHandler,
                GetDpiComponentNameMessage(portNumber, dpiComponentInstance, priority)
            );
        }
        private void ReadDpiComponentNameHandler(OnlineResponseMessage response, object userToken, Response<string> callback)
        {
            callback(InterpretDpiComponentName(response, userToken));
        }
        /// <summary>
        /// Decodes exactly 32 bytes with the WestEurope encoding and does not trim them. Trailing
        /// spaces or nulls in the reply therefore stay in the string, unlike the user-definable
        /// text reads, which call TrimNullWhite.
        /// </summary>
        private ResponseMessage<string> InterpretDpiComponentName(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 32;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<string>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = OtherEncoding.WestEurope.GetString(response.ResponseData, dataOffset, expectedDataLength);
            }
            return responseMessage;
        }
        private static DpiMessage GetDpiComponentNameMessage(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = dpiComponentInstance;
            dpiMessage.AttributeNumber = 0x03;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// Reads the variable-length name of the same component, decoded as a StringN rather than
        /// as a fixed 32-byte field.
        /// </summary>
        public void ReadDpiComponentInternationalName(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiComponentInternationalNameHandler,
                GetDpiComponentInternationalNameMessage(portNumber, dpiComponentInstance, priority)
            );
        }
        private void ReadDpiComponentInternationalNameHandler(OnlineResponseMessage response, object userToken, Response<string> callback)
        {
            callback(InterpretDpiComponentInternationalName(response, userToken));
        }
        /// <summary>
        /// The result needs both a passing base check and a successful TryGetStringN on the
        /// payload. If parsing fails, ResultInfo still shows the base check's success, but
        /// ResponseData is never assigned here.
        /// </summary>
        private ResponseMessage<string> InterpretDpiComponentInternationalName(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = -1; // variable length StringN data is expected

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<string>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess
                && DpiMessage.TryGetStringN(response.ResponseData, ref dataOffset, out string name))
            {
                responseMessage.ResponseData = name;
            }
            return responseMessage;
        }
        private static DpiMessage GetDpiComponentInternationalNameMessage(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = dpiComponentInstance;
            dpiMessage.AttributeNumber = 0x09;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        /// <summary>
        /// Asynchronous read of a 16-bit revision for one component instance.
        /// </summary>
        public void ReadDpiComponentRevision(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiComponentRevisionHandler,
                GetDpiComponentRevisionMessage(portNumber, dpiComponentInstance, priority)
            );
        }
        private void ReadDpiComponentRevisionHandler(OnlineResponseMessage response, object userToken, Response<ushort> callback)
        {
            callback(InterpretDpiComponentRevision(response, userToken));
        }
        /// <summary>
        /// Decodes two payload bytes with BitConverter.ToUInt16 in host byte order; for example, 05
        /// 02 gives 0x0205 (517) on a little-endian machine.
        /// </summary>
        private ResponseMessage<ushort> InterpretDpiComponentRevision(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 2;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<ushort>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataOffset);
            }
            return responseMessage;
        }
        /// <summary>
        /// Has the same class and attribute as GetDpiNumberOfComponentsMessage but addresses the
        /// given component instance instead of instance 0.
        /// </summary>
        private static DpiMessage GetDpiComponentRevisionMessage(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = dpiComponentInstance;
            dpiMessage.AttributeNumber = 0x04;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        /// <summary>
        /// Asynchronous single-byte read for one component instance at attribute 0x05.
        /// </summary>
        public void ReadDpiComponentHardwareChangeNumber(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiComponentHardwareChangeNumberHandler,
                GetDpiComponentHardwareChangeNumberMessage(portNumber, dpiComponentInstance, priority)
            );
        }
        private void ReadDpiComponentHardwareChangeNumberHandler(OnlineResponseMessage response, object userToken, Response<byte> callback)
        {
            callback(InterpretDpiComponentHardwareChangeNumber(response, userToken));
        }
        /// <summary>
        /// Decodes exactly like the component-count interpreter: one byte at dataOffset.
        /// </summary>
        private ResponseMessage<byte> InterpretDpiComponentHardwareChangeNumber(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 1;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<byte>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = response.ResponseData[dataOffset];
            }
            return responseMessage;
        }
        /// <summary>
        /// Class 0x01, attribute 0x05 is also what GetUserDefinableTextMessage uses at instance 0.
        /// Passing dpiComponentInstance 0 here therefore builds the same request as the
        /// user-definable text read.
        /// </summary>
        private static DpiMessage GetDpiComponentHardwareChangeNumberMessage(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = dpiComponentInstance;
            dpiMessage.AttributeNumber = 0x05;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        /// <summary>
        /// Asynchronous one-byte read at attribute 0x07 of the given component instance. The public
        /// name lacks the "Component" part that its helper methods carry.
        /// </summary>
        public void ReadDpiNumberOfFlashObjects(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiComponentNumberOfFlashObjectsHandler,
                GetDpiComponentNumberOfFlashObjectsMessage(portNumber, dpiComponentInstance, priority)
            );
        }
        private void ReadDpiComponentNumberOfFlashObjectsHandler(OnlineResponseMessage response, object userToken, Response<byte> callback)
        {
            callback(InterpretDpiComponentNumberOfFlashObjects(response, userToken));
        }
        /// <summary>
        /// Expects one payload byte, returned unchanged, so the result ranges from 0 to 255.
        /// </summary>
        private ResponseMessage<byte> InterpretDpiComponentNumberOfFlashObjects(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 1;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<byte>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = response.ResponseData[dataOffset];
            }
            return responseMessage;
        }
        private static DpiMessage GetDpiComponentNumberOfFlashObjectsMessage(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = dpiComponentInstance;
            dpiMessage.AttributeNumber = 0x07;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        /// <summary>
        /// Synchronous path that returns the decoded result instead of calling back. The
        /// interpreter gets a null userToken because this path has no caller token to forward.
        /// </summary>
        public ResponseMessage<ushort> ReadDpiFirstFlashObjectInstance(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
        {
            var message = GetDpiComponentFirstFlashObjectInstanceMessage(portNumber, dpiComponentInstance, priority);
            OnlineResponseMessage onlineResponse = SendSynchronous(message);
            ResponseMessage<ushort> responseMessage = InterpretDpiComponentFirstFlashObjectInstance(onlineResponse, null);
            return responseMessage;
        }
        private void ReadDpiComponentFirstFlashObjectInstanceHandler(OnlineResponseMessage response, object userToken, Response<ushort> callback)
        {
            callback(InterpretDpiComponentFirstFlashObjectInstance(response, userToken));
        }
        /// <summary>
        /// Two payload bytes are decoded as a ushort in host byte order, the same as the revision
        /// reads.
        /// </summary>
        private ResponseMessage<ushort> InterpretDpiComponentFirstFlashObjectInstance(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 2;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<ushort>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataOffset);
            }
            return responseMessage;
        }
        /// <summary>
        /// Attribute 0x06 of class 0x01 at the given component instance.
        /// </summary>
        private static DpiMessage GetDpiComponentFirstFlashObjectInstanceMessage(byte portNumber, ushort dpiComponentInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = dpiComponentInstance;
            dpiMessage.AttributeNumber = 0x06;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// Flash object requests switch from class 0x01 to class 0x15 and take a flash object
        /// instance in place of a component instance.
        /// </summary>
        public void ReadDpiFlashObjectName(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiFlashObjectNameHandler,
                GetDpiFlashObjectNameMessage(portNumber, dpiFlashObjInstance, priority)
            );
        }
        private void ReadDpiFlashObjectNameHandler(OnlineResponseMessage response, object userToken, Response<string> callback)
        {
            callback(InterpretDpiFlashObjectName(response, userToken));
        }
        /// <summary>
        /// The string length is not fixed. It is the first byte of ResponseData minus 2, read
        /// starting at dataOffset; for example, a first byte of 18 yields a 16-byte string. The
        /// length byte always comes from index 0, whatever dataOffset is, and the text is not
        /// trimmed.
        /// </summary>
        private ResponseMessage<string> InterpretDpiFlashObjectName(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = -1; // single byte length consuming the remaining bytes is expected

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<string>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = OtherEncoding.WestEurope.GetString(response.ResponseData, dataOffset, response.ResponseData[0] - 2);
            }
            return responseMessage;
        }
        /// <summary>
        /// Class 0x15, attribute 0x01 at the flash object instance.
        /// </summary>
        private static DpiMessage GetDpiFlashObjectNameMessage(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x15;
            dpiMessage.InstanceNumber = dpiFlashObjInstance;
            dpiMessage.AttributeNumber = 0x01;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// Asynchronous read of the flash object's name as a variable-length StringN.
        /// </summary>
        public void ReadDpiFlashObjectInternationalName(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiFlashObjectInternationalNameHandler,
                GetDpiFlashObjectInternationalNameMessage(portNumber, dpiFlashObjInstance, priority)
            );
        }
        private void ReadDpiFlashObjectInternationalNameHandler(OnlineResponseMessage response, object userToken, Response<string> callback)
        {
            callback(InterpretDpiFlashObjectInternationalName(response, userToken));
        }
        /// <summary>
        /// Gated the same way as the component international name: ResponseData is set only when
        /// the base check passes and TryGetStringN parses the payload.
        /// </summary>
        private ResponseMessage<string> InterpretDpiFlashObjectInternationalName(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = -1; // variable length StringN data is expected

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<string>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess
                && DpiMessage.TryGetStringN(response.ResponseData, ref dataOffset, out string name))
            {
                responseMessage.ResponseData = name;
            }
            return responseMessage;
        }
        /// <summary>
        /// Class 0x15, attribute 0x05 at the flash object instance.
        /// </summary>
        private static DpiMessage GetDpiFlashObjectInternationalNameMessage(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x15;
            dpiMessage.InstanceNumber = dpiFlashObjInstance;
            dpiMessage.AttributeNumber = 0x05;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// Asynchronous read of a 16-bit value at attribute 0x02 of the flash object.
        /// </summary>
        public void ReadDpiFlashObjectRevision(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiFlashObjectRevisionHandler,
                GetDpiFlashObjectRevisionMessage(portNumber, dpiFlashObjInstance, priority)
            );
        }
        private void ReadDpiFlashObjectRevisionHandler(OnlineResponseMessage response, object userToken, Response<ushort> callback)
        {
            callback(InterpretDpiFlashObjectRevision(response, userToken));
        }
        /// <summary>
        /// Reads two bytes at dataOffset as a ushort in host byte order.
        /// </summary>
        private ResponseMessage<ushort> InterpretDpiFlashObjectRevision(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 2;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<ushort>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataOffset);
            }
            return responseMessage;
        }
        /// <summary>
        /// Class 0x15, attribute 0x02 at the flash object instance.
        /// </summary>
        private static DpiMessage GetDpiFlashObjectRevisionMessage(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x15;
            dpiMessage.InstanceNumber = dpiFlashObjInstance;
            dpiMessage.AttributeNumber = 0x02;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// Synchronous read at attribute 0x04 of the flash object. It returns the decoded result
        /// directly, with a null userToken passed to the interpreter.
        /// </summary>
        public ResponseMessage<ushort> ReadDpiFlashObjectBuildNumber(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority)
        {
            var message = GetDpiFlashObjectBuildNumberMessage(portNumber, dpiFlashObjInstance, priority);
            OnlineResponseMessage onlineResponse = SendSynchronous(message);
            ResponseMessage<ushort> responseMessage = InterpretDpiFlashObjectBuildNumber(onlineResponse, null);
            return responseMessage;
        }
        private void ReadDpiFlashObjectBuildNumberHandler(OnlineResponseMessage response, object userToken, Response<ushort> callback)
        {
            callback(InterpretDpiFlashObjectBuildNumber(response, userToken));
        }
        /// <summary>
        /// Decodes the same way as the flash object revision: two bytes at dataOffset read as a
        /// ushort.
        /// </summary>
        private ResponseMessage<ushort> InterpretDpiFlashObjectBuildNumber(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 2;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<ushort>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataOffset);
            }
            return responseMessage;
        }
        /// <summary>
        /// Class 0x15, attribute 0x04 at the flash object instance.
        /// </summary>
        private static DpiMessage GetDpiFlashObjectBuildNumberMessage(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x15;
            dpiMessage.InstanceNumber = dpiFlashObjInstance;
            dpiMessage.AttributeNumber = 0x04;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// Asynchronous read of a 16-bit value at attribute 0x03 of the flash object. The value is
        /// passed on as read, and nothing here checks it against anything.
        /// </summary>
        public void ReadDpiFlashObjectChecksum(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadDpiFlashObjectChecksumHandler,
                GetDpiFlashObjectChecksumMessage(portNumber, dpiFlashObjInstance, priority)
            );
        }
        private void ReadDpiFlashObjectChecksumHandler(OnlineResponseMessage response, object userToken, Response<ushort> callback)
        {
            callback(InterpretDpiFlashObjectChecksum(response, userToken));
        }
        /// <summary>
        /// Two bytes at dataOffset are returned as a ushort in host byte order.
        /// </summary>
        private ResponseMessage<ushort> InterpretDpiFlashObjectChecksum(OnlineResponseMessage response, object userToken)
        {
            const int expectedDataLength = 2;

            var dataOffset = 0;
            var responseMessage = InterpretBaseDpi<ushort>(response, userToken, expectedDataLength, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataOffset);
            }
            return responseMessage;
        }
        /// <summary>
        /// Class 0x15, attribute 0x03 at the flash object instance.
        /// </summary>
        private static DpiMessage GetDpiFlashObjectChecksumMessage(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x15;
            dpiMessage.InstanceNumber = dpiFlashObjInstance;
            dpiMessage.AttributeNumber = 0x03;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }
        /// <summary>
        /// Reads the fixed-width user text at attribute 0x05 of instance 0. The reply is decoded as
        /// a 16-byte field.
        /// </summary>
        public void ReadUserDefinableText(byte portNumber,
                                         object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadUserDefinableTextHndlr,
                GetUserDefinableTextMessage(portNumber, priority)
            );
        }
        /// <summary>
        /// Reads the variable-length StringN form of the user text at attribute 0x1F of instance 0.
        /// </summary>
        public void ReadInternationalUserDefinableText(byte portNumber,
                                         object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage(userToken, null,
                callback,
                ReadInternationalUserDefinableTextHndlr,
                GetInternationalUserDefinableTextMessage(portNumber, priority)
            );
        }
        /// <summary>
        /// Accepts only text that the WestEurope encoding can represent and that has at most 16
        /// chars, and otherwise throws before any message is built, so a rejected text sends
        /// nothing. Accepted text is padded with spaces to exactly 16 chars, matching the 16-byte
        /// field the read interpreter decodes; for example, "Conveyor A" (10 chars) gains 6
        /// trailing spaces.
        /// </summary>
        public void WriteUserDefinableText(byte portNumber, string userText,
                                         object userToken, MessagePriority priority, Response<string> callback)
        {

            if ((!OtherEncoding.WestEurope.MeetsEncoding(userText)) || (userText.Length > 16))
                throw new ArgumentOutOfRangeException("userText", "User Definable Text must be validated by the data object first!");
            userText = userText.PadRight(16);
            // Reuses the read factory so the path, class, instance and attribute match the read
            // exactly; only the service type and the payload are changed after it.
            DpiMessage encodedMessageReq = GetUserDefinableTextMessage(portNumber, priority);
            encodedMessageReq.ServiceType = DpiService.SetAttributeSingle;
            encodedMessageReq.ServiceData = OtherEncoding.WestEurope.GetBytes(userText);
            // The padded text goes in SendMessage's second slot. The write interpreter builds its
            // result from response.UserToken rather than from the reply bytes.
            SendMessage(userToken, userText, callback, WriteUserDefinableTextHndlr, encodedMessageReq);
        }
        /// <summary>
        /// Unlike the fixed-width write, this applies no length limit and no padding. The text is
        /// encoded as a StringN with the narrowest character width that can hold it.
        /// </summary>
        public void WriteInternationalUserDefinableText(byte portNumber, string userText,
                                         object userToken, MessagePriority priority, Response<string> callback)
        {

            DpiMessage encodedMessageReq = GetInternationalUserDefinableTextMessage(portNumber, priority);
            encodedMessageReq.ServiceType = DpiService.SetAttributeSingle;
            if (OtherEncoding.WestEurope.MeetsEncoding(userText))
                encodedMessageReq.ServiceData = DpiMessage.StringNToBytes(userText, 1); // 8 bit chars
            else if (OtherEncoding.UCS2.MeetsEncoding(userText))
                encodedMessageReq.ServiceData = DpiMessage.StringNToBytes(userText, 2); // UCS-2 16-bit chars
            else
                encodedMessageReq.ServiceData = DpiMessage.StringNToBytes(userText, 4); // ISO 10646 32-bit chars
            SendMessage(userToken, userText, callback, WriteInternationalUserDefinableTextHndlr, encodedMessageReq);
        }
        private void WriteUserDefinableTextHndlr(OnlineResponseMessage response, object userToken,
                                         Response<string> callback)
        {
            callback(InterpretUserDefinableTextWrite(response, userToken));
        }
        /// <summary>
        /// Calls the base check with an expected length of 0. ResponseData is then filled from
        /// response.UserToken whether or not that check succeeded, so only ResultInfo tells the
        /// caller whether the write was accepted.
        /// </summary>
        private ResponseMessage<string> InterpretUserDefinableTextWrite(OnlineResponseMessage response,
                                                                        object userToken)
        {
            int dataOffset = 0;
            ResponseMessage<string> responseMessage = InterpretBaseDpi<string>(response, userToken, 0, ref dataOffset);
            responseMessage.ResponseData = (string)response.UserToken;
            // Passes the 16-char padded text through TrimNullWhite, the same step the read
            // interpreter applies to its decoded text.
            responseMessage.ResponseData=responseMessage.ResponseData.TrimNullWhite();
            return responseMessage;
        }
        private void ReadUserDefinableTextHndlr(OnlineResponseMessage response, object userToken,
                                         Response<string> callback)
        {
            callback(InterpretUserDefinableText(response, userToken));
        }
        /// <summary>
        /// Decodes exactly 16 bytes with WestEurope and then applies TrimNullWhite, matching the
        /// 16-char field that WriteUserDefinableText pads to.
        /// </summary>
        private ResponseMessage<string> InterpretUserDefinableText(OnlineResponseMessage response,
                                                                   object userToken)
        {
            int dataOffset = 0;
            ResponseMessage<string> responseMessage = InterpretBaseDpi<string>(response, userToken, 16, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess)
            {
                responseMessage.ResponseData = OtherEncoding.WestEurope.GetString(response.ResponseData, dataOffset, 16);
                responseMessage.ResponseData = responseMessage.ResponseData.TrimNullWhite();
            }
            return responseMessage;
        }

        /// <summary>
        /// Shared by the fixed-width read and write. Being internal static, it can build the
        /// request without a translator instance.
        /// </summary>
        internal static DpiMessage GetUserDefinableTextMessage(byte portNumber, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = 0x0000;
            dpiMessage.AttributeNumber = 0x05;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }

        /// <summary>
        /// Forwards the write reply through the interpreter to the caller's callback.
        /// </summary>
        private void WriteInternationalUserDefinableTextHndlr(OnlineResponseMessage response, object userToken,
                                         Response<string> callback)
        {
            callback(InterpretInternationalUserDefinableTextWrite(response, userToken));
        }
        /// <summary>
        /// Same pattern as the fixed-width write: the expected length is 0 and the result text
        /// comes from response.UserToken, set even when ResultInfo reports a failure.
        /// </summary>
        private ResponseMessage<string> InterpretInternationalUserDefinableTextWrite(OnlineResponseMessage response,
                                                                        object userToken)
        {
            int dataOffset = 0;
            ResponseMessage<string> responseMessage = InterpretBaseDpi<string>(response, userToken, 0, ref dataOffset);
            responseMessage.ResponseData = (string)response.UserToken;
            responseMessage.ResponseData = responseMessage.ResponseData.TrimNullWhite();
            return responseMessage;
        }
        private void ReadInternationalUserDefinableTextHndlr(OnlineResponseMessage response, object userToken,
                                         Response<string> callback)
        {
            callback(InterpretReadInternationalUserDefinableText(response, userToken));
        }
        /// <summary>
        /// Passes -1 for the variable-length payload. The text is set only when the base check
        /// passes and TryGetStringN succeeds, and it is then passed through TrimNullWhite.
        /// </summary>
        private ResponseMessage<string> InterpretReadInternationalUserDefinableText(OnlineResponseMessage response,
                                                                   object userToken)
        {
            int dataOffset = 0;
            ResponseMessage<string> responseMessage = InterpretBaseDpi<string>(response, userToken, -1, ref dataOffset);
            if (responseMessage.ResultInfo.IsSuccess && DpiMessage.TryGetStringN(response.ResponseData, ref dataOffset,out string name))
            {
                responseMessage.ResponseData = name.TrimNullWhite();
            }
            return responseMessage;
        }

        /// <summary>
        /// Attribute 0x1F of class 0x01 at instance 0, shared by the StringN read and write of the
        /// user text.
        /// </summary>
        internal static DpiMessage GetInternationalUserDefinableTextMessage(byte portNumber, MessagePriority priority)
        {
            var dpiMessage = new DpiMessage();
            dpiMessage.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.SubnetAddress, true, portNumber);
            dpiMessage.ServiceType = DpiService.CreateMessageMode;
            dpiMessage.ClassNumber = 0x01;
            dpiMessage.InstanceNumber = 0x0000;
            dpiMessage.AttributeNumber = 0x1F;
            dpiMessage.Priority = priority;
            return dpiMessage;
        }


        #endregion
    }
}
