/*
 * Finds the module catalog in a ModulesToLoad folder next to the folder that holds this assembly,
 * and passes that path to ModuleRegister.GetXMLBasedModule to build the module list.
 */
using System.Collections.Generic;
using System.IO;

namespace SELDALOR.IOFramework
{
    public class XAMLModuleCatalogParser : IModuleCatalogParser
    {
        public List<IIOModule> GetModules()
        {
            string searchDirectory = GetSearchDirectory();
            return ModuleRegister.GetXMLBasedModule(searchDirectory);
        }

        private string GetSearchDirectory()
        {
            var di = new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location));
            // This uses the parent of the assembly's directory, so an assembly in app/bin gives
            // app/ModulesToLoad.
            string strDefaultCatalogDirectory = Path.Combine(di.Parent.FullName.ToString(), "ModulesToLoad");

            return strDefaultCatalogDirectory;
        }
    }
}
