/*
 * Answers lookups against the manual configuration file. Each entry is a child of the root,
 * holding Language children that carry a CultureName attribute and a Title child. Every query
 * calls LoadConfigFile again, so the file is reread from disk each time and is created empty if
 * missing. HasTitle scans the entries for one culture's title. GetNodeIndex turns each entry into
 * parallel culture and title lists through ParseCulturesAndTitles, then asks
 * CompareWithUserManualInfo whether every pair appears in the package's manual list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Globalization;

namespace SELDALOR.MSP.UserManualInstallMgr
{
    public class UserManualConfgFileParser : UserManualConfgFileBase, IUserManualConfgFileParser
    {
        public UserManualConfgFileParser(string configFileName)
            : base(configFileName)
        { }

        /// <summary>
        /// Resolves the path lazily on first use; still null if the registry value is missing.
        /// </summary>
        public string ConfigFileName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SysUserManualConfigFile))
                {
                    SetSysManualConfgFilePath();
                }

                return SysUserManualConfigFile;
            }
        }

        public bool HasTitle(string title, string culture)
        {
            // A null or blank culture falls back to "en"; title comparison is ordinal and
            // case-sensitive.
            string cltName = string.IsNullOrWhiteSpace(culture) ? "en" : culture;

            if (!LoadConfigFile())
            {
                return false;
            }

            XmlElement root = Document.DocumentElement;
            // A freshly created file has an empty root, so it never reports a title.
            if (null == root || !root.HasChildNodes)
            {
                return false;
            }

            foreach (XmlNode node in root.ChildNodes)
            {
                string lclTitle = GetUserManualTitle(node as XmlElement, cltName);
                if (lclTitle.Equals(title))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the zero-based position, among the root's child nodes, of the first entry whose
        /// culture and title pairs all appear in manualInfo. It returns -1 if loading fails, the
        /// input is null, the root is empty or nothing matches. Example: with entry 0 as (en, "X")
        /// and entry 1 as (en, "Y"), (de, "Z"), a package listing en "Y" and de "Z" fails at 0 and
        /// returns 1. Extra package manuals do not stop a match, since only the entry's pairs are
        /// checked.
        /// </summary>
        public int GetNodeIndex(PackageUserManualFileInfoCollection manualInfo)
        {
            if (!LoadConfigFile())
            {
                return -1;
            }

            if (null == manualInfo || null == manualInfo.UserManualInfoList)
            {
                return -1;
            }

            XmlElement root = Document.DocumentElement;
            if (null == root || !root.HasChildNodes)
            {
                return -1;
            }

            int iRet = 0;
            foreach (XmlNode node in root.ChildNodes)
            {
                List<string> cultures = new List<string>();
                List<string> titles = new List<string>();
                ParseCulturesAndTitles(node as XmlElement, out cultures, out titles);

                bool bRes = CompareWithUserManualInfo(manualInfo, cultures, titles);

                if (bRes)
                {
                    return iRet;
                }

                // Counts every child node of the root, not only matching elements.
                iRet++;
            }

            return -1;
        }

        public bool ConfigurationFileExist()
        {
            SetSysManualConfgFilePath();
            if (null != SysUserManualConfigFile && MspIOSystem.FileExists(SysUserManualConfigFile))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike ParseCulturesAndTitles, any child carrying the CultureName attribute counts, not
        /// only Language elements. The first Title of the first matching child wins; no match
        /// yields an empty string.
        /// </summary>
        private string GetUserManualTitle(XmlElement element, string culture)
        {
            if (null == element || !element.HasChildNodes)
            {
                return string.Empty;
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                if ((node as XmlElement).HasAttribute(xmlCultureName))
                {
                    string cltName = (node as XmlElement).GetAttribute(xmlCultureName);
                    if (cltName.Equals(culture) && node.HasChildNodes)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Name.Equals(xmlTitleName))
                            {
                                string lclTitle = childNode.InnerText;
                                return lclTitle;
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps the two lists parallel: each Title child adds one pair. A Language with two Titles
        /// therefore yields two pairs with the same culture, and a Language with no Title adds
        /// nothing.
        /// </summary>
        private void ParseCulturesAndTitles(XmlElement element, out List<string> cultures, out List<string> titles)
        {
            cultures = new List<string>();
            titles = new List<string>();

            if (null == element || !element.HasChildNodes)
            {
                return;
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                string cultureName = string.Empty;
                string title = string.Empty;

                if (node.Name.Equals(xmlLanguageName))
                {
                    if ((node as XmlElement).HasAttribute(xmlCultureName))
                    {
                        cultureName = (node as XmlElement).GetAttribute(xmlCultureName);
                        if (node.HasChildNodes)
                        {
                            foreach (XmlNode childNode in node.ChildNodes)
                            {
                                if (childNode.Name.Equals(xmlTitleName))
                                {
                                    title = childNode.InnerText;
                                    cultures.Add(cultureName);
                                    titles.Add(title);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a single Language element, not an entry. When several Title children exist, the
        /// last one wins.
        /// </summary>
        private void ParseCultureAndTitle(XmlElement element, out string culture, out string title)
        {
            culture = string.Empty;
            title = string.Empty;

            if (null == element || !element.HasChildNodes)
            {
                return;
            }

            if (element.Name.Equals(xmlLanguageName))
            {
                if (element.HasAttribute(xmlCultureName))
                {
                    culture = element.GetAttribute(xmlCultureName);
                    foreach (XmlNode node in element.ChildNodes)
                    {
                        if (node.Name.Equals(xmlTitleName))
                        {
                            title = node.InnerText;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text of the first FileName child, or an empty string if there is none.
        /// </summary>
        private string ParseFileName(XmlElement element)
        {
            if (null == element || !element.HasChildNodes)
            {
                return string.Empty;
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.Name.Equals(xmlFileName))
                {
                    string fileName = node.InnerText;
                    return fileName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// An entry with no pairs never matches. Otherwise every pair must be found, and the check
        /// stops at the first miss.
        /// </summary>
        private bool CompareWithUserManualInfo(PackageUserManualFileInfoCollection manualInfo, List<string> cultures, List<string> titles)
        {
            if (cultures.Count == 0)
            {
                return false;
            }

            bool bRes = true;
            for (int i = 0; i < cultures.Count; i++)
            {
                if (!IsManualMatchLocalTitle(manualInfo, cultures[i], titles[i]))
                {
                    bRes = false;
                    break;
                }
            }

            return bRes;
        }

        /// <summary>
        /// A blank culture or title never matches. Both fields must be equal ordinally to those of
        /// one package manual.
        /// </summary>
        private bool IsManualMatchLocalTitle(PackageUserManualFileInfoCollection manualInfo, string cultureName, string title)
        {
            if (string.IsNullOrWhiteSpace(cultureName) || string.IsNullOrWhiteSpace(title))
            {
                return false;
            }

            if (null == manualInfo.UserManualInfoList)
            {
                return false;
            }

            foreach (PackageUserManualFileInfo info in manualInfo.UserManualInfoList)
            {
                if (info.CultureName.Equals(cultureName) && info.FileTitle.Equals(title))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
