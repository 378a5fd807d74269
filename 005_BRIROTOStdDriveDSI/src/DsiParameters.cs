/*
 * Keeps a set of parameter items for one device, keyed by ushort parameter number, and moves their
 * values between the items, stored configuration, definition and language stores, and the
 * connected drive. InitializeDsi takes the parameter numbers either from cached definition data or
 * by asking the translator for a count. LoadParameters then builds each item through CreateItem
 * and adds it to a sorted list that callers reach only through the read-only Parameters view.
 * Configuration save and load, upload, download and both compare methods walk that list in
 * ascending number order. Saving, downloading and both compare methods skip numbers held in
 * ToIgnore. Resetting values and loading configuration each end with one data-read notification.
 */
namespace BRIROTO.StdDrive.DSI
{
    // System
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Diag = System.Diagnostics;

    // Data
    using SysData = System.Data;
    using Xml = System.Xml;

    // MELVIZA
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.DataModel.Storage;

    // TELVEVIO
    using ElnoVan;

    using Resources = BRIROTO.StdDrive.DSI.Properties.Resources;

    /// <summary>
    /// Class to control access to DSI parameters
    /// </summary>
    /// <remarks>
    /// Initialization Process:
    /// XmlNode --> InitializeDsi --> LoadParameters --> CreateItem --> DsiParameterItem.Create
    /// </remarks>
    internal class DsiParameters : DsiLangModuleData, IDsiParameters, IDsiConfigModuleData, IDefinitionModuleData
    {
        #region Constants, Readonly, and Static Elements
        /// <summary>
        /// GUID for this object
        /// </summary>
        internal const string IDsiParametersGuid = "e7e0131f-e8b3-45c8-aba4-2882ab5f5650";
        /// <summary>
        /// Column name for the read-only flag in the compare tables; unlike the other column names
        /// it is a fixed string rather than a resource.
        /// </summary>
        private const string ReadOnlyHeader = "ReadOnly";

        /// <summary>
        /// Static logger tied to this type and shared by all instances.
        /// </summary>
        internal static log4net.ILog logger =
            log4net.LogManager.GetLogger(typeof(DsiParameters));
        #endregion

        #region Construction and Destruction/Disposal
        /// <summary>
        /// Initializes a new instance of the <see cref="DsiParameters"/> class.
        /// </summary>
        public DsiParameters()
            : this(new Guid(IDsiParametersGuid))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DsiParameters"/> class.
        /// </summary>
        /// <param name="dataGuid">The active data GUID</param>
        internal DsiParameters(Guid dataGuid)
            : base(dataGuid)
        {
            // Sorted by parameter number, so every walk over the items runs in ascending number
            // order. ReloadLanguage relies on this when it takes the last key as the highest
            // number.
            m_parameters = new SortedList<ushort, IDsiParameterItem>();
            // Built once over m_parameters and handed out by Parameters, so callers never get the
            // mutable list itself.
            m_roParameters = new ReadOnlySortedList<ushort, IDsiParameterItem>(m_parameters);
            // Starts empty. This class only reads the set, and callers fill it through the
            // property.
            ToIgnore = new HashSet<ushort>();
        }
        #endregion

        #region DataManager Overrides
        /// <summary>
        /// Gets a value indicating how impacting a definition load is to the overall
        /// initialization time. The larger the number, the larger the impact on time.
        /// </summary>
        /// <value></value>
        public virtual uint DefinitionLoadRatio
        {
            // Fixed weight. At 1000 against 300 for each of the other two loads, a definition load
            // is rated about 3.3 times as costly as a configuration load.
            [Diag.DebuggerStepThrough]
            get { return 1000; }
        }

        /// <summary>
        /// Gets a value indicating how impacting a configuration load is to the overall
        /// initialization time. The larger the number, the larger the impact on time.
        /// </summary>
        /// <value></value>
        public virtual uint ConfigLoadRatio
        {
            // Same weight as NonConfigLoadRatio, so both kinds of value load are rated equally
            // costly.
            [Diag.DebuggerStepThrough]
            get { return 300; }
        }

        /// <summary>
        /// Gets a value indicating how impacting a non-configuration load is to the overall
        /// initialization time. The larger the number, the larger the impact on time.
        /// </summary>
        /// <value></value>
        public virtual uint NonConfigLoadRatio
        {
            // Fixed weight, equal to ConfigLoadRatio.
            [Diag.DebuggerStepThrough]
            get { return 300; }
        }
        #endregion DataManager Overrides

        #region Properties, etc.
        /// <summary>
        /// Holds every item created by LoadParameters, keyed by parameter number. SortedList.Add
        /// throws on a duplicate key, so each number appears at most once.
        /// </summary>
        private SortedList<ushort, IDsiParameterItem> m_parameters;
        private ReadOnlySortedList<ushort, IDsiParameterItem> m_roParameters;

        /// <summary>
        /// Gets a value indicating whether hidden parameters are to be hidden
        /// </summary>
        public bool HideHidden { get; private set; }

        /// <summary>
        /// Parameter numbers excluded from saving, downloading and comparing
        /// </summary>
        public HashSet<ushort> ToIgnore { get; private set; }

        /// <summary>
        /// Parameter objects
        /// </summary>
        /// <value></value>
        public ReadOnlySortedList<ushort, IDsiParameterItem> Parameters
        {
            // Returns the wrapper created in the constructor rather than a new copy on each call.
            get { return m_roParameters; }
        }
        #endregion Properties, etc.

        #region Cache Management
        /// <summary>
        /// Reset all DSI Parameter's internal values to zero.
        /// </summary>
        /// <param name="utcTimeStamp"></param>
        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            // The foreach casts each value to DsiParameterItem. LoadParameters only stores items
            // of that type, because CreateItem's out parameter is typed that way.
            foreach (DsiParameterItem param in m_parameters.Values)
            {
                param.ResetInternalValues(utcTimeStamp);
            }

