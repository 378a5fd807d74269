/*
 * Answers read-only questions about a user manual XML config file: whether a language entry with a
 * given title and culture exists, and at what position a manual sits among the root's children.
 * Each query reloads the file through the base class's LoadConfigFile. It then runs an XPath,
 * built from the base path and element names the base class supplies, against the loaded Document.
 * Values go in through ToXPathLiteral so quotes inside titles or file names keep the expression
 * valid. GetNodeIndex counts root child nodes in the same order that the writer's RemoveManual
 * walks them, so its result can be passed straight to RemoveManual.
 */
using SELDALOR.MSP.PackageToolBase;
using System;
using System.IO;
using System.Xml;

namespace SELDALOR.MSP.UserManualInstallMgr
{
        #region IConfigurationFileParser interface
        /// <summary>
        /// interface for parsing user manual configure file.
        /// </summary>
        public interface IUserManualConfgFileParser
        {
                /// <summary>
                /// Check if the file exist.
                /// </summary>
                /// <param name="title">the file title</param>
                /// <param name="culture">the file culture</param>
                /// <returns></returns>
                bool HasTitle(string title, string culture);

                /// <summary>
                /// Get the index in the configure file for the input file.
                /// </summary>
                /// <param name="manualInfo">Manual info that contains multiple culture's contents.</param>
                /// <returns>the XmlNode Index.</returns>
                int GetNodeIndex(PackageUserManualFileInfoCollection manualInfo);

                /// <summary>
                /// Check if the configure file exist.
                /// </summary>
                /// <returns></returns>
                bool ConfigurationFileExist();

                /// <summary>
                /// Get the configuration file name.
                /// </summary>
                string ConfigFileName { get; }
        }
        #endregion

        /// <summary>
        /// Stateless apart from what the base class holds; the file name given to the constructor
        /// decides which config file every query reads.
        /// </summary>
        internal class UserManualConfgFileParser : UserManualConfgFileBase, IUserManualConfgFileParser
        {

                public UserManualConfgFileParser(string fileName) : base(fileName)
                {

                }

                #region IConfigurationFileParser 成员

                /// <summary>
                /// Returns true when at least one entry under the base manual path has a Title
                /// child equal to title and a Culture child equal to culture; a file that fails to
                /// load reads as "not found" rather than throwing.
                /// </summary>
                public bool HasTitle(string title, string culture)
                {
                        //load the configure file.
                        if (!this.LoadConfigFile())
                        {
                                return false;
                        }
                        // Both predicates are appended to the same base path, so an entry must
                        // match title and culture together, e.g.
                        // base[Title='Guide'][Culture='en-US'].
                        string baseXpath = this.BuildLocalManualPath();
                        // Title and culture are written as quoted XPath string literals.
                        string fullXpath = string.Format("{0}[{1}={2}][{3}={4}]",
                                baseXpath,
                                xmlTitleName,
                                ToXPathLiteral(title),
                                xmlCultureName,
                                ToXPathLiteral(culture));
                        // The XPath is evaluated relative to the root element, so the base path is
                        // resolved from there.
                        XmlNodeList nodeList = this.Document.DocumentElement.SelectNodes(fullXpath);
                        if (nodeList.Count != 0)
                        {
                                return true;
                        }
                        else
                        {
                                return false;
                        }
                }

                /// <summary>
                /// Wraps a value as an XPath string literal, picking the quote style it doesn't
                /// contain; null is treated as an empty string, giving ''.
                /// </summary>
                private static string ToXPathLiteral(string value)
                {
                        value = value ?? string.Empty;
                        if (value.IndexOf('\'') < 0)
                        {
                                return "'" + value + "'";
                        }
                        if (value.IndexOf('"') < 0)
                        {
                                return "\"" + value + "\"";
                        }
                        // Both quote kinds are present, so the value is split at each single quote
                        // and rejoined with concat, e.g. a'b"c becomes concat('a',"'",'b"c').
                        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
                }

                /// <summary>
                /// Identifies a manual only by the first language entry in the collection: its
                /// first menu text, its title and its file name must all match. Returns the
                /// position of the matching manual among the root's child nodes, or -1 when the
                /// file can't be loaded or nothing matches.
                /// </summary>
                public int GetNodeIndex(PackageUserManualFileInfoCollection manualInfo)
                {

                        //load the configure file.
                        if (!this.LoadConfigFile())
                        {
                                return -1;
                        }

                        //get manual node.
                        string baseXpath = this.BuildLocalManualPath();
                        // The menu text is compared against the first String child of MenuTexts
                        // only, the same first segment the writer creates from the catalog
                        // caption.
                        string fullXpath = string.Format("{0}[{1}={2}][{3}={4}][{5}={6}]",
                                baseXpath,
                                xmlMenuTextsName + "/" + xmlStringName + "[1]",
                                ToXPathLiteral(manualInfo.UserManualInfoList[0].MenuTexts[0]),
                                xmlTitleName,
                                ToXPathLiteral(manualInfo.UserManualInfoList[0].FileTitle),
                                xmlFileName,
                                ToXPathLiteral(manualInfo.UserManualInfoList[0].FileName));
                        XmlNodeList nodeList = this.Document.DocumentElement.SelectNodes(fullXpath);
                        // With several matches only the first in document order is used; Item(0)
                        // returns null when the list is empty.
                        XmlNode node = nodeList.Item(0);

                        int retIndex = -1;
                        if(node == null)
                        {
                                return retIndex;
                        }

                        // Counts every child node of the root, not only elements, so comments or
                        // other nodes between manuals shift the index; RemoveManual counts the
                        // same way, keeping the two in step.
                        int currentIndex = 0;
                        foreach(XmlNode item in this.Document.DocumentElement.ChildNodes)
                        {
                                if(item.Equals(node))
                                {
                                        retIndex = currentIndex;
                                        break;
                                }
                                currentIndex++;
                        }
                        return retIndex;
                }

                /// <summary>
                /// 检查是否可以成功访问配置文件。
                /// </summary>
                /// <returns>true 表示文件存在并可以成功访问；false 表示文件不存在或无法成功访问。</returns>
                public bool ConfigurationFileExist()
                {
                        // Any exception while checking the path is reported as false, so callers
                        // see an unreachable file the same as a missing one.
                        try
                        {
                                if (File.Exists(this.SysUserManualConfigFile))
                                {
                                        return true;
                                }
                                else
                                {
                                        return false;
                                }
                        }
                        catch
                        {
                                return false;
                        }
                }

                /// <summary>
                /// 获取配置文件名。
                /// </summary>
                public string ConfigFileName
                {
                        get
                        {
                                // Returns the name kept by the base class, not the full path used
                                // by ConfigurationFileExist.
                                return this.SystemUserManualConfigFileName;
                        }
                }
                #endregion
        }
}
