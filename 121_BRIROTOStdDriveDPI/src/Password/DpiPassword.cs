using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;
using BRIROTO.StdDrive.DPI.DisplayLanguage;

namespace BRIROTO.StdDrive.DPI.Password
{
    /// <summary>
    /// Password data of a DPI device: the access type and one instance per password level. It
    /// covers definitions, configured values, upload/download and level text.
    /// </summary>
    internal class DpiPassword : DpiLangModuleData, IDpiPassword, IDpiModuleData, IDpiExtraConfigLoadModuleData, IDpiLoadModuleData, IConfigModuleData, IDefinitionModuleData, IModuleData, IEventSource
    {
        #region Fields

        /// <summary>
        /// The DPI Password Definition GUID
        /// </summary>
        internal const string IDpiPasswordGuid = "11FEDF0B-0704-4c37-AAB0-667B17A8C9F5";

        /// <summary>
        /// The list of password instances in the device.  Not all of them will be used.
        /// </summary>
        private List<IDpiPasswordInstance> m_instances = new List<IDpiPasswordInstance>();
        #endregion

        #region Initialization

        /// <summary>
        /// Creates the empty definition
        /// </summary>
        public DpiPassword()
            : base(new Guid(IDpiPasswordGuid))
        {
            // Instances wraps m_instances live, so instances added during initialization show up
            // through it.
            Instances = new System.Collections.ObjectModel.ReadOnlyCollection<IDpiPasswordInstance>(this.m_instances);
        }

        /// <summary>
        /// Returns a new instance of the object with no data
        /// </summary>
        /// <returns></returns>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiPassword();
        }

        /// <summary>
        /// Gets the Password translator
        /// </summary>
        internal IDpiPasswordTranslator Translator
        {
            [DebuggerStepThrough]
            get
            {
                return (base.Translator as IDpiPasswordTranslator);
            }
        }
        
        /// <summary>
        /// Carries the allowed data sources and the loaded stores through initialization of the
        /// access type, the count and each instance.
        /// </summary>
        internal class InitInformation
        {
            public bool DbFromSaved;
            public bool DbFromConnection;
            public bool LangFromSaved;
            public bool LangFromConnection;
            public DpiPasswordDefinitionData ToLoad;
            public DpiPasswordLanguageData LanguageData;
            public InitializeFrom DidInitializeFrom;
            /// <summary>
            /// The task used on initialize.  Can be null.
            /// </summary>
            public ProgressTask ProgressTask;
        }

