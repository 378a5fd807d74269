/*
 * Manages the display language of a drive's DSI module data: which language is shown, and how each
 * language's text package moves between the device, the language modules and per-language files
 * named L_<n>.dlf. InitializeDsi reads the drive's language, opens the file packages for that
 * language and for the chosen GUI language, and keeps both open. ModulesInitialized copies
 * language data that parts got from the device into those packages, then loads the GUI language
 * into every DsiLangModuleData. AllModulesInitialized writes the drive package back to its file
 * and drops both packages, so they exist only between these calls. SaveV2 and SaveV1 convert
 * packages between the serialized V1 dictionary and the V2 store.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.V1Files;
using BRIROTO.StdDrive.DSI.Properties;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
    internal partial class DsiDisplayLanguage : DsiModuleData, IDsiDisplayLanguage, IModuleDataCustomDefV1, ICustomDefModuleData
    {
        internal const string IDsiDisplayLanguageGuid = "6114e665-3bdc-4c0c-b0dc-d6cb5115b81f";
        private static readonly ILog logger = LogManager.GetLogger(typeof(DsiDisplayLanguage));
        /// <summary>
        /// Language now shown; it changes only when a load through the CurrentLanguage setter
        /// succeeds.
        /// </summary>
        private StdDrvLanguage m_stdDrvLanguage = StdDrvLanguage.None;
        /// <summary>
        /// Drive's language as last read from the device; set back to None once
        /// AllModulesInitialized has saved the drive package.
        /// </summary>
        private StdDrvLanguage m_driveLang = StdDrvLanguage.None;
        private StdDrvLanguage m_guiLang = StdDrvLanguage.None;
        /// <summary>
        /// File package for the drive language, open from InitializeDsi until AllModulesInitialized
        /// saves and drops it; TryGetInitDriveLang and GetDriveLangData read part data from it
        /// meanwhile.
        /// </summary>
        private MelvizaModuleDataStoreSection m_driveLangPackage;
        private MelvizaModuleDataStoreSection m_guiLangPackage;

        /// <summary>
        /// Two-way tables between the enum values that carry a NeutralCultureAttribute and that
        /// attribute's LCID, built once for all instances.
        /// </summary>
        private static readonly Dictionary<StdDrvLanguage, int> m_lcidForStdDrv;
        private static readonly Dictionary<int, StdDrvLanguage> m_StdDrvForLcid;

        /// <summary>
        /// Static Class Constructor.
        /// </summary>
        static DsiDisplayLanguage()
        {
            m_lcidForStdDrv = new Dictionary<StdDrvLanguage, int>();
            m_StdDrvForLcid = new Dictionary<int, StdDrvLanguage>();
            // Each attributed value and each LCID must be unique: Dictionary.Add throws on a
            // duplicate key, and a throw in a static constructor leaves the type unusable.
            foreach (var fieldInfo in typeof(StdDrvLanguage).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attr = Attribute.GetCustomAttribute(fieldInfo, typeof(NeutralCultureAttribute)) as NeutralCultureAttribute;
                if (attr != null)
                {
                    var stdDrv = (StdDrvLanguage)fieldInfo.GetValue(null);
                    m_lcidForStdDrv.Add(stdDrv, attr.LCID);
                    m_StdDrvForLcid.Add(attr.LCID, stdDrv);
                }
            }
        }

        public DsiDisplayLanguage()
            : base(new Guid(IDsiDisplayLanguageGuid))
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Not Used.")]
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // The drive language is set first because GetBestLanguage below treats it as available
            // even when no file for it exists yet.
            m_driveLang = DeviceInfo.Language.LastRead.Value_Data;
            m_driveLangPackage = GetLanguageData(m_driveLang, false);

            m_stdDrvLanguage = GetBestLanguage(StdDrvLanguage.None, m_driveLang);

            m_guiLang = m_stdDrvLanguage;
            // Both packages may be null when no file exists; later steps check for that.
            m_guiLangPackage = GetLanguageData(m_guiLang, true);

            didInitializeFrom = InitializeFrom.Verified;
            return ResultInfo.GetSuccessResult();
        }

        protected override CacheableObject CloneWithoutData()
        {
            return new DsiDisplayLanguage();
        }

        public StdDrvLanguage CurrentLanguage
        {
            [DebuggerStepThrough]
            get { return m_stdDrvLanguage; }
            [DebuggerStepThrough]
            set
            {
                // LoadLanguage returns the InitResult built by the private overload, so the cast
                // holds; the current language is kept unless the load succeeds.
                DisplayLangInit = (InitResult)LoadLanguage(value);
                if (DisplayLangInit.IsSuccess)
                    m_stdDrvLanguage = value;
            }
        }

        public InitResult DisplayLangInit { get; private set; }

        public ReadOnlyCollection<StdDrvLanguage> AvailableLanguages
        {
            // Recomputed on every read from the file listing, in the order the listing gives;
            // GetBestLanguage falls back to its first entry.
            get
            {
                var languages = new List<StdDrvLanguage>();
                foreach (var file in CustomDefinitionData.GetFiles())
                {
                    StdDrvLanguage language;
                    if (TryParseFileName(file, out language))
                        languages.Add(language);
                }
                return new ReadOnlyCollection<StdDrvLanguage>(languages);
            }
        }

        public bool TryGetLcid(StdDrvLanguage language, out int lcid)
        {
            return m_lcidForStdDrv.TryGetValue(language, out lcid);
        }

        public bool TryGetLanguage(int lcid, out StdDrvLanguage language)
        {
            // The lookup table holds only the attribute LCIDs, so a specific culture's LCID is
            // first passed through CultureHelper.GetNeutralLcid.
            lcid = CultureHelper.GetNeutralLcid(lcid);
            return m_StdDrvForLcid.TryGetValue(lcid, out language);
        }

        public static bool TryGetLanguageForLcid(int lcid, out StdDrvLanguage language)
        {
            lcid = CultureHelper.GetNeutralLcid(lcid);
            return m_StdDrvForLcid.TryGetValue(lcid, out language);
        }

        public ResultInfo LoadLanguage(StdDrvLanguage language)
        {
            List<DsiLangModuleData> toLoad;
            Owner.Data_GetAllOfInterface(out toLoad);

            // Only parts that finished a verified initialization are reloaded; the others keep
            // whatever they had.
            toLoad = toLoad.Where(data => data.InitResult.InitAmount == InitializedAmount.Verified).ToList();
            var langData = CustomDefinitionData.OpenFile(GetFileName(language));
            return LoadLanguage(language, toLoad, langData);
        }

        private InitResult LoadLanguage(StdDrvLanguage language, IList<DsiLangModuleData> toLoad, MelvizaModuleDataStoreSection package)
        {
            // A missing file, a header-less package or one with no module entries all give the
            // same no-data error, naming the language and the device.
            if (package.IsNull() || package.Header.IsNull() || package.ModuleData.Count == 0)
            {
                var errorText = new ResultInfoErrorText(
                    Resources.NoLangData_Header,
                    String.Format(Resources.NoLangData_Message, language, DeviceInfo.DeviceDescription),
                    null,
                    new[]
                                {
                                    String.Format(Resources.NoLangData_Solution1, language, DeviceInfo.DeviceDescription),
                                });
                return new InitResult(errorText);
            }

            MelvizaModuleDataStore moduleStore;
            try
            {
                var failedToLoad = new List<string>();
                var allLoaded = true;
                // With an empty toLoad list the loop does nothing, allLoaded stays true, and the
                // result is success.
                foreach (var part in toLoad)
                {
                    package.ModuleData.TryGetValue(part.DataGuid, out moduleStore);
                    var res = part.LoadLang(moduleStore, language);
                    // Success overall needs every part to report Verified; a part that succeeds
                    // with less still makes the whole result an error, but is not named in the
                    // warning below.
                    allLoaded &= res.InitAmount == InitializedAmount.Verified;
                    if (!res.IsSuccess)
                        failedToLoad.Add(part.GetType().Name);
                }

                if (allLoaded)
                    return new InitResult(Math2.Version0, InitializeFrom.File);

                if (failedToLoad.Count > 0 && logger.IsWarnEnabled)
                {
                    var sb = new StringBuilder("Failed to load some language information. - Failures:");
                    foreach (var str in failedToLoad)
                        sb.Append(Environment.NewLine + "\t" + str);
                    logger.Warn(sb.ToString());
                }
                var errorText = new ResultInfoErrorText(
                    Resources.NoLangData_Header,
                    String.Format(Resources.MissingLangData_Message, language, DeviceInfo.DeviceDescription),
                    new[]
                        {
                            String.Format(Resources.MissingLangData_Cause1, language, DeviceInfo.DeviceDescription),
                        },
                    new[]
                        {
                            String.Format(Resources.NoLangData_Solution1, language, DeviceInfo.DeviceDescription),
                        });
                return new InitResult(errorText);
            }
            catch (Exception ex)
            {
                logger.Error("Exception", ex);
                // Any exception from a part is logged and returned as a failed result instead of
                // being thrown to the caller.
                return new InitResult(new ExceptionResult(ex), Math2.Version0, InitializeFrom.None);
            }
        }

        internal bool TryGetInitDriveLang(DsiLangModuleData part, out MelvizaModuleDataStore langData)
        {
            langData = null;
            // Locks the instance, as AllModulesInitialized does while it saves and clears this
            // package; after that clearing, this returns false.
            lock (this)
            {
                if (m_driveLangPackage.IsNull()) return false;
                return m_driveLangPackage.ModuleData.TryGetValue(part.DataGuid, out langData);
            }
        }

        private MelvizaModuleDataStoreSection GetLanguageData(StdDrvLanguage language, bool readOnly)
        {
            var file = GetFileName(language);
            return CustomDefinitionData.OpenFile(file);
        }

        protected override void AllModulesInitialized()
        {
            base.AllModulesInitialized();

            lock (this)
            {
                // Save Drive language
                if (Owner.DataInitResult.IsSuccess && m_driveLangPackage.IsNotNull())
                {
                    // The header records the language so the saved file describes itself.
                    m_driveLangPackage.Header = new DsiDisplayLanguageCustomHeader { Language = m_driveLang };
                    CustomDefinitionData.SaveFile(GetFileName(m_driveLang), m_driveLangPackage, true);
                    m_driveLangPackage = null;
                    m_driveLang = StdDrvLanguage.None;
                }
                // Clear GUI language
                if (m_guiLangPackage.IsNotNull())
                {
                    m_guiLangPackage = null;
                    m_guiLang = StdDrvLanguage.None;
                }
            }
        }

        /// <summary>
        /// Reads the language back from a file name made by GetFileName ("L_9.dlf" gives 9); a
        /// leading folder is ignored.
        /// </summary>
        private static bool TryParseFileName(string file, out StdDrvLanguage language)
        {
            language = StdDrvLanguage.None;
            string name = file.Substring(file.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            byte value;
            // Length over 6 needs at least one character between "L_" and ".dlf";
            // NumberStyles.None rejects signs and spaces, and byte parsing rejects values over
            // 255, so "L_300.dlf" fails. The prefix match is case-sensitive but the extension is
            // not: "L_9.DLF" parses, "l_9.dlf" does not.
            if (name.Length > 6 && name.StartsWith("L_", StringComparison.Ordinal)
                && name.EndsWith(".dlf", StringComparison.OrdinalIgnoreCase)
                && byte.TryParse(name.Substring(2, name.Length - 6), NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                language = (StdDrvLanguage)value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The drive language and a part's data stored in it, if any.
        /// </summary>
        internal void GetDriveLangData(DsiLangModuleData part, out MelvizaModuleDataStore langObject, out StdDrvLanguage language)
        {
            // Returns the drive language even when no package is open, in which case langObject
            // stays null.
            language = m_driveLang;
            langObject = null;
            if (m_driveLangPackage.IsNotNull())
            {
                m_driveLangPackage.ModuleData.TryGetValue(part.DataGuid, out langObject);
            }
        }

        private static string GetFileName(StdDrvLanguage language)
        {
            // Must stay the exact inverse of TryParseFileName, or saved files stop appearing in
            // AvailableLanguages.
            return "L_" + ((byte)language).ToString(CultureInfo.InvariantCulture) + ".dlf";
        }

        public Stream GetLanguageDataStream(StdDrvLanguage language)
        {
            return CustomDefinitionData.GetCustomDataAsStream(GetFileName(language));
        }

        protected override void ModulesInitialized(IList<ModuleData> moduleData)
        {
            base.ModulesInitialized(moduleData);

            // Only DsiLangModuleData entries take part; other module data is skipped.
            var langModules = new List<DsiLangModuleData>();
            foreach (var data in moduleData)
            {
                var langModule = data as DsiLangModuleData;
                if (langModule.IsNotNull())
                    langModules.Add(langModule);
            }

            // Save drive language
            if (m_driveLangPackage.IsNotNull())
            {
                foreach (var part in langModules)
                {
                    // Skips parts whose own data or display-language data initialized to version
                    // 0, and parts whose language data did not come from the device (DeviceFile
                    // flag clear), so only device-read text is written into the packages.
                    if (part.InitResult.InitializedTo == Math2.Version0)
                        continue;
                    if (part.DisplayLangInit.InitializedTo == Math2.Version0)
                        continue;

                    if (!EnumHelper.IsBitSetUInt32(part.DisplayLangInit.DidInitializeFrom, InitializeFrom.DeviceFile))
                        continue;

                    MelvizaModuleDataStore saveData;
                    StdDrvLanguage lang;
                    part.SaveLang(out saveData, out lang);

                    // A part's language can match the drive language, the GUI language, both or
                    // neither; data in another language is not kept.
                    if (lang == m_driveLang)
                    {
                        // Identity and version are stamped only in this branch; when the GUI
                        // language differs from the drive language, the object stored in the GUI
                        // package below goes in as SaveLang returned it.
                        saveData.DataGuid = part.DataGuid;
                        saveData.ModuleID = new UnknownId(Owner.ModuleID.AllIdParts);
                        saveData.SavedVersion = part.DisplayLangInit.InitializedTo;
                        m_driveLangPackage.ModuleData[part.DataGuid] = saveData;
                    }

                    if (lang == m_guiLang)
                        m_guiLangPackage.ModuleData[part.DataGuid] = saveData;
                }
            }

            // Runs whether or not the drive package exists; with no GUI package, this yields the
            // no-data error.
            DisplayLangInit = LoadLanguage(m_guiLang, langModules, m_guiLangPackage);
            if (m_guiLang == StdDrvLanguage.None)
                logger.Warn("No Language data for: " + Owner.ModuleID);
        }

        /// <summary>
        /// Public form: with no drive language to consider, only existing files count as available.
        /// </summary>
        public StdDrvLanguage GetBestLanguage(StdDrvLanguage desiredLanguage)
        {
            return GetBestLanguage(desiredLanguage, StdDrvLanguage.None);
        }

        /// <summary>
        /// Order of choice: the desired language, then the thread's UI culture language, then
        /// English, each only if a file exists or it equals the drive language; then the first
        /// listed file; else the drive language, which may be None. Example: desired None, UI
        /// culture has no file, no English file, files listed [L_5, L_7] → language 5.
        /// </summary>
        private StdDrvLanguage GetBestLanguage(StdDrvLanguage desiredLanguage, StdDrvLanguage driveLanguage)
        {
            var availableLanguages = AvailableLanguages;

            if (desiredLanguage != StdDrvLanguage.None)
            {
                if (availableLanguages.Contains(desiredLanguage) || desiredLanguage == driveLanguage)
                    return desiredLanguage;
            }

            StdDrvLanguage windowsLanguage;
            if (TryGetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.LCID, out windowsLanguage))
            {
                if (availableLanguages.Contains(windowsLanguage) || driveLanguage == windowsLanguage)
                    return windowsLanguage;
            }

            if (availableLanguages.Contains(StdDrvLanguage.English) || driveLanguage == StdDrvLanguage.English)
                return StdDrvLanguage.English;

            if (availableLanguages.Count > 0)
                return availableLanguages[0];

            return driveLanguage;
        }

        public MelvizaModuleDataStoreSection SaveV2(object v1Data, Version v1Version, string v1File)
        {
            StdDrvLanguage stdDrvLang;
            var v2 = new MelvizaModuleDataStoreSection();

            // determine the language
            if (!TryParseFileName(v1File, out stdDrvLang))
                throw new Exception("Unable to parse language file name");

            // deserialize the data
            var dataSave = (DsiLangSaveData)v1Data;

            DsiDataLanguageData dataLangData;
            // Each of the three entries is optional; a missing key leaves its variable null and
            // that module is skipped.
            dataSave.LanguageData.TryGetValue(new Guid("e7e0131f-e8b3-45c8-aba4-2882ab5f5650"), out dataLangData);
            DsiDataLanguageData paramsLangData;
            dataSave.LanguageData.TryGetValue(new Guid("6f5b71d4-2707-4bb0-b8f4-e34180d2217f"), out paramsLangData);
            DsiDataLanguageData filesLangData;
            dataSave.LanguageData.TryGetValue(new Guid("46bcb807-5b00-4f0d-9a8c-aec8bebe0bc7"), out filesLangData);

            // migrate DsiParameters
            DsiParametersLanguageData paramsLang = null;
            // The entry under the first key is migrated as IDsiParameters data and the entry under
            // the second as IDsiDiagnostics data; both are deserialized as
            // DsiParametersLanguageData.
            if (dataLangData.IsNotNull())
            {
                using (var paramsStream = new MemoryStream(dataLangData.LanguageData))
                {
                    paramsLang = (DsiParametersLanguageData)DefaultFormatter.Deserialize(paramsStream);
                }
                var paramsLoad = new DsiParametersLanguageDataV2();
                // V2 entries are keyed and stamped with the interface GUID, with the saved version
                // taken from the V1 entry.
                paramsLoad.DataGuid = typeof (IDsiParameters).GUID;
                paramsLoad.ModuleID = new UnknownId(Owner.ModuleID.AllIdParts);
                paramsLoad.SavedVersion = dataLangData.DataVersion;
                paramsLoad.LoadData(paramsLang, dataLangData.DataVersion);
                v2.ModuleData.Add(typeof (IDsiParameters).GUID, paramsLoad);
            }

            // migrate DsiDiagnostics
            DsiParametersLanguageData diagLang = null;
            if (paramsLangData.IsNotNull())
            {
                using (var diagStream = new MemoryStream(paramsLangData.LanguageData))
                {
                    diagLang = (DsiParametersLanguageData)DefaultFormatter.Deserialize(diagStream);
                }
                var diagLoad = new DsiParametersLanguageDataV2();
                diagLoad.DataGuid = typeof (IDsiDiagnostics).GUID;
                diagLoad.ModuleID = new UnknownId(Owner.ModuleID.AllIdParts);
                diagLoad.SavedVersion = paramsLangData.DataVersion;
                diagLoad.LoadData(diagLang, paramsLangData.DataVersion);
                v2.ModuleData.Add(typeof (IDsiDiagnostics).GUID, diagLoad);
            }

            // migrate DsiFileGroups
            DsiFileGroupsLanguageData filesLang = null;
            if (filesLangData.IsNotNull())
            {
                using (var filesStream = new MemoryStream(filesLangData.LanguageData))
                {
                    filesLang = (DsiFileGroupsLanguageData)DefaultFormatter.Deserialize(filesStream);
                }
                var filesLoad = new DsiFileGroupsLanguageDataV2();
                filesLoad.DataGuid = typeof (IDsiFileGroups).GUID;
                filesLoad.ModuleID = new UnknownId(Owner.ModuleID.AllIdParts);
                filesLoad.SavedVersion = filesLangData.DataVersion;
                filesLoad.LoadData(filesLang, filesLangData.DataVersion);
                v2.ModuleData.Add(typeof(IDsiFileGroups).GUID, filesLoad);
            }

            // Store the header
            v2.Header = new DsiDisplayLanguageCustomHeader { Language = stdDrvLang };
            return v2;
        }

        public void SaveV1(MelvizaModuleDataStoreSection v2Load, out object v1Data, out Version v1Version)
        {
            // Builds the V1 dictionary from a V2 package, one entry per module found in v2Load,
            // keyed by that module's DataGuid; modules absent from v2Load produce no entry.
            v1Version = Version1;
            var dataSave = new DsiLangSaveData();
            dataSave.LanguageData = new Dictionary<Guid, DsiDataLanguageData>();

            ModuleData modData;
            // Module data is fetched without initializing it, as only its DataGuid is needed as a
            // key.
            modData = (ModuleData)Owner.Data_GetValue_NoInitialize<IDsiParameters>();
            SaveParamDataV1(v2Load, dataSave.LanguageData, modData);
            modData = (ModuleData) Owner.Data_GetValue_NoInitialize<IDsiDiagnostics>();
            SaveParamDataV1(v2Load, dataSave.LanguageData, modData);
            modData = (ModuleData) Owner.Data_GetValue_NoInitialize<IDsiFileGroups>();
            SaveFileGroupDataV1(v2Load, dataSave.LanguageData, modData);

            v1Data = dataSave;
        }

        private void SaveFileGroupDataV1(MelvizaModuleDataStoreSection v2Load, Dictionary<Guid, DsiDataLanguageData> v1Dict, ModuleData modData)
        {
            object paramsData;
            Version paramVersion;
            DsiDataLanguageData dataLangData;
            MelvizaModuleDataStore storage;
            if (v2Load.ModuleData.TryGetValue(modData.DataGuid, out storage))
            {
                // The cast throws if the stored object is not DsiFileGroupsLanguageDataV2.
                var data = (DsiFileGroupsLanguageDataV2)storage;
                data.SaveData(out paramsData, out paramVersion);
                dataLangData = new DsiDataLanguageData { DataVersion = paramVersion };
                using (var ms = new MemoryStream())
                {
                    DefaultFormatter.Serialize(ms, paramsData);
                    dataLangData.LanguageData = ms.ToArray();
                }
                v1Dict[modData.DataGuid] = dataLangData;
            }
        }

        /// <summary>
        /// Shared by parameters and diagnostics, as both are stored as DsiParametersLanguageDataV2;
        /// the module's V2 data is turned into its V1 object and version, serialized with
        /// DefaultFormatter, and stored as bytes.
        /// </summary>
        private static void SaveParamDataV1(MelvizaModuleDataStoreSection v2Load, Dictionary<Guid, DsiDataLanguageData> v1Dict, ModuleData modData)
        {
            object paramsData;
            Version paramVersion;
            DsiDataLanguageData dataLangData;
            MelvizaModuleDataStore storage;
            if (v2Load.ModuleData.TryGetValue(modData.DataGuid, out storage))
            {
                var data = (DsiParametersLanguageDataV2) storage;
                data.SaveData(out paramsData, out paramVersion);
                dataLangData = new DsiDataLanguageData {DataVersion = paramVersion};
                using (var ms = new MemoryStream())
                {
                    DefaultFormatter.Serialize(ms, paramsData);
                    dataLangData.LanguageData = ms.ToArray();
                }
                // The indexer replaces an existing entry instead of throwing on a repeated key.
                v1Dict[modData.DataGuid] = dataLangData;
            }
        }

        public MelvizaModuleDataStore GetStoreForModule(IModuleData moduleData)
        {
            var langMod = moduleData as DsiLangModuleData;
            // Modules that are not language modules get no store, signalled by null.
            if (langMod.IsNull()) return null;

            var obj = langMod.GetNewLanguageObj();
            return obj;
        }

        MelvizaModuleDataStore ICustomDefModuleData.GetNewCustomObj()
        {
            // Empty header for the loader to fill when a language file is read.
            return new DsiDisplayLanguageCustomHeader();
        }

        MelvizaModuleDataStore ICustomDefModuleData.SaveCustomData()
        {
            // Stamps the current language into the header written with custom data.
            return new DsiDisplayLanguageCustomHeader { Language = CurrentLanguage };
        }

        List<string> ICustomDefModuleData.GetAllCustomFiles()
        {
            var languages = new List<string>();
            foreach (var file in CustomDefinitionData.GetFiles())
            {
                StdDrvLanguage language;
                if (TryParseFileName(file, out language))
                    languages.Add(file);
            }
            return languages;
        }
    }
}
