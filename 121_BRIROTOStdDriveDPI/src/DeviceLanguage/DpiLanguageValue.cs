/*
 * Exposes a drive's display language as a readable and writable value. Reads and writes go through
 * the owner's translator and return through callbacks that wrap the raw language in KindredData
 * with a printed name. Initialize must run first: it picks a starting language from the current UI
 * culture and decides WriteEnabled. ParametersInitialized then builds a LanguageParameterSync on a
 * wholly offline connection, which keeps a drive parameter in step with the language. A successful
 * write also marks the sibling "language was selected" value and pushes the new language to that
 * sync, and the value converts to and from configuration data pieces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
   internal class DpiLanguageValue : BasicReadWrite<StdDrvLanguage>, IDpiLanguageValue
   {
      #region Fields

      /// <summary>
      /// Concrete owner; it supplies the translator, the port number, the device info and the
      /// sibling LanguageWasSelected value.
      /// </summary>
      private readonly DpiDeviceLanguageClass m_owner;

      /// <summary>
      /// Parameter looked up by m_paramNum; it stays null when the number is 0 or not found, and is
      /// handed to the sync as null.
      /// </summary>
      private IDpiParameterInstance           m_paramItem;

      /// <summary>
      /// A value of 0 means no parameter is linked, so InitParamSync skips the lookup.
      /// </summary>
      private ushort                          m_paramNum;

      /// <summary>
      /// Built at most once by InitParamSync, and it stays null while the connection is not wholly
      /// offline or writes are disabled.
      /// </summary>
      private LanguageParameterSync           m_paramSync;

      /// <summary>
      /// Language map passed to Initialize and handed unchanged to the sync; its first key also
      /// serves as the fallback starting language.
      /// </summary>
      private Dictionary<StdDrvLanguage, int> m_parameterLanguages;

      #endregion

      #region Private Methods

      /// <summary>
      /// Called from ParametersInitialized and again after each successful write, so a sync appears
      /// the first time all three conditions hold. The null check stops it from being rebuilt
      /// later.
      /// </summary>
      private void InitParamSync()
      {
         if (m_paramSync.IsNull() && WriteEnabled && Owner.Connection.IsWhollyOffline())
         {
            if (m_paramNum > 0)
            {
               // Reaches the parameter collection through the owner's owner, so the collection
               // must be populated before this runs.
               IDpiParameterClass parmOwner = Owner.Owner.Data_GetValue<IDpiParameterClass>();

               parmOwner.Parameters.TryGetValue(m_paramNum, out m_paramItem);
            }
            // The sync calls back into ParameterUpdated when the parameter changes.
            m_paramSync = new LanguageParameterSync(this, m_paramItem, m_parameterLanguages, ParameterUpdated);
         }
      }

      #endregion

      #region Constructors

      public DpiLanguageValue(DpiDeviceLanguageClass owner)
         : base(owner)
      {
         m_owner = owner;

         // Sets a NotSelected value with a MinValue timestamp, so LastRead has data (printed as
         // the unknown-language text) before Initialize runs.
         base.LastRead = GetFullData(StdDrvLanguage.LanguageCode_NotSelected, DateTime.MinValue);
      }

      #endregion

      #region IDpiLanguageValue Members

      public void Initialize(ushort parameter, Dictionary<StdDrvLanguage, int> parameterLanguages)
      {
         m_parameterLanguages = parameterLanguages;

         m_paramNum = parameter;

         // The starting language follows the UI culture. If the LCID has no mapping, the first key
         // of parameterLanguages in dictionary enumeration order is used, and Normal is used when
         // the map is empty.
         int lcid          = CultureInfo.CurrentUICulture.LCID;
         StdDrvLanguage lang;
         if (!DpiDisplayLanguage.TryGetLanguageForLcid(lcid, out lang))
         {
            if (parameterLanguages.Count > 0)
               lang = parameterLanguages.Keys.First();
            else
               lang = StdDrvLanguage.LanguageCode_Normal; // We have nothing.
         }

         // Because the constructor stored NotSelected, any other language chosen here makes the
         // LastRead setter report a config change stamped DateTime.MinValue.
         base.LastRead = GetFullData(lang, DateTime.MinValue);

         // Writing is disabled when the ReadOnly option bit is set or the device is a peripheral.
         WriteEnabled = !EnumHelper.IsBitSetUInt64(m_owner.DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.LanguageCode_ReadOnly);
         WriteEnabled &= !m_owner.DeviceInfo.SupportBits.IsPeripheral;

         // Offline with no offline languages also disables writing. Since InitParamSync requires
         // WriteEnabled, no parameter sync is built in that case.
         if (Owner.Connection.IsWhollyOffline() && Owner.SupportedLanguages.OfflineLanguages.Count == 0)
         {
            WriteEnabled = false;
         }
      }

      public void ParametersInitialized()
      {
         InitParamSync();
      }

      /// <summary>
      /// Failed parameter responses are ignored. A success updates LastRead with the response's
      /// timestamp and raises the owner's data-read event so listeners see the change.
      /// </summary>
      private void ParameterUpdated(ResponseMessage<StdDrvLanguage> response)
      {
         if (!response.ResultInfo.IsSuccess)
            return;

         KindredData<StdDrvLanguage> lastRead = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
         LastRead = lastRead;
         m_owner.FireDataRead(new DataChangingDatum(lastRead, this, response.ResultInfo));
      }

      #endregion

      #region Abstract BasicReadWrite Members

      #region Read Overrides

      protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<StdDrvLanguage>> callback)
      {
         // UpdateToken bundles the caller's token and callback so ReadCallback can unwrap them
         // after the translator replies.
         m_owner.Translator.ReadLanguage(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<StdDrvLanguage>(userToken, callback), priority, ReadCallback);
      }

      private void ReadCallback(ResponseMessage<StdDrvLanguage> response)
      {
         // The cast relies on AsyncRead having passed an UpdateToken<StdDrvLanguage> as the user
         // token.
         UpdateToken<StdDrvLanguage> token = (UpdateToken<StdDrvLanguage>)response.UserToken;

         ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
      }

      public override KindredData<StdDrvLanguage> LastRead
      {
         get
         {
            return base.LastRead;
         }
         protected set
         {
            // The lock keeps the compare and the store together. ConfigValueChanged fires only
            // when the language itself changes, not when only the timestamp is refreshed.
            lock (this)
            {
               if (base.LastRead.Value_Data != value.Value_Data)
               {
                  Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
               }
               base.LastRead = value;
            }
         }
      }

      #endregion

      #region Write Overrides
      
      public IDpiDeviceLanguageClass Owner
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            return m_owner;
         }
      }

      public bool WriteEnabled { get; private set; }

      public override CanWorkResult CanWrite()
      {
         // Any reason WriteEnabled is false, including read-only or offline without languages,
         // produces this same peripheral header and message.
         if (!WriteEnabled)
         {
            return new CanWorkResult(new ResultInfoErrorText(Resources.WriteLangPeriph_Header, Resources.WriteLangPeriph_Message));
         }
         return base.CanWrite();
      }

      protected override void AsyncWrite(StdDrvLanguage data, MessagePriority priority, object userToken, Response<KindredData<StdDrvLanguage>> callback)
      {
         m_owner.Translator.WriteLanguage(m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<StdDrvLanguage>(userToken, callback), priority, WriteCallback);
      }

      private void WriteCallback(ResponseMessage<StdDrvLanguage> response)
      {
         UpdateToken<StdDrvLanguage> token = (UpdateToken<StdDrvLanguage>)response.UserToken;

         WriteHandled(InterpretWrite(token.UserToken, response), token.Callback);
      }
      #endregion

      #region Intepretation Methods

      protected override KindredData<StdDrvLanguage> GetFullData(StdDrvLanguage data, DateTime timeStamp)
      {
         string printed = data.ToString();
         // The printed text is the enum name, except NotSelected or an undefined value, which both
         // print as the unknown-language text. The numeric form is the value cast to byte.
         if (data == StdDrvLanguage.LanguageCode_NotSelected || !Enum.IsDefined(typeof(StdDrvLanguage), data))
            printed = Resources.UnknownLanguage;
         return new KindredData<StdDrvLanguage>(timeStamp, data, printed, (byte)data);
      }

      /// <summary>
      /// Lets internal callers reach the protected GetFullData.
      /// </summary>
      internal KindredData<StdDrvLanguage> GetFullData2(StdDrvLanguage data, DateTime timeStamp)
      {
         return GetFullData(data, timeStamp);
      }

      public override ResultInfo TryParse(string strData, out KindredData<StdDrvLanguage> data)
      {
         StdDrvLanguage lang;
         // Names are tried first, then a plain byte. A byte with no enum member is still accepted
         // and prints as the unknown-language text, while a number above 255 fails both parses.
         if (EnumHelper.TryParseValueEnum(strData, out lang))
         {
            data = GetFullData(lang, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
         }

         byte langId;
         if (byte.TryParse(strData, out langId))
         {
            data = GetFullData((StdDrvLanguage)langId, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
         }

         data = null;
         return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(Resources.ErrorParseLang_Message, strData)));
      }

      public override ValidateResponse<StdDrvLanguage> Validate(StdDrvLanguage data)
      {
         // NotSelected cannot be written. Every other value passes, including undefined ones.
         if (data == StdDrvLanguage.LanguageCode_NotSelected)
         {
            return new ValidateResponse<StdDrvLanguage>(new ValidateResultInfo(ValidateResult.Invalid,
                  new ResultInfoErrorText(Resources.CantWriteNextLang_Header, Resources.CantWriteNextLang_Message)));
         }
         return new ValidateResponse<StdDrvLanguage>(data);
      }

      [System.Diagnostics.DebuggerStepThrough]
      public string GetPrintedValue(decimal value)
      {
         // Values outside 0–255 print as the number itself. Inside that range, the explicit
         // decimal-to-byte cast truncates, so 3.7 prints the enum member with value 3. Unlike
         // GetFullData, NotSelected prints its enum name here.
         if (value < decimal.Zero || value > byte.MaxValue)
         {
            return value.ToString();
         }
         return ((StdDrvLanguage)(byte)value).ToString();
      }

      public DataUsage DataUsage
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            return DataUsage.Chart;
         }
      }

      public IReadableValue ReadSource
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            return this;
         }
      }
      #endregion
      
      /// <summary>
      /// On success, the LanguageWasWritten datum is appended to the update list so both values are
      /// reported in one change. InitParamSync may build the sync now, and the written language is
      /// pushed to the linked parameter. The base call runs whether the write succeeded or not.
      /// </summary>
      protected override void OnWriteDone(ResponseMessage<KindredData<StdDrvLanguage>> writeResponse, Response<KindredData<StdDrvLanguage>> callback, DataChangingInfo readData)
      {
         if (writeResponse.ResultInfo.IsSuccess)
         {
            // The cast assumes the owner's LanguageWasSelected is a DpiLanguageWasSelectedValue.
            DataChangingDatum langSelData = (m_owner.LanguageWasSelected as DpiLanguageWasSelectedValue).LanguageWasWritten(writeResponse.ReceiveTimeStamp);
            List<DataChangingDatum> updateData = new List<DataChangingDatum>();
            updateData.AddRange(readData.UpdateData);
            updateData.Add(langSelData);
            readData = new DataChangingInfo(updateData);

            InitParamSync();
            if (m_paramSync.IsNotNull())
            {
               m_paramSync.UpdateParameterForLanguage(writeResponse.ResponseData);
            }
         }
         base.OnWriteDone(writeResponse, callback, readData);
      }
      #region Interpretations

      private ResponseMessage<KindredData<StdDrvLanguage>> InterpretRead(Object userToken, ResponseMessage<StdDrvLanguage> response)
      {
         // Start with the data we were given, change the Response Data on it.
         ResponseMessage<KindredData<StdDrvLanguage>> fullResponse = new ResponseMessage<KindredData<StdDrvLanguage>>(response);
         fullResponse.UserToken = userToken;

         if (response.ResultInfo.IsSuccess)
         {
            fullResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
         }
         else
         {
            // On failure only the error header is replaced with port-specific text, and
            // ResponseData is left as received.
            fullResponse.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetLang_Header, m_owner.Port.Number);
         }

         return fullResponse;
      }

      private ResponseMessage<KindredData<StdDrvLanguage>> InterpretWrite(Object userToken, ResponseMessage<StdDrvLanguage> response)
      {
         // Start with the data we were given, change the Response Data on it.
         ResponseMessage<KindredData<StdDrvLanguage>> fullResponse = new ResponseMessage<KindredData<StdDrvLanguage>>(response);
         fullResponse.UserToken = userToken;

         if (response.ResultInfo.IsSuccess)
         {
            fullResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
         }
         else
         {
            fullResponse.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantSetLang_Header, m_owner.Port.Number);
         }

         return fullResponse;
      }

      #endregion

      #endregion

      #region IDpiConfigValue Members

      public DpiConfigId GetConfigId()
      {
         // The config id is taken from the translator's language message for this port, so reading
         // and config use the same identifier.
         return (DpiConfigId)DpiDeviceLanguageDpiTranslator.MessageLanguageCode(m_owner.Port.Number, m_owner.IsVirtualDevice, MessagePriority.Low);
      }

      public DpiConfigDataPiece GetConfigPart(DpiConfigParsedData requiredData, bool includeDefaultData)
      {
         StdDrvLanguage language = LastRead.Value_Data;

         DpiConfigId id = GetConfigId();

         // Read-only or peripheral devices contribute no config piece. Peripheral is tested here
         // through the option bit, while Initialize uses SupportBits.IsPeripheral.
         if (EnumHelper.IsBitSetUInt64(m_owner.DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.LanguageCode_ReadOnly)
            || EnumHelper.IsBitSetUInt64(m_owner.DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.DeviceIsPeripheral))
         {
            return null;
         }
         Byte[] buffer = DpiDeviceLanguageDpiTranslator.GetBytesForLanguage(language);

         return new DpiConfigDataPiece(id, buffer, Resources.DownloadingLanguage, String.Format(Resources.CantSetLang_Header, m_owner.Port.Number));
      }

      public ResultInfo ApplyValue(bool resetToDefaultByDefault, DpiConfigParsedData parsedData)
      {
         DpiConfigId id = GetConfigId();
         DpiConfigDataPiece configData;
         if (parsedData.TryGetDataPiece(id, out configData))
         {
            // If the bytes fail to decode, the error is returned and LastRead is left unchanged.
            ResponseMessage<StdDrvLanguage> response = DpiDeviceLanguageDpiTranslator.GetDataForLanguage(configData.Data.ToArray<Byte>());

            if (!response.ResultInfo.IsSuccess)
            {
               return response.ResultInfo;
            }
            LastRead = GetFullData(response.ResponseData, parsedData.UtcTimeStamp);
         }
         else if (resetToDefaultByDefault)
         {
            // A missing piece reverts to Normal only when resetting is requested; otherwise the
            // current value stays and success is returned.
            LastRead = GetFullData(StdDrvLanguage.LanguageCode_Normal, parsedData.UtcTimeStamp);
         }
         return ResultInfo.GetSuccessResult();
      }
      #endregion

      /// <summary>
      /// Sets the value without device I/O, but still goes through the setter, so a changed
      /// language reports a config change.
      /// </summary>
      internal void SetLastRead(StdDrvLanguage language, DateTime timestamp)
      {
         LastRead = GetFullData(language, timestamp); 
      }

      #region Implementation of IDpiConfigWritableValue
      public Object SaveValueAsConfigData(KindredData d)
      {
         // The cast throws if d is not a KindredData<StdDrvLanguage>.
         KindredData<StdDrvLanguage> typedData = (KindredData<StdDrvLanguage>)d;
         var config = new DpiDeviceLanguageConfigData {Language = typedData.Value_Data};

         config.UpdateMelvizaData(Owner, true);

         return config;
      }

      #endregion
   }
}
