/*
 * Chooses a configuration-file parser by reading the version attribute on the file's root element
 * and asking the shared ConfigFileParserFactory for the loader registered under that version. The
 * returned parser has not loaded the file yet, so callers still call Load on it.
 */
using System;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using SELDALOR.VersionControlFramework;
using SELDALOR.Logger;

namespace SELDALOR.MSP.PackageToolBase
{
    public class MSPPackageConfigFileLoader : IMSPPackageConfigFileLoader
    {
        /// <summary>
        /// Static, so every loader instance shares one catalog.
        /// </summary>
        protected static IFileLoaderManager ConfigFileLoaderMgr = new ConfigFileParserFactory();

        private const string FILE_VERSION_NODE = "version";

        public IMSPPackageConfigFileParser GetFileParser(string filePath)
        {
            string compatibleFileVersion = GetFileVersion(filePath);

            // A missing, unreadable or versionless file gives an empty string and so no parser.
            if (string.IsNullOrWhiteSpace(compatibleFileVersion))
            {
                return null;
            }

            IFileLoader fileLoader = ConfigFileLoaderMgr.GetFileLoader(compatibleFileVersion);
            if (fileLoader == null)
            {
                return null;
            }

            // A loader that does not implement IMSPPackageConfigFileParser also becomes null here.
            return fileLoader as IMSPPackageConfigFileParser;
        }

        protected virtual string GetFileVersion(string filePath)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return string.Empty;
            }

            try
            {
                xmldoc.Load(filePath);

                if (xmldoc.DocumentElement.HasAttribute(FILE_VERSION_NODE))
                {
                    return xmldoc.DocumentElement.GetAttribute(FILE_VERSION_NODE);
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
