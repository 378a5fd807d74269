/*
 * Loads a set of localized string-table XML files that sit beside a given neutral file and answers
 * string lookups by culture. The constructor checks the path and calls LoadResources.
 * LoadResources lists the directory's .xml files and keeps those whose base name matches the
 * neutral file's and whose optional xx-XX suffix is a known culture. It deserializes each kept
 * file through ResourceObjLoader and stores it in PkgResources keyed by LCID, using -1 for the
 * file without a suffix. GetString and GetAllLocalizedText then pick the table for the requested
 * culture and fall back to -1 when that LCID was not loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using SELDALOR.VersionControlFramework;
using SELDALOR.MSP.XamlConfig.Base;
using SELDALOR.MSP.MspPkgResourceDef;
using System.Text.RegularExpressions;
using System.Globalization;

namespace SELDALOR.MSP.XamlConfig.ResourceLoader
{
    public class PkgResMgr : IPkgResMgr
    {
        /// <summary>
        /// Example: Pkg.en-US.xml gives ResourceName Pkg and LanguageName en-US, while Pkg.xml
        /// gives ResourceName Pkg and no language group.
        /// </summary>
        const string PkgResFileRegExPattern = @"(?<ResourceName>\w{1,})(.(?<LanguageName>[a-z]{2}-[a-zA-Z]{2})){0,1}\.xml";
        const string LanguageGrpName = "LanguageName";
        const string ResourceGrpName = "ResourceName";
        const string FileSearchPattern = "*.xml";

        /// <summary>
        /// Filled by LoadResources with the filtered file list; ResourceFiles returns it unchanged.
        /// </summary>
        IEnumerable<string> resourceFiles = null;

        /// <summary>
        /// All matching files are read during construction, so a constructed instance already holds
        /// every table it will use.
        /// </summary>
        internal PkgResMgr(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                throw new ArgumentException(string.Format("Invalid file name: {0}", file));
            }

            if (false == System.IO.File.Exists(file))
            {
                throw new System.IO.IOException(string.Format("File does not exist: {0}", file));
            }

            NeutralResourceFileName = file;

            LoadResources();

        }

        // Name of the Pkg resource file that holds the default (-1) localization values.
        // In order to support a new foreign culture, add PkgResFileName.xx-XX.xml file with "xx-XX" being new culture's name.
        private string NeutralResourceFileName
        {
            get;
            set;
        }

        // Key: LCID; Value: MspPkgResource object.
        private Dictionary<int, MspPkgResource> PkgResources
        {
            get;
            set;
        }

        #region IPkgResMgr members
        public string GetString(string id, CultureInfo ci)
        {
            if (null == ci)
            {
                ci = CultureInfo.CurrentUICulture;
            }

            // An LCID with no loaded table falls back to -1. Example: with en-US (1033) and the
            // neutral file loaded, a fr-FR request reads the -1 table. If no neutral table was
            // loaded either, the indexer throws KeyNotFoundException.
            var lcid = IsSupportedLCID(ci.LCID) ? ci.LCID : -1;
            var pkgResource = PkgResources[lcid];
            // The first entry whose ID equals id is returned, so later duplicates are ignored; an
            // ID that is not found yields string.Empty.
            foreach (var pkgString in pkgResource.Strings.String.Where(str => string.Equals(str.ID, id, StringComparison.InvariantCulture)))
            {
                return pkgString.Text;
            }

            return string.Empty; ;
        }

        public IEnumerable<int> SupportedLCIDs
        {
            get
            {
                // A new list is built on every read, so callers cannot alter PkgResources through
                // it; IsSupportedLCID pays for this copy on every call.
                var supportedLCIDs = new List<int>();
                if (PkgResources.Count > 0)
                {
                    supportedLCIDs.AddRange(PkgResources.Keys);
                }
                return supportedLCIDs;
            }
        }

        public IDictionary<string, string> GetAllLocalizedText(CultureInfo ci)
        {
            if (null == ci)
            {
                ci = CultureInfo.CurrentUICulture;
            }

            var resStrings = new Dictionary<string, string>();
            // Uses the same fallback to the -1 table as GetString, with the same
            // KeyNotFoundException when that table is absent.
            var pkgResource = IsSupportedLCID(ci.LCID) ? PkgResources[ci.LCID] : PkgResources[-1];

            // Where is evaluated lazily, so ContainsKey sees each entry already added. The first
            // entry of a repeated ID wins and Add never throws on a duplicate; blank IDs are
            // skipped.
            foreach (var str in pkgResource.Strings.String.Where(str => false == string.IsNullOrWhiteSpace(str.ID) && false == resStrings.ContainsKey(str.ID)))
            {
                resStrings.Add(str.ID, str.Text);
            }

            return resStrings;
        }

        public IEnumerable<string> ResourceFiles 
        {
            get 
            {
                return resourceFiles;
            }
        }

        #endregion IPkgResMgr members

        private void LoadResources()
        {
            PkgResources = new Dictionary<int, MspPkgResource>();

            resourceFiles = GetResourceFiles(NeutralResourceFileName);

            foreach (var file in resourceFiles)
            {
                MspPkgResource pkgResource = LoadResourceFile(file);

                if (null != pkgResource)
                {
                    var languageName = GetLanguageName(file);

                    var lcid = GetLcid(languageName);
                    // When two files map to the same LCID, the first one in Directory.GetFiles
                    // order is kept. Files that deserialize to null were already skipped.
                    if (!PkgResources.ContainsKey(lcid))
                    {
                        PkgResources.Add(lcid, pkgResource);
                    }
                }
            }
        }

        private static IEnumerable<string> GetResourceFiles(string file)
        {
            // Only the shape of the neutral file name is checked here, with no resource-name
            // filter and no language validation.
            if (false == IsQualifiedResourceFileName(file, string.Empty, false))
            {
                throw new ArgumentException("Invalid file name specified: " + file);
            }

            var dirName = GetDirectoryName(file);
            var resourceName = GetResourceName(file);

            // This lists every .xml file in the directory, the neutral file included. The filter
            // below keeps those with the same ResourceName and either no language or a valid one.
            var rsrFiles = Directory.GetFiles(dirName, FileSearchPattern);

            return rsrFiles.Where(f => IsQualifiedResourceFileName(f, resourceName, true)).ToList();
        }

        private static bool IsQualifiedResourceFileName(string file, string neutralResourceName, bool includeLanguage = false)
        {
            var fileName = GetFileName(file);

            var qualifiedFileRegEx = new Regex(PkgResFileRegExPattern);

            var match = qualifiedFileRegEx.Match(fileName);

            if (false == match.Success)
            {
                return false;
            }

            // Resource names are compared ordinally and case-sensitively; passing string.Empty
            // turns the check off.
            if (false == string.IsNullOrWhiteSpace(neutralResourceName)
                && false == string.Equals(match.Groups[ResourceGrpName].Value, neutralResourceName))
            {
                return false;
            }

            if (false == includeLanguage)
            {
                return true;
            }

            // A file name without a language group is accepted as the neutral table.
            if (match.Groups[LanguageGrpName].Success)
            {
                if (false == IsValidLanguageName(match.Groups[LanguageGrpName].Value))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsValidLanguageName(string languageName)
        {
            try
            {
                // The CultureInfo constructor throws for culture names the runtime does not know,
                // and any exception counts as an invalid name.
                new CultureInfo(languageName);
                return true;
            }
            catch
            { }

            return false;
        }

        private static int GetLcid(string languageName)
        {
            // Neutral.xml
            if (string.IsNullOrWhiteSpace(languageName))
            {
                return -1;
            }

            // Files from GetResourceFiles have already passed this check, so they never reach this
            // throw.
            if (false == IsValidLanguageName(languageName))
            {
                throw new ArgumentException(string.Format("{0} is not a valid language name", languageName));
            }

            CultureInfo ci = new CultureInfo(languageName);

            return ci.LCID;
        }

        /// <summary>
        /// Searches a fresh copy of the loaded keys.
        /// </summary>
        private bool IsSupportedLCID(int lcid)
        {
            return SupportedLCIDs.Contains(lcid);
        }

        /// <summary>
        /// A null result from the loader is tolerated, because LoadResources skips it.
        /// </summary>
        private MspPkgResource LoadResourceFile(string file)
        {
            ResourceObjLoader objLoader = new ResourceObjLoader();
            return objLoader.LoadXmlObject(file);
        }

        #region File Name/Path processors
        private static string GetDirectoryName(string file)
        {
            FileInfo fi = new FileInfo(file);

            // Returns an absolute directory; a relative path is resolved against the current
            // directory.
            return fi.Directory.FullName;
        }

        private static string GetFileName(string file)
        {
            FileInfo fi = new FileInfo(file);

            return fi.Name;
        }

        /// <summary>
        /// Returns string.Empty when the name does not match the pattern.
        /// </summary>
        private static string GetResourceName(string file)
        {
            var fileName = GetFileName(file);

            var qualifiedFileRegEx = new Regex(PkgResFileRegExPattern);

            var match = qualifiedFileRegEx.Match(fileName);

            if (match.Success && match.Groups[ResourceGrpName].Success)
            {
                return match.Groups[ResourceGrpName].Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns string.Empty for a neutral file name or one that does not match, which GetLcid
        /// maps to -1.
        /// </summary>
        private static string GetLanguageName(string file)
        {
            var fileName = GetFileName(file);

            var qualifiedFileRegEx = new Regex(PkgResFileRegExPattern);

            var match = qualifiedFileRegEx.Match(fileName);

            if (match.Success && match.Groups[LanguageGrpName].Success)
            {
                return match.Groups[LanguageGrpName].Value;
            }

            return string.Empty;
        }
        #endregion File Name/Path processors
    }

    /// <summary>
    /// LoadXmlObject passes the path on to CreateInstance and returns its result.
    /// </summary>
    internal class ResourceObjLoader : IXmlObjectLoader<MspPkgResource>
    {
        #region IResourceLoader Members

        public MspPkgResource LoadXmlObject(string file)
        {
            return this.CreateInstance(file);
        }

        #endregion IResourceLoader Members
    }
}
