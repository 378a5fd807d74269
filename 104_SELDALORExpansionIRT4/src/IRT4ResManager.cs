/*
 * Supplies the IRT4 module's localization details to the framework: the languages it offers, the
 * resource key for its description, a ResourceManager over the embedded IRT4Resources strings, and
 * resource keys for its page captions. Every string returned here is a resource key, not display
 * text.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;

namespace SELDALOR.Expansion.IRT4
{
    internal class IRT4ResManager : SELDALOR.IOFramework.IModuleResourceMgr
    {
        public List<int> SupportedLanguageLcid
        {
            get
            {
                // A new list is built on each read, so a caller that changes it does not affect
                // later reads; 1033 is English (US) and 2052 is Chinese (Simplified).
                List<int> supportLCIDs = new List<int>();
                supportLCIDs.Add(1033);
                supportLCIDs.Add(2052);
                return supportLCIDs;
            } 
        }

        public string ModuleDescriptionID
        {
            get { return "IRT4Description"; }
        }
        
        /// <summary>
        /// Return the resource manger which manager the string based on current culture
        /// </summary>
        public ResourceManager GetResourceManager()
        {
            // A new manager is created on every call. The base name must match the embedded
            // resource's full name, or string lookups throw MissingManifestResourceException.
            return new ResourceManager("SELDALOR.Expansion.IRT4.IRT4Resources", typeof(IRT4Resources).Assembly);
        }

        /// <summary>
        /// according to the page ID to return the corresponding name of the page  
        /// </summary>
        public string GetPageNameID(Guid pageID)
        {
            // Guids compare by value, so a freshly constructed Guid with the same text matches.
            if (pageID == SELDALOR.IOFramework.CommDefs.GeneralPageID)
            {
                return "GeneralCaption";
            }
            else if (pageID == new Guid("B7383479-D099-4451-8E17-062D64936119"))
            {
                return "IRT4CH0PageName";
            }
            else if (pageID == new Guid("89D647E4-D8FC-40E8-8DFB-A70D9A3A946E"))
            {
                return "IRT4CH1PageName";
            }
            else if (pageID == new Guid("275049C9-7A0C-4A6D-BBDC-633CBCEFB9F2"))
            {
                return "IRT4CH2PageName";
            }
            else if (pageID == new Guid("75FDA9F5-0B19-42E1-942B-EF2EEF464BC9"))
            {
                return "IRT4CH3PageName";
            }
            // An unrecognized page ID yields an empty key rather than null or an exception.
            return string.Empty;
        }
    }
}
