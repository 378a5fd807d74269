/*
 * Translates drive-level requests into messages sent over a DSI node connection and turns the
 * replies into typed results. Identity queries (processor type, brand, family, configuration,
 * version) use PCCC or DPI attribute messages built by private factory methods. Each message is
 * sent with SendSynchronous, and the response's ResultInfo is checked before any payload bytes are
 * read. Port, status, command-reference and timeout access read or write N-file words: N41 for
 * status and command, N42 for ports, connected port and timeout. Status reads and command writes
 * come in synchronous and callback forms that share one message builder and one interpreter, so
 * both paths decode the same way. Device errors come back inside ResponseMessage results; only
 * GetProcessorType and GetID also catch exceptions, which they log and return as an
 * ExceptionResult.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using DPI = BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive;
using BRIROTO.Comm.Message;
using log4net;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Implements IDsiNodeTranslator on top of DsiCommTranslator and keeps no per-instance fields
    /// of its own, only the static logger.
    /// </summary>
    public class DsiNodeDpiTranslator : DsiCommTranslator, IDsiNodeTranslator
    {
        #region Public Methods
        public DsiNodeDpiTranslator(): base()
        { }

        /// <summary>
        /// Returns a fresh translator of the same type; there is nothing to carry over because the
        /// class holds no instance data.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DsiNodeDpiTranslator();
        }

        /// <summary>
        /// Sends one PCCC request and accepts the reply only if it succeeded, has at least four
        /// bytes, and starts with 0 then 0xEE; byte 3 is then cast to the processor type. Any other
        /// reply yields an error result captioned CantGetProcessorType.
        /// </summary>
        public ResponseMessage<RaStdDrvProcessorTypes> GetProcessorType()
        {
            try
            {
                IConnection connection = Connection;
                RaStdDrvProcessorTypes processorType;
                OnlineResponseMessage response = SendSynchronous(ProcessorTypeMessage());
                // The length must exceed 3 so that index 3, read below, exists; a three-byte reply
                // fails here instead of throwing.
                if (!response.ResultInfo.IsSuccess ||
                    response.ResponseData.Length <= 3 ||
                    response.ResponseData[0] != 0 ||
                    response.ResponseData[1] != 238) //0xEE
                {
                    ResultInfoErrorText resultInfo = new ResultInfoErrorText(null, null, response.ResultInfo.ErrorMessage);
                    resultInfo.Caption = Properties.Resources.CantGetProcessorType;

                    // Combines the transport's ResultInfo with the captioned error text so callers
                    // see both.
                    return new ResponseMessage<RaStdDrvProcessorTypes>(new ResultInfo(response.ResultInfo, resultInfo));
                }
                processorType = ((RaStdDrvProcessorTypes)response.ResponseData[3]);

                return new ResponseMessage<RaStdDrvProcessorTypes>(processorType, response.ReceiveTimeStamp);
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled) { logger.Error("Unexpected exception: GetProcessorType", ex); }
                return new ResponseMessage<RaStdDrvProcessorTypes>(new ExceptionResult(ex));
            }
        }

        /// <summary>
        /// Reads the brand attribute of the module on the given port. The ResultInfo from
        /// InterpretBaseDpi decides success, and index, passed by ref, is then used as the payload
        /// offset; the brand is the 16-bit value there in host byte order. The timestamp is the
        /// local UTC time at decoding, not the reply's receive time, and exceptions are not caught
        /// here.
        /// </summary>
        public ResponseMessage<RaStdDrvBrandCode> ReadBrand(byte port)
        {
            OnlineResponseMessage response = SendSynchronous(BrandCodeMessage(port));
            RaStdDrvBrandCode brandCode;
            int index = 0;
            ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, 1, ref index).ResultInfo;
            if (!resultInfo.IsSuccess)
            {
                ResultInfoErrorText newInfo = new ResultInfoErrorText(null, Properties.Resources.CantGetBrandCode,
                    response.ResultInfo.ErrorMessage);
                return new ResponseMessage<RaStdDrvBrandCode>(new ResultInfo(response.ResultInfo, newInfo));
            }
            brandCode = ((RaStdDrvBrandCode)BitConverter.ToUInt16(response.ResponseData, index));
            return new ResponseMessage<RaStdDrvBrandCode>(brandCode, DateTime.UtcNow);
        }

        /// <summary>
        /// Builds a module identity from four requests sent in order: brand, family code,
        /// configuration code, then version. Each reply goes through InterpretBaseDpi with a count
        /// of 2, 1, 1 and 2 respectively, and index is reset to 0 before each call. The first
        /// failure returns at once with that step's caption, and the later requests are not sent.
        /// </summary>
        public ResponseMessage<ModuleId> GetID(byte port)
        {
            IConnection connection = Connection;
            try
            {
                OnlineResponseMessage response = SendSynchronous(BrandCodeMessage(port));
                RaStdDrvBrandCode brandCode;
                int index = 0;
                ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, 2, ref index).ResultInfo;
                if (!resultInfo.IsSuccess)
                {
                    ResultInfoErrorText newInfo = new ResultInfoErrorText(Properties.Resources.CantGetBrandCode, null,
                        response.ResultInfo.ErrorMessage);
                    return new ResponseMessage<ModuleId>(new ResultInfo(response.ResultInfo, newInfo));
                }
                // The brand is the 16-bit value at the payload offset, in host byte order.
                brandCode = ((RaStdDrvBrandCode)BitConverter.ToUInt16(response.ResponseData, index));

                response = SendSynchronous(FamilyCodeMessage(port));
                index = 0;
                resultInfo = InterpretBaseDpi<int>(response, null, 1, ref index).ResultInfo;
                if (!resultInfo.IsSuccess)
                {
                    ResultInfoErrorText newInfo = new ResultInfoErrorText(Properties.Resources.CantGetFamilyCode, null,
                        response.ResultInfo.ErrorMessage);
                    return new ResponseMessage<ModuleId>(new ResultInfo(response.ResultInfo, newInfo));
                }
                byte familyCode = response.ResponseData[index];

                response = SendSynchronous(ConfigCodeMessage(port));
                index = 0;
                resultInfo = InterpretBaseDpi<int>(response, null, 1, ref index).ResultInfo;
                if (!resultInfo.IsSuccess)
                {
                    ResultInfoErrorText newInfo = new ResultInfoErrorText(Properties.Resources.CantGetConfigCode, null,
                        response.ResultInfo.ErrorMessage);
                    return new ResponseMessage<ModuleId>(new ResultInfo(response.ResultInfo, newInfo));
                }
                byte configCode = response.ResponseData[index];

                response = SendSynchronous(VersionMessage(port));
                index = 0;
                resultInfo = InterpretBaseDpi<int>(response, null, 2, ref index).ResultInfo;
                if (!resultInfo.IsSuccess)
                {
                    ResultInfoErrorText newInfo = new ResultInfoErrorText(Properties.Resources.CantGetVersion, null,
                        response.ResultInfo.ErrorMessage);
                    return new ResponseMessage<ModuleId>(new ResultInfo(response.ResultInfo, newInfo));
                }
                // The two bytes at index give major and minor; for example, bytes 3 and 12 give
                // version 3.12.
                Version version = new Version(response.ResponseData[index], response.ResponseData[index+1]);

                // The timestamp is the local UTC time after the last reply, not a receive time
                // from the device.
                return new ResponseMessage<ModuleId>(new DsiId(version, brandCode, familyCode, configCode), DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled) { logger.Error("Unexpected exception: GetID", ex); }
                return new ResponseMessage<ModuleId>(new ExceptionResult(ex));
            }
        }

        /// <summary>
        /// PCCC request with command byte 0x06 and a single data byte; GetProcessorType expects its
        /// reply to begin with 0 and 0xEE.
        /// </summary>
        private PcccMessage ProcessorTypeMessage()
        {
            return new PcccMessage
            {
                CMD = 0x06,
                Data = new byte[] { 0x3 }
            };
        }

        /// <summary>
        /// DPI GetAttributeAll on class 1, instance 0, attribute 9, with the port number placed in
        /// the second path byte so each port can be queried separately.
        /// </summary>
        private DpiMessage BrandCodeMessage(byte port)
        {
            return new DpiMessage
            {
                ServiceType = DpiService.GetAttributeAll,
                Path = new byte[] { 0x81, port },
                ClassNumber = 0x01,
                InstanceNumber = 0,
                AttributeNumber = 0x9,
            };
        }

        /// <summary>
        /// Same request shape as BrandCodeMessage but for attribute 0x11; GetID reads two bytes of
        /// its reply as major and minor version.
        /// </summary>
        private DpiMessage VersionMessage(byte port)
        {
            return new DpiMessage
            {
                ServiceType = DpiService.GetAttributeAll,
                Path = new byte[] { 0x81, port },
                ClassNumber = 0x01,
                InstanceNumber = 0,
                AttributeNumber = 0x11,
            };
        }

        /// <summary>
        /// Same request shape for attribute 0; GetID reads one byte of its reply as the family
        /// code.
        /// </summary>
        private DpiMessage FamilyCodeMessage(byte port)
        {
            return new DpiMessage
            {
                ServiceType = DpiService.GetAttributeAll,
                Path = new byte[] { 0x81, port },
                ClassNumber = 0x01,
                InstanceNumber = 0,
                AttributeNumber = 0x0,
            };
        }

        /// <summary>
        /// Same request shape for attribute 7; GetID reads one byte of its reply as the
        /// configuration code.
        /// </summary>
        private DpiMessage ConfigCodeMessage(byte port)
        {
            return new DpiMessage
            {
                ServiceType = DpiService.GetAttributeAll,
                Path = new byte[] { 0x81, port },
                ClassNumber = 0x01,
                InstanceNumber = 0,
                AttributeNumber = 0x7,
            };
        }

        /// <summary>
        /// Reads word N42:8 and turns it into the list of port numbers whose bit is set. Bytes 4
        /// and 5 of the reply hold the word, hence the six-byte minimum. A failed send returns its
        /// own ResultInfo, and a short reply gets a comm error captioned CantGetPorts.
        /// </summary>
        public ResponseMessage<List<byte>> GetPorts()
        {
            PcccMessage message = new PcccMessage();
            message.MakeTypedReadNFileMessage("N42:8", 1);
            ResponseMessage<List<byte>> ret = new ResponseMessage<List<byte>>();

            IConnection connection = Connection;
            OnlineResponseMessage response = SendSynchronous(message);
            if (!response.ResultInfo.IsSuccess)
            {
                ret.ResultInfo = response.ResultInfo;
                return ret;
            }
            if (response.ResponseData.Length < 6)
            {
                ret.ResultInfo = new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_CommError(),
                    Properties.Resources.CantGetPorts));
                return ret;
            }

            ret.ResponseData = new List<byte>();
            ushort responseValue = BitConverter.ToUInt16(response.ResponseData, 4);
            // Bit 0 is forced on, so port 0 is always listed; for example, 0x0006 becomes 0x0007
            // and gives ports 0, 1 and 2.
            responseValue |= 0x1;
            // Tests all 16 bits from low to high, so the list comes out in ascending order.
            for(byte index = 0; index < 16; ++index)
            {
                if((responseValue & (0x1 << index)) != 0x0)
                    ret.ResponseData.Add(index);
            }
            ret.ResultInfo = ResultInfo.GetSuccessResult();
            return ret;
        }

        /// <summary>
        /// Reads word N42:7 from bytes 4-5 of the reply and returns it as the connected port
        /// number. A failed or shorter-than-six-byte reply is wrapped through the constructor that
        /// takes the response.
        /// </summary>
        public ResponseMessage<int> GetConnectedPort()
        {
            PcccMessage message = new PcccMessage();
            message.MakeTypedReadNFileMessage("N42:7", 1);
            ResponseMessage<int> ret = new ResponseMessage<int>();

            IConnection connection = Connection;
            OnlineResponseMessage response = SendSynchronous(message);
            if (!response.ResultInfo.IsSuccess || response.ResponseData.Length < 6)
            {
                return new ResponseMessage<int>(response);
            }

            ushort responseValue = BitConverter.ToUInt16(response.ResponseData, 4);
            return new ResponseMessage<int>(responseValue, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Passes any prepared message straight to SendSynchronous, for requests this class has no
        /// builder for.
        /// </summary>
        public OnlineResponseMessage SendGeneric(OnlineMessage message)
        {
            return SendSynchronous(message);
        }
        #endregion //Public Methods

        /// <summary>
        /// reads the full status and feedback at one time
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public virtual ResponseMessage<List<ValuePair<DsiNetworkStatuses, ushort>>> GetStatusFeedback(MessagePriority priority)
        {
            // Uses the same builder and interpreter as the callback overload, with no user token.
            OnlineMessage message = GetStsFdbkMessage(priority);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretStsFdbk(response, null);
        }

        /// <summary>
        /// reads the full status and feedback at one time
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="priority"></param>
        /// <param name="callback"></param>
        public virtual void GetStatusFeedback(object userToken, MessagePriority priority,
            Response<List<ValuePair<DsiNetworkStatuses, ushort>>> callback)
        {
            // Sends asynchronously; ReadStsFdbkHndlr runs on the reply and hands the decoded
            // result, together with userToken, to callback.
            SendMessage(userToken, null, callback, ReadStsFdbkHndlr, GetStsFdbkMessage(priority));
        }

        private void ReadStsFdbkHndlr(OnlineResponseMessage response,object clientToken, 
            Response<List<ValuePair<DsiNetworkStatuses, ushort>>> callback)
        {
            callback(InterpretStsFdbk(response, clientToken));
        }

        /// <summary>
        /// Decodes the three-word N41:0 read: bytes 4-5 are the status word, cast to
        /// DsiNetworkStatuses, and bytes 8-9 are the feedback value, while bytes 6-7 are skipped.
        /// On success the list holds exactly one pair; on failure the data is null and the
        /// transport's ResultInfo is passed through.
        /// </summary>
        private ResponseMessage<List<ValuePair<DsiNetworkStatuses, ushort>>> InterpretStsFdbk(
            OnlineResponseMessage response, object userToken)
        {
            if (!response.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<ValuePair<DsiNetworkStatuses, ushort>>>(userToken,
                    response.ResultInfo, null, response.ReceiveTimeStamp);
            }
            List<ValuePair<DsiNetworkStatuses, ushort>> value_returned =
                new List<ValuePair<DsiNetworkStatuses, ushort>>();
            value_returned.Add(new ValuePair<DsiNetworkStatuses, ushort>(
                (DsiNetworkStatuses)BitConverter.ToUInt16(response.ResponseData, 4),
                 BitConverter.ToUInt16(response.ResponseData, 8)));

            return new ResponseMessage<List<ValuePair<DsiNetworkStatuses, ushort>>>(userToken,
                ResultInfo.GetSuccessResult(), value_returned, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Reads three words starting at N41:0, at the caller's priority.
        /// </summary>
        private PcccMessage GetStsFdbkMessage(MessagePriority priority)
        {
            PcccMessage message = new PcccMessage();
            message.MakeTypedReadNFileMessage("N41:0", 3);
            message.Priority = priority;
            return message;
        }

        #region Command Reference Accessors
        /// <summary>
        /// writes up to three command references to the device... if you are not only setting one,
        /// you can be more efficent than calling this once for each value.
        /// Currently, this is the best way to generate a clear yellow/red fault.
        /// </summary>
        /// <param name="toWrite"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public virtual ResponseMessage SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, 
            MessagePriority priority)
        {
            // Shares GetCmdRefMessage and InterpretCmdRef with the callback overload, so both send
            // the same words.
            OnlineMessage message = GetCmdRefMessage(toWrite, priority);
            OnlineResponseMessage response = SendSynchronous(message);
            return InterpretCmdRef(response, null);
        }

        /// <summary>
        /// writes up to three command references to the device... if you are not only setting one,
        /// you can be more efficent than calling this once for each value.
        /// Currently, this is the best way to generate a clear yellow/red fault.
        /// </summary>
        /// <param name="toWrite"></param>
        /// <param name="userToken"></param>
        /// <param name="priority"></param>
        /// <param name="callback"></param>
        public virtual void SetCommandReference(SortedList<byte, DsiCmdRefData> toWrite, 
            object userToken, MessagePriority priority , Response callback)
        {
            // The anonymous delegate adapts the untyped Response callback to the Response<object>
            // form that SendMessage expects.
            SendMessage<object>(userToken, null, 
                delegate(ResponseMessage<object> response) { callback(response); }, 
                WriteCmdRefHndlr, GetCmdRefMessage(toWrite, priority));
        }

        private void WriteCmdRefHndlr(OnlineResponseMessage response, object clientToken, 
            Response<object> callback)
        {
            callback(InterpretCmdRef(response, clientToken));
        }

        /// <summary>
        /// The result never carries data; only the transport ResultInfo, the user token and the
        /// receive time are passed on.
        /// </summary>
        private ResponseMessage<object> InterpretCmdRef(OnlineResponseMessage response,
            object userToken)
        {
            if (!response.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<object>(userToken, response.ResultInfo,
                        null, response.ReceiveTimeStamp);
            }

            return new ResponseMessage<object>(userToken, response.ResultInfo, null, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Builds a write of three words to N41:0: the command, a zero, then the internal
        /// reference, all taken from the entry with key 0. Without a key-0 entry all three words
        /// are zero, and entries under other keys do not affect the message.
        /// </summary>
        private PcccMessage GetCmdRefMessage(SortedList<byte, DsiCmdRefData> toWrite, 
            MessagePriority priority)
        {
            short command = 0, int_ref = 0;
            DsiCmdRefData command_data;
            if (toWrite.TryGetValue(0, out command_data))
            {
                // Casting through ushort to short keeps the bit pattern; for example, 40000
                // becomes -25536, so the word sent is still 0x9C40.
                command = (short)(ushort)command_data.Command.Value_Data;
                int_ref = (short)command_data.InternalRef.Value_Data.Value;
            }
            PcccMessage message = new PcccMessage();
            message.MakeTypedWriteNFileMessage("N41:0", new short[] { command, 0, int_ref });
            message.Priority = priority;
            return message;
        }
        #endregion //Cmd Ref
        #region Control Timeout
        /// <summary>
        /// sets the amount of time to wait for control to be reasserted before faulting and
        /// disabling motor control, and for that fault to stop it from being cleared.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public ResponseMessage SetControlTimeout(TimeSpan timeout)
        {
            PcccMessage message = new PcccMessage();
            // The timeout is truncated to whole seconds and written as one word at N42:3; for
            // example, 2.7 s is sent as 2.
            message.MakeTypedWriteNFileMessage("N42:3", new short[1] { (short)(ushort)timeout.TotalSeconds });
            message.Priority = MessagePriority.Highest;
            return SendSynchronous(message);
        }

        #endregion //Control Timeout

        /// <summary>
        /// Shared log4net logger used by the exception handlers in GetProcessorType and GetID.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(typeof(DsiNodeDpiTranslator));
    }
}
