/*
 * Answers DSI parameter queries for a port from the device database that
 * DdbFileConnection.ParseDdbPort parses, not from a live drive. Each read method parses the port
 * first and returns or forwards any parse failure. Values, names, limits and enumeration labels
 * come from the SParameter entries keyed by parameter number. A number up to the port's last
 * parameter number that has no entry counts as reserved: its value is 0 and its name is a
 * language-specific "Reserved" text. GetDefinitionData builds a DsiParameterDescriptor through
 * GetDescriptor and can turn a bit enumeration into a Boolean, keeping the placeholder label
 * pattern in m_enumText between calls. BeginReadOnlineFull merges the definition and the value
 * into one DsiOnlineFull.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{

    /// <summary>
    /// DdbFileConnection, LoadNode and the caching come from the base classes; this class adds only
    /// the DSI parameter queries on top of that parsed data.
    /// </summary>
    internal class DsiParametersDdbTranslator : DdbTranslator, IDsiParametersTranslator
    {
        /// <summary>
        /// Static and shared by all instances; only GetDescriptor writes to it, to warn about
        /// 32-bit data types.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof (DsiParametersDdbTranslator));

        /// <summary>
        /// Placeholder label format that GetDefinitionData learned while checking bit enumerations.
        /// It is null until one is seen, and it is shared by every port and parameter this instance
        /// handles.
        /// </summary>
        private string m_enumText;

        /// <summary>
        /// Reserved-parameter names keyed by a language code that is matched against the parsed
        /// port's Language. It starts empty, so the plain "Reserved" text is used until Initialize
        /// finds a Reserved node.
        /// </summary>
        private SortedList<uint, string> m_reservedText = new SortedList<uint, string>();

        #region Overrides of CacheableObject

        /// <summary>
        /// Returns a bare instance of this exact type; DsiParametersDnoTranslator overrides this so
        /// its clones keep the derived type.
        /// </summary>
        protected override DataModel.Translator CloneWithoutData()
        {
            return new DsiParametersDdbTranslator();
        }

        protected override void Initialize()
        {
            base.Initialize();
            foreach (XmlNode node in LoadNode.ChildNodes)
            {
                // Only child elements named Reserved are read. If there are several, each one
                // replaces the text from the one before, so the last one wins.
                if (node.Name == "Reserved")
                {
                    m_reservedText = StdDrvHelper.GetStrings(node);
                }
            }
        }

        #endregion

        #region Implementation of IDsiParametersTranslator

        /// <summary>
        /// Gets the number of parameters in the device.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <returns></returns>
        public ResponseMessage<ushort> GetNumberOfParameters(byte portNumber)
        {
            // The port is parsed on every call, and a failure is wrapped and returned as it is.
            var ddbResponse = DdbFileConnection.ParseDdbPort(portNumber);
            if (!ddbResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<ushort>(ddbResponse);
            }
            var data = ddbResponse.ResponseData;
            // The count is the highest parameter number, not the number of entries in the
            // dictionary. For example, a port whose last number is 300 but which defines 250
            // entries reports 300; the 50 gaps are the reserved numbers.
            var response = new ResponseMessage<ushort>((ushort)data.DataTableStatistics.nLastParameterNumber, DateTime.UtcNow);
            return response;
        }

        /// <summary>
        /// Gets the value of the given parameter>
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="priority"></param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        public void GetValue(byte portNumber, ushort parameterNumber, object userToken, MessagePriority priority,
                                   Response<ushort> callback)
        {
            // Callback form of GetValue. The callback runs on the caller's thread before this
            // method returns, unlike BeginReadOnlineFull, which goes through ThreadInvoker.
            var ddbResponse = DdbFileConnection.ParseDdbPort(portNumber);
            if (!ddbResponse.ResultInfo.IsSuccess)
            {
                callback(new ResponseMessage<ushort>(userToken, ddbResponse.ResultInfo));
                return;
            }

            var data = ddbResponse.ResponseData;
            SParameter parameter;
            // A missing entry is not an error by itself: the port's last parameter number decides
            // whether the number is reserved or out of range.
            var ret = data.BaseParameterData.ParameterData.TryGetValue(parameterNumber, out parameter);
            if (!ret)
            {
                // not in the dictionary, but within the boundaries?
                if (parameterNumber <= data.DataTableStatistics.nLastParameterNumber)
                {
                    // make the default value the reserved value
                    callback(new ResponseMessage<ushort>(userToken, 0, DateTime.UtcNow));
                    return;
                }
                // A number beyond the last parameter throws here instead of reaching the callback,
                // so the caller must catch it.
                throw new ArgumentOutOfRangeException("Parameter " + parameterNumber + "does not exist");
            }
            // dwValue is cast down to ushort. In the default unchecked context 70000 becomes 4464,
            // keeping only the low 16 bits.
            var response = new ResponseMessage<ushort>(userToken, (ushort)parameter.dwValue, DateTime.UtcNow);
            callback(response);
        }

        /// <summary>
        /// Gets the value of the given parameter.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ResponseMessage<ushort> GetValue(byte portNumber, ushort parameterNumber, MessagePriority priority)
        {
            // Unlike the callback form, a parse failure is not passed on: the caller gets a value
            // of 0, built the same way as a normal result.
            var ddbResponse = DdbFileConnection.ParseDdbPort(portNumber);
            if (!ddbResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<ushort>(0, DateTime.UtcNow);
            }

            var data = ddbResponse.ResponseData;
            SParameter parameter;
            var ret = data.BaseParameterData.ParameterData.TryGetValue(parameterNumber, out parameter);
            if (!ret)
            {
                // not in the dictionary, but within the boundaries?
                if (parameterNumber <= data.DataTableStatistics.nLastParameterNumber)
                {
                    // make the default value the reserved value
                    return new ResponseMessage<ushort>(0, DateTime.UtcNow);
                }
                throw new ArgumentOutOfRangeException("Parameter " + parameterNumber + "does not exist");
            }
            var response = new ResponseMessage<ushort>((ushort)parameter.dwValue, DateTime.UtcNow);
            return response;
        }

        /// <summary>
        /// Sets the value of the given parameter.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="value">The value.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="priority"></param>
        /// <param name="callback">The callback, can be null.</param>
        /// <returns></returns>
        public void SetValue(byte portNumber, ushort parameterNumber, ushort value, object userToken, MessagePriority priority,
                                   Response<ushort> callback)
        {
            var response = new ResponseMessage<ushort>(userToken,
                                                       new ResultInfo(new ResultInfoErrorText()));
            ThreadInvoker.BeginInvoke(callback, response);
        }

        /// <summary>
        /// Sets the value of the given parameter.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="value">The value.</param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ResponseMessage<ushort> SetValue(byte portNumber, ushort parameterNumber, ushort value, MessagePriority priority)
        {
            return new ResponseMessage<ushort>(0, DateTime.UtcNow);
        }

        /// <summary>
        /// Begins reading the online data for the given parameter.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="userToken">The user token.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        public void BeginReadOnlineFull(byte portNumber, ushort parameterNumber, object userToken,
                                              Response<DsiOnlineFull> callback)
        {
            string name;
            string units;
            ushort minimum;
            ushort maximum;
            ushort defaultval;
            // Non-Unicode strings are requested, and the out values are filled even when the
            // descriptor part fails.
            var descResult = GetDefinitionData(portNumber, parameterNumber, false,
                                               out name, out units,
                                               out minimum, out maximum,
                                               out defaultval);
            if (!descResult.ResultInfo.IsSuccess)
            {
                if (null != callback)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<DsiOnlineFull>(descResult));
                }
                return;
            }

            // For a number beyond the last parameter, GetDefinitionData above still succeeds with
            // a reserved descriptor, but this call throws ArgumentOutOfRangeException straight to
            // the caller of BeginReadOnlineFull.
            var valueResult = GetValue(portNumber, parameterNumber, MessagePriority.Normal);
            if (!valueResult.ResultInfo.IsSuccess)
            {
                if (null != callback)
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<DsiOnlineFull>(valueResult));
                }
                return;
            }
            // Only reached when both lookups succeeded, so Descriptor and Value come from the same
            // parsed port.
            var fullInfo = new DsiOnlineFull
                               {
                                   Descriptor = descResult.ResponseData,
                                   Name = name,
                                   Units = units,
                                   Minimum = minimum,
                                   Maximum = maximum,
                                   Default = defaultval,
                                   Value = valueResult.ResponseData,
                               };
            var response = new ResponseMessage<DsiOnlineFull>(fullInfo, DateTime.UtcNow);
            if (null != callback)
            {
                // The callback is optional here and on both error paths, and the result is
                // delivered through ThreadInvoker.BeginInvoke, not inline.
                ThreadInvoker.BeginInvoke(callback, response);
            }
        }

        /// <summary>
        /// Gets the definition data for the given parameter.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="unicode">if set to <c>true</c> unicode strings should be used.</param>
        /// <param name="name">The name.</param>
        /// <param name="units">The units.</param>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <param name="defaultVal">The default value.</param>
        /// <returns></returns>
        public ResponseMessage<DsiParameterDescriptor> GetDefinitionData(byte portNumber, ushort parameterNumber,
                                                                               bool unicode, out string name,
                                                                               out string units, out ushort minimum,
                                                                               out ushort maximum, out ushort defaultVal)
        {
            // The out values are given defaults first, so every early return leaves empty strings
            // and zeros.
            name = string.Empty;
            units = string.Empty;
            minimum = 0;
            maximum = 0;
            defaultVal = 0;

            var parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<DsiParameterDescriptor>(parseResult);
            }
            SParameter parameter;
            // The bool result is ignored and a missing entry leaves parameter null. No bounds
            // check is made, so any number without an entry, even one beyond the last parameter,
            // gets the reserved name and descriptor below.
            parseResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(parameterNumber, out parameter);
            DsiParameterDescriptor descriptor;
            if (null == parameter)
            {
                const string reservedString = "Reserved";
                // If no Reserved text matches the port's language, the name falls back to the
                // plain "Reserved".
                if (!m_reservedText.TryGetValue((uint)parseResult.ResponseData.Language, out name))
                {
                    name = reservedString;
                }
                descriptor = new DsiParameterDescriptor(true, true, true, DsiParameterType.UnsignedShort, true, 1,1,1,0);
                    // the value is an unsigned short with a multiple of 1, base of 1, divisor of 1, and offset of 0
            }
            else
            {
                name = parameter.strParameterName;
                units = parameter.strEngUnits;
                // The 32-bit limits and initial value are cast down to ushort to fit the out
                // parameters.
                minimum = (ushort)parameter.dwMinValue;
                maximum = (ushort)parameter.dwMaxValue;
                defaultVal = (ushort)parameter.dwInitValue;

                ResultInfo result;
                // result is checked only after the bit-enumeration handling, because descriptor is
                // null whenever GetDescriptor rejects the data type.
                descriptor = GetDescriptor(parameter, out result);
                if (null != descriptor && EnumHelper.IsBitSetUInt32(descriptor.ParameterType, DsiParameterType.BitEnum))
                {
                    // The limits are narrowed again, to byte, for the enumeration call, and the
                    // progress task is created with nulls.
                    var toggleValResult = GetEnumerations(portNumber, parameterNumber, unicode, (byte)minimum, (byte)maximum, new ProgressTask(null, null));
                    if (!toggleValResult.ResultInfo.IsSuccess)
                    {
                        return new ResponseMessage<DsiParameterDescriptor>(toggleValResult);
                    }

                    // Stays false only if every label is a generated placeholder of the form
                    // "<prefix> <key>" rather than real text.
                    bool isRealValue = false;
                    const string format = "Bit {0}";
                    const string formatq = "? {0}";
                    const string formatqq = "??? {0}";
                    const string formatqqq = "?? {0}";
                    string uniqueFormat = null;
                    // Example: labels "Bit 0", "Bit 1" and "Bit 2" for keys 0 to 2 all match the
                    // first pattern, so the loop ends without a real value and the parameter
                    // becomes a Boolean. A label such as "Fault" sets isRealValue and stops the
                    // loop.
                    foreach (var valueMap in toggleValResult.ResponseData)
                    {
                        if (!ReferenceEquals(m_enumText, null))
                        {
                            // Once a pattern has been learned, only that pattern is accepted; any
                            // other label counts as real text.
                            if (valueMap.Value.Equals(string.Format(CultureInfo.InvariantCulture, m_enumText, valueMap.Key), StringComparison.InvariantCulture))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // The candidate patterns are tried in a fixed order, and uniqueFormat
                            // records the last one that matched.
                            if (valueMap.Value.Equals(string.Format(CultureInfo.InvariantCulture, format, valueMap.Key), StringComparison.InvariantCulture))
                            {
                                uniqueFormat = format;
                                continue;
                            }
                            if (valueMap.Value.Equals(string.Format(CultureInfo.InvariantCulture, formatq, valueMap.Key), StringComparison.InvariantCulture))
                            {
                                uniqueFormat = formatq;
                                continue;
                            }
                            if (valueMap.Value.Equals(string.Format(CultureInfo.InvariantCulture, formatqq, valueMap.Key), StringComparison.InvariantCulture))
                            {
                                uniqueFormat = formatqq;
                                continue;
                            }
                            if (valueMap.Value.Equals(string.Format(CultureInfo.InvariantCulture, formatqqq, valueMap.Key), StringComparison.InvariantCulture))
                            {
                                uniqueFormat = formatqqq;
                                continue;
                            }
                        }
                        // The first label that matches no pattern shows this is a real bit
                        // enumeration, so the BitEnum type is kept.
                        isRealValue = true;
                        break;
                    }
                    if (!isRealValue)
                    {
                        // If m_enumText was already set, uniqueFormat stayed null in the loop, so
                        // this line clears m_enumText again and the next call goes back to trying
                        // all four patterns. An empty label list also reaches here, with
                        // uniqueFormat null.
                        m_enumText = uniqueFormat;
                        // Every flag and scale factor is copied from the original descriptor; only
                        // the type changes to Boolean.
                        descriptor = new DsiParameterDescriptor(descriptor.ReadOnly, descriptor.ReadOnlyIfRunning, descriptor.Hidden,
                            DsiParameterType.Boolean, descriptor.RamOnly, descriptor.ScaleMultiplier,
                            descriptor.ScaleBase, descriptor.ScaleDivisor, descriptor.ScaleOffset);
                    }
                }
                // A failure from GetDescriptor returns its error text, but name, units and limits
                // have already been filled in from the entry.
                if(!result.IsSuccess)
                {
                    return new ResponseMessage<DsiParameterDescriptor>(result);
                }
            }
            var response = new ResponseMessage<DsiParameterDescriptor>(descriptor, DateTime.UtcNow);

            return response;
        }

        /// <summary>
        /// Gets the enumerations.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="unicode">if set to <c>true</c> unicode strings should be used.</param>
        /// <param name="minimumValue">The minimum.</param>
        /// <param name="maximumValue">The maximum.</param>
        /// <param name="progressTask"></param>
        /// <returns></returns>
        public ResponseMessage<List<KeyValuePair<byte, string>>> GetEnumerations(byte portNumber, ushort parameterNumber, bool unicode, byte minimumValue, byte maximumValue, ProgressTask progressTask)
        {
            // Only a parse failure and a missing entry are checked; the list returned is the
            // entry's EnumData.
            var parseResult = DdbFileConnection.ParseDdbPort(portNumber);
            if (!parseResult.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<KeyValuePair<byte, string>>>(new List<KeyValuePair<byte, string>>(), DateTime.UtcNow);
            }
            SParameter parameter;
            // An unknown parameter number is a failure. A parse failure returns an empty list
            // reported as success.
            if (!parseResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(parameterNumber, out parameter))
                return new ResponseMessage<List<KeyValuePair<byte, string>>>(new ResultInfo(new ResultInfoErrorText()));
            var response = new ResponseMessage<List<KeyValuePair<byte, string>>>(parameter.EnumData, DateTime.UtcNow);

            return response;
        }

        #endregion

        /// <summary>
        /// Maps a parsed entry onto a DsiParameterDescriptor. Byte- and word-sized types become
        /// bit/value enumerations, Booleans or 16-bit integers. REVISION, TCHAR, REAL, STRING and
        /// unknown types return null with an error in result, so callers must check both.
        /// </summary>
        internal static DsiParameterDescriptor GetDescriptor(SParameter parameter, out ResultInfo result)
        {
            result = ResultInfo.GetSuccessResult();
            // Writability is inverted into readOnly, while bRunEdit is passed straight through as
            // the read-only-while-running flag.
            var readOnly = !parameter.bWrite;
            var readOnlyIfRunning = parameter.bRunEdit;
            var hidden = parameter.bHidden;
            DsiParameterType dataType;
            // ReSharper disable RedundantCaseLabel
            switch(parameter.nDataType)
            {
                // Byte-sized values are Boolean unless bit-enumerated, which GetDefinitionData may
                // later turn into a Boolean again.
                case DtlsDataType.BOOL_8:
                case DtlsDataType.BYTE:
                    if (parameter.bBitEnumerated)
                    {
                        dataType = DsiParameterType.BitEnum;
                    }
                    else
                    {
                        dataType = DsiParameterType.Boolean;
                    }
                    break;
                // For 16-bit values, value enumeration takes priority over signedness.
                case DtlsDataType.WORD:
                case DtlsDataType.BOOL_16:
                    if (parameter.bEnumerated)
                    {
                        dataType = DsiParameterType.ValueEnum;
                    }
                    else if(parameter.bNotSigned)
                    {
                        dataType = DsiParameterType.UnsignedShort;
                    }
                    else
                    {
                        dataType = DsiParameterType.SignedShort;
                    }
                    break;
                // A DWORD is still described with the 16-bit types and only logs a warning; its
                // value is cast to ushort when read elsewhere in this class.
                case DtlsDataType.DWORD:
                    if (logger.IsWarnEnabled)
                    {
                        logger.Warn("DSI Parameter is DWORD: " + parameter.strParameterName);
                    }
                    if (parameter.bEnumerated)
                    {
                        dataType = DsiParameterType.ValueEnum;
                    }
                    else if (parameter.bNotSigned)
                    {
                        dataType = DsiParameterType.UnsignedShort;
                    }
                    else
                    {
                        dataType = DsiParameterType.SignedShort;
                    }
                    break;
                // BOOL_32 follows the byte-sized rules, with a warning.
                case DtlsDataType.BOOL_32:
                    if (logger.IsWarnEnabled)
                    {
                        logger.Warn("DSI Parameter is BOOL 32: " + parameter.strParameterName);
                    }
                    if (parameter.bBitEnumerated)
                    {
                        dataType = DsiParameterType.BitEnum;
                    }
                    else
                    {
                        dataType = DsiParameterType.Boolean;
                    }
                    break;
                // Each unsupported type returns null at once, and its name goes into the error
                // message.
                case DtlsDataType.REVISION:
                    result = new ResultInfo(new ResultInfoErrorText(Resources.ParameterInvalid_Header,
                                                                    string.Format(Resources.ParameterInvalid_Message2, parameter.nParameterNumber, "REVISION")));
                    return null;
                case DtlsDataType.TCHAR:
                    result = new ResultInfo(new ResultInfoErrorText(Resources.ParameterInvalid_Header,
                                                                    string.Format(Resources.ParameterInvalid_Message2, parameter.nParameterNumber, "TCHAR")));
                    return null;
                case DtlsDataType.REAL:
                    result = new ResultInfo(new ResultInfoErrorText(Resources.ParameterInvalid_Header,
                                                                    string.Format(Resources.ParameterInvalid_Message2, parameter.nParameterNumber, "REAL")));
                    return null;
                case DtlsDataType.STRING:
                    result = new ResultInfo(new ResultInfoErrorText(Resources.ParameterInvalid_Header,
                                                                    string.Format(Resources.ParameterInvalid_Message2, parameter.nParameterNumber, "STRING")));
                    return null;
                case DtlsDataType.UNKNOWN:
                default:
                    result = new ResultInfo(new ResultInfoErrorText(Resources.ParameterInvalid_Header,
                                                                    string.Format(Resources.ParameterInvalid_Message2, parameter.nParameterNumber, "UNKNOWN")));
                    return null;
            }
            // ReSharper restore RedundantCaseLabel
            var ramOnly = !parameter.bEEFlag;
            // A parameter is RAM-only when it has no EE flag or cannot be written. For example,
            // bEEFlag true with bWrite false still gives ramOnly true.
            ramOnly = ramOnly || !parameter.bWrite;
            var scaleMult = (ushort) parameter.dwMultValue;
            var scaleBase = (ushort) parameter.dwBaseValue;
            // The divisor includes the decimal precision: dwDivValue 1 and nPrecision 2 give 100,
            // which DsiScaledValue reads back as log10(100) = 2 decimal places.
            var scaleDiv = (ushort) (parameter.dwDivValue*Math.Pow(10.0, parameter.nPrecision));
            // The offset is cast to a signed 16-bit value, and the multiplier and base to ushort.
            var scaleOffset = (short) parameter.dwOffsetValue;

            return new DsiParameterDescriptor(readOnly, readOnlyIfRunning, hidden, dataType, ramOnly, scaleMult, scaleBase, scaleDiv, scaleOffset);
        }
    }

}
