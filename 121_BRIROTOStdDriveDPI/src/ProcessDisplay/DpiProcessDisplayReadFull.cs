using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    /// <summary>
    /// A full-featured Read-Write value
    /// </summary>
    /// <remarks>
    /// This object is both a normal BasicReadWrite object as well as have the properties
    /// expected for the other indtances.
    /// To access that info you do it through Individual.FullAllInfo.[THING].
    /// </remarks>
    internal class DpiProcessDisplayReadFull : BasicReadWrite<DpiProcessDisplayFullAllInfo>,
        IDpiProcessDisplayReadFull
    {
        /// <summary>
        /// Kept as the concrete type so internal members such as LockObject and the per-field
        /// values can be reached.
        /// </summary>
        private DpiProcessDisplayInstance m_owner;
        /// <summary>
        /// The Basic Data Value constructor.  For plugin assemblies from within
        /// the project DLL
        /// </summary>
        /// <param name="owner">Data Manager object from the service.</param>
        public DpiProcessDisplayReadFull(DpiProcessDisplayInstance owner)
            : base(owner.m_owner)
        {
            // The base class gets the process display (the instance's owner), while this field
            // keeps the instance itself.
            m_owner = owner;
        }
        /// <summary>
        /// The Device Module Owner object with a device specific type.
        /// </summary>
        public IDpiProcessDisplayInstance Owner { get { return m_owner; } }
        /// <summary>
        /// Parsing Implimentation code for the given type.
        /// </summary>
        /// <param name="strData">the string to parse.</param>
        /// <param name="data">the strongly typed result of the parsing.</param>
        /// <returns></returns>
        public override ResultInfo TryParse(string strData, out KindredData<DpiProcessDisplayFullAllInfo> data)
        {
            // Parsing from text is not supported: the data carries only the raw string, and an
            // error result is always returned.
            data = new KindredData<DpiProcessDisplayFullAllInfo>(null, strData);
            return new ResultInfo(new ResultInfoErrorText());
        }
        //This is publsihed to the Melviza for tuning changes
        public override ValidateResponse<DpiProcessDisplayFullAllInfo> Validate(DpiProcessDisplayFullAllInfo data)
        {
            // A null input is replaced by a blank entry with empty text, so the checks below can
            // still run and will usually fail on parameter number 0.
            if (ReferenceEquals(data, null))
            {
                data = new DpiProcessDisplayFullAllInfo();
                data.CustomTextString = string.Empty;
            }
            // The parameter list comes from the device owner. A missing parameter class ends
            // validation with an out-of-range error.
            IDpiParameterClass paramClass;
            m_owner.m_owner.Owner.Data_TryGetValue(out paramClass);
            // The parameter number must be one the device defines; otherwise validation ends with
            // an out-of-range error.
            if (paramClass == null || !paramClass.Parameters.ContainsKey(data.ParameterNumber))
            {
                return new ValidateResponse<DpiProcessDisplayFullAllInfo>(new ValidateResultInfo(
                    ValidateResult.ErrorTerm,
                    new ResultInfoErrorText(Resources.InvalidResponse_Header,
                        string.Format(Resources.OutOfRange_Message2, data.ParameterNumber))));
            }
            //else do in device
            if (data.ScalingFactorValue > m_owner.Owner.ScaleFactorMax ||
                data.ScalingFactorValue < m_owner.Owner.ScaleFactorMin)
            {
                // The scale factor bounds are inclusive. For example, with Min -100 and Max 100,
                // both -100 and 100 pass and 101 fails.
                return new ValidateResponse<DpiProcessDisplayFullAllInfo>(new ValidateResultInfo(
                    ValidateResult.ErrorTerm,
                    new ResultInfoErrorText(Resources.InvalidResponse_Header,
                        string.Format(Resources.OutOfRange_Message2, data.ScalingFactorValue))));
            }
            //else do in device
            if (data.CustomTextString.Length > 8)
            {
                // Text up to 8 characters passes; 9 or more is rejected.
                return new ValidateResponse<DpiProcessDisplayFullAllInfo>(new ValidateResultInfo(
                    ValidateResult.ErrorTerm,
                    new ResultInfoErrorText(Resources.StringTooLong_Header,
                        string.Format(Resources.StringTooLong_Message, 16))));
            }
            // The data returned may be the replacement object built for a null input, not the
            // caller's reference.
            return new ValidateResponse<DpiProcessDisplayFullAllInfo>(data);
        }
        /// <summary>
        /// Asynchronous write driver.  Causes a backround process to request the value from the device.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="priority"></param>
        /// <param name="userToken"></param>
        /// <param name="callback"></param>
        protected override void AsyncWrite(DpiProcessDisplayFullAllInfo data, MessagePriority priority, object userToken,
            BRIROTO.BasicObjects.Response<KindredData<DpiProcessDisplayFullAllInfo>> callback)
        {
            // The international write uses a different translator call. It must stay in step with
            // AsyncRead and GetConfigID.
            if (m_owner.m_owner.IsInternational)
            {
                // The caller's token and callback go inside an UpdateToken, so WriteCallback can
                // take them back out.
                m_owner.m_owner.Translator.WriteInternationalReadFull(
                    Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.Instance,
                    data, new UpdateToken<DpiProcessDisplayFullAllInfo>(userToken, callback), priority,
                    new Response<DpiProcessDisplayFullAllInfo>(WriteCallback));
            }
            else
            {
                m_owner.m_owner.Translator.WriteFullAllInfo(
                    Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.Instance,
                    data, new UpdateToken<DpiProcessDisplayFullAllInfo>(userToken, callback), priority,
                    new Response<DpiProcessDisplayFullAllInfo>(WriteCallback));
            }
        }
        /// <summary>
        /// Gets the value data object from the input value.
        /// </summary>
        protected override KindredData<DpiProcessDisplayFullAllInfo> GetFullData(
            DpiProcessDisplayFullAllInfo data, DateTime timeStamp)
        {
            return new KindredData<DpiProcessDisplayFullAllInfo>(timeStamp, data);
        }
        /// <summary>
        /// Asynchronous read routine.  Asychronously sends a request to the service to perform a read.
        /// When the read is complete, the passed callback will be fired.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<DpiProcessDisplayFullAllInfo>> callback)
        {
            // The same international and standard split as the write path.
            if (m_owner.m_owner.IsInternational)
            {
                m_owner.m_owner.Translator.ReadInternationalReadFull(Owner.Owner.Port.Number,
                    Owner.Owner.IsVirtualDevice, m_owner.Instance,
                    new UpdateToken<DpiProcessDisplayFullAllInfo>(userToken, callback), priority,
                    new Response<DpiProcessDisplayFullAllInfo>(ReadCallback));
            }
            else
            {
                m_owner.m_owner.Translator.ReadFullAllInfo(Owner.Owner.Port.Number,
                    Owner.Owner.IsVirtualDevice, m_owner.Instance,
                    new UpdateToken<DpiProcessDisplayFullAllInfo>(userToken, callback), priority,
                    new Response<DpiProcessDisplayFullAllInfo>(ReadCallback));
            }
        }
        /// <summary>
        /// A callback handler for whenever  full read is done.
        /// </summary>
        /// <remarks>
        /// Called on BG Thread.  Sets the AI tag values.
        /// </remarks>
        /// <param name="readResponse"></param>
        /// <param name="callback"></param>
        /// <param name="readData"></param>
        protected override void OnReadDone(ResponseMessage<KindredData<DpiProcessDisplayFullAllInfo>> readResponse, Response<KindredData<DpiProcessDisplayFullAllInfo>> callback, DataChangingInfo readData)
        {
            // A copy of the incoming update list is made so the per-field entries can be added to
            // it.
            List<DataChangingDatum> data = new List<DataChangingDatum>(readData.UpdateData);
            ResultInfo resultInfo = readResponse.ResultInfo;
            // On a failed read the per-field values keep their old data and the update list is
            // passed on unchanged.
            if (resultInfo.IsSuccess)
            {
                //This is the important bit.
                lock (m_owner.LockObject)
                {
                    // All three per-field values get the same receive timestamp, and they are set
                    // together under the instance lock so readers never see a mix of old and new
                    // fields.
                    var value = readResponse.ResponseData.Value_Data;
                    var timestamp = readResponse.ReceiveTimeStamp;
                    //Parameter Instance Number
                    var pVal = new KindredData<UInt16>(timestamp, value.ParameterNumber);
                    m_owner.m_parameterInstanceNumber.LastRead = pVal;
                    data.Add(new DataChangingDatum(pVal, m_owner.m_parameterInstanceNumber, resultInfo));
                    //Scaling Factor Value
                    var sVal = new KindredData<Int16>(timestamp, value.ScalingFactorValue);
                    m_owner.m_scalingFactorValue.LastRead = sVal;
                    data.Add(new DataChangingDatum(sVal, m_owner.m_scalingFactorValue, resultInfo));
                    //Custom TextString
                    var cVal = new KindredData<string>(timestamp, value.CustomTextString);
                    m_owner.m_customTextString.LastRead = cVal;
                    data.Add(new DataChangingDatum(cVal, m_owner.m_customTextString, resultInfo));
                    //The basic full all info
                    readData = new DataChangingInfo(data);
                }
            }
            // The base handler runs after the per-field updates so its change notification
            // includes them.
            base.OnReadDone(readResponse, callback, readData);
        }
        /// <summary>
        /// Gets or sets the LastRead value (last successfully read data) that has arrived from the
        /// device. This property is used anytime the value last read from the device is requested.
        /// </summary>
        public override KindredData<DpiProcessDisplayFullAllInfo> LastRead
        {
            get
            {
                return base.LastRead;
            }
            // The change check uses DpiProcessDisplayFullAllInfo.Equals, which ignores leading and
            // trailing spaces in the text.
            protected set
            {
                //If the value is actually changing
                if (!EqualityComparer<DpiProcessDisplayFullAllInfo>.Default.Equals(
                    LastRead.Value_Data, value.Value_Data))
                {
                    // A config change is reported only when the value differs; the new value is
                    // stored either way.
                    Owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                }
              base.LastRead = value;
            }
        }
        /// <summary>
        /// A wrapper for callback so the correct signature will be passed down
        /// </summary>
        /// <param name="response"></param>
        private void WriteCallback(ResponseMessage<DpiProcessDisplayFullAllInfo> response)
        {
            // This undoes the UpdateToken wrapping done in AsyncWrite. It would fail to cast if
            // any other token type came back.
            var token = (UpdateToken<DpiProcessDisplayFullAllInfo>)response.UserToken;
            var finalResponse = new ResponseMessage<KindredData<DpiProcessDisplayFullAllInfo>>(response);
            finalResponse.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                // The written value is stored with the device's receive timestamp.
                finalResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                // Only the error header is replaced; the error body from the device response is
                // kept.
                finalResponse.ResultInfo.ErrorMessage.Header = Resources.CantWriteProcessDisplayFull_Header;
            }
            base.WriteHandled(finalResponse, token.Callback);
        }
        /// <summary>
        /// A wrapper for callback so the correct signature will be passed down
        /// </summary>
        /// <param name="response"></param>
        private void ReadCallback(ResponseMessage<DpiProcessDisplayFullAllInfo> response)
        {
            // This undoes the wrapping done in AsyncRead.
            var token = (UpdateToken<DpiProcessDisplayFullAllInfo>)response.UserToken;
            var finalResponse = new ResponseMessage<KindredData<DpiProcessDisplayFullAllInfo>>(response);
            finalResponse.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                //Trim the name
                response.ResponseData.CustomTextString =
                    response.ResponseData.CustomTextString.TrimNullWhite();
                finalResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                finalResponse.ResultInfo.ErrorMessage.Header = Resources.CantReadReadFull_Header;
            }
            base.ReadHandled(finalResponse, token.Callback);
        }
        /// <summary>
        /// Sets the last read.
        /// </summary>
        /// <param name="value"></param>
        internal void SetLastRead(KindredData<DpiProcessDisplayFullAllInfo> value)
        {
            LastRead = value;
        }

        /// <summary>
        /// This must give the same id as DpiProcessDisplayInstance.GetConfigId for the same
        /// instance.
        /// </summary>
        public DpiConfigId GetConfigID()
        {
            return m_owner.m_owner.IsInternational ? 
                (DpiConfigId)DpiProcessDisplayDpiTranslator.MessageReadIntnlFullAllInfo(
                Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.Instance, MessagePriority.Low) :
                (DpiConfigId)DpiProcessDisplayDpiTranslator.MessageReadFullAllInfo(
                Owner.Owner.Port.Number, Owner.Owner.IsVirtualDevice, m_owner.Instance, MessagePriority.Low);
        }

        public DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData)
        {
            // This converts the last read value to the plain data type, so something must have
            // been read, loaded or reset first.
            var toWrite = (DpiProcessDisplayFullAllInfo)LastRead;
            var id = GetConfigID();
            DpiConfigDataPiece dataPiece;
            // The result of this lookup is not checked. When no piece exists, dataPiece stays null
            // and is passed to the translator as null.
            requiredData.TryGetDataPiece(id, out dataPiece);
            byte[] vals = DpiProcessDisplayDpiTranslator.GetBytesForFullAllInfo(
                m_owner.m_owner.IsInternational, toWrite, dataPiece);
            return new DpiConfigDataPiece(id, vals,
                string.Format(Resources.DownloadingProcessDisplay, Owner.Instance),
                Resources.CantWriteProcessDisplayFull_Header);
        }

        /// <summary>
        /// This wraps a single value as a full process display config. Lower-numbered entries are
        /// left as null placeholders.
        /// </summary>
        public object SaveValueAsConfigData(KindredData d)
        {
            var kind = (KindredData<DpiProcessDisplayFullAllInfo>)d;
            var value = new ProcessDisplayConfigData
            {
                ProcessDisplays = new List<DpiProcessDisplayInstanceConfigData>()
            };
            // The list index matches the instance number. For example, instance 3 gives [null,
            // null, entry], with the entry at position 2 as the third item.
            for (int i = 1; i < ((DpiProcessDisplayInstance)Owner).Instance; i++)
                value.ProcessDisplays.Add(null);
            value.ProcessDisplays.Add( new DpiProcessDisplayInstanceConfigData
                {
                    CustomTextString = kind.Value_Data.CustomTextString,
                    ParameterInstanceNumber = kind.Value_Data.ParameterNumber,
                    ScalingFactorValue = kind.Value_Data.ScalingFactorValue,
                });
            // The result is pushed back into the owner's MELVIZA data before being returned.
            value.UpdateMelvizaData(Owner.Owner, true);
            return value;
        }
    }

    /// <summary>
    /// The data type for the input instance.
    /// </summary>
    [Serializable]
    public class DpiProcessDisplayFullAllInfo
    {
        /// <summary>
        /// Gets or sets the Parameter Instance Number data.
        /// </summary>
        public UInt16 ParameterNumber { get; set; }
        /// <summary>
        /// Gets or sets the Scaling Factor Value data.
        /// </summary>
        public Int16 ScalingFactorValue { get; set; }
        /// <summary>
        /// Gets or sets the Custom Text String data.
        /// </summary>
        public string CustomTextString { get; set; }
        /// <summary>
        /// The hash includes the untrimmed text, while Equals trims it, so two values that are
        /// equal can still hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(ParameterNumber, ScalingFactorValue, CustomTextString);
        }
        public override bool Equals(object obj)
        {
            // The cast gives null for other types, so those compare as not equal.
            var o = obj as DpiProcessDisplayFullAllInfo;
            if (ReferenceEquals(this, o))
                return true;
            if (o == null)
                return false;
            // This throws when either CustomTextString is null.
            return ParameterNumber == o.ParameterNumber &&
                ScalingFactorValue == o.ScalingFactorValue &&
                CustomTextString.Trim() == o.CustomTextString.Trim();
        }
    }
}
