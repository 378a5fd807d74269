/*
 * Builds the drive's diagnostic items and keeps them keyed by diagnostic number, either from saved
 * definition data or by reading them from the connected device. Each item is then initialized with
 * its saved definition, language and online data, its scaled values are computed, and its values
 * are reset to their defaults. Two sorted lists hold the same instances under two interfaces and
 * are exposed through Items and Parameters. The class also saves definition and language data,
 * reloads language from the device, builds comparison DataSets against defaults or another module,
 * and uploads non-config data by reading each item. Language load and save run under LockObject_1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Diagnostics;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using System.Xml;
using log4net;
using InitializeFrom = BRIROTO.DataModel.InitializeFrom;
using SaveConfigOptions = BRIROTO.DataModel.SaveConfigOptions;

namespace BRIROTO.StdDrive.DPI.Diagnostics
{
  internal class DpiDiagnosticClass : DpiLangModuleData, IDpiDiagnosticClass, IDpiLoadModuleData, IDefinitionModuleData
  {
    internal static ILog logger = LogManager.GetLogger(typeof(DpiDiagnosticClass));

    /// <summary>
    /// Same text as the Guid literal passed to the base constructor; the two must stay equal if
    /// either changes.
    /// </summary>
    internal const string IDpiDiagnosticsGuid = "8CC8F8D6-326F-416b-A441-9A1C7454E51A";

    #region Data Access

    /// <summary>
    /// Tests the same DiagnosticObj constant support bit that InitializeDpi checks; when it is
    /// clear, InitializeDpi returns success without creating any items.
    /// </summary>
    public bool Supported
    {
      get { return DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.DiagnosticObj); }
    }

    /// <summary>
    /// Set in InitializeDpi only after the boot-mode and support checks pass, so it stays false on
    /// those early returns. It also picks which of the two online full reads is used.
    /// </summary>
    public bool IsInternational { get; private set; }
    #endregion

    #region Private Variables

    /// <summary>
    /// Held by LoadLanguage and SaveLanguage around their walks over the items; it is internal, so
    /// code outside this class can take it too.
    /// </summary>
    internal object LockObject_1 = new object();

    /// <summary>
    /// Diagnostic instances keyed by diagnostic number. They are added only in InitializeDpi.
    /// </summary>
    private SortedList<ushort, IDpiDiagnosticInstance> m_diagnostics = new SortedList<ushort, IDpiDiagnosticInstance>();
    /// <summary>
    /// Holds the same instances under the same keys, typed as basic parameter items. Every add in
    /// InitializeDpi goes to both lists, so their key sets stay identical; Compare relies on this
    /// when it walks a target's Parameters keys and indexes its Items.
    /// </summary>
    private SortedList<ushort, IDpiBasicParameterItem> m_diagnostics2 = new SortedList<ushort, IDpiBasicParameterItem>();
    #endregion

    #region Contructor / Destructor
    /// <summary>
    /// Items and Parameters wrap the two lists here, before InitializeDpi fills them.
    /// </summary>
    public DpiDiagnosticClass() : base(new Guid("8CC8F8D6-326F-416b-A441-9A1C7454E51A"))
    {
      Items = new ReadOnlySortedList<ushort, IDpiDiagnosticInstance>(m_diagnostics);
      Parameters = new ReadOnlySortedList<ushort, IDpiBasicParameterItem>(m_diagnostics2);
    }

    /// <summary>
    /// Returns a new instance whose lists are empty; no diagnostic items are carried over.
    /// </summary>
    protected override CacheableObject CloneWithoutData()
    {
      return new DpiDiagnosticClass();
    }

    #endregion

    #region Methods
    /// <summary>
    /// The 'as' cast yields null when the base translator is not a diagnostics translator.
    /// </summary>
    internal IDpiDiagnosticsTranslator Translator
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return base.Translator as IDpiDiagnosticsTranslator; }
    }

    /// <summary>
    /// Runs in two phases: the first creates the items from saved data or from a device read, and
    /// the second initializes each item with its language, online and definition data and then
    /// computes scaled values. An early return leaves didInitializeFrom at 0 on the boot-mode,
    /// unsupported and no-source paths. On failure or cancel, it returns that result at once, and
    /// any items already added stay in the lists.
    /// </summary>
    protected override ResultInfo InitializeDpi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom)
    {
      didInitializeFrom = 0;
      // Splits the progress into two subtasks weighted 3 and 10. The first covers creating the
      // items and the second covers per-item initialization.
      IList<ProgressTask> myProgressTasks = progressTask.CreateSubTasks(new uint[] { 3, 10 });
      bool bDidInitializeDdbExtend = ((DpiDeviceInfoClass)DeviceInfo).DdbLoadedData.DdbSupportBitsWereInvalid;
      DpiProductExtendedSupportOptions extendedBits = ((DpiDeviceInfoClass)DeviceInfo).DdbLoadedData.ExtendedSupportBits;
      // Snapshots the source flags by bit tests on the two can-init masks. The explicit casts turn
      // a null store into null, but a store of another type would throw here.
      InitInformation initInfo = new InitInformation()
      {
        DbFromSaved = dbCanInitFrom.IsBitSetUInt32(InitializeFrom.Saved),
        DbFromConnection = dbCanInitFrom.IsBitSetUInt32(InitializeFrom.Connection),
        LangFromSaved = langCanInitFrom.IsBitSetUInt32(InitializeFrom.Saved),
        LangFromConnection = langCanInitFrom.IsBitSetUInt32(InitializeFrom.Connection),
        IsInternational = DpiInterpreter.IsUnicode(DeviceInfo.ExtendedSupportBits.LastRead.Value_Data),
        LanguageData = (DpiDiagnosticsLanguageData)langObject,
        ProgressTask = myProgressTasks[0],
        ToLoad = (DpiDiagnosticsDefinitionData)dbObject
      };

      myProgressTasks[0].UpdateCompletion(IsVirtualDevice ? Resources.SettingUpHostDiagnostics : Resources.SettingUpDiagnostics);

      // While the device is in boot mode, no items are created and the method reports success.
      if (DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.DeviceInBootMode))
      {
        return ResultInfo.GetSuccessResult();
      }

      if (!DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.DiagnosticObj))
      {
        return ResultInfo.GetSuccessResult();
      }

      bool dbFromSaved = initInfo.DbFromSaved;
      bool dbFromConnection = initInfo.DbFromConnection;
      IsInternational = initInfo.IsInternational;
      DpiDiagnosticsDefinitionData toLoad = initInfo.ToLoad;

      // When no source is allowed, the method returns success with no items.
      if (dbCanInitFrom == 0)
      {
        return ResultInfo.GetSuccessResult();
      }

      ResultInfo result;
      bool isConverted = false;
      // Marks saved data as converted when all of these hold: it is older than Version1, a
      // connection read is allowed and offers Version1 or newer, and the device is virtual with
      // RealObjects set. For example, with saved version below Version1, translator at Version1,
      // virtual and RealObjects set, isConverted is true and the items are read from the
      // connection even though saved data is allowed.
      if ((dbFromSaved) && (dbObject.SavedVersion < Version1))
      {
        if (dbFromConnection && base.Translator.DataSourceVersion >= Version1)
        {
          if (IsVirtualDevice
            && DeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.RealObjects))
          {
            isConverted = true;
          }
        }
      }

      List<DpiDiagnosticOnlineFull> onlineFullData = null;
      // Saved data wins whenever it is allowed and not converted, even if a connection read is
      // also allowed.
      if (dbFromSaved && !isConverted)
      {
        foreach (KeyValuePair<ushort, DpiDiagnosticInstanceDefinitionData> pair in toLoad.Diagnostics)
        {
          // Keys come from the saved dictionary. A null from Create skips that number, which
          // leaves a gap in the keys.
          DpiDiagnosticInstance item = DpiDiagnosticInstance.Create(this, pair.Key, pair.Value.Descriptor, pair.Value.ExtendedDescriptor);
          if (!ReferenceEquals(item, null))
          {
            m_diagnostics.Add(pair.Key, item);
            m_diagnostics2.Add(pair.Key, item);
          }
        }
        // Marks the first subtask complete at once, since this path makes no device reads.
        myProgressTasks[0].UpdateCompletion(1.0, string.Empty);
        didInitializeFrom |= InitializeFrom.Saved;
      }
      else
      {
        // Reads the instance count first; the full read below is given that count.
        ResponseMessage<ushort> devDataInstances = Translator.ReadNumberOfInstances(Port.Number, IsVirtualDevice, MessagePriority.TuningOperator);
        if (!devDataInstances.ResultInfo.IsSuccess)
        {
          return devDataInstances.ResultInfo;
        }
        // Cancellation is checked here and inside the second-phase loop, but not after the full
        // read.
        if (progressTask.Cancel)
        {
          return ResultInfo.GetCanceledResult();
        }

        ResponseMessage<List<DpiDiagnosticOnlineFull>> responseFull;
        if (initInfo.IsInternational)
        {
          responseFull = Translator.ReadAllIntnlOnlineReadFull(Port.Number, IsVirtualDevice, devDataInstances.ResponseData, myProgressTasks[0]);
        }
        else
        {
          responseFull = Translator.ReadAllOnlineFull(Port.Number, IsVirtualDevice, devDataInstances.ResponseData, myProgressTasks[0]);
        }
        if (!responseFull.ResultInfo.IsSuccess)
        {
          return responseFull.ResultInfo;
        }

        onlineFullData = responseFull.ResponseData;
        // List index i becomes diagnostic number i+1. For example, with 3 entries where Create
        // returns null for the second, the keys are 1 and 3. onlineFullData keeps all 3 entries,
        // so the lookup at Number-1 below still matches.
        for (int i = 0; i < onlineFullData.Count; i++)
        {
          ushort number = (ushort)(i + 1);
          DpiDiagnosticOnlineFull fullData = onlineFullData[i];
          DpiDiagnosticInstance item = DpiDiagnosticInstance.Create(this, number, fullData.DpiDiagnosticDescriptor, fullData.DpiDiagnosticExtendedDescriptor);
          if (!ReferenceEquals(item, null))
          {
            m_diagnostics.Add(number, item);
            m_diagnostics2.Add(number, item);
          }
        }
        didInitializeFrom |= InitializeFrom.Connection;
      }

      {
        // This phase runs for both sources, over whatever items the first phase created.
        string subtaskProgressFormat = IsVirtualDevice ? Resources.SettingUpHostDiagnosticAux : Resources.SettingUpDiagnosticAux;
        {
          // A single info object is reused for every item, and DidInitializeFrom is accumulated
          // across items and merged after the loop.
          DpiDiagnosticInstance.ItemInitializeInfo itemInitializeInfo = new DpiDiagnosticInstance.ItemInitializeInfo()
          {
            DidInitializeFrom = 0,
            DbFromConnection = initInfo.DbFromConnection,
            DbFromSaved = initInfo.DbFromSaved,
            LangFromConnection = initInfo.LangFromConnection,
            LangFromSaved = initInfo.LangFromSaved,
            FullDefData = initInfo.ToLoad,
            ProgressTask = myProgressTasks[1]
          };

          for (int i = 0; i < m_diagnostics.Count; i++)
          {
            DpiDiagnosticInstance item = (DpiDiagnosticInstance)m_diagnostics.Values[i];

            // The fraction runs from 0 up to (n-1)/n. For example, 4 items report 0, 0.25, 0.5 and
            // 0.75.
            itemInitializeInfo.ProgressTask.UpdateCompletion(1.0 * i / m_diagnostics.Count, string.Format(subtaskProgressFormat, item.Number));

            // Clears the per-item fields each pass so one item's data never carries into the next
            // when a lookup misses.
            itemInitializeInfo.ItemDefData = null;
            itemInitializeInfo.OnlineFull = null;
            itemInitializeInfo.ItemLangData = null;
            // Language data is matched by diagnostic number. A missing entry leaves ItemLangData
            // null.
            if (!ReferenceEquals(initInfo.LanguageData, null))
            {
              DpiDiagnosticInstanceLanguageData languageData;
              if (initInfo.LanguageData.Diagnostics.TryGetValue(item.Number, out languageData))
              {
                itemInitializeInfo.ItemLangData = languageData;
              }
            }

            // Online data is set only on the connection path, because onlineFullData stays null
            // after a saved load. The index Number-1 reverses the i+1 numbering, and the Count
            // test keeps it in range. Trimming changes the shared list entry in place.
            if (!ReferenceEquals(onlineFullData, null) && onlineFullData.Count > item.Number - 1)
            {
              itemInitializeInfo.OnlineFull = onlineFullData[item.Number - 1];
              itemInitializeInfo.OnlineFull.DiagnosticName = itemInitializeInfo.OnlineFull.DiagnosticName.TrimNullWhite();
              itemInitializeInfo.OnlineFull.Units = itemInitializeInfo.OnlineFull.Units.TrimNullWhite();
            }

            // Definition data is looked up by number on both paths when a definition store was
            // passed.
            if (!ReferenceEquals(initInfo.ToLoad, null))
            {
              DpiDiagnosticInstanceDefinitionData defData;
              if (initInfo.ToLoad.Diagnostics.TryGetValue(item.Number, out defData))
              {
                itemInitializeInfo.ItemDefData = defData;
              }
            }

            // Cancellation is checked before the item's result, so a cancel is reported even if
            // that item failed.
            result = item.Initialize(itemInitializeInfo);
            if (progressTask.Cancel)
            {
              return ResultInfo.GetCanceledResult();
            }

            if (!result.IsSuccess)
            {
              return result;
            }
          }
          didInitializeFrom |= itemInitializeInfo.DidInitializeFrom;
          // Runs only after every item has initialized successfully; the first failure returns and
          // leaves later items without scaled values.
          foreach (DpiDiagnosticInstance item in m_diagnostics.Values)
          {
            result = item.InitializeScaledValues();
            if (!result.IsSuccess)
            {
              return result;
            }
          }
          // Sets every item to its defaults, stamped with DateTime.MinValue, and raises one
          // data-read event.
          ResetInternalValues(DateTime.MinValue);
          return ResultInfo.GetSuccessResult();
        }
      }
    }

    public MelvizaModuleDataStore GetNewDefinitionObj()
    {
      return new DpiDiagnosticsDefinitionData();
    }

    /// <summary>
    /// Each item fills a fresh definition record, and the records are keyed by diagnostic number,
    /// so the result matches what the saved branch of InitializeDpi reads back.
    /// </summary>
    public MelvizaModuleDataStore SaveDefinitionData()
    {
      Dictionary<ushort, DpiDiagnosticInstanceDefinitionData> diagnosticsDefinition = new Dictionary<ushort, DpiDiagnosticInstanceDefinitionData>();
      foreach (DpiDiagnosticInstance diagnostic in m_diagnostics.Values)
      {
        DpiDiagnosticInstanceDefinitionData defData = new DpiDiagnosticInstanceDefinitionData();
        diagnostic.SaveDefinitionData(ref defData);
        diagnosticsDefinition.Add(diagnostic.Number, defData);
      }
      return new DpiDiagnosticsDefinitionData()
      {
        Diagnostics = diagnosticsDefinition
      };
    }

    public uint DefinitionLoadRatio
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return 42; }
    }

    public ReadOnlySortedList<ushort, IDpiDiagnosticInstance> Items { get; private set; }

    public ReadOnlySortedList<ushort, IDpiBasicParameterItem> Parameters { get; private set; }

    /// <summary>
    /// For each item, under its LockObject_2, replaces the last-read value pair with the default
    /// internal and default scaled data retimed to utcTimeStamp. The _Unlocked setter is used
    /// because the lock is already held. A single FireDataRead follows all items and is raised even
    /// when there are none.
    /// </summary>
    public void ResetInternalValues(DateTime utcTimeStamp)
    {
      foreach (DpiDiagnosticInstance diag in m_diagnostics.Values)
      {
        lock (diag.LockObject_2)
        {
          diag.m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(diag.DefaultInternalData.LastRead.ChangeTime(utcTimeStamp), diag.DefaultScaledData.LastRead.ChangeTime(utcTimeStamp))));
        }
      }
      FireDataRead(new DataChangingInfo());
    }

    /// <summary>
    /// A null store counts as success. The first item whose number is missing from the data stops
    /// the loop with an error: items before it keep their new language, and later items keep their
    /// old language.
    /// </summary>
    protected override ResultInfo LoadLanguage(MelvizaModuleDataStore langData)
    {
      if (langData.IsNull())
      {
        return ResultInfo.GetSuccessResult();
      }

      lock (LockObject_1)
      {
        DpiDiagnosticsLanguageData data = (DpiDiagnosticsLanguageData)langData;
        ResultInfo result = ResultInfo.GetSuccessResult();
        foreach (DpiDiagnosticInstance info in Items.Values)
        {
          DpiDiagnosticInstanceLanguageData myData;
          if (!data.Diagnostics.TryGetValue(info.Number, out myData))
          {
            result = new ResultInfo(new ResultInfoErrorText(Resources.NoLangData_Header,
              string.Format(Resources.NoParLang_Message, Port, info.Number), null,
              new[] { string.Format(Resources.NoLangData_Solution1, DisplayLanguage.ToString(), DeviceInfo.DeviceDescription) }));
            break;
          }
          info.LoadLanguageData(myData);
        }
        return result;
      }
    }

    protected internal override MelvizaModuleDataStore GetNewLanguageObj()
    {
      return new DpiDiagnosticsLanguageData();
    }

    /// <summary>
    /// Builds one language record per item, keyed by number, under the same lock as LoadLanguage.
    /// It always reports success.
    /// </summary>
    protected override ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject)
    {
      lock (LockObject_1)
      {
        Dictionary<ushort, DpiDiagnosticInstanceLanguageData> diagnostics = new Dictionary<ushort, DpiDiagnosticInstanceLanguageData>();
        foreach (DpiDiagnosticInstance diag in m_diagnostics.Values)
        {
          DpiDiagnosticInstanceLanguageData langData = new DpiDiagnosticInstanceLanguageData();
          diag.SaveLanguageData(ref langData);
          diagnostics.Add(diag.Number, langData);
        }
        saveObject = new DpiDiagnosticsLanguageData()
        {
          Diagnostics = diagnostics
        };
        return ResultInfo.GetSuccessResult();
      }
    }

    /// <summary>
    /// Requires CanRead to succeed with WithoutInterruption; any other CanWork value returns a
    /// communication error before any item is touched.
    /// </summary>
    protected override ResultInfo ReloadLanguage(ProgressTask progressTask)
    {
      ResultInfo result;
      CanWorkResult readResult = CanRead();
      if (!readResult.IsSuccess)
      {
        return readResult;
      }
      if (readResult.CanWork != BRIROTO.BasicObjects.CanWork.WithoutInterruption)
      {
        return new InitResult(new ResultInfoErrorText(CommonStrings.Header_CommError(), CommonStrings.UnableToRead("Diagnostics"), null,
            new[] { CommonStrings.Solution_Reconnect() }));
      }
      StdDrvLanguage displayLanguage = DeviceLanguage.Language.LastRead.Value_Data;

      {
        ResultInfo myResult;
        // Takes the highest key as the divisor so progress reaches 1.0 on the last item. With no
        // items there is nothing to reload.
        if (m_diagnostics.Count == 0)
        {
          return ResultInfo.GetSuccessResult();
        }
        // SortedList keys are ascending, so the last key is the largest.
        ushort maxInstance = m_diagnostics.Keys[m_diagnostics.Count - 1];
        foreach (DpiDiagnosticInstance item in Items.Values)
        {
          if (progressTask.Cancel)
          {
            result = InitResult.GetCanceledResult();
            return result;
          }

          // With keys 1, 2 and 5 the progress reads 0.2, 0.4 and 1.0. Gaps in the numbering make
          // the steps uneven.
          progressTask.UpdateCompletion(1.0 * item.Number / maxInstance, string.Format(Resources.SettingUpDiagnostic, item.Number));

          // Cancellation is checked before each item, and the first failing item ends the loop
          // with its result.
          myResult = item.ReloadLanguageData(progressTask);
          if (!myResult.IsSuccess)
          {
            result = myResult;
            return result;
          }
        }
      }

      return ResultInfo.GetSuccessResult();
    }

    #region Compare

    public bool CanCompare
    {
      get { return true; }
    }

    /// <summary>
    /// Builds one table holding only the items whose last-read internal or scaled value differs
    /// from its default, in ascending number order. ReadOnly is true when the Writable descriptor
    /// bit is clear. With no differing items, the table is empty but is still added to the DataSet.
    /// </summary>
    public DataSet CompareToDefaults()
    {
      DataSet sourceData = new DataSet(Resources.Diagnostics);

      ModuleDataTable source = new ModuleDataTable(Resources.DefaultCompare, CompareTableType.Source);
      DataColumn sourceIndex = new DataColumn(Resources.Number, typeof(int));
      DataColumn sourceName = new DataColumn(Resources.Name, typeof(string));
      DataColumn sourceScaled = new DataColumn(Resources.Value, typeof(string));
      DataColumn sourceUnits = new DataColumn(Resources.Units, typeof(string));
      DataColumn sourceInternal = new DataColumn(Resources.InternalValue, typeof(string));
      DataColumn sourceDefault = new DataColumn(Resources.Default, typeof(string));
      DataColumn sourceMin = new DataColumn(Resources.Min, typeof(string));
      DataColumn sourceMax = new DataColumn(Resources.Max, typeof(string));
      DataColumn sourceReadOnly = new DataColumn(ReadOnlyHeader, typeof(bool));
      source.Columns.Add(sourceIndex);
      source.Columns.Add(sourceName);
      source.Columns.Add(sourceScaled);
      source.Columns.Add(sourceUnits);
      source.Columns.Add(sourceInternal);
      source.Columns.Add(sourceDefault);
      source.Columns.Add(sourceMin);
      source.Columns.Add(sourceMax);
      source.Columns.Add(sourceReadOnly);

      foreach (IDpiDiagnosticInstance item in Items.Values)
      {
        if ((item.InternalValue.LastRead.Value_Data != item.DefaultInternalData.LastRead.Value_Data)
          || (item.ScaledValue.LastRead.Value_Data != item.DefaultScaledData.LastRead.Value_Data))
        {
          DataRow row = source.NewRow();
          row[Resources.Number] = item.Number.ToString();
          row[Resources.Name] = item.Name.LastRead.Value_Data;
          row[Resources.Value] = item.ScaledValue.LastRead.Value_String;
          row[Resources.Units] = item.Units.LastRead.Value_Data;
          row[Resources.InternalValue] = item.InternalValue.LastRead.Value_String;
          row[Resources.Default] = item.DefaultScaledData.LastRead.Value_String;
          row[Resources.Min] = item.MinimumScaledData.LastRead.Value_String;
          row[Resources.Max] = item.MaximumScaledData.LastRead.Value_String;
          row[ReadOnlyHeader] = !item.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);
          source.Rows.Add(row);
        }
      }

      sourceData.Tables.Add(source);

      return sourceData;
    }

    /// <summary>
    /// Column name is a fixed constant rather than a Resources string, so it is the same in every
    /// table regardless of resources.
    /// </summary>
    const string ReadOnlyHeader = "ReadOnly";

    /// <summary>
    /// With a null target, it returns one table listing every item. With a target, it returns a
    /// source table and a target table whose rows pair up by diagnostic number. Items equal in both
    /// internal and scaled value are left out. Differing items fill both rows. Source-only items
    /// leave the target row with just the number, and target-only items do the same on the source
    /// side. If the target has no diagnostic class, it returns a DataSet with no tables.
    /// </summary>
    public DataSet Compare(BRIROTO.DataModel.Module target)
    {
      DataSet sourceData = new DataSet();
      bool isEdd = !ReferenceEquals(target, null);

      ModuleDataTable source = new ModuleDataTable(Resources.SourceData, CompareTableType.Source);
      DataColumn sourceIndex = new DataColumn(Resources.Number, typeof(int));
      DataColumn sourceName = new DataColumn(Resources.Name, typeof(string));
      DataColumn sourceScaled = new DataColumn(Resources.Value, typeof(string));
      DataColumn sourceUnits = new DataColumn(Resources.Units, typeof(string));
      DataColumn sourceInternal = new DataColumn(Resources.InternalValue, typeof(string));
      DataColumn sourceDefault = new DataColumn(Resources.Default, typeof(string));
      DataColumn sourceMin = new DataColumn(Resources.Min, typeof(string));
      DataColumn sourceMax = new DataColumn(Resources.Max, typeof(string));
      DataColumn sourceReadOnly = new DataColumn(ReadOnlyHeader, typeof(bool));
      source.Columns.Add(sourceIndex);
      source.Columns.Add(sourceName);
      source.Columns.Add(sourceScaled);
      source.Columns.Add(sourceUnits);
      source.Columns.Add(sourceInternal);
      source.Columns.Add(sourceDefault);
      source.Columns.Add(sourceMin);
      source.Columns.Add(sourceMax);
      source.Columns.Add(sourceReadOnly);

      // Works on a copy so the removals below never touch m_diagnostics.
      SortedList<ushort, IDpiDiagnosticInstance> sourceItems = new SortedList<ushort, IDpiDiagnosticInstance>(m_diagnostics);
      SortedList<ushort, IDpiDiagnosticInstance> targetItems = new SortedList<ushort, IDpiDiagnosticInstance>();
      IList<ushort> sourceKeys = new List<ushort>(sourceItems.Keys);

      if (isEdd)
      {
        IDpiDiagnosticClass diag;
        target.Data_TryGetValue(out diag);
        if (ReferenceEquals(diag, null))
        {
          return sourceData;
        }

        // Target keys are taken from Parameters and the items from Items; both lists hold the same
        // keys.
        foreach (ushort i in diag.Parameters.Keys)
        {
          targetItems.Add(i, diag.Items[i]);
        }

        ModuleDataTable targetTable = new ModuleDataTable(Resources.TargetData, CompareTableType.Target);
        DataColumn targetIndex = new DataColumn(Resources.Number, typeof(int));
        DataColumn targetName = new DataColumn(Resources.Name, typeof(string));
        DataColumn targetScaled = new DataColumn(Resources.Value, typeof(string));
        DataColumn targetUnits = new DataColumn(Resources.Units, typeof(string));
        DataColumn targetInternal = new DataColumn(Resources.InternalValue, typeof(string));
        DataColumn targetDefault = new DataColumn(Resources.Default, typeof(string));
        DataColumn targetMin = new DataColumn(Resources.Min, typeof(string));
        DataColumn targetMax = new DataColumn(Resources.Max, typeof(string));
        DataColumn targetReadOnly = new DataColumn(ReadOnlyHeader, typeof(bool));
        targetTable.Columns.Add(targetIndex);
        targetTable.Columns.Add(targetName);
        targetTable.Columns.Add(targetScaled);
        targetTable.Columns.Add(targetUnits);
        targetTable.Columns.Add(targetInternal);
        targetTable.Columns.Add(targetDefault);
        targetTable.Columns.Add(targetMin);
        targetTable.Columns.Add(targetMax);
        targetTable.Columns.Add(targetReadOnly);

        SortedList<ushort, ValuePair<DataRow, DataRow>> commons = new SortedList<ushort, ValuePair<DataRow, DataRow>>();

        IList<ushort> targetKeys = new List<ushort>(targetItems.Keys);
        foreach (ushort i in sourceKeys)
        {
          DataRow lhs = source.NewRow();
          DataRow rhs = targetTable.NewRow();

          IDpiDiagnosticInstance item = sourceItems[i];

          lhs[Resources.Number] = item.Number;
          lhs[Resources.Name] = item.Name.LastRead.Value_Data;
          lhs[Resources.Value] = item.ScaledValue.LastRead.Value_String;
          lhs[Resources.Units] = item.Units.LastRead.Value_Data;
          lhs[Resources.InternalValue] = item.InternalValue.LastRead.Value_String;
          lhs[Resources.Default] = item.DefaultScaledData.LastRead.Value_String;
          lhs[Resources.Min] = item.MinimumScaledData.LastRead.Value_String;
          lhs[Resources.Max] = item.MaximumScaledData.LastRead.Value_String;
          lhs[ReadOnlyHeader] = !item.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);

          rhs[Resources.Number] = item.Number;
          // For example, if number 4 exists on both sides with equal internal and scaled values,
          // it is removed from both working lists and produces no row.
          if (targetKeys.Contains(i))
          {
            IDpiDiagnosticInstance targetItem = targetItems[i];
            if ((item.InternalValue.LastRead.Value_Data != targetItem.InternalValue.LastRead.Value_Data)
              || (item.ScaledValue.LastRead.Value_Data != targetItem.ScaledValue.LastRead.Value_Data))
            {
              rhs[Resources.Name] = targetItem.Name.LastRead.Value_Data;
              rhs[Resources.Value] = targetItem.ScaledValue.LastRead.Value_String;
              rhs[Resources.Units] = targetItem.Units.LastRead.Value_Data;
              rhs[Resources.InternalValue] = targetItem.InternalValue.LastRead.Value_String;
              rhs[Resources.Default] = targetItem.DefaultScaledData.LastRead.Value_String;
              rhs[Resources.Min] = targetItem.MinimumScaledData.LastRead.Value_String;
              rhs[Resources.Max] = targetItem.MaximumScaledData.LastRead.Value_String;
              rhs[ReadOnlyHeader] = !targetItem.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);
            }
            else
            {
              sourceItems.Remove(i);
              targetItems.Remove(i);
              continue;
            }
            // Removing matched numbers from targetItems leaves only target-only items for the
            // second loop.
            targetItems.Remove(i);
          }
          sourceItems.Remove(i);
          commons.Add(i, new ValuePair<DataRow, DataRow>(lhs, rhs));
        }

        // Takes a fresh key snapshot because the loop body removes entries from targetItems.
        targetKeys = new List<ushort>(targetItems.Keys);
        foreach (ushort i in targetKeys)
        {
          DataRow lhs = source.NewRow();
          DataRow rhs = targetTable.NewRow();

          IDpiDiagnosticInstance item = targetItems[i];
          lhs[Resources.Number] = item.Number;
          rhs[Resources.Number] = item.Number;
          rhs[Resources.Name] = item.Name.LastRead.Value_Data;
          rhs[Resources.Value] = item.ScaledValue.LastRead.Value_String;
          rhs[Resources.Units] = item.Units.LastRead.Value_Data;
          rhs[Resources.InternalValue] = item.InternalValue.LastRead.Value_String;
          rhs[Resources.Default] = item.DefaultScaledData.LastRead.Value_String;
          rhs[Resources.Min] = item.MinimumScaledData.LastRead.Value_String;
          rhs[Resources.Max] = item.MaximumScaledData.LastRead.Value_String;
          rhs[ReadOnlyHeader] = !item.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);

          targetItems.Remove(i);
          commons.Add(i, new ValuePair<DataRow, DataRow>(lhs, rhs));
        }

        // commons is sorted by number, so row k of the source table and row k of the target table
        // always describe the same diagnostic.
        foreach (KeyValuePair<ushort, ValuePair<DataRow, DataRow>> entry in commons)
        {
          source.Rows.Add(entry.Value.Value1);
          targetTable.Rows.Add(entry.Value.Value2);
        }
        sourceData.Tables.Add(source);
        sourceData.Tables.Add(targetTable);
      }
      else
      {
        foreach (ushort i in sourceKeys)
        {
          IDpiDiagnosticInstance item = sourceItems[i];
          // Values are given in the same order as the columns were added.
          source.Rows.Add(new object[] {
              item.Number,
              item.Name.LastRead.Value_Data,
              item.ScaledValue.LastRead.Value_String,
              item.Units.LastRead.Value_Data,
              item.InternalValue.LastRead.Value_String,
              item.DefaultScaledData.LastRead.Value_String,
              item.MinimumScaledData.LastRead.Value_String,
              item.MaximumScaledData.LastRead.Value_String,
              !item.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable)
            });
          sourceItems.Remove(i);
        }
        sourceData.Tables.Add(source);
      }

      return sourceData;
    }

    #endregion

    #region Upload

    /// <summary>
    /// Zero because this module has no upload config data to weigh.
    /// </summary>
    public uint UploadConfigLoadRatio
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return 0; }
    }

    /// <summary>
    /// One unit per item, matching the one synchronous read per item in UploadPiecemeal.
    /// </summary>
    public uint NonConfigLoadRatio
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return (uint)m_diagnostics.Count; }
    }

    /// <summary>
    /// Does nothing and succeeds unless the NonConfigData option bit is set. Otherwise it reads
    /// each item in ascending number order through TryTask. The first failure returns without
    /// raising the data-read event, and a full pass raises it once.
    /// </summary>
    public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
    {
      if (options.IsBitSetUInt32(DpiUploadDataOptions.NonConfigData))
      {
        ResultInfo result;
        List<DpiDiagnosticInstance> items = new List<DpiDiagnosticInstance>();
        string subtaskProgressFormat = IsVirtualDevice ? Resources.UploadingHostDiagnostic : Resources.UploadingDiagnostic;
        foreach (DpiDiagnosticInstance diag in m_diagnostics.Values)
        {
          items.Add(diag);
        }

        for (int i = 0; i < items.Count; i++)
        {
          // Progress fraction i/count, reported before each item is read.
          taskData.ProgressTask.UpdateCompletion(1.0 * i / items.Count, string.Format(subtaskProgressFormat, items[i].Number));
          result = taskData.TryTask(items[i].OnlineReadFull.SynchronousRead, priority).ResultInfo;
          {
            if (!result.IsSuccess)
            {
              return result;
            }
          }
        }

        FireDataRead(new DataChangingInfo());
      }
      return ResultInfo.GetSuccessResult();
    }

    public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
    {
      List<DpiConfigDataPiece> downloadData = null;
      return downloadData;
    }

    public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
    {
      return ResultInfo.GetSuccessResult();
    }

    #endregion

    #region Config Methods
    /// <summary>
    /// Both explicit interface members forward straight to the base class implementations.
    /// </summary>
    void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions a)
    {
      base.PushConfigDataToBaseCache(a);
    }

    void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions a)
    {
      base.ResetConfigDataFromBaseCache(a);
    }

    public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
    {
    }

    public MelvizaModuleDataStore SaveConfigData()
    {
      // Delegates with an options value of 0.
      return SaveConfigData(0);
    }

    public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
    {
      return null;
    }

    public MelvizaModuleDataStore GetNewConfigObj()
    {
      return null;
    }
    #endregion

    #endregion

    /// <summary>
    /// Values computed once at the start of InitializeDpi and read in both phases. The four
    /// booleans mirror the Saved and Connection bits of the two can-init masks.
    /// </summary>
    internal class InitInformation
    {
      public bool DbFromSaved;
      public bool DbFromConnection;
      public DpiDiagnosticsDefinitionData ToLoad;
      public bool LangFromSaved;
      public bool LangFromConnection;
      public DpiDiagnosticsLanguageData LanguageData;
      public ProgressTask ProgressTask;
      public bool IsInternational;
    }
  }
}