        /// <summary>
        /// The actual initialization specific to DPI
        /// </summary>
        /// <param name="dbObject"></param>
        /// <param name="langObject"></param>
        /// <param name="loadNode"></param>
        /// <param name="progressTask"></param>
        /// <param name="dbCanInitFrom">The marks for where the DB data can be read from.</param>
        /// <param name="langCanInitFrom">The marks for where the Language data can be read from.</param>
        /// <param name="didInitializeFrom">The marks for where we initialized from.</param>
        /// <returns></returns>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.NoneFrom;
            // In boot mode nothing is read, so there are no instances and initialization still
            // reports success.
            if (DpiInterpreter.IsInBootMode(this.DeviceInfo.SupportBits.LastRead.Value_Data))
                return BRIROTO.BasicObjects.ResultInfo.GetSuccessResult();
            InitInformation initInfo = new InitInformation()
            {
                DbFromSaved = dbCanInitFrom.IsBitSetUInt32(InitializeFrom.SavedData),
                DbFromConnection = dbCanInitFrom.IsBitSetUInt32(InitializeFrom.InitFromDevice),
                LangFromSaved = langCanInitFrom.IsBitSetUInt32(InitializeFrom.SavedData),
                LangFromConnection = langCanInitFrom.IsBitSetUInt32(InitializeFrom.InitFromDevice),
                ToLoad = dbObject as DpiPasswordDefinitionData,
                LanguageData = langObject as DpiPasswordLanguageData,
                DidInitializeFrom = InitializeFrom.NoneFrom,
                ProgressTask = progressTask
            };
            try
            {
                // PasswordObj support comes from the device's product option bits.
                bool isSupported = this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.PasswordObj);
				ResultInfo res = InitializeAccessType(initInfo, isSupported);
                // Cancel is checked before the result, so a cancelled step reports cancellation
                // even if it also failed.
                if (progressTask.Cancel)
					return ResultInfo.GetCanceledResult();
                if (!res.IsSuccess)
                    return res;
                // Passwords count as supported only with access type 1. Any other access type
                // gives zero instances.
                IsSupported = isSupported && (this.AccessType == 1);
                ushort instanceCount;
                res = InitializeInstanceCount(initInfo, out instanceCount);
                if (progressTask.Cancel)
					return ResultInfo.GetCanceledResult();
				if (!res.IsSuccess)
					return res;
                for (int i = 0; i < instanceCount; i++)
                {
                    // Progress is the fraction done before this instance. For example, with 4
                    // instances, i = 2 shows 0.5 and "password 3".
                    progressTask.UpdateCompletion(1.0 * i / instanceCount, string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UploadingPassword, i + 1));
                    // Instance numbers start at 1, while list indexes start at 0.
                    DpiPasswordInstance newInst = new DpiPasswordInstance(this, (ushort)(i + 1));
                    res = newInst.Initialize(initInfo);
                    if (progressTask.Cancel)
						return ResultInfo.GetCanceledResult();
                    if (!res.IsSuccess)
                        return res;
                    // An instance is added only after it initializes without error. On failure or
                    // cancel the list keeps the instances added so far.
                    m_instances.Add(newInst);
                }
            }
            finally
            {
                // Progress is always set to complete, even on an early return or an exception.
                progressTask.UpdateCompletion(1, string.Empty);
            }
            // Initialization is reported only on full success. Early returns leave
            // didInitializeFrom as NoneFrom.
            didInitializeFrom |= initInfo.DidInitializeFrom;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Initializes the access type
        /// </summary>
        /// <param name="initInfo"></param>
        /// <param name="isSupported"></param>
        /// <returns></returns>
        private ResultInfo InitializeAccessType(InitInformation initInfo, bool isSupported)
        {
            // Saved data takes priority over the connection. With no source allowed, the access
            // type falls back to 0.
            if (!isSupported)
                this.AccessType = 0;
            else if (initInfo.DbFromSaved)
            {
                this.AccessType = initInfo.ToLoad.AccessType;
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }
            else if (initInfo.DbFromConnection)
            {
                ResponseMessage<byte> res = this.Translator.ReadAccessType(Port.Number, this.IsVirtualDevice);
                if (!res.ResultInfo.IsSuccess)
                    return res.ResultInfo;
                this.AccessType = res.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.InitFromDevice;
            }
            else
                this.AccessType = 0;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Initializes the instance count
        /// </summary>
        /// <param name="initInfo"></param>
        /// <param name="instanceCount"></param>
        /// <returns></returns>
        private ResultInfo InitializeInstanceCount(InitInformation initInfo, out ushort instanceCount)
        {
            if (!this.IsSupported)
                instanceCount = 0;
            else if (initInfo.DbFromSaved)
            {
                // The saved count is the number of saved privilege entries, one per instance.
                instanceCount = (ushort)initInfo.ToLoad.Privileges.Count;
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }
            else if (initInfo.DbFromConnection)
            {
                ResponseMessage<ushort> res = this.Translator.ReadInstanceCount(this.Port.Number, this.IsVirtualDevice);
                if (!res.ResultInfo.IsSuccess)
                {
                    // instanceCount must be set on every path because it is an out parameter.
                    instanceCount = 0;
                    return res.ResultInfo;
                }
                instanceCount = res.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.InitFromDevice;
            }
            else
                instanceCount = 0;
            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region Get/Save Information

        /// <summary>
        /// Gets an empty data store of the correct type to load saved data into it.
        /// </summary>
        /// <returns></returns>
        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiPasswordDefinitionData();
        }

        /// <summary>
        /// Saves the definitions data
        /// </summary>
        /// <returns></returns>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            // Privileges are saved in instance order, which gives the instance count on reload.
            List<DpiPasswordPrivileges> privilages = new List<DpiPasswordPrivileges>();
            foreach (DpiPasswordInstance instance in this.m_instances)
                privilages.Add(instance.Privileges);
            return new DpiPasswordDefinitionData()
            {
                AccessType = this.AccessType,
                Privileges = privilages
            };
        }

        /// <summary>
        /// The definition load ratio
        /// </summary>
        public uint DefinitionLoadRatio
        {
            [DebuggerStepThrough]
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Returns an empty configuration data store
        /// </summary>
        /// <returns></returns>
        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DpiPasswordConfigData();
        }

        /// <summary>
        /// Loads the configuration data
        /// </summary>
        /// <param name="loadObject"></param>
        /// <param name="options"></param>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            DpiPasswordConfigData config = (DpiPasswordConfigData)loadObject;
            if (config.Passwords.IsNotNull())
            {
                // Stored values map to instances by position. A missing or null value resets to 0,
                // unless only a partial load was asked for.
                for (int i = 0; i < m_instances.Count; i++)
                {
                    if (config.Passwords.Count > i && config.Passwords[i].HasValue)
                        ((DpiPasswordInstance)this.m_instances[i]).LoadConfigData(config.Passwords[i].Value, loadObject.UtcTimeStamp);
                    else if (!options.HasBit(LoadConfigOptions.PartialOnly))
                        ((DpiPasswordInstance)this.m_instances[i]).LoadConfigData(0, loadObject.UtcTimeStamp);
                }
            }
        }

        /// <summary>
        /// Saves the configuration data
        /// </summary>
        /// <returns></returns>
        public MelvizaModuleDataStore SaveConfigData()
        {
            return SaveConfigData(SaveConfigOptions.None);
        }

        /// <summary>
        /// Saves the configuration data.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            // One entry per instance in order. Value_Data may be null, and the config file writes
            // null as 0.
            List<ushort?> vals = new List<ushort?>();
            foreach (DpiPasswordInstance param in this.m_instances)
            {
                KindredData<ushort> curValueData = param.Value.LastRead;
                vals.Add(curValueData.Value_Data);
            }
            return new DpiPasswordConfigData() { Passwords = vals };
        }

        /// <summary>
        /// If the passwords are supported in the device
        /// </summary>
        public bool IsSupported
        {
            get;
            private set;
        }

        /// <summary>
        /// The access type for the device's passwords
        /// </summary>
        public byte AccessType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the password instances into the device.  They aren't necessarily used
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<IDpiPasswordInstance> Instances
        {
            get;
            private set;
        }

        #endregion

        #region Upload/Download

        /// <summary>
        /// Sets the data from an upload from the device
        /// </summary>
        /// <param name="resetToDefaultByDefault"></param>
        /// <param name="data">Data is the Clean data, not the Non-clean data.</param>
        /// <returns></returns>
        public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
        {
            ResultInfo res = BRIROTO.BasicObjects.ResultInfo.GetSuccessResult();
            foreach (DpiPasswordInstance inst in this.m_instances)
            {
                // Stops at the first failing instance. Later instances keep their old values, and
                // no read event fires.
                res = inst.Value.ApplyValue(resetToDefaultByDefault, data);
                if (!res.IsSuccess)
                    return res;
            }
            FireDataRead(new DataChangingInfo());
            return res;
        }

        /// <summary>
        /// The load ratio for an upload only related to uploading config data piecemeal
        /// </summary>
        public uint UploadConfigLoadRatio
        {
            [DebuggerStepThrough]
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The load ratio for an upload that counts non-config loads
        /// </summary>
        public uint NonConfigLoadRatio
        {
            [DebuggerStepThrough]
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Uploads the module's configuration piecemeal.
        /// </summary>
        /// <param name="taskData"></param>
        /// <param name="options"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
        {
            if (options.IsBitSetUInt32(DpiUploadDataOptions.ConfigData))
            {
                for (int i = 0; i < this.m_instances.Count; i++)
                {
                    taskData.ProgressTask.UpdateCompletion(1.0 * i / this.m_instances.Count, string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UploadingPassword, i + 1));
                    DpiPasswordInstance param = this.m_instances[i] as DpiPasswordInstance;
                    ResultInfo res = param.UploadPiecemeal(taskData, priority);
                    if (!res.IsSuccess)
                        return res;
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Gets data that can be downloaded for config.
        /// </summary>
        /// <param name="requiredData"></param>
        /// <param name="includeDefaultData"></param>
        /// <returns></returns>
        public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            List<DpiConfigDataPiece> pieces = new List<DpiConfigDataPiece>();
            foreach (DpiPasswordInstance instance in this.m_instances)
            {
                // Instances whose last read value is 0 add nothing to the download.
                if (instance.Value.LastRead.Value_Data != 0)
                {
                    DpiConfigDataPiece piece = instance.Value.GetConfigPart(requiredData, includeDefaultData);
                    if (!object.ReferenceEquals(piece, null))
                        pieces.Add(piece);
                }
            }
            return pieces;
        }

        /// <summary>
        /// Gets the load ratio of this item for upload
        /// </summary>
        /// <param name="taskData"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ResponseMessage<uint> GetUploadExtraConfigLoadRatio(LongTaskData taskData, MessagePriority priority)
        {
            // The upload weight is one unit per instance.
            return new BRIROTO.BasicObjects.ResponseMessage<uint>((uint)this.m_instances.Count, DateTime.UtcNow);
        }

        /// <summary>
        /// Gets the load ratio of this item for download
        /// </summary>
        public uint DownloadExtraConfigLoadRatio
        {
            get { return 0; }
        }

        /// <summary>
        /// Uploads the extra data required for configuration for individual parameters.
        /// </summary>
        /// <param name="configData"></param>
        /// <param name="taskData"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ResultInfo UploadExtraConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority)
        {
            if (configData.IsNotNull())
            {
                for (int i = 0; i < this.m_instances.Count; i++)
                {
                    taskData.ProgressTask.UpdateCompletion(1.0 * i / this.m_instances.Count, string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UploadingPassword, i + 1));
                    DpiPasswordInstance param = this.m_instances[i] as DpiPasswordInstance;
                    ResultInfo res = param.UploadMissingConfigData(configData, taskData, priority);
                    if (!res.IsSuccess)
                        return res;
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Downloads the extra data for configuration for individual parameters.
        /// </summary>
        /// <param name="taskData"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ResultInfo DownloadExtraConfigData(LongTaskData taskData, MessagePriority priority)
        {
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Resets the data held internally to defaults
        /// </summary>
        /// <param name="utcTimeStamp">The timestamp to set the base cache to</param>
        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            foreach (DpiPasswordInstance param in this.m_instances)
                param.OfflineReset(utcTimeStamp);
            FireDataRead(new DataChangingInfo());
        }
        #endregion

        #region Language

        /// <summary>
        /// Loads the language data.
        /// </summary>
        /// <param name="langData"></param>
        protected override ResultInfo LoadLanguage(MelvizaModuleDataStore langData)
        {
            if (langData.IsNull())
                return ResultInfo.GetSuccessResult();
            ResultInfo res = ResultInfo.GetSuccessResult();
            // Language is taken only from the saved store. The ProgressTask made here just fills
            // the field.
            InitInformation init = new InitInformation() { DbFromConnection = false, DbFromSaved = false, LangFromSaved = true, LangFromConnection = false, LanguageData = langData as DpiPasswordLanguageData, ProgressTask = new ProgressTask(null, null), ToLoad = null };
            try
            {
                foreach (DpiPasswordInstance param in this.m_instances)
                {
                    res = param.InitLanguage(init);
                    if (!res.IsSuccess)
                        return res;
                }
                return res;
            }
            catch (Exception e)
            {
                res = new ExceptionResult(e);
                return res;
            }
        }

        /// <summary>
        /// Gets a blank language data structure for load
        /// </summary>
        /// <returns></returns>
        protected internal override MelvizaModuleDataStore GetNewLanguageObj()
        {
            return new DpiPasswordLanguageData();
        }

        /// <summary>
        /// Saves the language data
        /// </summary>
        /// <param name="saveObject"></param>
        protected override ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject)
        {
            // Unsupported passwords save no language object at all.
            if (!this.IsSupported)
            {
                saveObject = null;
                return ResultInfo.GetSuccessResult();
            }
            List<string> levelText = new List<string>();
            foreach (DpiPasswordInstance param in this.m_instances)
                levelText.Add(param.AccessLevelText);
            saveObject = new DpiPasswordLanguageData()
            {
                LevelText = levelText
            };
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Reloads the language data.
        /// </summary>
        /// <param name="progressTask"></param>
        protected override ResultInfo ReloadLanguage(ProgressTask progressTask)
        {
            CanWorkResult canRead = this.CanRead();
            //Read check failed
            if (!canRead.IsSuccess)
                return canRead;
            //Can't read us
            if (canRead.CanWork != CanWork.Yes)
                return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_CommError(), CommonStrings.UnableToRead("Password"), null, new string[] { CommonStrings.Solution_Reconnect() }));
            // stdLang is read but never used here.
            StdDrvLanguage stdLang = this.DeviceLanguage.Language.LastRead.Value_Data;
            InitInformation init = new InitInformation() { DbFromConnection = false, DbFromSaved = false, LangFromConnection = true, LangFromSaved = false, LanguageData = null, ProgressTask = progressTask, ToLoad = null };
            // Each instance reads its level text from the device. Cancel is checked after each
            // one.
            for (int i = 0; i < this.m_instances.Count; i++)
            {
                progressTask.UpdateCompletion(1.0 * i / this.m_instances.Count, string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.UploadingPassword, i + 1));
                DpiPasswordInstance param = this.m_instances[i] as DpiPasswordInstance;
                ResultInfo res = param.InitLanguage(init);
                if (progressTask.Cancel)
                    return BRIROTO.BasicObjects.ResultInfo.GetCanceledResult();
                if (!res.IsSuccess)
                    return res;
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Publishes the data to the base cache
        /// </summary>
        /// <param name="options">The options using to load the data.</param>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions options)
        {
            base.PushConfigDataToBaseCache(options);
        }

        /// <summary>
        /// Resets the data in 'this' item to that of the base cache.
        /// </summary>
        /// <param name="options">The options using to load the data.</param>
        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions options)
        {
            base.ResetConfigDataFromBaseCache(options);
        }
        #endregion
    }
}
