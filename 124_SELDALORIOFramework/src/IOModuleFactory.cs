/*
 * Turns a module profile XML element into a list of IO modules. The profile's version string is
 * read first and used to get a loader from the loader manager singleton. That loader parses the
 * element into module descriptions. Each description that is a XAML or DLL module is then wrapped
 * in an IO module object, together with its catalog info, directory and names taken from the
 * profile provider.
 */
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using SELDALOR.Logger;
using SELDALOR.MSP.ModuleProfileLoader;
using SELDALOR.MSP.ModuleProfileLoader.Base;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SELDALOR.IOFramework
{
    internal static class IOModuleFactory
    {
        /// <summary>
        /// The version must be read before loading, because it picks which loader parses the same
        /// root element.
        /// </summary>
        internal static List<IIOModule> GetIOModules(XElement moduleProfileRoot,IModuleConfigPageMgr moduleMgr,IModuleProfileProvider profileProvider)
        {
            string version = GetModuleProfileVersion(moduleProfileRoot);
            IList<IModule> modules = GetModuleListFromModuleProfile(version,moduleProfileRoot);
            return FormatIIOModuleList(modules,moduleMgr,profileProvider);
        }

        private static string GetModuleProfileVersion(XElement moduleProfileRoot)
        {
            return ModuleProfileUtilities.GetProfileFileVersion(logger, moduleProfileRoot);
        }

        private static IList<IModule> GetModuleListFromModuleProfile(string moduleProfileVer, XElement moduleProfileRoot)
        {
            var fileLoader = MSPModuleProfileLoaderManager.Instance;
            // The loader is looked up by the version string; the result is cast to the module
            // loader interface with 'as'.
            var moduleLoader = fileLoader.GetFileLoader(moduleProfileVer) as IModuleProfileLoader;
            return moduleLoader.GetModuleProfiles(moduleProfileRoot);
        }

        private static List<IIOModule> FormatIIOModuleList(IList<IModule> modules,IModuleConfigPageMgr moduleMgr,IModuleProfileProvider profileProvider)
        { 
            List<IIOModule> moduleList = new List<IIOModule>();
            // A null module list gives an empty list, not null, so callers can iterate the result
            // directly.
            if (modules == null)
                return moduleList;
            foreach (var module in modules)
            {
                // The two type checks are independent, so a module implementing both interfaces is
                // added once per match. A module implementing neither is skipped.
                if (module is IXamlModule)
                {
                    moduleList.Add(FormatXamlIoModule(module as IXamlModule, moduleMgr, profileProvider as IXamlModuleProfileProvider));
                }
                if (module is IDllModule)
                {
                    moduleList.Add(FormatDllIoModule(module as IDllModule, moduleMgr, profileProvider as IDllModuleProfileProvider));
                }
            }            
            return moduleList;
        }

        private static IIOModule FormatDllIoModule(IDllModule module, IModuleConfigPageMgr moduleMgr, IDllModuleProfileProvider profileProvider)
        {
            // The directory and the assembly and class names come from the provider, not from the
            // module itself.
            string modulePath = profileProvider.ProfileDirectory;
            string assemblyFullName = profileProvider.AssemblyFullName;
            string configPageMgrClassName = profileProvider.ConfigPageMgrClassName;
            var ioModule = new DLLIOModule(GetModuleCatalogInfo(module), module, assemblyFullName, configPageMgrClassName, modulePath, moduleMgr);
            return ioModule;
        }

        private static IIOModule FormatXamlIoModule(IXamlModule module, IModuleConfigPageMgr moduleMgr, IXamlModuleProfileProvider profileProvider)
        {
            string modulePath = profileProvider.ProfileDirectory;
            string profileFullName = profileProvider.ProfileFullName;
            var ioModule = new XAMLIOModule(GetModuleCatalogInfo(module), module, modulePath, profileFullName, moduleMgr);
            return ioModule;
        }

        private static IModuleCatalogInfo GetModuleCatalogInfo(IDllModule module)
        {            
            // The category is derived from module type, product type and the input and output
            // channel counts.
            Categories category = ModuleProfileUtility.GetCategory(module.IdentityInfo.ModuleType, module.IdentityInfo.ProductType, module.ChannelInfo.NumOfInputs, module.ChannelInfo.NumOfOutputs);
            // The DLL variant passes ProductDescription, while the XAML variant passes
            // ProductDescriptionId. Both pass null as the last argument.
            var ioModuleCatalogInfo = new ModuleCatalogInfo(module.IdentityInfo.CatalogName, category, module.ProductDescription, null);            
            return ioModuleCatalogInfo;
        }

        private static IModuleCatalogInfo GetModuleCatalogInfo(IXamlModule module)
        {
            Categories category = ModuleProfileUtility.GetCategory(module.IdentityInfo.ModuleType, module.IdentityInfo.ProductType, module.ChannelInfo.NumOfInputs, module.ChannelInfo.NumOfOutputs);
            var ioModuleCatalogInfo = new ModuleCatalogInfo(module.IdentityInfo.CatalogName, category, module.ProductDescriptionId, null);
            return ioModuleCatalogInfo;
        }

        /// <summary>
        /// The logger is named after the declaring type found through reflection, which here is
        /// this factory class.
        /// </summary>
        private static readonly CCWLogger logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
