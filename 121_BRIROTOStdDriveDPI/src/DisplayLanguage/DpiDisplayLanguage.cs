/*
 * Stores the drive's display-language data in one file per language, maps languages to culture
 * LCIDs, and pushes a chosen language's data into every initialized language module. During
 * initialization it reads the language the drive reports and opens that language's file. It then
 * picks a GUI language with GetBestLanguage and opens that file too. When modules finish
 * initializing, ModulesInitialized copies the data that was read online into the open packages and
 * loads the GUI language into the modules. AllModulesInitialized then writes the drive package
 * back to its file and releases both packages, so the drive package is only available between
 * those two steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.DataModel.StdDrv;
using BRIROTO.DataModel.GUI;
using System.Xml;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.Properties;
using TELVEVIO.Respond;
using BRIROTO.StdDrive.Languages;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;
using BRIROTO.DeviceLogix.StdDrv;
using zip = Microsoft.Deployment.Compression.Zip;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseComm.Data;
using System.Globalization;
using log4net;

namespace BRIROTO.StdDrive.DPI.DisplayLanguage
{
    /// <summary>
    /// Mainly contains the infastructure to support displaying languages on the drive.
    /// Reads or creates .lang files to support this.
    /// </summary>
    internal partial class DpiDisplayLanguage : DpiModuleData, IDpiDisplayLanguage, ICustomDefModuleData
    {
        internal const string IDpiDisplayLanguageGuid = "30BC1392-0958-44b5-AEC9-CBC0EF416471";

        private static ILog logger = LogManager.GetLogger(typeof(DpiDisplayLanguage));
        /// <summary>
        /// Filled once by the static constructor and never changed afterwards; the companion map
        /// below holds the same pairs in reverse.
        /// </summary>
        static Dictionary<StdDrvLanguage, int> m_lcidForStdDrv = new Dictionary<StdDrvLanguage, int>();
        static Dictionary<int, StdDrvLanguage> m_StdDrvForLcid = new Dictionary<int, StdDrvLanguage>();
        /// <summary>
        /// Scans the public static fields of StdDrvLanguage and registers each member that carries
        /// a NeutralCultureAttribute in both maps. Dictionary.Add throws on a duplicate key, so
        /// every attributed member needs its own value and its own LCID, or type initialization
        /// fails.
        /// </summary>
        static DpiDisplayLanguage()
        {
            NeutralCultureAttribute ncAttribute;
            StdDrvLanguage language;
            foreach (var field in typeof(StdDrvLanguage).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
            {
                ncAttribute = Attribute.GetCustomAttribute(field, typeof(NeutralCultureAttribute)) as NeutralCultureAttribute;
                if (ncAttribute != null)
                {
                    language = (StdDrvLanguage)field.GetValue(null);  
                    m_lcidForStdDrv.Add(language, ncAttribute.LCID);
                    m_StdDrvForLcid.Add(ncAttribute.LCID, language);
                }
            }
        }
        /// <summary>
        /// 255 serves as the unset value, and GetBestLanguage and ModulesInitialized compare
        /// against it.
        /// </summary>
        StdDrvLanguage m_stdDrvLanguage = (StdDrvLanguage)255;
        /// <summary>
        /// Constructor
        /// </summary>
        public DpiDisplayLanguage() : base(new Guid(IDpiDisplayLanguageGuid)) { }

        /// <summary>
        /// Language reported by the drive and its open file package; both are reset after
        /// AllModulesInitialized saves the package.
        /// </summary>
        StdDrvLanguage m_driveLang = (StdDrvLanguage)255;
        BRIROTO.DataModel.Storage.MelvizaModuleDataStoreSection m_driveLangPackage = null;

        /// <summary>
        /// GUI language chosen by GetBestLanguage and its package; both are dropped in
        /// AllModulesInitialized without being saved.
        /// </summary>
        StdDrvLanguage m_guiLang = (StdDrvLanguage)255;
        BRIROTO.DataModel.Storage.MelvizaModuleDataStoreSection m_guiLangPackage = null;

        /// <summary>
        /// Order matters: the drive language has to be read before GetBestLanguage runs, because
        /// that method may fall back to it even when no file for it exists yet.
        /// </summary>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, BasicObjects.ProgressTask progressTask, DataModel.InitializeFrom canInitializeFrom, out DataModel.InitializeFrom didInitializeFrom)
        {
            m_driveLang = DeviceLanguage.Language.LastRead.Value_Data;

            // The package may be null when no file exists; later steps check for that before using
            // it.
            m_driveLangPackage = GetLanguageData(m_driveLang, false);

            m_stdDrvLanguage = GetBestLanguage((StdDrvLanguage)255, m_driveLang);

            m_guiLang = m_stdDrvLanguage;
            m_guiLangPackage = GetLanguageData(m_guiLang, true);

            // Always reports success from Database, whether or not either language file could be
            // opened.
            didInitializeFrom = InitializeFrom.Database;
            return ResultInfo.GetSuccessResult();
        }

        protected override DataModel.CacheableObject CloneWithoutData()
        {
            return new DpiDisplayLanguage();
        }

        /// <summary>
        /// The current display Language on the drive.  Will change the drive language.
        /// </summary>
        public StdDrvLanguage CurrentLanguage
        {
            get
            {
                return m_stdDrvLanguage;
            }
            set
            {
                // A failed load leaves the current language unchanged, and the setter gives the
                // caller no sign of the failure.
                if (LoadLanguage(value).IsSuccess)
                    m_stdDrvLanguage = value;
            }
        }

        /// <summary>
        /// Rebuilt from the custom-definition files on every get; files whose names do not follow
        /// the GetFileName pattern are skipped.
        /// </summary>
        public ReadOnlyCollection<StdDrvLanguage> AvailableLanguages
        {
            get
            {
                StdDrvLanguage language;
                List<StdDrvLanguage> avail = new List<StdDrvLanguage>();
                foreach (string file in CustomDefinitionData.GetFiles())
                {
                    if (TryParseFileName(file, out language))
                        avail.Add(language);
                }
                return avail.AsReadOnly();
            }
        }

        /// <summary>
        /// Try to get the LCID for a language
        /// </summary>
        public bool TryGetLcid(StdDrvLanguage language, out int lcid)
        {
            // Returns false for any member without a NeutralCultureAttribute, including the 255
            // unset value.
            return m_lcidForStdDrv.TryGetValue(language, out lcid);
        }
        /// <summary>
        /// Try to get the LCID for a language
        /// </summary>
        public static bool TryGetLcidForLang(StdDrvLanguage language, out int lcid)
        {
            return m_lcidForStdDrv.TryGetValue(language, out lcid);
        }
        /// <summary>
        /// Get the drive language that matches the LCID.
        /// </summary>
        /// <remarks>This function only searches based on the culture - Neutral culture.</remarks>
        public bool TryGetLanguage(int lcid, out StdDrvLanguage language)
        {
            // The map only holds the LCIDs taken from NeutralCultureAttribute, so the incoming
            // LCID is converted with CultureHelper.GetNeutralLcid before the lookup.
            lcid = CultureHelper.GetNeutralLcid(lcid);
            return m_StdDrvForLcid.TryGetValue(lcid, out language);
        }
        /// <summary>
        /// Get the drive language that matches the LCID.
        /// </summary>
        /// <remarks>This function only searches based on the culture - Neutral culture.</remarks>
        public static bool TryGetLanguageForLcid(int lcid, out StdDrvLanguage language)
        {
            lcid = CultureHelper.GetNeutralLcid(lcid);
            return m_StdDrvForLcid.TryGetValue(lcid, out language);
        }

        /// <summary>
        /// Applies only to language modules that are already fully initialized, and reopens the
        /// language file on every call.
        /// </summary>
        public InitResult LoadLanguage(StdDrvLanguage language)
        {
            List<DpiLangModuleData> toLoad;
            Owner.Data_GetAllOfInterface<DpiLangModuleData>(out toLoad);
            toLoad = (from data in toLoad where data.InitResult.InitAmount == InitializedAmount.Initialized select data).ToList();

            BRIROTO.DataModel.Storage.MelvizaModuleDataStoreSection package = CustomDefinitionData.OpenFile(GetFileName(language));

            return LoadLanguage(language, toLoad, package);
        }
        private InitResult LoadLanguage(StdDrvLanguage language, IList<DpiLangModuleData> toLoad, BRIROTO.DataModel.Storage.MelvizaModuleDataStoreSection package)
        {
            // Returns an error with a suggested solution, without touching any module, when the
            // file is missing, has no header, or holds no module data.
            if (package.IsNull() || package.Header.IsNull() || package.ModuleData.Count == 0)
                return new InitResult(new ResultInfoErrorText(
                    Resources.NoLangData_Header,
                    string.Format(Resources.NoLangData_Message, language.ToString(), DeviceInfo.DeviceDescription),
                    null,
                    new string[] { string.Format(Resources.NoLangData_Solution1, language.ToString(), DeviceInfo.DeviceDescription) }));
            try
            {
                List<string> failed = new List<string>();
                bool allWorked = true;
                foreach (DpiLangModuleData data in toLoad)
                {
                    BRIROTO.DataModel.Storage.MelvizaModuleDataStore langData;
                    package.ModuleData.TryGetValue(data.DataGuid, out langData);

                    var result = data.LoadLang(langData, language);
                    // allWorked needs every module to reach Initialized, but only unsuccessful
                    // results go into failed. So a module that succeeds but is only partly
                    // initialized makes the whole load return an error without appearing in the
                    // warning.
                    allWorked &= result.InitAmount == InitializedAmount.Initialized;
                    if (!result.IsSuccess)
                    {
                        failed.Add(data.GetType().Name);
                    }
                }

                if (allWorked)
                {
                    // Full success is reported as Version0 from Default.
                    return new InitResult(Math2.Version0, InitializeFrom.Default);
                }

                // The failure list is only formatted when warnings are enabled.
                if (failed.Count > 0 && logger.IsWarnEnabled)
                {
                    StringBuilder failMessage = new StringBuilder("Failed to load some language information. - Failures:");
                    foreach (string failure in failed)
                    {
                        failMessage.Append(System.Environment.NewLine + "\t" + failure);
                    }

                    logger.Warn(failMessage.ToString());
                }

                // A partial load is still reported as an error, naming the language and device,
                // even though the modules that loaded keep their data.
                var lw = new ResultInfoErrorText(
                    Resources.NoLangData_Header,
                    string.Format(Resources.MissingLangData_Message, language.ToString(), DeviceInfo.DeviceDescription),
                    new string[] { string.Format(Resources.MissingLangData_Cause1, language.ToString(), DeviceInfo.DeviceDescription) },
                    new string[] { string.Format(Resources.NoLangData_Solution1, language.ToString(), DeviceInfo.DeviceDescription) });
                return new InitResult(lw);
            }
            catch (Exception ex)
            {
                logger.Error("Exception", ex);
                // Exceptions from a module are logged and returned as a result instead of being
                // rethrown.
                return new InitResult(new ExceptionResult(ex), Math2.Version0, InitializeFrom.Default);
            }
        }
        /// <summary>
        /// Lets a module take its data from the drive-language file while the package is still
        /// open. This returns false once AllModulesInitialized has cleared the package, or when no
        /// file was found.
        /// </summary>
        internal bool TryGetInitDriveLang(DpiLangModuleData part, out BRIROTO.DataModel.Storage.MelvizaModuleDataStore langData)
        {
            langData = null;
            lock (this)//same as m_driveLangPackage
            {
                if (m_driveLangPackage.IsNull()) return false;

                return m_driveLangPackage.ModuleData.TryGetValue(part.DataGuid, out langData);
            }
        }

        private BRIROTO.DataModel.Storage.MelvizaModuleDataStoreSection GetLanguageData(StdDrvLanguage language, bool readOnly)
        {
            var filename = GetFileName(language);
            return CustomDefinitionData.OpenFile(filename);
        }
        /// <summary>
        /// Runs after ModulesInitialized has put the freshly read drive data into
        /// m_driveLangPackage, so the file saved here includes that data.
        /// </summary>
        protected override void AllModulesInitialized()
        {
            base.AllModulesInitialized();

            lock (this)//m_driveLangPackage
            {
                if (Owner.DataInitResult.IsSuccess && m_driveLangPackage.IsNotNull())
                {
                    // The header is stamped with the drive language so that the saved file records
                    // which language it holds.
                    m_driveLangPackage.Header = new DpiDisplayLanguageCustomHeader() { Language = m_driveLang };
                    CustomDefinitionData.SaveFile(GetFileName(m_driveLang), m_driveLangPackage, true);

                    // Clearing the package makes later TryGetInitDriveLang calls return false.
                    m_driveLangPackage = null;
                    m_driveLang = (StdDrvLanguage)255;
                }

                if (m_guiLangPackage.IsNotNull())
                {
                    m_guiLangPackage = null;
                    m_guiLang = (StdDrvLanguage)255;
                }
            }
        }
        protected override void ModulesInitialized(IList<ModuleData> moduleData)
        {
            base.ModulesInitialized(moduleData);

            // Only modules that are DpiLangModuleData take part; all other modules are ignored.
            List<DpiLangModuleData> moduleList = new List<DpiLangModuleData>();
            DpiLangModuleData ofInterest;
            foreach (var module in moduleData)
            {
                ofInterest = module as DpiLangModuleData;
                if (ofInterest.IsNotNull())
                    moduleList.Add(ofInterest);
            }

            {//get the correct language
                if (m_driveLangPackage.IsNotNull())//module has not been already initialized and the language file was opened.
                {
                    BRIROTO.DataModel.Storage.MelvizaModuleDataStore specificData;
                    StdDrvLanguage lang;
                    foreach (var data in moduleList)
                    {
                        // Modules whose initialization or display-language initialization stayed
                        // at Version0 have nothing valid to save.
                        if (data.InitResult.InitializedTo == Math2.Version0)//the initialization from the language data failed or was not done at all
                            continue;
                        if (data.DisplayLangInit.InitializedTo == Math2.Version0)
                            continue;
                        // Only language data read online from the drive is copied into the
                        // packages; data from other sources is left out.
                        if (EnumHelper.IsBitSetUInt32(data.DisplayLangInit.DidInitializeFrom, InitializeFrom.Online))
                        {
                            data.SaveLang(out specificData, out lang);
                            // The module's data is stamped with its GUID, owner module ID and
                            // initialized version, then replaces any entry for that GUID in the
                            // drive package.
                            if (lang == m_driveLang)//the module language was loaded from the drive.
                            {
                                specificData.DataGuid = data.DataGuid;
                                specificData.ModuleID = new UnknownId(Owner.ModuleID.AllIdParts);
                                specificData.SavedVersion = data.DisplayLangInit.InitializedTo;
                                m_driveLangPackage.ModuleData[data.DataGuid] = specificData;
                            }
                            // When the GUI language is the same as the drive language, the same
                            // object also goes into the GUI package, so the load below uses the
                            // data just read.
                            if (lang == m_guiLang)
                            {
                                m_guiLangPackage.ModuleData[data.DataGuid] = specificData;
                            }
                        }
                    }
                }

                // The result is discarded; a failed load only shows up in the log.
                LoadLanguage(m_guiLang, moduleList, m_guiLangPackage);
                if (m_guiLang == (StdDrvLanguage)255)
                {
                    logger.Warn("No Language data for: " + Owner.ModuleID.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the best language based on the provided language.  If the provide language is not valid, then
        /// this method searches for another language and returns it.
        /// </summary>
        public StdDrvLanguage GetBestLanguage(StdDrvLanguage desiredLanguage)
        {
            // No drive language is passed, so a desired language is accepted only when its file
            // exists. If there are no files at all, the method returns the 255 unset value.
            return GetBestLanguage(desiredLanguage, (StdDrvLanguage)255);
        }

        /// <summary>
        /// Fallbacks are tried in this order: the desired language, the UI culture's language,
        /// enUS, the first available file, and finally driveLanguage. For example, if the UI
        /// culture maps to a language that has no file but matches driveLanguage, that language is
        /// returned only when Connection.CanGetDatabaseData is true. Otherwise enUS is tried.
        /// </summary>
        private StdDrvLanguage GetBestLanguage(StdDrvLanguage desiredLanguage, StdDrvLanguage driveLanguage)
        {
            IList<StdDrvLanguage> available = AvailableLanguages;
            if (desiredLanguage != ((StdDrvLanguage)255))
            {
                if (available.Contains(desiredLanguage) || desiredLanguage == driveLanguage)
                    return desiredLanguage;
            }
            StdDrvLanguage language;
            if (TryGetLanguage(System.Globalization.CultureInfo.CurrentUICulture.LCID, out language))
            {
                if (available.Contains(language))
                    return language;
                if (driveLanguage == language && Connection.CanGetDatabaseData)
                    return language;
            }
            if (available.Contains(StdDrvLanguage.enUS))
                return StdDrvLanguage.enUS;
            if (driveLanguage == StdDrvLanguage.enUS && Connection.CanGetDatabaseData)
                return StdDrvLanguage.enUS;
            if (available.Count > 0)
                return available[0];
            return driveLanguage;
        }

        /// <summary>
        /// Reads the language back from a file name made by GetFileName ("L_9.dlf" gives 9); a
        /// leading folder is ignored.
        /// </summary>
        private static bool TryParseFileName(string file, out StdDrvLanguage language)
        {
            language = (StdDrvLanguage)255;
            // Anything up to the last slash or backslash is dropped, so full paths and bare names
            // parse the same way.
            string name = file.Substring(file.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            byte value;
            // A length above 6 guarantees at least one digit between "L_" and ".dlf".
            // NumberStyles.None rejects signs and spaces, and byte parsing rejects values over
            // 255. For example, "L_300.dlf" fails to parse, while "L_255.dlf" parses to the unset
            // value.
            if (name.Length > 6 && name.StartsWith("L_", StringComparison.Ordinal)
                && name.EndsWith(".dlf", StringComparison.OrdinalIgnoreCase)
                && byte.TryParse(name.Substring(2, name.Length - 6), NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                language = (StdDrvLanguage)value;
                return true;
            }
            return false;
        }

        [System.Diagnostics.DebuggerStepThrough]
        private string GetFileName(StdDrvLanguage language)
        {
            // The invariant culture keeps the digits independent of the current culture, so a
            // value of 12 always gives "L_12.dlf" and reads back to 12 in TryParseFileName.
            return "L_" + ((byte)language).ToString(CultureInfo.InvariantCulture) + ".dlf";
        }

        MelvizaModuleDataStore ICustomDefModuleData.GetStoreForModule(IModuleData moduleData)
        {
            // Modules that are not language modules get no store.
            DpiLangModuleData langModule = moduleData as DpiLangModuleData;
            if (langModule.IsNull())
                return null;

            MelvizaModuleDataStore store = langModule.GetNewLanguageObj();
            return store;
        }

        MelvizaModuleDataStore ICustomDefModuleData.GetNewCustomObj()
        {
            return new DpiDisplayLanguageCustomHeader();
        }

        MelvizaModuleDataStore ICustomDefModuleData.SaveCustomData()
        {
            // Records the currently selected language in the saved header.
            return new DpiDisplayLanguageCustomHeader() { Language = CurrentLanguage };
        }

        /// <summary>
        /// Returns the file names as GetFiles supplies them, keeping only those that match the
        /// language-file pattern.
        /// </summary>
        List<string> ICustomDefModuleData.GetAllCustomFiles()
        {
            StdDrvLanguage language;
            List<string> files = new List<string>();
            foreach (string file in CustomDefinitionData.GetFiles())
            {
                if (TryParseFileName(file, out language))
                    files.Add(file);
            }
            return files;
        }
    }
    /// <summary>
    /// Custom header for the display language node in the drive.
    /// </summary>
    internal class DpiDisplayLanguageCustomHeader : BRIROTO.DataModel.Storage.MelvizaModuleDataStore
    {
        const string XmlLanguage = "Language";

        public StdDrvLanguage Language
        { get; set; }

        /// <summary>
        /// Expects text made of a hex number, a dash, and the enum name, as written by SaveData.
        /// Only the part before the first dash is read back, so the name after it has no effect.
        /// Child elements other than Language are ignored.
        /// </summary>
        public override void LoadData(XmlReaderEx reader)
        {
            string text;
            int index;
            byte lang;
            foreach (var child in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlLanguage:
                        text = reader.ReadElementContentAsString();
                        index = text.IndexOf('-');
                        // A missing dash or a number part that is not valid hex throws, which
                        // aborts loading the header.
                        if (index < 0)
                            throw new Exception("Language text is missing '-' to separate # from Enum: " + text);
                        if (!Math2.TryParseHex(text.Substring(0, index), out lang)) throw new Exception("Unable to parse # part of language: " + text);
                        Language = (StdDrvLanguage)lang;
                        break;
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            // The hex number is what LoadData reads back; the enum name after the dash is only
            // there for readability.
            writer.WriteElementString(XmlLanguage, Math2.ToHexString((byte)Language) + "-" + Language.ToString());
        }
    }
}
