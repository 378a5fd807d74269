/*
 * Exposes a drive peripheral port's values to the data model, plus a few plain data types those
 * values carry. Each value class keeps its owning port, and its AsyncRead or AsyncWrite sends the
 * request to the owner's Translator. The caller's token and callback travel with the request
 * inside an UpdateToken. When the translator answers, a private callback unpacks that token, wraps
 * the result as KindredData with the receive time and the data's text, puts a value-specific
 * header on any error, and passes the result to the base ReadHandled or WriteHandled. The writable
 * values also turn comma-separated hex text into data through TryParse. The two port-mask values
 * report IsSupported as false until their Initialize has run against the owner's device info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    /// <summary>
    /// Write-only value for a user-set command: text is parsed by TryParse, accepted unchanged by
    /// Validate and sent through the owner's Translator by AsyncWrite.
    /// </summary>
    internal class DpiUserSetCommandValue : BasicWritableValue<UserSetCommandData>, IDpiUserSetCommandValue
    {
        /// <summary>
        /// Held as the concrete port class so the Translator and other owner members can be
        /// reached; Owner hands it out only as the interface.
        /// </summary>
        private DpiPeripheralPortClass m_owner;

        #region Public Parameters

        public IDpiPeripheralPortClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        #endregion

        #region Constructors

        public DpiUserSetCommandValue(DpiPeripheralPortClass owner)
            : base(owner)
        {
            m_owner = owner;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Expects "command,source,destination": the command as a UserSetCommand name or number,
        /// the other two as bare hex bytes (for example "1A" gives 26; a "0x" prefix is rejected).
        /// Parts after the third are ignored. A null string, fewer than three parts, an unknown
        /// command or a hex value above FF throws inside the try and comes back as an
        /// ExceptionResult.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<UserSetCommandData> data)
        {
            UserSetCommandData cmd = new UserSetCommandData();
            try
            {
                string[] parts = strData.Split(',');
                cmd.Command = (UserSetCommand)Enum.Parse(typeof(UserSetCommand), parts[0]);
                cmd.Source = byte.Parse(parts[1], System.Globalization.NumberStyles.HexNumber);
                cmd.Destination = byte.Parse(parts[2], System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception ex)
            {
                // The out parameter must be assigned on every path, so the failure result keeps
                // the raw text with no parsed value.
                data = new KindredData<UserSetCommandData>(null, strData);
                return new ExceptionResult(ex);
            }

            // Unlike GetFullData, this result carries no receive timestamp, because nothing has
            // been read from the device yet.
            data = new KindredData<UserSetCommandData>(cmd, strData);
            return ResultInfo.GetSuccessResult();

        }

        /// <summary>
        /// Accepts the data as it is; no checks are made.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override ValidateResponse<UserSetCommandData> Validate(UserSetCommandData data)
        {
            return new ValidateResponse<UserSetCommandData>(data);
        }

        /// <summary>
        /// This will start the asynchronous operation of writing the value
        /// If an error occurs in this function trying to write it is OK
        /// to send the callback because we are on the original thread that called us.
        /// After the operation has started and there is a error while processing it, then 
        /// we are on a different thread, and we must use the methods in this base class
        /// to handle the problem.
        /// </summary>
        /// <param name="data">The data to write</param>
        /// <param name="priority">The priority of the message queue item to write with</param>
        /// <param name="userToken">User provided token to identify the owner of the update request</param>
        /// <param name="callback">The method to call back when the operation is finished.</param>
        protected override void AsyncWrite(UserSetCommandData data, MessagePriority priority, object userToken, Response<KindredData<UserSetCommandData>> callback)
        {
            // The UpdateToken stores the caller's token and callback so WriteCallback can recover
            // both. The translator is given WriteCallback, not the caller's callback.
            m_owner.Translator.WriteUserSetCommandWrite(data, new UpdateToken<UserSetCommandData>(userToken, callback),
                priority, new Response<UserSetCommandData>(WriteCallback));
        }

        #endregion

        /// <summary>
        /// Runs when the translator finishes the write. It converts the raw response into the
        /// KindredData form the base class delivers to the original caller.
        /// </summary>
        private void WriteCallback(ResponseMessage<UserSetCommandData> response)
        {
            // The cast relies on AsyncWrite having passed an UpdateToken of this type. Any other
            // token object would throw InvalidCastException here.
            UpdateToken<UserSetCommandData> token = (UpdateToken<UserSetCommandData>)response.UserToken;
            // The wrapper is built from the raw response and so starts with its result info. The
            // token is then swapped back to the caller's own object so the caller sees the token
            // it passed in.
            ResponseMessage<KindredData<UserSetCommandData>> responseData = new ResponseMessage<KindredData<UserSetCommandData>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                // The timestamp attached to the data is the time the reply was received, not the
                // time it was requested.
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // Only the header is replaced, so the error message text from the translator is
                // kept. ResponseData stays unset on failure.
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantWriteUserSetCommandWrite_Header;
            }

            // The base class delivers the result to the caller's callback that was stored in the
            // token.
            base.WriteHandled(responseData, token.Callback);
        }

        /// <summary>
        /// Pairs the data with its timestamp and its ToString text. Every success path of the
        /// callbacks goes through here.
        /// </summary>
        protected override KindredData<UserSetCommandData> GetFullData(UserSetCommandData data, DateTime timeStamp)
        {
            return new KindredData<UserSetCommandData>(timeStamp, data, data.ToString());
        }
    }

    /// <summary>
    /// Readable and writable PortMask value. It is reported as supported only after Initialize
    /// finds both owner support and the SecurityAware option.
    /// </summary>
    internal class DpiPortMaskActiveValue : BasicReadWrite<PortMask>, IDpiPortMaskActiveValue
    {
        #region Private Variables

        private DpiPeripheralPortClass m_owner;
        /// <summary>
        /// Stays false until Initialize runs, so IsSupported reads false before then.
        /// </summary>
        private bool m_isSupported;

        #endregion

        #region Public Parameters

        public IDpiPeripheralPortClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        /// <summary>
        /// Specifies if the value is supported by the device
        /// </summary>
        /// <remarks>
        /// Set in the initialize function
        /// </remarks>
        /// <value>
        /// True if the owner is supported and the product is security aware.
        /// </value>
        public bool IsSupported
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_isSupported;
            }
        }
        #endregion

        #region Internal Functions
        /// <summary>
        /// Initialize the class
        /// </summary>
        internal void Initialize()
        {
            // Reads the owner's DeviceInfo, so it must be called only once the owner's support
            // state and extended support bits are known. Both conditions must hold for the value
            // to count as supported.
            m_isSupported = (m_owner.IsSupported && EnumHelper.IsBitSetUInt64(m_owner.DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.SecurityAware));
        }
        #endregion

        #region Constructors

        public DpiPortMaskActiveValue(DpiPeripheralPortClass owner)
            : base(owner)
        {
            m_owner = owner;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Expects "ports,key" in bare hex: the ports as a 16-bit value (for example "00FF" gives
        /// Ports 255) and the key as a byte. Any parse failure, a missing second part or an
        /// overflow is returned as an ExceptionResult.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<PortMask> data)
        {
            PortMask pm = new PortMask();
            try
            {
                string[] parts = strData.Split(',');
                pm.Ports = (PortMaskFlags)ushort.Parse(parts[0], System.Globalization.NumberStyles.HexNumber);
                // The key in the text must equal the Key the new PortMask reports after Ports is
                // set. A mismatch is not an exception; it returns an error with the
                // port-mask-active key message and no parsed data.
                if (pm.Key != byte.Parse(parts[1], System.Globalization.NumberStyles.HexNumber))
                {
                    data = new KindredData<PortMask>(null, strData);
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantReadPortMaskActive_Header, Resources.CantReadPortMaskActiveKey_Message));
                }
            }
            catch (Exception ex)
            {
                data = new KindredData<PortMask>(null, strData);
                return new ExceptionResult(ex);
            }

            data = new KindredData<PortMask>(pm, strData);
            return ResultInfo.GetSuccessResult();

        }

        /// <summary>
        /// Accepts the data as it is; no checks are made.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override ValidateResponse<PortMask> Validate(PortMask data)
        {
            return new ValidateResponse<PortMask>(data);
        }

        /// <summary>
        /// This will start the asynchronous operation of writing the value
        /// If an error occurs in this function trying to write it is OK
        /// to send the callback because we are on the original thread that called us.
        /// After the operation has started and there is a error while processing it, then 
        /// we are on a different thread, and we must use the methods in this base class
        /// to handle the problem.
        /// </summary>
        /// <param name="data">The data to write</param>
        /// <param name="priority">The priority of the message queue item to write with</param>
        /// <param name="userToken">User provided token to identify the owner of the update request</param>
        /// <param name="callback">The method to call back when the operation is finished.</param>
        protected override void AsyncWrite(PortMask data, MessagePriority priority, object userToken, Response<KindredData<PortMask>> callback)
        {
            // Same token pattern as the reads: the caller's token and callback ride inside the
            // UpdateToken, and WriteCallback receives the translator's reply.
            m_owner.Translator.WritePortMaskActive(data, new UpdateToken<PortMask>(userToken, callback),
                priority, new Response<PortMask>(WriteCallback));
        }

        /// <summary>
        /// Unpacks the UpdateToken, builds the timestamped result or sets the write error header,
        /// then hands the result to WriteHandled.
        /// </summary>
        private void WriteCallback(ResponseMessage<PortMask> response)
        {
            UpdateToken<PortMask> token = (UpdateToken<PortMask>)response.UserToken;
            ResponseMessage<KindredData<PortMask>> responseData = new ResponseMessage<KindredData<PortMask>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantWritePortMaskActive_Header;
            }

            base.WriteHandled(responseData, token.Callback);
        }

        protected override KindredData<PortMask> GetFullData(PortMask data, DateTime timeStamp)
        {
            return new KindredData<PortMask>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// Starts an asynchronous read through the translator. The result arrives in ReadCallback,
        /// not in the caller's callback directly.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<PortMask>> callback)
        {
            m_owner.Translator.ReadPortMaskActive(new UpdateToken<PortMask>(userToken, callback),
                priority, new Response<PortMask>(ReadCallback));
        }

        /// <summary>
        /// Mirror of WriteCallback for reads: it uses the read error header and ReadHandled, and
        /// its success data is timestamped with the receive time.
        /// </summary>
        private void ReadCallback(ResponseMessage<PortMask> response)
        {
            UpdateToken<PortMask> token = (UpdateToken<PortMask>)response.UserToken;
            ResponseMessage<KindredData<PortMask>> responseData = new ResponseMessage<KindredData<PortMask>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantReadPortMaskActive_Header;
            }

            base.ReadHandled(responseData, token.Callback);
        }

        #endregion
    }

    /// <summary>
    /// Pairs an allocation type with a device code. Two instances count as equal when both fields
    /// match.
    /// </summary>
    public class PortAllocationRead
    {
        public AllocationTypeFlags AllocationType { get; set; }

        public DeviceCode DeviceCode { get; set; }

        public override string ToString()
        {
            // Joins the two values' ToString forms with a comma, for example "type,code".
            // Enum-style values print as names where defined.
            return AllocationType.ToString() + "," + DeviceCode.ToString();
        }

        /// <summary>
        /// Returns false for null or for an object that is not a PortAllocationRead; otherwise both
        /// fields must be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            PortAllocationRead other = obj as PortAllocationRead;
            if(ReferenceEquals(other, null))
                return false;
            if(AllocationType != other.AllocationType ||
                DeviceCode != other.DeviceCode)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Puts the low byte of AllocationType in bits 0–7 and the low byte of DeviceCode in
            // bits 8–15. For example, 3 and 2 give 3 + (2 << 8) = 515. Instances that are equal
            // always get the same hash.
            return (byte)AllocationType + ((byte)DeviceCode << 8);
        }
    }

    /// <summary>
    /// Serializable driver description. The setters are private, so values come only from the
    /// three-argument constructor.
    /// </summary>
    [System.Serializable]
    public class DriverInfo
    {
        public ushort DriverCode { get; private set; }
        /// <summary>
        /// Signed byte, so it holds -128 to 127.
        /// </summary>
        public sbyte AdditionalSlots { get; private set; }
        public byte QuantityLimit { get; private set; }

        /// <summary>
        /// Leaves all three properties at zero.
        /// </summary>
        public DriverInfo()
        {
        }

        public DriverInfo(sbyte additionalSlots, ushort driverCode, byte quantityLimit)
        {
            AdditionalSlots = additionalSlots;
            DriverCode = driverCode;
            QuantityLimit = quantityLimit;
        }
    }

    /// <summary>
    /// The parameter list
    /// </summary>
    [System.Serializable]
    public class ParameterList : System.Collections.ObjectModel.ReadOnlyCollection<ushort>
    {
        #region Constructors

        /// <summary>
        /// Starts as an empty read-only list with Count 0.
        /// </summary>
        public ParameterList()
            : base(new List<ushort>())
        {
        }

        /// <summary>
        /// ReadOnlyCollection wraps the given list rather than copying it, so later changes to that
        /// list show through here.
        /// </summary>
        public ParameterList(IList<ushort> list)
            : base(list)
        {
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Builds the write payload: the count as one byte, a zero byte, then each value as two
        /// bytes in BitConverter's machine byte order. For example, on a little-endian machine
        /// {0x1234, 0x0005} gives 02 00 34 12 05 00.
        /// </summary>
        public byte[] GetBytesToWrite()
        {
            // The capacity is two bytes per value plus the two header bytes.
            List<byte> list = new List<byte>(this.Count() * 2 + 2);
            // The cast keeps only the low 8 bits of Count.
            list.Add(((byte)this.Count));
            list.Add(0);
            foreach (ushort value in this)
            {
                list.AddRange(BitConverter.GetBytes(value));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Writes the count as at least two hex digits, then each value as four hex digits after a
        /// comma. For example, {0x1234, 0x0005} gives "02,1234,0005", and an empty list gives "00".
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append(Count.ToString("X2"));
            foreach (ushort value in this)
            {
                str.Append("," + value.ToString("X4"));
            }
            return str.ToString();
        }
        #endregion
    }
    /// <summary>
    /// Read-only value holding SI reference and feedback information, fetched through the owner's
    /// Translator.
    /// </summary>
    internal class DpiSIClassReferenceAndFeedbackValue : BasicReadableValue<SIReferenceAndFeedbackInformation>, IDpiSIClassReferenceAndFeedbackValue
    {
        private DpiPeripheralPortClass m_owner;
        #region Public Parameters

        public IDpiPeripheralPortClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }
        #endregion

        #region Constructors
        public DpiSIClassReferenceAndFeedbackValue(DpiPeripheralPortClass owner)
            : base(owner)
        {
            m_owner = owner;
            // Seeds LastRead with a zeroed record and an empty-text result stamped
            // DateTime.MinValue, so a value exists before the first read completes.
            LastRead = new KindredData<SIReferenceAndFeedbackInformation>(DateTime.MinValue, new SIReferenceAndFeedbackInformation(0, 0, 0, 0, 0f, 0f, 0f, 0f, 0f, string.Empty, string.Empty));
        }
        #endregion

        protected override KindredData<SIReferenceAndFeedbackInformation> GetFullData(SIReferenceAndFeedbackInformation data, DateTime timeStamp)
        {
            return new KindredData<SIReferenceAndFeedbackInformation>(timeStamp, data, data.ToString());
        }

        #region Private Functions

        /// <summary>
        /// Starts the read. The UpdateToken carries the caller's token and callback through to
        /// ReadCallback.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<SIReferenceAndFeedbackInformation>> callback)
        {
            m_owner.Translator.ReadSIReferenceAndFeedbackInformation(new UpdateToken<SIReferenceAndFeedbackInformation>(userToken, callback),
                priority, new Response<SIReferenceAndFeedbackInformation>(ReadCallback));
        }

        /// <summary>
        /// Unpacks the token, timestamps successful data with the receive time or sets the SI read
        /// error header, then passes the result to ReadHandled.
        /// </summary>
        private void ReadCallback(ResponseMessage<SIReferenceAndFeedbackInformation> response)
        {
            UpdateToken<SIReferenceAndFeedbackInformation> token = (UpdateToken<SIReferenceAndFeedbackInformation>)response.UserToken;
            ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>> responseData = new ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantReadSIReferenceAndFeedbackInformation_Header;
            }

            base.ReadHandled(responseData, token.Callback);
        }

        #endregion
    }

    /// <summary>
    /// Port and preload pair. ToString prints them as two and eight hex digits, for example Port 3
    /// and Preload 1000 give "03,000003E8".
    /// </summary>
    public class ManualReferenceInformation
    {
        public byte Port { get; set; }

        public uint Preload { get; set; }

        public override string ToString()
        {
            return Port.ToString("X2") + "," + Preload.ToString("X8");
        }
    }

    /// <summary>
    /// Read-only value for manual reference information. Unlike the SI value, its constructor does
    /// not seed LastRead.
    /// </summary>
    internal class DpiManualReferenceInformationValue : BasicReadableValue<ManualReferenceInformation>, IDpiManualReferenceInformationValue
    {
        private DpiPeripheralPortClass m_owner;

        #region Public Parameters

        public IDpiPeripheralPortClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        #endregion

        #region Constructors
        
        public DpiManualReferenceInformationValue(DpiPeripheralPortClass owner)
            : base(owner)
        {
            m_owner = owner;
        }
        #endregion

        protected override KindredData<ManualReferenceInformation> GetFullData(ManualReferenceInformation data, DateTime timeStamp)
        {
            return new KindredData<ManualReferenceInformation>(timeStamp, data, data.ToString());
        }

        #region Private Functions

        /// <summary>
        /// Starts the read through the translator, with ReadCallback as the translator's response
        /// handler.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ManualReferenceInformation>> callback)
        {
            m_owner.Translator.ReadManualReferenceInformation(new UpdateToken<ManualReferenceInformation>(userToken, callback),
                priority, new Response<ManualReferenceInformation>(ReadCallback));
        }

        /// <summary>
        /// Same unpack-and-forward pattern, using the manual reference read error header on
        /// failure.
        /// </summary>
        private void ReadCallback(ResponseMessage<ManualReferenceInformation> response)
        {
            UpdateToken<ManualReferenceInformation> token = (UpdateToken<ManualReferenceInformation>)response.UserToken;
            ResponseMessage<KindredData<ManualReferenceInformation>> responseData = new ResponseMessage<KindredData<ManualReferenceInformation>>(response);
                responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantReadManualReferenceInformation_Header;
            }

            base.ReadHandled(responseData, token.Callback);
        }

        #endregion
    }

    /// <summary>
    /// Read-only status parameter list. Its LastRead can also be replaced directly through
    /// SetValue.
    /// </summary>
    internal class DpiStatusParameterListValue : BasicReadableValue<ParameterList>, IDpiStatusParameterListValue
    {
        private DpiPeripheralPortClass m_owner;


        #region Public Parameters

        public IDpiPeripheralPortClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        #endregion

        #region Constructors

        public DpiStatusParameterListValue(DpiPeripheralPortClass owner)
            : base(owner)
        {
            m_owner = owner;
        }
        #endregion

        /// <summary>
        /// Sets LastRead directly without contacting the device or invoking any callback. The
        /// stored data carries no text form, unlike results built by GetFullData.
        /// </summary>
        public void SetValue(DateTime timeStamp, ParameterList parameterList)
        {
            LastRead = new KindredData<ParameterList>(timeStamp, parameterList);
        }

        /// <summary>
        /// The text form comes from ParameterList.ToString, for example "02,1234,0005".
        /// </summary>
        protected override KindredData<ParameterList> GetFullData(ParameterList data, DateTime timeStamp)
        {
            return new KindredData<ParameterList>(timeStamp, data, data.ToString());
        }

        #region Private Functions

        /// <summary>
        /// Starts the status parameter list read, with ReadCallback as the translator's response
        /// handler.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ParameterList>> callback)
        {
            m_owner.Translator.ReadStatusParameterList(new UpdateToken<ParameterList>(userToken, callback),
                priority, new Response<ParameterList>(ReadCallback));
        }

        /// <summary>
        /// Unpacks the token and either timestamps the list or sets the status list read error
        /// header before calling ReadHandled.
        /// </summary>
        private void ReadCallback(ResponseMessage<ParameterList> response)
        {
            UpdateToken<ParameterList> token = (UpdateToken<ParameterList>)response.UserToken;
            ResponseMessage<KindredData<ParameterList>> responseData = new ResponseMessage<KindredData<ParameterList>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantReadStatusParameterList_Header;
            }

            base.ReadHandled(responseData, token.Callback);
        }

        #endregion
    }

    /// <summary>
    /// Read-only smart parameter list. It mirrors the status list value but uses its own translator
    /// call and error header.
    /// </summary>
    internal class DpiSmartParameterListValue : BasicReadableValue<ParameterList>, IDpiSmartParameterListValue
    {
        private DpiPeripheralPortClass m_owner;

        #region Public Parameters

        public IDpiPeripheralPortClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        #endregion

        #region Constructors

        public DpiSmartParameterListValue(DpiPeripheralPortClass owner)
            : base(owner)
        {
            m_owner = owner;
        }
        #endregion

        /// <summary>
        /// Replaces LastRead directly, with no device access, no callback and no text form.
        /// </summary>
        public void SetValue(DateTime timeStamp, ParameterList parameterList)
        {
            LastRead = new KindredData<ParameterList>(timeStamp, parameterList);
        }

        protected override KindredData<ParameterList> GetFullData(ParameterList data, DateTime timeStamp)
        {
            return new KindredData<ParameterList>(timeStamp, data, data.ToString());
        }

        #region Private Functions

        /// <summary>
        /// Starts the smart parameter list read through the translator.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ParameterList>> callback)
        {
            m_owner.Translator.ReadSmartParameterList(new UpdateToken<ParameterList>(userToken, callback),
                priority, new Response<ParameterList>(ReadCallback));
        }

        /// <summary>
        /// On success the list is timestamped with its receive time; otherwise the smart list read
        /// error header is set. The result then goes to ReadHandled.
        /// </summary>
        private void ReadCallback(ResponseMessage<ParameterList> response)
        {
            UpdateToken<ParameterList> token = (UpdateToken<ParameterList>)response.UserToken;
            ResponseMessage<KindredData<ParameterList>> responseData = new ResponseMessage<KindredData<ParameterList>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantReadSmartParameterList_Header;
            }

            base.ReadHandled(responseData, token.Callback);
        }

        #endregion
    }

    /// <summary>
    /// Read/write write-mask PortMask value. It has the same parse, support and callback rules as
    /// the port-mask-active value, but uses its own translator calls and resource texts.
    /// </summary>
    internal class DpiWriteMaskActiveValue : BasicReadWrite<PortMask>, IDpiWriteMaskActiveValue
    {
        #region Private Variables

        private DpiPeripheralPortClass m_owner;
        /// <summary>
        /// False until Initialize runs.
        /// </summary>
        private bool m_isSupported;

        #endregion

        #region Public Parameters

        public IDpiPeripheralPortClass Owner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_owner;
            }
        }

        /// <summary>
        /// Specifies if the value is supported by the device
        /// </summary>
        /// <remarks>
        /// Set in the initialize function
        /// </remarks>
        /// <value>
        /// True if the owner is supported and the product is security aware.
        /// </value>
        public bool IsSupported
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_isSupported;
            }
        }
        #endregion

        #region Internal Functions
        /// <summary>
        /// Initialize the class
        /// </summary>
        internal void Initialize()
        {
            // Requires the owner's DeviceInfo to be ready. Support needs both owner support and
            // the SecurityAware bit.
            m_isSupported = (m_owner.IsSupported && EnumHelper.IsBitSetUInt64(m_owner.DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.SecurityAware));
        }
        #endregion

        #region Constructors

        public DpiWriteMaskActiveValue(DpiPeripheralPortClass owner)
            : base(owner)
        {
            m_owner = owner;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Parses "ports,key" in bare hex. The key must equal the new PortMask's Key read after
        /// Ports is set; otherwise the result is the write-mask key error and no parsed data.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<PortMask> data)
        {
            PortMask pm = new PortMask();
            try
            {
                string[] parts = strData.Split(',');
                pm.Ports = (PortMaskFlags)ushort.Parse(parts[0], System.Globalization.NumberStyles.HexNumber);
                if (pm.Key != byte.Parse(parts[1], System.Globalization.NumberStyles.HexNumber))
                {
                    data = new KindredData<PortMask>(null, strData);
                    return new ResultInfo(new ResultInfoErrorText(Resources.CantReadWriteMaskActive_Header, Resources.CantReadWriteMaskActiveKey_Message));
                }
            }
            catch (Exception ex)
            {
                data = new KindredData<PortMask>(null, strData);
                return new ExceptionResult(ex);
            }

            data = new KindredData<PortMask>(pm, strData);
            return ResultInfo.GetSuccessResult();

        }

        /// <summary>
        /// Accepts the data as it is; no checks are made.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override ValidateResponse<PortMask> Validate(PortMask data)
        {
            return new ValidateResponse<PortMask>(data);
        }

        /// <summary>
        /// This will start the asynchronous operation of writing the value
        /// If an error occurs in this function trying to write it is OK
        /// to send the callback because we are on the original thread that called us.
        /// After the operation has started and there is a error while processing it, then 
        /// we are on a different thread, and we must use the methods in this base class
        /// to handle the problem.
        /// </summary>
        /// <param name="data">The data to write</param>
        /// <param name="priority">The priority of the message queue item to write with</param>
        /// <param name="userToken">User provided token to identify the owner of the update request</param>
        /// <param name="callback">The method to call back when the operation is finished.</param>
        protected override void AsyncWrite(PortMask data, MessagePriority priority, object userToken, Response<KindredData<PortMask>> callback)
        {
            // Sends the write through the translator, with the caller's token and callback carried
            // inside the UpdateToken.
            m_owner.Translator.WriteWriteMaskActive(data, new UpdateToken<PortMask>(userToken, callback),
                priority, new Response<PortMask>(WriteCallback));
        }

        /// <summary>
        /// Restores the caller's token, timestamps successful data or sets the write-mask write
        /// error header, then calls WriteHandled.
        /// </summary>
        private void WriteCallback(ResponseMessage<PortMask> response)
        {
            UpdateToken<PortMask> token = (UpdateToken<PortMask>)response.UserToken;
            ResponseMessage<KindredData<PortMask>> responseData = new ResponseMessage<KindredData<PortMask>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantWriteWriteMaskActive_Header;
            }

            base.WriteHandled(responseData, token.Callback);
        }

        protected override KindredData<PortMask> GetFullData(PortMask data, DateTime timeStamp)
        {
            return new KindredData<PortMask>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// Starts the write-mask read. The reply comes back through ReadCallback.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<PortMask>> callback)
        {
            m_owner.Translator.ReadWriteMaskActive(new UpdateToken<PortMask>(userToken, callback),
                priority, new Response<PortMask>(ReadCallback));
        }

        /// <summary>
        /// Same unpack pattern as the write path, but with the read error header and ReadHandled.
        /// </summary>
        private void ReadCallback(ResponseMessage<PortMask> response)
        {
            UpdateToken<PortMask> token = (UpdateToken<PortMask>)response.UserToken;
            ResponseMessage<KindredData<PortMask>> responseData = new ResponseMessage<KindredData<PortMask>>(response);
            responseData.UserToken = token.UserToken;

            if (response.ResultInfo.IsSuccess)
            {
                responseData.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                responseData.ResultInfo.ErrorMessage.Header = Resources.CantReadWriteMaskActive_Header;
            }

            base.ReadHandled(responseData, token.Callback);
        }

        #endregion
    }
}
