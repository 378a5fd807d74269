using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Maintenance;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.ProcessDisplay
{
    /// <summary>
    /// Process Display access object
    /// </summary>
    internal class DpiProcessDisplay : DpiModuleData, IDpiProcessDisplay, IDpiLoadModuleData
    {
        internal const string IDpiProcessDisplayGuid = "6385917D-9B57-4cd9-A44B-F1D56C77562A";

        /// <summary>
        /// Application logger
        /// </summary>
        internal static readonly ILog logger = LogManager.GetLogger(typeof(DpiProcessDisplay));

        /// <summary>
        /// Process Display Command object
        /// </summary>
        private DpiProcessCommand m_processCommand;

        /// <summary>
        /// Dictionary of Process Display instances
        /// </summary>
        private readonly SortedList<byte, IDpiProcessDisplayInstance> m_processDisplays;

        /// <summary>
        /// Read-only Dictionary of Process Display instances
        /// </summary>
        private ReadOnlyDictionary<byte, IDpiProcessDisplayInstance> m_roProcessDisplays;

        /// <summary>
        /// Initialize a new instance of the DpiProcessDisplay class
        /// </summary>
        public DpiProcessDisplay()
            : base(new Guid(IDpiProcessDisplayGuid))
        {
            m_processCommand = new DpiProcessCommand(this);
            m_processDisplays = new SortedList<byte, IDpiProcessDisplayInstance>();
            // The read-only view wraps the live list, so slots added during initialization appear
            // through ProcessDisplays without the view being rebuilt.
            m_roProcessDisplays = new ReadOnlyDictionary<byte, IDpiProcessDisplayInstance>(m_processDisplays);
        }

        #region DpiModuleData Implementation

        /// <summary>
        /// Initialize the Process Display
        /// </summary>
        /// <param name="loadObject">Data to be loaded based on initialization options</param>
        /// <param name="loadNode">XML data location of object data</param>
        /// <param name="progressTask">Progress task object</param>
        /// <param name="canInitializeFrom">Information on what the Connection is willing to initialize from</param>
        /// <param name="didInitializeFrom">Information on the initialization that occurred</param>
        /// <exception cref="ArgumentNullException">loadObject is null, and canInitializeFrom indicates that we should from a file</exception>
        /// <exception cref="ArgumentNullException">loadNode is null, and canInitializeFrom indicates that we should from a file</exception>
        /// <returns>Object to determine result of request</returns>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode,
            ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Assume nothing was initialized from.
            didInitializeFrom = InitializeFrom.None;

            try
            {
                // Check to see if in Boot Mode
                if (DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data))
                {
                    // In Boot Mode, no IDpiProcessDisplay available
                    return ResultInfo.GetSuccessResult();
                }

                // Check to see if Process Display is supported by the device
                IsSupported = EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.ProcessDisplayObj);
                // An unsupported device also reports success with no slots, so callers must check
                // IsSupported instead of the result.
                if (!IsSupported)
                {
                    // Not supported, no IDpiProcessDisplay available
                    return ResultInfo.GetSuccessResult();
                }

                // Only needed if the module will be contacting a device
                progressTask.UpdateCompletion(0.0, "Setting up Process Display");

                // Hold international flag
                IsInternational = DpiInterpreter.IsUnicode(DeviceInfo.ExtendedSupportBits.LastRead.Value_Data);

                //Check to see if the Process Display can be initialized from the connection or a file
                if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.Definition))
                {
                    // With the Definition bit set, loadObject must be a
                    // DpiProcessDisplayDefinitionData. A null loadObject or another type throws
                    // here.
                    DpiProcessDisplayDefinitionData definitionData = (DpiProcessDisplayDefinitionData)loadObject;

                    // Create process display based on loaded data
                    for (int i = 0; i < definitionData.ProcessDisplays.Count; i++)
                    {
                        // Slot numbers are 1-based list positions, so the first definition entry
                        // becomes slot 1. The byte cast means more than 255 entries would wrap
                        // around, and the SortedList Add would then throw on the duplicate key.
                        DpiProcessDisplayInstance processDisplayInterp = new DpiProcessDisplayInstance(this, (byte)(i + 1),
                            definitionData.ProcessDisplays[i].DefaultParameterInstanceNumber, definitionData.ProcessDisplays[i].DefaultScalingFactorValue,
                            definitionData.ProcessDisplays[i].DefaultCustomTextString);
                        if (!ReferenceEquals(processDisplayInterp, null))
                        {
                            m_processDisplays.Add((byte)(i + 1), processDisplayInterp);
                        }
                    }

                    ScaleFactorMax = definitionData.ScaleFactorLimits;
                    // The limit is mirrored into a symmetric range. For example, a limit of 100
                    // gives a range of -100 to 100. A limit of short.MinValue would overflow the
                    // negation and stay negative.
                    ScaleFactorMin = (short)-definitionData.ScaleFactorLimits;
                    didInitializeFrom |= InitializeFrom.Definition;
                }
                else if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.Connection))
                {
                    // Read Process Display Instance count
                    ResponseMessage<byte> respCnt = Translator.ReadProcessDisplayCount(Port.Number, IsVirtualDevice,
                        MessagePriority.Default);
                    // Cancel is checked only after the count read returns, so a cancel during that
                    // read still waits for it.
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }
                    if (!respCnt.ResultInfo.IsSuccess)
                    {
                        return respCnt.ResultInfo;
                    }

                    // Read Process Display Instance full information
                    ResponseMessage<List<DpiProcessDisplayFullAllInfo>> respPDInstances;
                    // Devices with the unicode support bit need the international read, because
                    // their custom text is read with a different request.
                    if (IsInternational)
                    {
                        respPDInstances = Translator.ReadAllIntnlFullInfo(Port.Number, IsVirtualDevice, respCnt.ResponseData, progressTask);
                    }
                    else
                    {
                        respPDInstances = Translator.ReadAllFullInfo(Port.Number, IsVirtualDevice, respCnt.ResponseData, progressTask);
                    }
                    if (!respPDInstances.ResultInfo.IsSuccess)
                    {
                        return respPDInstances.ResultInfo;
                    }
                    List<DpiProcessDisplayFullAllInfo> pdInstances = respPDInstances.ResponseData;

                    // Convert Process Display full information to instances
                    for (int i = 0; i < pdInstances.Count; i++)
                    {
                        // Slot numbers come from list order, not from the device, so the count
                        // read earlier only bounds how many entries are fetched.
                        byte instNumber = (byte)(i + 1);
                        DpiProcessDisplayFullAllInfo info = pdInstances[i];
                        DpiProcessDisplayInstance processDisplayInterp = new DpiProcessDisplayInstance(this, instNumber, info.ParameterNumber,
                            info.ScalingFactorValue, info.CustomTextString.TrimNullWhite());
                        if (!ReferenceEquals(processDisplayInterp, null))
                        {
                            m_processDisplays.Add(instNumber, processDisplayInterp);
                        }
                    }

                    // Read Process Display Instance scaling factor limits
                    ResponseMessage<short> respSfLimits = Translator.ReadScaleFactorLimits(Port.Number, IsVirtualDevice,
                        MessagePriority.Default);
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }
                    if (!respSfLimits.ResultInfo.IsSuccess)
                    {
                        return respSfLimits.ResultInfo;
                    }
                    ScaleFactorMax = respSfLimits.ResponseData;
                    // This uses the same symmetric range as the definition path, so both sources
                    // give identical limits.
                    ScaleFactorMin = (short)-respSfLimits.ResponseData;

                    didInitializeFrom |= InitializeFrom.Connection;
                }

                // Cache information that should not be considered "read"
                ResetInternalValues(DateTime.MinValue);

                // Success
                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                // Runs on every exit, including boot mode, unsupported device, cancel and failure,
                // so the progress task always ends at 100%.
                progressTask.UpdateCompletion(1.0, String.Empty);
            }
        }

        /// <summary>
        /// Cloning algorithm without cloning the cacheable data.
        /// </summary>
        /// <returns>New module object</returns>
        protected override CacheableObject CloneWithoutData()
        {
            // The clone starts empty and must be initialized again to obtain slots.
            return new DpiProcessDisplay();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Property to hold interpreter for Translator properly typed
        /// </summary>
        internal IDpiProcessDisplayTranslator Translator
        {
            [DebuggerStepThrough]
            get { return base.Translator as IDpiProcessDisplayTranslator; }
        }

        #region IDpiProcessDisplay Implementation

        /// <summary>
        /// Gets the value of an indicator that shows whether this module is supported by the device
        /// </summary>
        public bool IsSupported
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the value of an indicator that shows whether the device uses international strings
        /// </summary>
        public bool IsInternational
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the module command access object for the Process Display
        /// </summary>
        public IDpiProcessCommand ProcessCommand
        {
            [DebuggerStepThrough]
            get { return m_processCommand; }
        }

        /// <summary>
        /// Gets the collection of Process Display instances
        /// </summary>
        public ReadOnlyDictionary<byte, IDpiProcessDisplayInstance> ProcessDisplays
        {
            [DebuggerStepThrough]
            get { return m_roProcessDisplays; }
        }

        /// <summary>
        /// Gets the maximum scaling factor limit
        /// </summary>
        public Int16 ScaleFactorMax
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the minimum value of scaling factor limit
        /// </summary>
        public Int16 ScaleFactorMin
        {
            get;
            private set;
        }

        #endregion

        #endregion

        #region IDpiLoadModuleData Implementation

        /// <summary>
        /// Gets a value to show the load ratio for initializing from definition
        /// </summary>
        public uint DefinitionLoadRatio
        {
            get { return 3; }
        }

        /// <summary>
        /// Gets a value to show the load ratio for upload, download, and loading configuration from file
        /// </summary>
        public uint UploadConfigLoadRatio
        {
            [DebuggerStepThrough]
            get { return (uint)ProcessDisplays.Count; }
        }

        /// <summary>
        /// Gets a value to show the load ratio for initializing from connection
        /// </summary>
        public uint NonConfigLoadRatio { [DebuggerStepThrough] get { return 0; } }

        #endregion

        #region IConfigModuleData Implementation

        /// <summary>
        /// Gets a new configuration data store
        /// </summary>
        /// <returns>New configuration data store</returns>
        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new ProcessDisplayConfigData();
        }

        /// <summary>
        /// Save Process Display data into a MelvizaModuleDataStore
        /// </summary>
        /// <returns>MelvizaModuleDataStore with  Process Display filled in</returns>
        public MelvizaModuleDataStore SaveConfigData()
        {
            return SaveConfigData(SaveConfigOptions.None);
        }

        /// <summary>
        /// Save Process Display data into a MelvizaModuleDataStore
        /// </summary>
        /// <param name="options">Options that may determine how to save the configuration.</param>
        /// <returns>MelvizaModuleDataStore with  Process Display filled in</returns>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            // The options argument is not used, so every slot is always saved in slot-number
            // order.
            List<DpiProcessDisplayInstanceConfigData> pdInsts = new List<DpiProcessDisplayInstanceConfigData>();
            foreach (DpiProcessDisplayInstance inst in ProcessDisplays.Values)
            {
                pdInsts.Add(inst.GetConfigData());
            }
            ProcessDisplayConfigData configObj = new ProcessDisplayConfigData() { ProcessDisplays = pdInsts };
            return configObj;
        }

        /// <summary>
        /// Load Process Display data from a MelvizaModuleDataStore
        /// </summary>
        /// <param name="loadObject">MelvizaModuleDataStore with Process Display to load</param>
        /// <param name="options">Options determine what Process Display objects to load.</param>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            ProcessDisplayConfigData configObj = (ProcessDisplayConfigData)loadObject;
            for (int i = 0; i < configObj.ProcessDisplays.Count; i++)
            {
                IDpiProcessDisplayInstance findInst;
                // Config entries map to slots by position plus one. Entries beyond the existing
                // slots are ignored, and slots with no entry are left unchanged.
                if (m_processDisplays.TryGetValue((byte)(i + 1), out findInst))
                {
                    if (configObj.ProcessDisplays[i].IsNotNull())
                    {
                        ((DpiProcessDisplayInstance)findInst).LoadConfigData(configObj.ProcessDisplays[i], configObj.UtcTimeStamp);
                    }
                    else if (!options.HasBit(LoadConfigOptions.DownloadFile))
                    {
                        ((DpiProcessDisplayInstance)findInst).OfflineReset(configObj.UtcTimeStamp);
                    }
                }
            }

            // Listeners are notified once, after all slots have been loaded.
            FireDataRead(new DataChangingInfo());
        }

        #endregion

        #region IDefinitionModuleData Implementation

        /// <summary>
        /// Gets a new Process Display definition data store
        /// </summary>
        /// <returns>New module definition data store</returns>
        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiProcessDisplayDefinitionData();
        }

        /// <summary>
        /// Save module data to definition file. Note that all the data need to be discard before load from definition
        /// </summary>
        /// <returns>MelvizaModuleDataStore with module data filled in</returns>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            List<DpiProcessDisplayInstanceDefinitionData> pdInsts = new List<DpiProcessDisplayInstanceDefinitionData>();
            foreach (DpiProcessDisplayInstance inst in m_processDisplays.Values)
            {
                DpiProcessDisplayInstanceDefinitionData defData = new DpiProcessDisplayInstanceDefinitionData();
                inst.SaveDefinitionData(ref defData);
                pdInsts.Add(defData);
            }
            DpiProcessDisplayDefinitionData definitionObj = new DpiProcessDisplayDefinitionData()
            {
                ScaleFactorLimits = ScaleFactorMax,
                ProcessDisplays = pdInsts
            };
            return definitionObj;
        }

        #endregion

        #region IDpiModuleData Implementation

        /// <summary>
        /// Piecemeal upload method to read this object from device
        /// </summary>
        /// <param name="taskData">Long running task data</param>
        /// <param name="options">Upload data options</param>
        /// <param name="priority">MessagePriority of request</param>
        /// <returns>ResultInfo indicating information about result</returns>
        public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options,
            MessagePriority priority)
        {
            // Check to see if configuration data is desired
            if (EnumHelper.IsBitSetUInt32(options, DpiUploadDataOptions.ConfigData))
            {
                // For each Process Display in *current device*
                foreach (IDpiProcessDisplayInstance inst in ProcessDisplays.Values)
                {
                    // Handle defaulting from definition by putting information on
                    // what the device should be rather than what was on the device
                    if (Translator.IsNull())
                    {
                        DpiProcessDisplayFullAllInfo pdDefault = new DpiProcessDisplayFullAllInfo()
                        {
                            ParameterNumber = inst.DefaultData.ParameterNumber,
                            CustomTextString = inst.DefaultData.CustomTextString,
                            ScalingFactorValue = inst.DefaultData.ScalingFactorValue
                        };
                        ((DpiProcessDisplayInstance)inst).m_fullAllInfo.SetLastRead(
                            new KindredData<DpiProcessDisplayFullAllInfo>(pdDefault));
                    }
                    else
                    {
                        // Not defaulting from definition, read information from device
                        ResultInfo info = taskData.TryTask<KindredData<DpiProcessDisplayFullAllInfo>>(inst.FullAllInfo.SynchronousRead,
                            priority).ResultInfo;
                        // The first failed read stops the upload. Slots before it keep their new
                        // values, and the ones after it are not read.
                        if (!info.IsSuccess)
                        {
                            return info;
                        }
                    }
                }
            }

            // Completion is reported only on the success path; an early failure return skips it.
            taskData.ProgressTask.UpdateCompletion(1.0, String.Empty);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Get the DpiConfigDataPiece list for all the associated modules
        /// </summary>
        /// <param name="requiredData">Determines what data needs to be downloaded</param>
        /// <param name="includeDefaultData">Determines if default data should be included in the returned pieces</param>
        /// <returns>List of DpiConfigDataPiece</returns>
        public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            List<DpiConfigDataPiece> returnVal = new List<DpiConfigDataPiece>();
            foreach (IDpiProcessDisplayInstance inst in ProcessDisplays.Values)
            {
                DpiConfigDataPiece pd = inst.FullAllInfo.GetConfigPart(requiredData);
                // Slots that have nothing to contribute for requiredData are left out. The
                // includeDefaultData argument is not consulted.
                if (!ReferenceEquals(pd, null))
                {
                    returnVal.Add(pd);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Sets current value and last read value for each Process display instance
        /// </summary>
        /// <param name="resetToDefaultByDefault">Determines if objects should be reset to their default values if not included in data</param>
        /// <param name="data">Data from upload</param>
        /// <returns>ResultInfo indicating information about result</returns>
        public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
        {
            foreach (Byte key in ProcessDisplays.Keys)
            {
                // Stops at the first slot that fails to apply, so the slots before it keep their
                // new values.
                ResultInfo result = ProcessDisplays[key].ApplyValue(resetToDefaultByDefault, data);
                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Resets internal caches for Process Display
        /// </summary>
        /// <param name="utcTimeStamp">UTC time stamp to give to objects</param>
        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            foreach (DpiProcessDisplayInstance inst in m_processDisplays.Values)
            {
                inst.OfflineReset(utcTimeStamp);
            }
        }

        /// <summary>
        /// Does this module support comparison to the default
        /// </summary>
        public bool CanCompare
        {
            get { return true; }
        }

        /// <summary>
        /// Compares the current data to the default data
        /// </summary>
        /// <returns>Comparison data object</returns>
        public DataSet CompareToDefaults()
        {
            DataSet returnSet = new DataSet(Resources.ProcessDisplay);

            ModuleDataTable compareToShow = new ModuleDataTable(Resources.DefaultCompare, CompareTableType.Difference);
            DataColumn num = new DataColumn(Resources.Number, typeof(byte));
            DataColumn param = new DataColumn(Resources.ParameterNumber, typeof(string));
            DataColumn scale = new DataColumn(Resources.Scale, typeof(string));
            DataColumn custom = new DataColumn(Resources.CustomTextHeader, typeof(string));
            compareToShow.Columns.Add(num);
            compareToShow.Columns.Add(param);
            compareToShow.Columns.Add(scale);
            compareToShow.Columns.Add(custom);

            ModuleDataTable defs = new ModuleDataTable(Resources.Default, CompareTableType.Default);
            DataColumn defNum = new DataColumn(Resources.Number, typeof(byte));
            DataColumn defParam = new DataColumn(Resources.ParameterNumber, typeof(string));
            DataColumn defScale = new DataColumn(Resources.Scale, typeof(string));
            DataColumn defCustom = new DataColumn(Resources.CustomTextHeader, typeof(string));
            defs.Columns.Add(defNum);
            defs.Columns.Add(defParam);
            defs.Columns.Add(defScale);
            defs.Columns.Add(defCustom);
            foreach (IDpiProcessDisplayInstance inst in ProcessDisplays.Values)
            {
                // Only slots whose last-read data differs from their defaults produce rows. Each
                // row in the difference table has its matching default row at the same index.
                if (!inst.FullAllInfo.LastRead.Value_Data.Equals(inst.DefaultData))
                {
                    compareToShow.Rows.Add(new object[] {inst.Instance, inst.FullAllInfo.LastRead.Value_Data.ParameterNumber.ToString(),
                        inst.FullAllInfo.LastRead.Value_Data.ScalingFactorValue.ToString(),
                        inst.FullAllInfo.LastRead.Value_Data.CustomTextString});
                    defs.Rows.Add(new object[] {inst.Instance, inst.DefaultData.ParameterNumber.ToString(), inst.DefaultData.ScalingFactorValue.ToString(), 
                        inst.DefaultData.CustomTextString});
                }
            }

            returnSet.Tables.Add(compareToShow);
            returnSet.Tables.Add(defs);
            return returnSet;
        }

        /// <summary>
        /// Compares a target module to this one
        /// </summary>
        /// <param name="target">Target module to be compared</param>
        /// <returns>Comparison data object</returns>
        public DataSet Compare(Module target)
        {
            DataSet returnSet = new DataSet();

            bool targetIsNull = ReferenceEquals(target, null);
            ModuleDataTable sourceShow = new ModuleDataTable(Resources.SourceData, CompareTableType.Default);
            DataColumn num = new DataColumn(Resources.Number, typeof(byte));
            DataColumn param = new DataColumn(Resources.ParameterNumber, typeof(string));
            DataColumn scale = new DataColumn(Resources.Scale, typeof(string));
            DataColumn custom = new DataColumn(Resources.CustomTextHeader, typeof(string));
            sourceShow.Columns.Add(num);
            sourceShow.Columns.Add(param);
            sourceShow.Columns.Add(scale);
            sourceShow.Columns.Add(custom);

            // Works on a copy so entries can be removed as they are matched without changing
            // m_processDisplays. Whatever is left in tgtMods after the first loop exists only on
            // the target.
            SortedList<byte, IDpiProcessDisplayInstance> srcMods = new SortedList<byte, IDpiProcessDisplayInstance>(m_processDisplays);
            SortedList<byte, IDpiProcessDisplayInstance> tgtMods = new SortedList<byte, IDpiProcessDisplayInstance>();

            IList<byte> srcKeyList = new List<byte>(srcMods.Keys);
            if (!targetIsNull)
            {
                // Get the target Process Display data
                IDpiProcessDisplay dpiProcessTarget;
                target.Data_TryGetValue(out dpiProcessTarget);
                // A target that holds no process display module gives an empty DataSet with no
                // tables, not a one-sided listing.
                if (ReferenceEquals(dpiProcessTarget, null))
                {
                    return returnSet;
                }

                foreach (Byte key in dpiProcessTarget.ProcessDisplays.Keys)
                {
                    tgtMods.Add(key, dpiProcessTarget.ProcessDisplays[key]);
                }
                
                ModuleDataTable targetShow = new ModuleDataTable(Resources.TargetData, CompareTableType.Target);
                DataColumn num1 = new DataColumn(Resources.Number, typeof(byte));
                DataColumn param1 = new DataColumn(Resources.ParameterNumber, typeof(string));
                DataColumn scale1 = new DataColumn(Resources.Scale, typeof(string));
                DataColumn custom1 = new DataColumn(Resources.CustomTextHeader, typeof(string));
                targetShow.Columns.Add(num1);
                targetShow.Columns.Add(param1);
                targetShow.Columns.Add(scale1);
                targetShow.Columns.Add(custom1);

                SortedList<byte, ValuePair<DataRow, DataRow>> comps = new SortedList<byte, ValuePair<DataRow, DataRow>>();

                IList<byte> tgtKeyList = new List<byte>(tgtMods.Keys);
                foreach (Byte key in srcKeyList)
                {
                    DataRow masterRow = sourceShow.NewRow();
                    DataRow targetRow = targetShow.NewRow();

                    IDpiProcessDisplayInstance srcPD = srcMods[key];
                    masterRow[Resources.Number] = srcPD.Instance;
                    masterRow[Resources.ParameterNumber] = srcPD.FullAllInfo.LastRead.Value_Data.ParameterNumber.ToString();
                    masterRow[Resources.Scale] = srcPD.FullAllInfo.LastRead.Value_Data.ScalingFactorValue.ToString();
                    masterRow[Resources.CustomTextHeader] = srcPD.FullAllInfo.LastRead.Value_Data.CustomTextString;

                    targetRow[Resources.Number] = srcPD.Instance;
                    // A source slot missing from the target still gets a target row with only the
                    // number filled in. This keeps the two tables aligned row for row.
                    if (tgtKeyList.Contains(key))
                    {
                        IDpiProcessDisplayInstance tgtPD = tgtMods[key];
                        if (!srcPD.FullAllInfo.LastRead.Value_Data.Equals(tgtPD.FullAllInfo.LastRead.Value_Data))
                        {
                            targetRow[Resources.ParameterNumber] = tgtPD.FullAllInfo.LastRead.Value_Data.ParameterNumber.ToString();
                            targetRow[Resources.Scale] = tgtPD.FullAllInfo.LastRead.Value_Data.ScalingFactorValue.ToString();
                            targetRow[Resources.CustomTextHeader] = tgtPD.FullAllInfo.LastRead.Value_Data.CustomTextString;
                        }
                        else
                        {
                            // Don't show duplicates
                            srcMods.Remove(key);
                            tgtMods.Remove(key);
                            continue;
                        }
                        tgtMods.Remove(key);
                    }
                    srcMods.Remove(key);

                    comps.Add(key, new ValuePair<DataRow, DataRow>(masterRow, targetRow));
                }

                // The key list is rebuilt after the first loop, so it holds only target slots with
                // no matching source slot. Those rows show the slot number on the source side and
                // leave its other cells empty.
                tgtKeyList = new List<byte>(tgtMods.Keys);
                foreach (Byte key in tgtKeyList)
                {
                    DataRow masterRow = sourceShow.NewRow();
                    DataRow targetRow = targetShow.NewRow();

                    IDpiProcessDisplayInstance tgtPD = tgtMods[key];
                    masterRow[Resources.Number] = tgtPD.Instance;
                    targetRow[Resources.Number] = tgtPD.Instance;
                    targetRow[Resources.ParameterNumber] = tgtPD.FullAllInfo.LastRead.Value_Data.ParameterNumber.ToString();
                    targetRow[Resources.Scale] = tgtPD.FullAllInfo.LastRead.Value_Data.ScalingFactorValue.ToString();
                    targetRow[Resources.CustomTextHeader] = tgtPD.FullAllInfo.LastRead.Value_Data.CustomTextString;
                    tgtMods.Remove(key);

                    comps.Add(key, new ValuePair<DataRow, DataRow>(masterRow, targetRow));
                }

                // Rows from both loops are added through comps, which is sorted by slot number.
                // Target-only slots therefore sit in number order among the source rows instead of
                // being appended at the end, and source and target row N always describe the same
                // slot.
                foreach (KeyValuePair<byte, ValuePair<DataRow, DataRow>> kvp in comps)
                {
                    sourceShow.Rows.Add(kvp.Value.Value1);
                    targetShow.Rows.Add(kvp.Value.Value2);
                }
                returnSet.Tables.Add(sourceShow);
                returnSet.Tables.Add(targetShow);
            }
            else
            {
                // With no target, every source slot is listed and no target table is created.
                foreach (Byte key in srcKeyList)
                {
                    IDpiProcessDisplayInstance srcPD = srcMods[key];
                    sourceShow.Rows.Add(new object[] { srcPD.Instance, srcPD.FullAllInfo.LastRead.Value_Data.ParameterNumber.ToString(),
                        srcPD.FullAllInfo.LastRead.Value_Data.ScalingFactorValue.ToString(), srcPD.FullAllInfo.LastRead.Value_Data.CustomTextString});
                    srcMods.Remove(key);
                }
                returnSet.Tables.Add(sourceShow);
            }

            return returnSet;
        }

        /// <summary>
        /// Pushes configuration data to the base cache for Process Display
        /// </summary>
        /// <param name="a">Config options that specifies action taken</param>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions a)
        {
            // Use our method instead of the base interface version
            base.PushConfigDataToBaseCache(a);
        }

        /// <summary>
        /// Resets configuration data from the base cache for Process Display
        /// </summary>
        /// <param name="a">Config options that specifies action taken</param>
        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions a)
        {
            // Use our method instead of the base interface version
            base.ResetConfigDataFromBaseCache(a);
        }

        #endregion
    }
}
