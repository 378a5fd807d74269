using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.DeviceLanguage
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    /// The readable and writable value for the device's language
    /// </summary>
    ///--------------------------------------------------------------------------------
    class DsiLanguageValue : IDsiLanguageValue
    {
        private DsiDeviceLanguageClass m_owner;
        private DsiLanguageRead m_langObj;
        private LanguageParameterSync m_paramSync;

        /// <summary>
        /// Maps each language to the raw parameter value written to the drive; m_valueLanguages
        /// holds the reverse direction. Both are filled together from the StdDrvLanguage nodes.
        /// </summary>
        private Dictionary<StdDrvLanguage, int>  m_languageValues = new Dictionary<StdDrvLanguage,int>();
        private Dictionary<int, StdDrvLanguage> m_valueLanguages = new Dictionary<int,StdDrvLanguage>();
        /// <summary>
        /// Stays null when the description has no LanguageParameter node or its number is not
        /// found; write and CanWrite then report an error.
        /// </summary>
        private IDsiParameterItem m_languageParameter = null;

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// The constructor
        /// </summary>
        ///--------------------------------------------------------------------------------
        public DsiLanguageValue(DsiDeviceLanguageClass owner)
        {
            m_owner = owner;
            // The cast requires the device's Language object to be a DsiLanguageRead.
            m_langObj = (DsiLanguageRead)owner.DeviceInfo.Language;
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Initialize the relationship with the parameter
        /// </summary>
        ///--------------------------------------------------------------------------------
        internal void Initialize()
        {
            // The parameter sync is created only when the connection is wholly offline, the
            // language is supported and a parameter was found; otherwise reads go only through
            // m_langObj.
            if (Owner.Connection.IsWhollyOffline() && Owner.IsSupported &&
                m_languageParameter.IsNotNull())
            {
                m_paramSync = new LanguageParameterSync(this, m_languageParameter,
                    m_languageValues, ParameterUpdated);
            }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Set the parameter to be associated with this value
        /// </summary>
        /// <param name="node">The XmlNode containing the parameter number.</param>
        ///--------------------------------------------------------------------------------
        internal void SetParameter(XmlNode node)
        {
            ushort param = 0;
            IDsiParameters parameters;
            // An unparsable number or an owner without a parameter set leaves m_languageParameter
            // null.
            if (UInt16.TryParse(node.InnerText, out param) && Owner.Owner.Data_TryGetValue(out parameters))
                parameters.Parameters.TryGetValue(param, out m_languageParameter);
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Add the(languages) that are available to this device.
        /// </summary>
        /// <param name="node">The XmlNode containing the language value.</param>
        ///--------------------------------------------------------------------------------
        internal void AddAvailableLanguage(XmlNode node)
        {
            int inValue;
            // Nodes whose text is not an integer are skipped. A missing or unparsable EnumValue
            // leaves byteValue 0, and the cast keeps only the low byte, so 257 maps to the same
            // language as 1.
            if (int.TryParse(node.InnerText, out inValue))
            {
                int byteValue;
                int.TryParse(node.Attributes["EnumValue"].Value, out byteValue);
                StdDrvLanguage language = (StdDrvLanguage)(byte)byteValue;
                // Add throws if two nodes give the same language or the same raw value.
                m_languageValues.Add(language, inValue);
                m_valueLanguages.Add(inValue, language);
            }
        }

        /// <summary>
        /// Called by the parameter sync; failed responses are dropped so LastRead keeps its
        /// previous value.
        /// </summary>
        private void ParameterUpdated(ResponseMessage<StdDrvLanguage> response)
        {
            if (!response.ResultInfo.IsSuccess)
                return;

            // Sets LastRead first so listeners reacting to the data-read event already see the new
            // value.
            m_langObj.SetLastRead_FireEvent(response.ResponseData, response.ReceiveTimeStamp);
            KindredData<StdDrvLanguage> fullData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            ((DsiDeviceInfo)m_langObj.Owner).FireDataRead(new DataChangingDatum(fullData, this, response.ResultInfo));
        }

        #region IDsiLanguageValue Members

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// The owner object
        /// </summary>
        ///--------------------------------------------------------------------------------
        public IDsiDeviceLanguageClass Owner
        {
            get { return m_owner; }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// The parameter for the language
        /// </summary>
        ///--------------------------------------------------------------------------------
        public IDsiParameterItem LanguageParameter
        {
            get { return m_languageParameter; }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Begin reading the current language for the device.
        /// </summary>
        /// <param name="priority">The priority of this message onthe comms queue.</param>
        /// <param name="userToken">A user defined value that will be returned with the
        /// response in the ResponseData.UserValue property.</param>
        /// <param name="callback">The callback function that will receive the response when
        /// the read completes.</param>
        ///--------------------------------------------------------------------------------
        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<StdDrvLanguage>> callback)
        {
            m_langObj.BeginRead(priority, userToken, callback);
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Synchronously reads the current language for the device.
        /// </summary>
        /// <param name="priority">The priority of this message onthe comms queue.</param>
        ///--------------------------------------------------------------------------------
        public ResponseMessage<KindredData<StdDrvLanguage>> SynchronousRead(MessagePriority priority)
        {
            return m_langObj.SynchronousRead(priority);
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Gets the last read data value.
        /// </summary>
        /// <value>The last read data value in the type of the value or null if the value was
        /// never read.</value>
        ///--------------------------------------------------------------------------------
        public KindredData<StdDrvLanguage> LastRead
        {
            get { return m_langObj.LastRead; }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>This interface allows for extracting just the non-generic data from IChangingValues</summary>
        ///--------------------------------------------------------------------------------
        KindredData IChangingValue.LastRead
        {
            get { return m_langObj.LastRead; }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Gets the EventSource for this value.
        /// </summary>
        /// <value>The EventSource that this value uses to notify of background changes.</value>
        /// <remarks>This EventSource is not guaranteed to be an EventSource of a particular
        /// object. It could be a minor object like the variable itself. So never use the
        /// EventSource to assume facts about the source. For instance, do not think you
        /// can cast it to a hardware device to get other comm information. Even if you
        /// know that the variable is read from a device it just means that is the device
        /// where that information lives. It doesn't directly ensure that is the device that
        /// is in fact the source of the EventSource.</remarks>
        ///--------------------------------------------------------------------------------
        public IEventSource EventSource
        {
            get { return m_langObj.EventSource; }
        }
        #endregion

        #region IReadable Members

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Begin reading the value from device
        /// </summary>
        /// <param name="priority">The priority of this message onthe comms queue.</param>
        /// <param name="userToken">A user defined value that will be returned with the
        /// response in the ResponseData.UserValue property.</param>
        /// <param name="callback">The callback function that will receive the response when
        /// the read completes.</param>
        ///--------------------------------------------------------------------------------
        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            ((IReadableValue)m_langObj).BeginRead(priority, userToken, callback);
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Determines if the Read can be performed
        /// </summary>
        ///--------------------------------------------------------------------------------
        public CanWorkResult CanRead()
        {
            return m_langObj.CanRead();
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Synchronously reads the value from the value's source.
        /// </summary>
        /// <param name="priority">The priority of this message onthe comms queue.</param>
        ///--------------------------------------------------------------------------------
        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return ((IReadableValue)m_langObj).SynchronousRead(priority);
        }

        #endregion

        #region IWritable Values

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Begins the write.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public void BeginWrite(StdDrvLanguage data, MessagePriority priority,
            object userToken, Response<KindredData<StdDrvLanguage>> callback)
        {
            int writeValue;

            // When transposing, the language's own numeric value is written as is; otherwise it
            // goes through the table from the device description.
            if (m_owner.TransposeParameterValues)
            {
                writeValue = (int)data;
            }
            else
            {
                // A language absent from the table fails through the callback, not by throwing, so
                // callers always get a response.
                if (!m_languageValues.TryGetValue(data, out writeValue))
                {
                    ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<StdDrvLanguage>>(new ResultInfo(new ResultInfoErrorText())));
                    return;
                }
            }
            if (m_languageParameter.IsNull())
            {
                // Both failure paths call back through ThreadInvoker like a normal completion.
                ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<StdDrvLanguage>>(new ResultInfo(new ResultInfoErrorText())));
                return;
            }

            // only the parameter is writable so pass off the the write to the parameter tree here
            m_languageParameter.InternalValue.BeginWrite(
                                            new DsiInternalValue(writeValue, m_languageParameter.Descriptor.ParameterType),
                                            priority,
                                    new UpdateToken<StdDrvLanguage>(userToken, callback),
                                    // call back to convert the response then callback to the
                                    // user
                                    new Response<KindredData<DsiInternalValue>>(
                                        r => WriteResponseComplete(r,data)));
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Determines if the write can be performed, in which case nothing is changed in the
        /// device.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public CanWorkResult CanWrite()
        {
            if (m_languageParameter.IsNull())
            {
                return new CanWorkResult(CanWork.No, new ResultInfoErrorText());
            }

            return m_languageParameter.InternalValue.CanWrite();
        }

        private void WriteResponseComplete(ResponseMessage<KindredData<DsiInternalValue>> response, StdDrvLanguage language)
        {
            // The cast relies on BeginWrite always passing an UpdateToken as the user token.
            var token = (UpdateToken<StdDrvLanguage>)response.UserToken;

            var converted = new ResponseMessage<KindredData<StdDrvLanguage>>(
                token.UserToken, response.ResultInfo,
                GetFullData(language, response.ReceiveTimeStamp), response.ReceiveTimeStamp);

            token.Callback(converted);
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Synchronously writes the value to the value's source.
        /// </summary>
        /// <param name="data">The data to be written.</param>
        /// <param name="priority">The priority of the message in the queue.</param>
        ///--------------------------------------------------------------------------------
        public ResponseMessage<KindredData<StdDrvLanguage>> SynchronousWrite(StdDrvLanguage data,
            MessagePriority priority)
        {
            int writeValue;

            if (m_owner.TransposeParameterValues)
            {
                writeValue = (int)data;
            }
            else
            {
                // Same mapping rules as BeginWrite, but failures are returned directly.
                if (!m_languageValues.TryGetValue(data, out writeValue))
                {
                    return new ResponseMessage<KindredData<StdDrvLanguage>>(new ResultInfo(new ResultInfoErrorText()));
                }
            }

            if (m_languageParameter.IsNull())
            {
                return new ResponseMessage<KindredData<StdDrvLanguage>>(new ResultInfo(new ResultInfoErrorText()));
            }

            // only the parameter is writable so pass off the the write to the parameter tree here
            var converted = m_languageParameter.InternalValue.SynchronousWrite(
                                    new DsiInternalValue(writeValue, m_languageParameter.Descriptor.ParameterType),
                                    priority);

            return new ResponseMessage<KindredData<StdDrvLanguage>>(
                converted.UserToken, converted.ResultInfo, GetFullData(data, converted.ReceiveTimeStamp),
                converted.ReceiveTimeStamp);
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Attempts to parse the string data into appropriate data for this object.
        /// </summary>
        /// <param name="strData">The string value to be parsed.</param>
        /// <param name="data">The KindredData with the value in its proper form.</param>
        ///--------------------------------------------------------------------------------
        public ResultInfo TryParse(string strData, out KindredData<StdDrvLanguage> data)
        {
            StdDrvLanguage language;
            // Accepts a language name first, then a plain byte number; a number is not checked
            // against the available languages here, Validate does that.
            if (strData.TryParseValueEnum(out language))
            {
                data = GetFullData(language, System.DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            byte byteDirection;
            // Numbers above 255 fail the byte parse and end in the error below.
            if (byte.TryParse(strData, out byteDirection))
            {
                data = GetFullData((StdDrvLanguage)byteDirection, System.DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            data = null;
            return new ResultInfo(
                    new ResultInfoErrorText(
                        CommonStrings.Header_InvalidValue(),
                        string.Format(Resources.LanguageErrorMessage, strData)));
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Determines if the data is valid.
        /// </summary>
        /// <param name="data">The data to be validated.</param>
        ///--------------------------------------------------------------------------------
        public ValidateResponse<StdDrvLanguage> Validate(StdDrvLanguage data)
        {
            int tempValue;

            // In transposed mode the parameter's own validation decides; this throws when no
            // language parameter was found.
            if (m_owner.TransposeParameterValues)
            {
                tempValue = (int)data;

                ValidateResponse<DsiInternalValue> response = m_languageParameter.InternalValue.Validate(new DsiInternalValue(tempValue, m_languageParameter.Descriptor.ParameterType));

                if (!response.ResultInfo.IsSuccess)
                    return new ValidateResponse<StdDrvLanguage>(response.ResultInfo);
            }
            else
            {
                // Without transposing, only languages listed in the device description are valid.
                if (!m_languageValues.TryGetValue(data, out tempValue))
                {
                    return new ValidateResponse<StdDrvLanguage>(new ValidateResultInfo(ValidateResult.OutOfRange, new ResultInfoErrorText()));
                }
            }

            return new ValidateResponse<StdDrvLanguage>(data);
        }

        #endregion

        #region IScaleableReadable Values
        ///--------------------------------------------------------------------------------
        /// <summary>
        /// This converts raw data to the full data which contains a scaled value which might
        /// be not supported by RCIeasy.
        /// </summary>
        /// <param name="data">The data value to create the full data from.</param>
        /// <param name="timeStamp">The time that the data was read.</param>
        ///--------------------------------------------------------------------------------
        public KindredData<StdDrvLanguage> GetFullData(StdDrvLanguage data, System.DateTime timeStamp)
        {
            // Falls back to the unknown language text when no local name exists for the value.
            string displayString = StdDrvHelper.ToLocalString(data) ?? Resources.UnknownLanguage;

            if (m_owner.TransposeParameterValues)
                displayString = m_languageParameter.GetFullScaledData((int)data, timeStamp).Value_String;

            // The raw value is stored as a byte, so language values are assumed to fit in 0 to
            // 255.
            return new KindredData<StdDrvLanguage>(timeStamp, data, displayString, (byte)(int)data);
        }

        #endregion

        #region IGraph Members

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Gets the printed text for a value.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Gets the data usage for how data should be displayed and edited (what type of)
        /// control to use.
        /// </summary>
        public DataUsage DataUsage
        {
            get { return DataUsage.Enumerated; }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Gets the <see cref="IReadableValue"/> object that data is read from. All
        /// <see cref="ITrendable"/> objects also implement <see cref="IReadableValue"/>, so
        /// those could just return themselves, but objects that trend data, such as an
        /// RCIEasy variable could have the <see cref="IReadValue"/> object be separate
        /// from the object that creates the trend.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public IReadableValue ReadSource
        {
            get { return m_langObj; }
        }
        #endregion

        ///--------------------------------------------------------------------------------
        /// <summary>
        /// Gets all languages which are available to select.
        /// </summary>
        ///--------------------------------------------------------------------------------
        public IEnumerable<StdDrvLanguage> AvailableLanguages
        {
            get
            {
                if (m_owner.TransposeParameterValues)
                {
                    // An enumerated parameter lists its own keys; otherwise every value from
                    // minimum to maximum is offered, each cut to a byte.
                    IDsiParameterEnumItem enumItem = m_languageParameter as IDsiParameterEnumItem;
                    if (enumItem.IsNotNull())
                    {
                        return enumItem.EnumValues.Keys.Cast<StdDrvLanguage>();
                    }
                    else
                    {
                        List<StdDrvLanguage> transposedLanguages = new List<StdDrvLanguage>();

                        // Example: a range of 0 to 3 gives four languages 0, 1, 2 and 3.
                        for (int i = m_languageParameter.MinimumInternalData.Value_Data.Value;
                            i <= m_languageParameter.MaximumInternalData.Value_Data.Value;
                            i++)
                        {
                            transposedLanguages.Add((StdDrvLanguage)(byte)i);
                        }

                        return transposedLanguages;
                    }
                }
                else
                {
                    // Order follows the dictionary's keys, not a guaranteed numeric order.
                    return m_languageValues.Keys;
                }
            }
        }
    }
}