            // Raised once, after every item has been reset, rather than once per item.
            FireDataRead(new DataChangingInfo());
        }
        #endregion

        #region Clone Methods and Helpers

        protected override CacheableObject CloneWithoutData()
        {
            // Returns an empty instance with the default GUID. No parameters, ignore set or
            // HideHidden flag are carried into it here.
            return new DsiParameters();
        }

        #endregion

        #region Config Load/Save

        #region GetNewConfigObj
        /// <summary>
        /// Get new instance of <see cref="DsiParametersConfigDataV2"/> that is for this module.
        /// </summary>
        /// <returns>
        /// Created <see cref="DsiParametersConfigDataV2"/>
        /// </returns>
        public virtual MelvizaModuleDataStore GetNewConfigObj()
        {
            // Fresh, empty store of the type that SaveConfigData produces and LoadConfigData
            // expects.
            return new DsiParametersConfigDataV2();
        }
        #endregion GetNewConfigObj

        #region SaveConfigData
        /// <summary>
        /// Method to save cached configuration.  This method is optional for modules that have no configuration cache.
        /// </summary>
        /// <returns>
        /// <see cref="DsiParametersConfigDataV2"/> or <see landword="null"/> if there is no config data.
        /// </returns>
        public virtual MelvizaModuleDataStore SaveConfigData()
        {
            // Same as calling the overload with SaveConfigOptions.None. The overload does not read
            // the options value.
            return SaveConfigData(SaveConfigOptions.None);
        }

