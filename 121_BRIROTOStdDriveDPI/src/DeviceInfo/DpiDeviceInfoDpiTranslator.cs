#region Using directives

using System;
using System.Collections.Generic;

using BRIROTO.DataModel;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using ElnoVan;

using BRIROTO.StdDrive.DPI.Comm;
using BRIROTO.StdDrive.DPI.Properties;
#endregion

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    internal partial class DpiDeviceInfoDpiTranslator : DpiCommTranslator, IDpiDeviceInfoTranslator
    {
        /// <summary>
        /// One shared instance, created during type initialization with the same parameterless
        /// constructor that CloneWithoutData uses.
        /// </summary>
        private static readonly DpiDeviceInfoDpiTranslator s_DfltTranslator = new DpiDeviceInfoDpiTranslator();

        #region ReadFamilyText

        /// <summary>
        /// Blocks the calling thread until SendSynchronous returns, then decodes the reply as a
        /// 16-character text field. The null token works because there is no callback to hand a
        /// token back to.
        /// </summary>
        public ResponseMessage<string> ReadFamilyText(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageFamilyText(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretStringRead(response, 16, null);
        }

        /// <summary>
        /// Class 0x01, instance 0, attribute 0x01 request. No Priority is set, so the message keeps
        /// the default of a new DpiMessage. TestConnection reuses this builder as its probe.
        /// </summary>
        private DpiMessage MessageFamilyText(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x01;
            return message;
        }
        #endregion

        #region ReadSeriesNumber
        /// <summary>
        /// Synchronous read of a single byte, instance 0 attribute 0x03. At a component instance
        /// the same attribute number returns the component name instead; see MessageComponentName.
        /// </summary>
        public ResponseMessage<byte> ReadSeriesNumber(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageSeriesNumber(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
		        return InterpretByteRead(response, null);
        }

        /// <summary>
        /// No priority parameter exists here, so the message keeps the default DpiMessage priority,
        /// like the other builders used only by synchronous reads.
        /// </summary>
        private DpiMessage MessageSeriesNumber(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x03;
            return message;
        }
        #endregion

        #region ReadNumberOfComponents
        /// <summary>
        /// Returns at once. The reply reaches callback later through ReadNumberOfComponentsHandler.
        /// The null argument is the value slot that writes fill with the written data.
        /// </summary>
        public void ReadNumberOfComponents (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> callback)
        {
            SendMessage<byte>(userToken, null, callback, ReadNumberOfComponentsHandler, MessageNumberOfComponents(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// SendMessage calls this handler with the raw reply and the caller's token. It decodes one
        /// byte and passes the token on, so the caller can match the result to its request.
        /// </summary>
        private void ReadNumberOfComponentsHandler(OnlineResponseMessage response, object clientToken, Response<byte> callback)
        {
            callback(InterpretByteRead(response, clientToken));
        }

        /// <summary>
        /// Instance 0, attribute 0x04. Unlike the synchronous builders, this one copies the
        /// caller's priority onto the message.
        /// </summary>
        private DpiMessage MessageNumberOfComponents(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x04;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadUserText
        /// <summary>
        /// Asynchronous read of the 16-character user text at attribute 0x05. It is decoded by
        /// ReadUserTextHandler.
        /// </summary>
        public void ReadUserText (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadUserTextHandler, MessageUserText(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Reuses the read builder so path, class, instance, attribute and priority are the same as
        /// for the read, and then changes only the service.
        /// </summary>
        public void WriteUserText (byte portNumber, bool virtualPort, string userText, object userToken, MessagePriority priority, Response<string> callback)
        {
            DpiMessage message = MessageUserText(portNumber, virtualPort, priority);
            message.ServiceType = DpiService.SetAttributeSingle;
            
            // GetBytesForUserText throws ArgumentException for text that fails the encoding check
            // or has more than 16 characters. That exception reaches the caller synchronously,
            // before anything is sent, and the callback is not called.
            message.ServiceData = GetBytesForUserText(userText);
            // The written text goes in the value slot that reads leave null, and BasicWriteHandler
            // handles the reply.
            SendMessage<string>(userToken, userText, callback, BasicWriteHandler, message);
        }

        private void ReadUserTextHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            callback(InterpretStringRead(response, 16, clientToken));
        }

        //Used by User text and user text encoding.
        public static ResponseMessage<string> GetDataForUserText (byte[] bytes)
        {
            // The attribute must be exactly 16 bytes. For example, 10 bytes gives a
            // DpiResultInfo(0xE1) failure and 20 bytes gives DpiResultInfo(0x09); both log a dump
            // of the bytes. A null array throws NullReferenceException here.
            if (bytes.Length < 16)
            {
                ResponseMessage<string> lowResponse = new ResponseMessage<string>(new DpiResultInfo(0xE1));
                lowResponse.ResultInfo.ErrorMessage.AppendLogInfo("Decoding Standard user text has < 16 bytes: " + bytes.ToByteString());
                return lowResponse;
            }
            if (bytes.Length > 16)
            {
                ResponseMessage<string> highResponse = new ResponseMessage<string>(new DpiResultInfo(0x09));
                // The longer case passes 25 to ToByteString, and the shorter case uses the
                // overload without a count.
                highResponse.ResultInfo.ErrorMessage.AppendLogInfo("Decoding Standard user text has > 16 bytes: " + bytes.ToByteString(25));
                return highResponse;
            }
            // PullOutString takes index by reference. Starting at 0 with length 16, it decodes the
            // whole array.
            int index = 0;
            return PullOutString(bytes, ref index, 16);
        }

        public static byte[] GetBytesForUserText (string userText)
        {
            // Rejects text that has more than 16 characters or that OtherEncoding.WestEurope
            // reports it cannot encode. The exception text says callers are expected to have
            // validated the text already.
            if (!OtherEncoding.WestEurope.MeetsEncoding(userText) || userText.Length > 16)
            {
                throw new ArgumentException("The data object is supposed to check the encoding!");
            }
            // PadRight adds spaces up to 16 characters. For example, "Pump" becomes "Pump"
            // followed by 12 spaces, so the device always receives a full-width field, and a
            // shorter text written later leaves no leftover characters.
            userText = userText.PadRight(16);
            return OtherEncoding.WestEurope.GetBytes(userText);
        }

        //Used by User Text... and UserTextEncoding
        public static DpiMessage MessageUserText (byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x05;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadStatusText
        /// <summary>
        /// Asynchronous read of the status text at attribute 0x06.
        /// </summary>
        public void ReadStatusText (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadStatusTextHandler, MessageStatusText(portNumber, virtualPort, priority));
        }

        private void ReadStatusTextHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            // Status text is decoded with a fixed width of 12, not the 16 used for family, user
            // and configuration text.
            callback(InterpretStringRead(response, 12, clientToken));
        }

        /// <summary>
        /// Instance 0, attribute 0x06, with the caller's priority.
        /// </summary>
        private DpiMessage MessageStatusText(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x06;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadConfigurationText
        /// <summary>
        /// Synchronous read of the 16-character configuration text at attribute 0x08. It follows
        /// the same path as ReadFamilyText.
        /// </summary>
        public ResponseMessage<string> ReadConfigurationText(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageConfigText(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretStringRead(response, 16, null);
        }

        /// <summary>
        /// Attribute 0x08. Attribute 0x07 is not requested anywhere in this class.
        /// </summary>
        private DpiMessage MessageConfigText(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x08;
            return message;
        }
        #endregion

        #region ReadNvsChecksum
        /// <summary>
        /// Asynchronous read of a 16-bit value at attribute 0x0B. It is decoded by the dedicated
        /// InterpretNvsChecksumRead, not the shared UInt16 reader.
        /// </summary>
        public void ReadNvsChecksum (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            SendMessage<ushort>(userToken, null, callback, ReadNvsChecksumHandler, MessageNvsChecksum(portNumber, virtualPort, priority));
        }

        private void ReadNvsChecksumHandler(OnlineResponseMessage response, object clientToken, Response<ushort> callback)
        {
            callback(InterpretNvsChecksumRead(response, clientToken));
        }

        /// <summary>
        /// InterpretBaseDpi checks the reply against an expected length of 2 and sets index to
        /// where the value starts. On failure its result is returned unchanged, with no data.
        /// </summary>
        private ResponseMessage<ushort> InterpretNvsChecksumRead(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            ResponseMessage<ushort> result = InterpretBaseDpi<ushort>(response, userToken, 2, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                // BitConverter uses the machine's byte order, which is little-endian on the usual
                // .NET platforms. For example, bytes 0x34 0x12 at index give 0x1234.
                result.ResponseData = BitConverter.ToUInt16(response.ResponseData, index);
            }
            return result;
        }

        /// <summary>
        /// Instance 0, attribute 0x0B, with priority.
        /// </summary>
        private DpiMessage MessageNvsChecksum(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x0B;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadClassRevision
        /// <summary>
        /// Synchronous 16-bit read of instance 0 attribute 0x0C through the shared
        /// InterpretUInt16Read.
        /// </summary>
        public ResponseMessage<ushort> ReadClassRevision(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageClassRevision(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretUInt16Read(response, null);
        }

        private DpiMessage MessageClassRevision(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x0C;
            return message;
        }
        #endregion

        #region ReadSupportBits
        /// <summary>
        /// Asynchronous read of attribute 0x0A, as set by MessageSupportBits. The 64-bit result is
        /// exposed as DpiProductSupportOptions.
        /// </summary>
        public void ReadSupportBits (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiProductSupportOptions> callback)
        {
            SendMessage<DpiProductSupportOptions>(userToken, null, callback, ReadSupportBitsHandler, MessageSupportBits(portNumber, virtualPort, priority));
        }

        private void ReadSupportBitsHandler(OnlineResponseMessage response, object clientToken, Response<DpiProductSupportOptions> callback)
        {
            callback(InterpretSupportBitsRead(response, clientToken));
        }

        /// <summary>
        /// Decodes a 64-bit unsigned value, then rebuilds the result as the options type. Result
        /// info, receive time stamp and token are copied across unchanged.
        /// </summary>
        private ResponseMessage<DpiProductSupportOptions> InterpretSupportBitsRead(OnlineResponseMessage response, object userToken)
        {
            ResponseMessage<ulong> floater = InterpretUInt64Read(response, userToken);
            // The cast to DpiProductSupportOptions reinterprets the ulong bit for bit, so each set
            // bit maps to the enum member with that value. The cast is applied whatever ResultInfo
            // says, so callers should check IsSuccess before trusting the flags.
            return new ResponseMessage<DpiProductSupportOptions>(userToken, floater.ResultInfo, (DpiProductSupportOptions)floater.ResponseData, floater.ReceiveTimeStamp);
        }
        #endregion

        #region ReadDateOfManufacture
        /// <summary>
        /// Asynchronous read of the manufacture date at attribute 0x10, decoded into a DateTime.
        /// </summary>
        public void ReadDateOfManufacture (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DateTime> callback)
        {
            SendMessage<DateTime>(userToken, null, callback, ReadDateOfManufactureHandler, MessageDateOfManufacture(portNumber, virtualPort, priority));
        }

        private void ReadDateOfManufactureHandler(OnlineResponseMessage response, object clientToken, Response<DateTime> callback)
        {
            callback(InterpretDateOfManufactureRead(response, clientToken));
        }

        private ResponseMessage<DateTime> InterpretDateOfManufactureRead(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            // Expects 4 data bytes: a 16-bit year, then one month byte, then one day byte.
            ResponseMessage<DateTime> result = InterpretBaseDpi<DateTime>(response, userToken, 4, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                // The year uses the machine byte order, like the other BitConverter reads in this
                // class. Month and day are the two single bytes that follow it.
                UInt16 year = BitConverter.ToUInt16(response.ResponseData, index);
                byte month = response.ResponseData[index + 2];
                byte day = response.ResponseData[index + 3];

                //Examine if this is a bogus date.
                bool bogus = false;
                // DateTime supports years 1 to 9999, so a year of 0 or above 9999 is marked bogus.
                if (year > DateTime.MaxValue.Year || year < DateTime.MinValue.Year)
                {
                    bogus = true;
                }
                else if (month > DateTime.MaxValue.Month || month < DateTime.MinValue.Month)
                {
                    bogus = true;
                }
                else if (day > DateTime.DaysInMonth(year, month) || day < 1)
                {
                    bogus = true;
                }
                // A bogus date is not reported as an error. ResultInfo stays successful, and the
                // data becomes DateTime.MinValue. The warning is written only when warn logging is
                // enabled, so building the string costs nothing otherwise.
                if (bogus)
                {
                    if (Logger.IsWarnEnabled)
                    {
                        Logger.Warn("bad date time: " + year.ToString() + "-" + month.ToString() + "-" + day.ToString());
                    }
                    result.ResponseData = DateTime.MinValue;
                }
                else
                {
                    // The constructor cannot throw here, because the three checks above already
                    // fit year, month and day into DateTime's ranges.
                    result.ResponseData = new DateTime(year, month, day);
                }
            }
            return result;
        }

        /// <summary>
        /// Instance 0, attribute 0x10, with priority.
        /// </summary>
        private DpiMessage MessageDateOfManufacture(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x10;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadSerialNumber
        /// <summary>
        /// Asynchronous read of a 32-bit serial number at instance 0 attribute 0x12. The same
        /// attribute number at a component instance is read with a different instance by
        /// ReadComponentSerialNumber.
        /// </summary>
        public void ReadSerialNumber (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<uint> callback)
        {
            SendMessage<UInt32>(userToken, null, callback, ReadSerialNumberHandler, MessageSerialNumber(portNumber, virtualPort, priority));
        }

        private void ReadSerialNumberHandler(OnlineResponseMessage response, object clientToken, Response<UInt32> callback)
        {
            // The shared 32-bit decoder handles the length check and the byte conversion.
            callback(InterpretUInt32Read(response, clientToken));
        }

        private DpiMessage MessageSerialNumber(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x12;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadLgcStsRedef
        /// <summary>
        /// Asynchronous read of attribute 0x15. The reply is split into six text fields and
        /// returned as a DpiCmnLgcStsBit2_3Redef.
        /// </summary>
        public void ReadLgcStsRedef(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiCmnLgcStsBit2_3Redef> callback)
        {
            SendMessage<DpiCmnLgcStsBit2_3Redef>(userToken, null, callback, ReadLgcStsRedefHandler, MessageLgcStsRedef(portNumber, virtualPort, priority));
        }

        private void ReadLgcStsRedefHandler(OnlineResponseMessage response, object clientToken, Response<DpiCmnLgcStsBit2_3Redef> callback)
        {
            callback(InterpretLgcStsRedefRead(response, clientToken));
        }

        private ResponseMessage<DpiCmnLgcStsBit2_3Redef> InterpretLgcStsRedefRead(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            // Expects exactly 32 data bytes. These are four 2-byte fields at offsets 0, 2, 4 and
            // 6, then two 12-byte fields at offsets 8 and 20, which gives 4 × 2 + 2 × 12 = 32.
            ResponseMessage<DpiCmnLgcStsBit2_3Redef> result = InterpretBaseDpi<DpiCmnLgcStsBit2_3Redef>(response, userToken, 32, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                // Each slice is decoded with the WestEurope encoding as it stands, with no
                // trimming. Any padding the device sends stays in the strings.
                result.ResponseData = new DpiCmnLgcStsBit2_3Redef(
                    OtherEncoding.WestEurope.GetString(response.ResponseData, index, 2),
                    OtherEncoding.WestEurope.GetString(response.ResponseData, index + 2, 2),
                    OtherEncoding.WestEurope.GetString(response.ResponseData, index + 4, 2),
                    OtherEncoding.WestEurope.GetString(response.ResponseData, index + 6, 2),
                    OtherEncoding.WestEurope.GetString(response.ResponseData, index + 8, 12),
                    OtherEncoding.WestEurope.GetString(response.ResponseData, index + 20, 12));
            }
            return result;
        }

        /// <summary>
        /// Instance 0, attribute 0x15, with priority.
        /// </summary>
        private DpiMessage MessageLgcStsRedef(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x15;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadTechSupport1
        /// <summary>
        /// Asynchronous read of attribute 0x17. It is decoded as a short string by
        /// InterpretShortStringRead rather than as a fixed-width text.
        /// </summary>
        public void ReadTechSupport1 (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadTechSupport1Handler, MessageTechSupport1(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Unlike WriteUserText, an encoding problem here does not throw. GetBytesForShortString
        /// returns a failed result, and that failure is delivered through the callback.
        /// </summary>
        public void WriteTechSupport1 (byte portNumber, bool virtualPort, string supportText, object userToken, MessagePriority priority, Response<string> callback)
        {
            DpiMessage message = MessageTechSupport1(portNumber, virtualPort, priority);
            message.ServiceType = DpiService.SetAttributeSingle;
            
            // The short-string encoder decides the byte layout, including any length prefix it
            // adds, and sends a List<byte> that is turned into the service data below.
            ResponseMessage<List<byte>> responseMessage = GetBytesForShortString(supportText);
            if (!responseMessage.ResultInfo.IsSuccess)
            {
                // ThreadInvoker.BeginInvoke queues the callback instead of calling it inline, so
                // the failure arrives the same way a device reply would. The result carries a null
                // token and the rejected supportText. The return that follows skips the send.
                ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(null, responseMessage.ResultInfo, supportText, DateTime.UtcNow));
                return;
            }
            // This point is reached only after successful encoding. The write then goes through
            // BasicWriteHandler with supportText in the value slot.
            message.ServiceData = responseMessage.ResponseData.ToArray();            
            SendMessage<string>(userToken, supportText, callback, BasicWriteHandler, message);
        }

        private void ReadTechSupport1Handler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            callback(InterpretShortStringRead(response, clientToken));
        }

        /// <summary>
        /// Instance 0, attribute 0x17, with priority.
        /// </summary>
        private DpiMessage MessageTechSupport1(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x17;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadTechSupport2
        /// <summary>
        /// Asynchronous read of attribute 0x18. It uses the same short-string format as
        /// ReadTechSupport1.
        /// </summary>
        public void ReadTechSupport2 (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadTechSupport2Handler, MessageTechSupport2(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Same flow as WriteTechSupport1, aimed at attribute 0x18: an encoding failure goes to the
        /// callback through ThreadInvoker, and success sends a SetAttributeSingle.
        /// </summary>
        public void WriteTechSupport2(byte portNumber, bool virtualPort, string supportText, object userToken, MessagePriority priority, Response<string> callback)
        {
            DpiMessage message = MessageTechSupport2(portNumber, virtualPort, priority);
            message.ServiceType = DpiService.SetAttributeSingle;

            ResponseMessage<List<byte>> responseMessage = GetBytesForShortString(supportText);
            if (!responseMessage.ResultInfo.IsSuccess)
            {
                ThreadInvoker.BeginInvoke(callback, new ResponseMessage<string>(null, responseMessage.ResultInfo, supportText, DateTime.UtcNow));
                return;
            }
            message.ServiceData = responseMessage.ResponseData.ToArray();
            SendMessage<string>(userToken, supportText, callback, BasicWriteHandler, message);
        }

        private void ReadTechSupport2Handler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            callback(InterpretShortStringRead(response, clientToken));
        }

        /// <summary>
        /// Instance 0, attribute 0x18, with priority.
        /// </summary>
        private DpiMessage MessageTechSupport2(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x18;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadFamilyCodeList
        /// <summary>
        /// Synchronous read of a variable-length list of family codes at attribute 0x1B.
        /// </summary>
        public ResponseMessage<List<byte>> ReadFamilyCodeList(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageFamilyCodeList(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretFamilyCodeListRead(response);
        }

        private ResponseMessage<List<byte>> InterpretFamilyCodeListRead(OnlineResponseMessage response)
        {
            int index = 0;
            // Passes -1 instead of a fixed length, because the list length is carried in the data
            // itself. The two explicit size checks below do the bounds work that a fixed length
            // would otherwise do.
            ResponseMessage<List<byte>> result = InterpretBaseDpi<List<byte>>(response, null, -1, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                // The empty list is created before the size checks, so a too-small reply still
                // returns a non-null, empty list together with the error.
                result.ResponseData = new List<byte>();
                // There must be at least one byte at index to hold the count. For example, with
                // index 2 and a 2-byte reply, 2 < 3, so the result is ResponseTooSmall.
                if (response.ResponseData.Length < index + 1)
                {
                    result.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header,
                        Resources.ResponseTooSmall_Message));
                    return result;
                }
                // The first data byte is the number of codes that follow, so the list can hold 0
                // to 255 entries.
                byte familyCodeLength = response.ResponseData[index];
                index++;

                // The remaining bytes must cover the stated count. For example, with index at 3
                // after the count and a count of 4, the reply needs at least 7 bytes. Extra
                // trailing bytes are ignored.
                if (response.ResponseData.Length < index + familyCodeLength)
                {
                    result.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header,
                        Resources.ResponseTooSmall_Message));
                    return result;
                }
                // Copies exactly familyCodeLength bytes, from just after the count, in the order
                // received.
                for (int ii = index; ii < index + familyCodeLength; ii++)
                {
                    result.ResponseData.Add(response.ResponseData[ii]);
                }
            }
            return result;
        }

        /// <summary>
        /// Instance 0, attribute 0x1B. There is no priority parameter, because only the synchronous
        /// ReadFamilyCodeList uses it.
        /// </summary>
        private DpiMessage MessageFamilyCodeList(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x1B;
            return message;
        }
        #endregion

        #region ReadExtendedSupportBits
        /// <summary>
        /// Asynchronous read of attribute 0x1C, as set by MessageExtendedSupportBits. It is decoded
        /// as a 64-bit flag set, like ReadSupportBits.
        /// </summary>
        public void ReadExtendedSupportBits (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiProductExtendedSupportOptions> clientCallback)
        {
            SendMessage<DpiProductExtendedSupportOptions>(userToken, null, clientCallback, ReadExtendedSupportBitsHandler, MessageExtendedSupportBits(portNumber, virtualPort, priority));
        }

        private void ReadExtendedSupportBitsHandler(OnlineResponseMessage response, object userToken, Response<DpiProductExtendedSupportOptions> clientCallback)
        {
            clientCallback(InterpretReadExtendedSupportBits(response, userToken));
        }

        private ResponseMessage<DpiProductExtendedSupportOptions> InterpretReadExtendedSupportBits(OnlineResponseMessage response, object userToken)
        {
            // The inner 64-bit decode is given null, and only the outer result carries userToken,
            // which comes from the handler's parameter.
            ResponseMessage<ulong> floater = InterpretUInt64Read(response, null);
            // Like the standard support bits, the cast reinterprets the ulong bit for bit and is
            // applied even when ResultInfo reports a failure.
            return new ResponseMessage<DpiProductExtendedSupportOptions>(userToken, floater.ResultInfo, (DpiProductExtendedSupportOptions)floater.ResponseData, floater.ReceiveTimeStamp);
        }
        #endregion

        #region ReadIntrntnlStatusText
        /// <summary>
        /// Asynchronous read of attribute 0x1E in the StringN format, whose layout is read from the
        /// data by InterpretStringNRead instead of using a fixed width.
        /// </summary>
        public void ReadIntrntnlStatusText (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadIntrntnlStatusTextHandler, MessageIntrntnlStatusText(portNumber, virtualPort, priority));
        }

        private void ReadIntrntnlStatusTextHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            callback(InterpretStringNRead(response, clientToken));
        }

        /// <summary>
        /// Instance 0, attribute 0x1E, with priority.
        /// </summary>
        private DpiMessage MessageIntrntnlStatusText(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x1E;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadIntrntnlUserText
        /// <summary>
        /// Asynchronous read of the StringN-format user text at attribute 0x1F.
        /// </summary>
        public void ReadIntrntnlUserText (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadIntrntnlUserTextHandler, MessageIntrntnlUserText(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Same pattern as WriteUserText. The encoder throws on failure, so a bad text raises an
        /// exception on the caller's thread and nothing is sent.
        /// </summary>
        public void WriteIntrntnlUserText(byte portNumber, bool virtualPort, string userText, object userToken, MessagePriority priority, Response<string> callback)
        {
            DpiMessage message = MessageIntrntnlUserText(portNumber, virtualPort, priority);
            message.ServiceType = DpiService.SetAttributeSingle;

            // The overload without a format is used, so GetBytesForStringN chooses the text format
            // itself.
            message.ServiceData = GetBytesForIntrntnlUserText(userText);
            SendMessage<string>(userToken, userText, callback, BasicWriteHandler, message);
        }

        private void ReadIntrntnlUserTextHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            callback(InterpretStringNRead(response, clientToken));
        }

        /// <summary>
        /// Decodes one StringN value from the start of bytes and also requires that it uses up the
        /// whole array.
        /// </summary>
        public static ResponseMessage<string> GetDataForIntrntnlUserText(byte[] bytes)
        {
            int index = 0;
            // PullOutStringN advances index past everything it consumed. A failure in that decode
            // is returned as is.
            ResponseMessage<string> stringResponse = PullOutStringN(bytes, ref index);
            if (!stringResponse.ResultInfo.IsSuccess) { return stringResponse; }
            // Leftover bytes turn a successful decode into a DpiResultInfo(0x09) failure. For
            // example, if the string uses 36 of 40 bytes, index ends at 36, which is not 40, so
            // the decoded text is discarded and the bytes are logged.
            if (index != bytes.Length)
            {
                stringResponse = new ResponseMessage<string>(new DpiResultInfo(0x09));
                stringResponse.ResultInfo.ErrorMessage.AppendLogInfo("Decoding International user text didn't use all of expected data: " +
                    bytes.ToByteString(44));
            }
            return stringResponse;
        }

        /// <summary>
        /// PadRight only lengthens, so texts of 16 characters or more pass through unchanged. For
        /// example, "Fan" becomes 16 characters, and a 20-character text stays 20 characters.
        /// </summary>
        public static byte[] GetBytesForIntrntnlUserText(string userText, byte[] textFormat)
        {
            //Pad the text to a 16 character string.
            userText = userText.PadRight(16, ' ');
            // This overload forwards the caller's textFormat to GetBytesForStringN.
            ResponseMessage<List<byte>> wholeResponse = GetBytesForStringN(userText, textFormat);
            if (!wholeResponse.ResultInfo.IsSuccess)
            {
                // An encoder failure becomes a plain Exception carrying the whole error message,
                // so callers such as WriteIntrntnlUserText get an exception instead of a result.
                throw new Exception(wholeResponse.ResultInfo.ErrorMessage.WholeMessage);
            }
            return wholeResponse.ResponseData.ToArray();
        }

        /// <summary>
        /// Same as the overload above, except that GetBytesForStringN is called without a format.
        /// </summary>
        public static byte[] GetBytesForIntrntnlUserText(string userText)
        {
            //Pad the text to a 16 character string.
            userText = userText.PadRight(16, ' ');
            ResponseMessage<List<byte>> wholeResponse = GetBytesForStringN(userText);
            if (!wholeResponse.ResultInfo.IsSuccess)
            {
                throw new Exception(wholeResponse.ResultInfo.ErrorMessage.WholeMessage);
            }
            return wholeResponse.ResponseData.ToArray();
        }

        /// <summary>
        /// Public and static, like MessageUserText, so the international user text request can be
        /// built without an instance. Instance 0, attribute 0x1F, with priority.
        /// </summary>
        public static DpiMessage MessageIntrntnlUserText(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x1F;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadSupportedVirtualPorts

        /// <summary>
        /// Synchronous read of attribute 0x21, returned as the list of virtual port numbers whose
        /// bits are set.
        /// </summary>
        public ResponseMessage<List<byte>> ReadSupportedVirtualPorts(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageSupportedVirtualPorts(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretSupportedVirtualPortsRead(response);
        }

        private ResponseMessage<List<byte>> InterpretSupportedVirtualPortsRead(OnlineResponseMessage response)
        {
            int index = 0;
            // Expects a 2-byte bit mask.
            ResponseMessage<List<byte>> result = InterpretBaseDpi<List<byte>>(response, null, 2, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                result.ResponseData = new List<byte>();
                // The mask uses the machine byte order, like the other BitConverter reads in this
                // class.
                UInt16 portBits = BitConverter.ToUInt16(response.ResponseData, index);
                // Tests bits 0 to 15 in order, so the list comes out ascending. For example, a
                // mask of 0x0005 has bits 0 and 2 set and yields ports [0, 2], and a mask of 0
                // yields an empty list.
                for (int ii = 0; ii < 16; ii++)
                {
                    if ((portBits & (1 << ii)) != 0)
                    {
                        result.ResponseData.Add((byte)ii);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Instance 0, attribute 0x21, with no priority.
        /// </summary>
        private DpiMessage MessageSupportedVirtualPorts(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x21;
            return message;
        }
        #endregion

        #region ReadNvsCrc
        /// <summary>
        /// Asynchronous read of a 32-bit value at attribute 0x23. It uses the shared
        /// InterpretUInt32Read, while the checksum at 0x0B has its own 16-bit decoder.
        /// </summary>
        public void ReadNvsCrc (byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<uint> callback)
        {
            SendMessage<uint>(userToken, null, callback, ReadNvsCrcHandler, MessageNvsCrc(portNumber, virtualPort, priority));
        }

        private void ReadNvsCrcHandler(OnlineResponseMessage response, object clientToken, Response<uint> callback)
        {
            callback(InterpretUInt32Read(response, clientToken));
        }

        /// <summary>
        /// Instance 0, attribute 0x23, with priority.
        /// </summary>
        private DpiMessage MessageNvsCrc(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x23;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadSiLgcCmdParIndex
        /// <summary>
        /// Synchronous 16-bit read of instance 0 attribute 0x24 through InterpretUInt16Read.
        /// </summary>
        public ResponseMessage<ushort> ReadSiLgcCmdParIndex(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageSiLgcCmdParIndex(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretUInt16Read(response, null);
        }

        private DpiMessage MessageSiLgcCmdParIndex(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x24;
            return message;
        }
        #endregion

        #region ReadSiLgcStsParIndex
        /// <summary>
        /// Synchronous 16-bit read of instance 0 attribute 0x25. It mirrors ReadSiLgcCmdParIndex
        /// one attribute later.
        /// </summary>
        public ResponseMessage<ushort> ReadSiLgcStsParIndex(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageSiLgcStsParIndex(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretUInt16Read(response, null);
        }

        private DpiMessage MessageSiLgcStsParIndex(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x25;
            return message;
        }
        #endregion

        #region ReadAdcCfgSig
        /// <summary>
        /// Asynchronous read of the 16-byte value at attribute 0x26, decoded into a Guid.
        /// </summary>
        public void ReadAdcCfgSig(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<Guid> callback)
        {
            SendMessage<Guid>(userToken, null, callback, ReadAdcCfgSigHandler, MessageAdcCfgSig(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Writes the Guid to the same attribute that the read targets.
        /// </summary>
        public void WriteAdcCfgSig(byte portNumber, bool virtualPort, Guid guid, object userToken, MessagePriority priority, Response<Guid> callback)
        {
            DpiMessage message = MessageAdcCfgSig(portNumber, virtualPort, priority);
            message.ServiceType = DpiService.SetAttributeSingle;

            // Guid.ToByteArray gives 16 bytes in .NET's layout, with the first three fields in
            // little-endian order. The read side uses the Guid(byte[]) constructor, which uses the
            // same layout, so a value that is written and then read back compares equal.
            message.ServiceData = guid.ToByteArray();
            SendMessage<Guid>(userToken, guid, callback, BasicWriteHandler, message);
        }

        private void ReadAdcCfgSigHandler(OnlineResponseMessage response, object clientToken, Response<Guid> callback)
        {
            callback(InterpretAdcCfgSigRead(response, clientToken));
        }

        private ResponseMessage<Guid> InterpretAdcCfgSigRead(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            // Expects 16 data bytes, the size of a Guid.
            ResponseMessage<Guid> result = InterpretBaseDpi<Guid>(response, userToken, 16, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                // Copies the reply and drops the first index bytes, so that what is left starts at
                // the Guid data.
                List<byte> bytes = new List<byte>(response.ResponseData);
                bytes.RemoveRange(0, index);
                // Guid(byte[]) accepts only an array of exactly 16 bytes and throws
                // ArgumentException otherwise. This step relies on the bytes after index being
                // exactly those 16.
                result.ResponseData = new Guid(bytes.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Instance 0, attribute 0x26, with priority.
        /// </summary>
        private DpiMessage MessageAdcCfgSig(byte port, bool virtualPort, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x26;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadSiDriverCode
        /// <summary>
        /// Synchronous 16-bit read of instance 0 attribute 0x27.
        /// </summary>
        public ResponseMessage<ushort> ReadSiDriverCode(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageSiDriverCode(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretUInt16Read(response, null);
        }

        private DpiMessage MessageSiDriverCode(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x27;
            return message;
        }
        #endregion 

        #region ReadCustomizationText
        /// <summary>
        /// Synchronous read of attribute 0x82. It is decoded as a fixed 32-character text, twice
        /// the width of the family and configuration texts.
        /// </summary>
        public ResponseMessage<string> ReadCustomizationText(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageCustomizationText(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretStringRead(response, 32, null);
        }

        private DpiMessage MessageCustomizationText(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x82;
            return message;
        }
        #endregion

        #region ReadIntrntnlCustomizationText
        /// <summary>
        /// Synchronous read of attribute 0x83. It is the StringN-format counterpart of the
        /// customization text and is decoded with a null token.
        /// </summary>
        public ResponseMessage<string> ReadIntrntnlCustomizationText(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageIntrntnlCustomizationText(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretStringNRead(response, null);
        }

        private DpiMessage MessageIntrntnlCustomizationText(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = 0x00;
            message.AttributeNumber = 0x83;
            return message;
        }
        #endregion

        #region ReadComponentName
        /// <summary>
        /// The requests from here on target a component instance instead of instance 0. The same
        /// class 0x01 attribute numbers then return different data; for example, attribute 0x03
        /// here is a component name, while at instance 0 it is the series number.
        /// </summary>
        public void ReadComponentName(byte portNumber, bool virtualPort, ushort componentInstance, object userToken,
            MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadComponentNameHandler, MessageComponentName(portNumber, virtualPort, componentInstance, priority));
        }

        private void ReadComponentNameHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            // Component names are fixed 32-character texts.
            callback(InterpretStringRead(response, 32, clientToken));
        }

        /// <summary>
        /// The instance comes from componentInstance; class and attribute are fixed.
        /// </summary>
        private DpiMessage MessageComponentName(byte port, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = componentInstance;
            message.AttributeNumber = 0x03;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadComponentRevision

        /// <summary>
        /// Asynchronous read of a component's two-byte revision, attribute 0x04 at the component
        /// instance, returned as a Version.
        /// </summary>
        public void ReadComponentRevision(byte portNumber, bool virtualPort, ushort componentInstance, object userToken,
            MessagePriority priority, Response<Version> callback)
        {
            SendMessage<Version>(userToken, null, callback, ReadComponentRevisionHandler, MessageComponentRevision(portNumber, virtualPort, componentInstance, priority));
        }

        private void ReadComponentRevisionHandler(OnlineResponseMessage response, object clientToken, Response<Version> callback)
        {
            callback(InterpretComponentRevisionRead(response, clientToken));
        }

        private ResponseMessage<Version> InterpretComponentRevisionRead(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            // Expects 2 data bytes, one for major and one for minor.
            ResponseMessage<Version> result = InterpretBaseDpi<Version>(response, userToken, 2, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                // The byte values become the major and minor numbers directly. For example, 0x02
                // 0x0A gives Version 2.10. Build and revision are left undefined.
                result.ResponseData = new Version(response.ResponseData[index], response.ResponseData[index + 1]);
            }
            return result;
        }

        private DpiMessage MessageComponentRevision(byte port, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = componentInstance;
            message.AttributeNumber = 0x04;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadComponentChangeNum
        /// <summary>
        /// Asynchronous one-byte read of attribute 0x05 at the component instance.
        /// </summary>
        public void ReadComponentChangeNum (byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority, Response<byte> callback)
        {
            SendMessage<byte>(userToken, null, callback, ReadComponentChangeNumHandler, MessageComponentChangeNum(portNumber, virtualPort, componentInstance, priority));
        }

        private void ReadComponentChangeNumHandler(OnlineResponseMessage response, object clientToken, Response<byte> callback)
        {
            callback(InterpretByteRead(response, clientToken));
        }

        private DpiMessage MessageComponentChangeNum(byte port, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = componentInstance;
            message.AttributeNumber = 0x05;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadFirstFlashObjectInstance
        /// <summary>
        /// Synchronous read that still takes a priority. The reply's length decides how it is
        /// decoded: a reply of exactly 4 bytes is read as one byte, and anything else, including
        /// null data, goes through the normal 16-bit read.
        /// </summary>
        public ResponseMessage<ushort> ReadFirstFlashObjectInstance(byte portNumber, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = MessageFirstFlashObjectInst(portNumber, virtualPort, componentInstance, priority);
            OnlineResponseMessage response = SendSynchronous(message);
            if (response.ResponseData != null && response.ResponseData.Length == 4)
            {
                //This version of the device just stuck the port onto the front.  Eat the port.
                ResponseMessage<byte> byteResult = InterpretByteRead(response, null);
                // The byte is widened into the ushort result, so 0x07 becomes 7. Result info and
                // time stamp are copied from the byte read.
                return new ResponseMessage<ushort>(null, byteResult.ResultInfo, byteResult.ResponseData, byteResult.ReceiveTimeStamp);
            }
            return InterpretUInt16Read(response, null);
        }

        /// <summary>
        /// Attribute 0x06 at the component instance, with priority.
        /// </summary>
        private DpiMessage MessageFirstFlashObjectInst(byte port, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = componentInstance;
            message.AttributeNumber = 0x06;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadNumberOfFlashObjects
        /// <summary>
        /// Asynchronous one-byte read of attribute 0x07 at the component instance.
        /// </summary>
        public void ReadNumberOfFlashObjects (byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority, Response<byte> callback)
        {
            SendMessage<byte>(userToken, null, callback, ReadNumberOfFlashObjectsHandler, MessageNumberOfFlashObjects(portNumber, virtualPort, componentInstance, priority));
        }

        private void ReadNumberOfFlashObjectsHandler(OnlineResponseMessage response, object clientToken, Response<byte> callback)
        {
            callback(InterpretByteRead(response, clientToken));
        }

        private DpiMessage MessageNumberOfFlashObjects(byte port, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = componentInstance;
            message.AttributeNumber = 0x07;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadComponentSerialNumber
        /// <summary>
        /// Asynchronous 32-bit read of attribute 0x08 at the component instance.
        /// </summary>
        public void ReadComponentSerialNumber(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority, Response<uint> callback)
        {
            SendMessage<uint>(userToken, null, callback, ReadComponentSerialNumberHandler, MessageComponentSerialNumber(portNumber, virtualPort, componentInstance, priority));
        }

        private void ReadComponentSerialNumberHandler(OnlineResponseMessage response, object clientToken, Response<uint> callback)
        {
            callback(InterpretUInt32Read(response, clientToken));
        }

        private DpiMessage MessageComponentSerialNumber(byte port, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = componentInstance;
            message.AttributeNumber = 0x08;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadIntrntnlComponentName
        /// <summary>
        /// Asynchronous StringN read of attribute 0x09 at the component instance.
        /// </summary>
        public void ReadIntrntnlComponentName(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadIntrntnlComponentNameHandler, MessageIntrntnlComponentName(portNumber, virtualPort, componentInstance, priority));
        }

        private void ReadIntrntnlComponentNameHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            callback(InterpretStringNRead(response, clientToken));
        }

        private DpiMessage MessageIntrntnlComponentName(byte port, bool virtualPort, ushort componentInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x01;
            message.InstanceNumber = componentInstance;
            message.AttributeNumber = 0x09;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadFlashClassRev
        /// <summary>
        /// Synchronous 16-bit read from class 0x15. The class numbers 0x15 used from here on are
        /// for the flash objects, not for the class 0x01 device and component attributes above.
        /// </summary>
        public ResponseMessage<ushort> ReadFlashClassRev(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageFlashClassRev(portNumber, virtualPort);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretUInt16Read(response, null);
        }

        private DpiMessage MessageFlashClassRev(byte port, bool virtualPort)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            // InstanceNumber is not set, so the request uses whatever a new DpiMessage holds.
            // ReadFlashName sends the same class and attribute but with an explicit flash
            // instance.
            message.ClassNumber = 0x15;
            message.AttributeNumber = 0x01;
            return message;
        }
        #endregion

        #region ReadFlashName
        /// <summary>
        /// Asynchronous read of a flash object's name, attribute 0x01 at flashInstance in class
        /// 0x15.
        /// </summary>
        public void ReadFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadFlashNameHandler, MessageFlashName(portNumber, virtualPort, flashInstance, priority));
        }

        private void ReadFlashNameHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            // Flash names use the same fixed width of 32 as component names.
            callback(InterpretStringRead(response, 32, clientToken));
        }

        private DpiMessage MessageFlashName(byte port, bool virtualPort, ushort flashInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x15;
            message.InstanceNumber = flashInstance;
            message.AttributeNumber = 0x01;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadFlashRevision

        /// <summary>
        /// Asynchronous read of a flash object's revision, attribute 0x02 in class 0x15, returned
        /// as a Version.
        /// </summary>
        public void ReadFlashRevision(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority, Response<Version> callback)
        {
            SendMessage<Version>(userToken, null, callback, ReadFlashRevisionHandler, MessageFlashRevision(portNumber, virtualPort, flashInstance, priority));
        }

        private void ReadFlashRevisionHandler(OnlineResponseMessage response, object clientToken, Response<Version> callback)
        {
            callback(InterpretFlashRevisionRead(response, clientToken));
        }

        private ResponseMessage<Version> InterpretFlashRevisionRead(OnlineResponseMessage response, object userToken)
        {
            int index = 0;
            // Decoded like the component revision: 2 bytes become major and minor. For example,
            // 0x01 0x00 gives 1.0.
            ResponseMessage<Version> result = InterpretBaseDpi<Version>(response, userToken, 2, ref index);
            if (result.ResultInfo.IsSuccess)
            {
                result.ResponseData = new Version(response.ResponseData[index], response.ResponseData[index + 1]);
            }
            return result;
        }

        private DpiMessage MessageFlashRevision(byte port, bool virtualPort, ushort flashInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x15;
            message.InstanceNumber = flashInstance;
            message.AttributeNumber = 0x02;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadFlashChecksum
        /// <summary>
        /// Asynchronous 16-bit read of attribute 0x03 at the flash instance, decoded with the
        /// shared UInt16 reader.
        /// </summary>
        public void ReadFlashChecksum (byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            SendMessage<UInt16>(userToken, null, callback, ReadFlashChecksumHandler, MessageFlashChecksum(portNumber, virtualPort, flashInstance, priority));
        }

        private void ReadFlashChecksumHandler(OnlineResponseMessage response, object clientToken, Response<UInt16> callback)
        {
            callback(InterpretUInt16Read(response, clientToken));
        }

        private DpiMessage MessageFlashChecksum(byte port, bool virtualPort, ushort flashInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x15;
            message.InstanceNumber = flashInstance;
            message.AttributeNumber = 0x03;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadFlashBuildNum
        /// <summary>
        /// Synchronous 16-bit read of attribute 0x04 at the flash instance. The priority is copied
        /// onto the message, even though the call blocks.
        /// </summary>
        public ResponseMessage<ushort> ReadFlashBuildNum(byte portNumber, bool virtualPort, ushort flashInstance, MessagePriority priority)
        {
            DpiMessage message = MessageFlashBuildNum(portNumber, virtualPort, flashInstance, priority);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretUInt16Read(response, null);
        }

        private DpiMessage MessageFlashBuildNum(byte port, bool virtualPort, ushort flashInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x15;
            message.InstanceNumber = flashInstance;
            message.AttributeNumber = 0x04;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region ReadIntrntnlFlashName

        /// <summary>
        /// Asynchronous StringN read of attribute 0x05 at the flash instance.
        /// </summary>
        public void ReadIntrntnlFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority, Response<string> callback)
        {
            SendMessage<string>(userToken, null, callback, ReadFlashIntrntnlNameHandler, MessageFlashIntrntnlName(portNumber, virtualPort, flashInstance, priority));
        }

        private void ReadFlashIntrntnlNameHandler(OnlineResponseMessage response, object clientToken, Response<string> callback)
        {
            callback(InterpretStringNRead(response, clientToken));
        }

        private DpiMessage MessageFlashIntrntnlName(byte port, bool virtualPort, ushort flashInstance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;
            message.Path = MessagePath(port, virtualPort);
            message.ClassNumber = 0x15;
            message.InstanceNumber = flashInstance;
            message.AttributeNumber = 0x05;
            message.Priority = priority;
            return message;
        }
        #endregion

        #region MessageGetSingle

        /// <summary>
        /// Sends the same family text request as ReadFamilyText and keeps only the outcome; the
        /// returned text is ignored.
        /// </summary>
        public ResultInfo TestConnection(byte portNumber, bool virtualPort)
        {
            DpiMessage message = MessageFamilyText(portNumber, virtualPort);
            // Goes straight to the connection instead of the inherited SendSynchronous. The cast
            // throws InvalidCastException if Connection is not a CommConnection.
            ResponseMessage response = ((CommConnection)Connection).SendSynchronous(message);
            return response.ResultInfo;
        }

        #endregion

        /// <summary>
        /// Get a new DPI Translator without data.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiDeviceInfoDpiTranslator();
        }


    }
}
