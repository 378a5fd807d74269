/*
 * Manages a drive's rating-table module. It checks support from the device's extended support
 * bits. It loads a rating-option bitmask and a zipped XML rating table, from the local cache or
 * from the drive. It then keeps five active values: rating code, rating options, rating text,
 * catalog number and descriptive text. While online, the three texts are read from the device.
 * Offline, they are looked up in the parsed table by the current code and options, in the device
 * language. The config load, save and upload paths and ChangeOfflineRating all move these values
 * and report each batch through one FireDataRead. InitParamSync ties the voltage and duty
 * parameters to the rating once the parameter module is fully initialized and the connection is
 * wholly offline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using log4net;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Zip;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.RatingTable;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
  public class DpiRatingTable : DpiLangModuleData, IDpiRatingTable, IDpiLoadModuleData
  {
    /// <summary>The module unique ID</summary>
    internal const string IDpiRatingTableGuid = "E7DDE3AC-5A80-4da9-8A9F-5F991F0B81B9";

    /// <summary>
    /// Set in InitializeDpi from cache or drive; it chooses the default rating options and is saved
    /// with the definition data.
    /// </summary>
    private RatingOptionBitMask m_ratingOptionBitMask;
    /// <summary>
    /// Decompressed XML text of the rating table, kept alongside its parsed form so both can be
    /// stored by SaveDefinitionData; null until initialization loads it.
    /// </summary>
    private ChunkedMemoryStream m_ratingTableDoc;

    /// <summary>
    /// Parsed rating table; offline lookups in UpdateRatingChanged, ChangeOfflineRating and
    /// InitializeActiveRating search its RatingInfos.
    /// </summary>
    internal DpiRatingTableXml m_RatingTableXml;

    private DpiRatingCode m_activeRatingCode;
    private DpiActiveRatingOptions m_activeRatingOptions;
    private DpiActiveRatingText m_activeRatingText;
    private DpiActiveCatalogNumberText m_activeCatalogNumber;
    private DpiActiveDescriptiveText m_activeDescriptiveText;
    /// <summary>
    /// Parameter number read from the load node's VoltageClassParameter element; 0 means none
    /// configured.
    /// </summary>
    private ushort m_voltParamNum;
    /// <summary>
    /// Created at most once by InitParamSync, guarded by a null check.
    /// </summary>
    private VoltageClassParameterSync m_voltParamSync;
    /// <summary>
    /// Filled by TryGetValue in InitParamSync; stays null when the number is 0 or not found.
    /// </summary>
    private IDpiParameterInstance m_voltParamInst;

    /// <summary>
    /// Parameter number read from the load node's DutyModeParameter element; 0 means no duty sync
    /// is created.
    /// </summary>
    private ushort m_dutyParamNum;
    private DutyRatingParameterSync m_dutyParamSync;
    private IDpiParameterInstance m_dutyParamInst;

    /// <summary>
    /// Each active value receives this module as its owner, so their reads and defaults go through
    /// this instance.
    /// </summary>
    public DpiRatingTable () : base (new Guid (IDpiRatingTableGuid))
    {
      this.m_activeRatingCode = new DpiRatingCode (this);
      this.m_activeRatingOptions = new DpiActiveRatingOptions (this);
      this.m_activeRatingText = new DpiActiveRatingText (this);
      this.m_activeCatalogNumber = new DpiActiveCatalogNumberText (this);
      this.m_activeDescriptiveText = new DpiActiveDescriptiveText (this);

      this.m_ratingTableDoc = null;
    }

    /// <summary>
    /// Returns a fresh instance; no loaded table, bitmask or active values are carried over.
    /// </summary>
    protected override CacheableObject CloneWithoutData ()
    {
      return new DpiRatingTable ();
    }

    /// <summary>
    /// Set during InitializeDpi; gates writes, uploads, download data and parameter syncing.
    /// </summary>
    public bool Supported { get; private set; }

    /// <summary>
    /// Only a base answer of Yes is changed: an unsupported table downgrades it to InternalOnly,
    /// any other base answer is passed through.
    /// </summary>
    public override CanWorkResult CanWrite ()
    {
      CanWorkResult canWrite = base.CanWrite ();
      if (canWrite.CanWork == CanWork.Yes && !this.Supported)
        canWrite = CanWorkResult.InternalOnly;
      return canWrite;
    }

    /// <summary>
    /// Evaluates to null when the base translator does not implement IDpiRatingTableTranslator.
    /// </summary>
    internal new IDpiRatingTableTranslator Translator
    {
      get { return base.Translator as IDpiRatingTableTranslator; }
    }

    public static bool IsRatingTableSupported (DpiProductExtendedSupportOptions options)
    {
      return options.IsBitSetUInt64 (DpiProductExtendedSupportOptions.RatingTableObj);
    }

    /// <summary>
    /// Loads the bitmask and table, preferring the local cache over the drive when both init bits
    /// are set, then seeds the active values and possibly the parameter syncs. An unsupported table
    /// or a device in boot mode returns success with nothing loaded and didInitializeFrom left at
    /// None.
    /// </summary>
    protected override ResultInfo InitializeDpi (MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject,
      XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom,
      out InitializeFrom didInitializeFrom)
    {
      // Stays None on every early return; each successful source ORs in its own bit.
      didInitializeFrom = InitializeFrom.None;

      progressTask.UpdateCompletion (0.0, Resources.SettingUpRating);

      try
      {
        DpiRatingTableDefinitionData data = null;

        this.Supported = IsRatingTableSupported (this.DeviceInfo.ExtendedSupportBits.ConstantOptions);

        //Rating Code cannot be read when in the boot code
        if (!this.Supported || DpiInterpreter.IsInBootMode (this.DeviceInfo.SupportBits.LastRead.Value_Data))
          return ResultInfo.GetSuccessResult ();

        // ReSharper disable RedundantBoolCompare

        foreach (XmlNode param in loadNode.ChildNodes)
          switch (param.Name)
          {
            // Text that is not a valid UInt16 leaves 0, which InitParamSync treats as no voltage
            // parameter.
            case "VoltageClassParameter":
              if (!UInt16.TryParse (param.InnerText, out this.m_voltParamNum))
                this.m_voltParamNum = 0;
              break;
            case "DutyModeParameter":
              if (!UInt16.TryParse (param.InnerText, out this.m_dutyParamNum))
                this.m_dutyParamNum = 0;
              break;
          }

        // The cache branch is tested first, so a cached definition wins even when reading from the
        // drive is also allowed.
        if (dbCanInitFrom.IsBitSetUInt32 (InitializeFrom.LocalCache))
        {
          data = dbObject as DpiRatingTableDefinitionData;

          this.m_ratingOptionBitMask = data.RatingOptionBitMask;
          // Default rating options come from the bitmask. No bit of the 0x3C mask set gives 0.
          // Otherwise the first set flag among DutySelect0, DutySelect1 and DutySelect2 gives 0, 2
          // or 4, and none of them gives 6. For example, DutySelect0 clear and DutySelect1 set
          // gives 2.
          if (((byte)this.m_ratingOptionBitMask & 0x3C) == 0)
          {
            this.m_activeRatingOptions.DefaultValue = 0;
          }
          else if (this.m_ratingOptionBitMask.IsBitSetUInt08 (RatingOptionBitMask.DutySelect0))
          {
            this.m_activeRatingOptions.DefaultValue = 0;
          }
          else if (this.m_ratingOptionBitMask.IsBitSetUInt08 (RatingOptionBitMask.DutySelect1))
          {
            this.m_activeRatingOptions.DefaultValue = 2;
          }
          else if (this.m_ratingOptionBitMask.IsBitSetUInt08 (RatingOptionBitMask.DutySelect2))
          {
            this.m_activeRatingOptions.DefaultValue = 4;
          }
          else
          {
            this.m_activeRatingOptions.DefaultValue = 6;
          }

          // The cached parsed table and its raw text are both restored so they can be saved again
          // later.
          this.m_RatingTableXml = data.RatingTableXmlData;
          this.m_ratingTableDoc = data.RatingTableXmlString;
          didInitializeFrom |= InitializeFrom.LocalCache;
        }
        else if (dbCanInitFrom.IsBitSetUInt32 (InitializeFrom.Drive))
        {
          // The bitmask is read from the device at idle priority before the table itself.
          ResponseMessage<byte> resp =
            this.Translator.ReadRatingOptionBitMask (this.Port.Number, this.IsVirtualDevice,
              MessagePriority.Idle);
          // Cancellation is only checked after this read; the later table read receives
          // progressTask itself.
          if (progressTask.Cancel)
            return ResultInfo.GetCanceledResult ();
          if (!resp.ResultInfo.IsSuccess)
            return resp.ResultInfo;

          // Same default selection as the cache branch, applied to the bitmask just read.
          this.m_ratingOptionBitMask = (RatingOptionBitMask)resp.ResponseData;
          if (((byte)this.m_ratingOptionBitMask & 0x3C) == 0)
          {
            this.m_activeRatingOptions.DefaultValue = 0;
          }
          else if (this.m_ratingOptionBitMask.IsBitSetUInt08 (RatingOptionBitMask.DutySelect0))
          {
            this.m_activeRatingOptions.DefaultValue = 0;
          }
          else if (this.m_ratingOptionBitMask.IsBitSetUInt08 (RatingOptionBitMask.DutySelect1))
          {
            this.m_activeRatingOptions.DefaultValue = 2;
          }
          else if (this.m_ratingOptionBitMask.IsBitSetUInt08 (RatingOptionBitMask.DutySelect2))
          {
            this.m_activeRatingOptions.DefaultValue = 4;
          }
          else
          {
            this.m_activeRatingOptions.DefaultValue = 6;
          }

          // Reads the whole rating table from the drive as raw bytes, which are then treated as a
          // zip archive.
          ResponseMessage<List<byte>> respRatingTable =
            this.Translator.ReadAllRatingTableData (this.Port.Number, this.IsVirtualDevice, 1, progressTask);
          if (!respRatingTable.ResultInfo.IsSuccess)
            return respRatingTable.ResultInfo;

          byte[] rawData = respRatingTable.ResponseData.ToArray ();
          try
          {
            using (MemoryStream memStream = new MemoryStream (rawData))
            {
              using (ZipEngine engine = new ZipEngine ())
              {
                using (MemoryStream stream = new MemoryStream ())
                {
                  //There should only be 1 file in the archive
                  IList<string> files = engine.GetFiles (memStream);
                  // Only the first entry of the archive is unpacked.
                  Stream fileStream = engine.Unpack (memStream, files[0]);

                  // The decompressed bytes are copied into a chunked stream held by the field, so
                  // they outlive the using blocks.
                  this.m_ratingTableDoc = new ChunkedMemoryStream ();
                  StreamHelper.CopyTo (fileStream, this.m_ratingTableDoc);
                }
              }

              // The copy leaves the position at the end, so it is rewound before the XML reader
              // parses it.
              this.m_ratingTableDoc.Position = 0;
              this.m_RatingTableXml =
                new DpiRatingTableXml (new XmlReaderEx (XmlReader.Create (this.m_ratingTableDoc)));
            }

          }
          catch (Exception err)
          {
            // Any unzip or XML parse error becomes the method's result, and the Drive bit is not
            // added to didInitializeFrom.
            return new ExceptionResult (err);
          }
          didInitializeFrom |= InitializeFrom.Drive;
        }

        // Runs for both sources; it reads the active values from the drive, or seeds them from the
        // table when the Drive bit is not set.
        ResultInfo initResult = InitializeActiveRating (dbCanInitFrom);
        if (!initResult.IsSuccess)
          return initResult;

        // Parameter syncs are created here only if the parameter module is already fully
        // initialized; otherwise ModulesInitialized does it later.
        IDpiParameterClass paramsClass = this.Owner.Data_GetValue_NoInitialize<IDpiParameterClass> ();
        if (paramsClass.InitResult.InitAmount == InitializedAmount.All)
          this.InitParamSync ();

        return ResultInfo.GetSuccessResult ();
// ReSharper restore RedundantBoolCompare
      }
      finally
      {
        // Runs on every exit path, including cancel and errors, so the progress task always
        // reaches completion.
        progressTask.UpdateCompletion (1.0, String.Empty);
      }
    }

    /// <summary>
    /// With the Drive bit, reads code and options from the device. Online it also reads the three
    /// texts; offline it derives them from the table. Without the Drive bit, it takes the first
    /// rating set and its first option as the active rating. An empty table or empty option list
    /// leaves the values unchanged and still returns success.
    /// </summary>
    private ResultInfo InitializeActiveRating (InitializeFrom canInitializeFrom)
    {
      if (canInitializeFrom.IsBitSetUInt32 (InitializeFrom.Drive))
      {
        ResponseMessage<KindredData<UInt32>> uint32Resp =
          UpdateValue.OpeningRead (this.m_activeRatingCode, MessagePriority.Idle);
        if (!uint32Resp.ResultInfo.IsSuccess)
          return uint32Resp.ResultInfo;

        ResponseMessage<KindredData<Byte>> uint8Resp =
          UpdateValue.OpeningRead (this.m_activeRatingOptions, MessagePriority.Idle);
        if (!uint8Resp.ResultInfo.IsSuccess)
          return uint8Resp.ResultInfo;

        // Offline, the texts are not read but derived by UpdateRatingChanged from the code and
        // options just read.
        if (this.Connection.IsOnline)
        {
          ResponseMessage<KindredData<String>> strResp =
            UpdateValue.OpeningRead (this.m_activeCatalogNumber, MessagePriority.Idle);
          if (!strResp.ResultInfo.IsSuccess)
            return strResp.ResultInfo;
          strResp = UpdateValue.OpeningRead (this.m_activeDescriptiveText, MessagePriority.Idle);
          if (!strResp.ResultInfo.IsSuccess)
            return strResp.ResultInfo;
          strResp = UpdateValue.OpeningRead (this.m_activeRatingText, MessagePriority.Idle);
          if (!strResp.ResultInfo.IsSuccess)
            return strResp.ResultInfo;
        }
        else
          this.UpdateRatingChanged (DateTime.UtcNow);
      }
      else
      {
        // The first set by position in Values is used, not a set chosen by code.
        if (this.m_RatingTableXml.RatingInfos.Count > 0)
        {
          RatingInfoSet set = this.m_RatingTableXml.RatingInfos.Values[0];
          if (set.RatingOptions.Count > 0)
          {
            // An unspecified device language falls back to English for the text lookups.
            StdDrvLanguage langCode = this.DeviceLanguage.Language.LastRead.Value_Data;
            if (langCode == StdDrvLanguage.Unspecified)
              langCode = StdDrvLanguage.English;

            // All five changes share one success result and are reported together through one
            // FireDataRead.
            List<DataChangingDatum> changes = new List<DataChangingDatum> ();
            ResultInfo result = ResultInfo.GetSuccessResult ();

            // ReSharper disable RedundantBoolCompare

            KindredData<UInt32> uint32Data = new KindredData<UInt32> (set.RatingCode, set.RatingCode.ToString());
            changes.Add (new DataChangingDatum (uint32Data, this.m_activeRatingCode, result));
            this.m_activeRatingCode.SetLastRead (uint32Data);

            // The first option of the chosen set supplies the options byte and all three texts.
            RatingOption opts = set.RatingOptions.Values[0];
            KindredData<Byte> uint8Data = new KindredData<Byte> (opts.RatingOptions, opts.RatingOptions.ToString());
            changes.Add (new DataChangingDatum (uint8Data, this.m_activeRatingOptions, result));
            this.m_activeRatingOptions.SetLastRead (uint8Data);

            KindredData<String> textData = new KindredData<string> (opts.CatalogText);
            changes.Add (new DataChangingDatum (textData, this.m_activeCatalogNumber, result));
            this.m_activeCatalogNumber.SetLastRead (textData);
            // Descriptive and rating texts are indexed by language code, so the entry for langCode
            // must exist in the option.
            textData = new KindredData<string> (opts.DescriptiveText[langCode].Text);
            changes.Add (new DataChangingDatum (textData, this.m_activeDescriptiveText, result));
            this.m_activeDescriptiveText.SetLastRead (textData);
            textData = new KindredData<string> (opts.RatingText[langCode].Text);
            changes.Add (new DataChangingDatum (textData, this.m_activeRatingText, result));
            this.m_activeRatingText.SetLastRead (textData);

            this.FireDataRead (new DataChangingInfo (changes));
          }

          // ReSharper restore RedundantBoolCompare
        }
      }

      return ResultInfo.GetSuccessResult ();
    }

    #region DpiModuleData implementation

    /// <summary>
    /// Empty store that the caller fills and later passes back to InitializeDpi as dbObject.
    /// </summary>
    public MelvizaModuleDataStore GetNewDefinitionObj ()
    {
      return new DpiRatingTableDefinitionData ();
    }

    /// <summary>
    /// Packs the bitmask, parsed table and raw XML stream, which InitializeDpi restores when
    /// initializing from the local cache.
    /// </summary>
    public MelvizaModuleDataStore SaveDefinitionData ()
    {
      // ReSharper disable ObjectCreationAsStatement
      DpiRatingTableDefinitionData data = new DpiRatingTableDefinitionData ()
      {
        RatingOptionBitMask = this.m_ratingOptionBitMask,
        RatingTableXmlData = this.m_RatingTableXml,
        RatingTableXmlString = this.m_ratingTableDoc
      };
      // ReSharper restore ObjectCreationAsStatement
      return data;
    }

    public uint DefinitionLoadRatio
    {
      [DebuggerStepThrough]
      get { return 400; }
    }

    /// <summary>
    /// Empty config store for the caller to fill before LoadConfigData.
    /// </summary>
    public MelvizaModuleDataStore GetNewConfigObj ()
    {
      return new DpiRatingTableConfigData ();
    }

    /// <summary>
    /// Applies stored config values to the active values, each stamped with the config's timestamp.
    /// Rating code and descriptive text are only applied while wholly offline. Options, rating text
    /// and catalog text are applied whenever present. Absent fields are skipped, and FireDataRead
    /// is raised even when nothing changed.
    /// </summary>
    public void LoadConfigData (MelvizaModuleDataStore loadObject, LoadConfigOptions options)
    {
      DpiRatingTableConfigData config = (DpiRatingTableConfigData)loadObject;
      List<DataChangingDatum> changes = new List<DataChangingDatum> ();

      if ((this.Connection.IsWhollyOffline()))
      {
        if (config.RatingCode != null)
        {
          // The config timestamp is used instead of the current time, so the values carry the time
          // they were saved.
          KindredData<UInt32> uint32Data = new KindredData<uint> (config.UtcTimeStamp, config.RatingCode.Value, config.RatingCode.ToString());
          changes.Add (new DataChangingDatum (uint32Data, this.m_activeRatingCode, ResultInfo.GetSuccessResult ()));
          this.m_activeRatingCode.SetLastRead (uint32Data);
        }

        if (RefEqualityExtensions.IsNotNull (config.DescriptiveText))
        {
          KindredData<String> textData = new KindredData<string> (config.UtcTimeStamp, config.DescriptiveText,
            config.DescriptiveText);
          changes.Add (new DataChangingDatum (textData, this.m_activeDescriptiveText, ResultInfo.GetSuccessResult ()));
          this.m_activeDescriptiveText.SetLastRead (textData);
        }
      }

// ReSharper disable RedundantBoolCompare
      if (config.RatingOptions != null)
      {
        // Options are applied in both online and offline states, unlike the rating code.
        KindredData<Byte> uint8Data = new KindredData<Byte> (config.UtcTimeStamp, config.RatingOptions.Value,
          config.RatingOptions.ToString());
        changes.Add (new DataChangingDatum (uint8Data, this.m_activeRatingOptions, ResultInfo.GetSuccessResult ()));
        this.m_activeRatingOptions.SetLastRead (uint8Data);
      }
// ReSharper restore RedundantBoolCompare

      if (RefEqualityExtensions.IsNotNull (config.RatingText))
      {
        KindredData<String> textData = new KindredData<string> (config.UtcTimeStamp, config.RatingText, config.RatingText);
        changes.Add (new DataChangingDatum (textData, this.m_activeRatingText, ResultInfo.GetSuccessResult ()));
        this.m_activeRatingText.SetLastRead (textData);
      }
      
      if (RefEqualityExtensions.IsNotNull (config.CatalogText))
      {
        KindredData<String> textData = new KindredData<string> (config.UtcTimeStamp, config.CatalogText, config.CatalogText);
        changes.Add (new DataChangingDatum (textData, this.m_activeCatalogNumber, ResultInfo.GetSuccessResult ()));
        this.m_activeCatalogNumber.SetLastRead (textData);
      }

      // One event reports all applied values; the list may be empty.
      this.FireDataRead (new DataChangingInfo (changes));
    }

    public MelvizaModuleDataStore SaveConfigData ()
    {
      // Uses default save options; the overload below does not use them.
      return SaveConfigData (0);
    }

    /// <summary>
    /// Snapshot of the five last-read values; the code and options are read through Value_Data.
    /// </summary>
    public MelvizaModuleDataStore SaveConfigData (SaveConfigOptions options)
    {
      // ReSharper disable ObjectCreationAsStatement
      return new DpiRatingTableConfigData()
        {
// ReSharper disable PossibleInvalidOperationException
          RatingCode = this.m_activeRatingCode.LastRead.Value_Data,
          RatingOptions = this.m_activeRatingOptions.LastRead.Value_Data,
// ReSharper restore PossibleInvalidOperationException
          RatingText = this.m_activeRatingText.LastRead.Value_Data,
          CatalogText = this.m_activeCatalogNumber.LastRead.Value_Data,
          DescriptiveText = this.m_activeDescriptiveText.LastRead.Value_Data
        };
      // ReSharper restore ObjectCreationAsStatement
    }

    /// <summary>
    /// Reads the five active values from the device in a fixed order: code, options, rating text,
    /// catalog, descriptive. It stops at the first failure and returns that response. When
    /// unsupported it reads nothing and returns a success message carrying the task's user token.
    /// </summary>
    public ResponseMessage UploadConfigData (LongTaskData taskData)
    {
      ResponseMessage res;

      try
      {
// ReSharper disable RedundantBoolCompare
        if (Supported)
        {
          res = taskData.TryTask (() => this.m_activeRatingCode.SynchronousRead (MessagePriority.Idle));
          if (!res.ResultInfo.IsSuccess)
            return res;

          res = taskData.TryTask (() => this.m_activeRatingOptions.SynchronousRead (MessagePriority.Idle));
          if (!res.ResultInfo.IsSuccess)
            return res;

          res = taskData.TryTask (() => this.m_activeRatingText.SynchronousRead (MessagePriority.Idle));
          if (!res.ResultInfo.IsSuccess)
            return res;

          res = taskData.TryTask (() => this.m_activeCatalogNumber.SynchronousRead (MessagePriority.Idle));
          if (!res.ResultInfo.IsSuccess)
            return res;

          res = taskData.TryTask (() => this.m_activeDescriptiveText.SynchronousRead (MessagePriority.Idle));
          if (!res.ResultInfo.IsSuccess)
            return res;

          taskData.ProgressTask.UpdateCompletion (1.0, String.Empty);
          return res;
        }
// ReSharper restore RedundantBoolCompare
      }
      finally
      {
        // Runs on every path, including the early failure returns.
        taskData.ProgressTask.UpdateCompletion (1.0, String.Empty);
      }

      return new ResponseMessage (taskData.UserToken, ResultInfo.GetSuccessResult (), DateTime.UtcNow);
    }

    #endregion

    #region DpiLangModuleData implementation

    /// <summary>
    /// Re-derives or re-reads the texts so they follow the newly loaded language; it does nothing
    /// when unsupported.
    /// </summary>
    protected override ResultInfo LoadLanguage (MelvizaModuleDataStore langData)
    {
      if (this.Supported)
        this.UpdateRatingChanged (DateTime.UtcNow);

      return ResultInfo.GetSuccessResult ();
    }

    protected internal override MelvizaModuleDataStore GetNewLanguageObj ()
    {
      return new DpiRatingTableLanguageData ();
    }

    /// <summary>
    /// Nothing language-specific is stored; an empty store is returned with success.
    /// </summary>
    protected override ResultInfo SaveLanguage (out MelvizaModuleDataStore saveObject)
    {
      saveObject = new DpiRatingTableLanguageData();
      return ResultInfo.GetSuccessResult ();
    }

    /// <summary>
    /// Nothing to reload; it only marks progress complete.
    /// </summary>
    protected override ResultInfo ReloadLanguage (ProgressTask progressTask)
    {
      progressTask.UpdateCompletion (1.0, String.Empty);
      return ResultInfo.GetSuccessResult ();
    }

    #endregion

    /// <summary>
    /// Exposes the active values through their interfaces; the setters are not public and changes
    /// go through this module's methods.
    /// </summary>
    public IDpiRatingCode RatingCode { get { return this.m_activeRatingCode; } }

    public IDpiActiveRatingOptions ActiveRatingOptions { get { return this.m_activeRatingOptions; } }

    public IDpiActiveRatingText ActiveRatingText { get { return this.m_activeRatingText; } }

    public IDpiActiveCatalogNumberText ActiveCatalogNumberText { get { return this.m_activeCatalogNumber; } }

    public IDpiActiveDescriptiveText ActiveDescriptiveText { get { return this.m_activeDescriptiveText; } }

    public DpiRatingTableXml RatingTableXml { [DebuggerStepThrough] get { return this.m_RatingTableXml; } }

    #region IDpiModuleData Members

    /// <summary>
    /// Only the rating options take part in a config upload. A failed apply is returned without
    /// raising an event; on success an empty change info is fired.
    /// </summary>
    public ResultInfo SetDataFromUpload (bool resetToDefaultByDefault, DpiConfigParsedData data)
    {
      ResultInfo ret = this.m_activeRatingOptions.ApplyValue (resetToDefaultByDefault, data);
      if (!ret.IsSuccess)
        return ret;

      this.FireDataRead (new DataChangingInfo ());
      return ret;
    }

    #endregion

    #region IDpiLoadModuleData Members

    /// <summary>
    /// Fixed load weights reported to the caller, one for the config part and four for the rest.
    /// </summary>
    public uint UploadConfigLoadRatio
    {
      get { return 1; }
    }

    public uint NonConfigLoadRatio
    {
      get { return 4; }
    }

    /// <summary>
    /// Reads according to the option bits. ConfigData reads only the rating options. NonConfigData
    /// reads code, rating text, descriptive text and catalog number. Both bits may be set, and the
    /// first failed read ends the method with its result. When unsupported it returns success
    /// without reading.
    /// </summary>
    public ResultInfo UploadPiecemeal (LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
    {
      ResultInfo res = ResultInfo.GetSuccessResult ();
// ReSharper disable RedundantBoolCompare
      if (this.Supported)
      {
        if (options.IsBitSetUInt32 (DpiUploadDataOptions.ConfigData))
        {
          res = taskData.TryTask (this.m_activeRatingOptions.SynchronousRead, priority).ResultInfo;
          if (!res.IsSuccess)
            return res;
        }
        if (options.IsBitSetUInt32 (DpiUploadDataOptions.NonConfigData))
        {
          res = taskData.TryTask (this.RatingCode.SynchronousRead, priority).ResultInfo;
          if (!res.IsSuccess)
            return res;
          res = taskData.TryTask (this.ActiveRatingText.SynchronousRead, priority).ResultInfo;
          if (!res.IsSuccess)
            return res;
          res = taskData.TryTask (this.ActiveDescriptiveText.SynchronousRead, priority).ResultInfo;
          if (!res.IsSuccess)
            return res;
          res = taskData.TryTask (this.ActiveCatalogNumberText.SynchronousRead, priority).ResultInfo;
          if (!res.IsSuccess)
            return res;
        }
      }
// ReSharper restore RedundantBoolCompare

      taskData.ProgressTask.UpdateCompletion (1.0, String.Empty);
      return res;
    }

    /// <summary>
    /// The download list holds at most one piece, the rating options, and is empty when
    /// unsupported.
    /// </summary>
    public List<DpiConfigDataPiece> GetDownloadData (DpiConfigParsedData requiredData, bool includeDefaultData)
    {
      List<DpiConfigDataPiece> ret = new List<DpiConfigDataPiece> ();
      
      if (this.Supported)
      {
        DpiConfigDataPiece piece = this.m_activeRatingOptions.GetConfigPart (requiredData, includeDefaultData);
        ret.Add (piece);
      }

      return ret;
    }

    /// <summary>
    /// The 4 matches the four reads in the generic branch of UploadExtraConfigData; it is 0 when
    /// unsupported.
    /// </summary>
    public ResponseMessage<uint> GetUploadExtraConfigLoadRatio (LongTaskData taskData, MessagePriority priority)
    {
      uint ratio = 0;
// ReSharper disable RedundantBoolCompare
      if (this.Supported)
        ratio += 4;
// ReSharper restore RedundantBoolCompare
      return new ResponseMessage<uint> (ratio, DateTime.UtcNow);
    }

    public uint DownloadExtraConfigLoadRatio
    {
      get { return 0; }
    }

    /// <summary>
    /// After a config upload, refreshes the non-config values.
    /// </summary>
    public ResultInfo UploadExtraConfigData (DpiConfigParsedData configData, LongTaskData taskData,
      MessagePriority priority)
    {
      ResultInfo ret = ResultInfo.GetSuccessResult ();

// ReSharper disable PossibleUnintendedReferenceComparison
// ReSharper disable RedundantBoolCompare
      if (this.Supported)
      {
        // The exact type is compared, so subclasses of these two translators take the generic
        // branch. For these two, only the code is read from the device and the texts are derived
        // by UpdateRatingChanged.
        if ((this.Translator.GetType () == typeof (DpiRatingTableCsfTranslator)) ||
            (this.Translator.GetType () == typeof (DpiRatingTableDdbTranslator)))
        {
          ResponseMessage<KindredData<UInt32>> resp = this.RatingCode.SynchronousRead (priority);
          if (!resp.ResultInfo.IsSuccess)
            return resp.ResultInfo;

          List<DataChangingDatum> changes = new List<DataChangingDatum> ();
          changes.Add (new DataChangingDatum (resp.ResponseData, this.m_activeRatingCode, resp.ResultInfo));
          this.m_activeRatingCode.SetLastRead (resp.ResponseData);

          changes.AddRange (this.UpdateRatingChanged (DateTime.UtcNow));
          this.FireDataRead (new DataChangingInfo (changes));
        }
// ReSharper restore PossibleUnintendedReferenceComparison
        else
        {
          // Reads code, rating text, catalog number and descriptive text in order, stopping at the
          // first failure.
          List<Func<MessagePriority, ResponseMessage>> methods = new List<Func<MessagePriority, ResponseMessage>> ();
          methods.Add (this.RatingCode.SynchronousRead);
          methods.Add (this.ActiveRatingText.SynchronousRead);
          methods.Add (this.ActiveCatalogNumberText.SynchronousRead);
          methods.Add (this.ActiveDescriptiveText.SynchronousRead);

          for (int i = 0; i < methods.Count; i++)
          {
            // Progress is reported before each read: 0, 0.25, 0.5, then 0.75 for four methods; the
            // method itself never reports 1.0 on this path.
            taskData.ProgressTask.UpdateCompletion (1.0*i/methods.Count, null);
            ret = taskData.TryTask (methods[i], priority).ResultInfo;
            if (!ret.IsSuccess)
              return ret;
          }
        }
      }
      else
      {
        // Only when unsupported is completion reported here.
        taskData.ProgressTask.UpdateCompletion (1.0, String.Empty);
      }
// ReSharper restore RedundantBoolCompare

      return ret;
    }

    /// <summary>
    /// Nothing extra is written to the device, so the method always succeeds.
    /// </summary>
    public ResultInfo DownloadExtraConfigData (LongTaskData taskData, MessagePriority priority)
    {
      return ResultInfo.GetSuccessResult ();
    }

    /// <summary>
    /// Resets the options to the default chosen from the bitmask, but only when they differ. It
    /// then refreshes the texts for the new options and raises one event; when nothing differs, no
    /// event is fired.
    /// </summary>
    public void ResetInternalValues (DateTime utcTimeStamp)
    {
// ReSharper disable RedundantBoolCompare
      if (this.m_activeRatingOptions.LastRead.Value_Data != this.m_activeRatingOptions.DefaultValue)
      {
        List<DataChangingDatum> changes = new List<DataChangingDatum> ();
        KindredData<Byte> uint8Data = new KindredData<Byte> (utcTimeStamp, this.m_activeRatingOptions.DefaultValue);
        this.m_activeRatingOptions.SetLastRead (uint8Data);
        changes.Add (new DataChangingDatum (uint8Data, this.m_activeRatingOptions, ResultInfo.GetSuccessResult ()));

        changes.AddRange (this.UpdateRatingChanged (utcTimeStamp));

        this.FireDataRead (new DataChangingInfo (changes));
      }
// ReSharper restore RedundantBoolCompare
    }

    #endregion

    #region IDpiRatingTable Members

    /// <summary>
    /// Changes the rating while not online. It checks that the code exists in the table and that
    /// the options exist for that code, and returns an error result otherwise. Only values that
    /// differ are updated, texts are re-derived only if something changed, and an event fires only
    /// when the change list is not empty.
    /// </summary>
    public ResultInfo ChangeOfflineRating (UInt32 ratingCode, Byte ratingOptions)
    {
      List<DataChangingDatum> changes = new List<DataChangingDatum> ();
      DateTime ts = DateTime.UtcNow;

      if (this.Owner.Node.Connection.IsOnline)
      {
        return new ResultInfo (new ResultInfoErrorText (Resources.RatingChangeError_Header,
          Resources.CantChangeRatingCodeOnline_Message));
      }

      RatingInfoSet set = null;
      // A missing table reports the same invalid-code error as an unknown code.
      if ((this.m_RatingTableXml == null) || (!this.m_RatingTableXml.RatingInfos.TryGetValue (ratingCode, out set)))
      {
        return new ResultInfo (new ResultInfoErrorText (Resources.RatingChangeError_Header,
          String.Format (Resources.InvalidRatingCode_Message, ratingCode)));
      }

      if (!set.RatingOptions.ContainsKey (ratingOptions))
      {
        return new ResultInfo (new ResultInfoErrorText (Resources.RatingChangeError_Header,
          String.Format (Resources.InvalidRatingOption_Message, ratingOptions)));
      }

      bool updateRatingChanged = false;

      // Creates the parameter sync objects, if not yet created, before the rating values change.
      this.InitParamSync ();

// ReSharper disable RedundantBoolCompare
      if (this.m_activeRatingCode.LastRead.Value_Data != ratingCode)
      {
        updateRatingChanged = true;

        KindredData<UInt32> uint32Data = new KindredData<uint> (ts, ratingCode, ratingCode.ToString());
        this.m_activeRatingCode.SetLastRead (uint32Data);
        changes.Add (new DataChangingDatum (uint32Data, this.m_activeRatingCode, ResultInfo.GetSuccessResult ()));
      }

      if (this.m_activeRatingOptions.LastRead.Value_Data != ratingOptions)
      {
        updateRatingChanged = true;

        KindredData<Byte> uint8Data = new KindredData<Byte> (ts, ratingOptions, ratingOptions.ToString());
        this.m_activeRatingOptions.SetLastRead (uint8Data);
        changes.Add (new DataChangingDatum (uint8Data, this.m_activeRatingOptions, ResultInfo.GetSuccessResult ()));
      }

      // Texts are looked up with the new code and options, stamped with the same timestamp as the
      // changes above.
      if (updateRatingChanged)
        changes.AddRange (this.UpdateRatingChanged (ts));

      if (changes.Count > 0)
        this.FireDataRead (new DataChangingInfo (changes));
// ReSharper restore RedundantBoolCompare

      return ResultInfo.GetSuccessResult ();
    }

    /// <summary>
    /// Only acts when supported and wholly offline. The voltage sync is always created on first
    /// call, even with a null parameter instance when the number is 0 or not found. The duty sync
    /// is created only for a nonzero duty number. The null checks make repeated calls do nothing.
    /// </summary>
    internal void InitParamSync ()
    {
// ReSharper disable RedundantBoolCompare
      if (this.Supported && this.Connection.IsWhollyOffline ())
      {
        if (RefEqualityExtensions.IsNull (this.m_voltParamSync))
        {
          if (this.m_voltParamNum > 0)
          {
            IDpiParameterClass paramsClass = this.Owner.Data_GetValue<IDpiParameterClass> ();
            paramsClass.Parameters.TryGetValue (this.m_voltParamNum, out this.m_voltParamInst);
          }

          this.m_voltParamSync = new VoltageClassParameterSync (this, this.m_voltParamInst);
        }

        if (RefEqualityExtensions.IsNull (this.m_dutyParamSync) && this.m_dutyParamNum > 0)
        {
          IDpiParameterClass paramsClass = this.Owner.Data_GetValue<IDpiParameterClass> ();
          paramsClass.Parameters.TryGetValue (this.m_dutyParamNum, out this.m_dutyParamInst);

          this.m_dutyParamSync = new DutyRatingParameterSync (this, this.m_dutyParamInst);
        }
      }
// ReSharper restore RedundantBoolCompare
    }

    /// <summary>
    /// Once this module is fully initialized, a fully initialized parameter class among the
    /// reported modules triggers InitParamSync; otherwise nothing happens.
    /// </summary>
    protected override void ModulesInitialized (IList<ModuleData> moduleData)
    {
      base.ModulesInitialized (moduleData);

      if (this.InitResult.InitAmount != InitializedAmount.All)
        return;

      foreach (ModuleData data in moduleData)
        if (data is IDpiParameterClass)
          this.InitParamSync ();
    }

    /// <summary>
    /// Refreshes the three texts for the current code and options. Online, it starts device reads
    /// and returns an empty list. Offline, it takes the first set whose code matches and that set's
    /// first option whose byte matches. It sets the texts and returns their changes for the caller
    /// to fire. With no match it returns an empty list and leaves the texts unchanged.
    /// </summary>
    internal List<DataChangingDatum> UpdateRatingChanged (DateTime timestamp)
    {
      List<DataChangingDatum> ret = new List<DataChangingDatum> ();

      UInt32 ratingCode = this.m_activeRatingCode.LastRead.Value_Data;
      Byte ratingOptions = this.m_activeRatingOptions.LastRead.Value_Data;

      if (this.Owner.Node.Connection.IsOnline)
      {
        this.m_activeCatalogNumber.SynchronousRead (MessagePriority.Idle);
        this.m_activeDescriptiveText.SynchronousRead (MessagePriority.Idle);
        this.m_activeRatingText.SynchronousRead (MessagePriority.Idle);
      }
      else
      {
        foreach (RatingInfoSet set in this.m_RatingTableXml.RatingInfos.Values)
        {
          if (set.RatingCode == ratingCode)
          {
            foreach (RatingOption option in set.RatingOptions.Values)
            {
              if (option.RatingOptions == ratingOptions)
              {
                // An unspecified language is looked up as English, as in InitializeActiveRating.
                StdDrvLanguage langCode = this.DeviceLanguage.Language.LastRead.Value_Data;
                if (langCode == StdDrvLanguage.Unspecified)
                  langCode = StdDrvLanguage.English;

                KindredData<String> data = new KindredData<String> (timestamp, option.CatalogText);
                ret.Add (new DataChangingDatum (data, this.m_activeCatalogNumber, ResultInfo.GetSuccessResult ()));
                this.m_activeCatalogNumber.SetLastRead (data);

                data = new KindredData<String> (timestamp, option.DescriptiveText[langCode].Text);
                ret.Add (new DataChangingDatum (data, this.m_activeDescriptiveText, ResultInfo.GetSuccessResult ()));
                this.m_activeDescriptiveText.SetLastRead (data);

                data = new KindredData<String> (timestamp, option.RatingText[langCode].Text);
                ret.Add (new DataChangingDatum (data, this.m_activeRatingText, ResultInfo.GetSuccessResult ()));
                this.m_activeRatingText.SetLastRead (data);

                break;
              }
            }
            // Only the first set with a matching code is searched, even if its options had no
            // match.
            break;
          }
        }
      }
      return ret;
    }

    #endregion

    #region IConfigModuleData Members

    /// <summary>
    /// Explicit interface members that forward to the base class's cache handling.
    /// </summary>
    void IConfigModuleData.PushConfigDataToBaseCache (LoadConfigOptions a)
    {
      base.PushConfigDataToBaseCache (a);
    }

    void IConfigModuleData.ResetConfigDataFromBaseCache (LoadConfigOptions a)
    {
      base.ResetConfigDataFromBaseCache (a);
    }

    #endregion

  }

}
