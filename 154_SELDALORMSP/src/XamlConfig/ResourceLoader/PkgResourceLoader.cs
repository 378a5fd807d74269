/*
 * Exported under ResourceLoaderFactory's category, so that factory can find it. Each
 * LoadPkgResource call builds a new PkgResMgr, which reads the resource files at once.
 */
using System;
using SELDALOR.VersionControlFramework;
using SELDALOR.MSP.XamlConfig.Base;


namespace SELDALOR.MSP.XamlConfig.ResourceLoader
{
    [FileLoaderExport(Category = ResourceLoaderFactory.CategoryName, Name = "PkgResourceLoader v1.0", Version = "1.0")]
    public class PkgResourceLoader : IPkgResourceLoader, IFileLoader
    {
        #region IFileLoader members

        public IPkgResMgr LoadPkgResource(string file)
        {
            return new PkgResMgr(file);
        }

        #endregion
    }
}
