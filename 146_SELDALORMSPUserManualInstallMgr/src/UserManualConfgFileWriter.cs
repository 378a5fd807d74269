/*
 * Edits the same XML config file that the parser reads. AppendNewManual adds one Manual element at
 * the end of the root, with one Language element per culture in the collection. RemoveManual
 * deletes the root child at a given position. Every call reloads the file through the base class
 * first and, after a change, saves the whole Document back to SysUserManualConfigFile. Each
 * Language element gets a culture attribute followed by MenuTexts, Title and File children.
 * MenuTexts is filled by splitting a catalog caption, chosen by culture and module type, on ';'.
 */
using SELDALOR.MSP.PackageToolBase;
using System;
using System.IO;
using System.Xml;

namespace SELDALOR.MSP.UserManualInstallMgr
{
    /// <summary>
    /// 帮助信息配置文件写操作类。
    /// </summary>
    public class UserManualConfgFileWriter : UserManualConfgFileBase, IUserManualConfgFileWriter
    {
        /// <summary>
        /// Caption used when no culture or module type matches; GenerateNewMenuTextsElement treats
        /// this exact value as "no menu texts" and leaves MenuTexts empty.
        /// </summary>
        private const string defaultCatalog = ";";

        #region IConfigurationFileWriter 成员

        /// <summary>
        /// 初始化 UserManualConfgFileWriter 类的新实例。
        /// </summary>
        /// <param name="configFileName">帮助信息的配置文件名。</param>
        public UserManualConfgFileWriter(string configFileName) : base(configFileName)
        { }

        /// <summary>
        /// 将指定的帮助信息添加到帮助信息配置文件中。
        /// </summary>
        /// <param name="newUserManual">所有要添加帮助信息的集合对象。</param>
        /// <param name="type">模块类型。</param>
        /// <returns>true 表示添加成功；false 表示添加失败。</returns>
        public bool AppendNewManual(PackageUserManualFileInfoCollection newUserManual, ModuleType type)
        {
            // load system config file.
            if (!this.LoadConfigFile())
            {
                // The file is loaded before the arguments are checked, so a load failure is
                // reported even for a null collection or an Invalid type.
                return false;
            }
            if (newUserManual == null || type == ModuleType.Invalid)
            {
                return false;
            }
            // get root node.
            XmlElement xEmtRoot = this.Document.DocumentElement;
            // create new manual element.
            XmlElement xEmtNewManual = this.Document.CreateElement(xmlManualName);

            // The Manual element is attached to the root before its language children are added,
            // so it always ends up as the last child of the root.
            xEmtRoot.AppendChild(xEmtNewManual);
            // Language elements keep the order of UserManualInfoList, so the first culture in the
            // list becomes the first entry, which is the one GetNodeIndex later matches on.
            foreach (PackageUserManualFileInfo localManual in newUserManual.UserManualInfoList)
            {
                XmlElement newLanguageElement = this.GenerateLocalManualElement(localManual, type);
                xEmtNewManual.AppendChild(newLanguageElement);
            }
            // Nothing is written to disk until every language element is built; an exception while
            // building leaves the file unchanged.
            this.Document.Save(this.SysUserManualConfigFile);
            return true;
        }

        /// <summary>
        /// 从帮助信息配置文件中移除指定索引指向的帮助文件信息。
        /// </summary>
        /// <param name="index">帮助文件信息所处的索引号。</param>
        /// <returns>true 表示移除成功；false 表示移除失败。</returns>
        public bool RemoveManual(int index)
        {
            // load system config file.
            if (!this.LoadConfigFile())
            {
                return false;
            }
            // Removal works only on a Document that was just loaded successfully.
            XmlElement xEmtRootElement = this.Document.DocumentElement;
            // if no content can be removed.
            if (xEmtRootElement == null || !xEmtRootElement.HasChildNodes)
            {
                // A missing root or one with no children counts as success, so removing from an
                // empty catalog is not an error.
                return true;
            }
            // Positions count every child node of the root, matching how GetNodeIndex numbers
            // them.
            int current = 0;
            foreach (XmlNode node in xEmtRootElement.ChildNodes)
            {
                if (current == index)
                {
                    // The loop returns right after the removal, so the collection is not
                    // enumerated again after it changes.
                    xEmtRootElement.RemoveChild(node);
                    this.Document.Save(this.SysUserManualConfigFile);
                    return true;
                }
                current++;
            }
            // Reached when index is negative or past the last child, e.g. -1 from GetNodeIndex or
            // 3 with three children; the file is not saved.
            return false;
        }
        #endregion

        /// <summary>
        /// Builds one Language element with the culture attribute and then MenuTexts, Title and
        /// File in that order, the element names the parser's XPath queries use.
        /// </summary>
        private XmlElement GenerateLocalManualElement(PackageUserManualFileInfo localManual, ModuleType type)
        {
            XmlElement newLanguageElement = this.Document.CreateElement(xmlLanguageName);
            
            // set language element's culture attribute.
            newLanguageElement.SetAttribute(xmlCultureName, localManual.CultureName);

            // create menu texts element
            XmlElement xEmtMenuTexts = this.GenerateNewMenuTextsElement(localManual, type);
            newLanguageElement.AppendChild(xEmtMenuTexts);

            // create Title element.
            XmlElement xEmtTitle = this.GenerateNewTitleElement(localManual);
            newLanguageElement.AppendChild(xEmtTitle);

            // create File element.
            XmlElement xEmtFile = this.GenerateNewFileElement(localManual);
            newLanguageElement.AppendChild(xEmtFile);

            return newLanguageElement;
        }

