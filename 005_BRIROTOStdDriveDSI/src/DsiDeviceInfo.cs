/*
 * Holds the identity and capability data for one DSI device: its family, configuration and extra
 * text, series number, support bits and extended support bits, port, image, and a set of readable
 * value objects such as language, firmware build, checksums and upload and download ports.
 * Initialize fills this data from saved definition data, from the live connection, or from both,
 * and builds a display description in a finally block that runs on every exit path.
 * SaveDefinitionData snapshots the last-read values into a store that a later Initialize can load
 * back through SetInitValue. Compare and CompareToDefaults turn revision, configuration text and
 * user text into a DataSet for comparison views. ConfigValueChanged invalidates the stored NVS
 * checksum and ADC signature after a configuration change.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI.Properties;
using ElnoVan;
using System.Linq;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Container for device information from the Device Info module
    /// </summary>
    internal class DsiDeviceInfo : ModuleData, IDsiDeviceInfo, IComparableModuleData, IDsiConfigModuleData, IConfigModuleData, IDefinitionModuleData, IModuleData, IEventSource
    {
        /// <summary>
        /// Hidden from editor browsing; it marks version 1.0 of this module data, whereas
        /// ObjectVersion reports the later Version2_PF520.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal static readonly Version Version1 = new Version(1, 0);

        // ReSharper disable InconsistentNaming
        private DsiStatusText m_statusText;
        /// <summary>
        /// Supplies the support word that decides Unicode, boot mode and whether extended support
        /// bits are read; it is filled during Initialize and UploadConfigData.
        /// </summary>
        private DsiSupportBitsRead m_supportBits;
        /// <summary>
        /// Read during Initialize only when the ExtendedSupportBits flag is set in the support
        /// word; otherwise it keeps whatever initial value it was given.
        /// </summary>
        private DeviceInfo.DsiExtendedSupportBitsValue m_extendedSupportBits;
        private DsiResetToDefaults m_reset;
        private DsiUploadPort m_uploadPort;
        private DsiDownloadPort m_downloadPort;
        /// <summary>
        /// Exposed read-only through ProgramChecksum; it is created once in the constructor and
        /// never replaced.
        /// </summary>
        private DsiProgramChecksum m_programChecksum;
        private DsiFirmwareBuild m_firmwareBuild;
        private DsiLanguageRead m_language;
        private DsiAppProgName m_appProgName;
        /// <summary>
        /// Marked InitDone in AllModulesInitialized and invalidated by ConfigValueChanged when its
        /// last read is older than a configuration change.
        /// </summary>
        private DsiAdcConfigSignatureValue m_adcConfigSig;
        /// <summary>
        /// Read in UploadConfigData only when reported as supported, and invalidated like the ADC
        /// signature when configuration changes after its last read.
        /// </summary>
        private DsiNVSCRC m_nvsCRC;
        // ReSharper restore InconsistentNaming
        internal const string IDsiDeviceInfoGuid = "28b56e22-1679-4f27-807c-65a59dde6a33";

        /// <summary>
        /// The fixed GUID passed to the base identifies this kind of module data. Every value
        /// object receives this instance as its parent.
        /// </summary>
        public DsiDeviceInfo() : base(new Guid(IDsiDeviceInfoGuid))
        {
            // All value objects are built here and never reassigned, so the getters below never
            // return null.
            m_statusText = new DsiStatusText(this);
            m_supportBits = new DsiSupportBitsRead(this);
            m_extendedSupportBits = new DeviceInfo.DsiExtendedSupportBitsValue(this);
            m_reset = new DsiResetToDefaults(this);
            m_uploadPort = new DsiUploadPort(this);
            m_downloadPort = new DsiDownloadPort(this);
            m_programChecksum = new DsiProgramChecksum(this);
            m_firmwareBuild = new DsiFirmwareBuild(this);
            m_language = new DsiLanguageRead(this);
            m_appProgName = new DsiAppProgName(this);
            m_adcConfigSig = new DsiAdcConfigSignatureValue(this);
            m_nvsCRC = new DsiNVSCRC(this);

            // Text properties start empty rather than null, so the finally block in Initialize can
            // call Trim on FamilyText even when initialization fails before any text is loaded.
            Image = null;
            DeviceDescription = string.Empty;
            FamilyText = string.Empty;
            ConfigText = string.Empty;
            ExtraFamilyText = string.Empty;
        }

        /// <summary>
        /// Uses an as-cast, so the result is null when the base Translator does not implement
        /// IDsiDeviceInfoTranslator, and callers then get a NullReferenceException.
        /// </summary>
        internal IDsiDeviceInfoTranslator DevInfoTranslator
        {
            get { return this.Translator as IDsiDeviceInfoTranslator; }
        }

        /// <summary>
        /// Reports success without any device traffic when the connection is wholly offline or no
        /// translator is attached; otherwise the translator tests the device at this module's port.
        /// </summary>
        public ResultInfo TestConnection()
        {
            if (!Connection.IsWhollyOffline() && !Translator.IsNull())
                return DevInfoTranslator.TestConnection(Port);
            else
                return ResultInfo.GetSuccessResult();
        }

        public IDsiStatusText StatusText
        {
            [DebuggerStepThrough]
            get { return m_statusText; }
        }

        public IDsiResetToDefaults ResetToDefaults
        {
            [DebuggerStepThrough]
            get { return m_reset; }
        }

        public IDsiUploadPort UploadPort
        {
            [DebuggerStepThrough]
            get { return m_uploadPort; }
        }

        public IDsiDownloadPort DownloadPort
        {
            [DebuggerStepThrough]
            get { return m_downloadPort; }
        }

        public IDsiFirmwareBuild FirmwareBuild
        {
            [DebuggerStepThrough]
            get { return m_firmwareBuild; }
        }

        public IDsiLanguage Language
        {
            [DebuggerStepThrough]
            get { return m_language; }
        }

        public IDsiAppProgName ApplicationProgramName
        {
            [DebuggerStepThrough]
            get { return m_appProgName; }
        }

        public IDsiProgramChecksum ProgramChecksum
        {
            [DebuggerStepThrough]
            get { return m_programChecksum; }
        }

        /// <summary>
        /// Set in Initialize from the node's image lookup for this module's ID; it stays null until
        /// then.
        /// </summary>
        public Image Image { get; private set; }
        public string DeviceHelpPath
        {
            get
            {
                // Both casts throw InvalidCastException if the node is not a DsiNode or the module
                // ID is not a DsiId.
                return ((DsiNode)Node).GetDeviceHelpLocation((DsiId)Owner.ModuleID);
            }
        }
        public string DeviceDescription { get; private set; }
        /// <summary>
        /// Derived from the node tree by RefreshPortNumber; it is used in messages and in every
        /// translator read.
        /// </summary>
        public byte Port { get; private set; }
        public string FamilyText { get; private set; }
        public string ConfigText { get; private set; }

        public IDsiSupportBits SupportBits
        {
            [DebuggerStepThrough]
            get { return m_supportBits; }
        }

        public IDsiExtendedSupportBits ExtendedSupportBits
        {
            [DebuggerStepThrough]
            get { return m_extendedSupportBits; }
        }

        public IDsiAdcConfigSignatureValue AdcConfigSignature
        {
            [DebuggerStepThrough]
            get { return m_adcConfigSig; }
        }

        public IDsiNVSCRC NVSCRC
        {
            [DebuggerStepThrough]
            get { return m_nvsCRC; }
        }

        public string ExtraFamilyText { get; private set; }

        public byte SeriesNumber { get; private set; }

        public bool Unicode
        {
            // True when the Unicode bit is set in the most recently read support word, so the
            // answer can change after each read of the support bits.
            get { return ((SupportBits.LastRead.Value_Data)).IsBitSetUInt16(DsiSupportBits.Unicode); }
        }

        /// <summary>
        /// Cloning function for non-data dependent copying
        /// </summary>
        /// <returns>Newly instantiated cloned object</returns>
        protected override CacheableObject CloneWithoutData()
        {
            // Returns a fresh instance whose values all come from the constructor; nothing is
            // copied from this object.
            return new DsiDeviceInfo();
        }

        public MelvizaModuleDataStore GetNewConfigObj()
        {
            // Returns null rather than a store; configuration saving below also yields null for
            // this module.
            return null;
        }

        /// <summary>
        /// Saves the local device's config to its store
        /// </summary>
        /// <returns>Store loaded with local config</returns>
        public MelvizaModuleDataStore SaveConfigData()
        {
            return null;
        }

        /// <summary>
        /// Saves the local device's config to its store
        /// </summary>
        /// <returns>Store loaded with local config</returns>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            return null;
        }

        /// <summary>
        /// Reads the support bits first and stops at the first failure, returning that failed
        /// message. The NVS CRC is read only when reported as supported. On success the progress is
        /// set to complete and a new success message carries the caller's user token.
        /// </summary>
        public ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options)
        {
            ResponseMessage msg = taskData.TryTask(() => m_supportBits.SynchronousRead(MessagePriority.Low));
            if (!msg.ResultInfo.IsSuccess) return msg;

            if (NVSCRC.IsSupported)
            {
                msg = taskData.TryTask(() => m_nvsCRC.SynchronousRead(MessagePriority.Low));
                if (!msg.ResultInfo.IsSuccess) return msg;
            }

            // Reached only when every read above succeeded.
            taskData.ProgressTask.UpdateCompletion(1, string.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }

        public ResponseMessage DownloadConfigData(LongTaskData taskData)
        {
            // Performs no device writes; it only marks progress complete and reports success with
            // the caller's token.
            taskData.ProgressTask.UpdateCompletion(1, string.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }

        /// <summary>
        /// Load module config from a previously saved config.
        /// Loading is not a const operation, please clone object first.
        /// </summary>
        /// <param name="loadObject">Module storage object</param>
        /// <param name="options">Options for loading configuration object</param>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        { }

        /// <summary>
        /// Called when device info has been found after both connection info and save info are loaded
        /// This is the place to associate any values which require an initialization order.
        /// </summary>
        protected override void AllModulesInitialized()
        {
            // The base step runs first; after that the ADC signature and NVS CRC are flagged as
            // initialized, which ConfigValueChanged depends on when it invalidates them.
            base.AllModulesInitialized();
            m_adcConfigSig.InitDone = true;
            m_nvsCRC.InitDone = true;
        }

        /// <summary>
        /// Fixed weights: definition 4, config 3, non-config 0.
        /// </summary>
        public uint DefinitionLoadRatio { [DebuggerStepThrough] get { return 4u; } }

        public uint ConfigLoadRatio { [DebuggerStepThrough] get { return 3u; } }

        public uint NonConfigLoadRatio { [DebuggerStepThrough] get { return 0u; } }

        public bool IsUnicastSupported { get; private set; }

        public bool IsRefPresetGood { get; private set; }

        /// <summary>
        /// The port depends on where the module sits in the node tree, so it is recomputed after
        /// every move.
        /// </summary>
        protected override void MovedInNodeTree()
        {
            base.MovedInNodeTree();
            this.RefreshPortNumber();
        }

        protected override Version ObjectVersion
        {
            // Version2_PF520 is also the threshold Initialize uses to decide whether saved support
            // bits are applied again before the opening read.
            get { return DsiModuleData.Version2_PF520; }
        }

        protected override ResultInfo Initialize(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Starts at None; each branch below ORs in the sources it actually used, and boot mode
            // clears them all at the end.
            didInitializeFrom = InitializeFrom.None;

            // Port must be current before the progress text and any translator read use it.
            RefreshPortNumber();
            progressTask.UpdateCompletion(0, string.Format(Resources.UploadingConfig, Port));
            // Only element presence matters for UnicastSupported and RefPresetGood; their content
            // is ignored. For ExtraFamilyText the inner text is kept, and a repeated element
            // overwrites the earlier one.
            foreach (XmlNode xmlNode in loadNode.ChildNodes)
            {
                if (xmlNode.Name == "UnicastSupported")
                {
                    IsUnicastSupported = true;
                }
                else if (xmlNode.Name == "ExtraFamilyText")
                {
                    ExtraFamilyText = xmlNode.InnerText;
                }
                else if (xmlNode.Name == "RefPresetGood")
                {
                    IsRefPresetGood = true;
                }
            }

            // Every return inside this try, including error returns, still passes through the
            // finally block that builds DeviceDescription and completes progress.
            try
            {
                // To be done here because may clear out support bits. Never let default merge with EeproRead
                Image = ((DsiNode)Node).GetImage((DsiId)Owner.ModuleID);

                // Language is read only when a connection is allowed, and a failed read aborts
                // initialization at this point.
                if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.Connection))
                {
                    ResultInfo languageResult = Language.OpeningRead(MessagePriority.Low).ResultInfo;
                    if (!languageResult.IsSuccess)
                        return languageResult;
                }

                // toLoad is null when loadObject is not the V2 definition type.
                DsiDeviceInfoDefinitionDataV2 toLoad = loadObject as DsiDeviceInfoDefinitionDataV2;
                // Bundles the allowed sources and the saved data so InitSupportBits can apply
                // saved bits and then do an opening read in one place.
                InitInformation initInfo = new InitInformation()
                {
                    FromConnection = canInitializeFrom.IsBitSetUInt32(InitializeFrom.Connection),
                    FromSaved = canInitializeFrom.IsBitSetUInt32(InitializeFrom.SavedInitData),
                    DidInitializeFrom = InitializeFrom.None,
                    ProgressTask = progressTask,
                    ToLoad = toLoad
                };
                // This records its sources on initInfo, not in didInitializeFrom.
                this.InitSupportBits(initInfo);

                // Saved data takes precedence: when it is allowed, family text, config text,
                // series number and both support words come from it even if a connection is also
                // allowed.
                if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.SavedInitData))
                {
                    FamilyText = toLoad.FamilyText.TrimNullWhite();
                    ConfigText = toLoad.ConfigText.TrimNullWhite();
                    SeriesNumber = toLoad.SeriesNumber;
                    m_supportBits.SetInitValue(toLoad.SupportBits);
                    m_extendedSupportBits.SetInitValue(toLoad.ExtendedSupportBits);
                    didInitializeFrom |= InitializeFrom.SavedInitData;
                }
                else if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.Connection))
                {
                    // This is a great opportunity to refresh FamilyText to ensure it is up to date.
                    // Some devices can change FamilyText by switching what they are being pointed to without restarting (i.e. DSI PC --> USB)
                    // If not connected, FamilyText/DevInfoText will be from the saved file.
                    ResponseMessage<string> txtMsg = DevInfoTranslator.ReadFamilyText(Port);
                    if (!txtMsg.ResultInfo.IsSuccess)
                        return txtMsg.ResultInfo;
                    FamilyText = txtMsg.ResponseData.TrimNullWhite();

                    ResponseMessage<byte> seriesMsg = DevInfoTranslator.ReadSeriesNumber(Port);
                    if (!seriesMsg.ResultInfo.IsSuccess)
                        return seriesMsg.ResultInfo;
                    SeriesNumber = seriesMsg.ResponseData;

                    didInitializeFrom |= InitializeFrom.Connection;
                }
                else
                {
                    // Neither saved data nor a connection was allowed, so an error result is
                    // returned with a header, a message naming the port and two suggested
                    // solutions.
                    return new ResultInfo(
                        new ResultInfoErrorText(
                            string.Format(Resources.NoLoadDevInfo_Header, Port),
                            string.Format(Resources.NoLoadDevInfo_Message, Port),
                            null,
                            new string[] { Resources.UpdateDatabasesSolution, Resources.Solution_CreateFromOnline }));
                }
                // Fallback for config text: if it is still empty after the steps above and a
                // connection is allowed, it is read from the device, which also counts the
                // connection as a source.
                if (string.IsNullOrEmpty(ConfigText) && canInitializeFrom.IsBitSetUInt32(InitializeFrom.Connection))
                {
                    ResponseMessage<string> txtMsg = DevInfoTranslator.ReadConfigurationText(Port);
                    if (!txtMsg.ResultInfo.IsSuccess)
                        return txtMsg.ResultInfo;
                    ConfigText = txtMsg.ResponseData.TrimNullWhite();
                    didInitializeFrom |= InitializeFrom.Connection;
                }
                
                // Saved support bits are set again before the opening read, but only when the
                // saved data is at least Version2_PF520; older saved data leaves the value from
                // the earlier steps.
                if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.SavedInitData) && toLoad.SavedVersion >= DsiModuleData.Version2_PF520)
                    m_supportBits.SetInitValue(toLoad.SupportBits);

                // Unlike the read in InitSupportBits, this opening read's result is checked, and a
                // failure ends initialization.
                ResultInfo result = m_supportBits.OpeningRead(MessagePriority.Low).ResultInfo;
                if (!result.IsSuccess)
                    return result;

                // Extended bits are handled only when the freshly read support word advertises
                // them; the same version rule as above governs whether saved extended bits are
                // applied first.
                if (m_supportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.ExtendedSupportBits))
                {
                    if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.SavedInitData) && toLoad.SavedVersion >= DsiModuleData.Version2_PF520)
                        m_extendedSupportBits.SetInitValue(toLoad.ExtendedSupportBits);

                    result = m_extendedSupportBits.OpeningRead(MessagePriority.Low).ResultInfo;
                    if (!result.IsSuccess)
                        return result;

                    // The connection counts as a source when there was no usable saved definition
                    // or it predates Version2_PF520, because the extended bits then came from the
                    // device.
                    if (toLoad.IsNull() || toLoad.SavedVersion < DsiModuleData.Version2_PF520)
                        didInitializeFrom |= InitializeFrom.Connection;
                }

                // The outcome of the application program name check becomes the method's result.
                ResultInfo result2 = this.m_appProgName.AppProgNameSupported();
                // bypass save for bootmode devices
                if (m_supportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootMode))
                    didInitializeFrom = 0;
                return result2;
            }
            finally
            {
                // Built from family, extra and config text joined by single spaces and skipping
                // empty parts; for example "Drive A", "X" and "400V" give "Drive A X 400V", while
                // an empty extra text gives "Drive A 400V".
                DeviceDescription = FamilyText.Trim();
                if (!string.IsNullOrEmpty(ExtraFamilyText))
                {
                    DeviceDescription += " " + ExtraFamilyText.Trim();
                }
                if (!string.IsNullOrEmpty(ConfigText))
                {
                    DeviceDescription += " " + ConfigText.Trim();
                }

                progressTask.UpdateCompletion(1, string.Empty);

                // The parent task, when present, gets a line naming the port and the description
                // just built.
                if (progressTask.Parent != null)
                {
                    progressTask.Parent.UpdateCompletion(string.Format(Resources.CreatePortX, Port, DeviceDescription));
                }
            }
        }

        /// <summary>
        /// Applies saved support bits first, then does an opening read when a connection is
        /// allowed, without checking its result here. The connection counts as a source when there
        /// is no saved data or the saved version is older than the translator's DataSourceVersion.
        /// </summary>
        private void InitSupportBits(InitInformation initInfo)
        {
            if (initInfo.FromSaved)
            {
                m_supportBits.SetInitValue(initInfo.ToLoad.SupportBits);
                initInfo.DidInitializeFrom |= InitializeFrom.SavedInitData;
            }
            if (initInfo.FromConnection)
            {
                m_supportBits.OpeningRead(MessagePriority.Low);
                if (!initInfo.FromSaved || initInfo.ToLoad.SavedVersion < this.Translator.DataSourceVersion)
                {
                    initInfo.DidInitializeFrom |= InitializeFrom.Connection;
                }
            }
        }

        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            // A blank V2 store for the caller to fill; Initialize only reads saved fields from
            // this type.
            return new DsiDeviceInfoDefinitionDataV2();
        }

        public MelvizaModuleDataStore SaveDefinitionData()
        {
            // Snapshots the current texts, series number and the last-read values of both support
            // words; this is the data Initialize reloads when SavedInitData is allowed.
            return new DsiDeviceInfoDefinitionDataV2()
            {
                FamilyText = this.FamilyText,
                ConfigText = this.ConfigText,
                SeriesNumber = this.SeriesNumber,
                SupportBits = this.SupportBits.LastRead.Value_Data,
                ExtendedSupportBits = this.ExtendedSupportBits.LastRead.Value_Data
            };
        }

        private void RefreshPortNumber()
        {
            // The explicit byte cast keeps only the low 8 bits, so a port value of 300 would
            // become 44.
            Port = (byte)((DsiNode)Node).GetPort(Owner);
        }

        public bool CanCompare { get { return true; } }

        /// <summary>
        /// Creates one table with Category, Source and Default columns. Defaults are shown as not
        /// applicable for revision and config text, and as empty for user text.
        /// </summary>
        public DataSet CompareToDefaults()
        {
            DataSet ds = new DataSet(Resources.Device);
            ModuleDataTable table = new ModuleDataTable(Resources.DeviceInfo, CompareTableType.FullCompare);

            DataColumn categoryColumn = new DataColumn(Resources.Category, typeof(string));
            DataColumn sourceDataColumn = new DataColumn(Resources.Source, typeof(string));
            DataColumn defaultDataColumn = new DataColumn(Resources.Default, typeof(string));

            table.Columns.Add(categoryColumn);
            table.Columns.Add(sourceDataColumn);
            table.Columns.Add(defaultDataColumn);

            DataRow displayRevisionRow = table.NewRow();
            displayRevisionRow[Resources.Category] = Resources.Revision;
            // Minor version is padded to three digits, so version 2.5 is shown as "2.005".
            string revision =
                Owner.ModuleID.Version.Major + "." + Owner.ModuleID.Version.Minor.ToString("000");
            displayRevisionRow[Resources.Source] = revision;
            displayRevisionRow[Resources.Default] = Resources.NotApplicable;
            table.Rows.Add(displayRevisionRow);

            DataRow configTextRow = table.NewRow();
            configTextRow[Resources.Category] = Resources.ConfigText;
            configTextRow[Resources.Source] = ConfigText;
            configTextRow[Resources.Default] = Resources.NotApplicable;
            table.Rows.Add(configTextRow);

            IDsiDpiExtensions thisUniqueInfo;
            Owner.Data_TryGetValue(out thisUniqueInfo);
            // The user text row appears only when the owner has the DPI extensions data and
            // reports it as supported.
            if (!object.ReferenceEquals(thisUniqueInfo, null) && thisUniqueInfo.Supported)
            {
                DataRow userTextRow = table.NewRow();
                userTextRow[Resources.Category] = Resources.UserText;
                userTextRow[Resources.Source] = thisUniqueInfo.UserText.LastRead.Value_String;
                userTextRow[Resources.Default] = string.Empty;
                table.Rows.Add(userTextRow);
            }

            ds.Tables.Add(table);

            return ds;
        }

        /// <summary>
        /// With a target, both sides fill the Source and Target columns; without one, the Target
        /// column shows not applicable. A target lacking device info data returns the DataSet
        /// before the table is added, so it has no tables.
        /// </summary>
        public DataSet Compare(Module target)
        {
            DataSet ds = new DataSet(Resources.Device);

            bool isTargetDevice = !object.ReferenceEquals(target, null);
            ModuleDataTable table = new ModuleDataTable(Resources.DeviceInfo, CompareTableType.FullCompare);
            table.Columns.Add(Resources.Category);
            table.Columns.Add(Resources.Source);
            table.Columns.Add(Resources.Target);

            if (isTargetDevice)
            {
                IDsiDeviceInfo targetDevInfo;
                if (!target.Data_TryGetValue(out targetDevInfo))
                    return ds;

                table.Rows.Add
                (
                    new object[]
						{
							Resources.Revision,
							this.Owner.ModuleID.Version.Major.ToString() + "." + this.Owner.ModuleID.Version.Minor.ToString("000"),
							targetDevInfo.Owner.ModuleID.Version.Major.ToString() + "." + targetDevInfo.Owner.ModuleID.Version.Minor.ToString("000")
						}
                );

                table.Rows.Add
                (
                    new object[]
						{
							Resources.ConfigText,
							this.ConfigText,
							targetDevInfo.ConfigText
						}
                );

                IDsiDpiExtensions thisUniqueInfo, targetUniqueInfo;
                this.Owner.Data_TryGetValue(out thisUniqueInfo);
                target.Data_TryGetValue(out targetUniqueInfo);
                // A user text row is added when either side supports it, with not applicable
                // standing in for the side that does not.
                if (!object.ReferenceEquals(thisUniqueInfo, null) && thisUniqueInfo.Supported)
                {
                    string targetUserText = !object.ReferenceEquals(targetUniqueInfo, null) && targetUniqueInfo.Supported ?
                        targetUniqueInfo.UserText.LastRead.Value_String :
                        Resources.NotApplicable;
                    table.Rows.Add
                    (
                        new object[]
						{
							Resources.UserText,
							thisUniqueInfo.UserText.LastRead.Value_String,
							targetUserText
						}
                    );
                }
                else if (!object.ReferenceEquals(targetUniqueInfo, null) && targetUniqueInfo.Supported)
                {
                    table.Rows.Add
                   (
                       new object[]
						{
							Resources.UserText,
							Resources.NotApplicable,
                            targetUniqueInfo.UserText.LastRead.Value_String
						}
                   );
                }
            }
            else
            {
                // With no target module, each row compares this device against not applicable.
                table.Rows.Add
                (
                    new object[]
						{
							Resources.Revision,
							this.Owner.ModuleID.Version.Major.ToString() + "." + this.Owner.ModuleID.Version.Minor.ToString("000"),
							Resources.NotApplicable
						}
                );

                table.Rows.Add
                (
                    new object[]
						{
							Resources.ConfigText,
							this.ConfigText,
							Resources.NotApplicable
						}
                );

                IDsiDpiExtensions thisUniqueInfo;
                this.Owner.Data_TryGetValue(out thisUniqueInfo);
                if (!object.ReferenceEquals(thisUniqueInfo, null) && thisUniqueInfo.Supported)
                {
                    table.Rows.Add
                    (
                        new object[]
						{
							Resources.UserText,
							thisUniqueInfo.UserText.LastRead.Value_String,
							Resources.NotApplicable
						}
                    );
                }
            }

            ds.Tables.Add(table);

            return ds;
        }

        public void ResetInternalValues(DateTime utcTimeStamp)
        { }

        /// <summary>
        /// The early return skips partly initialized modules. Each stored value is invalidated only
        /// if its last read is older than the change, for example a read at 10:00 and a change at
        /// 10:05 invalidates it, while a read at 10:06 keeps it. The node is then marked dirty.
        /// </summary>
        public void ConfigValueChanged(DateTime utcTimeStamp)
        {
            // Module reinitialize after auto-config is problematic for I/O device
            if (this.InitResult.InitAmount != InitializedAmount.All)
                return;

            // Invalidate NVSCRC and AdcConfigSig if config value has changed
            // because support config will changed after config auto sync

            if (m_nvsCRC.LastRead.UtcTimeStamp < utcTimeStamp)
            {
                m_nvsCRC.SetInvalidChecksum();
            }

            if (m_adcConfigSig.LastRead.UtcTimeStamp < utcTimeStamp)
            {
                m_adcConfigSig.SetInvalidSignature();
            }

            base.Node.IsDirty = true;
        }

        /// <summary>
        /// Explicit interface members forward to the base class methods of the same name, so these
        /// base operations are reachable through IConfigModuleData.
        /// </summary>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions a)
        {
            base.PushConfigDataToBaseCache(a);
        }

        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions a)
        {
            base.ResetConfigDataFromBaseCache(a);
        }

        /// <summary>
        /// Carries the allowed sources, saved data and progress into InitSupportBits; that method
        /// writes its result to DidInitializeFrom here.
        /// </summary>
        private class InitInformation
        {
            public bool FromSaved { get; set; }
            public bool FromConnection { get; set; }
            public DsiDeviceInfoDefinitionDataV2 ToLoad { get; set; }
            public InitializeFrom DidInitializeFrom { get; set; }
            public ProgressTask ProgressTask { get; set; }
        }
    }
}
