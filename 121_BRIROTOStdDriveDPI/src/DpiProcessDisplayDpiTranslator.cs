/*
 * Builds, sends and decodes DPI requests that read and write process display settings on a drive
 * port, all addressed to class 0x06 and told apart by instance and attribute number. Most
 * operations have two forms. The blocking form calls SendSynchronous and decodes the reply at
 * once. The callback form hands a handler to SendMessage, so the same decoder runs when the reply
 * arrives. Each operation's request is built by one Message... method that both forms share. Full
 * display records use a fixed twelve-byte layout (attribute 0) or a form with a variable-length
 * string (attribute 6), two nested MultiMessage readers batch one such read per display instance,
 * and static helpers encode or decode the same layouts from raw byte arrays without sending
 * anything.
 */
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.ProcessDisplay;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// Process display translator; inherits sending, header checking and the common byte, UInt16
    /// and write interpreters from DpiCommTranslator.
    /// </summary>
    public class DpiProcessDisplayDpiTranslator : DpiCommTranslator, IDpiProcessDisplayTranslator
    {
        #region Public Methods

        #region Write Process Command

        /// <summary>
        /// Blocking write of one command byte to instance 0, attribute 0 of class 0x06; the reply
        /// is only checked for success, not decoded into a value.
        /// </summary>
        public ResponseMessage<byte> WriteProcessCommand(byte portNumber, bool virtualPort, byte data,
            MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageWriteProcessCommand(portNumber, virtualPort, data,
                priority));
            // The blocking call has no caller token, so the written byte is stored as the response
            // token before InterpretBasicWrite runs.
            response.UserToken = data;
            return InterpretBasicWrite<byte>(response);
        }

        public void WriteProcessCommand(byte portNumber, bool virtualPort, byte data, object userToken,
            MessagePriority priority, Response<byte> clientCallback)
        {
            // Callback form: the byte is passed to SendMessage next to the caller's token, and
            // BasicWriteHandler turns the reply into the callback's result.
            SendMessage<byte>(userToken, data, clientCallback, BasicWriteHandler,
                MessageWriteProcessCommand(portNumber, virtualPort, data, priority));
        }

        private DpiMessage MessageWriteProcessCommand(byte portNumber, bool virtualPort, byte data,
            MessagePriority priority)
        {
            // The payload is exactly one byte, the command value itself.
            byte[] bytesToSend = new byte[1] {data};


            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.SetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = 0; // Nothing after the '/'.
            dpiMessage.AttributeNumber = 0; // Nothing after the '/'
            dpiMessage.ServiceData = bytesToSend;
            dpiMessage.Priority = priority;


            return dpiMessage;
        }

        #endregion

        #region Read Process Display Count

        /// <summary>
        /// Reads the display count from attribute 1 of instance 0, decoded as a single byte by
        /// InterpretByteRead.
        /// </summary>
        public ResponseMessage<byte> ReadProcessDisplayCount(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadProcessDisplayCount(portNumber, virtualPort, priority));
            return InterpretByteRead(response);
        }

        public void ReadProcessDisplayCount(byte portNumber, bool virtualPort, object userToken,
            MessagePriority priority, Response<byte> clientCallback)
        {
            // Nothing is being written, so null goes where the write overloads pass their data.
            SendMessage<byte>(userToken, null, clientCallback, ReadProcessDisplayCountHandler,
                MessageReadProcessDisplayCount(portNumber, virtualPort, priority));
        }

        /// <summary>
        /// Runs when the reply arrives and passes the decoded byte, tagged with the caller's token,
        /// to the client callback.
        /// </summary>
        private void ReadProcessDisplayCountHandler(OnlineResponseMessage response, object userToken,
            Response<byte> clientCallback)
        {
            clientCallback(InterpretByteRead(response, userToken));
        }

        private DpiMessage MessageReadProcessDisplayCount(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.GetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = 0; // Nothing after the '/'.
            dpiMessage.AttributeNumber = 1;
            dpiMessage.Priority = priority;

            return dpiMessage;
        }

        #endregion

        #region Read Scale Factor Limits

        /// <summary>
        /// Reads attribute 2 of instance 0 as a signed 16-bit value.
        /// </summary>
        public ResponseMessage<short> ReadScaleFactorLimits(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadScaleFactorLimits(portNumber, virtualPort, priority));
            return InterpretReadScaleFactorLimits(response);
        }

        public void ReadScaleFactorLimits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
            Response<short> clientCallback)
        {
            SendMessage<short>(userToken, null, clientCallback, ReadScaleFactorLimitsHandler,
                MessageReadScaleFactorLimits(portNumber, virtualPort, priority));
        }

        private void ReadScaleFactorLimitsHandler(OnlineResponseMessage response, object userToken,
            Response<short> clientCallback)
        {
            clientCallback(InterpretReadScaleFactorLimits(response, userToken));
        }

        /// <summary>
        /// Shared by the blocking and callback paths; the blocking path leaves userToken null.
        /// </summary>
        private ResponseMessage<short> InterpretReadScaleFactorLimits(OnlineResponseMessage response,
            object userToken = null)
        {
            int index = 0;
            // The header check gets a null token and -1 where other decoders pass an expected
            // length, and it moves index to the first data byte; the length is checked below
            // instead.
            ResponseMessage<short> basic = InterpretBaseDpi<short>(response, null, -1, ref index);
            ResultInfo resultInfo = basic.ResultInfo;
            if (!resultInfo.IsSuccess)
            {
                // On failure the result carries the header's error info and a null token, not the
                // caller's.
                return new ResponseMessage<short>(null, resultInfo);
            }

            // Two bytes must follow the header for the Int16. For example, with index 4 the reply
            // needs at least 6 bytes, otherwise a ResponseTooSmall error is returned before
            // BitConverter is reached.
            if (response.ResponseData.Length < 2 + index)
            {
                resultInfo =
                    new ResultInfo(new ResultInfoErrorText(Properties.Resources.ResponseTooSmall_Header,
                        Properties.Resources.ResponseTooSmall_Message));
                return new ResponseMessage<short>(null, resultInfo);
            }

            // BitConverter uses the host byte order, so on a little-endian host the bytes 0x10
            // 0xFF at index give 0xFF10, which is -240.
            short retValue = System.BitConverter.ToInt16(response.ResponseData, index);
            return new ResponseMessage<short>(userToken, retValue,
                response.ReceiveTimeStamp);
        }

        private DpiMessage MessageReadScaleFactorLimits(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.GetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = 0; // Nothing after the '/'.
            dpiMessage.AttributeNumber = 2;
            dpiMessage.Priority = priority;

            return dpiMessage;
        }

        #endregion

        #region Read Full All Info

        /// <summary>
        /// Reads every plain full record in one batch; a new reader is created per call, so its
        /// owner and count fields are never shared between calls.
        /// </summary>
        public ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllFullInfo(byte portNumber, bool virtualPort,
            byte numberOfProcessDisplays, ProgressTask progressTask)
        {
            ProcessDisplayFullReader MsgReader = new ProcessDisplayFullReader();

            return MsgReader.ReadAllFullInfo(this, portNumber, virtualPort, numberOfProcessDisplays, progressTask);
        }

        /// <summary>
        /// Reads one display's plain record from attribute 0 of the given instance.
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> ReadFullAllInfo(byte portNumber, bool virtualPort,
            ushort instance, MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadFullAllInfo(portNumber, virtualPort, instance, priority));
            return InterpretReadFullAllInfo(response);
        }

        public void ReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance, object userToken,
            MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            SendMessage<DpiProcessDisplayFullAllInfo>(userToken, null, clientCallback, ReadFullAllInfoHandler,
                MessageReadFullAllInfo(portNumber, virtualPort, instance, priority));
        }

        private void ReadFullAllInfoHandler(OnlineResponseMessage response, object userToken,
            Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            clientCallback(InterpretReadFullAllInfo(response, userToken));
        }

        /// <summary>
        /// Decodes the plain record: a ushort parameter number, a short scaling factor, then eight
        /// bytes of text.
        /// </summary>
        private ResponseMessage<DpiProcessDisplayFullAllInfo> InterpretReadFullAllInfo(OnlineResponseMessage response,
            object userToken = null)
        {
            int index = 0;
            DpiProcessDisplayFullAllInfo displayData = new DpiProcessDisplayFullAllInfo();
            // 12 matches the 2 + 2 + 8 bytes read below; on failure rMsg comes back without
            // ResponseData set.
            ResponseMessage<DpiProcessDisplayFullAllInfo> rMsg = InterpretBaseDpi<DpiProcessDisplayFullAllInfo>(response, userToken, 12, ref index);
            if (rMsg.ResultInfo.IsSuccess)
            {
                byte[] bytes = response.ResponseData;

                displayData.ParameterNumber = System.BitConverter.ToUInt16(bytes, index);
                displayData.ScalingFactorValue = System.BitConverter.ToInt16(bytes, index + 2);
                // The text is taken from the fixed eight bytes as it is, so padding spaces added
                // by MessageWriteFullAllInfo stay in the string.
                displayData.CustomTextString = OtherEncoding.WestEurope.GetString(bytes, index + 4, 8);

                rMsg.ResponseData = displayData;
            }

            return rMsg;
        }

        #endregion

        #region Write Full All Info

        /// <summary>
        /// Blocking write of a plain record; as in WriteProcessCommand, the record is stored as the
        /// response token before InterpretBasicWrite.
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> WriteFullAllInfo(byte portNumber, bool virtualPort,
            ushort instance, DpiProcessDisplayFullAllInfo data, MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageWriteFullAllInfo(portNumber, virtualPort, instance, data, priority));
            response.UserToken = data;
            return InterpretBasicWrite<DpiProcessDisplayFullAllInfo>(response);
        }

        public void WriteFullAllInfo(byte portNumber, bool virtualPort, ushort instance,
            DpiProcessDisplayFullAllInfo data, object userToken, MessagePriority priority,
            Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            // Null is passed where the byte write passes its data; the record still travels inside
            // the built message.
            SendMessage<DpiProcessDisplayFullAllInfo>(userToken, null, clientCallback,
                BasicWriteHandler,
                MessageWriteFullAllInfo(portNumber, virtualPort, instance, data, priority));
        }

        /// <summary>
        /// Public, so a caller can build this write message without sending it. The payload is the
        /// parameter number, the scaling factor, then the text padded to eight characters; for
        /// example, "RPM" is sent as "RPM" followed by five spaces.
        /// </summary>
        public DpiMessage MessageWriteFullAllInfo(byte portNumber, bool virtualPort, ushort instance,
            DpiProcessDisplayFullAllInfo data, MessagePriority priority)
        {
            List<byte> dataList = new List<byte>();

            dataList.AddRange(System.BitConverter.GetBytes(data.ParameterNumber));
            dataList.AddRange(System.BitConverter.GetBytes(data.ScalingFactorValue));
            // PadRight only lengthens, so text longer than eight characters is sent in full rather
            // than cut; a null text throws here.
            string s = data.CustomTextString.PadRight(8);
            dataList.AddRange(OtherEncoding.WestEurope.GetBytes(s));

            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.SetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            // The instance picks the display, and attribute 0 addresses its whole record.
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 0; // Nothing after the '/'
            dpiMessage.ServiceData = dataList.ToArray();
            dpiMessage.Priority = priority;


            return dpiMessage;
        }

        /// <summary>
        /// Static, so it needs no translator instance; ProcessDisplayFullReader calls it once per
        /// display instance.
        /// </summary>
        public static DpiMessage MessageReadFullAllInfo(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.GetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 0; // Nothing after the '/'
            dpiMessage.Priority = priority;


            return dpiMessage;
        }


        /// <summary>
        /// Decodes a plain record from a raw array starting at offset 0, with no DPI header and no
        /// length check; an array shorter than twelve bytes makes BitConverter or GetString throw.
        /// ResultInfo is left as the new message's default.
        /// </summary>
        public static ResponseMessage<DpiProcessDisplayFullAllInfo> GetDataForFullAllInfo(byte[] bytes)
        {
            int index = 0;
            DpiProcessDisplayFullAllInfo displayData = new DpiProcessDisplayFullAllInfo();
            ResponseMessage<DpiProcessDisplayFullAllInfo> rMsg = new ResponseMessage<DpiProcessDisplayFullAllInfo>();
            displayData.ParameterNumber = System.BitConverter.ToUInt16(bytes, index);
            displayData.ScalingFactorValue = System.BitConverter.ToInt16(bytes, index + 2);
            displayData.CustomTextString = OtherEncoding.WestEurope.GetString(bytes, index + 4, 8);

            rMsg.ResponseData = displayData;

            return rMsg;
        }

        /// <summary>
        /// Encodes a record as bytes without building a message. When isInternational is false the
        /// bytes match MessageWriteFullAllInfo's payload; when true the text is encoded by
        /// GetBytesForStringN instead of the fixed eight-character field.
        /// </summary>
        public static byte[] GetBytesForFullAllInfo(bool isInternational, DpiProcessDisplayFullAllInfo data,
            DpiConfigDataPiece requiredProcDisp)
        {
            var dataList = new List<byte>();
            // s is only assigned in the non-international branch.
            string s = string.Empty;

            dataList.AddRange(System.BitConverter.GetBytes(data.ParameterNumber));
            dataList.AddRange(System.BitConverter.GetBytes(data.ScalingFactorValue));

            if (isInternational)
            {
                ResponseMessage<List<byte>> retStringN;
                if (!ReferenceEquals(requiredProcDisp, null))
                {
                    // Positions 4 through 7 of the required display's Data, four bytes, are copied
                    // as the guide for the string encoding, so that Data must hold at least eight
                    // bytes.
                    List<byte> guideToFollow = new List<byte>();

                    for (int X = 4; X < 8; X++)
                    {
                        guideToFollow.Add(requiredProcDisp.Data[X]);
                    }
                    retStringN = GetBytesForStringN(data.CustomTextString, guideToFollow.ToArray());
                }
                else
                {
                    // With no required display the string is encoded without a guide.
                    retStringN = GetBytesForStringN(data.CustomTextString);
                }

                // If string encoding fails, no text bytes are added and only the four numeric
                // bytes are returned, with no error reported to the caller.
                if (retStringN.ResultInfo.IsSuccess)
                {
                    dataList.AddRange(retStringN.ResponseData);
                }
            }
            else
            {
                // Same padding rule as MessageWriteFullAllInfo: short text is padded to eight
                // characters and long text is kept whole.
                s = data.CustomTextString.PadRight(8);
                dataList.AddRange(OtherEncoding.WestEurope.GetBytes(s));
            }

            return dataList.ToArray();
        }

        #endregion

        #region Read Bar Graph Position

        /// <summary>
        /// Reads attribute 4 of a display instance as one byte.
        /// </summary>
        public ResponseMessage<byte> ReadBarGraphPosition(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadBarGraphPosition(portNumber, virtualPort, instance, priority));
            return InterpretByteRead(response);
        }

        public void ReadBarGraphPosition(byte portNumber, bool virtualPort, ushort instance, object userToken,
            MessagePriority priority, Response<byte> clientCallback)
        {
            SendMessage<byte>(userToken, null, clientCallback, ReadBarGraphPositionHandler,
                MessageReadBarGraphPosition(portNumber, virtualPort, instance, priority));
        }

        private void ReadBarGraphPositionHandler(OnlineResponseMessage response, object userToken,
            Response<byte> clientCallback)
        {
            clientCallback(InterpretByteRead(response, userToken));
        }

        private DpiMessage MessageReadBarGraphPosition(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.GetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 4;
            dpiMessage.Priority = priority;

            return dpiMessage;
        }

        #endregion

        #region Read Process Variable Percentage

        /// <summary>
        /// Reads attribute 5 of a display instance as an unsigned 16-bit value through
        /// InterpretUInt16Read.
        /// </summary>
        public ResponseMessage<ushort> ReadProcessVariablePercentage(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadProcessVariablePercentage(portNumber, virtualPort, instance, priority));
            return InterpretUInt16Read(response);
        }

        public void ReadProcessVariablePercentage(byte portNumber, bool virtualPort, ushort instance, object userToken,
            MessagePriority priority, Response<ushort> clientCallback)
        {
            SendMessage<ushort>(userToken, null, clientCallback, ReadProcessVariablePercentageHandler,
                MessageReadProcessVariablePercentage(portNumber, virtualPort, instance, priority));
        }

        private void ReadProcessVariablePercentageHandler(OnlineResponseMessage response, object userToken,
            Response<ushort> clientCallback)
        {
            clientCallback(InterpretUInt16Read(response, userToken));
        }

        private DpiMessage MessageReadProcessVariablePercentage(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.GetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 5;
            dpiMessage.Priority = priority;

            return dpiMessage;
        }

        #endregion


        #region International Method

        /// <summary>
        /// International counterpart of ReadAllFullInfo: batches one attribute 6 read per display.
        /// </summary>
        public ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllIntnlFullInfo(byte portNumber,
            bool virtualPort, byte numberOfProcessDisplays, ProgressTask progressTask)
        {
            ProcessDisplayIntnlFullReader MsgReader = new ProcessDisplayIntnlFullReader();

            return MsgReader.ReadAllIntnlFullInfo(this, portNumber, virtualPort, numberOfProcessDisplays, progressTask);
        }

        /// <summary>
        /// Reads one display's record in the international form (attribute 6), where the text has
        /// variable length.
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> ReadInternationalReadFull(byte portNumber,
            bool virtualPort, ushort instance, MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadInternationalReadFull(portNumber, virtualPort, instance, priority));
            return InterpretReadInternationalReadFull(response);
        }

        public void ReadInternationalReadFull(byte portNumber, bool virtualPort, ushort instance, object userToken,
            MessagePriority priority, Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            SendMessage<DpiProcessDisplayFullAllInfo>(userToken, null, clientCallback, ReadInternationalReadFullHandler,
                MessageReadInternationalReadFull(portNumber, virtualPort, instance, priority));
        }

        private void ReadInternationalReadFullHandler(OnlineResponseMessage response, object userToken,
            Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            clientCallback(InterpretReadInternationalReadFull(response, userToken));
        }

        /// <summary>
        /// Same numeric fields as InterpretReadFullAllInfo, followed by the text decoded through
        /// PullOutStringN.
        /// </summary>
        private ResponseMessage<DpiProcessDisplayFullAllInfo> InterpretReadInternationalReadFull(
            OnlineResponseMessage response, object userToken = null)
        {
            int index = 0;
            DpiProcessDisplayFullAllInfo displayData = new DpiProcessDisplayFullAllInfo();
            // The header check is still given 12, the same value as for the plain record.
            ResponseMessage<DpiProcessDisplayFullAllInfo> rMsg = InterpretBaseDpi<DpiProcessDisplayFullAllInfo>(response, userToken, 12, ref index);
            if (rMsg.ResultInfo.IsSuccess)
            {
                byte[] bytes = response.ResponseData;

                displayData.ParameterNumber = System.BitConverter.ToUInt16(bytes, index);
                displayData.ScalingFactorValue = System.BitConverter.ToInt16(bytes, index + 2);
                index += 4; // Should be the same for both
                // PullOutStringN reads from index and moves index past the string through the ref
                // parameter.
                ResponseMessage<string> retStringN = PullOutStringN(bytes, ref index);
                // If the string decode fails, the text keeps the record's default and rMsg still
                // reports success.
                if (retStringN.ResultInfo.IsSuccess)
                {
                    displayData.CustomTextString = retStringN.ResponseData;
                }

                rMsg.ResponseData = displayData;
            }

            return rMsg;
        }

        #endregion

        #region Write Full All Info

        /// <summary>
        /// Blocking international write to attribute 6, with the record stored as the response
        /// token before interpretation.
        /// </summary>
        public ResponseMessage<DpiProcessDisplayFullAllInfo> WriteInternationalReadFull(byte portNumber,
            bool virtualPort, ushort instance, DpiProcessDisplayFullAllInfo data, MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageWriteInternationalReadFull(portNumber, virtualPort, instance, data, priority));
            response.UserToken = data;
            return InterpretBasicWrite<DpiProcessDisplayFullAllInfo>(response);
        }

        public void WriteInternationalReadFull(byte portNumber, bool virtualPort, ushort instance,
            DpiProcessDisplayFullAllInfo data, object userToken, MessagePriority priority,
            Response<DpiProcessDisplayFullAllInfo> clientCallback)
        {
            // The record travels in the built message; null goes where the byte write passes data.
            SendMessage<DpiProcessDisplayFullAllInfo>(userToken, null, clientCallback,
                BasicWriteHandler,
                MessageWriteInternationalReadFull(portNumber, virtualPort, instance, data, priority));
        }

        private DpiMessage MessageReadInternationalReadFull(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.GetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 6;
            dpiMessage.Priority = priority;

            return dpiMessage;
        }

        /// <summary>
        /// The payload is the four numeric bytes, then the string from GetBytesForStringN with no
        /// guide; if encoding fails the message carries only the numeric bytes.
        /// </summary>
        private DpiMessage MessageWriteInternationalReadFull(byte portNumber, bool virtualPort, ushort instance,
            DpiProcessDisplayFullAllInfo data, MessagePriority priority)
        {
            List<byte> dataList = new List<byte>();

            dataList.AddRange(System.BitConverter.GetBytes(data.ParameterNumber));
            dataList.AddRange(System.BitConverter.GetBytes(data.ScalingFactorValue));
            ResponseMessage<List<byte>> retStringN = GetBytesForStringN(data.CustomTextString);
            if (retStringN.ResultInfo.IsSuccess)
            {
                dataList.AddRange(retStringN.ResponseData);
            }

            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.SetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 6;
            dpiMessage.ServiceData = dataList.ToArray();
            dpiMessage.Priority = priority;

            return dpiMessage;
        }

        /// <summary>
        /// Static build of the same attribute 6 read request as MessageReadInternationalReadFull,
        /// usable without a translator instance.
        /// </summary>
        public static DpiMessage MessageReadIntnlFullAllInfo(byte portNumber, bool virtualPort, ushort instance,
            MessagePriority priority)
        {
            DpiMessage dpiMessage = new DpiMessage();
            dpiMessage.ServiceType = DpiService.GetAttributeSingle;
            dpiMessage.Path = MessagePath(portNumber, virtualPort);
            dpiMessage.ClassNumber = 0x06;
            dpiMessage.InstanceNumber = instance;
            dpiMessage.AttributeNumber = 6;
            dpiMessage.Priority = priority;

            return dpiMessage;
        }


        /// <summary>
        /// Raw-array counterpart of GetDataForFullAllInfo for the international layout, starting at
        /// offset 0 with no header. Unlike the message decoder, a string decode failure is copied
        /// into ResultInfo, while the numeric fields are still returned.
        /// </summary>
        public static ResponseMessage<DpiProcessDisplayFullAllInfo> GetDataForIntnlFullInfo(byte[] bytes)
        {
            int index = 0;
            DpiProcessDisplayFullAllInfo displayData = new DpiProcessDisplayFullAllInfo();
            ResponseMessage<DpiProcessDisplayFullAllInfo> rMsg = new ResponseMessage<DpiProcessDisplayFullAllInfo>();

            displayData.ParameterNumber = System.BitConverter.ToUInt16(bytes, index);
            displayData.ScalingFactorValue = System.BitConverter.ToInt16(bytes, index + 2);
            index += 4; // Should be the same for both
            ResponseMessage<string> retStringN = PullOutStringN(bytes, ref index);
            if (retStringN.ResultInfo.IsSuccess)
            {
                displayData.CustomTextString = retStringN.ResponseData;
            }
            else
            {
                rMsg.ResultInfo = retStringN.ResultInfo;
            }


            rMsg.ResponseData = displayData;
            return rMsg;
        }

        #endregion

        /// <summary>
        /// Returns a new translator of this type; nothing from this instance is carried over.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DpiProcessDisplayDpiTranslator();
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Batch reader for plain records: queues one attribute 0 read per display and decodes each
        /// reply through the owning translator.
        /// </summary>
        private class ProcessDisplayFullReader : MultiMessage<DpiProcessDisplayFullAllInfo>
        {
            private byte m_numberOfProcessDisplays;
            private bool m_isVirtual;
            /// <summary>
            /// Set on each ReadAllFullInfo call; supplies the Connection used by ReadData and the
            /// decoder used in InterpretResponse.
            /// </summary>
            private DpiProcessDisplayDpiTranslator m_owner;

            public ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllFullInfo(
                DpiProcessDisplayDpiTranslator owner, byte portNumber, bool virtualPort, byte numberOfProcessDisplays,
                ProgressTask progressTask)
            {
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_numberOfProcessDisplays = numberOfProcessDisplays;

                List<OnlineMessage> messages = new List<OnlineMessage>();

                // Progress is reported at 0 before any message is queued.
                UpdateProgress(progressTask, 0, 0);
                // Instances are numbered from 1, so a count of 3 queues instances 1, 2 and 3, and
                // a count of 0 queues nothing. Every read uses low priority.
                for (int I = 1; I <= numberOfProcessDisplays; I++)
                {
                    messages.Add(MessageReadFullAllInfo(portNumber, virtualPort, (ushort) I, MessagePriority.Low));
                }

                // ReadData sends the queued list over the owner's connection; InterpretResponse
                // below decodes each reply.
                return ReadData(m_owner.Connection, messages, progressTask);
            }


            override protected ResponseMessage<DpiProcessDisplayFullAllInfo> InterpretResponse(
                OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                // The list position is taken straight from the sent index, so the reply to the
                // i-th message goes to slot i with no reordering.
                listIndex = messageSentIndex;

                // No caller token is passed, so each decoded record carries a null token.
                ResponseMessage<DpiProcessDisplayFullAllInfo> ret =
                    m_owner.InterpretReadFullAllInfo(response);
                return ret;
            }

            override protected void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                // Only percentDone is used; messagesReceived is ignored and the text is always
                // SettingUpProcessDisplay.
                progressTask.UpdateCompletion(percentDone, Properties.Resources.SettingUpProcessDisplay);
            }
        }

        /// <summary>
        /// International twin of ProcessDisplayFullReader: the same batching and ordering, but with
        /// attribute 6 requests and the variable-string decoder.
        /// </summary>
        private class ProcessDisplayIntnlFullReader : MultiMessage<DpiProcessDisplayFullAllInfo>
        {
            private byte m_numberOfProcessDisplays;
            private bool m_isVirtual;
            private DpiProcessDisplayDpiTranslator m_owner;

            public ResponseMessage<List<DpiProcessDisplayFullAllInfo>> ReadAllIntnlFullInfo(
                DpiProcessDisplayDpiTranslator owner, byte portNumber, bool virtualPort, byte numberOfProcessDisplays,
                ProgressTask progressTask)
            {
                m_isVirtual = virtualPort;
                // The owner provides the connection and the decoder, and it also builds each
                // request below.
                m_owner = owner;
                m_numberOfProcessDisplays = numberOfProcessDisplays;

                List<OnlineMessage> messages = new List<OnlineMessage>();

                UpdateProgress(progressTask, 0, 0);
                // As in the plain reader, instances run from 1 to the count inclusive, all at low
                // priority.
                for (int I = 1; I <= numberOfProcessDisplays; I++)
                {
                    // The attribute 6 builder is a private instance method, so it is reached
                    // through owner rather than called statically.
                    messages.Add(owner.MessageReadInternationalReadFull(portNumber, virtualPort, (ushort) I,
                        MessagePriority.Low));
                }

                return ReadData(m_owner.Connection, messages, progressTask);
            }


            override protected ResponseMessage<DpiProcessDisplayFullAllInfo> InterpretResponse(
                OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                // The slot equals the sent index, which keeps the results in instance order.
                listIndex = messageSentIndex;

                // Decodes the numeric fields and the variable-length text; a failed string decode
                // still yields a successful record with default text.
                ResponseMessage<DpiProcessDisplayFullAllInfo> ret =
                    m_owner.InterpretReadInternationalReadFull(response);
                return ret;
            }

            override protected void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                // Reports percentDone under the same SettingUpProcessDisplay text as the plain
                // reader.
                progressTask.UpdateCompletion(percentDone, Properties.Resources.SettingUpProcessDisplay);
            }
        }

        #endregion
    }
}
