/*
 * Translates device-information requests for a DSI module into DPI get/set attribute messages and
 * decodes the replies into typed results. Each request is built by a static message builder that
 * addresses a local port, a DPI class, an instance and an attribute. Synchronous members send with
 * SendSynchronous and decode at once. Asynchronous members pass the message, a private handler and
 * the caller's callback to the base SendMessage; the handler runs an Interpret method that
 * validates the reply with InterpretBaseDpi and then decodes the payload starting at the data
 * index it returns. Decoding the support bits sends further synchronous requests from inside its
 * handler.
 */
using System;
using System.Collections.Generic;
using System.IO;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.Core;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Declares no fields of its own, so every request's state travels in the DpiMessage, the reply
    /// and the user token rather than in the translator.
    /// </summary>
    internal class DsiDeviceInfoDpiTranslator : DsiCommTranslator, IDsiDeviceInfoTranslator
    {
        public DsiDeviceInfoDpiTranslator()
        {
        }

        /// <summary>
        /// A bare new instance is a complete clone, since this class holds no data of its own to
        /// leave behind.
        /// </summary>
        protected override DataModel.Translator CloneWithoutData()
        {
            return new DsiDeviceInfoDpiTranslator();
        }

        /// <summary>
        /// The answer depends on the owner's last-read support bits, so it can change after
        /// ReadSupportBits runs. Owner must be a DsiDeviceInfo, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public override Version DataSourceVersion
        {
            get
            {
                // The ExtendedSupportBits flag is the only thing that separates the two versions;
                // InterpretSupportBits sets it when the device reports ExtendedSupportOptions.
                if (EnumHelper.IsBitSetUInt16(((DsiDeviceInfo)Owner).SupportBits.LastRead.Value_Data, DsiSupportBits.ExtendedSupportBits))
                {
                    return DsiModuleData.Version2_PF520;
                }
                else
                {
                    return DsiModuleData.Version1;
                }
            }
        }

        /// <summary>
        /// Constant; this translator always reports checksum support, whatever the device answers
        /// to the checksum reads below.
        /// </summary>
        public bool SupportsChecksum
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Blocks until the reply arrives. No priority is set on the message, so it goes out with
        /// DpiMessage's default priority.
        /// </summary>
        public ResponseMessage<string> ReadFamilyText(byte portNumber)
        {
            int startOfData = 0;
            DpiMessage msgSend = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber),
                ServiceType = DpiService.GetAttributeSingle,
                ClassNumber = DpiClass.IdentityObject,
                InstanceNumber = 0,
                AttributeNumber = DpiAttributeIds.ProductFamilyText
            };
            OnlineResponseMessage rspMsg = base.SendSynchronous(msgSend);
            // A 16-byte payload is required; InterpretBaseDpi sets startOfData to where that
            // payload begins in ResponseData.
            ResponseMessage<string> rtn = InterpretBaseDpi<string>(rspMsg, null, 16, ref startOfData);
            if (rtn.ResultInfo.IsSuccess)
            {//Interpret Response
                // Exactly 16 bytes are decoded and nothing is trimmed, so any pad characters in
                // the field remain in the returned string.
                rtn.ResponseData = OtherEncoding.WestEurope.GetString(rspMsg.ResponseData, startOfData, 16);
            }
            return rtn;
        }

        /// <summary>
        /// Same flow as ReadFamilyText but for the ProductConfigurationText attribute: a blocking
        /// read, a fixed 16-byte field, untrimmed text.
        /// </summary>
        public ResponseMessage<string> ReadConfigurationText(byte portNumber)
        {
            int startOfData = 0;
            DpiMessage msgSend = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber),
                ServiceType = DpiService.GetAttributeSingle,
                ClassNumber = DpiClass.IdentityObject,
                InstanceNumber = 0,
                AttributeNumber = DpiAttributeIds.ProductConfigurationText
            };
            OnlineResponseMessage rspMsg = base.SendSynchronous(msgSend);
            ResponseMessage<string> rtn = InterpretBaseDpi<string>(rspMsg, null, 16, ref startOfData);
            if (rtn.ResultInfo.IsSuccess)
            {//Interpret Response
                rtn.ResponseData = OtherEncoding.WestEurope.GetString(rspMsg.ResponseData, startOfData, 16);
            }
            return rtn;
        }

        /// <summary>
        /// Reads the ProductRevision attribute of the identity object and returns its single data
        /// byte unchanged.
        /// </summary>
        public ResponseMessage<byte> ReadSeriesNumber(byte portNumber)
        {
            int startOfData = 0;
            DpiMessage msgSend = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber),
                ServiceType = DpiService.GetAttributeSingle,
                ClassNumber = DpiClass.IdentityObject,
                InstanceNumber = 0,
                AttributeNumber = DpiAttributeIds.ProductRevision
            };
            OnlineResponseMessage rspMsg = base.SendSynchronous(msgSend);
            // Expected length 1; on failure ResponseData is left as InterpretBaseDpi set it.
            ResponseMessage<byte> rtn = InterpretBaseDpi<byte>(rspMsg, null, 1, ref startOfData);
            if (rtn.ResultInfo.IsSuccess)
            {
                rtn.ResponseData = rspMsg.ResponseData[startOfData];
            }
            return rtn;
        }

        #region Device Information
        /// <summary>
        /// The port number goes in SendMessage's second argument, which comes back as
        /// response.UserToken; ReadSupportBitsHndlr unboxes it as a byte to send its follow-up
        /// requests to the same port.
        /// </summary>
        public void ReadSupportBits(byte portNumber, object userToken, MessagePriority priority, Response<DsiSupportBits> callback)
        {
            SendMessage<DsiSupportBits>(
                userToken,
                portNumber,
                callback,
                ReadSupportBitsHndlr,
                GetSupportBitsMessage(portNumber, priority));
        }

        /// <summary>
        /// Blocking overload that shares the message builder and the interpreter with the callback
        /// overload below.
        /// </summary>
        public ResponseMessage ResetToDefaults(byte portNumber, MessagePriority priority) 
        {
            DpiMessage Msg = GetResetToDefaults(portNumber, priority);
            OnlineResponseMessage rspMsg = base.SendSynchronous(Msg);
            // The generic ResponseMessage<object> is returned through its non-generic base, since
            // a reset reply carries no data.
            return InterpretResetToDefaults(rspMsg, null);
        }

        /// <summary>
        /// The caller's non-generic Response is wrapped in a Response&lt;object&gt; lambda so the
        /// generic SendMessage and ResetToDefaultsHandler can be reused; a null callback is passed
        /// on as null.
        /// </summary>
        public void ResetToDefaults(byte portNumber, object userToken, MessagePriority priority, Response callback)
        {
            DpiMessage Msg = GetResetToDefaults(portNumber, priority);
            base.SendMessage<object>(userToken, null, callback == null ? null : 
                new Response<object>((ResponseMessage<object> response) =>
                {
                    callback(response);
                }), ResetToDefaultsHandler, Msg 
                );
        }

        /// <summary>
        /// Unlike most reads here, this one rejects a null callback before anything is sent, so a
        /// null callback causes no traffic.
        /// </summary>
        public void ReadStatusText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback", "callback cannot be null");
            }

            base.SendMessage<string>(
                userToken,
                null,
                callback,
                ReadStatusTextHndlr,
                GetStatusTextMessage(portNumber, priority));
        }

        /// <summary>
        /// Same null check as ReadStatusText; the reply is decoded as a variable-length string
        /// instead of a fixed 12-byte field.
        /// </summary>
        public void ReadInternationalStatusText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback", "callback cannot be null");
            }

            base.SendMessage<string>(
                userToken,
                null,
                callback,
                ReadInternationalStatusTextHndlr,
                GetInternationalStatusTextMessage(portNumber, priority));
        }

        /// <summary>
        /// Targets the Password class rather than the identity object; the value comes back as a
        /// 16-bit number.
        /// </summary>
        public void ReadPassword(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            base.SendMessage<ushort>(
                userToken,
                null,
                callback,
                ReadPasswordHndlr,
                GetPasswordMessage(portNumber, priority));
        }

        /// <summary>
        /// The name is decoded with a length taken from the reply; see InterpretAppProgName.
        /// </summary>
        public void ReadApplicationProgramName(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
        {
            base.SendMessage<string>(
                userToken,
                null,
                callback,
                ReadAppProgNameHandler,
                GetAppProgName(portNumber, priority));
        }

        public void ReadInternationalApplicationProgramName(byte portNumber, object userToken, MessagePriority priority, Response<string> callback)
        {
            base.SendMessage<string>(
                userToken,
                null,
                callback,
                ReadInternationalApplicationProgramNameHandler,
                GetInternationalApplicationProgramName(portNumber, priority));
        }

        /// <summary>
        /// Reads the DsiAppProgRevision attribute of application program instance 1.
        /// </summary>
        public void ReadFirmwareBuildNumber(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            base.SendMessage<ushort>(
                userToken,
                null,
                callback,
                ReadFirmwareBuildNumberHandler,
                GetFirmwareBuildNumber(portNumber, priority));
        }

        /// <summary>
        /// Reads from the application program object (instance 1), while the NVS checksum below
        /// reads from the identity object.
        /// </summary>
        public void ReadProgramChecksum(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            base.SendMessage<ushort>(
                userToken,
                null,
                callback,
                ReadProgramChecksumHandler,
                GetProgramChecksumMessage(portNumber, priority));
        }

        public void ReadNVSChecksum(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback)
        {
            base.SendMessage<ushort>(
                userToken,
                null,
                callback,
                ReadNVSChecksumHandler,
                GetNVSChecksumMessage(portNumber, priority));
        }

        /// <summary>
        /// Same parameter-storage request family as ReadNVSChecksum, but a 4-byte value is
        /// returned.
        /// </summary>
        public void ReadNVSCRC(byte portNumber, object userToken, MessagePriority priority, Response<uint> callback)
        {
            base.SendMessage<uint>(
                userToken,
                null,
                callback,
                ReadNVSCRCHandler,
                GetNVSCRCMessage(portNumber, priority));
        }

        /// <summary>
        /// Read and write share one builder, which differs only in the service type passed.
        /// </summary>
        public void ReadLanguage(byte portNumber, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            base.SendMessage<StdDrvLanguage>(
                userToken,
                null,
                callback,
                ReadLanguageHndlr,
                GetLanguageMessage(portNumber, priority, DpiService.GetAttributeSingle));
        }

        public void WriteLanguage(StdDrvLanguage language, byte portNumber, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
        {
            DpiMessage Msg = GetLanguageMessage(portNumber, priority, DpiService.SetAttributeSingle);
            // The language is sent as one byte; the cast keeps only the low eight bits of the enum
            // value.
            Msg.ServiceData = new byte[] { (byte)language };
            // The requested language is passed as the second SendMessage argument so
            // WriteLanguageHndlr can return it from response.UserToken instead of reading it back
            // from the device.
            base.SendMessage<StdDrvLanguage>(
                userToken,
                language,
                callback,
                WriteLanguageHndlr,
                Msg);
        }

        public void ReadSupportedLanguageList(byte portNumber, object userToken, MessagePriority priority, Response<List<StdDrvLanguage>> callback)
        {
            base.SendMessage<List<StdDrvLanguage>>(
                userToken,
                null,
                callback,
                ReadSupportedLanguageListHndlr,
                GetSupportedLanguageListMessage(portNumber, priority));
        }


        /// <summary>
        /// The reply's 16 data bytes are turned into a Guid in InterpretAdcConfigSig.
        /// </summary>
        public void ReadAdcCfgSig(byte portNumber, object userToken, MessagePriority priority, Response<Guid> callback)
        {
            base.SendMessage<Guid>(userToken,
                null,
                callback,
                ReadAdcConfigSigHandler,
                GetAdcConfigSigMessage(portNumber, priority));
        }

        #region Password
        private void ReadPasswordHndlr(
            OnlineResponseMessage response,
            object userToken,
            Response<ushort> callback)
        {
            // Every handler in this class is a one-line adapter like this: it decodes the reply
            // and hands the result to the caller's callback on the same call.
            callback(InterpretPassword(response, userToken));
        }

        /// <summary>
        /// Requires a 2-byte payload and reads it with BitConverter in machine byte order; on a
        /// little-endian host the bytes 0x34 0x12 give 0x1234.
        /// </summary>
        private ResponseMessage<ushort> InterpretPassword(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<ushort> rspMsg = InterpretBaseDpi<ushort>(response, userToken, 2, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {
                rspMsg.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataIdx);
            }
            return rspMsg;
        }

        /// <summary>
        /// Also used by InterpretSupportBits as a probe, where only the success of the reply
        /// matters.
        /// </summary>
        private static DpiMessage GetPasswordMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.Password;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.ProductPassword;
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region Status Text
        private void ReadStatusTextHndlr(
            OnlineResponseMessage response,
            object userToken,
            Response<string> callback)
        {
            callback(InterpretStatusText(response, userToken));
        }

        /// <summary>
        /// The ProductStatus attribute is read as a fixed 12-byte text field.
        /// </summary>
        private static DpiMessage GetStatusTextMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.IdentityObject;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.ProductStatus;
            msg.Priority = priority;
            return msg;
        }

        private ResponseMessage<string> InterpretStatusText(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            // With 12 as the expected length, a shorter payload fails here before GetString could
            // read past the data.
            ResponseMessage<string> rspMsg = InterpretBaseDpi<string>(response, userToken, 12, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                // Exactly 12 bytes are decoded with no trimming, so any padding in the field stays
                // in the string.
                rspMsg.ResponseData = OtherEncoding.WestEurope.GetString(
                    response.ResponseData,
                    dataIdx,
                    12
                );
            }
            return rspMsg;
        }
        #endregion

        #region International Status Text
        private void ReadInternationalStatusTextHndlr(
            OnlineResponseMessage response,
            object userToken,
            Response<string> callback)
        {
            callback(InterpretInternationalStatusText(response, userToken));
        }

        private static DpiMessage GetInternationalStatusTextMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.IdentityObject;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.ProductStatusText;
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// The international text has no fixed size, so the string reader below determines the
        /// length.
        /// </summary>
        private ResponseMessage<string> InterpretInternationalStatusText(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            // -1 is passed instead of a fixed size so that only the reply status is checked here
            // and the variable-length payload is left to TryGetStringN.
            ResponseMessage<string> rspMsg = InterpretBaseDpi<string>(response, userToken, -1, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                string izStr;
                // TryGetStringN reads from dataIdx and advances it; it returns false when the
                // bytes don't form a valid string.
                if (DpiMessage.TryGetStringN(response.ResponseData, ref dataIdx, out izStr))
                {
                    rspMsg.ResponseData = izStr;
                }
                else
                {
                    // A bad string turns a successful reply into an error result with resource
                    // texts, so the caller sees a failure rather than a partial string.
                    rspMsg.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.BadUnicodeText_Header, Resources.BadUnicodeText_Message));
                }
            }
            return rspMsg;
        }
        #endregion

        #region Support Bits
        /// <summary>
        /// response.UserToken is the boxed port number passed in ReadSupportBits; the unboxing cast
        /// needs exactly a byte there.
        /// </summary>
        private void ReadSupportBitsHndlr(
            OnlineResponseMessage response,
            object userToken,
            Response<DsiSupportBits> callback)
        {
            callback(InterpretSupportBits(response, (byte)response.UserToken, userToken));
        }

        /// <summary>
        /// Builds DsiSupportBits in three stages: it maps the 64-bit product options onto DSI
        /// flags, sends a synchronous password read and adds HwPasswordEnableable if that read
        /// succeeds, and, when the device reports extended options, sends a synchronous
        /// extended-options read to add SetSettableCSU. The extra requests block inside the reply
        /// handler.
        /// </summary>
        private ResponseMessage<DsiSupportBits> InterpretSupportBits(OnlineResponseMessage response, byte portNumber, object userToken)
        {
            int dataIdx = 0;
            // An 8-byte payload is required; on failure the reply is returned at once and none of
            // the follow-up requests are sent.
            ResponseMessage<DsiSupportBits> rspMsg = InterpretBaseDpi<DsiSupportBits>(response, userToken, 8, ref dataIdx);
            if (!rspMsg.ResultInfo.IsSuccess)
            {
                return rspMsg;
            }

            // The options are read with BitConverter in machine byte order; for example, if only
            // the HwStatusLed and DiagnosticObj bits are set, supportBits below ends up as
            // HwStatusLed | Diagnostics.
            DpiProductSupportOptions productSupportOptions = (DpiProductSupportOptions)BitConverter.ToUInt64(response.ResponseData, dataIdx);
            // Only the seven option bits tested below are carried over; any other bit in the
            // 64-bit value is dropped.
            DsiSupportBits supportBits = DsiSupportBits.NoSupportOptions;
            if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductSupportOptions.HwPasswordProtect))
            {
                supportBits = supportBits | DsiSupportBits.HwPasswordProtect;
            }
            if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductSupportOptions.HwStatusLed))
            {
                supportBits = supportBits | DsiSupportBits.HwStatusLed;
            }
            if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductSupportOptions.DiagnosticObj))
            {
                supportBits = supportBits | DsiSupportBits.Diagnostics;
            }

            if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductSupportOptions.SwSwingDoor))
            {
                supportBits = supportBits | DsiSupportBits.SwSwingDoor;
            }
            if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductSupportOptions.SetSettableUnitMK3))
            {
                supportBits = supportBits | DsiSupportBits.SetSettableUnitMK3;
            }
            if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductSupportOptions.SimulatedInput))
            {
                supportBits = supportBits | DsiSupportBits.SimulatedInput;
            }
            if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductSupportOptions.ExtendedSupportOptions))
            {
                supportBits = supportBits | DsiSupportBits.ExtendedSupportBits;
            }

            //Password is enableable

            DpiMessage msg = (DpiMessage)response.OriginalMessage;
            // The probe reuses the original request's priority, and the next line copies its exact
            // path so it reaches the same device route as the support-bits read.
            DpiMessage getPasswordMsg = GetPasswordMessage(portNumber, msg.Priority);
            getPasswordMsg.Path = msg.Path;
            // dataIdx still holds the offset from the options reply; it is reset before it is used
            // for the next reply.
            dataIdx = 0;
            // response is replaced here, so later uses of it, including the time stamp, refer to
            // the follow-up replies and not the original one.
            response = base.SendSynchronous(getPasswordMsg);
            // Only the status of the password read is checked; the password value itself is never
            // decoded.
            ResultInfo result = DpiMessage.InterpretBaseDpi(response, 2, ref dataIdx);
            if (result.IsSuccess)
            {
                supportBits = supportBits | DsiSupportBits.HwPasswordEnableable;
            }

            // The extended read is built from portNumber rather than the original path, and it is
            // sent with SynchronousRequest priority regardless of the caller's priority.
            if (EnumHelper.HasBit(productSupportOptions, DpiProductSupportOptions.ExtendedSupportOptions))
            {
                dataIdx = 0;
                getPasswordMsg = MessageReadDsiExtendedSupportBits(portNumber, MessagePriority.SynchronousRequest);
                response = base.SendSynchronous(getPasswordMsg);
                ResponseMessage<DpiProductExtendedSupportOptions> extendedSupRspMsg = 
                    InterpretBaseDpi<DpiProductExtendedSupportOptions>(response, null, 8, ref dataIdx);
                if (extendedSupRspMsg.ResultInfo.IsSuccess)
                {
                    extendedSupRspMsg.ResponseData = (DpiProductExtendedSupportOptions)BitConverter.ToInt32(
                        response.ResponseData,
                        dataIdx);
                    // SetSettableCSU is the only extended option mapped here;
                    // ReadExtendedSupportBits maps a separate set of extended flags.
                    if (EnumHelper.HasBit(extendedSupRspMsg.ResponseData, DpiProductExtendedSupportOptions.SetSettableCSU))
                    {
                        supportBits = supportBits | DsiSupportBits.SetSettableCSU;
                    }
                }
            }
            
            rspMsg.ResponseData = supportBits;
            // The time stamp comes from whichever reply was received last: the password probe, or
            // the extended-options read when that one was sent.
            rspMsg.ReceiveTimeStamp = response.ReceiveTimeStamp;
            return rspMsg;
        }

        /// <summary>
        /// Requests the SupportOptions attribute of the identity object, which InterpretSupportBits
        /// decodes as a 64-bit value.
        /// </summary>
        private static DpiMessage GetSupportBitsMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.IdentityObject;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.SupportOptions;
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region Program Checksum
        private void ReadProgramChecksumHandler(
            OnlineResponseMessage response,
            object userToken,
            Response<ushort> callback)
        {
            callback(InterpretProgramChecksum(response, userToken));
        }

        /// <summary>
        /// Requires two data bytes and decodes them as a ushort in machine byte order, in the same
        /// way as the NVS checksum.
        /// </summary>
        private ResponseMessage<ushort> InterpretProgramChecksum(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<ushort> rspMsg = InterpretBaseDpi<ushort>(response, userToken, 2, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                rspMsg.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataIdx);
            }
            return rspMsg;
        }

        /// <summary>
        /// Addresses application program instance 1, as the firmware build and program name
        /// requests also do.
        /// </summary>
        private static DpiMessage GetProgramChecksumMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.DsiApplicationProgram;
            msg.InstanceNumber = 1;
            msg.AttributeNumber = DpiAttributeIds.DsiAppProgChecksum;
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region NVS Checksum
        private void ReadNVSChecksumHandler(
            OnlineResponseMessage response,
            object userToken,
            Response<ushort> callback)
        {
            callback(InterpretNVSChecksum(response, userToken));
        }

        /// <summary>
        /// Same 2-byte decoding as InterpretProgramChecksum, applied to the identity object's
        /// NvParameterChecksum attribute.
        /// </summary>
        private ResponseMessage<ushort> InterpretNVSChecksum(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<ushort> rspMsg = InterpretBaseDpi<ushort>(response, userToken, 2, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                rspMsg.ResponseData = BitConverter.ToUInt16(response.ResponseData, dataIdx);
            }
            return rspMsg;
        }

        /// <summary>
        /// Public and static so the request can be built without a translator instance.
        /// </summary>
        public static DpiMessage GetNVSChecksumMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.IdentityObject;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.NvParameterChecksum;
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region CRC
        private void ReadNVSCRCHandler(
            OnlineResponseMessage response,
            object userToken,
            Response<uint> callback)
        {
            callback(InterpretNVSCRC(response, userToken));
        }

        /// <summary>
        /// Requires four data bytes; BitConverter reads them as a uint in machine byte order.
        /// </summary>
        private ResponseMessage<uint> InterpretNVSCRC(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<uint> rspMsg = InterpretBaseDpi<uint>(response, userToken, 4, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                rspMsg.ResponseData = BitConverter.ToUInt32(response.ResponseData, dataIdx);
            }
            return rspMsg;
        }

        /// <summary>
        /// Same addressing as the NVS checksum; only the attribute differs.
        /// </summary>
        public static DpiMessage GetNVSCRCMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.IdentityObject;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.NvParameterCRC;
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region Revision
        private void ReadFirmwareBuildNumberHandler(
            OnlineResponseMessage response,
            object userToken,
            Response<ushort> callback)
        {
            callback(InterpretFirmwareBuildNumber(response, userToken));
        }

        /// <summary>
        /// The expected length is 2, but only the byte at dataIdx is used and widened to ushort;
        /// the bytes 0x05 0x01 give 5, and the second byte is not read.
        /// </summary>
        private ResponseMessage<ushort> InterpretFirmwareBuildNumber(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<ushort> rspMsg = InterpretBaseDpi<ushort>(response, userToken, 0x02, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                rspMsg.ResponseData = response.ResponseData[dataIdx];
            }
            return rspMsg;
        }

        private static DpiMessage GetFirmwareBuildNumber(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.DsiApplicationProgram;
            msg.InstanceNumber = 1;
            msg.AttributeNumber = DpiAttributeIds.DsiAppProgRevision;
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region Program Name

        /// <summary>
        /// Requests the DsiAppProgName attribute; the reply is decoded by InterpretAppProgName.
        /// </summary>
        private static DpiMessage GetAppProgName(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.DsiApplicationProgram;
            msg.InstanceNumber = 1;
            msg.AttributeNumber = DpiAttributeIds.DsiAppProgName;
            msg.Priority = priority;
            return msg;
        }

        private void ReadAppProgNameHandler(
            OnlineResponseMessage response,
            object userToken,
            Response<string> callback)
        {
            callback(InterpretAppProgName(response, userToken));
        }

        /// <summary>
        /// The decode length is ResponseData[0] - 2, counted from dataIdx; if the first byte is 10,
        /// eight bytes are decoded starting at dataIdx.
        /// </summary>
        private ResponseMessage<string> InterpretAppProgName(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            //-1 to allow for length of data
            ResponseMessage<string> rspMsg = InterpretBaseDpi<string>(response, userToken, -1, ref dataIdx);
            if (!rspMsg.ResultInfo.IsSuccess)
            {
                return rspMsg;
            }
            rspMsg.ResponseData = OtherEncoding.WestEurope.GetString(
                response.ResponseData, dataIdx, response.ResponseData[0] - 2);
            // If decoding yields null, the resource default program name is returned instead.
            if (rspMsg.ResponseData == null)
            {
                rspMsg.ResponseData = Resources.AppProgramName;
            }
            return rspMsg;
        }
        #endregion

        #region International Program Name

        /// <summary>
        /// Requests the DsiAppProgNameText attribute, the variable-length counterpart of
        /// GetAppProgName.
        /// </summary>
        private static DpiMessage GetInternationalApplicationProgramName(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.ClassNumber = DpiClass.DsiApplicationProgram;
            msg.InstanceNumber = 1;
            msg.AttributeNumber = DpiAttributeIds.DsiAppProgNameText;
            msg.Priority = priority;
            return msg;
        }

        private void ReadInternationalApplicationProgramNameHandler(
            OnlineResponseMessage response,
            object userToken,
            Response<string> callback)
        {
            callback(InterpretInternationalApplicationProgramName(response, userToken));
        }

        /// <summary>
        /// Unlike InterpretInternationalStatusText, a string that can't be read is not reported as
        /// an error; ResponseData falls back to the resource default name.
        /// </summary>
        private ResponseMessage<string> InterpretInternationalApplicationProgramName(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            //-1 to allow for length of data
            ResponseMessage<string> rspMsg = InterpretBaseDpi<string>(response, userToken, -1, ref dataIdx);
            if (!rspMsg.ResultInfo.IsSuccess)
            {
                return rspMsg;
            }
            string tmp;
            if (DpiMessage.TryGetStringN(response.ResponseData, ref dataIdx, out tmp))
            {
                rspMsg.ResponseData = tmp;
            }
            // This also covers the case where TryGetStringN fails, as long as ResponseData is
            // still null at that point.
            if (rspMsg.ResponseData == null)
            {
                rspMsg.ResponseData = Resources.AppProgramName;
            }
            return rspMsg;
        }
        #endregion

        #region Reset
        private void ResetToDefaultsHandler(
            OnlineResponseMessage response, 
            object userToken, 
            Response<object> callback)
        {
            callback(InterpretResetToDefaults(response, userToken));
        }

        /// <summary>
        /// Shared by the blocking and callback reset paths; an expected length of 0 means only the
        /// reply status is checked.
        /// </summary>
        private ResponseMessage<object> InterpretResetToDefaults(
            OnlineResponseMessage response,
            object userToken)
        {
            int dataIdx = 0;
            return InterpretBaseDpi<object>(response, userToken, 0, ref dataIdx);
        }

        /// <summary>
        /// Internal and static so other code in the assembly can build the same reset request; it
        /// is a SetAttributeSingle on the Password class with a one-byte reset-type payload.
        /// </summary>
        internal static DpiMessage GetResetToDefaults(byte portNumber, MessagePriority priority)
        {
            var msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = DpiService.SetAttributeSingle;
            msg.ClassNumber = DpiClass.Password;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.ProductResetVendorSpecific;
            msg.ServiceData = new byte[] { (byte)DpiResetType.VendorSpecificResetToDefault };
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region Language
        private void ReadLanguageHndlr(OnlineResponseMessage response, object userToken, Response<StdDrvLanguage> callback)
        {
            callback(InterpretLanguageRead(response, userToken));
        }

        /// <summary>
        /// One data byte is cast straight to StdDrvLanguage; a byte with no matching enum member
        /// still becomes an unnamed enum value.
        /// </summary>
        private ResponseMessage<StdDrvLanguage> InterpretLanguageRead(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<StdDrvLanguage> rspMsg = InterpretBaseDpi<StdDrvLanguage>(response, userToken, 1, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                rspMsg.ResponseData = (StdDrvLanguage)response.ResponseData[dataIdx];
            }
            return rspMsg;
        }

        private void WriteLanguageHndlr(OnlineResponseMessage response, object userToken, Response<StdDrvLanguage> callback)
        {
            callback(InterpretLanguageWrite(response, userToken));
        }

        /// <summary>
        /// An expected length of 0 means only the reply status is checked.
        /// </summary>
        private ResponseMessage<StdDrvLanguage> InterpretLanguageWrite(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<StdDrvLanguage> rspMsg = InterpretBaseDpi<StdDrvLanguage>(response, userToken, 0, ref dataIdx);
            // The requested language is set whether or not the write succeeded, so callers must
            // check ResultInfo rather than trust ResponseData alone.
            rspMsg.ResponseData = (StdDrvLanguage)response.UserToken;
            return rspMsg;
        }

        /// <summary>
        /// The service argument selects a read (GetAttributeSingle) or a write (SetAttributeSingle)
        /// of the same ProductLanguage attribute; the caller supplies ServiceData for a write.
        /// </summary>
        private static DpiMessage GetLanguageMessage(byte portNumber, MessagePriority priority, DpiService service)
        {
            DpiMessage msg = new DpiMessage();
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ServiceType = service;
            msg.ClassNumber = DpiClass.IdentityObject;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.ProductLanguage;
            msg.Priority = priority;
            
            return msg;

        }
        #endregion
        #region Supported Language List
        /// <summary>
        /// 0x0F Supported Language List
        /// </summary>
        private ResponseMessage<List<StdDrvLanguage>> InterpretSupportedLanguageListRead(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            // At least one data byte is required; each byte from dataIdx to the end of the reply
            // is treated as one language.
            ResponseMessage<List<StdDrvLanguage>> rspMsg = InterpretBaseDpi<List<StdDrvLanguage>>(response, userToken, 1, ref dataIdx);
            // The list is created before the success check, so the callback always gets a non-null
            // list, which is empty when the read fails.
            rspMsg.ResponseData = new List<StdDrvLanguage>();
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                // For example, two data bytes after the header give a list of two entries, in
                // reply order.
                for (int ii = dataIdx; ii < response.ResponseData.Length; ii++)
                {
                    rspMsg.ResponseData.Add((StdDrvLanguage)response.ResponseData[ii]);
                }

            }
            return rspMsg;
        }

        private void ReadSupportedLanguageListHndlr(OnlineResponseMessage response, object userToken, Response<List<StdDrvLanguage>> callback)
        {
            callback(InterpretSupportedLanguageListRead(response, userToken));
        }

        /// <summary>
        /// Requests the ProductLanguageList attribute of the identity object.
        /// </summary>
        private static DpiMessage GetSupportedLanguageListMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage Msg = new DpiMessage();
            Msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            Msg.ServiceType = DpiService.GetAttributeSingle;
            Msg.ClassNumber = DpiClass.IdentityObject;
            Msg.InstanceNumber = 0;
            Msg.AttributeNumber = DpiAttributeIds.ProductLanguageList;
            Msg.Priority = priority;
            return Msg;
        }

        #endregion

        #endregion
        #region ADC configuration sig
        private void ReadAdcConfigSigHandler(
            OnlineResponseMessage response,
            object userToken,
            Response<Guid> callback)
        {
            callback(InterpretAdcConfigSig(response, userToken));
        }

        /// <summary>
        /// The bytes before dataIdx are dropped and the rest are passed to Guid(byte[]), which
        /// throws unless exactly 16 bytes remain; the signature must therefore be the last data in
        /// the reply.
        /// </summary>
        private ResponseMessage<Guid> InterpretAdcConfigSig(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<Guid> rspMsg = InterpretBaseDpi<Guid>(response, userToken, 16, ref dataIdx);
            if (rspMsg.ResultInfo.IsSuccess)
            {//Interpret Response
                List<byte> rspData = new List<byte>(response.ResponseData);
                rspData.RemoveRange(0, dataIdx);
                rspMsg.ResponseData = new Guid(rspData.ToArray());
            }
            return rspMsg;
        }

        /// <summary>
        /// Public and static like the other signature and checksum builders, so it can be used
        /// without a translator instance.
        /// </summary>
        public static DpiMessage GetAdcConfigSigMessage(byte portNumber, MessagePriority priority)
        {
            DpiMessage Msg = new DpiMessage();
            Msg.ServiceType = DpiService.GetAttributeSingle;
            Msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            Msg.ClassNumber = DpiClass.IdentityObject;
            Msg.InstanceNumber = 0;
            Msg.AttributeNumber = DpiAttributeIds.ADCConfigurationSignature;
            Msg.Priority = priority;
            return Msg;
        }
        #endregion

        /// <summary>
        /// Reads the family text attribute only as a probe: only the result status is returned, and
        /// the reply data is ignored.
        /// </summary>
        public ResultInfo TestConnection(byte portNumber)
        {
            DpiMessage Msg = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber),
                ServiceType = DpiService.GetAttributeSingle,
                ClassNumber = DpiClass.IdentityObject,
                InstanceNumber = 0,
                AttributeNumber = DpiAttributeIds.ProductFamilyText
            };
            // Sends through Connection cast to CommConnection instead of base.SendSynchronous; the
            // cast throws if the connection is of another type.
            ResponseMessage rspMsg = ((CommConnection)base.Connection).SendSynchronous(Msg);
            return rspMsg.ResultInfo;
        }

        #region Extended Support Bits
        /// <summary>
        /// Uses the same request as the extended step in InterpretSupportBits, but decodes all four
        /// mapped extended flags.
        /// </summary>
        public void ReadExtendedSupportBits(byte portNumber, object userToken, MessagePriority priority, Response<DsiExtendedSupportBits> callback)
        {
            base.SendMessage<DsiExtendedSupportBits>(
                userToken,
                null,
                callback,
                ReadDsiExtendedSupportBitsHandler,
                MessageReadDsiExtendedSupportBits(portNumber, priority));
        }

        private void ReadDsiExtendedSupportBitsHandler(OnlineResponseMessage response, object userToken, Response<DsiExtendedSupportBits> callback)
        {
            callback(InterpretReadDsiExtendedSupportBits(response, userToken));
        }

        /// <summary>
        /// The reply is first validated as DpiProductExtendedSupportOptions and then copied into
        /// the DsiExtendedSupportBits result type.
        /// </summary>
        private ResponseMessage<DsiExtendedSupportBits> InterpretReadDsiExtendedSupportBits(OnlineResponseMessage response, object userToken)
        {
            int dataIdx = 0;
            ResponseMessage<DpiProductExtendedSupportOptions> rspMsg = InterpretBaseDpi<DpiProductExtendedSupportOptions>(
                response,
                userToken,
                8,
                ref dataIdx);
            // The success check below reads the ResultInfo of this copy, which is built from
            // rspMsg.
            ResponseMessage<DsiExtendedSupportBits> rtn = new ResponseMessage<DsiExtendedSupportBits>(rspMsg);
            if (rtn.ResultInfo.IsSuccess)
            {
                // Starting from 0 means a successful reply with none of the four known bits set
                // gives an empty flag set.
                DsiExtendedSupportBits outBits = 0;
                DpiProductExtendedSupportOptions productSupportOptions =
                    (DpiProductExtendedSupportOptions)BitConverter.ToUInt64(response.ResponseData, dataIdx);
                if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductExtendedSupportOptions.AlarmFlag))
                {
                    outBits |= DsiExtendedSupportBits.AlarmFlag;
                }
                if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductExtendedSupportOptions.NormalCloseDevice))
                {
                    outBits |= DsiExtendedSupportBits.NormallyCloseDevice;
                }
                if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductExtendedSupportOptions.LockInputPairsWithEntrySet))
                {
                    outBits |= DsiExtendedSupportBits.LockInputPairsWithEntrySet;
                }
                if (EnumHelper.IsBitSetUInt64(productSupportOptions, DpiProductExtendedSupportOptions.DoorTimerVariable))
                {
                    outBits |= DsiExtendedSupportBits.DoorTimerVariable;
                }
                rtn.ResponseData = outBits;
            }
            return rtn;
        }

        /// <summary>
        /// The extended-options request shared by ReadExtendedSupportBits and InterpretSupportBits.
        /// </summary>
        private static DpiMessage MessageReadDsiExtendedSupportBits(byte portNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.GetAttributeSingle;
            msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.LocalPort, true, portNumber);
            msg.ClassNumber = DpiClass.IdentityObject;
            msg.InstanceNumber = 0;
            msg.AttributeNumber = DpiAttributeIds.ProductExtendedSupportOptions;
            msg.Priority = priority;
            return msg;
        }
        #endregion
    }
}
