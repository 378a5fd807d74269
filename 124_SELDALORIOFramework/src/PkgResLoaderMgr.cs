/*
 * Caches one package resource manager per resource folder in a process-wide singleton, building
 * each on first request from the folder's Resources.xml through the loader that XamlConfigUtility
 * picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.MSP.Utilities;
using SELDALOR.MSP.XamlConfig.Base;

namespace SELDALOR.IOFramework
{
    public class PkgResLoaderMgr
    {
        private PkgResLoaderMgr()
        {
        }

        static PkgResLoaderMgr()
        {
            Instance = new PkgResLoaderMgr();
        }

        internal static PkgResLoaderMgr Instance { get; private set; }

        /// <summary>
        /// Keys keep the casing of their first request, but lookups ignore case, so paths differing
        /// only in casing share one entry.
        /// </summary>
        private IDictionary<string, IPkgResMgr> packageResources = new Dictionary<string, IPkgResMgr>();

        public IPkgResMgr GetPackageResMgr(string resourcePath)
        {
            // Null, empty or whitespace paths yield null and are never cached.
            if (string.IsNullOrWhiteSpace(resourcePath))
            {
                return null;
            }

            var packageResourceFilter = packageResources.Where(
                packageResource =>
                string.Equals(packageResource.Key, resourcePath,
                              StringComparison.OrdinalIgnoreCase));

            // A miss builds and stores a new manager; e.g. requesting "C:\Pkg" after "c:\pkg"
            // returns the one stored for "c:\pkg".
            if (packageResourceFilter.Count() <= 0)
            {
                var tempPkgResManager = InitPackageResourceManager(resourcePath);
                packageResources.Add(resourcePath, tempPkgResManager);

                return tempPkgResManager;
            }
            var pkgResFirst = packageResourceFilter.FirstOrDefault();

            return pkgResFirst.Value;
        }

        private IPkgResMgr InitPackageResourceManager(string resourcePath)
        {
            string pkgResourcesFile = System.IO.Path.Combine(resourcePath, "Resources.xml");
            IPkgResourceLoader resourceLoader = XamlConfigUtility.GetResourceLoader(pkgResourcesFile);
            return resourceLoader.LoadPkgResource(pkgResourcesFile);
        }
    }
}
