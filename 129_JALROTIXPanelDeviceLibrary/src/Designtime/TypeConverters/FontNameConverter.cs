/*
 * Fills a fixed drop-down of font names from the global data service reached through the
 * descriptor context.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class FontNameConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> pFontList;

            JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService pPVCGS = context.GetService(typeof(JALROTIX.PVcGlobalDataService.Interfaces.SPVcGlobalDataService))
               as JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService;

            // Unlike the access-right and tag lists, the names are passed on in the order the
            // service gives them, with no blank entry added. An absent service yields an empty
            // list.
            if (pPVCGS != null)
                pPVCGS.GetFontList(out pFontList);
            else
                pFontList = new List<string>();

            return new StandardValuesCollection(pFontList);
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
