/*
 * Static entry points for working with module profiles. Most query methods build a new
 * ModuleProfileCommParser with the given logger and forward a single call to it, so no parser
 * state carries over between calls. The revision helpers pack a pair of numbers into one ushort
 * using a scale of 256, and unpack it again as a System.Version. LoadModuleProfile asks
 * MSPModuleProfileLoaderManager for a loader matching the profile version and returns that
 * loader's modules. GetPageLayoutDefs flattens the page layout definitions from the feature pages
 * of XAML modules. The two path list methods then turn those definitions into package paths with
 * repeats removed.
 */
using SELDALOR.Logger;
using SELDALOR.MSP.ModuleProfileLoader.Base;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    public static class ModuleProfileUtilities
    {
        /// <summary>
        /// Multiplier between the high and low parts of a packed revision. A value of 256 leaves
        /// exactly one byte for the low part.
        /// </summary>
        private const ushort FormatRevScale = 256;

        // SupportAllSlot := 0 .. 255
        public const ushort SupportAllSlot = 255;

        // OperatingModeInstanceCount := 0 .. 65535
        public const ushort MaxModuleInstanceCount = 65535;

        /// <summary>
        /// Packs the pair as pre*256+post; for example, 2 and 5 give 517. The arithmetic is done in
        /// int and then cut down by the ushort cast. As a result, pre of 256 or more wraps around
        /// (256 and 0 give 0), and post of 256 or more spills into the high part.
        /// </summary>
        internal static ushort GenerateRevisionValue(ushort preVaue, ushort postValue)
        {
            return (ushort)((preVaue * FormatRevScale) + postValue);
        }

        /// <summary>
        /// Reverses GenerateRevisionValue: 517 becomes 517/256 = 2 and 517%256 = 5, giving Version
        /// 2.5. Any ushort input yields a major and a minor value between 0 and 255.
        /// </summary>
        public static Version GenerateRevision(ushort revisionValue)
        {
            var preValue = (ushort)(revisionValue / FormatRevScale);
            var postValue = (ushort)(revisionValue % FormatRevScale);
            return new Version(preValue, postValue);
        }

        /// <summary>
        /// Gets the Module Profile File Version
        /// </summary>
        /// <param name="logger">Logging instance</param>
        /// <param name="moduleInfoRoot">Module Info Root</param>
        /// <returns>Module Profile File Version</returns>
        public static string GetProfileFileVersion(ICCWLogger logger, XElement moduleInfoRoot)
        {
            // A new parser is created on each call. The logger is handed to it, and the parser is
            // dropped when the call returns.
            IModuleProfileParser parser = new Parser.ModuleProfileCommParser(logger);
            return parser.GetProfileFileVersion(moduleInfoRoot);
        }

        /// <summary>
        /// Is Module Profile
        /// </summary>
        /// <param name="logger">Logging instance</param>
        /// <param name="root">root node of the file source</param>
        /// <returns>True if the file source is module profile</returns>
        public static bool IsModuleProfile(ICCWLogger logger, XElement root)
        {
            IModuleProfileParser parser = new Parser.ModuleProfileCommParser(logger);
            return parser.IsModuleProfile(root);
        }

        /// <summary>
        /// Gets the Module Types
        /// </summary>
        /// <param name="logger">Logging instance</param>
        /// <param name="root">root node of a Module Profile</param>
        /// <returns>Module Types information</returns>
        public static IEnumerable<XElement> GetModuleTypes(ICCWLogger logger, XElement root)
        {
            IModuleProfileParser parser = new Parser.ModuleProfileCommParser(logger);
            return parser.GetModuleTypes(root);
        }

        /// <summary>
        /// Gets the Feature Page IDs
        /// </summary>
        /// <param name="logger">Logging instance</param>
        /// <param name="root">root node of a Module Profile</param>
        /// <returns>Feature Page IDs information</returns>
        public static List<string> GetFeaturePageDefIDs(ICCWLogger logger, XElement root)
        {
            IModuleProfileParser parser = new Parser.ModuleProfileCommParser(logger);
            return parser.GetFeaturePageDefIDs(root);
        }

        /// <summary>
        /// Gets the Config Data Definition IDs
        /// </summary>
        /// <param name="logger">Logging instance</param>
        /// <param name="root">root node of a Module Profile</param>
        /// <returns>Config Data Definition IDs information</returns>
        public static List<string> GetConfigDataDefIDs(ICCWLogger logger, XElement root)
        {
            IModuleProfileParser parser = new Parser.ModuleProfileCommParser(logger);
            return parser.GetConfigDataDefIDs(root);
        }

        /// <summary>
        /// Gets the HelpTopic IDs
        /// </summary>
        /// <param name="logger">Logging instance</param>
        /// <param name="root">root node of a Module Profile</param>
        /// <returns>HelpTopic IDs information</returns>
        public static List<string> GetHelpTopicIDs(ICCWLogger logger, XElement root)
        {
            IModuleProfileParser parser = new Parser.ModuleProfileCommParser(logger);
            return parser.GetHelpTopicIDs(root);
        }

        /// <summary>
        /// All seven out values are passed straight through from the parser, whatever the bool
        /// result.
        /// </summary>
        public static bool LoadIdentity(ICCWLogger logger, XElement moduleProfile, out ushort? upModuleID, out ushort vendorID, out ushort prodType, out ushort prodCode, out ushort moduleType, out string catalogName, out string vendorName)
        {
            IModuleProfileParser parser = new Parser.ModuleProfileCommParser(logger);
            return parser.LoadIdentity(moduleProfile, out upModuleID, out vendorID, out prodType, out prodCode, out moduleType, out catalogName, out vendorName);
        }

        /// <summary>
        /// This method never returns null. A null module list produces an empty list; otherwise the
        /// result holds the layouts in order, first by module, then by feature page.
        /// </summary>
        public static IList<IPageLayoutDef> GetPageLayoutDefs(IList<IModule> modules)
        {
            IList<IPageLayoutDef> pagelayoutDefs = new List<IPageLayoutDef>();

            if (modules == null)
            {
                return pagelayoutDefs;
            }

            LoadPageLayoutDef(modules, pagelayoutDefs);

            return pagelayoutDefs;
        }

        /// <summary>
        /// Adds to the list it is given instead of building a new one, so the results of every
        /// module build up in pagelayoutDefs.
        /// </summary>
        private static void LoadPageLayoutDef(IList<IModule> modules, IList<IPageLayoutDef> pagelayoutDefs)
        {
            foreach (IModule module in modules)
            {
                ParseXamlModuleObject(module, pagelayoutDefs);
            }
        }

        /// <summary>
        /// Modules that are not IXamlModule, or whose FeaturePages list is null, add nothing and do
        /// not stop the loop over the other modules.
        /// </summary>
        private static void ParseXamlModuleObject(IModule module, IList<IPageLayoutDef> pagelayoutDefs)
        {
            SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IXamlModule xamlModule = module as SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IXamlModule;
            if (xamlModule == null)
            {
                return;
            }

            List<IFeaturePageDef> featurePageDefs = xamlModule.FeaturePages;

            if (featurePageDefs == null)
            {
                return;
            }

            foreach (IFeaturePageDef featurePageDef in featurePageDefs)
            {
                ParseFeaturePageObject(featurePageDef, pagelayoutDefs);
            }
        }

        /// <summary>
        /// Every layout is appended, with no check for duplicates. The same definition reached
        /// through two feature pages therefore appears twice.
        /// </summary>
        private static void ParseFeaturePageObject(IFeaturePageDef featurePageDef, IList<IPageLayoutDef> pagelayoutDefs)
        {
            foreach (SELDALOR.MSP.ModuleProfileLoader.Base.IPageLayoutDef pageLayoutDef in featurePageDef.FeaturePages)
            {
                pagelayoutDefs.Add(pageLayoutDef);
            }
        }

        /// <summary>
        /// Returns everything before the last backslash; for example, dir\sub\file.xml gives
        /// dir\sub. A path with no backslash makes LastIndexOf return -1, and Substring then throws
        /// ArgumentOutOfRangeException. A null path throws NullReferenceException.
        /// </summary>
        public static string GetModuleParentPath(string moduleProfilePath)
        {
            var lastIndex = moduleProfilePath.LastIndexOf('\\');
            return moduleProfilePath.Substring(0, lastIndex);
        }

        /// <summary>
        /// The loader is chosen by profileVersion and cast with as. If the result is not an
        /// IModuleProfileLoader, the cast yields null and the GetModuleProfiles call throws
        /// NullReferenceException.
        /// </summary>
        public static IList<IModule> LoadModuleProfile(XElement moduleProfileRoot, string profileVersion)
        {
            var loader = MSPModuleProfileLoaderManager.Instance;
            var moduleProfileLoader = loader.GetFileLoader(profileVersion) as IModuleProfileLoader;

            return moduleProfileLoader.GetModuleProfiles(moduleProfileRoot);
        }

        /// <summary>
        /// Skips blank ConfigDataDef values and joins the rest onto packagePath. The HashSet keeps
        /// one copy of each combined path, so two layouts sharing a data definition yield a single
        /// path. The order of the returned list follows the set's enumeration, which is not
        /// promised to match the input order.
        /// </summary>
        public static IList<string> GetDataSourcePathList(IList<IPageLayoutDef> pageLayoutDefList, string packagePath)
        {
            ISet<string> dataSourcePathSet = new HashSet<string>();

            foreach (SELDALOR.MSP.ModuleProfileLoader.Base.IPageLayoutDef pageLayoutDef in pageLayoutDefList)
            {
                if (!string.IsNullOrWhiteSpace(pageLayoutDef.ConfigDataDef))
                {
                    if (!ContainsDataSource(pageLayoutDef, dataSourcePathSet, packagePath))
                    {
                        // If ConfigDataDef is already a rooted path, Path.Combine returns it
                        // unchanged and packagePath has no effect.
                        dataSourcePathSet.Add(Path.Combine(packagePath, pageLayoutDef.ConfigDataDef));
                    }
                }
            }

            return dataSourcePathSet.ToList();
        }

        /// <summary>
        /// Works the same way as GetDataSourcePathList, but over FeaturePageLayout, with the same
        /// rules on blanks, repeats, rooted paths and order.
        /// </summary>
        public static IList<string> GetXamlPagePathList(IList<IPageLayoutDef> pageLayoutDefList, string packagePath)
        {
            ISet<string> xamlPagePathSet = new HashSet<string>();

            foreach (SELDALOR.MSP.ModuleProfileLoader.Base.IPageLayoutDef pageLayoutDef in pageLayoutDefList)
            {
                if (!string.IsNullOrWhiteSpace(pageLayoutDef.FeaturePageLayout))
                {
                    if (!ContainsXamlPage(pageLayoutDef, xamlPagePathSet, packagePath))
                    {
                        xamlPagePathSet.Add(Path.Combine(packagePath, pageLayoutDef.FeaturePageLayout));
                    }
                }
            }

            return xamlPagePathSet.ToList();
        }

        /// <summary>
        /// Builds the path exactly as the caller does before adding it, so a match means the same
        /// combined string. The set uses the default string comparer, so paths that differ only in
        /// letter case count as distinct.
        /// </summary>
        private static bool ContainsDataSource(SELDALOR.MSP.ModuleProfileLoader.Base.IPageLayoutDef pageLayoutDef, ISet<string> dataSourcePathSet, string packagePath)
        {
            return dataSourcePathSet.Contains(Path.Combine(packagePath, pageLayoutDef.ConfigDataDef));
        }

        /// <summary>
        /// Applies the same combine-then-lookup rule to FeaturePageLayout, which is case-sensitive
        /// in the same way.
        /// </summary>
        private static bool ContainsXamlPage(SELDALOR.MSP.ModuleProfileLoader.Base.IPageLayoutDef pageLayoutDef, ISet<string> xamlPagePathSet, string packagePath)
        {
            return xamlPagePathSet.Contains(Path.Combine(packagePath, pageLayoutDef.FeaturePageLayout));
        }
    }
}
