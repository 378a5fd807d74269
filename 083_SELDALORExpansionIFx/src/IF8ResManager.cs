/*
 * Serves the same resource contract as IF4ResManager for a module with eight GUID-mapped pages
 * plus the general page. It uses the same locale IDs and resource table, its own description key
 * and its own page GUIDs. Every key it returns is meant to be resolved through the manager from
 * GetResourceManager.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using SELDALOR.Expansion.IFx;

namespace SELDALOR.Expansion.IFx
{
    class IF8ResManager:SELDALOR.IOFramework.IModuleResourceMgr
    {
        public List<int> SupportedLanguageLcid
        {
            get
            {
                // A new list is built on every read, so a caller that adds or removes entries
                // changes only its own copy.
                List<int> lcidList = new List<int>();
                lcidList.Add(1033);
                lcidList.Add(2052);
                return lcidList;
            }
        }

        public string ModuleDescriptionID
        {
            get { return "IF8Description"; }
        }
        public ResourceManager GetResourceManager()
        {
            // Each call constructs a new manager over the table IF4ResManager also reads, so
            // IFxCH0PageName through IFxCH3PageName show the same text in both modules.
            return new ResourceManager("SELDALOR.Expansion.IFx.IFxResources", typeof(IFxResources).Assembly);
        }
        public string GetPageNameID(Guid pageID)
        {
            // Only GeneralPageID is shared with IF4ResManager; the eight GUIDs below differ from
            // IF4's, so a page ID from one module gets an empty key here.
            if (pageID == SELDALOR.IOFramework.CommDefs.GeneralPageID)
            {
                return "GeneralCaption";
            }
            else if (pageID == new Guid("A72FCD83-1A82-465c-97C2-2B41DFDE993A"))
            {
                return "IFxCH0PageName";
            }
            else if (pageID == new Guid("F6EDE4BE-6AA5-4fa2-9F69-184301C0608E"))
            {
                return "IFxCH1PageName";
            }
            else if (pageID == new Guid("D72F3268-BEDB-4c38-9172-F4F4FEB3BDDA"))
            {
                return "IFxCH2PageName";
            }
            else if (pageID == new Guid("F2F0556E-27F2-4e83-9F65-E27A172EB78D"))
            {
                return "IFxCH3PageName";
            }
            else if (pageID == new Guid("A8489465-7CB9-4b69-94FD-4E349453D1B7"))
            {
                return "IFxCH4PageName";
            }
            else if (pageID == new Guid("DFCE3B6E-3FEA-4874-AA21-FD7E64AC472F"))
            {
                return "IFxCH5PageName";
            }
            else if (pageID == new Guid("A6502B1B-368A-437f-9324-55547F9CFE40"))
            {
                return "IFxCH6PageName";
            }
            else if (pageID == new Guid("39F3DC26-EA87-4c09-97B5-79FF47607FC2"))
            {
                return "IFxCH7PageName";
            }
            else
                return string.Empty;
        }
    }
}
