/*
 * Supplies localized resources to the framework: the supported language LCIDs, the resource key
 * for the module description, a ResourceManager over the embedded OF4Resources, and the resource
 * key for each page's name. The page GUIDs here must match those in OF4PageMgr.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using SELDALOR.IOFramework;

namespace SELDALOR.Expansion.OF4
{
    internal class OF4ResManager : IModuleResourceMgr
    {
        public List<int> SupportedLanguageLcid
        {
            get 
            {
                // Builds a new list on each read. 1033 and 2052 are the Windows LCIDs for US
                // English and Simplified Chinese.
                List<int> tmpLangID = new List<int>();

#region en_US
                tmpLangID.Add(1033);        //displayed and chosen as English language
#endregion en_US

#region zh
                tmpLangID.Add(2052);        //displayed and chosen as Chinese language.
#endregion zh

                return tmpLangID;
            }
        }

        public string ModuleDescriptionID
        {
            get 
            { 
                return @"OF4Description"; 
            }
        }

        public ResourceManager GetResourceManager()
        {
            // Creates a new manager on each call. The base name must match the embedded resource
            // name in the OF4Resources assembly.
            return new ResourceManager(@"SELDALOR.Expansion.OF4.OF4Resources", typeof(OF4Resources).Assembly);
        }

        public string GetPageNameID(Guid pageID)
        {
            // Returns a resource key, not a display string. Unknown GUIDs give an empty string.
            if (pageID == CommDefs.GeneralPageID)
            {
                return @"GeneralCaption";
            }
            else if (pageID == new Guid(@"021912DA-A320-4DF3-90AF-4F456AFA66F6"))
            {
                // Define four channel configuration pages. CH0/CH1/CH2/CH3
                return @"OF4CH0PageName";
            }
            else if (pageID == new Guid(@"2B9184DA-46F2-456A-A6C4-C0F9AD52AA85"))
            {
                return @"OF4CH1PageName";            
            }
            else if (pageID == new Guid(@"465C3B8D-3115-460B-A647-19F4D15A2FDF"))
            {
                return @"OF4CH2PageName";
            }
            else if (pageID == new Guid(@"F23CEEDC-DD24-44CA-B599-F8D12A5725AC"))
            {
                return @"OF4CH3PageName";
            }
            else 
            {
                return string.Empty;
            }
        }
    }
}