        /// <summary>
        /// Method to save cached configuration.  This method is optional for modules that have no configuration cache.
        /// </summary>
        /// <param name="options">See <see cref="SaveConfigOptions"/></param>
        /// <returns>
        /// <see cref="DsiParametersConfigDataV2"/> or <see landword="null"/> if there is no config data.
        /// </returns>
        public virtual MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            // The dictionary is created up front, so the result is never null. If no parameter
            // qualifies, the dictionary is simply empty.
            var db = new DsiParametersConfigDataV2() { ParameterData = new Dictionary<ushort, DsiParameterItemConfigDataV2>() };
            DsiParameterItemConfigDataV2 data;
            foreach (DsiParameterItem param in m_parameters.Values)
            {
                // GetConfigData runs last, so it is reached only by parameters that are not
                // ignored, not read-only and not RamOnly. A parameter listed in ToIgnore never
                // reaches GetConfigData, even if it has data.
                if (!ToIgnore.Contains(param.Number)
                    && !param.Descriptor.ReadOnly
                    && !param.Descriptor.RamOnly
                    && param.GetConfigData(out data))
                {
                    // Stored under the parameter number. LoadConfigData looks entries up by that
                    // same number.
                    db.ParameterData[param.Number] = data;
                }
            }
            // Holds only the parameters that passed every filter above.
            return db;
        }
        #endregion SaveConfigData()

        #region LoadConfigData
        /// <summary>
        /// Method to load cached configuration data.
        /// </summary>
        /// <param name="loadObject">The configuration data to load</param>
        /// <param name="options">Options for loading the config.</param>
        public virtual void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            // A direct cast, so a store of any other type throws InvalidCastException here.
            DsiParametersConfigDataV2 cachedDB = (DsiParametersConfigDataV2)loadObject;

            DsiParameterItemConfigDataV2 paramConfig;

            // Unless DoNotResetBeforeLoading is set, every parameter with no entry in the store is
            // reset. For example, a store holding only parameters 3 and 7 resets all other
            // parameters, while with the flag set those other parameters keep their current
            // values.
            bool clearToDefaults = !EnumHelper.HasBit(options, LoadConfigOptions.DoNotResetBeforeLoading);
            foreach (DsiParameterItem param in m_parameters.Values)
            {
                // The loop walks the live items, so stored entries whose numbers have no item here
                // are ignored.
                if (cachedDB.ParameterData.TryGetValue(param.Number, out paramConfig))
                {
                    // Load the configuration data
                    param.LoadConfigData(paramConfig, cachedDB.UtcTimeStamp, options);
                }
                else if (clearToDefaults)
                {
                    // The reset uses the store's timestamp rather than the current time, so every
                    // parameter touched in this load shares one time stamp.
                    param.ResetInternalValues(cachedDB.UtcTimeStamp);
                }
            }

            // One notification covers both loaded and reset parameters.
            FireDataRead(new DataChangingInfo());
        }
        #endregion LoadConfigData

        #region UploadConfigData
        /// <summary>
        /// Uploads the configurable (non read only) parameter portion of the 
        /// DSI parameters to the drive.
        /// </summary>
        public virtual ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options = DsiUploadDataOptions.ConfigData)
        {
            // A failed read check is returned as-is, wrapped in a ResponseMessage with the
            // caller's token.
            var canRead = this.CanRead();
            if (!canRead.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, canRead, DateTime.UtcNow);
            }
            // The check succeeded, but reading needs an online connection, so any other working
            // state returns the offline upload error.
            if (canRead.CanWork != CanWork.Online)
            {
                return new ResponseMessage(taskData.UserToken,
                    new ResultInfo(CommonStrings.OfflineUploadError()), DateTime.UtcNow);
            }

            // Set up the work to be done
            List<IDsiParameterItem> parsToRead = new List<IDsiParameterItem>();
            // Writable parameters count as configuration data and read-only parameters as
            // non-configuration data. With the default ConfigData only the writable ones are read,
            // and with both bits set every parameter is read. ToIgnore is not consulted in this
            // method.
            var uploadConfigData = EnumHelper.IsBitSetUInt32(options, DsiUploadDataOptions.ConfigData);
            var uploadNonConfigData = EnumHelper.IsBitSetUInt32(options, DsiUploadDataOptions.NonConfigData);
            foreach (var par in this.Parameters.Values)
            {
                if ((par.Descriptor.ReadOnly && uploadNonConfigData)
                    || (!par.Descriptor.ReadOnly && uploadConfigData))
                {
                    parsToRead.Add(par);
                }
            }

            // Counts reads that finished, which feeds the progress fraction.
            int completed = 0;            

            // A double, so completed / total is a floating-point division. With 12 parameters and
            // 3 done it gives 0.25. If the list is empty the loop never runs, so no division
            // happens.
            double total = parsToRead.Count;
            foreach (IDsiParameterItem par in parsToRead)
            {
                // Reported before each read, so the first report is 0 and the last one inside the
                // loop is (n-1)/n.
                taskData.ProgressTask.UpdateCompletion(completed / total,
                    string.Format(CultureInfo.CurrentCulture, UploadingPar(), par.Number));

                // Each read goes through taskData.TryTask, and the ResponseMessage it returns is
                // checked.
                ResponseMessage readResult = taskData.TryTask(() => par.InternalValue.SynchronousRead());

                // Check for error
                if (!readResult.ResultInfo.IsSuccess)
                {
                    // Something bad happened
                    return readResult;
                }

                // Advanced only after a successful read, because a failure returns above.
                completed += 1;
            }
            // Marks the task complete, including when no parameters were selected.
            taskData.ProgressTask.UpdateCompletion(1, string.Empty);

            // Reached only when every selected read succeeded.
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        #endregion UploadConfigData

        #region DownloadConfigData
        /// <summary>
        /// Downloads the configurable parameter data from local memory to the drive.
        /// </summary>
        /// <returns>
        /// Any errors encountered in the process
        /// </returns>
        public virtual ResponseMessage DownloadConfigData(LongTaskData taskData)
        {
            // Same guard pattern as UploadConfigData, but checks write access.
            var canWrite = this.CanWrite();
            if (!canWrite.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, canWrite, DateTime.UtcNow);
            }
            // Writing needs an online connection, so any other working state returns the offline
            // download error.
            if (canWrite.CanWork != CanWork.Online)
            {
                return new ResponseMessage(taskData.UserToken,
                    new ResultInfo(CommonStrings.OfflineDownloadError()), DateTime.UtcNow);
            }

            // Set up the work to be done, only writing back config parameters
            List<IDsiParameterItem> parsToWrite = new List<IDsiParameterItem>();
            foreach (var par in this.Parameters.Values)
            {
                // Only writable parameters that are not in ToIgnore are written, which matches the
                // filter SaveConfigData uses, apart from its RamOnly check.
                if (!par.Descriptor.ReadOnly && !this.ToIgnore.Contains(par.Number))
                {
                    parsToWrite.Add(par);
                }
            }

            // Counts writes that finished, for the progress fraction.
            int completed = 0;

            // A double, so the progress fraction is not truncated to zero by integer division.
            double total = parsToWrite.Count;
            foreach (IDsiParameterItem par in parsToWrite)
            {
                // Reported before each write, in ascending parameter number order.
                taskData.ProgressTask.UpdateCompletion(completed / total,
                    string.Format(CultureInfo.CurrentCulture, DownloadingPar(), par.Number));

                // Writes back the value last read or loaded for this parameter, so a download
                // sends whatever the local cache currently holds.
                ResponseMessage writeResult = taskData.TryTask(() =>
                    par.InternalValue.SynchronousWrite(par.InternalValue.LastRead.Value_Data, MessagePriority.Normal));

                // Check for error
                if (!writeResult.ResultInfo.IsSuccess)
                {
                    // Something bad happened
                    return writeResult;
                }

                // Advanced only after a successful write, because the first failed write returns
                // above and later parameters are not written.
                completed += 1;
            }
            // Marks the task complete after the last write, or at once if nothing was selected.
            taskData.ProgressTask.UpdateCompletion(1, string.Empty);

            // Reached only when every selected write succeeded.
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        #endregion DownloadConfigData

        #endregion Config Load/Save

        #region Common Strings
        /// <summary>
        /// Overridable format string that is filled with the parameter number. It is used for
        /// progress while items are set up or reloaded.
        /// </summary>
        protected virtual string SettingUpPar()
        {
            return Resources.SettingUpParameter;
        }

        /// <summary>
        /// Overridable format string filled with the parameter number during uploads.
        /// </summary>
        protected virtual string UploadingPar()
        {
            return Resources.UploadingParameter;
        }

        /// <summary>
        /// Overridable format string filled with the parameter number during downloads.
        /// </summary>
        protected virtual string DownloadingPar()
        {
            return Resources.DownloadingParameter;
        }
        #endregion Common Strings

        #region Initialization

        /// <summary>
        /// Chooses the source of parameter numbers and hands them to LoadParameters. It returns
        /// success without loading anything when the device is in boot mode or no source is
        /// allowed.
        /// </summary>
        protected override ResultInfo InitializeDsi(
            MelvizaModuleDataStore dbObject, 
            MelvizaModuleDataStore langObject, 
            System.Xml.XmlNode loadNode, 
            ProgressTask progressTask,
            InitializeFrom dbCanInitFrom,
            InitializeFrom langCanInitFrom, 
            out InitializeFrom didInitializeFrom)
        {            
            // Assigned first because the out parameter must be set on every return path, including
            // the boot-mode return.
            didInitializeFrom = InitializeFrom.None;

            // NOTE: Boot Mode has limited parameters available.  This will cause DataModel.Exceptions when unexpected parameters don't exist.

            // Don't attempt to init Parameters while in boot mode, they're not available
            if (EnumHelper.IsBitSetUInt16(DeviceInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.BootMode))
            {
                // In boot mode the method returns success with m_parameters left empty and
                // didInitializeFrom still None.
                return ResultInfo.GetSuccessResult();
            }

            // The finally block reports 1.0 completion on every exit, including returns and
            // exceptions.
            try
            {
                // No allowed source means nothing is loaded, but the result still counts as
                // success.
                if (dbCanInitFrom == InitializeFrom.None)
                {
                    return ResultInfo.GetSuccessResult();
                }

                // Any child element named HideHidden turns the flag on. Its content is not read,
                // and nothing here turns the flag off again.
                foreach (System.Xml.XmlNode node in loadNode)
                {
                    if (node.Name == "HideHidden")
                        HideHidden = true;
                }
                // Stays null when the translator supplies the numbers, so LoadParameters gets no
                // definitions and each item is created with a null definition.
                DsiParametersDefinitionDataV2 definitionData = null;
                
                ICollection<ushort> keys;
                // When both sources are allowed, Definition wins and the translator is not asked.
                if (EnumHelper.IsBitSetUInt32(dbCanInitFrom, InitializeFrom.Definition))
                {
                    definitionData = (DsiParametersDefinitionDataV2)dbObject;
                    // The numbers come from the cached definition dictionary.
                    keys = definitionData.ParameterData.Keys;
                    didInitializeFrom |= InitializeFrom.Definition;
                }
                else
                {
                    // Without a definition, the translator reports how many parameters the device
                    // has on its port.
                    var numPars = ParTranslator.GetNumberOfParameters(DeviceInfo.Port);
                    if (!numPars.ResultInfo.IsSuccess)
                    {
                        // A failed count is passed straight back to the caller, before any item is
                        // created.
                        return numPars.ResultInfo;
                    }
                    // The count sets the list's capacity, and the loop fills in the numbers 1 to
                    // N. A count of 250 gives the keys 1 through 250.
                    List<ushort> k = new List<ushort>(numPars.ResponseData);
                    for (int i = 1; i <= numPars.ResponseData; i++)
                    {
                        k.Add((ushort) i);
                    }
                    keys = k;
                    // Records that the numbers came from the translator, not from a definition.
                    didInitializeFrom |= InitializeFrom.Translator;
                }

                // The language store is passed as-is. A null store stays null, and each parameter
                // then gets no language entry.
                ResultInfo loadResult = LoadParameters(definitionData, (DsiParametersLanguageDataV2)langObject, keys,
                    progressTask, dbCanInitFrom, ref didInitializeFrom);
                // Cancellation is checked before the load result, so a canceled run reports
                // cancellation whatever LoadParameters returned.
                if (progressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!loadResult.IsSuccess)
                {
                    return loadResult;
                }
                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                // Runs after LoadParameters' own final report, so 1.0 is reported again at this
                // level.
                progressTask.UpdateCompletion(1.0d, string.Empty);
            }
        }
        #endregion Initialization

        #region GetNewDefinitionObj

        /// <summary>
        /// Get new instance of <see cref="DsiParametersDefinitionDataV2"/> that is for this module.
        /// </summary>
        /// <returns>
        /// Created <see cref="DsiParametersDefinitionDataV2"/>
        /// </returns>
        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            // Fresh, empty definition store of the type SaveDefinitionData fills and InitializeDsi
            // reads back.
            return new DsiParametersDefinitionDataV2();
        }

        #endregion GetNewDefinitionObj

        #region SaveDefinitionData

        /// <summary>
        /// Method to save current definition, as cached.
        /// </summary>
        /// <returns>
        /// <see cref="DsiParametersDefinitionDataV2"/>
        /// </returns>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            // Holds one definition entry per current parameter. Unlike SaveConfigData, nothing is
            // filtered out.
            var db = new DsiParametersDefinitionDataV2();

            db.ParameterData = new Dictionary<ushort, DsiParameterItemDefinitionDataV2>();

            foreach (var param in m_parameters.Values)
            {
                // The cast is needed because GetDefinitionData belongs to DsiParameterItem, not to
                // the interface type stored in the list.
                db.ParameterData[param.Number] = ((DsiParameterItem)param).GetDefinitionData();
            }

            // If no parameters were loaded, the store holds an empty dictionary.
            return db;
        }
        #endregion SaveDefinitionData

        #region Language Load/Unload
        /// <summary>
        /// Returns null when the base Translator does not implement IDsiParametersTranslator.
        /// </summary>
        internal IDsiParametersTranslator ParTranslator
        {
            [Diag.DebuggerStepThrough]
            get { return Translator as IDsiParametersTranslator; }
        }

        /// <summary>
        /// Loads the parameter items for this parameter.
        /// </summary>
        /// <param name="definitionData">The definition data.</param>
        /// <param name="languageData">The language data.</param>
        /// <param name="parsToLoad">The pars to load.</param>
        /// <param name="progressTask">The progress task.</param>
        /// <param name="canInitFrom">The can init from.</param>
        /// <param name="didInitFrom">The did init from.</param>
        /// <returns></returns>
        private ResultInfo LoadParameters(DsiParametersDefinitionDataV2 definitionData,
            DsiParametersLanguageDataV2 languageData, 
            ICollection<ushort> parsToLoad, ProgressTask progressTask,
            InitializeFrom canInitFrom, ref InitializeFrom didInitFrom)
        {
            // A double, so the progress fraction below is not truncated by integer division.
            double total = parsToLoad.Count;
            try
            {
                // Items are created in the order the keys are enumerated, and each one is added to
                // m_parameters as soon as it is built.
                foreach (var parNum in parsToLoad)
                {
                    // Progress is the parameter number over the key count, not the position in the
                    // loop. With translator keys 1 to 200, parameter 50 reports 0.25. With
                    // definition keys the fraction depends on which numbers are present.
                    progressTask.UpdateCompletion(parNum / total,
                        string.Format(CultureInfo.CurrentCulture, SettingUpPar(), parNum));

                    // Checked after the progress update and before the item is created. Items
                    // already added stay in m_parameters.
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }

                    DsiParameterItemDefinitionDataV2 parDef;
                    if (definitionData != null)
                    {
                        // TryGetValue sets parDef to null when the number has no definition entry,
                        // so a missing entry and a missing store look the same to CreateItem.
                        definitionData.ParameterData.TryGetValue(parNum, out parDef);
                    }
                    else
                    {
                        parDef = null;
                    }
                    DsiParameterItemLanguageDataV2 parLang;
                    if (languageData != null)
                    {
                        // TryGetValue sets parLang to null when the number has no language entry.
                        languageData.ParameterData.TryGetValue(parNum, out parLang);
                    }
                    else
                    {
                        parLang = null;
                    }
                    InitializeFrom result;
                    DsiParameterItem par;
                    // CreateItem is a virtual hook, so derived modules can build other item types
                    // while reusing this loop.
                    ResultInfo createResult = CreateItem(this, parNum, parDef, parLang, progressTask, canInitFrom, out result, out par);
                    if (!createResult.IsSuccess)
                    {
                        // The first failed item ends the load. Items created before it stay in
                        // m_parameters.
                        return createResult;
                    }
                    // Add throws on a number that is already present, for example when this runs
                    // again over a list that was not cleared. The catch below turns that into an
                    // ExceptionResult.
                    m_parameters.Add(parNum, par);
                    // Collects every source any item reported using, on top of what InitializeDsi
                    // already set.
                    didInitFrom |= result;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown by CreateItem, becomes a failed result
                // instead of propagating.
                return new ExceptionResult(e);
            }
            finally
            {
                // Reports completion on every exit path, including cancellation and failure.
                progressTask.UpdateCompletion(1.0, String.Empty);    
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <param name="definitionData">The definition data.</param>
        /// <param name="languageData">The language data.</param>
        /// <param name="progressTask">The progress task.</param>
        /// <param name="canInitializeFrom">The can initialize from.</param>
        /// <param name="didInitializeFrom">The did initialize from.</param>
        /// <param name="parItem">The par item.</param>
        /// <returns></returns>
        protected virtual ResultInfo CreateItem(DsiParameters owner, ushort parameterNumber,
                                                   DsiParameterItemDefinitionDataV2 definitionData,
                                                   DsiParameterItemLanguageDataV2 languageData, ProgressTask progressTask,
                                                   InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom, out DsiParameterItem parItem)
        {
            // The default passes every argument unchanged to DsiParameterItem.Create.
            return DsiParameterItem.Create(owner, parameterNumber, definitionData, languageData, progressTask, canInitializeFrom, out didInitializeFrom, out parItem);

        }

        /// <summary>
        /// Get new instance of <see cref="DsiParametersLanguageDataV2"/> that is for this module.
        /// </summary>
        /// <returns>
        /// Created <see cref="DsiParametersLanguageDataV2"/>
        /// </returns>
        protected internal override
            MelvizaModuleDataStore GetNewLanguageObj()
        {
            // Fresh, empty language store of the type LoadLanguage casts to and SaveLanguage
            // produces.
            return new DsiParametersLanguageDataV2();
        }

        protected override ResultInfo LoadLanguage(MelvizaModuleDataStore langData)
        {
            // A direct cast, so a store of another type throws InvalidCastException.
            DsiParametersLanguageDataV2 cachedDB = (DsiParametersLanguageDataV2) langData;

            // Language mods will only contain name, descriptor, and enumtext
            ResultInfo res = ResultInfo.GetSuccessResult();
            foreach (DsiParameterItem param in Parameters.Values)
            {
                DsiParameterItemLanguageDataV2 pLang;
                // A parameter with no language entry does not stop the loop. It adds an error,
                // naming the parameter and port, into res through the |= operator, and later
                // parameters still load.
                if (!cachedDB.ParameterData.TryGetValue(param.Number, out pLang))
                {
                    res |= new InitResult(new ResultInfoErrorText(Properties.Resources.NoLangData_Header,
                                                                  string.Format(CultureInfo.CurrentCulture,
                                                                                Properties.Resources.NoParLang_Message,
                                                                                param.ParameterX(), Port),
                                                                  null,
                                                                  new[]
                                                                      {
                                                                          string.Format(CultureInfo.CurrentCulture,
                                                                                        Properties.Resources.
                                                                                            NoLangData_Solution1,
                                                                                        this.DisplayLanguage,
                                                                                        DeviceInfo.DeviceDescription)
                                                                      }));
                }
                else
                {
                    // Applied only when an entry exists, so parameters without one keep their
                    // current language data.
                    param.LoadLanguageData(pLang);
                }
            }
            return res;
        }

        protected override ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject)
        {
            // Add cannot see a duplicate here, because the keys come from the sorted list, which
            // holds each number once.
            Dictionary<ushort, DsiParameterItemLanguageDataV2> db = new Dictionary<ushort, DsiParameterItemLanguageDataV2>();
            
            foreach (DsiParameterItem param in Parameters.Values)
            {
                db.Add(param.Number, param.GetLanguageData());
            }

            var modDb = new DsiParametersLanguageDataV2();
            modDb.ParameterData = db;
            // Assigned even when there are no parameters, so the caller gets a store with an empty
            // dictionary.
            saveObject = modDb;

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Reloads all languages
        /// </summary>
        /// <remarks>To be able to reload the language utilized in a module, it has to
        /// cache the loaded language blocks from the translator so they can be accessed
        /// later.</remarks>
        protected override ResultInfo ReloadLanguage(ProgressTask progressTask)
        {
            // Substitutes a ProgressTask built from nulls, so the cancel checks and progress
            // updates below need no null test.
            if (progressTask == null)
                progressTask = new ProgressTask(null, null);

            // Reloading needs read access. A failed check is returned unchanged.
            var canRead = this.CanRead();
            if (!canRead.IsSuccess)
            {
                return canRead;
            }
            if (canRead.CanWork != CanWork.Online)
            {
                // Not online, so the method returns a communication error with a reconnect
                // suggestion.
                return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_CommError(),
                    CommonStrings.UnableToRead("Parameters"), null,
                    new[] { CommonStrings.Solution_Reconnect() }));
            }

            // Some data must be on hand to determine if a parameter is
            // writeable before its language is loaded
            StdDrvLanguage l = DeviceInfo.Language.LastRead.Value_Data;

            // The last key of the sorted list is the highest parameter number. If no parameters
            // were loaded, for example after a boot-mode or no-source initialization, there is
            // nothing to reload.
            if (m_parameters.Count == 0)
            {
                return ResultInfo.GetSuccessResult();
            }
            ushort max = m_parameters.Keys[m_parameters.Keys.Count -1];
            foreach (DsiParameterItem param in Parameters.Values)
            {
                // Checked before each parameter. Parameters already reloaded keep their new
                // language data.
                if (progressTask.Cancel)
                {
                    return InitResult.GetCanceledResult();
                }
                // Progress is the parameter number over the highest number, since the list is
                // sorted by number. For parameters 1..250, parameter 125 reports 0.5. An empty
                // list returns earlier, before the last key is read.
                progressTask.UpdateCompletion(1.0 * param.Number / max, string.Format(SettingUpPar(), param.Number));
                // The first failure ends the reload. Later parameters keep their old language
                // data.
                var rslt = param.LoadLanguageData(progressTask);
                if (!rslt.IsSuccess)
                {
                    return rslt;
                }
            }

            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region 'IDsiParameters' Compare

        public bool CanCompare
        {
            // Always true, so compare is offered whatever state the parameters are in.
            get { return true; }
        }

        /// <summary>
        /// Compare this object's data to the parameter defaults
        /// </summary>
        /// <returns></returns>
        public SysData.DataSet CompareToDefaults()
        {
            // The data set gets one table, listing the parameters whose values differ from their
            // defaults.
            SysData.DataSet data = new SysData.DataSet(Resources.Parameters);
            ModuleDataTable table = new ModuleDataTable(Resources.DefaultCompare, CompareTableType.Source);

            SysData.DataColumn colParId = new SysData.DataColumn(Resources.ParameterID, typeof(int));
            SysData.DataColumn colName = new SysData.DataColumn(Resources.Name, typeof(string));
            SysData.DataColumn colValue = new SysData.DataColumn(Resources.Value, typeof(string));
            SysData.DataColumn colUnits = new SysData.DataColumn(Resources.Units, typeof(string));
            SysData.DataColumn colInternalValue = new SysData.DataColumn(Resources.InternalValue, typeof(string));
            SysData.DataColumn colDefault = new SysData.DataColumn(Resources.Default, typeof(string));
            SysData.DataColumn colMin = new SysData.DataColumn(Resources.Min, typeof(string));
            SysData.DataColumn colMax = new SysData.DataColumn(Resources.Max, typeof(string));
            // Boolean column holding each parameter's read-only flag.
            SysData.DataColumn colReadOnly = new SysData.DataColumn(ReadOnlyHeader, typeof(bool));

            table.Columns.Add(colParId);
            table.Columns.Add(colName);
            table.Columns.Add(colValue);
            table.Columns.Add(colUnits);
            table.Columns.Add(colInternalValue);
            table.Columns.Add(colDefault);
            table.Columns.Add(colMin);
            table.Columns.Add(colMax);
            // The columns are added in the same order the compare tables in Compare use.
            table.Columns.Add(colReadOnly);

            foreach (IDsiParameterItem p in Parameters.Values)
            {
                // Ignored parameters never appear in the default compare.
                if (!ToIgnore.Contains(p.Number))
                {
                    // A row is added when either the internal or the scaled value differs from its
                    // default. The casts make these comparisons use the operators of
                    // DsiInternalValue and DsiScaledValue. A parameter whose internal value
                    // matches its default but whose scaled value does not is still listed.
                    if (!((DsiInternalValue)p.InternalValue.LastRead == p.DefaultInternalData.Value_Data)
                        || !((DsiScaledValue)p.ScaledValue.LastRead == p.DefaultScaledData.Value_Data))
                    {
                        var t = table.NewRow();
                        t[Resources.ParameterID] = p.Number.ToString();
                        t[Resources.Name] = p.Name;
                        t[Resources.Value] = p.ScaledValue.LastRead.Value_String;
                        t[Resources.Units] = p.Units;
                        t[Resources.InternalValue] = p.InternalValue.LastRead.Value_String;
                        t[Resources.Default] = p.DefaultScaledData.Value_String;
                        t[Resources.Min] = p.MinimumScaledData.Value_String;
                        t[Resources.Max] = p.MaximumScaledData.Value_String;
                        // Filled from the descriptor, so read-only parameters are listed too when
                        // they differ from their defaults.
                        t[ReadOnlyHeader] = p.Descriptor.ReadOnly;
                        table.Rows.Add(t);
                    }
                }
            }                  
            // If every parameter matches its default, the data set holds one empty table.
            data.Tables.Add(table);
            return data;
        }

        /// <summary>
        /// Compare this object's data to that in another module
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public SysData.DataSet Compare(Module target)
        {
            // With a target it returns source and target tables whose rows line up pairwise by
            // parameter number. Without one it returns a single table listing every parameter that
            // is not ignored.
            SysData.DataSet data = new SysData.DataSet(Resources.Parameters);

            // A null target selects the single-table listing below.
            bool haveTarget = !ReferenceEquals(target, null);
            ModuleDataTable source = new ModuleDataTable(Resources.TableSourceData, CompareTableType.Source);

            // Add the headers to the first table
            SysData.DataColumn srcColParID = new SysData.DataColumn(Resources.ParameterID, typeof(int));
            SysData.DataColumn srcColName = new SysData.DataColumn(Resources.Name, typeof(string));
            SysData.DataColumn srcColValue = new SysData.DataColumn(Resources.Value, typeof(string));
            SysData.DataColumn srcColUnits = new SysData.DataColumn(Resources.Units, typeof(string));
            SysData.DataColumn srcColInternalValue = new SysData.DataColumn(Resources.InternalValue, typeof(string));
            SysData.DataColumn srcColDefault = new SysData.DataColumn(Resources.Default, typeof(string));
            SysData.DataColumn srcColMin = new SysData.DataColumn(Resources.Min, typeof(string));
            SysData.DataColumn srcColMax = new SysData.DataColumn(Resources.Max, typeof(string));
            SysData.DataColumn srcColReadOnly = new SysData.DataColumn(ReadOnlyHeader, typeof(bool));;


            // Add columns to source table
            source.Columns.Add(srcColParID);
            source.Columns.Add(srcColName);
            source.Columns.Add(srcColValue);
            source.Columns.Add(srcColUnits);
            source.Columns.Add(srcColInternalValue);
            source.Columns.Add(srcColDefault);
            source.Columns.Add(srcColMin);
            source.Columns.Add(srcColMax);
            source.Columns.Add(srcColReadOnly);

            // Working copy, so entries can be removed as they are handled without changing the
            // live list.
            var parameters = new SortedList<ushort, IDsiParameterItem>(this.m_parameters);
            var parameters2 = new SortedList<ushort, IDsiParameterItem>();
            // A snapshot of the keys, so the loops below never enumerate a collection they remove
            // entries from.
            IList<ushort> paramKeys = new List<ushort>(parameters.Keys);
            if (haveTarget)
            {
                // Get the target parameters
                IDsiParameters targetParams;
                // Asks the target module for its parameter data. If the module has none,
                // targetParams stays null.
                target.Data_TryGetValue(out targetParams);

                if (ReferenceEquals(targetParams, null))
                {
                    // The data set is returned without any tables when the target has no parameter
                    // data.
                    return data;
                }

                // Copies the target's items into a second working list that can be trimmed.
                foreach (ushort targetKey in targetParams.Parameters.Keys)
                {
                    parameters2.Add(targetKey, targetParams.Parameters[targetKey]);
                }

                ModuleDataTable target2 = new ModuleDataTable(Resources.TableTargetData, CompareTableType.Target);

                // Add the headers to the second table
                SysData.DataColumn taCol2ParID = new SysData.DataColumn(Resources.ParameterID, typeof(int));
                SysData.DataColumn taCol2Name = new SysData.DataColumn(Resources.Name, typeof(string));
                SysData.DataColumn taCol2Value = new SysData.DataColumn(Resources.Value, typeof(string));
                SysData.DataColumn taCol2Units = new SysData.DataColumn(Resources.Units, typeof(string));
                SysData.DataColumn taCol2InternalValue = new SysData.DataColumn(Resources.InternalValue, typeof(string));
                SysData.DataColumn taCol2Default = new SysData.DataColumn(Resources.Default, typeof(string));
                SysData.DataColumn taCol2Min = new SysData.DataColumn(Resources.Min, typeof(string));
                SysData.DataColumn taCol2Max = new SysData.DataColumn(Resources.Max, typeof(string));
                SysData.DataColumn taCol2ReadOnly = new SysData.DataColumn(ReadOnlyHeader, typeof(bool));

                // Add columns to target table
                target2.Columns.Add(taCol2ParID);
                target2.Columns.Add(taCol2Name);
                target2.Columns.Add(taCol2Value);
                target2.Columns.Add(taCol2Units);
                target2.Columns.Add(taCol2InternalValue);
                target2.Columns.Add(taCol2Default);
                target2.Columns.Add(taCol2Min);
                target2.Columns.Add(taCol2Max);
                target2.Columns.Add(taCol2ReadOnly);

                // Rows are keyed by number so that, once both loops finish, the two tables are
                // filled in ascending number order and row i of each describes the same parameter.
                var rows = new SortedList<ushort, ValuePair<SysData.DataRow, SysData.DataRow>>();
                
                // Snapshot of the target's numbers, used for the membership tests below.
                IList<ushort> paramKeys2 = new List<ushort>(parameters2.Keys);

                foreach (ushort paramKey in paramKeys)
                {
                    // An ignored number is dropped from both sides, so it appears in neither
                    // table.
                    if (ToIgnore.Contains(paramKey))
                    {
                        parameters.Remove(paramKey);
                        if (paramKeys2.Contains(paramKey))
                        {
                            parameters2.Remove(paramKey);
                        }
                        continue;
                    }

                    // New rows are not attached to their tables yet. Only rows that reach the rows
                    // list are added later.
                    var sRow = source.NewRow();
                    var tRow = target2.NewRow();
                    IDsiParameterItem item = parameters[paramKey];

                    sRow[Resources.ParameterID] = item.Number.ToString();
                    sRow[Resources.Name] = item.Name;
                    sRow[Resources.Value] = item.ScaledValue.LastRead.Value_String;
                    sRow[Resources.Units] = item.Units;
                    sRow[Resources.InternalValue] = item.InternalValue.LastRead.Value_String;
                    sRow[Resources.Default] = item.DefaultScaledData.Value_String;
                    sRow[Resources.Min] = item.MinimumScaledData.Value_String;
                    sRow[Resources.Max] = item.MaximumScaledData.Value_String;
                    sRow[ReadOnlyHeader] = item.Descriptor.ReadOnly;

                    // The target row always carries the number, even when the target has no such
                    // parameter.
                    tRow[Resources.ParameterID] = item.Number;
                    if (paramKeys2.Contains(paramKey))
                    {
                        IDsiParameterItem item2 = parameters2[paramKey];
                        // A pair counts as different when either the internal or the scaled value
                        // differs.
                        if (item.InternalValue.LastRead.Value_Data != item2.InternalValue.LastRead.Value_Data ||
                            item.ScaledValue.LastRead.Value_Data != item2.ScaledValue.LastRead.Value_Data)
                        {
                            // The target row's details are filled only when the values differ.
                            tRow[Resources.Name] = item2.Name;
                            tRow[Resources.Value] = item2.ScaledValue.LastRead.Value_String;
                            tRow[Resources.Units] = item2.Units;
                            tRow[Resources.InternalValue] = item2.InternalValue.LastRead.Value_String;
                            tRow[Resources.Default] = item2.DefaultScaledData.Value_String;
                            tRow[Resources.Min] = item2.MinimumScaledData.Value_String;
                            tRow[Resources.Max] = item2.MaximumScaledData.Value_String;
                            tRow[ReadOnlyHeader] = item2.Descriptor.ReadOnly;
                        }
                        else
                        {
                            // They compare, remove them
                            parameters.Remove(paramKey);
                            parameters2.Remove(paramKey);
                            // Equal pairs are dropped and produce no rows at all.
                            continue;
                        }
                        // We did the compare, remove it from the collection
                        parameters2.Remove(paramKey);
                    }
                    // We've added it to the source table, remove it from the collection
                    parameters.Remove(paramKey);
                    // Reached by parameters that differ and by parameters only the source has. For
                    // a source-only parameter, the target row holds just the number.
                    rows.Add(paramKey, new ValuePair<SysData.DataRow, SysData.DataRow>(sRow, tRow));
                }

                // Only target parameters with no source counterpart remain at this point.
                paramKeys2 = new List<ushort>(parameters2.Keys);
                // Add what is left over from the target parameters to the source and target

                foreach (var p in paramKeys2)
                {
                    var sRow = source.NewRow();
                    var tRow = target2.NewRow();
                    IDsiParameterItem pi = parameters2[p];

                    // For a target-only parameter, the source row holds just the number.
                    sRow[Resources.ParameterID] = pi.Number;

                    tRow[Resources.ParameterID] = pi.Number.ToString();
                    tRow[Resources.Name] = pi.Name;
                    tRow[Resources.Value] = pi.ScaledValue.LastRead.Value_String;
                    tRow[Resources.Units] = pi.Units;
                    tRow[Resources.InternalValue] = pi.InternalValue.LastRead.Value_String;
                    tRow[Resources.Default] = pi.DefaultScaledData.Value_String;
                    tRow[Resources.Min] = pi.MinimumScaledData.Value_String;
                    tRow[Resources.Max] = pi.MaximumScaledData.Value_String;
                    tRow[ReadOnlyHeader] = pi.Descriptor.ReadOnly;

                    parameters2.Remove(p);
                    // These numbers were never added in the first loop, so Add meets no duplicate
                    // key here.
                    rows.Add(p, new ValuePair<SysData.DataRow, SysData.DataRow>(sRow, tRow));
                }
                
                // Adds each pair in ascending number order, keeping the two tables aligned row by
                // row.
                foreach (var r in rows)
                {
                    source.Rows.Add(r.Value.Value1);
                    target2.Rows.Add(r.Value.Value2);
                }

                
                // Source first, then target. The tables are added even when no rows differ, in
                // which case both are empty.
                data.Tables.Add(source);
                data.Tables.Add(target2);
            }
            else
            {
                // With no target, every parameter that is not ignored is listed, whatever its
                // value.
                foreach (var paramKey in paramKeys)
                {
                    if (ToIgnore.Contains(paramKey))
                    {
                        parameters.Remove(paramKey);
                        continue;
                    }
                    IDsiParameterItem item = parameters[paramKey];
                    // Values are given in the order the source columns were added.
                    source.Rows.Add(new object[]
                                    {
                                        item.Number.ToString(),
                                        item.Name,
                                        item.ScaledValue.LastRead.Value_String,
                                        item.Units,
                                        item.InternalValue.LastRead.Value_String,
                                        item.DefaultScaledData.Value_String,                  
                                        item.MinimumScaledData.Value_String,
                                        item.MaximumScaledData.Value_String,
                                        item.Descriptor.ReadOnly
                                    });
                    parameters.Remove(paramKey);
                }
                data.Tables.Add(source);
            }
            
            return data;
        }
        #endregion

        #region IConfigModuleData Interface

        /// <summary>
        /// Explicit interface implementation that forwards to the base class method with the same
        /// options.
        /// </summary>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions a)
        {
            base.PushConfigDataToBaseCache(a);
        }

        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions a)
        {
            // Explicit interface implementation that forwards to the base class method.
            base.ResetConfigDataFromBaseCache(a);
        }
        #endregion
    }
}
