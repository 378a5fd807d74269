/*
 * Reads a packaging configuration XML document into package identity, help file names, user manual
 * groups, resource file names and a help certification value. Load parses the file into one
 * XmlDocument kept for the object's lifetime. Each Get method walks the root element's direct
 * children through IMSPXMLFileNodeManager, matching element names case-insensitively and attribute
 * names exactly. Load must succeed first: before that the document has no root element, and the
 * node lookups throw MSPPackageException. Missing sections are mostly logged and returned as null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using SELDALOR.VersionControlFramework;
using SELDALOR.Logger;

namespace SELDALOR.MSP.PackageToolBase
{
    /// <summary>
    /// Category must equal ConfigFileParserFactory.categoryName to land in that factory's catalog;
    /// the loader queries the catalog with the version string read from the file's root element.
    /// </summary>
    [FileLoaderExport(Category = ConfigFileParserFactory.categoryName, Name = "MSPPackageConfigFileParser", Version = "1.0")]
    public class MSPPackageConfigFileParser : IMSPPackageConfigFileParser, IFileLoader
    {
        #region Memebers
        private const string IDENTIFIER_NODE = "Identifier";
        private const string IDENTIFIER_VENDOR_NODE = "Vendor";
        private const string IDENTIFIER_VERSION_NODE = "Version";
        private const string IDENTIFIER_PACKAGENAME_NODE = "PackageName";
        private const string NODE_FILE = "File";
        private const string MODULEPROFILE_NODE = "ModuleProfile";
        private const string RESOURCES_NODE = "Resources";
        private const string HELP_CERTIFICATION_NODE = "HelpCertification";
        /// <summary>
        /// Used as an attribute name, not an element name: each entry carries its file name in a
        /// FileName attribute.
        /// </summary>
        private const string FILENAME_NODE = "FileName";
        private const string HELPS_NODE = "Helps";
        private const string USERMANUALS_NODE = "UserManuals";
        private const string USERMANUAL_MODULETYPE_ATTRIBUTE = "ModuleType";
        private const string USERMANUAL_FILE_NODE = "File";
        private const string USERMANUAL_TARGET_ATTRIBUTE = "Target";
        private const string USERMANUAL_CULTURENAME_ATTRIBUTE = "CultureName";
        private const string USERMANUAL_TITLE_ATTRIBUTE = "Title";
        #endregion

        #region Properties

        /// <summary>
        /// Protected so derived parsers can read the loaded document directly.
        /// </summary>
        protected XmlDocument XmlDoc { get; set; }

        private IMSPXMLFileNodeManager MSPXMLFileNodeManager { get; set; }

        private ICCWLogger Logger { get; set; }

        #endregion

        public MSPPackageConfigFileParser()
        {
            XmlDoc = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities during
            // Load.
            XmlDoc.XmlResolver = null;
            MSPXMLFileNodeManager = new MSPXMLFileNodeManager();

            // The file this logs to depends on which log name MSPPkgLogger was first configured
            // with in the process.
            Logger = MSPPkgLogger.GetLogger();
        }

        #region IMSPPackageConfigFileParser Members

        public bool Load(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                return false;
            }
            try
            {
                // Any exception, including file-not-found and malformed XML, is logged and turned
                // into false.
                XmlDoc.Load(file);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Load configuration file failed : {0}", ex.Message);
                return false;
            }
            return true;
        }

        public PackageIdentifyInfo GetIdentifyInfo()
        {
            // Only a direct child of the root named Identifier, in any case, is found; a missing
            // one is logged and gives null.
            XmlNode identifyNode = MSPXMLFileNodeManager.GetChildNodeByName(XmlDoc.DocumentElement, IDENTIFIER_NODE);
            if (identifyNode == null)
            {
                Logger.Error("Get identify node failed.");
                return null;
            }

            PackageIdentifyInfo identifyInfo = new PackageIdentifyInfo();
            // Absent child elements give empty strings, so a partial Identifier still yields an
            // object. Example: <Identifier><Vendor>V</Vendor></Identifier> gives Vendor "V" and
            // empty PackageVersion, PackageName and ModuleProfile.
            identifyInfo.Vendor = MSPXMLFileNodeManager.GetChildValueByName(identifyNode, IDENTIFIER_VENDOR_NODE);
            identifyInfo.PackageVersion = MSPXMLFileNodeManager.GetChildValueByName(identifyNode, IDENTIFIER_VERSION_NODE);
            identifyInfo.PackageName = MSPXMLFileNodeManager.GetChildValueByName(identifyNode, IDENTIFIER_PACKAGENAME_NODE);
            identifyInfo.ModuleProfile = MSPXMLFileNodeManager.GetChildValueByName(identifyNode, MODULEPROFILE_NODE);
            return identifyInfo;
        }

        public IEnumerable<string> GetHelpFilesInfo()
        {
            List<string> helpFiles = new List<string>();
            XmlNode helpsFilesNode = MSPXMLFileNodeManager.GetChildNodeByName(XmlDoc.DocumentElement, HELPS_NODE);
            if (helpsFilesNode == null)
            {
                Logger.Error("Get helps node failed.");
                // Null, not an empty list, signals an absent Helps section; a present but empty
                // one returns an empty list.
                return null;
            }

            string helpFileName;
            // Every child of Helps counts, whatever its element name; children without a non-blank
            // FileName attribute, such as comments, are skipped.
            foreach (XmlNode helpFileNode in helpsFilesNode.ChildNodes)
            {
                helpFileName = MSPXMLFileNodeManager.GetAttributeValue(helpFileNode, FILENAME_NODE);
                if (!string.IsNullOrWhiteSpace(helpFileName))
                {
                    helpFiles.Add(helpFileName);
                }
            }

            return helpFiles;
        }

        public IEnumerable<PackageUserManualFileInfoCollection> GetUserManualFilesInfo()
        {
            List<PackageUserManualFileInfoCollection> userManualFilesInfo = new List<PackageUserManualFileInfoCollection>();

            XmlNode userManualsNode = MSPXMLFileNodeManager.GetChildNodeByName(XmlDoc.DocumentElement, USERMANUALS_NODE);
            if (userManualsNode == null)
            {
                Logger.Error("Get user manuals node failed.");
                return null;
            }

            PackageUserManualFileInfoCollection userManualNodeInfo;
            // Non-element children such as comments cast to null and are dropped by
            // GetUserManualNodeInfo.
            foreach (XmlNode usermanualNode in userManualsNode.ChildNodes)
            {
                userManualNodeInfo = GetUserManualNodeInfo(usermanualNode as XmlElement);
                if (userManualNodeInfo != null)
                {
                    userManualFilesInfo.Add(userManualNodeInfo);
                }
            }

            return userManualFilesInfo;
        }
        private PackageUserManualFileInfoCollection GetUserManualNodeInfo(XmlElement userManualNode)
        {
            if (userManualNode == null)
            {
                return null;
            }

            PackageUserManualFileInfoCollection userManualFile = new PackageUserManualFileInfoCollection();
            userManualFile.Target = MSPXMLFileNodeManager.GetAttributeValue(userManualNode, USERMANUAL_TARGET_ATTRIBUTE);

            // Enum.Parse accepts a name or a number, so "PlugIn" or "2" both give
            // ModuleType.PlugIn. A missing attribute or an unknown name throws, which aborts the
            // whole GetUserManualFilesInfo call.
            userManualFile.ModuleType =
                (ModuleType)Enum.Parse(typeof(ModuleType), MSPXMLFileNodeManager.GetAttributeValue(userManualNode, USERMANUAL_MODULETYPE_ATTRIBUTE));

            userManualFile.UserManualInfoList = new List<PackageUserManualFileInfo>();
            if (userManualNode.HasChildNodes)
            {
                PackageUserManualFileInfo userManualInfo;
                // Every child of the element becomes an entry, whatever its name; attributes
                // missing on a child become empty strings.
                foreach (XmlNode fileNode in userManualNode)
                {
                    userManualInfo = new PackageUserManualFileInfo();
                    userManualInfo.CultureName = MSPXMLFileNodeManager.GetAttributeValue(fileNode, USERMANUAL_CULTURENAME_ATTRIBUTE);
                    userManualInfo.FileName = MSPXMLFileNodeManager.GetAttributeValue(fileNode, FILENAME_NODE);
                    userManualInfo.FileTitle = MSPXMLFileNodeManager.GetAttributeValue(fileNode, USERMANUAL_TITLE_ATTRIBUTE);

                    userManualFile.UserManualInfoList.Add(userManualInfo);
                }
            }

            return userManualFile;
        }

        public IEnumerable<string> GetResourcesNameList()
        {
            XmlNode resourcesNode = MSPXMLFileNodeManager.GetChildNodeByName(XmlDoc.DocumentElement, RESOURCES_NODE);
            if (resourcesNode == null)
            {
                Logger.ErrorFormat("Get Resources node failed.");
                return null;
            }

            List<string> resourcesNameList = new List<string>();
            string fileName;
            // Enumerates the direct children of Resources in document order; only those with a
            // non-blank FileName attribute contribute.
            foreach (XmlNode fileNode in resourcesNode)
            {
                fileName = MSPXMLFileNodeManager.GetAttributeValue(fileNode, FILENAME_NODE);
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    resourcesNameList.Add(fileName);
                }
            }

            return resourcesNameList;
        }

        public string GetHelpCertification()
        {
            // Reads an attribute of the same Helps element used by GetHelpFilesInfo. Unlike the
            // other getters, a missing section here is not logged and gives an empty string.
            XmlNode helpsNode = MSPXMLFileNodeManager.GetChildNodeByName(XmlDoc.DocumentElement, HELPS_NODE);
            if (helpsNode == null)
            {
                return string.Empty;
            }

            return MSPXMLFileNodeManager.GetAttributeValue(helpsNode, HELP_CERTIFICATION_NODE);
        }

        #endregion
    }
}