        /// <summary>
        /// 根据模块类型生成菜单目录字符串。
        /// </summary>
        /// <param name="localManualInfo">帮助文件信息。</param>
        /// <param name="type">模块类型。</param>
        /// <returns>用于显示帮助文件信息的菜单字符串数组。</returns>
        private XmlElement GenerateNewMenuTextsElement(PackageUserManualFileInfo localManualInfo, ModuleType type)
        {
            XmlElement xEmtMenus = this.Document.CreateElement(xmlMenuTextsName);
            // The caption is a ';'-separated menu path that comes from GetCatalogCaption.
            string strCatalog = this.GetCatalogCaption(localManualInfo.CultureName, type);

            // if catalog caption is empty string.
            if (strCatalog.Equals(defaultCatalog))
            {
                // No String children are added here, so such a manual has an empty MenuTexts
                // element.
                return xEmtMenus;
            }

            // Each pass cuts off the text before the next ';' as one String element. For "A;B;"
            // this gives A and B and leaves an empty rest. For "A;;B" it gives A, an empty String,
            // and then B, which is added after the loop.
            int index = 0;
            while (true)
            {
                index = strCatalog.IndexOf(';');
                if (index == -1)
                {
                    break;
                }
                //When there are multiple ";",MenuTexts element will not add this ";".
                int length = index;
                XmlElement xEmtCatalog = this.Document.CreateElement(xmlStringName);
                xEmtCatalog.InnerText = strCatalog.Substring(0, length);
                xEmtMenus.AppendChild(xEmtCatalog);
                // Drops the consumed segment and its ';' so the next pass starts at the following
                // segment.
                strCatalog = strCatalog.Substring(index + 1);
            }

            // The text after the last ';' becomes the final segment; it is skipped when the
            // caption ends with ';'.
            if (!strCatalog.Equals(string.Empty))
            {
                XmlElement xEmtCatalog = this.Document.CreateElement(xmlStringName);
                xEmtCatalog.InnerText = strCatalog;
                xEmtMenus.AppendChild(xEmtCatalog);
            }

            return xEmtMenus;
        }

        private XmlElement GenerateNewTitleElement(PackageUserManualFileInfo localManualInfo)
        {
            XmlElement xEmt = this.Document.CreateElement(xmlTitleName);
            xEmt.InnerText = localManualInfo.FileTitle;
            return xEmt;
        }

        private XmlElement GenerateNewFileElement(PackageUserManualFileInfo localManualInfo)
        {
            XmlElement xEmt = this.Document.CreateElement(xmlFileName);
            xEmt.InnerText = localManualInfo.FileName;
            return xEmt;
        }

        /// <summary>
        /// Maps culture and module type to a catalog caption from UserManualCatalogResource,
        /// matching culture names exactly and case-sensitively. Types other than PlugIn and
        /// Expansion, unknown cultures and blank culture names all yield ";".
        /// </summary>
        private string GetCatalogCaption(string cultureName, ModuleType type)
        {
            string catalog = defaultCatalog;
            // if culture name is null or empty.
            if (string.IsNullOrWhiteSpace(cultureName))
            {
                return defaultCatalog;
            }

            // PlugIn has captions for seven cultures, including pt-BR.
            if (type == ModuleType.PlugIn)
            {
                switch (cultureName)
                {
                    case ("en-US"):
                        catalog = UserManualCatalogResource.EnMenuCatalogPlugIn;
                        break;
                    case ("de-DE"):
                        catalog = UserManualCatalogResource.DeMenuCatalogPlugIn;
                        break;
                    case ("es-ES"):
                        catalog = UserManualCatalogResource.EsMenuCatalogPlugIn;
                        break;
                    case ("it-IT"):
                        catalog = UserManualCatalogResource.ItMenuCatalogPlugIn;
                        break;
                    case ("fr-FR"):
                        catalog = UserManualCatalogResource.FrMenuCatalogPlugIn;
                        break;
                    case ("zh-CN"):
                        catalog = UserManualCatalogResource.ZhMenuCatalogPlugIn;
                        break;
                    case ("pt-BR"):
                        catalog = UserManualCatalogResource.PtMenuCatalogPlugIn;
                        break;
                    default:
                        break;
                }
            }
            else if (type == ModuleType.Expansion)
            {
                // Expansion has captions for six cultures; pt-BR falls to the default here and
                // gets ";".
                switch (cultureName)
                {
                    case ("en-US"):
                        catalog = UserManualCatalogResource.EnMenuCatalogExp;
                        break;
                    case ("de-DE"):
                        catalog = UserManualCatalogResource.DeMenuCatalogExp;
                        break;
                    case ("es-ES"):
                        catalog = UserManualCatalogResource.EsMenuCatalogExp;
                        break;
                    case ("it-IT"):
                        catalog = UserManualCatalogResource.ItMenuCatalogExp;
                        break;
                    case ("fr-FR"):
                        catalog = UserManualCatalogResource.FrMenuCatalogExp;
                        break;
                    case ("zh-CN"):
                        catalog = UserManualCatalogResource.ZhMenuCatalogExp;
                        break;
                    default:
                        break;
                }
            }


            return catalog;
        }

    }
}
