/*
 * Collects the DLL-based I/O modules by passing a search folder to
 * ModuleRegister.GetDLLBasedModule, which does the actual discovery.
 */
using System.Collections.Generic;
using System.IO;
using SELDALOR.MSP.ModuleProfileLoader.Base;
using System.Windows;
using System.Windows.Controls;
using SELDALOR.DataAccessor;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using System.Resources;
using System.Reflection;
using BRIROTO.Comm;
using SELDALOR.IOFramework.Properties;


namespace SELDALOR.IOFramework
{
    /// <summary>
    /// DLLModuleCatalogParser class
    /// </summary>
    public class DLLModuleCatalogParser : IModuleCatalogParser
    {
        public List<IIOModule> GetModules()
        {
            // Search the module profile files to prepare catalog for wizard selection
            string searchDir = GetSearchDirectory();
            return ModuleRegister.GetDLLBasedModule(searchDir);
        }

        /// <summary>
        /// GetSearchDirectory
        /// </summary>
        private string GetSearchDirectory()
        {
            DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(this.GetType().Assembly.Location));
            // The folder is ModulesToLoad in the parent of the directory that holds this assembly.
            // For example, an assembly in X\bin searches X\ModulesToLoad. If the assembly
            // directory has no parent, Parent is null and this line throws.
            string parentDir = Path.Combine(di.Parent.FullName.ToString(), "ModulesToLoad");
            return parentDir;
        }
    }
}
