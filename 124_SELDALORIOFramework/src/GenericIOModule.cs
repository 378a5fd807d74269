namespace SELDALOR.IOFramework.GenericProfileBasedModule
{
    using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

    /// <summary>A module defined by a generic module profile (installed module support package).</summary>
    public interface IGenericIOModule : IIOModule
    {
    }

    /// <summary>
    /// The base of the modules loaded from a generic module profile (the XAML module profiles): their catalog and
    /// vendor names are the profile's.
    /// </summary>
    abstract class GenericIOModule : IOModule, IGenericIOModule
    {
        protected GenericIOModule(IModuleCatalogInfo catalogInfo, IModule module, IModuleConfigPageMgr moduleConfigPageMgr, string profileFolderPath)
            : base(catalogInfo, module, moduleConfigPageMgr, profileFolderPath)
        {
        }
    }
}
