/*
 * Reads identity data and port maps from a DPI drive node and exchanges command, reference, status
 * and feedback words with it, turning each raw response into a typed ResponseMessage. The
 * identity, port and support-bit reads are synchronous: each builds a DPI, CIP or PCCC message,
 * sends it with SendSynchronous on the inherited Connection, checks the result with
 * InterpretBaseDpi or a length test, then decodes fixed byte offsets. The N41 and N45
 * command/reference exchanges are asynchronous: a public method hands SendMessage a message
 * builder, a token and a handler, and the handler passes the decoded result to the client
 * callback. The object given as SendMessage's second argument is read back from response.UserToken
 * by the matching interpreter, so the two types must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.PCCC;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.Utilities;
using ElnoVan;
using BRIROTO.StdDrive.DPI.PeripheralPorts;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Node translator that adds identity, port and N-file command/reference operations to
    /// DpiCommTranslator; it keeps no fields of its own, so every call works through the inherited
    /// connection and send methods.
    /// </summary>
    public class DpiNodeDpiTranslator : DpiCommTranslator
                                        , IDpiNodeTranslator
    {
        #region DataModel.Translator overrides

        // IMPORTANT: if the translator has a constructor with parameters the CloneWithoutData() method should be added to the DpiTranslator class to let it work correctly

        protected override DataModel.Translator CloneWithoutData()
        {
            // Clones through the parameterless constructor, so nothing from this instance is
            // copied into the new translator.
            return new DpiNodeDpiTranslator();
        }

        #endregion

        /// <summary>True when the translator has a connection and it is connected.</summary>
        private bool IsConnected
        {
            get { return Connection != null && Connection.IsConnected; }
        }

        /// <summary>
        /// send a MessageProductType command and handle the response message
        /// </summary>
        public ResponseMessage<UInt16> GetProductType()
        {
            // Builds a CIP Get Attribute Single request whose path comes from
            // CipMessage.CreateIoi(1, 1, 2, true); the reply is expected to hold a single 16-bit
            // value.
            var message = new CipMessage
                { IOI = CipMessage.CreateIoi (1, 1, 2, true)
                , ServiceNumber = UcmmProtocol.Cip.CipEnums.GetAttributeSingle
                };
            var response = SendSynchronous (message);

            // A transport or device failure is passed on unchanged, with no data.
            if (!response.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<UInt16> (response.ResultInfo);
            }
            // Only a reply of exactly 2 bytes is accepted; a shorter or longer one is reported as
            // NotEnoughData rather than decoded.
            if (response.ResponseData.Length != 2)
            {
                return new ResponseMessage<UInt16> (new ResultInfo (new ResultInfoErrorText (Resources.NotEnoughData, String.Empty)));
            }
            // BitConverter reads in host byte order, so on a little-endian host the bytes 0x34
            // 0x12 give 0x1234; the receive timestamp of the reply is kept.
            return new ResponseMessage<UInt16> (BitConverter.ToUInt16 (response.ResponseData, 0),
                response.ReceiveTimeStamp);
        }

        /// <summary>
        /// send a MessageBrandCode command and handle the response message
        /// </summary>
        public ResponseMessage<RaStdDrvBrandCode> ReadBrand(byte port, bool virtualPort)
        {
            // Sends a single synchronous read of the brand attribute to the given port.
            var response = SendSynchronous (MessageBrandCode (port, virtualPort));
            int dataPosition = 0;
            // InterpretBaseDpi is called with 1 as the expected data size; only its ResultInfo is
            // used, and on return dataPosition holds the offset where the payload is read. The
            // Int32 type argument plays no part here.
            var info = InterpretBaseDpi<Int32> (response, null, 1, ref dataPosition).ResultInfo;

            if (!info.IsSuccess)
            {
                // The returned error combines the CantGetBrandCode text with the error message of
                // response.ResultInfo.
                var errorMessage = new ResultInfoErrorText (null, Resources.CantGetBrandCode, response.ResultInfo.ErrorMessage);
                return new ResponseMessage<RaStdDrvBrandCode> (new ResultInfo (response.ResultInfo, errorMessage));
            }

            RaStdDrvBrandCode data;

            // The brand code is read as 16 bits when at least two bytes remain from dataPosition,
            // else as one byte. With a 6-byte reply, dataPosition 4 gives 5 < 6 and a two-byte
            // read; dataPosition 5 gives 6 < 6, false, and a one-byte read.
            if (dataPosition + 1 < response.ResponseData.Length)
            {
                data = (RaStdDrvBrandCode)BitConverter.ToUInt16 (response.ResponseData, dataPosition);
            }
            else
            {
                data = (RaStdDrvBrandCode)response.ResponseData[dataPosition];
            }

            // The timestamp is the local UTC clock at decode time, not the reply's receive time.
            return new ResponseMessage<RaStdDrvBrandCode> (data, DateTime.UtcNow);
        }

        /// <summary>
        /// send a MessageBrandCode command and handle the response message
        /// </summary>
        public ResponseMessage<DpiId> GetId(byte port, bool virtualPort)
        {
            // These defaults are what a device without the customized-device bit reports: custom
            // stays 0 and customversion stays Version0.
            var version = Math2.Version0;
            ushort custom = 0;
            OnlineResponseMessage response;
            byte productCode;
            RaStdDrvBrandCode brandcode;
            byte configcode;
            Version customversion = Math2.Version0;

            // Fails at once without sending anything when there is no connection or it is not
            // connected.
            if (IsConnected == false)
            {
                return new ResponseMessage<DpiId> (new ResultInfo (new ResultInfoErrorText (Resources.NotConnected, null)));
            }

            try
            {
                // First tries the single key-info attribute, which carries every identity field in
                // one reply; the per-attribute reads below are the fallback.
                response = SendSynchronous (MessageKeyInfo (port, virtualPort));
                int dataPosition = 0;
                // Asks InterpretBaseDpi for 35 bytes of data; the offsets read below run up to
                // dataPosition + 18.
                var info = InterpretBaseDpi<Int32> (response, null, 35, ref dataPosition).ResultInfo;

                if (info.IsSuccess)
                {
                    // Key-info layout relative to dataPosition: brand is the 16-bit word at +8,
                    // custom code the word at +10, product code the byte at +14, config code the
                    // byte at +15, and the major and minor version the bytes at +17 and +18.
                    brandcode = (RaStdDrvBrandCode)BitConverter.ToUInt16 (response.ResponseData, dataPosition + 8);
                    custom = BitConverter.ToUInt16 (response.ResponseData, dataPosition + 10);
                    // The custom code also yields the custom version by splitting into hundreds
                    // and remainder, e.g. 1203 gives Version(12, 3).
                    customversion = new Version (custom / 100, custom % 100);
                    productCode = response.ResponseData[dataPosition + 14];
                    configcode = response.ResponseData[dataPosition + 15];
                    version = new Version (response.ResponseData[dataPosition + 17], response.ResponseData[dataPosition + 18]);
                    return new ResponseMessage<DpiId> (new DpiId (version, brandcode, productCode, configcode, custom, customversion),
                                                       response.ReceiveTimeStamp);
                }
                else
                {
                    // the ID attribute is there starting from F-Title4V2
                    // when getting an error 'the request is not supported' we also want to try the other attributes
                    if (info is DpiResultInfo && ((DpiResultInfo)info).ErrorCode != DpiError.OperationOrServiceNotSupported)
                    {
                        // Only a DPI error other than OperationOrServiceNotSupported ends the
                        // method here; that code, or a failure that is not a DpiResultInfo, falls
                        // through to the per-attribute reads.
                        return new ResponseMessage<DpiId> (info);
                    }
                }

                // Fallback sequence: brand, family, config, normal version, support bits, then
                // custom code and custom version only for customized devices; the first failing
                // step returns its error and skips the rest.
                response = SendSynchronous (MessageBrandCode (port, virtualPort));
                dataPosition = 0;
                info = InterpretBaseDpi<Int32> (response, null, 1, ref dataPosition).ResultInfo;

                if (!info.IsSuccess)
                {
                    var errorMessage = new ResultInfoErrorText (null, Resources.CantGetBrandCode, response.ResultInfo.ErrorMessage);
                    return new ResponseMessage<DpiId> (new ResultInfo (response.ResultInfo, errorMessage));
                }

                // Same one-or-two-byte choice as in ReadBrand: two bytes when at least two remain
                // from dataPosition.
                if (dataPosition + 1 < response.ResponseData.Length)
                {
                    brandcode = (RaStdDrvBrandCode)BitConverter.ToUInt16 (response.ResponseData, dataPosition);
                }
                else
                {
                    brandcode = (RaStdDrvBrandCode)response.ResponseData[dataPosition];
                }

                response = SendSynchronous (MessageFamilyCode (port, virtualPort));
                dataPosition = 0;
                info = InterpretBaseDpi<Int32> (response, null, 1, ref dataPosition).ResultInfo;

                if (!info.IsSuccess)
                {
                    var errorMessage = new ResultInfoErrorText (null, Resources.CantGetFamilyCode, response.ResultInfo.ErrorMessage);
                    return new ResponseMessage<DpiId> (new ResultInfo (response.ResultInfo, errorMessage));
                }
                // The family-code attribute supplies the value stored as the product code in the
                // resulting DpiId.
                productCode = response.ResponseData[dataPosition];

                response = SendSynchronous (MessageConfigCode (port, virtualPort));
                dataPosition = 0;
                info = InterpretBaseDpi<Int32> (response, null, 1, ref dataPosition).ResultInfo;

                if (!info.IsSuccess)
                {
                    var errorMessage = new ResultInfoErrorText (null, Resources.CantGetConfigCode, response.ResultInfo.ErrorMessage);
                    return new ResponseMessage<DpiId> (new ResultInfo (response.ResultInfo, errorMessage));
                }
                configcode = response.ResponseData[dataPosition];

                response = SendSynchronous (MessageNormalVersion (port, virtualPort));
                dataPosition = 0;
                // The version reply is two bytes, major then minor.
                info = InterpretBaseDpi<Int32> (response, null, 2, ref dataPosition).ResultInfo;

                if (!info.IsSuccess)
                {
                    var dpiInfo = info as DpiResultInfo;

                    // NoRootFile is not treated as a failure: the version is reported as Version0
                    // and the sequence continues.
                    if (dpiInfo != null && dpiInfo.ErrorCode == DpiError.NoRootFile)
                    {
                        version = Math2.Version0;
                    }
                    else
                    {
                        var errorMessage = new ResultInfoErrorText (Resources.CantGetVersion, null, response.ResultInfo.ErrorMessage);
                        return new ResponseMessage<DpiId> (new ResultInfo (response.ResultInfo, errorMessage));
                    }
                }
                else
                {
                    version = new Version (response.ResponseData[dataPosition], response.ResponseData[dataPosition + 1]);
                }

                // Support bits are read at high priority, as in GetSupportBits, to find out
                // whether the custom attributes exist.
                response = SendSynchronous (MessageSupportBits (port, virtualPort, MessagePriority.High));
                dataPosition = 0;
                // Expects 8 bytes, decoded below as one 64-bit flag set.
                info = InterpretBaseDpi<Int32> (response, null, 8, ref dataPosition).ResultInfo;

                if (!info.IsSuccess)
                {
                    // The header of the returned ResultInfo's error message is overwritten in
                    // place with a text that names the port.
                    info.ErrorMessage.Header = string.Format (Resources.CantGetSupportBits_Header, port);
                    return new ResponseMessage<DpiId> (info);
                }
                var productSuportOptions = (DpiProductSupportOptions)BitConverter.ToUInt64 (response.ResponseData, dataPosition);
                // Custom code and custom version are requested only when the CustomizedDevice flag
                // is set; otherwise the defaults from the top of the method are reported.
                if (productSuportOptions.IsBitSet (DpiProductSupportOptions.CustomizedDevice))
                {
                    response = SendSynchronous (MessageCustomCode (port, virtualPort));
                    dataPosition = 0;
                    info = InterpretBaseDpi<Int32> (response, null, 2, ref dataPosition).ResultInfo;

                    if (!info.IsSuccess)
                    {
                        var errorMessage = new ResultInfoErrorText (null, Resources.CantGetCustomCode, response.ResultInfo.ErrorMessage);
                        return new ResponseMessage<DpiId> (new ResultInfo (response.ResultInfo, errorMessage));
                    }
                    custom = BitConverter.ToUInt16 (response.ResponseData, dataPosition);

                    response = SendSynchronous (MessageCustomVersion (port, virtualPort));
                    dataPosition = 0;
                    info = InterpretBaseDpi<Int32> (response, null, 2, ref dataPosition).ResultInfo;

                    if (!info.IsSuccess)
                    {
                        var errorMessage = new ResultInfoErrorText (null, Resources.CantGetCustomVersion, response.ResultInfo.ErrorMessage);
                        return new ResponseMessage<DpiId> (new ResultInfo (response.ResultInfo, errorMessage));
                    }
                    var upgrade = BitConverter.ToUInt16 (response.ResponseData, dataPosition);
                    // Custom version is split the same way as in the key-info path: 305 gives
                    // Version(3, 5).
                    customversion = new Version (upgrade / 100, upgrade % 100);
                }
            }
            catch (Exception e)
            {
                // Any exception in the sequence is logged when error logging is enabled and
                // returned as an ExceptionResult instead of being thrown to the caller.
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error ("Unexpected exception: GetID", e);
                }
                return new ResponseMessage<DpiId> (new ExceptionResult(e));
            }

            // Reached only by the fallback path; it is stamped with the local UTC clock because
            // several replies went into it.
            return new ResponseMessage<DpiId> (new DpiId (version, brandcode, productCode, configcode, custom, customversion),
                                               DateTime.UtcNow);
        }

        /// <summary>
        /// send a MessageRealPorts command and handle the response message
        /// </summary>
        public ResponseMessage<List<Byte>> GetRealPorts()
        {
            // Reads one element of the integer file N42 at element 8 through a typed PCCC read.
            var message = new PcccMessage() as OnlineMessage;
            ((PcccMessage)message).MakeTypedReadNFileMessage ("N42:8", 1);
            var returnMessage = new ResponseMessage<List<Byte>> ();
            var device = Connection as BRIROTO.Comm.CommConnection;
            // Sent synchronously; the caller blocks until the reply or a failure comes back.
            var response = SendSynchronous (message);

            if (!response.ResultInfo.IsSuccess)
            {
                returnMessage.ResultInfo = response.ResultInfo;
                return returnMessage;
            }

            // At least 6 bytes are required, because the bitmap below is read from offsets 4 and
            // 5.
            if (response.ResponseData.Length < 6)
            {
                returnMessage.ResultInfo = new ResultInfo
                    (new ResultInfoErrorText
                        (DataModel.CommonStrings.Header_CommError (),
                         Resources.CantGetPorts));
                return returnMessage;
            }
            returnMessage.ResponseData = new List<Byte> ();

            // according to the spec the first 2 bytes of the response determine the return status
            // if status = 0xff then you can increase the time-out time and retry the function (max 3times)

            // byte 0 unused -> 
            // byte 1 status -> 
            // byte 2 & 3 contain Connected Real Ports Bitmap -> 
            // byte 0 -> PCCC port 0
            // byte 1 -> PCCC port 1
            // byte 2 & 3 represent the Hardwired I/O
            // byte 4 & 5 contain Powered Real Ports Bitmap ->
            // byte 0 -> DPI virtual port 0
            // byte 1 -> DPI virtual port 1
            // byte 2 -> DPI virtual port 2
            // byte 3 -> DPI virtual port 3
            // byte 4 -> DPI virtual port 4
            // byte 5 -> DPI virtual port 5
            // byte 6 -> DPI virtual port 6
            // byte 7 -> DPI virtual port 7
            // byte 8 -> DPI virtual port 8
            // byte 9 -> DPI virtual port 9
            // byte 10 -> DPI virtual port 10
            // byte 11 -> DPI virtual port 11
            // byte 12 -> DPI virtual port 12
            // byte 13 -> DPI virtual port 13
            // byte 14 -> DPI virtual port 14
            // byte 15 -> DPI virtual port 15


            var activePorts = BitConverter.ToUInt16 (response.ResponseData, 4);
            // Bit 0 is always forced on, so port 0 is always listed, even when the device reports
            // an empty map.
            activePorts |= 0x0001;
            // Each set bit becomes one port number in ascending order, e.g. a word of 0x0006
            // becomes 0x0007 after the OR and yields ports 0, 1 and 2.
            for (byte i = 0; i < 16; i++)
            {
                if ((activePorts & (0x01 << i)) != 0)
                {
                    returnMessage.ResponseData.Add (i);
                }
            }

            // A fresh success result replaces the one from the transport.
            returnMessage.ResultInfo = ResultInfo.GetSuccessResult();
            return returnMessage;
        }


        /// <summary>
        /// send a MessageSupportBits command and handle the response message
        /// </summary>
        public ResponseMessage<DpiProductSupportOptions> GetSupportBits(byte port, bool virtualPort)
        {
            // Uses the inherited MessageSupportBits builder at high priority, the same request
            // GetId sends during its fallback.
            var response = SendSynchronous (MessageSupportBits (port, virtualPort, MessagePriority.High));

            int dataPosition = 0;
            // InterpretBaseDpi is asked for 8 bytes; the ResponseMessage it returns is reused as
            // the result.
            var returnMessage = InterpretBaseDpi<DpiProductSupportOptions> (response, null, 8, ref dataPosition);

            if (returnMessage.ResultInfo.IsSuccess)
            {
                // The 8 bytes from dataPosition are read as one 64-bit value in host byte order
                // and cast to the flag enum; on failure ResponseData is left as InterpretBaseDpi
                // set it.
                returnMessage.ResponseData = (DpiProductSupportOptions)BitConverter.ToUInt64 (response.ResponseData, dataPosition);
            }
            return returnMessage;
        }

        /// <summary>
        /// send a MessageExtendedSupportBits command and handle the response message
        /// </summary>
        public ResponseMessage<DpiProductExtendedSupportOptions> GetExtendedSupportBits(byte port, bool virtualPort)
        {
            // Same pattern as GetSupportBits, but with the extended support-bits request and flag
            // type.
            var response = SendSynchronous (MessageExtendedSupportBits (port, virtualPort, MessagePriority.High));

            int dataPosition = 0;
            var returnMessage = InterpretBaseDpi<DpiProductExtendedSupportOptions> (response, null, 8, ref dataPosition);

            if (returnMessage.ResultInfo.IsSuccess)
            {
                // Decoded only on success, as one 64-bit value starting at dataPosition.
                returnMessage.ResponseData = (DpiProductExtendedSupportOptions)BitConverter.ToUInt64 (response.ResponseData, dataPosition);
            }
            return returnMessage;
        }

        /// <summary>
        /// send a MessageActiveVirtualPorts command and handle the response message
        /// </summary>
        public ResponseMessage<List<Byte>> GetActiveVirtualPorts(byte port, bool virtualPort, MessagePriority priority)
        {
            // The caller picks the priority here, unlike the support-bit reads, which always use
            // high priority.
            var response = SendSynchronous (MessageActiveVirtualPorts (port, virtualPort, priority));

            int dataPosition = 0;
            // Two bytes of data are expected, holding a 16-bit port bitmap.
            var returnMessage = InterpretBaseDpi<List<Byte>> (response, null, 2, ref dataPosition);

            if (returnMessage.ResultInfo.IsSuccess)
            {
                // according to the spec the first 2 bytes of the response determine the return status
                // if status = 0xff then you can increase the time-out time and retry the function (max 3times)

                // byte 0 unused -> 
                // byte 1 status -> 
                // byte 2 & 3 contain Powered Real Ports Bitmap ->
                // byte 0 -> DPI virtual port 0
                // byte 1 -> DPI virtual port 1
                // byte 2 -> DPI virtual port 2
                // byte 3 -> DPI virtual port 3
                // byte 4 -> DPI virtual port 4
                // byte 5 -> DPI virtual port 5
                // byte 6 -> DPI virtual port 6
                // byte 7 -> DPI virtual port 7
                // byte 8 -> DPI virtual port 8
                // byte 9 -> DPI virtual port 9
                // byte 10 -> DPI virtual port 10
                // byte 11 -> DPI virtual port 11
                // byte 12 -> DPI virtual port 12
                // byte 13 -> DPI virtual port 13
                // byte 14 -> DPI virtual port 14
                // byte 15 -> DPI virtual port 15

                returnMessage.ResponseData = new List<byte>();
                // Unlike GetRealPorts, which reads at fixed offset 4, the bitmap is read at the
                // offset InterpretBaseDpi returned.
                var activePorts = BitConverter.ToUInt16 (response.ResponseData, dataPosition);
                // Port 0 is forced into the list, as in GetRealPorts; a bitmap of 0x0000 yields
                // only port 0.
                activePorts |= 0x0001;
                for (byte i = 0; i < 16; i++)
                {
                    if ((activePorts & (0x01 << i)) != 0)
                    {
                        returnMessage.ResponseData.Add (i);
                    }
                }
            }
            // On failure ResponseData is left as InterpretBaseDpi returned it, with no port list
            // built.
            return returnMessage;
        }

        /// <summary>
        /// read the connected port and handle the response message
        /// </summary>
        public ResponseMessage<int> GetConnectedPort()
        {
            // Reads one element of N42 at element 7, which holds the connected port number.
            var message = new PcccMessage() as OnlineMessage;
            ((PcccMessage)message).MakeTypedReadNFileMessage ("N42:7", 1);
            var returnMessage = new ResponseMessage<int> ();
            var device = Connection as BRIROTO.Comm.CommConnection;
            var response = SendSynchronous (message);

            // A failure, or a reply shorter than 6 bytes, is returned through the constructor that
            // takes the response, without decoding anything.
            if (!response.ResultInfo.IsSuccess || response.ResponseData.Length < 6)
            {
                return new ResponseMessage<int> (response);
            }

            // according to the spec the first 2 bytes of the response determine the return status
            // if status = 0xff then you can increase the time-out time and retry the function (max 3times)

            // byte 0 unused -> 
            // byte 1 status -> 
            // byte 2 & 3 contain Connected Port
            var port = BitConverter.ToUInt16 (response.ResponseData, 4);

            // The 16-bit port value is widened to int, and the reply's receive timestamp is kept.
            return new ResponseMessage<Int32> (port, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Sends any prebuilt message synchronously and returns the raw reply with no decoding.
        /// </summary>
        public OnlineResponseMessage SendGeneric(OnlineMessage message)
        {
            return SendSynchronous (message);
        }


        #region helper methods

        /// <summary>
        /// create a Funtion 0x62 to read the MessageBrandCode
        /// </summary>
        /// <returns></returns>
        private DpiMessage MessageBrandCode(byte port, bool virtualPort)
        {
            // Every DPI attribute builder below uses the same shape: Inhibit_Nack service, class
            // 1, instance 0, routed by MessagePath(port, virtualPort); only the attribute number
            // differs. This one reads attribute 9, the brand code.
            return new DpiMessage
                {
                    ServiceType = DpiService.Inhibit_Nack,
                    Path = MessagePath (port, virtualPort),
                    ClassNumber = 0x01,
                    InstanceNumber = 0,
                    AttributeNumber = 9
                };
        }

        /// <summary>
        /// create a Funtion 0x62 to read the MessageNormalVersion
        /// </summary>
        /// <returns></returns>
        private DpiMessage MessageNormalVersion(byte port, bool virtualPort)
        {
            // Attribute 17; the reply is decoded in GetId as two bytes, major and minor.
            return new DpiMessage
                {
                    ServiceType = DpiService.Inhibit_Nack,
                    Path = MessagePath (port, virtualPort),
                    ClassNumber = 0x01,
                    InstanceNumber = 0,
                    AttributeNumber = 17
                };
        }

        /// <summary>
        /// create a Funtion 0x62 to read the MessageCustomVersion
        /// </summary>
        /// <returns></returns>
        private DpiMessage MessageCustomVersion(byte port, bool virtualPort)
        {
            // Attribute 129; the 16-bit reply is split in GetId into hundreds and remainder.
            return new DpiMessage
                {
                    ServiceType = DpiService.Inhibit_Nack,
                    Path = MessagePath (port, virtualPort),
                    ClassNumber = 0x01,
                    InstanceNumber = 0,
                    AttributeNumber = 129
                };
        }

        /// <summary>
        /// create a Funtion 0x62 to read the MessageFamilyCode
        /// </summary>
        /// <returns></returns>
        private DpiMessage MessageFamilyCode(byte port, bool virtualPort)
        {
            // Attribute 0; GetId stores its one-byte reply as the product code.
            return new DpiMessage
                {
                    ServiceType = DpiService.Inhibit_Nack,
                    Path = MessagePath (port, virtualPort),
                    ClassNumber = 0x01,
                    InstanceNumber = 0,
                    AttributeNumber = 0
                };
        }

        /// <summary>
        /// create a Funtion 0x62 to read the MessageCustomCode
        /// </summary>
        /// <returns></returns>
        private DpiMessage MessageCustomCode(byte port, bool virtualPort)
        {
            // Attribute 128; read only when the CustomizedDevice support bit is set.
            return new DpiMessage
                {
                    ServiceType = DpiService.Inhibit_Nack,
                    Path = MessagePath (port, virtualPort),
                    ClassNumber = 0x01,
                    InstanceNumber = 0,
                    AttributeNumber = 128
                };
        }

        /// <summary>
        /// create a Funtion 0x62 to read the MessageConfigCode
        /// </summary>
        /// <returns></returns>
        private DpiMessage MessageConfigCode(byte port, bool virtualPort)
        {
            // Attribute 7; a one-byte reply in GetId.
            return new DpiMessage
                {
                    ServiceType = DpiService.Inhibit_Nack,
                    Path = MessagePath (port, virtualPort),
                    ClassNumber = 0x01,
                    InstanceNumber = 0,
                    AttributeNumber = 7
                };
        }

        /// <summary>
        /// create a Funtion 0x62 to read the MessageKeyInfo
        /// </summary>
        /// <returns></returns>
        private DpiMessage MessageKeyInfo(byte port, bool virtualPort)
        {
            // Attribute 34; GetId decodes its reply at fixed offsets, so a change to this
            // attribute must be matched there.
            return new DpiMessage
                {
                    Path = MessagePath (port, virtualPort),
                    ServiceType = DpiService.Inhibit_Nack,
                    ClassNumber = 0x01, // Identity object code 01
                    InstanceNumber = 0,
                    AttributeNumber = 34
                };
        }

        /// <summary>
        /// Attribute 32; of the DPI builders in this class, only this one also sets Priority, from
        /// its argument.
        /// </summary>
        private DpiMessage MessageActiveVirtualPorts(byte port, bool virtualPort, MessagePriority priority)
        {
            return new DpiMessage
                {
                    Path = MessagePath(port, virtualPort),
                    ServiceType = DpiService.Inhibit_Nack,
                    ClassNumber = 0x01, // Identity object code 01
                    InstanceNumber = 0,
                    AttributeNumber = 32,
                    Priority = priority
                };
        }

        /// <summary>
        /// Reads status, feedback and command/reference data from N41 asynchronously; refFdbkInfo
        /// travels as the message token so that the interpreter can rescale the feedback for short
        /// parameter types.
        /// </summary>
        public void ReadN41StsFdbkCmdRef(object     userToken,
                                         MessagePriority priority,
                                         ReferenceAndFeedbackInformation refFdbkInfo,
                                         Response<StatusFeedback> clientCallback)
        {
            // The result reaches clientCallback through ReadN41StsFdbkCmdRefHandler, not as a
            // return value.
            SendMessage (userToken
                        , refFdbkInfo
                        , clientCallback
                        , ReadN41StsFdbkCmdRefHandler
                        , MessageReadN41StsFdbkCmdRef (priority));
        }

        /// <summary>
        /// Writes command and reference to N41 asynchronously; for 8- and 16-bit reference types
        /// the sent reference is moved into the high 16 bits, while the caller's unshifted values
        /// are what come back in the result.
        /// </summary>
        public void WriteN41StsFdbkCmdRef(CommandReference data,
                                          object userToken,
                                          MessagePriority priority,
                                          ReferenceAndFeedbackInformation refFdbkInfo,
                                          Response<CommandReference> clientCallback)
        {
            // A copy of the caller's values is kept as the token, so the result reports the
            // requested reference, not the shifted one that is sent.
            var messageData = new CommandReference (data.Command, data.Reference);
            // Without reference information the reference is sent as given.
            if (refFdbkInfo.IsNotNull())
            {
                switch (refFdbkInfo.ReferenceDescriptor.ParameterType())
                {
                    case DpiParameterType.Bool_8:
                    case DpiParameterType.Bool_16:
                    case DpiParameterType.Byte:
                    case DpiParameterType.Int16:
                    case DpiParameterType.Char:
                        // For short reference types only the low 16 bits are kept and shifted up,
                        // e.g. 0x1234 becomes 0x12340000, which the builder then writes as a low
                        // word of 0 and a high word of 0x1234; a null reference stays null and the
                        // command is unchanged.
                        data = new CommandReference (messageData.Command,
                                                     messageData.Reference.HasValue
                                                         ? (messageData.Reference.Value & 0xFFFF) << 16
                                                         : null);
                        break;

                }
            }

            // Passes messageData as the token and the possibly shifted data to the message
            // builder; swapping them would send the unshifted value.
            SendMessage (userToken
                         , messageData
                         , clientCallback
                         , WriteN41StsFdbkCmdRefHandler
                         , MessageWriteN41StsFdbkCmdRef (data, priority));
        }

        /// <summary>
        /// Adapts the SendMessage callback signature to the N41 read interpreter.
        /// </summary>
        private void ReadN41StsFdbkCmdRefHandler(OnlineResponseMessage response, Object userToken, Response<StatusFeedback> clientCallback)
        {
            clientCallback (InterpretReadN41StsFdbkCmdRef (response, userToken));
        }

        /// <summary>
        /// Adapts the SendMessage callback signature to the N41 write interpreter.
        /// </summary>
        private void WriteN41StsFdbkCmdRefHandler(OnlineResponseMessage response, Object userToken, Response<CommandReference> clientCallback)
        {
            clientCallback (InterpretWriteN41StsFdbkCmdRef (response, userToken));
        }


        ///<summary>Transforms the DPI response into a ResponseMessage&lt;StatusFeedback&gt;</summary>
        private ResponseMessage<StatusFeedback> InterpretReadN41StsFdbkCmdRef (OnlineResponseMessage response, Object userToken)
        {
            // On failure the caller gets the original ResultInfo together with an empty
            // StatusFeedback.
            if (!response.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<StatusFeedback> (userToken, response.ResultInfo, new StatusFeedback(), response.ReceiveTimeStamp);
            }

            // The token here is the ReferenceAndFeedbackInformation passed in
            // ReadN41StsFdbkCmdRef.
            var refFdbkInfo = (ReferenceAndFeedbackInformation) response.UserToken;
            // The feedback is a 32-bit value at offset 6 and the status a 16-bit word at offset 4,
            // both read in host byte order.
            var feedbackValue = BitConverter.ToUInt32 (response.ResponseData, 6);
            var status = BitConverter.ToUInt16 (response.ResponseData, 4);

            // Without reference information the full 32-bit feedback is reported.
            if (refFdbkInfo.IsNotNull())
            {
                switch (refFdbkInfo.FeedbackDescriptor.ParameterType())
                {
                    case DpiParameterType.Bool_8:
                    case DpiParameterType.Bool_16:
                    case DpiParameterType.Byte:
                    case DpiParameterType.Int16:
                    case DpiParameterType.Char:
                        // For short feedback types the value sits in the high 16 bits, mirroring
                        // the shift used on write, e.g. 0x00050000 gives 5.
                        feedbackValue = (feedbackValue & 0xffFF0000) >> 16;
                        break;
                }
            }
            return new ResponseMessage<StatusFeedback> (userToken, ResultInfo.GetSuccessResult(),
                                                        new StatusFeedback (status, feedbackValue),
                                                        response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Transforms the DPI response into a ResponseMessage&lt;CommandReference&gt;
        /// </summary>
        private ResponseMessage<CommandReference> InterpretWriteN41StsFdbkCmdRef(OnlineResponseMessage response, object userToken)
        {
            if (!response.ResultInfo.IsSuccess)
            {
                // A failed write returns the transport result with an empty CommandReference.
                return new ResponseMessage<CommandReference>(userToken, response.ResultInfo, new CommandReference(), response.ReceiveTimeStamp);
            }

            // On success the caller gets back the CommandReference that was passed as the token,
            // i.e. the values as requested.
            return new ResponseMessage<CommandReference>(userToken, ResultInfo.GetSuccessResult(), (CommandReference)response.UserToken, response.ReceiveTimeStamp);
        }

        private PcccMessage MessageReadN41StsFdbkCmdRef(MessagePriority priority)
        {
            var message = new PcccMessage();
            // Reads three words from N41 starting at element 0.
            message.MakeTypedReadNFileMessage ("N41:0", 3);

            message.Priority = priority;
            return message;
        }

        private PcccMessage MessageWriteN41StsFdbkCmdRef(CommandReference data, MessagePriority priority)
        {
            // Function setting for datafile:
            // struct
            // {
            //    INT16 Command;  
            //    INT16 RefLoBits;   
            //    INT16 RefHiBits;  
            // } 
            var message = new PcccMessage();
            // Writes three 16-bit words: the command, then the low and high halves of the
            // reference, e.g. a reference of 0x00012345 becomes 0x2345 then 0x0001.
            message.MakeTypedWriteNFileMessage ("N41:0",  new[]
            {
                (Int16)data.Command, (Int16)(data.Reference & 0xffff), (Int16)((data.Reference & 0xffff0000) >> 16)
            });

            message.Priority = priority;
            return message;
        }

        // N45:0

        public void ReadN45StsFdbkCmdRef(object userToken, MessagePriority priority, Response<StatusFeedback> clientCallback)
        {
            // No token is passed, since the N45 interpreter needs no scaling information.
            SendMessage (userToken
                         , null
                         , clientCallback
                         , ReadN45StsFdbkCmdRefHandler
                         , MessageReadN45StsFdbkCmdRef (priority));
        }

        public void WriteN45StsFdbkCmdRef(CommandReference data, object userToken, MessagePriority priority, Response<CommandReference> clientCallback)
        {
            // The data itself is the token, so a successful write reports the values that were
            // sent.
            SendMessage (userToken
                         , data
                         , clientCallback
                         , WriteN45StsFdbkCmdRefHandler
                         , MessageWriteN45StsFdbkCmdRef (data, priority));
        }

        /// <summary>
        /// Adapts the SendMessage callback signature to the N45 read interpreter.
        /// </summary>
        private void ReadN45StsFdbkCmdRefHandler(OnlineResponseMessage response, Object userToken, Response<StatusFeedback> clientCallback)
        {
            clientCallback (InterpretReadN45StsFdbkCmdRef (response, userToken));
        }

        /// <summary>
        /// Adapts the SendMessage callback signature to the N45 write interpreter.
        /// </summary>
        private void WriteN45StsFdbkCmdRefHandler(OnlineResponseMessage response, Object userToken, Response<CommandReference> clientCallback)
        {
            clientCallback (InterpretWriteN45StsFdbkCmdRef (response, userToken));
        }


        /// <summary>
        /// Transforms the DPI response into a ResponseMessage&lt;StatusFeedback&gt;
        /// </summary>
        private ResponseMessage <StatusFeedback> InterpretReadN45StsFdbkCmdRef (OnlineResponseMessage response, Object userToken)
        {
            // On failure the caller gets the original ResultInfo together with an empty
            // StatusFeedback.
            if (!response.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<StatusFeedback> (userToken, response.ResultInfo, new StatusFeedback(), response.ReceiveTimeStamp);
            }

            // N45 carries 32-bit values: the status is read at offset 4 and the feedback at offset
            // 8, with no rescaling for parameter type.
            return new ResponseMessage<StatusFeedback>
                        (userToken, ResultInfo.GetSuccessResult(),
                         new StatusFeedback (BitConverter.ToUInt32 (response.ResponseData, 4),
                                             BitConverter.ToUInt32 (response.ResponseData, 8)),
                         response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Transforms the DPI response into a ResponseMessage&lt;CommandReference&gt;
        /// </summary>
        private ResponseMessage <CommandReference> InterpretWriteN45StsFdbkCmdRef(OnlineResponseMessage response, object userToken)
        {
            if (!response.ResultInfo.IsSuccess)
                return new ResponseMessage<CommandReference>(userToken, response.ResultInfo, new CommandReference(), response.ReceiveTimeStamp);

            // Echoes the CommandReference passed as the token.
            return new ResponseMessage <CommandReference>
                        (userToken, ResultInfo.GetSuccessResult(),
                         (CommandReference)response.UserToken,
                         response.ReceiveTimeStamp);
        }

        private PcccMessage MessageReadN45StsFdbkCmdRef(MessagePriority priority)
        {
            var message = new PcccMessage();
            // Reads four words from N45 starting at element 0, enough for the two 32-bit values
            // read by the interpreter.
            message.MakeTypedReadNFileMessage ("N45:0", 4);

            message.Priority = priority;
            return message;
        }

        private PcccMessage MessageWriteN45StsFdbkCmdRef(CommandReference data, MessagePriority priority)
        {
            // Function setting for datafile:
            // struct
            // {
            //    INT16 CommandLo;  
            //    INT16 CommandHi;   
            //    INT16 RefLo;  
            //    INT16 RefHi;  
            // } 
            var message = new PcccMessage();
            // Splits both the 32-bit command and the 32-bit reference into low and high words, low
            // first, e.g. a command of 0x00020001 is written as 0x0001 then 0x0002.
            message.MakeTypedWriteNFileMessage ("N45:0",
                                                new short[]
                                                {
                                                    ((Int16) (data.Command & 0xffff)),
                                                    (Int16) ((data.Command & 0xffff0000) >> 16),
                                                    (Int16)
                                                    (data.Reference & 0xffff),
                                                    (Int16)
                                                    ((data.Reference & 0xffff0000) >> 16),
                                                });

            message.Priority = priority;
            return message;
        }

        /// <summary>
        /// Synchronous write; the requested TimeSpan is echoed back with the reply's ResultInfo,
        /// whether or not the write succeeded.
        /// </summary>
        public ResponseMessage<TimeSpan> WriteControlTimeout(TimeSpan data)
        {
            var response = SendSynchronous(MessageWriteControlTimeout (data));
            return new ResponseMessage<TimeSpan> (null, response.ResultInfo, data, response.ReceiveTimeStamp);
        }

        private PcccMessage MessageWriteControlTimeout(TimeSpan data)
        {
            var message = new PcccMessage();
            // Writes to N42 element 3 as whole seconds: the fraction is dropped (90.5 s becomes
            // 90), and the 16-bit unsigned value is reinterpreted as Int16 for the typed write.
            message.MakeTypedWriteNFileMessage ("N42:3", new[] { (Int16)(UInt16)data.TotalSeconds });
            // The timeout write always goes out at high priority.
            message.Priority = MessagePriority.High;
            return message;
        }
        #endregion
    }
}
