/*
 * Offers a fixed drop-down of tag names from the global data service, preceded by two fixed
 * entries.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class TagConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> _tags;

            JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService pPVCGS = context.GetService(typeof(JALROTIX.PVcGlobalDataService.Interfaces.SPVcGlobalDataService))
                           as JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService;

            if (pPVCGS != null)
                pPVCGS.GetTagList(out _tags);
            else
                _tags = new List<string>();

            _tags.Insert(0, PVcPanelDeviceLibStrRes.NewTag);
            // Inserting at index 0 twice puts the empty entry first and the NewTag resource text
            // second, ahead of the service's tags in their given order. Without a service, only
            // these two entries remain.
            _tags.Insert(0, "");
            
            return new StandardValuesCollection(_tags);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
