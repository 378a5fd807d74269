/*
 * Supplies localization data for a module through the IOFramework resource interface. It exposes
 * two locale IDs, a description key, a ResourceManager over the embedded IFxResources table, and a
 * lookup from page GUID to caption key. Callers resolve the keys through the manager that
 * GetResourceManager returns.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using SELDALOR.Expansion.IFx;

namespace SELDALOR.Expansion.IFx
{
    class IF4ResManager:SELDALOR.IOFramework.IModuleResourceMgr
    {
        public List<int> SupportedLanguageLcid
        {
            get
            {
                List<int> lcidList = new List<int>();
                lcidList.Add(1033);
                lcidList.Add(2052);
                return lcidList;
            }
        }

        public string ModuleDescriptionID
        {
            get { return "IF4Description"; }
        }
        public ResourceManager GetResourceManager()
        {
            // The base name must match the embedded resource's full name, or string lookups
            // through this manager throw MissingManifestResourceException.
            return new ResourceManager("SELDALOR.Expansion.IFx.IFxResources", typeof(IFxResources).Assembly);
        }
        /// <summary>
        /// The general page is tested first, then four fixed GUIDs; an unknown page yields an empty
        /// key rather than null or an exception.
        /// </summary>
        public string GetPageNameID(Guid pageID)
        {
            if (pageID == SELDALOR.IOFramework.CommDefs.GeneralPageID)
            {
                return "GeneralCaption";
            }
            else if (pageID == new Guid("2D3EE24F-7183-4e3a-8677-734664DBC02F"))
            {
                return "IFxCH0PageName";
            }
            else if (pageID == new Guid("EEDDE336-BD20-4317-B536-0C072D4EF577"))
            {
                return "IFxCH1PageName";
            }
            else if (pageID == new Guid("E418CFDA-0A16-4529-9A73-DFDCF0560FC2"))
            {
                return "IFxCH2PageName";
            }
            else if (pageID == new Guid("DF393E6B-7645-4d59-AE67-0DDA5EE791B6"))
            {
                return "IFxCH3PageName";
            }
            else
                return string.Empty;
        }
    }
}
