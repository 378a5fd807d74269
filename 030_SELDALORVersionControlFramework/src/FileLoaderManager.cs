/*
 * Finds an IFileLoader for one category and a requested version using MEF. Subclasses supply an
 * assembly and a directory to scan. The first GetFileLoader call composes them into Loaders, and
 * later calls reuse that result. Lookup compares each export's metadata with the category and
 * version, returns the first match, and logs a warning when none is found.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using SELDALOR.Logger;

namespace SELDALOR.VersionControlFramework
{
    public abstract class FileLoaderManager : IFileLoaderManager
    {
        ICCWLogger logger;
        readonly string loaderCategory;


        /// <summary>
        /// Set even when composition throws, so a failed scan is never retried and Loaders stays
        /// null.
        /// </summary>
        bool isComposed = false;

        protected abstract Assembly GetCatalogAssembly();

        protected abstract string GetCatalogDirectory();

        /// <summary>
        /// Filled by ComposeParts, and each export's metadata is read through
        /// IFileLoaderCapabilities.
        /// </summary>
        [ImportMany]
        Lazy<IFileLoader, IFileLoaderCapabilities>[] Loaders { get; set; }

        object syncLock = new object();
        public FileLoaderManager(string category, ICCWLogger logger = null)
        {
            this.loaderCategory = category;
            this.logger = logger;
        }

        public IFileLoader GetFileLoader(string loaderVersion)
        {
            // Only composition is serialized, so two first callers cannot scan twice.
            lock (syncLock)
            {
                Compose();
            }

            // Composition runs before this check, so even an empty version triggers the one-time
            // scan.
            if (string.IsNullOrWhiteSpace(loaderVersion))
            {
                return null;
            }

            IFileLoader fileLoader = null;
            foreach (Lazy<IFileLoader, IFileLoaderCapabilities> loader in Loaders ?? new Lazy<IFileLoader, IFileLoaderCapabilities>[0])
            {
                // Both comparisons ignore case ordinally, e.g. category "Reports" and version
                // "1.2" match an export with "REPORTS" and "1.2".
                bool isLoaderFound = string.Equals(loader.Metadata.Category, loaderCategory, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(loader.Metadata.Version, loaderVersion, StringComparison.OrdinalIgnoreCase);

                if (isLoaderFound == true)
                {
                    // Value creates the loader on first access, and the first matching export
                    // wins.
                    fileLoader = loader.Value;
                    break;
                }
            }

            if ((fileLoader == null) && (logger != null))
            {
                logger.WarnFormat(
                    "Version Control of {0}: Failed to get the loader of version {1}."
                    , loaderCategory
                    , loaderVersion
                    );
            }

            return fileLoader;
        }

        void Compose()
        {
            if (isComposed == true)
            {
                return;
            }            

            try
            {
                AggregateCatalog aggregateCatalog = new AggregateCatalog();

                Assembly assembly = GetCatalogAssembly();
                if (assembly != null)
                {
                    aggregateCatalog.Catalogs.Add(new AssemblyCatalog(assembly));
                }

                string directory = GetCatalogDirectory();
                // Directory.Exists is false for a null path, so a missing directory just skips
                // this catalog.
                if (Directory.Exists(directory) == true)
                {
                    aggregateCatalog.Catalogs.Add(new DirectoryCatalog(directory));
                }

                // Passing true makes the container thread-safe.
                CompositionContainer container = new CompositionContainer(aggregateCatalog, true);
                container.ComposeParts(this);
            }
            catch(Exception e)
            {
                if (logger != null)
                {
                    logger.ErrorFormat(
                        "Version Control of {0}: {1}."
                        , loaderCategory
                        , e.ToString()
                        );
                }
            }

            isComposed = true;
        }
    }
}
