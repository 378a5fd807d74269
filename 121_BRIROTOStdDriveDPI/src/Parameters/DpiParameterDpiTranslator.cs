/*
 * Builds DPI request messages that read and write attributes of drive parameter objects, and turns
 * each byte reply into a typed ResponseMessage. Most operations have a builder that fills a
 * DpiMessage with service, path, class, instance, attribute and optional ServiceData. A
 * synchronous wrapper sends it with SendSynchronous, while an asynchronous one hands it to
 * SendMessage with a handler that later calls the client's callback. Interpret methods let
 * InterpretBaseDpi validate the reply and find the payload, then decode fields at fixed offsets or
 * with PullOutStringN. Bulk uploads use private MultiMessage subclasses that queue one message per
 * parameter and report progress.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.BasicParameters;
using log4net;
using BRIROTO.GUI.Lite.Utilities;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Parameters
{

    /// <summary>
    /// Translator for parameter reads and writes on a DPI port. Every builder addresses the object
    /// by portNumber and virtualPort through MessagePath, so one instance can serve any port. Read
    /// builders here use service 0x62, write builders 0x63, and write builders carry the outgoing
    /// value in ServiceData. The class holds no instance fields; the nested readers keep their own
    /// state, and a fresh reader is created for each bulk call.
    /// </summary>
    internal class DpiParameterDpiTranslator : DpiCommTranslator, IDpiParameterTranslator, IDpiBasicParameterTranslator
    {
        #region Instance

        private static ILog logger = LogManager.GetLogger(typeof(DpiParameterDpiTranslator));

        /// <summary>
        /// Shared instance created once when the type is initialized; being static readonly, the
        /// reference itself never changes.
        /// </summary>
        private static readonly DpiParameterDpiTranslator s_DfltTranslator = 
            new DpiParameterDpiTranslator();

        #endregion

        #region Base Abstract Member Overrides

        /// <summary>
        /// Returns a fresh translator. No state needs carrying over, because the class declares no
        /// instance fields, only the static logger and default instance.
        /// </summary>
        protected override BRIROTO.DataModel.Translator CloneWithoutData()
        {
            return new DpiParameterDpiTranslator();
        }

        #endregion


        #region IDpiParameterTranslator Members


        /// <summary>
        /// Blocking read with no user token: the message is sent at High priority, and
        /// InterpretUInt16Read turns the reply into a UInt16 or a failed ResultInfo.
        /// </summary>
        public ResponseMessage<UInt16> ReadNumberInstances(byte portNumber, bool virtualPort)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadNumberInstances(portNumber, virtualPort, MessagePriority.High));
            return InterpretUInt16Read(response, null);    //no user tokens
        }
        /// <summary>
        /// Targets class 0x03 with instance 0 and attribute 0, rather than a single parameter
        /// instance like the per-parameter builders further down.
        /// </summary>
        private DpiMessage MessageReadNumberInstances(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 0;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Asynchronous read: SendMessage receives no extra data (null), and ReadUInt16Handler
        /// decodes the reply before clientCallback is called with the user token.
        /// </summary>
        public void ReadWriteProtectPassword
            (byte portNumber, bool virtualPort, 
             Object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, 
                null, 
                clientCallback,
                ReadUInt16Handler,
                MessageReadWriteProtectPassword(portNumber, virtualPort, priority));
        }


        /// <summary>
        /// The value being written is also passed to SendMessage as data, so
        /// BasicWriteHandler&lt;UInt16&gt; can hand it back through clientCallback; the same value
        /// goes into ServiceData via the builder.
        /// </summary>
        public void WriteWriteProtectPassword
            (byte portNumber, bool virtualPort, UInt16 data, 
             Object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken,
                data,
                clientCallback,
                BasicWriteHandler<UInt16>,
                MessageWriteWriteProtectPassword(portNumber, virtualPort, data, priority));
        }


        /// <summary>
        /// Decodes a raw password payload that must be exactly 2 bytes. Shorter input fails with
        /// RecvdDataNotInProperFormat and longer input with PacketSizeIncorrect, each with the
        /// bytes appended to the log text. For exactly two bytes, BitConverter reads them in the
        /// machine's byte order, so on a little-endian host {0x34, 0x12} gives 0x1234.
        /// </summary>
        public static ResponseMessage<UInt16> GetDataForPasswordValue(byte[] bytes)
        {
            //ResponseMessage received, extract the data
            if (bytes.Length < 2)
            {
                ResponseMessage<UInt16> response =
                    new ResponseMessage<ushort>(new DpiResultInfo(DpiParameterEvent.RecvdDataNotInProperFormat));
                response.ResultInfo.ErrorMessage.AppendLogInfo(
                    "Parameter Password doesn't have 2 bytes: " + bytes.ToByteString(22));
                return response;
            }
            else if (bytes.Length > 2)
            {
                ResponseMessage<UInt16> response
                    = new ResponseMessage<UInt16>(new DpiResultInfo(DpiParameterEvent.PacketSizeIncorrect));
                response.ResultInfo.ErrorMessage.AppendLogInfo(
                    "Parameter Password doesn't have 2 bytes: " + bytes.ToByteString(22));
                return response;
            }
            else
                return new ResponseMessage<UInt16>
                (
                    BitConverter.ToUInt16(bytes, 0), DateTime.UtcNow
                );
        }


        /// <summary>
        /// Gives the same two bytes that MessageWriteWriteProtectPassword puts into ServiceData, so
        /// callers building payloads themselves match what this translator sends.
        /// </summary>
        public static byte[] GetBytesForPasswordValue(UInt16 value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Public and static so a message can be built without a translator instance. Attribute 1
        /// of instance 0 is the same attribute the password write below targets.
        /// </summary>
        public static DpiMessage MessageReadWriteProtectPassword(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 1;
            cipMessage.Priority = priority;
            return cipMessage;
        }

        /// <summary>
        /// Same address as the password read, with service 0x63 and the two BitConverter bytes of
        /// the value as payload.
        /// </summary>
        private DpiMessage MessageWriteWriteProtectPassword(byte portNumber, bool virtualPort, UInt16 data, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x63;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 1;
            cipMessage.ServiceData = BitConverter.GetBytes(data);
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Passes the command both as ServiceData (through the builder) and as the data
        /// BasicWriteHandler returns to clientCallback.
        /// </summary>
        public void WriteNVSCommand
            (byte portNumber, bool virtualPort, NVSWriteCommand data, 
             Object userToken, MessagePriority priority, Response<NVSWriteCommand> clientCallback)
        {
            SendMessage<NVSWriteCommand>(userToken,
                data,
                clientCallback,
                BasicWriteHandler<NVSWriteCommand>,
                MessageWriteNVSCommand(portNumber, virtualPort, data, priority));
        }


        /// <summary>
        /// The enum is narrowed to one byte; a cast to byte keeps only the low 8 bits, so any
        /// command value above 255 would wrap.
        /// </summary>
        public static byte[] GetBytesForNVSCommandWrite(NVSWriteCommand cmd)
        {
            return new byte[1] { (byte)cmd };
        }
        
        /// <summary>
        /// Attribute 2 of instance 0, with a one-byte payload that matches
        /// GetBytesForNVSCommandWrite.
        /// </summary>
        public static DpiMessage MessageWriteNVSCommand(byte portNumber, bool virtualPort, NVSWriteCommand data, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x63;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 2;
            cipMessage.ServiceData = new byte[1] { (byte)data };
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Same asynchronous UInt16 read pattern as the password read, aimed at attribute 3 of
        /// instance 0.
        /// </summary>
        public void ReadNVSParameterChecksum
            (byte portNumber, bool virtualPort,
             Object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken,
                null,
                clientCallback,
                ReadUInt16Handler,
                MessageReadNVSParameterChecksum(portNumber, virtualPort, priority));
        }

        private DpiMessage MessageReadNVSParameterChecksum(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 3;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Asynchronous UInt16 read of attribute 4 of instance 0; the reply is decoded by
        /// ReadUInt16Handler.
        /// </summary>
        public void ReadNVSLinkChecksum
            (byte portNumber, bool virtualPort,
             Object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken,
                null,
                clientCallback,
                ReadUInt16Handler,
                MessageReadNVSLinkChecksum(portNumber, virtualPort, priority));
        }

        private DpiMessage MessageReadNVSLinkChecksum(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 4;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Asynchronous UInt16 read of attribute 8 of instance 0.
        /// </summary>
        public void ReadFirstParProcessingError
            (byte portNumber, bool virtualPort,
             Object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken,
                null,
                clientCallback,
                ReadUInt16Handler,
                MessageReadFirstParProcessingError(portNumber, virtualPort, priority));
        }

        private DpiMessage MessageReadFirstParProcessingError(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 8;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Write of a one-byte command to attribute 9 of instance 0, echoed back through
        /// BasicWriteHandler&lt;LinkCommand&gt;.
        /// </summary>
        public void WriteLinkCommand
            (byte portNumber, bool virtualPort, LinkCommand data, 
             Object userToken, MessagePriority priority, Response<LinkCommand> clientCallback)
        {
            SendMessage<LinkCommand>(userToken,
                data,
                clientCallback,
                BasicWriteHandler<LinkCommand>,
                MessageWriteLinkCommand(portNumber, virtualPort, data, priority));
        }


        /// <summary>
        /// The LinkCommand value is cast to a single byte, exactly as in the NVS command builder.
        /// </summary>
        private DpiMessage MessageWriteLinkCommand(byte portNumber, bool virtualPort, LinkCommand data, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x63;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 9;
            cipMessage.ServiceData = new byte[1] { (byte)data };
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Blocking High-priority read of attribute 11 of instance 0, decoded as a UInt16 with no
        /// user token.
        /// </summary>
        public ResponseMessage<UInt16> ReadMaximumPasswordValue(byte portNumber, bool virtualPort)
        {
            OnlineResponseMessage response = 
                SendSynchronous(MessageReadMaximumPasswordValue(portNumber, virtualPort, MessagePriority.High));
            return InterpretUInt16Read(response, null); //no user token
        }

        private DpiMessage MessageReadMaximumPasswordValue(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 11;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Blocking read of attribute 16 of instance 0. The count it returns is the sort of value
        /// callers pass as numberDatalinks to the datalink reads below.
        /// </summary>
        public ResponseMessage<UInt16> ReadNumberSIDatalinks(byte portNumber, bool virtualPort)
        {
            OnlineResponseMessage response 
                = SendSynchronous(MessageReadNumberSIDatalinks(portNumber, virtualPort, MessagePriority.High));
            return InterpretUInt16Read(response, null);
        }

        private DpiMessage MessageReadNumberSIDatalinks(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 16;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Builds the attribute-17 message here and hands ReadDatalinksNetAsync to
        /// ThreadInvoker.BeginInvoke along with its arguments. The worker issues blocking
        /// SendSynchronous calls, so results reach the caller only through clientCallback.
        /// </summary>
        public void ReadDatalinksFromNet
            (byte portNumber, bool virtualPort, UInt16 numberDatalinks,
             Object userToken, MessagePriority priority, Response<List<UInt16>> clientCallback)
        {
            ThreadInvoker.BeginInvoke(new ReadDLDel(ReadDatalinksNetAsync), MessageReadDatalinksFromNet(portNumber, virtualPort, priority), numberDatalinks, userToken, clientCallback);
        }

        /// <summary>
        /// Reads numberDatalinks UInt16 values in blocks of 16, putting the block number into
        /// ServiceData. For 40 datalinks, blocks 0, 1 and 2 are sent with counts 16, 16 and 8, so
        /// replies of 32, 32 and 16 bytes are expected. The first failing block ends the loop, and
        /// its ResultInfo alone is reported.
        /// </summary>
        private void ReadDatalinksNetAsync
            (DpiMessage message, UInt16 numberDatalinks, 
             Object userToken, Response<List<UInt16>> clientCallback)
        {
            // Filled block by block; if numberDatalinks is 0 the loop never runs, and an empty
            // list is reported as success.
            UInt16[] arrayData = new UInt16[numberDatalinks];
            UInt16 serviceData = 0;
            for (int i = 0; i < numberDatalinks; i += 16)
            {
                // The same DpiMessage object is reused for every block; only its ServiceData
                // changes, so each send must finish before the next block index is written.
                message.ServiceData = BitConverter.GetBytes(serviceData);
                serviceData++;

                OnlineResponseMessage response = SendSynchronous(message);

                int index = 0;
                // The last block may be short; the expected size passed to InterpretBaseDpi, two
                // bytes a datalink, must match it or the reply is rejected.
                int count = Math.Min(numberDatalinks - i, 16);

                ResultInfo result = InterpretBaseDpi<int>(response, userToken, count * 2, ref index).ResultInfo;
                if (!result.IsSuccess)
                {
                    clientCallback(new ResponseMessage<List<ushort>>(userToken, result));
                    return;
                }
                // Buffer.BlockCopy counts in bytes, so datalink i starts at byte offset i*2 in the
                // UInt16 array; block 2 of the example above lands at element 32.
                Buffer.BlockCopy(response.ResponseData, index, arrayData, i * 2, count * 2);
            }
            // Success carries all datalinks in order with a UTC timestamp and the caller's user
            // token.
            clientCallback(new ResponseMessage<List<ushort>>(userToken, new List<ushort>(arrayData), DateTime.UtcNow));
        }

        /// <summary>
        /// Signature matches ReadDatalinksNetAsync, letting ThreadInvoker.BeginInvoke receive the
        /// method and its four arguments.
        /// </summary>
        private delegate void ReadDLDel
            (DpiMessage message, UInt16 numberDatalinks,
             Object userToken, Response<List<UInt16>> clientCallback);

        /// <summary>
        /// Attribute 17 of instance 0; ServiceData is left empty here because ReadDatalinksNetAsync
        /// sets the block number on every send.
        /// </summary>
        private DpiMessage MessageReadDatalinksFromNet(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 17;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Same block-wise asynchronous read as ReadDatalinksFromNet, through the attribute-18
        /// message instead of 17.
        /// </summary>
        public void ReadDatalinksToNet
            (byte portNumber, bool virtualPort, UInt16 numberDatalinks,
             Object userToken, MessagePriority priority, Response<List<UInt16>> clientCallback)
        {
            ThreadInvoker.BeginInvoke(new ReadDLDel(ReadDatalinksNetAsync), MessageReadDatalinksToNet(portNumber, virtualPort, priority), numberDatalinks, userToken, clientCallback);
        }

        private DpiMessage MessageReadDatalinksToNet(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 18;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Blocking High-priority read of attribute 21 of instance 0, decoded as a length-prefixed
        /// string by InterpretStringNRead.
        /// </summary>
        public ResponseMessage<String> ReadDisabledText(byte portNumber, bool virtualPort)
        {
            OnlineResponseMessage response 
                = SendSynchronous(MessageReadDisabledText(portNumber, virtualPort, MessagePriority.High));
            return InterpretStringNRead(response, null); // no user tokens
        }

        private DpiMessage MessageReadDisabledText(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = 0;
            cipMessage.AttributeNumber = 21;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Delegates to a fresh OfflineFullReader, which reads every instance from 1 to
        /// numberOfParameter and then fills in extended descriptors where the parameter's
        /// descriptor asks for them.
        /// </summary>
        public ResponseMessage<List<DpiOfflineFull>> ReadAllOfflineFullWExtDesc(byte portNumber, bool virtualPort, UInt16 numberOfParameter, ProgressTask progressTask)
        {
            OfflineFullReader reader = new OfflineFullReader();
            return reader.ReadAllOfflineFull(this, portNumber, virtualPort, numberOfParameter, progressTask);
        }

        /// <summary>
        /// Blocking read of attribute 6 for one instance, decoded by the same
        /// InterpretReadOfflineReadFull the bulk reader uses.
        /// </summary>
        public ResponseMessage<DpiOfflineFull> ReadOfflineReadFull(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadOfflineReadFull(portNumber, virtualPort, instance));
            return InterpretReadOfflineReadFull(response, null); //no user token
        }

        /// <summary>
        /// Decodes a fixed 68-byte reply. The fields sit at offsets counted from startIndex:
        /// descriptor 0, minimum 4, maximum 8, default 12, name 16..31, units 32..35, seven UInt16
        /// parameter numbers 36..49, formula byte 50, help instance 52, value 56, then multiplier,
        /// divisor, base and signed offset at 60..67. Bytes 51, 54 and 55 are never read.
        /// </summary>
        private ResponseMessage<DpiOfflineFull> InterpretReadOfflineReadFull(OnlineResponseMessage response, Object userToken)
        {
            int startIndex = 0;
            DpiOfflineFull offlineFull = new DpiOfflineFull();
            // If the size check fails, the returned response keeps the failed ResultInfo and no
            // DpiOfflineFull is attached.
            ResponseMessage<DpiOfflineFull> responseFinal = InterpretBaseDpi<DpiOfflineFull>(response, userToken, 68, ref startIndex);
            if (responseFinal.ResultInfo.IsSuccess)
            {
                byte[] rspBytes = response.ResponseData;
                // The whole 32-bit word is cast to the flags type, so bits without a named flag
                // are kept as well.
                offlineFull.DpiDescriptor = (DpiParameterDescriptor)BitConverter.ToUInt32(rspBytes, startIndex);
                offlineFull.Minimum = BitConverter.ToUInt32(rspBytes, startIndex + 4);
                offlineFull.Maximum = BitConverter.ToUInt32(rspBytes, startIndex + 8);
                offlineFull.Default = BitConverter.ToUInt32(rspBytes, startIndex + 12);
                // Name and units are fixed-width fields decoded with the WestEurope encoding; any
                // padding bytes in them are kept in the string.
                offlineFull.ParameterName = OtherEncoding.WestEurope.GetString(rspBytes, startIndex + 16, 16);
                offlineFull.Units = OtherEncoding.WestEurope.GetString(rspBytes, startIndex + 32, 4);
                offlineFull.OnlineMinParameter = BitConverter.ToUInt16(rspBytes, startIndex + 36);
                offlineFull.OnlineMaxParameter = BitConverter.ToUInt16(rspBytes, startIndex + 38);
                offlineFull.OnlineDefaultParameter = BitConverter.ToUInt16(rspBytes, startIndex + 40);
                offlineFull.MultiplierParameter = BitConverter.ToUInt16(rspBytes, startIndex + 42);
                offlineFull.DivisorParameter = BitConverter.ToUInt16(rspBytes, startIndex + 44);
                offlineFull.BaseParameter = BitConverter.ToUInt16(rspBytes, startIndex + 46);
                offlineFull.OffsetParameter = BitConverter.ToUInt16(rspBytes, startIndex + 48);
                offlineFull.FormulaNumber = rspBytes[startIndex + 50];
                offlineFull.HelpInstance = BitConverter.ToUInt16(rspBytes, startIndex + 52);
                offlineFull.ParameterValue = BitConverter.ToUInt32(rspBytes, startIndex + 56);
                offlineFull.Multiplier = BitConverter.ToUInt16(rspBytes, startIndex + 60);
                offlineFull.Divisor = BitConverter.ToUInt16(rspBytes, startIndex + 62);
                offlineFull.Base = BitConverter.ToUInt16(rspBytes, startIndex + 64);
                // Offset is the one signed field; it is read with ToInt16, so 0xFFFF becomes -1.
                offlineFull.Offset = BitConverter.ToInt16(rspBytes, startIndex + 66);
                responseFinal.ResponseData = offlineFull;

            }
            return responseFinal;
        }

        /// <summary>
        /// No Priority is set, so the message keeps whatever default DpiMessage gives it.
        /// </summary>
        private DpiMessage MessageReadOfflineReadFull(byte portNumber, bool virtualPort, ushort instance)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 0x03, InstanceNumber = instance, AttributeNumber = 0x06 };
        }

        /// <summary>
        /// Bulk form: OnlineFullReader sends one attribute-7 read per listed instance and returns
        /// the replies in the order of parameters.
        /// </summary>
        public ResponseMessage<List<DpiOnlineFull>> ReadOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters, MessagePriority priority, ProgressTask progressTask)
        {
            OnlineFullReader reader = new OnlineFullReader();
            return reader.ReadAllOnlineFull(this, portNumber, virtualPort, parameters, priority, progressTask);
        }

        /// <summary>
        /// Asynchronous single read of attribute 7, decoded by ReadOnlineReadFullHandler.
        /// </summary>
        public void ReadOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, Object userToken, MessagePriority priority, Response<DpiOnlineFull> clientCallback)
        {
            SendMessage<DpiOnlineFull>(userToken, 
                null, 
                clientCallback, 
                ReadOnlineReadFullHandler,
                MessageReadOnlineReadFull(portNumber, virtualPort, instance, priority));
        }
       
        /// <summary>
        /// Adapts the SendMessage handler signature to InterpretReadOnlineReadFull and passes the
        /// result on with the user token.
        /// </summary>
        private void ReadOnlineReadFullHandler(OnlineResponseMessage response, Object userToken, Response<DpiOnlineFull> clientCallback)
        {
            clientCallback(InterpretReadOnlineReadFull(response, userToken));
        }


        /// <summary>
        /// Decodes a 56-byte reply by advancing startIndex after each field: descriptor, value,
        /// minimum, maximum and default take 4 bytes each (0..19), next and previous 2 each
        /// (20..23), units 4 (24..27), multiplier, divisor, base and offset 2 each (28..35), link
        /// plus 2 skipped bytes (36..39), and name 16 (40..55).
        /// </summary>
        private ResponseMessage<DpiOnlineFull> InterpretReadOnlineReadFull(OnlineResponseMessage response, Object userToken)
        {
            int startIndex = 0;
            DpiOnlineFull onlineFull = new DpiOnlineFull();
            ResponseMessage<DpiOnlineFull> responseFinal = InterpretBaseDpi<DpiOnlineFull>(response, userToken, 56, ref startIndex);
            if (responseFinal.ResultInfo.IsSuccess)
            {
                byte[] rspBytes = response.ResponseData;
                onlineFull.DpiDescriptor = (DpiParameterDescriptor)BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;
                onlineFull.ParameterValue = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.Minimum = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.Maximum = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.Default = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.NextParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.PreviousParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                // Unlike the offline layout, units come before the scaling fields here and the
                // name is the last field.
                onlineFull.Units = OtherEncoding.WestEurope.GetString(rspBytes, startIndex, 4); startIndex += 4;
                onlineFull.Multiplier = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.Divisor = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.Base = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.Offset = BitConverter.ToInt16(rspBytes, startIndex); startIndex += 2;
                // The link is a UInt16, yet startIndex moves by 4, so it lands on 40 where the
                // name begins.
                onlineFull.DpiLink = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 4;                //Doesn't need this reserved item
                onlineFull.ParameterName = OtherEncoding.WestEurope.GetString(rspBytes, startIndex, 16);
                responseFinal.ResponseData = onlineFull;
            }

            return responseFinal;

        }

        /// <summary>
        /// Attribute 7 of the chosen instance, with the priority the caller passes in.
        /// </summary>
        private DpiMessage MessageReadOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 0x03, InstanceNumber = instance, AttributeNumber = 0x07 };
            message.Priority = priority;
            return message;
        }

        /// <summary>
        /// The descriptor is handed to SendMessage as the message data so ReadValueHandler can
        /// recover it; it decides how many bytes the value has and how they are decoded.
        /// </summary>
        public void ReadValue
            (byte portNumber, bool virtualPort, 
             UInt16 instance, Object userToken, DpiParameterDescriptor descriptor, 
             MessagePriority priority, Response<DpiParameterData> clientCallback)
        {
            SendMessage<DpiParameterData>(userToken,
                descriptor,
                clientCallback,
                ReadValueHandler,
                MessageReadValue(portNumber, virtualPort, instance, priority));
        }

        /// <summary>
        /// The payload comes from data.GetBytesToWrite() in the builder, and the same data object
        /// is returned by BasicWriteHandler.
        /// </summary>
        public void WriteValue
            (byte portNumber, bool virtualPort, UInt16 instance, 
            DpiParameterData data, Object userToken, MessagePriority priority, 
            Response<DpiParameterData> clientCallback)
        {
            SendMessage<DpiParameterData>(userToken,
                data,
                clientCallback,
                BasicWriteHandler<DpiParameterData>,
                MessageWriteValue(portNumber, virtualPort, instance, data, priority));
        }


        /// <summary>
        /// Takes the descriptor back out of response.UserToken, the slot where ReadValue's data
        /// argument arrives, while the client's own token comes in as userToken.
        /// </summary>
        private void ReadValueHandler
            (OnlineResponseMessage response, Object userToken, Response<DpiParameterData> clientCallback)
        {
            DpiParameterDescriptor descriptor = ((DpiParameterDescriptor)response.UserToken);
            ResponseMessage<DpiParameterData> finalResponse
                = InterpretReadValue(response, descriptor, userToken);
            clientCallback(finalResponse);
        }

        /// <summary>
        /// The expected payload size is descriptor.GetDataSize(), so a reply whose length does not
        /// fit the descriptor fails in InterpretBaseDpi before any decoding.
        /// </summary>
        private ResponseMessage<DpiParameterData> InterpretReadValue(OnlineResponseMessage response, DpiParameterDescriptor descriptor, Object userToken)
        {
            int startIndex = 0;
            ResponseMessage<DpiParameterData> finalResponse
                = InterpretBaseDpi<DpiParameterData>(response, userToken, descriptor.GetDataSize(), ref startIndex);
            if (finalResponse.ResultInfo.IsSuccess)
            {
                // DpiParameterData.Create reads the value from startIndex according to the
                // descriptor.
                finalResponse.ResponseData =
                    DpiParameterData.Create(response.ResponseData, startIndex, descriptor);
            }
            return finalResponse;
        }


        /// <summary>
        /// Offline counterpart of InterpretReadValue for raw bytes. Fewer bytes than GetDataSize()
        /// gives RecvdDataNotInProperFormat, more gives PacketSizeIncorrect, and only an exact
        /// match is decoded from offset 0. With a 2-byte descriptor, a 4-byte array is rejected as
        /// too long.
        /// </summary>
        public static ResponseMessage<DpiParameterData> GetDataForValue(byte[] bytes, DpiParameterDescriptor descriptor)
        {
            byte bytesExpected = descriptor.GetDataSize();
            if (bytes.Length < bytesExpected)
            {
                ResponseMessage<DpiParameterData> response =
                    new ResponseMessage<DpiParameterData>(new DpiResultInfo(DpiParameterEvent.RecvdDataNotInProperFormat));
                response.ResultInfo.ErrorMessage.AppendLogInfo("Parameter Value has wrong data size.  Expecting: " + bytesExpected.ToString() + " bytes.  But got: " + bytes.ToByteString(20));
                return response;
            }
            else if (bytes.Length > bytesExpected)
            {
                ResponseMessage<DpiParameterData> response
                    = new ResponseMessage<DpiParameterData>(new DpiResultInfo(DpiParameterEvent.PacketSizeIncorrect));
                response.ResultInfo.ErrorMessage.AppendLogInfo("Parameter Value has wrong data size.  Expecting: " + bytesExpected.ToString() + " bytes.  But got: " + bytes.ToByteString(20));
                return response;
            }
            else
                return new ResponseMessage<DpiParameterData>(
                    DpiParameterData.Create(bytes, 0, descriptor), DateTime.UtcNow);
        }

        /// <summary>
        /// Attribute 9 of a specific parameter instance, the same attribute MessageWriteValue
        /// writes.
        /// </summary>
        public static DpiMessage MessageReadValue(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = instance;
            cipMessage.AttributeNumber = 9;
            cipMessage.Priority = priority;
            return cipMessage;
        }


        private DpiMessage MessageWriteValue(byte portNumber, bool virtualPort, ushort instance, DpiParameterData data, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x63;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = instance;
            cipMessage.AttributeNumber = 9;
            // The byte layout of the written value is decided by DpiParameterData, not by this
            // builder.
            cipMessage.ServiceData = data.GetBytesToWrite();
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Bulk link read through LinkReader; the result list follows the order of parsToRead.
        /// </summary>
        public ResponseMessage<List<ushort>> ReadLinks(byte portNumber, bool virtualPort, List<ushort> parsToRead, ProgressTask progressTask, MessagePriority priority)
        {
            LinkReader reader = new LinkReader();
            return reader.ReadLinks(this, portNumber, virtualPort, parsToRead, progressTask, priority);
        }

        /// <summary>
        /// Blocking single link read, decoded by the same InterpretReadLink as the asynchronous
        /// path.
        /// </summary>
        public ResponseMessage<UInt16> ReadLink(byte portNumber, bool virtualPort, UInt16 instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadLink(portNumber, virtualPort, instance, priority));
            return InterpretReadLink(response, null);
        }

        /// <summary>
        /// Asynchronous form; ReadLinkHandler decodes the reply and calls clientCallback with the
        /// user token.
        /// </summary>
        public void ReadLink(byte portNumber, bool virtualPort, UInt16 instance, Object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken, 
                null, 
                clientCallback, 
                ReadLinkHandler,
                MessageReadLink(portNumber, virtualPort, instance, priority));
        }
       

        /// <summary>
        /// Writes the link as three bytes from GetBytesForLink, and the UInt16 is echoed back by
        /// BasicWriteHandler.
        /// </summary>
        public void WriteLink(byte portNumber, bool virtualPort, UInt16 instance, UInt16 data, Object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage<UInt16>(userToken,
                data,
                clientCallback,
                BasicWriteHandler<UInt16>,
                MessageWriteLink(portNumber, virtualPort, instance, data, priority));
        }

        private void ReadLinkHandler(OnlineResponseMessage response, Object userToken, Response<UInt16> clientCallback)
        {
            clientCallback(InterpretReadLink(response, userToken));
        }

        /// <summary>
        /// A link reply must carry 3 bytes; only the first two are decoded, and the third is not
        /// read.
        /// </summary>
        private ResponseMessage<UInt16> InterpretReadLink(OnlineResponseMessage response, Object userToken)
        {
            int startIndex = 0;
            ResponseMessage<UInt16> finalResponse = InterpretBaseDpi<UInt16>(response, userToken, 3, ref startIndex);
            if (finalResponse.ResultInfo.IsSuccess)
            {
                finalResponse.ResponseData = BitConverter.ToUInt16(response.ResponseData, startIndex);
            }
            return finalResponse;
        }


        /// <summary>
        /// Raw-byte counterpart of InterpretReadLink: fewer than 3 bytes gives
        /// RecvdDataNotInProperFormat, more gives PacketSizeIncorrect, and exactly 3 yields the
        /// UInt16 from the first two bytes.
        /// </summary>
        public static ResponseMessage<UInt16> GetDataForLink(byte[] bytes)
        {
            if (bytes.Length < 3)
            {
                ResponseMessage<UInt16> response =
                    new ResponseMessage<UInt16>(new DpiResultInfo(DpiParameterEvent.RecvdDataNotInProperFormat));
                response.ResultInfo.ErrorMessage.AppendLogInfo("Didn't get 3 bytes for Parameter Link: " + bytes.ToByteString(22));
                return response;
            }
            else if (bytes.Length > 3)
            {
                ResponseMessage<UInt16> response
                    = new ResponseMessage<UInt16>(new DpiResultInfo(DpiParameterEvent.PacketSizeIncorrect));
                response.ResultInfo.ErrorMessage.AppendLogInfo("Didn't get 3 bytes for Parameter Link: " + bytes.ToByteString(22));
                return response;
            }
            else
                return new ResponseMessage<UInt16>(
                    BitConverter.ToUInt16(bytes, 0), DateTime.UtcNow);
        }

        /// <summary>
        /// Shifts write the low byte first whatever the host byte order, so 0x1234 becomes {0x34,
        /// 0x12, 0x00}; the third byte stays zero from array creation.
        /// </summary>
        public static byte[] GetBytesForLink(ushort link)
        {
            byte[] data = new byte[3];
            data[0] = (byte)(link);
            data[1] = (byte)(link >> 8);
            return data;
        }


        /// <summary>
        /// Public and static so LinkReader can build messages without going through an instance.
        /// Attribute 11 of a parameter instance, the same one MessageWriteLink writes.
        /// </summary>
        public static DpiMessage MessageReadLink(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x62;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = instance;
            cipMessage.AttributeNumber = 11;
            cipMessage.Priority = priority;
            return cipMessage;
        }

        private DpiMessage MessageWriteLink(byte portNumber, bool virtualPort, ushort instance, UInt16 data, MessagePriority priority)
        {
            DpiMessage cipMessage = new DpiMessage();
            cipMessage.ServiceType = (DpiService)0x63;
            cipMessage.Path = MessagePath(portNumber, virtualPort);
            cipMessage.ClassNumber = 0x03;
            cipMessage.InstanceNumber = instance;
            cipMessage.AttributeNumber = 11;
            cipMessage.ServiceData = GetBytesForLink(data);
            cipMessage.Priority = priority;
            return cipMessage;
        }


        /// <summary>
        /// Blocking read of attribute 0x11 for one instance, returning the current link and its
        /// default.
        /// </summary>
        public ResponseMessage<LinkDefault> ReadDpiLinkDefault(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadDpiLinkDefault(portNumber, virtualPort, instance));
            return InterpretReadDpiLinkDefault(response, null);
        }

        private void ReadDpiLinkDefaultHandler(OnlineResponseMessage response, Object userToken, Response<LinkDefault> clientCallback)
        {
            clientCallback(InterpretReadDpiLinkDefault(response, userToken));
        }

        /// <summary>
        /// The 6-byte reply holds two 3-byte link records: the value from bytes 0..1 and the
        /// default from bytes 3..4. Bytes 2 and 5 are not read, matching the 3-byte link format of
        /// GetBytesForLink.
        /// </summary>
        private ResponseMessage<LinkDefault> InterpretReadDpiLinkDefault(OnlineResponseMessage response, Object userToken)
        {
            int startIndex = 0;
            ResponseMessage<LinkDefault> finalResponse = InterpretBaseDpi<LinkDefault>(response, userToken, 6, ref startIndex);
            if (finalResponse.ResultInfo.IsSuccess)
            {
                finalResponse.ResponseData = new LinkDefault
                {
                    Value = BitConverter.ToUInt16(response.ResponseData, startIndex),
                    Default = BitConverter.ToUInt16(response.ResponseData, startIndex + 3)
                };
            }
            return finalResponse;
        }

        private DpiMessage MessageReadDpiLinkDefault(byte portNumber, bool virtualPort, ushort instance)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 0x03, InstanceNumber = instance, AttributeNumber = 0x11 };
        }


        /// <summary>
        /// Blocking High-priority read of attribute 0x12, returning a name and units taken from two
        /// length-prefixed strings.
        /// </summary>
        public ResponseMessage<InternationalParmText> ReadOfflineInternationalParmText(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadOfflineInternationalParmText(portNumber, virtualPort, instance, MessagePriority.High));
            return InterpretReadOfflineInternationalParmText(response, null);
        }

        private ResponseMessage<InternationalParmText> InterpretReadOfflineInternationalParmText(OnlineResponseMessage response, Object userToken)
        {
            int startIndex = 0;
            InternationalParmText intnlOfflineTxt = new InternationalParmText();
            // The expected size is -1 here, as it is in every interpreter in this class whose
            // reply ends in PullOutStringN strings of variable length.
            ResponseMessage<InternationalParmText> finalResponse = InterpretBaseDpi<InternationalParmText>(response, userToken, -1, ref startIndex);
            if (finalResponse.ResultInfo.IsSuccess)
            {
                byte[] rspBytes = response.ResponseData;
                // PullOutStringN moves startIndex past the string it read, so the units string is
                // taken from where the name ended.
                ResponseMessage<string> responseString = DpiCommTranslator.PullOutStringN(rspBytes, ref startIndex);
                if (!responseString.ResultInfo.IsSuccess)
                    finalResponse.ResultInfo = responseString.ResultInfo;

                // A failure from either string replaces the overall ResultInfo, and a units
                // failure overwrites a name failure, but whatever strings came back are still
                // attached.
                ResponseMessage<string> responseUnits = DpiCommTranslator.PullOutStringN(rspBytes, ref startIndex);
                if (!responseUnits.ResultInfo.IsSuccess)
                    finalResponse.ResultInfo = responseUnits.ResultInfo;

                intnlOfflineTxt.Name = responseString.ResponseData;
                intnlOfflineTxt.Units = responseUnits.ResponseData;
                finalResponse.ResponseData = intnlOfflineTxt;
            }

            return finalResponse;
        }

        /// <summary>
        /// Attribute 0x12 of the given instance, with the caller's priority.
        /// </summary>
        private DpiMessage MessageReadOfflineInternationalParmText(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = (DpiService)0x62,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x03,
                InstanceNumber = instance,
                AttributeNumber = 0x12
            };
            message.Priority = priority;
            return message;
        }


        // Messages for International DPI
        public BRIROTO.BasicObjects.ResponseMessage<List<DpiOnlineFull>> ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters, BRIROTO.BasicObjects.MessagePriority priority, BRIROTO.BasicObjects.ProgressTask progressTask)
        {
            // Bulk read through IntnlOnlineFullReader, one attribute-0x14 message per listed
            // instance, with results in list order.
            IntnlOnlineFullReader reader = new IntnlOnlineFullReader();
            return reader.ReadAllIntnlOnlineFull(this, portNumber, virtualPort, parameters, priority, progressTask);
        }

        /// <summary>
        /// Asynchronous single-parameter form; ReadIntnlOnlineReadFullHandler decodes the reply and
        /// forwards it to clientCallback.
        /// </summary>
        public void ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, Object userToken, MessagePriority priority, Response<DpiOnlineFull> clientCallback)
        {
            SendMessage<DpiOnlineFull>(userToken,
                null,
                clientCallback,
                ReadIntnlOnlineReadFullHandler,
                MessageReadIntnlOnlineReadFull(portNumber, virtualPort, instance, priority));
        }

        private void ReadIntnlOnlineReadFullHandler(OnlineResponseMessage response, Object userToken, Response<DpiOnlineFull> clientCallback)
        {
            clientCallback(InterpretReadIntnlOnlineReadFull(response, userToken));
        }


        /// <summary>
        /// Decodes the attribute-0x14 reply with no fixed size. Descriptor, value, minimum, maximum
        /// and default fill 0..19, next and previous 20..23, and multiplier, divisor, base and
        /// offset 24..31. The link plus 2 skipped bytes take 32..35, and the extended descriptor
        /// 36..39. Name and units then follow as length-prefixed strings from byte 40.
        /// </summary>
        private ResponseMessage<DpiOnlineFull> InterpretReadIntnlOnlineReadFull(OnlineResponseMessage response, Object userToken)
        {
            int startIndex = 0;
            DpiOnlineFull onlineFull = new DpiOnlineFull();
            ResponseMessage<DpiOnlineFull> finalResponse = InterpretBaseDpi<DpiOnlineFull>(response, userToken, -1, ref startIndex);
            if (finalResponse.ResultInfo.IsSuccess)
            {
                byte[] rspBytes = response.ResponseData;
                onlineFull.DpiDescriptor = (DpiParameterDescriptor)BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;
                onlineFull.ParameterValue = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.Minimum = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.Maximum = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.Default = BitConverter.ToUInt32(response.ResponseData, startIndex); startIndex += 4;
                onlineFull.NextParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.PreviousParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                // Unlike the standard online layout, no fixed 4-byte units field comes before the
                // scaling values.
                onlineFull.Multiplier = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.Divisor = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.Base = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.Offset = BitConverter.ToInt16(rspBytes, startIndex); startIndex += 2;
                onlineFull.DpiLink = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 4;                // Doesn't need this reserved item
                // The 32-bit word is cast straight to the extended-descriptor flags, so no extra
                // read of attribute 0x15 is needed for these parameters.
                onlineFull.DpiExtendedDescriptor = (DpiParameterExtendedDescriptor)BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;

                // The name is pulled first and the units second; both move startIndex forward, so
                // the order must match the reply.
                ResponseMessage<string> responseString = DpiCommTranslator.PullOutStringN(rspBytes, ref startIndex);
                if (!responseString.ResultInfo.IsSuccess)
                    finalResponse.ResultInfo = responseString.ResultInfo;

                ResponseMessage<string> responseUnits = DpiCommTranslator.PullOutStringN(rspBytes, ref startIndex);
                if (!responseUnits.ResultInfo.IsSuccess)
                    finalResponse.ResultInfo = responseUnits.ResultInfo;

                onlineFull.ParameterName = responseString.ResponseData;
                onlineFull.Units = responseUnits.ResponseData;
                finalResponse.ResponseData = onlineFull;
            }
            return finalResponse;
        }

        /// <summary>
        /// Attribute 0x14 with the caller's priority.
        /// </summary>
        private DpiMessage MessageReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = (DpiService)0x62,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x03,
                InstanceNumber = instance,
                AttributeNumber = 0x14
            };
            message.Priority = priority;
            return message;

        }


        /// <summary>
        /// Blocking read of the 32-bit extended descriptor (attribute 0x15) for one instance.
        /// </summary>
        public ResponseMessage<DpiParameterExtendedDescriptor> ReadDpiExtendedDescriptor(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadDpiExtendedDescriptor(portNumber, virtualPort, instance, priority));
            return InterpretReadDpiExtendedDescriptor(response, null);
        }


        /// <summary>
        /// Reuses InterpretUInt32Read and only re-types the value; the user token, result and
        /// receive time stamp are copied unchanged into the new response.
        /// </summary>
        private ResponseMessage<DpiParameterExtendedDescriptor> InterpretReadDpiExtendedDescriptor(OnlineResponseMessage response, Object userToken)
        {
            ResponseMessage<uint> read = InterpretUInt32Read(response, userToken);
            return new ResponseMessage<DpiParameterExtendedDescriptor>(read.UserToken, read.ResultInfo, (DpiParameterExtendedDescriptor)read.ResponseData, read.ReceiveTimeStamp);
        }

        /// <summary>
        /// No Priority is assigned in this builder, so the message keeps DpiMessage's default
        /// whatever the caller passes.
        /// </summary>
        private DpiMessage MessageReadDpiExtendedDescriptor(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 0x03, InstanceNumber = instance, AttributeNumber = 0x15 };
        }


        /// <summary>
        /// Reads the extended descriptor of each instance in a list. Because listIndex equals the
        /// send index, result i belongs to m_parameters[i]; OfflineFullReader relies on this when
        /// matching results back.
        /// </summary>
        private class ExtendedDescReader : MultiMessage<DpiParameterExtendedDescriptor>
        {
            private List<ushort> m_parameters;
            private DpiParameterDpiTranslator m_owner;
            /// <summary>
            /// The owner and list are stored before ReadData so that InterpretResponse and
            /// UpdateProgress, called during ReadData, can use them.
            /// </summary>
            public ResponseMessage<List<DpiParameterExtendedDescriptor>> ReadAllExtDesc(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, List<ushort> parameters, ProgressTask progressTask)
            {
                m_parameters = parameters;
                m_owner = owner;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                foreach (ushort instance in parameters)
                {
                    messages.Add(owner.MessageReadDpiExtendedDescriptor(portNumber, virtualPort, instance, MessagePriority.High));
                }
                return ReadData((CommConnection)owner.Connection, messages, progressTask);
            }

            protected override ResponseMessage<DpiParameterExtendedDescriptor> InterpretResponse(BRIROTO.BasicObjects.OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                listIndex = messageSentIndex;
                return m_owner.InterpretReadDpiExtendedDescriptor(response, null);
            }

            /// <summary>
            /// Shows the parameter about to be read next; once every message has been received, the
            /// text is left empty instead of indexing past the list.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                String message = String.Empty;
                if (messagesReceived < m_parameters.Count)
                {
                    message = String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.SettingUpExtDesc, m_parameters[messagesReceived]);
                }
                progressTask.UpdateCompletion(percentDone, message);
            }
        }

        /// <summary>
        /// Reads the offline record of instances 1..N in one batch, then a second batch for the
        /// instances whose descriptor has the ExtendedDescriptor bit. Progress is split into two
        /// subtasks weighted 10 and 2. The list built by InterpretResponse during the first batch
        /// drives the second one.
        /// </summary>
        private class OfflineFullReader : MultiMessage<DpiOfflineFull>
        {
            private int m_numberOfParameters;
            private byte m_portNumber;
            private bool m_isVirtual;
            private DpiParameterDpiTranslator m_owner;
            private ProgressTask m_progressTask;

            /// <summary>
            /// Filled by InterpretResponse while ReadData runs, so it is only complete after that
            /// call returns.
            /// </summary>
            private List<ushort> m_extDescParams = new List<ushort>();

            public ResponseMessage<List<DpiOfflineFull>> ReadAllOfflineFull(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, ushort numberOfParameters, ProgressTask progressTask)
            {
                progressTask.UpdateCompletion(null);
                // Weights 10 and 2 give the main upload most of the progress bar; subTasks[0] is
                // also kept in m_progressTask.
                IList<ProgressTask> subTasks = progressTask.CreateSubTasks(new uint[]{10, 2});
                m_progressTask = subTasks[0];
                m_portNumber = portNumber;
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_numberOfParameters = numberOfParameters;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                UpdateProgress(subTasks[0], 0.0,0);
                // Instances are numbered from 1, so message index k always asks for instance k+1;
                // InterpretResponse and the write-back below depend on that offset.
                for (int instance = 1; instance <= numberOfParameters; instance++)
                {
                    messages.Add(owner.MessageReadOfflineReadFull(portNumber, virtualPort, (ushort)instance));
                }
                ResponseMessage<List<DpiOfflineFull>> response = ReadData((CommConnection)owner.Connection, messages, subTasks[0]);
                // The extended descriptors are fetched only when the main batch succeeded and at
                // least one parameter flagged them; otherwise the second subtask is simply marked
                // done.
                if (m_extDescParams.Count > 0 && response.ResultInfo.IsSuccess)
                {
                    ExtendedDescReader extReader = new ExtendedDescReader();
                    ResponseMessage<List<DpiParameterExtendedDescriptor>> extDescResponse = extReader.ReadAllExtDesc(owner, portNumber, virtualPort, m_extDescParams, subTasks[1]);
                    // A failed extended read replaces the main result's ResultInfo, and the list
                    // is returned without extended descriptors filled in.
                    if (!extDescResponse.ResultInfo.IsSuccess)
                    {
                        response.ResultInfo = extDescResponse.ResultInfo;
                        return response;
                    }
                    // Keyed by instance number. extDescResponse.ResponseData[i] belongs to
                    // m_extDescParams[i] because ExtendedDescReader keeps results in send order.
                    Dictionary<ushort, DpiParameterExtendedDescriptor> dictExtDesc = new Dictionary<ushort, DpiParameterExtendedDescriptor>();
                    for (int i = 0; i < m_extDescParams.Count; i++)
                    {
                        dictExtDesc[m_extDescParams[i]] = extDescResponse.ResponseData[i];
                    }
                    for (int i = 0; i < m_extDescParams.Count; i++)
                    {
                        // Instance n sits at list position n-1; for example, instance 5 with the
                        // flag set updates ResponseData[4].
                        response.ResponseData[m_extDescParams[i]-1].DpiExtendedDescriptor = dictExtDesc[m_extDescParams[i]];
                    }
                }
                else
                {
                    // Completes the second subtask so overall progress can reach 100% even though
                    // no extended reads were sent.
                    subTasks[1].UpdateCompletion(1.0, null);
                }

                return response;
            }


            /// <summary>
            /// Decodes the reply through the owner. When the descriptor has the ExtendedDescriptor
            /// flag, the instance number (send index + 1) is recorded for the second batch; failed
            /// replies are never recorded.
            /// </summary>
            protected override ResponseMessage<DpiOfflineFull> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                listIndex = messageSentIndex;
                ResponseMessage<DpiOfflineFull> offlineFullResponse = m_owner.InterpretReadOfflineReadFull(response, null);

                if (offlineFullResponse.ResultInfo.IsSuccess && EnumHelper.IsBitSetUInt32(offlineFullResponse.ResponseData.DpiDescriptor, DpiParameterDescriptor.ExtendedDescriptor))
                {
                    m_extDescParams.Add((ushort)(messageSentIndex + 1));
                }
                return offlineFullResponse;
            }

            /// <summary>
            /// messagesReceived + 1 is the instance of the next reply, since instances start at 1;
            /// host and local ports use different resource texts.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                progressTask.UpdateCompletion(percentDone, String.Format(m_isVirtual ? BRIROTO.StdDrive.DPI.Properties.Resources.SettingUpHostParameter : BRIROTO.StdDrive.DPI.Properties.Resources.SettingUpParameter, (messagesReceived + 1)));
            }
        }

        /// <summary>
        /// Reads the attribute-7 online record for each instance in m_parameters and keeps the
        /// results in send order.
        /// </summary>
        private class OnlineFullReader : MultiMessage<DpiOnlineFull>
        {
            private byte m_portNumber;
            private bool m_isVirtual;
            private DpiParameterDpiTranslator m_owner;
            private List<ushort> m_parameters;

            public ResponseMessage<List<DpiOnlineFull>> ReadAllOnlineFull(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, List<ushort> parameters, MessagePriority priority, ProgressTask progressTask)
            {
                m_portNumber = portNumber;
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_parameters = parameters;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                // Called once before sending so the progress text shows the first parameter right
                // away.
                UpdateProgress(progressTask, 0.0, 0);
                foreach (ushort instance in parameters)
                {
                    messages.Add(owner.MessageReadOnlineReadFull(portNumber, virtualPort, instance, priority));
                }
                return ReadData((CommConnection)owner.Connection, messages, progressTask);
            }

            protected override ResponseMessage<DpiOnlineFull> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                listIndex = messageSentIndex;
                ResponseMessage<DpiOnlineFull> onlineFullResponse = m_owner.InterpretReadOnlineReadFull(response, null);
                return onlineFullResponse;
            }

            /// <summary>
            /// Once every message has been received there is no next parameter to name, so the text
            /// is cleared and m_parameters is never indexed past its end.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                if (messagesReceived >= m_parameters.Count)
                {
                    progressTask.UpdateCompletion(percentDone, String.Empty);
                    return;
                }

                progressTask.UpdateCompletion(percentDone, String.Format(m_isVirtual ? BRIROTO.StdDrive.DPI.Properties.Resources.UploadingHostParameter : BRIROTO.StdDrive.DPI.Properties.Resources.UploadingParameter, m_parameters[messagesReceived]));
            }
        }


        /// <summary>
        /// Batch link reader over a caller-supplied instance list; results keep the list order
        /// because listIndex equals the send index.
        /// </summary>
        private class LinkReader : MultiMessage<UInt16>
        {
            private List<ushort> m_parameters;
            private byte m_portNumber;
            private bool m_isVirtual;
            private DpiParameterDpiTranslator m_owner;
            private List<ushort> m_extDescParams = new List<ushort>();

            public ResponseMessage<List<ushort>> ReadLinks(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, List<ushort> parameters, ProgressTask progressTask, MessagePriority priority)
            {
                // progressTask is reset first and forced to 1.0 after ReadData, whatever the
                // result.
                progressTask.UpdateCompletion(null);
                m_portNumber = portNumber;
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_parameters = parameters;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                UpdateProgress(progressTask, 0.0, 0);
                foreach (ushort instance in parameters)
                {
                    // Uses the static MessageReadLink, so each reply must be the 3-byte link that
                    // InterpretReadLink expects.
                    messages.Add(DpiParameterDpiTranslator.MessageReadLink(portNumber, virtualPort, instance, priority));
                }
                ResponseMessage<List<ushort>> response = ReadData((CommConnection)owner.Connection, messages, progressTask);
                progressTask.UpdateCompletion(1.0, null);
                return response;
            }

            protected override ResponseMessage<ushort> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                listIndex = messageSentIndex;
                ResponseMessage<ushort> linkResponse = m_owner.InterpretReadLink(response, null);
                return linkResponse;
            }

            /// <summary>
            /// Shows the next parameter number while replies are outstanding; the text is empty
            /// once all have arrived.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                String message = String.Empty;
                if (messagesReceived < m_parameters.Count)
                {
                    message = String.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UploadingParameter, m_parameters[messagesReceived]);
                }
                progressTask.UpdateCompletion(percentDone, message);
            }
        }

        /// <summary>
        /// International variant of OnlineFullReader: same bookkeeping and progress text, but each
        /// message asks for attribute 0x14 and replies are decoded with the string-based layout.
        /// </summary>
        private class IntnlOnlineFullReader : MultiMessage<DpiOnlineFull>
        {
            private byte m_portNumber;
            private bool m_isVirtual;
            private DpiParameterDpiTranslator m_owner;
            private List<ushort> m_parameters;

            public ResponseMessage<List<DpiOnlineFull>> ReadAllIntnlOnlineFull(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, List<ushort> parameters, MessagePriority priority, ProgressTask progressTask)
            {
                m_portNumber = portNumber;
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_parameters = parameters;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                UpdateProgress(progressTask, 0.0, 0);
                foreach (ushort instance in parameters)
                {
                    messages.Add(owner.MessageReadIntnlOnlineReadFull(portNumber, virtualPort, instance, priority));
                }
                return ReadData((CommConnection)owner.Connection, messages, progressTask);
            }

            protected override ResponseMessage<DpiOnlineFull> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                listIndex = messageSentIndex;
                ResponseMessage<DpiOnlineFull> onlineFullResponse = m_owner.InterpretReadIntnlOnlineReadFull(response, null);
                return onlineFullResponse;
            }

            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                if (messagesReceived >= m_parameters.Count)
                {
                    progressTask.UpdateCompletion(percentDone, String.Empty);
                    return;
                }

                progressTask.UpdateCompletion(percentDone, String.Format(m_isVirtual ? BRIROTO.StdDrive.DPI.Properties.Resources.UploadingHostParameter : BRIROTO.StdDrive.DPI.Properties.Resources.UploadingParameter, m_parameters[messagesReceived]));
            }
        }


        /// <summary>
        /// Bulk offline read for international parameters through IntnlOfflineFullReader. The
        /// extended descriptor comes inside each reply, so no second batch is needed.
        /// </summary>
        public ResponseMessage<List<DpiOfflineFull>> ReadAllIntnlOfflineReadFull(byte portNumber, bool virtualPort, UInt16 numberOfParameter, ProgressTask progressTask)
        {
            IntnlOfflineFullReader reader = new IntnlOfflineFullReader();
            return reader.ReadAllOfflineFull(this, portNumber, virtualPort, numberOfParameter, progressTask);
        }

        /// <summary>
        /// Reads attribute 0x16 of instances 1..N and decodes each reply inside InterpretResponse
        /// rather than through an owner method.
        /// </summary>
        private class IntnlOfflineFullReader : MultiMessage<DpiOfflineFull>
        {
            private int m_numberOfParameters;
            private bool m_isVirtual;
            private DpiParameterDpiTranslator m_owner;

            public ResponseMessage<List<DpiOfflineFull>> ReadAllOfflineFull(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, ushort numberOfParameters, ProgressTask progressTask)
            {
                m_isVirtual = virtualPort;
                m_owner = owner;
                m_numberOfParameters = numberOfParameters;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                UpdateProgress(progressTask, 0.0, 0);
                // Instances start at 1, the same numbering UpdateProgress uses when it shows
                // messagesReceived + 1.
                for (int i = 1; i <= numberOfParameters; i++)
                {
                    messages.Add(owner.MessageReadIntnlOfflineReadFull(portNumber, virtualPort, (ushort)i));
                }
                return ReadData((CommConnection)owner.Connection, messages, progressTask);
            }

            /// <summary>
            /// Decodes a variable-length reply. Descriptor, minimum, maximum and default fill
            /// 0..15, seven UInt16 parameter numbers 16..29, formula byte 30 with 31 skipped, and
            /// help instance 32..33 with 34..35 skipped. Value, multiplier, divisor, base and
            /// offset fill 36..47, and the extended descriptor 48..51. Name and units then follow
            /// as length-prefixed strings.
            /// </summary>
            protected override ResponseMessage<DpiOfflineFull> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                listIndex = messageSentIndex;
                int startIndex = 0;
                DpiOfflineFull offlineFull = new DpiOfflineFull();
                // The owner's InterpretBaseDpi is called with -1, as for the other string-bearing
                // replies, and sets startIndex to the payload start.
                ResponseMessage<DpiOfflineFull> finalResponse = m_owner.InterpretBaseDpi<DpiOfflineFull>(response, null, -1, ref startIndex);
                if (finalResponse.ResultInfo.IsSuccess)
                {
                    byte[] rspBytes = response.ResponseData;

                    if (rspBytes.Length < 57)
                    {
                        finalResponse.ResultInfo = new ResultInfo(new ResultInfoErrorText(String.Empty, BRIROTO.StdDrive.DPI.Properties.Resources.NotEnoughData));
                    }

                    offlineFull.DpiDescriptor = (DpiParameterDescriptor)BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;
                    offlineFull.Minimum = BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;
                    offlineFull.Maximum = BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;
                    offlineFull.Default = BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;
                    offlineFull.OnlineMinParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.OnlineMaxParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.OnlineDefaultParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.MultiplierParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.DivisorParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.BaseParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.OffsetParameter = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    // The second increment skips the byte after the formula number, so the help
                    // instance starts on the next 2-byte boundary.
                    offlineFull.FormulaNumber = rspBytes[startIndex]; startIndex++; startIndex++;
                    offlineFull.HelpInstance = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2; startIndex += 2; //Doesn't need this item
                    offlineFull.ParameterValue = BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;
                    offlineFull.Multiplier = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.Divisor = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.Base = BitConverter.ToUInt16(rspBytes, startIndex); startIndex += 2;
                    offlineFull.Offset = BitConverter.ToInt16(rspBytes, startIndex); startIndex += 2;
                    // Read from the reply itself, unlike the standard offline path, which needs a
                    // separate attribute-0x15 batch.
                    offlineFull.DpiExtendedDescriptor = (DpiParameterExtendedDescriptor)BitConverter.ToUInt32(rspBytes, startIndex); startIndex += 4;

                    // A string failure replaces the result but the record is still attached; the
                    // units string overwrites an earlier name failure.
                    ResponseMessage<string> responseString = DpiCommTranslator.PullOutStringN(rspBytes, ref startIndex);
                    if (!responseString.ResultInfo.IsSuccess)
                        finalResponse.ResultInfo = responseString.ResultInfo;

                    ResponseMessage<string> responseUnits = DpiCommTranslator.PullOutStringN(rspBytes, ref startIndex);
                    if (!responseUnits.ResultInfo.IsSuccess)
                        finalResponse.ResultInfo = responseUnits.ResultInfo;

                    offlineFull.ParameterName = responseString.ResponseData;
                    offlineFull.Units = responseUnits.ResponseData;
                    finalResponse.ResponseData = offlineFull;
                }
                return finalResponse;
            }

            /// <summary>
            /// Shows the next instance number, using the same resource texts as OfflineFullReader.
            /// </summary>
            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                progressTask.UpdateCompletion(percentDone, String.Format(m_isVirtual ? BRIROTO.StdDrive.DPI.Properties.Resources.SettingUpHostParameter : BRIROTO.StdDrive.DPI.Properties.Resources.SettingUpParameter, (messagesReceived + 1)));
            }
        }

        /// <summary>
        /// Attribute 0x16 of the given instance; no priority is set here.
        /// </summary>
        private DpiMessage MessageReadIntnlOfflineReadFull(byte portNumber, bool virtualPort, ushort instance)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 0x03, InstanceNumber = instance, AttributeNumber = 0x16 };
        }


        /// <summary>
        /// Blocking read of a 32-bit mask (attribute 0x17) for one instance.
        /// </summary>
        public ResponseMessage<uint> ReadBitEnumMask(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadBitEnumMask(portNumber, virtualPort, instance));
            return InterpretReadBitEnumMask(response, null);
        }


        private ResponseMessage<uint> InterpretReadBitEnumMask(OnlineResponseMessage response, Object userToken)
        {
            int startIndex = 0;
            // The payload must be exactly the 4 bytes of the mask before BitConverter reads it.
            ResponseMessage<uint> finalResponse = InterpretBaseDpi<uint>(response, userToken, 4, ref startIndex);
            if (finalResponse.ResultInfo.IsSuccess)
            {
                finalResponse.ResponseData = BitConverter.ToUInt32(response.ResponseData, startIndex);
            }
            return finalResponse;
        }


        private DpiMessage MessageReadBitEnumMask(byte portNumber, bool virtualPort, ushort instance)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 0x03, InstanceNumber = instance, AttributeNumber = 0x17 };
        }


        /// <summary>
        /// Blocking High-priority read of attribute 0x18, decoded as a length-prefixed string.
        /// </summary>
        public ResponseMessage<string> ReadZeroText(byte portNumber, bool virtualPort, ushort instance)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadZeroText(portNumber, virtualPort, instance, MessagePriority.High));
            return InterpretStringNRead(response, null); // no user token
        }

        private DpiMessage MessageReadZeroText(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage()
            {
                ServiceType = (DpiService)0x62,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = 0x03,
                InstanceNumber = instance,
                AttributeNumber = 0x18
            };
            message.Priority = priority;
            return message;
        }


        /// <summary>
        /// Reads the text of each enumeration value from minimumValue to maximumValue inclusive;
        /// each pair holds the value and its text.
        /// </summary>
        public ResponseMessage<List<KeyValuePair<byte, string>>> ReadEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            EnumTextReader reader = new EnumTextReader();
            return reader.ReadEnumText(this, portNumber, virtualPort, parameter, minimumValue, maximumValue, progressTask);
        }


        /// <summary>
        /// Sends one class-0x05 read per enumeration value, using the value itself as the attribute
        /// number. Each reply is placed by that attribute number rather than by send order.
        /// </summary>
        private class EnumTextReader : MultiMessage<KeyValuePair<byte, string>>
        {
            private int m_minValue;
            private DpiParameterDpiTranslator m_owner;

            public ResponseMessage<List<KeyValuePair<byte, string>>> ReadEnumText(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
            {
                m_owner = owner;
                m_minValue = minimumValue;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                // The counter is an int, so a maximumValue of 255 still ends the loop; a byte
                // counter would wrap to 0 and never stop.
                for (int i = minimumValue; i <= maximumValue; i++)
                {
                    messages.Add(owner.MessageReadEnumText(portNumber, virtualPort, parameter, (byte)i));
                }
                return ReadData((CommConnection)owner.Connection, messages, progressTask);
            }

            protected override ResponseMessage<KeyValuePair<byte, string>> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                int startIndex = 0;
                // The enumeration value is recovered from the request that produced this reply, so
                // placement does not depend on reply order.
                byte index = ((DpiMessage)(response.OriginalMessage)).AttributeNumber;
                // Example: minimum 2 and maximum 5 send attributes 2..5, and the reply for
                // attribute 4 goes to list position 2.
                listIndex = index - m_minValue;
                // Each enumeration text reply must be exactly 12 bytes.
                ResultInfo result = m_owner.InterpretBaseDpi<int>(response, null, 12, ref startIndex).ResultInfo;
                if (!result.IsSuccess)
                {
                    return new ResponseMessage<KeyValuePair<byte, string>>(result);
                }
                // The 12 bytes are decoded with the WestEurope encoding, padding included;
                // DateTime.MinValue is used as the per-item time stamp.
                return new ResponseMessage<KeyValuePair<byte, string>>(new KeyValuePair<byte, string>(index, OtherEncoding.WestEurope.GetString(response.ResponseData, startIndex, 12)), DateTime.MinValue);
            }

            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                //No need to update
            }
        }

        /// <summary>
        /// Class 0x05 rather than 0x03; the parameter goes in the instance and the enumeration
        /// value in the attribute.
        /// </summary>
        private DpiMessage MessageReadEnumText(byte portNumber, bool virtualPort, ushort parameter, byte enumToGet)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 0x05, InstanceNumber = parameter, AttributeNumber = enumToGet };
        }


        /// <summary>
        /// International form: same range walk, but through class 41 with length-prefixed strings
        /// instead of fixed 12-byte text.
        /// </summary>
        public ResponseMessage<List<KeyValuePair<byte, string>>> ReadIntnlEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            IntnlEnumTextReader reader = new IntnlEnumTextReader();
            return reader.ReadEnumText(this, portNumber, virtualPort, parameter, minimumValue, maximumValue, progressTask);
        }

        /// <summary>
        /// Same placement rule as EnumTextReader: listIndex comes from the attribute number of the
        /// original request minus the minimum value.
        /// </summary>
        private class IntnlEnumTextReader : MultiMessage<KeyValuePair<byte, string>>
        {
            private int m_minValue;
            private DpiParameterDpiTranslator m_owner;

            public ResponseMessage<List<KeyValuePair<byte, string>>> ReadEnumText(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
            {
                m_owner = owner;
                m_minValue = minimumValue;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                for (int i = minimumValue; i <= maximumValue; i++)
                {
                    messages.Add(owner.MessageReadIntnlEnumText(portNumber, virtualPort, parameter, (byte)i));
                }
                return ReadData((CommConnection)owner.Connection, messages, progressTask);
            }

            protected override ResponseMessage<KeyValuePair<byte, string>> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                byte index = ((DpiMessage)(response.OriginalMessage)).AttributeNumber;
                listIndex = index - m_minValue;
                // InterpretStringNRead does the size check and string extraction, so replies may
                // have any length.
                ResponseMessage<String> read = m_owner.InterpretStringNRead(response, null);
                if (!read.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<KeyValuePair<byte, string>>(read.ResultInfo);
                }
                return new ResponseMessage<KeyValuePair<byte, string>>(new KeyValuePair<byte, string>(index, read.ResponseData), DateTime.MinValue);
            }

            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                //No need to update
            }
        }

        /// <summary>
        /// Class 41 with the parameter as instance and the enumeration value as attribute.
        /// </summary>
        private DpiMessage MessageReadIntnlEnumText(byte portNumber, bool virtualPort, ushort parameter, byte enumToGet)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 41, InstanceNumber = parameter, AttributeNumber = enumToGet };
        }


        /// <summary>
        /// Reads the number of parameters in an indirect list from attribute 1, then the entries in
        /// chunks of 48 from attributes 2, 3 and so on, and joins the chunks in order. For 100
        /// entries, chunks of 48, 48 and 4 come from attributes 2, 3 and 4.
        /// </summary>
        public ResponseMessage<List<UInt16>> ReadIndirectList(byte portNumber, bool virtualPort, ushort instance, ProgressTask progressTask)
        {
            // The builder leaves AttributeNumber unset; it is set for each request before sending.
            DpiMessage dpiMessage = MessageReadIndirectList(portNumber, virtualPort, instance);

            // Cancellation is checked only once, before the count is read; after that, stopping is
            // left to the reader.
            if (progressTask.Cancel)
            {
                return new ResponseMessage<List<ushort>>(ResultInfo.GetCanceledResult());
            }
            //Get first attribute "number of parameters in this list"
            dpiMessage.AttributeNumber = 1;
            OnlineResponseMessage response = SendSynchronous(dpiMessage);
            ResponseMessage<UInt16> numberParsWResponse = InterpretUInt16Read(response, null);
            if (!numberParsWResponse.ResultInfo.IsSuccess)
            {
                // A failed count read is wrapped unchanged into the list response.
                return new ResponseMessage<List<ushort>>(numberParsWResponse);
            }
            // At most 240 entries means at most five chunk messages (attributes 2..6).
            if (numberParsWResponse.ResponseData > 240)
            {
                //Firmware limit is 240 parameters, not 255
                return new ResponseMessage<List<ushort>>(new ResultInfo(new ResultInfoErrorText(String.Empty, BRIROTO.StdDrive.DPI.Properties.Resources.TooManyIndirectPars)));
            }

            IndirectListReader indirectReader = new IndirectListReader();
            ResponseMessage<List<UInt16[]>> tempResponse = indirectReader.ReadIndirectList(this, portNumber, virtualPort, instance, numberParsWResponse.ResponseData, progressTask);
            if (!tempResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<UInt16>>(tempResponse.ResultInfo);
            }
            // The count sets only the list's capacity; the list itself starts empty.
            List<UInt16> listData = new List<UInt16>(numberParsWResponse.ResponseData);
            // ReadData returns the chunks in send order, so appending them one after another keeps
            // the entries in list order.
            foreach (UInt16[] arrayData in tempResponse.ResponseData)
            {
                listData.AddRange(arrayData);
            }
            return new ResponseMessage<List<ushort>>(listData, DateTime.UtcNow);
        }

        /// <summary>
        /// Reads one chunk per message. Each chunk's size comes from its send index and the total
        /// count stored in m_numParameters.
        /// </summary>
        private class IndirectListReader : MultiMessage<UInt16[]>
        {
            private DpiParameterDpiTranslator m_owner;
            private UInt16 m_numParameters;

            public ResponseMessage<List<UInt16[]>> ReadIndirectList(DpiParameterDpiTranslator owner, byte portNumber, bool virtualPort, ushort instance, UInt16 numParameters, ProgressTask progressTask)
            {
                m_owner = owner;
                m_numParameters = numParameters;
                List<OnlineMessage> messages = new List<OnlineMessage>();
                DpiMessage dpiMessage;
                // Must stay equal to parsPerRsp in InterpretResponse; otherwise the expected reply
                // sizes would not match the chunks requested.
                const int parsPerMsg = 48;
                byte attributeCount = 2;

                // A zero count sends no messages at all.
                for (int i = 0; i < numParameters; i += parsPerMsg)
                {
                    dpiMessage = owner.MessageReadIndirectList(portNumber, virtualPort, instance);
                    dpiMessage.AttributeNumber = attributeCount;
                    attributeCount++;
                    messages.Add(dpiMessage);
                    //Parameters are added (its Data is copied raw, not broken down to individual ushorts) to the responses in InterpretResponse below
                }
                return ReadData((CommConnection)owner.Connection, messages, progressTask);
            }

            protected override ResponseMessage<UInt16[]> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                int startIndex = 0;
                listIndex = messageSentIndex;

                const int parsPerRsp = 48;
                // For 100 entries, index 0 and 1 give 48 and index 2 gives 100 - 96 = 4, so the
                // expected reply is 8 bytes.
                int count = Math.Min(m_numParameters - (listIndex * parsPerRsp), parsPerRsp);

                ResultInfo result = m_owner.InterpretBaseDpi<int>(response, null, count * 2, ref startIndex).ResultInfo;
                if (!result.IsSuccess)
                {
                    return new ResponseMessage<ushort[]>(result);
                }

                UInt16[] arrayData = new UInt16[count];
                // BlockCopy copies the chunk as raw bytes into the UInt16 array, using the host's
                // byte order.
                Buffer.BlockCopy(response.ResponseData, startIndex, arrayData, 0, count * 2);
                return new ResponseMessage<ushort[]>(arrayData, DateTime.MinValue);
            }

            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                //No updates needed
            }
        }

        /// <summary>
        /// Class 45 with the list as instance; the attribute number is assigned by the caller.
        /// </summary>
        private DpiMessage MessageReadIndirectList(byte portNumber, bool virtualPort, ushort instance)
        {
            return new DpiMessage() { ServiceType = (DpiService)0x62, Path = MessagePath(portNumber, virtualPort), ClassNumber = 45, InstanceNumber = instance };
        }

        #endregion

     
    }
}
