namespace SELDALOR.Expansion.IQx
{
    using System;
    using System.Collections.Generic;
    using System.Resources;
    using SELDALOR.IOFramework;

    /// <summary>
    /// This class manages the resources for IQ16 device
    /// </summary>
    public class IQ16ResManager : IModuleResourceMgr
    {
        /// <summary>
        /// Represents supported language's LCID(s) 
        /// </summary>
        public List<int> SupportedLanguageLcid
        {
            // A new list is built on every get, so a caller that changes it does not affect later
            // callers.
            get
            {
                // LANG_ENGLISH : 1033 , LANG_CHINESE_SIMPLIFIED: 2052
                List<int> lcids = new List<int>();
                lcids.Add(1033);
                lcids.Add(2052);
                return lcids;
            }
        }

        /// <summary>
        /// Returns the string resource ID for module Description
        /// </summary>
        public string ModuleDescriptionID
        {
            // This is a resource key, not display text. It is resolved through the ResourceManager
            // below.
            get { return "IQ16Description"; }
        }

        /// <summary>
        /// Given the page guid identifier, return the corresponding string 
        /// resource ID for the module page. 
        /// </summary>
        /// <param name="pageID">Page GUID Identifier</param>
        /// <returns>Resource ID</returns>
        /// <remarks>Every module has a unique GUID identifier associated with it.
        /// Use this to determine which GUID this call is for</remarks>
        public string GetPageNameID(Guid pageID)
        {
            // Returns resource keys, not display text. A page that is not recognized gets an empty
            // string. The configuration GUID must match the one in IQ16PageMgr.
            if (pageID == CommDefs.GeneralPageID)
                return "GeneralCaption";
            else if (pageID == new Guid("ED2DD4BF-882D-4ae1-9E64-A1AB3BD7374A"))
                return "IQxConfigurationPage";
            else
                return String.Empty;
        }

        /// <summary>
        /// Returns the appropriate ResourceManager instance
        /// The type/name argument is always in the form:
        /// RootNamespace.ResourceFileName
        /// </summary>
        /// <returns>ResourceManager object</returns>
        public ResourceManager GetResourceManager()
        {
            // A new ResourceManager is created on every call, unlike the cached
            // IQxResources.ResourceManager. The base name must match the embedded resource's full
            // name.
            return new ResourceManager("SELDALOR.Expansion.IQx.IQxResources", typeof(IQxResources).Assembly);
        }
    }
}
