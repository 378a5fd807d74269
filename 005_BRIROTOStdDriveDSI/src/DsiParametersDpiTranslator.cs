/*
 * Translates parameter requests for a drive into DPI messages on port-addressed paths and turns
 * the raw byte replies back into typed results. Value reads and writes use class 0x03 attribute
 * 0x09, sent either synchronously or asynchronously through a handler that hands the result to the
 * caller's callback. Definition reads fetch a full parameter record, in a fixed 68-byte layout or
 * a variable-length international layout chosen by the device's Unicode flag. InterpretDescriptor
 * then turns that record into a DsiParameterDescriptor with a type and scaling. Enumeration texts
 * are fetched one request per index between a minimum and maximum, with checks for cancellation.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DSI
{
    #region Class

    /// <summary>
    /// Builds and decodes the DPI parameter messages for the DSI parameter interface, using the
    /// send and interpret helpers of DsiCommTranslator. All device I/O goes through SendSynchronous
    /// or SendMessage; the class keeps no per-request state, apart from the cached Unicode flag.
    /// </summary>
    internal class DsiParametersDpiTranslator : DsiCommTranslator, IDsiParametersTranslator
    {
        #region Attributes

        /// <summary>
        /// One static logger for the class; the descriptor checks use it to warn about zero scaling
        /// factors and about scaling that refers to other parameters.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cache for the device's Unicode flag: null until first read, then fixed for the life of
        /// this instance.
        /// </summary>
        private bool? m_unicode = null;
        private bool Unicode
        {
            get
            {
                // The first access casts Owner to IDsiParameters and reads DeviceInfo.Unicode, so
                // Owner must be set and must implement that interface before any code reads this
                // property. Later reads return the cached value without going back to the owner.
                if (!m_unicode.HasValue) { m_unicode = ((IDsiParameters)Owner).DeviceInfo.Unicode; }
                return m_unicode.Value;
            }
        }

        #endregion

        #region Methods

        protected override Translator CloneWithoutData()
        {
            // Returns a brand-new translator, so the cached Unicode flag is not carried over and
            // the clone reads it again from its own owner when first needed.
            return new DsiParametersDpiTranslator();
        }

        public ResponseMessage<ushort> GetNumberOfParameters(byte portNumber)
        {
            // InterpretBaseDpi advances this index to where the service data starts in the
            // response bytes.
            int serviceDataIndex = 0;
            DpiMessage message = GetNumParamsMessage(portNumber);
            OnlineResponseMessage response = SendSynchronous(message);
            // Passes 2 as the expected service-data size; the count is read only on success, as a
            // UInt16 at the index that InterpretBaseDpi returns. On failure the error result comes
            // back with ResponseData left at its default.
            ResponseMessage<ushort> dpiResponse = InterpretBaseDpi<ushort>(
                response, null, 2, ref serviceDataIndex);
            if (dpiResponse.ResultInfo.IsSuccess)
            {
                dpiResponse.ResponseData = BitConverter.ToUInt16(
                    response.ResponseData, serviceDataIndex);
            }
            return dpiResponse;
        }

        /// <summary>
        /// Gets the value of a generic parameter
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <param name="userToken">User token passed to callback</param>
        /// <param name="priority">Priority</param>
        /// <param name="callback">Callback function</param>
        public virtual void GetValue(byte portNumber, ushort parameterNumber, object userToken,
            MessagePriority priority, Response<ushort> callback)
        {
            // Sends asynchronously with a null internal token; GetValueHndlr later decodes the
            // reply through InterpretGetValue and passes the caller's userToken to the callback.
            SendMessage<ushort>(userToken, null, callback, GetValueHndlr,
                GetValueMessage(portNumber, parameterNumber, priority));
        }

        public virtual ResponseMessage<ushort> GetValue(
            byte portNumber, ushort parameterNumber, MessagePriority priority)
        {
            // Blocking form of the read: sends, waits for the reply and decodes it with the same
            // InterpretGetValue logic that the asynchronous handler uses, so 8-bit and 16-bit
            // replies are handled the same way in both paths.
            return InterpretGetValue(SendSynchronous(GetValueMessage(portNumber, parameterNumber, priority)), null);
        }

        /// <summary>
        /// Sets the value of a generic parameter, asynchronously.
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <param name="value">Value to set</param>
        /// <param name="userToken">User token passed to callback</param>
        /// <param name="priority">Priority</param>
        /// <param name="callback">Callback function</param>
        public void SetValue(byte portNumber, ushort parameterNumber, ushort value,
            object userToken, MessagePriority priority, Response<ushort> callback)
        {
            // Starts from the read message so that path, class 0x03, instance, attribute 0x09 and
            // priority match a read exactly, then switches the service to a set.
            DpiMessage message = GetValueMessage(portNumber, parameterNumber, priority);
            message.ServiceType = DpiService.SetSingleAttribute;
            // The payload is the two bytes of the ushort in the host's byte order (low byte first
            // on little-endian machines).
            message.ServiceData = BitConverter.GetBytes(value);
            // SetValueHndlr reports the written value by unboxing response.UserToken as a ushort.
            // The value passed here as the second argument is what that handler expects to find
            // there.
            SendMessage<ushort>(userToken, value, callback, SetValueHndlr, message);
        }

        /// <summary>
        /// Sets the value of a generic parameter, synchronously.
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <param name="value">Value to set</param>
        /// <param name="priority">Priority</param>
        /// <returns>A response message containing the value that was set, or information about the error that occurred</returns>
        public ResponseMessage<ushort> SetValue(byte portNumber, ushort parameterNumber,
            ushort value, MessagePriority priority)
        {
            
            // Builds the same set request as the asynchronous overload.
            DpiMessage message = GetValueMessage(portNumber, parameterNumber, priority);
            message.ServiceType = DpiService.SetSingleAttribute;
            message.ServiceData = BitConverter.GetBytes(value);
            OnlineResponseMessage response = SendSynchronous(message);
            // Success or failure comes from the raw response; the reply payload is not parsed, and
            // ResponseData just echoes the value that was requested.
            return new ResponseMessage<ushort>(response) { ResponseData = value };
        }

        protected virtual string InvalidParamType()
        {
            // Format string that InterpretDescriptor fills with the parameter number when the
            // device reports a type it cannot map; it is virtual so derived translators can supply
            // different wording.
            return Properties.Resources.ParameterInvalid_Message;
        }

        /// <summary>
        /// Invokes a callback with online info about a parameter
        /// </summary>
        public void BeginReadOnlineFull(byte portNumber, ushort parameterNumber,
            object userToken, Response<DsiOnlineFull> callback)
        {
            // The work runs through ThreadInvoker.BeginInvoke, so this method returns at once and
            // the callback fires later on whatever thread the invoker uses.
            ThreadInvoker.BeginInvoke(new Action
                <byte, ushort, object, Response<DsiOnlineFull>>(
                (port, param, token, call) =>
                {
                    // Stays null unless every step succeeds, so a failed or faulted read reaches
                    // the callback with null data.
                    DsiOnlineFull fullInfo = null;
                    ResultInfo resultInfo = ResultInfo.GetSuccessResult();
                    // A placeholder reply stamped with the current UTC time, so the finally block
                    // has a ReceiveTimeStamp to report even if the read throws before a real reply
                    // is assigned.
                    ResponseMessage<DpiOfflineFull> response = new ResponseMessage
                        <DpiOfflineFull>(null, DateTime.UtcNow);
                    try
                    {
                        // The cached device flag picks the record format: the international read
                        // (attribute 0x16) carries variable-length names, and the plain read
                        // (attribute 0x06) uses a fixed 68-byte layout. This path does not fetch
                        // the separate extended descriptor that GetDefinitionData adds for plain
                        // reads.
                        if (Unicode)
                        {
                            response = InternationalOfflineReadFull(port, param);
                        }
                        else
                        {
                            response = OfflineReadFull(port, param);
                        }
                        if (!response.ResultInfo.IsSuccess)
                        {
                            resultInfo = response.ResultInfo;
                            // Returning from inside the try still runs the finally block, so the
                            // callback receives this error result.
                            return;
                        }

                        ResponseMessage<DsiParameterDescriptor> descriptor =
                            InterpretDescriptor(parameterNumber, response.ResponseData);
                        if (!descriptor.ResultInfo.IsSuccess)
                        {
                            resultInfo = descriptor.ResultInfo;
                            return;
                        }

                        // The 32-bit value and limits are cast to int for the online view;
                        // GetDefinitionData narrows the same fields to ushort instead.
                        fullInfo = new DsiOnlineFull
                        {
                            Name = response.ResponseData.ParameterName,
                            Units = response.ResponseData.Units,
                            Value = (int)response.ResponseData.ParameterValue,
                            Descriptor = descriptor.ResponseData,
                            Minimum = (int)response.ResponseData.Minimum,
                            Maximum = (int)response.ResponseData.Maximum,
                            Default = (int)response.ResponseData.Default,
                        };
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the read or decode becomes an ExceptionResult, so a
                        // failure inside the background work reaches the caller through the
                        // callback.
                        resultInfo = new ExceptionResult(ex);
                    }
                    finally
                    {
                        // A null callback is allowed; the work still runs and its result is simply
                        // dropped.
                        if (callback.IsNotNull())
                        {
                            // The callback fires once on every path (success, error result or
                            // exception), carrying the caller's token and the reply timestamp.
                            callback.Invoke(new ResponseMessage<DsiOnlineFull>(
                                token, resultInfo, fullInfo, response.ReceiveTimeStamp));
                        }
                    }
                }), portNumber, parameterNumber, userToken, callback);
        }

        public virtual ResponseMessage<DsiParameterDescriptor> GetDefinitionData(byte portNumber,
            ushort parameterNumber, bool unicode, out string name, out string units,
            out ushort minimum, out ushort maximum, out ushort defaultVal)
        {
            // The out values are set first so that they are defined on every early error return; a
            // caller gets empty strings and zeros whenever the result is not a success.
            name = string.Empty;
            units = string.Empty;
            minimum = 0;
            maximum = 0;
            defaultVal = 0;

            ResponseMessage<DpiOfflineFull> dpiFull;
            if (unicode)
            {
                // The international record already holds the extended descriptor (offset 48), so
                // no second request is needed on this path.
                dpiFull = InternationalOfflineReadFull(portNumber, parameterNumber);
            }
            else
            {
                dpiFull = OfflineReadFull(portNumber, parameterNumber);

                // The plain 68-byte record has no extended descriptor, so when its descriptor has
                // the ExtendedDescriptor bit set, attribute 0x15 is read in a second request and
                // attached to the record before interpretation.
                if (dpiFull.ResultInfo.IsSuccess &&
                    dpiFull.ResponseData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.ExtendedDescriptor))
                {
                    ResponseMessage<DpiParameterExtendedDescriptor> dpiExtended21 =
                        ReadExtendedDescriptor(portNumber, parameterNumber);
                    if (!dpiExtended21.ResultInfo.IsSuccess)
                    {
                        // A failed extended read ends the call with that error, even though the
                        // main record was read successfully.
                        return new ResponseMessage<DsiParameterDescriptor>(dpiExtended21);
                    }
                    dpiFull.ResponseData.DpiExtendedDescriptor = dpiExtended21.ResponseData;
                }
            }
            // Checks the main read for both branches; on the Unicode branch this is the only
            // check.
            if (!dpiFull.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DsiParameterDescriptor>(dpiFull);
            }

            ResponseMessage<DsiParameterDescriptor> descriptor =
                InterpretDescriptor(parameterNumber, dpiFull.ResponseData);
            if (!descriptor.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DsiParameterDescriptor>(descriptor);
            }

            // The result takes the timestamp of the device reply, not the time of interpretation.
            ResponseMessage<DsiParameterDescriptor> response =
                new ResponseMessage<DsiParameterDescriptor>(
                descriptor.ResponseData, dpiFull.ReceiveTimeStamp);
            name = dpiFull.ResponseData.ParameterName;
            units = dpiFull.ResponseData.Units;
            // Limits and default are stored as 32-bit values in the record and narrowed to ushort
            // here for the out parameters.
            minimum = (ushort)dpiFull.ResponseData.Minimum;
            maximum = (ushort)dpiFull.ResponseData.Maximum;
            defaultVal = (ushort)dpiFull.ResponseData.Default;

            return response;
        }

        /// <summary>
        /// Maps a raw parameter record to a DsiParameterDescriptor: chooses the DSI type from the
        /// DPI type and flag bits, replaces zero scaling factors with 1, and works out which
        /// optional fields are valid. It changes the Divisor, Base and Multiplier fields of the
        /// record passed in.
        /// </summary>
        private ResponseMessage<DsiParameterDescriptor> InterpretDescriptor(
            ushort parameterNumber, DpiOfflineFull dpiFullData)
        {
            // Determine type
            DsiParameterType type;
            // Only the Boolean8, Boolean16 and Int16 DPI types are accepted; every other type
            // returns an error result built from InvalidParamType, and no descriptor is produced.
            switch (dpiFullData.DpiDescriptor.ParameterType())
            {
                case DpiParameterType.Boolean8:
                case DpiParameterType.Boolean16:
                    // A Boolean parameter whose BitEnumerated bit is set becomes BitEnum;
                    // otherwise it is a plain Boolean.
                    if (dpiFullData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.BitEnumerated))
                    {
                        type = DsiParameterType.BitEnum;
                    }
                    else
                    {
                        type = DsiParameterType.Boolean;
                    }
                    break;
                case DpiParameterType.Int16:
                    // Order matters here: ValueEnumerated is tested before SignedInt16, so a
                    // signed parameter that is also value-enumerated reports ValueEnum.
                    if (dpiFullData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.ValueEnumerated))
                    {
                        type = DsiParameterType.ValueEnum;
                    }
                    else if (dpiFullData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.SignedInt16))
                    {
                        type = DsiParameterType.SignedShort;
                    }
                    else
                    {
                        type = DsiParameterType.UnsignedShort;
                    }
                    break;
                default:
                    return new ResponseMessage<DsiParameterDescriptor>(
                        new ResultInfo(new ResultInfoErrorText(Properties.Resources.ParameterInvalid_Header,
                        string.Format(InvalidParamType(), parameterNumber), null,
                        new string[] { Properties.Resources.ParameterInvalid_Solution1 })));
            }

            // Correct wrong scaling
            if (dpiFullData.Divisor == 0)
            {
                if (logger.IsWarnEnabled) { logger.Warn("Divisor of 0"); }
                // Zero divisor, base and multiplier values from the device are each replaced by 1
                // in the record, so the descriptor built below never carries a zero scaling
                // factor; each substitution is logged as a warning.
                dpiFullData.Divisor = 1;
            }
            if (dpiFullData.Base == 0)
            {
                if (logger.IsWarnEnabled) { logger.Warn("Base of 0"); }
                dpiFullData.Base = 1;
            }
            if (dpiFullData.Multiplier == 0)
            {
                if (logger.IsWarnEnabled) { logger.Warn("Multiplier of 0"); }
                dpiFullData.Multiplier = 1;
            }
            // Scaling that depends on other parameters is only logged. The descriptor still uses
            // the fixed Multiplier, Base, Divisor and Offset values from this record.
            if (dpiFullData.BaseParameter != 0
                || dpiFullData.MultiplierParameter != 0
                || dpiFullData.DivisorParameter != 0
                || dpiFullData.OffsetParameter != 0)
            {
                if (logger.IsWarnEnabled) { logger.Warn("Parameter Scaling references other parameters"); }
            }

            // Determine additional descriptors
            bool minValid =
                !dpiFullData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.MinimumDefined) ||
                dpiFullData.DpiDescriptor.ParameterType() == DpiParameterType.Boolean8;
            // Boolean8 parameters have minValid, defValid and extValid forced to true regardless
            // of their flag bits; maxValid always follows the MaximumDefined bit.
            bool maxValid = dpiFullData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.MaximumDefined);
            bool defValid =
                dpiFullData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.DefaultDefined) ||
                dpiFullData.DpiDescriptor.ParameterType() == DpiParameterType.Boolean8;
            bool extValid =
                dpiFullData.DpiExtendedDescriptor.IsBitSetUInt32(
                    DpiParameterExtendedDescriptor.SimpleNonVolatile) ||
                dpiFullData.DpiDescriptor.ParameterType() == DpiParameterType.Boolean8;

            // The divisor passed on includes the decimal places. For example, Divisor 1 with 2
            // decimal places gives 1 × 10² = 100, and Divisor 5 with 1 decimal place gives 50. The
            // result is cast back to ushort.
            return new ResponseMessage<DsiParameterDescriptor>(
                new DsiParameterDescriptor(minValid, maxValid, defValid, type,
                dpiFullData.DpiDescriptor.IsBitSetUInt32(DpiParameterDescriptor.Read),
                dpiFullData.Multiplier, dpiFullData.Base,
                (ushort)(
                dpiFullData.Divisor *
                Math.Pow(10, dpiFullData.DpiDescriptor.GetDecimalPlaces())),
                dpiFullData.Offset, extValid), DateTime.UtcNow);
        }

        /// <summary>
        /// Reads one enumeration text per index from minimum through maximum, inclusive, and
        /// returns them as index/text pairs in ascending order. Any failure or cancellation
        /// discards the texts already collected.
        /// </summary>
        public virtual ResponseMessage<List<KeyValuePair<byte, string>>> GetEnumerations(byte portNumber,
            ushort parameterNumber, bool unicode, byte minimum, byte maximum, ProgressTask progressTask)
        {
            // If minimum is greater than maximum neither loop runs, and a successful empty list is
            // returned.
            List<KeyValuePair<byte, string>> results = new List<KeyValuePair<byte,string>>();

            if (unicode)
            {
                // Unicode devices use enumeration class 0x29; the attribute number picks the
                // enumeration index and is set on each pass.
                DpiMessage message = GetInternationalEnumerationsMessage(portNumber, parameterNumber);
                // The counter is a ushort although the bounds are bytes, so maximum 255 still ends
                // the loop: i reaches 256, which fails i <= 255, instead of wrapping back to 0.
                for (ushort i = minimum; i <= maximum; i++)
                {
                    // A single message object is reused and changed for each index; this is only
                    // possible because each send is synchronous and finishes before the next
                    // change.
                    message.AttributeNumber = (byte)i;
                    OnlineResponseMessage response = SendSynchronous(message);
                    int respIdx = 0;
                    // Cancellation is checked after each request has returned, so a cancel takes
                    // effect between requests and the reply just received is thrown away.
                    if (progressTask.Cancel)
                    {
                        return new ResponseMessage<List<KeyValuePair<byte, string>>>(
                            ResultInfo.GetCanceledResult());
                    }
                    // -1 is passed as the expected length because Unicode enumeration texts vary
                    // in size; the string that follows is parsed from respIdx.
                    ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, -1, ref respIdx).ResultInfo;
                    if (!resultInfo.IsSuccess)
                    {
                        return new ResponseMessage<List<KeyValuePair<byte,string>>>(resultInfo);
                    }

                    string str = string.Empty;
                    // Unreadable text fails the whole call with the BadUnicodeText error instead
                    // of skipping that index.
                    if (DpiMessage.TryGetStringN(response.ResponseData, ref respIdx, out str))
                    {
                        str = str.ReplaceBadCharacters();
                        results.Add(new KeyValuePair<byte, string>((byte)i, str));
                    }
                    else
                    {
                        return new ResponseMessage<List<KeyValuePair<byte, string>>>(new ResultInfo(
                            new ResultInfoErrorText(Properties.Resources.BadUnicodeText_Header,
                            Properties.Resources.BadUnicodeText_Message)));
                    }
                }
                return new ResponseMessage<List<KeyValuePair<byte, string>>>(results, DateTime.UtcNow);
            }

            // Non-Unicode devices use enumeration class 0x05; each reply is expected to carry
            // exactly 12 bytes of text.
            DpiMessage intMessage = GetEnumerationsMessage(portNumber, parameterNumber);
            for (ushort i = minimum; i <= maximum; i++)
            {
                intMessage.AttributeNumber = (byte)i;
                OnlineResponseMessage response = SendSynchronous(intMessage);
                int respIdx = 0;
                if (progressTask.Cancel)
                {
                    return new ResponseMessage<List<KeyValuePair<byte, string>>>(
                        ResultInfo.GetCanceledResult());
                }
                // 12 is the expected service-data size for one fixed-width enumeration text.
                ResultInfo resultInfo = InterpretBaseDpi<int>(response, null, 12, ref respIdx).ResultInfo;
                if (!resultInfo.IsSuccess)
                {
                    return new ResponseMessage<List<KeyValuePair<byte, string>>>(resultInfo);
                }

                // Decodes all 12 bytes with the West European encoding from the service-data
                // offset; ReplaceBadCharacters is then applied to the resulting text.
                string str = OtherEncoding.WestEurope.GetString(response.ResponseData, respIdx, 12);
                str = str.ReplaceBadCharacters();
                results.Add(new KeyValuePair<byte, string>((byte)i, str));
            }
            return new ResponseMessage<List<KeyValuePair<byte, string>>>(results, DateTime.UtcNow);
        }

        #endregion

        #region Trigger Based Communication

        /// <summary>
        /// Reads the fixed-layout parameter record (class 0x03, attribute 0x06) for one parameter
        /// and decodes it by byte offset. The extended descriptor is not part of this layout and
        /// stays unset here.
        /// </summary>
        protected virtual ResponseMessage<DpiOfflineFull> OfflineReadFull(byte portNumber, ushort parameterNumber)
        {
            DpiMessage message = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.BusNumber, true, portNumber),
                ClassNumber = 0x03,
                InstanceNumber = parameterNumber,
                AttributeNumber = 0x06,
                ServiceType = DpiService.GetSingleAttribute,
            };
            OnlineResponseMessage response = SendSynchronous(message);
            int index = 0;
            // 68 is the expected record size; on success, index points at the first byte of the
            // record and every field below is read relative to it.
            ResultInfo resultInfo = DpiMessage.InterpretBaseDpi(response, 68, ref index);
            if (!resultInfo.IsSuccess)
            {
                // Returns the interpreted result info, not the one of the raw response.
                return new ResponseMessage<DpiOfflineFull>(resultInfo);
            }
            byte[] responseData = response.ResponseData;
            // Layout relative to index: descriptor, minimum, maximum and default as 32-bit words
            // at 0–15, name as 16 bytes at 16, units as 4 bytes at 32, the linked-parameter
            // numbers at 36–49, and the formula number as a single byte at 50. Help instance is at
            // 52, the value at 56, and multiplier, divisor, base and signed offset at 60–67. Bytes
            // 51, 54 and 55 are not read.
            DpiOfflineFull offlineFull = new DpiOfflineFull
            {
                DpiDescriptor = (DpiParameterDescriptor)BitConverter.ToUInt32(responseData, index + 0),
                Minimum = BitConverter.ToUInt32(responseData, index + 4),
                Maximum = BitConverter.ToUInt32(responseData, index + 8),
                Default = BitConverter.ToUInt32(responseData, index + 12),
                ParameterName = OtherEncoding.WestEurope.GetString(responseData, index + 16, 16),
                Units = OtherEncoding.WestEurope.GetString(responseData, index + 32, 4),
                OnlineMinParameter = BitConverter.ToUInt16(responseData, index + 36),
                OnlineMaxParameter = BitConverter.ToUInt16(responseData, index + 38),
                OnlineDefaultParameter = BitConverter.ToUInt16(responseData, index + 40),
                MultiplierParameter = BitConverter.ToUInt16(responseData, index + 42),
                DivisorParameter = BitConverter.ToUInt16(responseData, index + 44),
                BaseParameter = BitConverter.ToUInt16(responseData, index + 46),
                OffsetParameter = BitConverter.ToUInt16(responseData, index + 48),
                FormulaNumber = responseData[index + 50],
                HelpInstance = BitConverter.ToUInt16(responseData, index + 52),
                ParameterValue = BitConverter.ToUInt32(responseData, index + 56),
                Multiplier = BitConverter.ToUInt16(responseData, index + 60),
                Divisor = BitConverter.ToUInt16(responseData, index + 62),
                Base = BitConverter.ToUInt16(responseData, index + 64),
                Offset = BitConverter.ToInt16(responseData, index + 66),
            };
            return new ResponseMessage<DpiOfflineFull>(offlineFull, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Reads the 32-bit extended descriptor (class 0x03, attribute 0x15), which
        /// GetDefinitionData needs for plain-format devices.
        /// </summary>
        protected virtual ResponseMessage<DpiParameterExtendedDescriptor> ReadExtendedDescriptor(
            byte portNumber, ushort parameterNumber)
        {
            DpiMessage message = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.BusNumber, true, portNumber),
                ClassNumber = 0x03,
                InstanceNumber = parameterNumber,
                AttributeNumber = 0x15,
                ServiceType = DpiService.GetSingleAttribute,
            };
            OnlineResponseMessage response = SendSynchronous(message);
            int index = 0;
            // Checks for a 4-byte payload before the value is decoded.
            ResultInfo resultInfo = DpiMessage.InterpretBaseDpi(response, 4, ref index);
            if (!resultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiParameterExtendedDescriptor>(response.ResultInfo);
            }
            // InterpretUInt32Read decodes the same reply again to get the 32-bit word, which is
            // then cast to the extended descriptor type with its token, result and timestamp kept.
            var result = InterpretUInt32Read(response, null);
            return new ResponseMessage<DpiParameterExtendedDescriptor>(result.UserToken,
                result.ResultInfo, (DpiParameterExtendedDescriptor)result.ResponseData,
                result.ReceiveTimeStamp);
        }

        /// <summary>
        /// Reads the international parameter record (class 0x03, attribute 0x16), which has a
        /// 52-byte fixed header followed by the name and units as variable-length strings.
        /// </summary>
        protected virtual ResponseMessage<DpiOfflineFull> InternationalOfflineReadFull(
            byte portNumber, ushort parameterNumber)
        {
            DpiMessage message = new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.BusNumber, true, portNumber),
                ClassNumber = 0x03,
                InstanceNumber = parameterNumber,
                AttributeNumber = 0x16,
                ServiceType = DpiService.GetSingleAttribute,
            };
            OnlineResponseMessage response = SendSynchronous(message);
            int index = 0;
            // -1 is passed as the expected length because the name and units make the total size
            // vary.
            ResultInfo resultInfo = DpiMessage.InterpretBaseDpi(response, -1, ref index);
            if (!resultInfo.IsSuccess)
            {
                return new ResponseMessage<DpiOfflineFull>(resultInfo);
            }
            byte[] responseData = response.ResponseData;
            // The header matches the plain layout without the name and units fields: limits and
            // default at 0–15, linked parameters at 16–29, formula byte at 30, help instance at
            // 32, value at 36, and scaling at 40–47. The extended descriptor follows at 48, so
            // this record is complete without a second request.
            DpiOfflineFull offlineFull = new DpiOfflineFull
            {
                DpiDescriptor = (DpiParameterDescriptor)BitConverter.ToUInt32(responseData, index + 0),
                Minimum = BitConverter.ToUInt32(responseData, index + 4),
                Maximum = BitConverter.ToUInt32(responseData, index + 8),
                Default = BitConverter.ToUInt32(responseData, index + 12),
                OnlineMinParameter = BitConverter.ToUInt16(responseData, index + 16),
                OnlineMaxParameter = BitConverter.ToUInt16(responseData, index + 18),
                OnlineDefaultParameter = BitConverter.ToUInt16(responseData, index + 20),
                MultiplierParameter = BitConverter.ToUInt16(responseData, index + 22),
                DivisorParameter = BitConverter.ToUInt16(responseData, index + 24),
                BaseParameter = BitConverter.ToUInt16(responseData, index + 26),
                OffsetParameter = BitConverter.ToUInt16(responseData, index + 28),
                FormulaNumber = responseData[index + 30],
                HelpInstance = BitConverter.ToUInt16(responseData, index + 32),
                ParameterValue = BitConverter.ToUInt32(responseData, index + 36),
                Multiplier = BitConverter.ToUInt16(responseData, index + 40),
                Divisor = BitConverter.ToUInt16(responseData, index + 42),
                Base = BitConverter.ToUInt16(responseData, index + 44),
                Offset = BitConverter.ToInt16(responseData, index + 46),
                DpiExtendedDescriptor = (DpiParameterExtendedDescriptor)BitConverter.ToUInt32(responseData, index + 48),
            };
            // Moves past the 52-byte header to the first string; each TryGetStringN call then
            // advances index past the string it reads.
            index += 52;
            string str = string.Empty;
            // If a string cannot be parsed, that field keeps its default and the record is still
            // returned as a success.
            if (DpiMessage.TryGetStringN(responseData, ref index, out str))
            {
                offlineFull.ParameterName = str.ReplaceBadCharacters();
            }
            str = string.Empty;
            if (DpiMessage.TryGetStringN(responseData, ref index, out str))
            {
                offlineFull.Units = str.ReplaceBadCharacters();
            }
            return new ResponseMessage<DpiOfflineFull>(offlineFull, response.ReceiveTimeStamp);
        }

        /// <summary>
        /// Gets a message to get the value of a generic parameter
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <param name="priority">Priority</param>
        /// <returns>The message</returns>
        protected virtual DpiMessage GetValueMessage(
            byte portNumber, ushort parameterNumber, MessagePriority priority)
        {
            // Builds the request that reads a parameter's current value (class 0x03, attribute
            // 0x09) at the caller's priority; both SetValue overloads reuse it and then change the
            // service and payload.
            DpiMessage message = new DpiMessage();

            message.Path = DpiMessage.GetDpiPathSegment(
                PathSegmentType.BusNumber, true, portNumber);
            message.ClassNumber = 0x03;
            message.InstanceNumber = parameterNumber;
            message.AttributeNumber = 0x09;
            message.ServiceType = DpiService.GetSingleAttribute;
            message.Priority = priority;

            return message;
        }

        /// <summary>
        /// Gets a message to set the value of a generic parameter
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <param name="value">Value to set</param>
        /// <param name="priority">Priority</param>
        /// <returns>The message</returns>
        internal static DpiMessage SetValueMessage(
            byte portNumber, ushort parameterNumber, ushort value, MessagePriority priority)
        {
            // Builds a complete set request in one step, with the same addressing as
            // GetValueMessage plus the two-byte value payload; it is static, so it does not depend
            // on any translator instance.
            DpiMessage message = new DpiMessage();

            message.Path = DpiMessage.GetDpiPathSegment(
                PathSegmentType.BusNumber, true, portNumber);
            message.ClassNumber = 0x03;
            message.InstanceNumber = parameterNumber;
            message.AttributeNumber = 0x09;
            message.ServiceType = DpiService.SetSingleAttribute;
            message.Priority = priority;
            message.ServiceData = BitConverter.GetBytes(value);

            return message;
        }

        /// <summary>
        /// Gets a message to read the number of parameters
        /// </summary>
        /// <param name="portNumber">Port number</param>
        protected virtual DpiMessage GetNumParamsMessage(byte portNumber)
        {
            // Instance 0 and attribute 0 of class 0x03 address the parameter count instead of a
            // single parameter. No priority is set, so the message keeps the DpiMessage default.
            return new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.BusNumber, true, portNumber),
                ClassNumber = 0x03,
                InstanceNumber = 0x00,
                AttributeNumber = 0x00,
                ServiceType = DpiService.GetSingleAttribute,
            };
        }

        /// <summary>
        /// Creates a message to get an enumeration of a parameter
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <returns>The message</returns>
        protected virtual DpiMessage GetEnumerationsMessage(byte portNumber, ushort parameterNumber)
        {
            // The AttributeNumber is left unset here, because GetEnumerations writes the
            // enumeration index into it before each send.
            DpiMessage message = new DpiMessage();
            message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.BusNumber, true, portNumber);
            message.ClassNumber = 0x05;
            message.InstanceNumber = parameterNumber;
            // Enumeration reads are sent at low priority.
            message.Priority = MessagePriority.Low;
            message.ServiceType = DpiService.GetSingleAttribute;
            return message;
        }

        /// <summary>
        /// Creates a message to get an enumeration of a parameter
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <returns>The message</returns>
        protected virtual DpiMessage GetInternationalEnumerationsMessage(byte portNumber, ushort parameterNumber)
        {
            // Same as the plain enumeration message except for class 0x29, used for Unicode
            // devices.
            DpiMessage message = new DpiMessage();
            message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.BusNumber, true, portNumber);
            message.ClassNumber = 0x29;
            message.InstanceNumber = parameterNumber;
            message.Priority = MessagePriority.Low;
            message.ServiceType = DpiService.GetSingleAttribute;
            return message;
        }

        /// <summary>
        /// Creates a message to get the name of a parameter
        /// </summary>
        /// <param name="portNumber">Port number</param>
        /// <param name="parameterNumber">Parameter number</param>
        /// <returns>The message</returns>
        protected virtual DpiMessage GetNameMessage(byte portNumber, ushort parameterNumber)
        {
            // Same addressing as the value request, but attribute 0x0E.
            return new DpiMessage
            {
                Path = DpiMessage.GetDpiPathSegment(PathSegmentType.BusNumber, true, portNumber),
                ClassNumber = 0x03,
                InstanceNumber = parameterNumber,
                AttributeNumber = 0x0E,
                ServiceType = DpiService.GetSingleAttribute,
            };
        }

        /// <summary>
        /// Decodes a value reply into a ushort, accepting a one-byte or a two-byte payload.
        /// </summary>
        private ResponseMessage<ushort> InterpretGetValue(OnlineResponseMessage response, object userToken)
        {
            int serviceDataLength = 0;
            // Requires at least 1 byte of service data; despite its name, serviceDataLength ends
            // up holding the offset where the service data starts.
            ResponseMessage<ushort> result = InterpretBaseDpi <ushort>(response, userToken, 1, ref serviceDataLength);
            if (result.ResultInfo.IsSuccess)
            {
                // If fewer than two bytes follow that offset, the value is an 8-bit parameter and
                // its single byte is widened. For example, 5 response bytes with data at offset 4
                // gives 4 + 2 > 5, so byte 4 is returned as the value; with 6 bytes, bytes 4–5 are
                // read as a UInt16.
                if (serviceDataLength + 2 > response.ResponseData.Length)
                {
                    if (logger.IsWarnEnabled)
                    {
                        logger.Warn("Interpreting 8-bit parameter value as 16-bit");
                    }
                    result.ResponseData = response.ResponseData[serviceDataLength];
                }
                else
                {
                    result.ResponseData = BitConverter.ToUInt16(
                        response.ResponseData, serviceDataLength);
                }
            }
            return result;
        }

        /// <summary>
        /// Handler for receiving a get value message
        /// </summary>
        /// <param name="response">Response message</param>
        /// <param name="clientToken">Client token</param>
        /// <param name="callback">Client callback function</param>
        private void GetValueHndlr(OnlineResponseMessage response,
            object clientToken, Response<ushort> callback)
        {
            // Decodes the reply the same way as the synchronous GetValue and passes the client
            // token through, so the caller can match the callback to its request.
            callback(InterpretGetValue(response, clientToken));
        }

        /// <summary>
        /// Handler for receiving a set value message
        /// </summary>
        /// <param name="response">Response message</param>
        /// <param name="clientToken">Client token</param>
        /// <param name="callback">Client callback function</param>
        private void SetValueHndlr(OnlineResponseMessage response,
            object clientToken, Response<ushort> callback)
        {
            // The result status comes from the raw reply, and no payload is parsed.
            var responseOut = new ResponseMessage<ushort>(response);
            responseOut.UserToken = clientToken;
            // Unboxes the written value from the reply's UserToken; a null or non-ushort token
            // there would make this cast throw.
            responseOut.ResponseData = (ushort)response.UserToken;
            callback(responseOut);
        }

        #endregion

    }

    #endregion
}
