using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;

using SELDALOR.IOFramework;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.Expansion.IQx
{
    /// <summary>
    /// Supplies resource keys and localized strings for the 32-point module.
    /// </summary>
    public class IQ32ResManager : IModuleResourceMgr
    {
        #region IModuleResourceMgr Members

        /// <summary>
        /// Return supported Languages every 32bit LCID represents a unique language.The Lower 16 bits define the language identifier value.
        /// </summary>
        public List<int> SupportedLanguageLcid
        {
            get 
            {
                List<int> supportedLanguageLcids = new List<int>();

                // English language 
                supportedLanguageLcids.Add(0x0409);

                // Chinese language 
                supportedLanguageLcids.Add(0x0804);

                return supportedLanguageLcids;        
            }
        }

        /// <summary>
        /// When saving the pootprint file to .ccwf file, UIEngine will call this method to get 
        /// the localized module description.
        /// </summary>
        public string ModuleDescriptionID
        {
            get { return "IQ32Description"; }
        }

        /// <summary>
        /// When UIEngine display the configure page of a device, it will call this method to get the localized  page name.
        /// </summary>
        /// <param name="pageID">the Guid of the configure page to be displayed</param>
        /// <returns>Localized configure page name</returns>
        public string GetPageNameID(Guid pageID)
        {
            // Only the general page and the 32-point configuration page have name keys here. The
            // 16-point page ID falls through to the empty key.
            if (pageID == CommDefs.GeneralPageID)
            {
                return "GeneralCaption";
            }
            else if (pageID == new Guid(IQxConfigurePage.IQ32PageIDStr))
            {
                return "IQxConfigurationPage";
            }

            return string.Empty;
        }

        /// <summary>
        /// Get allocated resource manager.
        /// </summary>
        public ResourceManager GetResourceManager()
        {
            // A new ResourceManager is created on every call. The base name must match the
            // embedded resources in the assembly that contains IQxResources.
            return new ResourceManager(@"SELDALOR.Expansion.IQx.IQxResources", 
                        System.Reflection.Assembly.GetAssembly(typeof(IQxResources)));
        }

        #endregion
    }
}
