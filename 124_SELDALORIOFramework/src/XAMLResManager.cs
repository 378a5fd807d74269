/*
 * Supplies localized strings for a XAML-based module package by delegating to the package resource
 * manager registered for the profile's folder. That manager is looked up once in the constructor
 * through the virtual InitPackageResourceManager and cached; when the path is blank or no manager
 * exists, string lookups return an empty string and the language list is null. The page name,
 * description ID and ResourceManager members return fixed empty or null values.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace SELDALOR.IOFramework
{
    using SELDALOR.MSP.XamlConfig;
    using SELDALOR.MSP.XamlConfig.Base;

    public class XAMLResManager : IXAMLModuleResourceMgr, IModuleResourceMgr
    {
        #region Fields

        private readonly string moduleProfileParentPath;
        private IPkgResMgr packageResourceManager; 

        #endregion
         
        #region Constructors and Destructors

        public XAMLResManager(string profilePath)
        {
            this.moduleProfileParentPath = profilePath;
            this.packageResourceManager = this.InitPackageResourceManager(); 
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Called from the constructor, so an override in a derived class runs before that class's
        /// own constructor body has executed.
        /// </summary>
        public virtual IPkgResMgr InitPackageResourceManager()
        {
            if (string.IsNullOrWhiteSpace(this.moduleProfileParentPath))
            {
                return null;
            }

            return PkgResLoaderMgr.Instance.GetPackageResMgr(this.moduleProfileParentPath);
        }

        public List<int> SupportedLanguageLcid
        {
            get
            {
                if (this.packageResourceManager != null)
                {
                    return (List<int>)this.packageResourceManager.SupportedLCIDs;
                }

                return null;
            }
        }

        public string ModuleDescriptionID
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region Public methods

        public string GetPageNameID(System.Guid pageID)
        {
            return string.Empty;
        }

        public ResourceManager GetResourceManager()
        {
            return null;
        }
         
        public string GetString(string id, CultureInfo ci)
        {
            if (this.packageResourceManager == null)
            {
                return string.Empty;
            }

            return this.packageResourceManager.GetString(id, ci);
        }

        public IPkgResMgr GetPkgResManager()
        { 
            return this.packageResourceManager;
        }

        #endregion
    }
}
