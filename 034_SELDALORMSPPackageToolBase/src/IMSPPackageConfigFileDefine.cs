/*
 * Declares the seams the package tool works through: a parser for a packaging configuration file
 * and a loader that picks a parser for a given file, XML lookups, registry reads, file-system
 * operations, a configuration validator and the SDK version file editor.
 * MSPPackageConfigFileParser, MSPPackageConfigFileLoader, MSPXMLFileNodeManager,
 * MSPRegisterSystem, MSPFileSystem and SDKInfoEditor implement these. The parser and the logger
 * reach the XML and registry helpers only through these interfaces, so another implementation can
 * be swapped in without changing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SELDALOR.VersionControlFramework;
using SELDALOR.MSP.Validation.Base;

namespace SELDALOR.MSP.PackageToolBase
{
    public interface IMSPPackageConfigFileParser
    {
        /// <summary>
        /// Must succeed before any Get method is called; the parser shown returns false for a blank
        /// path or an unreadable or malformed file instead of throwing.
        /// </summary>
        bool Load(string file);

        /// <summary>
        /// In the parser shown, a missing section makes these getters return null rather than an
        /// empty result. GetHelpCertification is the exception and returns an empty string.
        /// </summary>
        PackageIdentifyInfo GetIdentifyInfo();

        IEnumerable<string> GetHelpFilesInfo();

        IEnumerable<PackageUserManualFileInfoCollection> GetUserManualFilesInfo();

        IEnumerable<string> GetResourcesNameList();

        string GetHelpCertification();
    }

    public interface IMSPPackageConfigFileLoader
    {
        /// <summary>
        /// Returns null when no parser suits the file's version, so callers must check the result
        /// before calling Load.
        /// </summary>
        IMSPPackageConfigFileParser GetFileParser(string filePath);
    }

    public interface IMSPXMLFileNodeManager
    {
        XmlNode GetChildNodeByName(XmlNode ParentNode, string nodeName);

        string GetChildValueByName(XmlNode ParentNode, string childCaption);

        string GetAttributeValue(XmlNode node, string attrCaption);

        XmlNodeList GetNodeListByNodeName(XmlNode parentNode, string nodeName);
    }

    public interface IMSPRegisterSystem
    {
        /// <summary>
        /// Yields the raw value, which may be null or a non-string type; callers test its type
        /// before using it.
        /// </summary>
        object GetLocalMachinekeyValue(string subKey, string keyName);
    }

    public interface IMSPFileSystem
    {
        bool DirectoryExists(string dir);

        void DirectoryDelete(string dir);

        void DirectoryCreate(string dir);

        string GetDirectoryRoot(string path);

        string GetDirectoryParent(string path);

        string[] GetDirectoryFiles(string path, string searchPattern, SearchOption searchOption);

        bool FileExists(string filename);

        void FileDelete(string filename);

        void CopyFile(string Sourcefilename, string Destinationfilename);

        /// <summary>
        /// Copies a whole folder tree; files already at the target are overwritten.
        /// </summary>
        void CopyFolder(string sPath, string dPath);

        void CopyFile(string Sourcefilename, string Destinationfilename, bool overwrite);

        string[] SearchFilesByFileName(string searchFileDir, string filename);

        string GetExtension(string path);

        string GetFullPath(string path);

        string GetFileName(string path);

        string PathCombine(string path1, string path2);

        /// <summary>
        /// True when the file cannot be opened exclusively for any reason, not only when another
        /// process holds it.
        /// </summary>
        bool IsFileInUse(string fileName);

        void RenameFile(string oldFileName, string newFileName);
    }

    public interface IPackagingConfigValidator
    {
        List<ValidationIssue> Verify(string packagingConfgFile);
    }

    public interface ISDKInfoEditor
    {
        /// <summary>
        /// Create version info file for SDK.
        /// </summary>
        /// <param name="folderPath">the path of the folder where tools existed.</param>
        void CreatInfoFile(string folderPath);

        /// <summary>
        /// Read version info from file.
        /// </summary>
        /// <param name="folderPath">the path of the folder where tools existed.</param>
        /// <returns>Version of SDK.</returns>
        Version ParserSDKVersion(string folderPath);
    }
}
