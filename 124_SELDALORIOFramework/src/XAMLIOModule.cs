namespace SELDALOR.IOFramework
{
    using System.Collections.Generic;
    using SELDALOR.MSP.ModuleProfileLoader.Base;
    using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

    /// <summary>
    /// An IO module loaded from a XAML module profile: the module information of IOModule plus the
    /// profile's location and its feature pages.
    /// </summary>
    class XAMLIOModule : GenericProfileBasedModule.GenericIOModule, IXAMLIOModule
    {
        private readonly IXamlModule xamlModule_;

        public XAMLIOModule(IModuleCatalogInfo catalogInfo, IXamlModule module, string profileFolderPath,
            string moduleProfilePath, IModuleConfigPageMgr moduleConfigPageMgr)
            : base(catalogInfo, module, moduleConfigPageMgr, profileFolderPath)
        {
            this.xamlModule_ = module;
            this.ModuleProfilePath = moduleProfilePath;
        }

        public string ModuleProfilePath { get; private set; }

        public List<IFeaturePageDef> FeaturePages
        {
            // Null when the module passed in was null, so callers must handle a null list.
            get { return this.xamlModule_ == null ? null : this.xamlModule_.FeaturePages; }
        }

        /// <summary>
        /// The clone gets a new catalog info built from this module's values and no config page
        /// manager. It holds the same XAML module reference as this one.
        /// </summary>
        public new IIOModule Clone()
        {
            IModuleCatalogInfo mci = new ModuleCatalogInfo(this.CatalogName, this.Category, this.Description, this.ModuleIcon);
            return new XAMLIOModule(mci, this.xamlModule_, this.ProfileFolderPath, this.ModuleProfilePath, null);
        }
    }
}
