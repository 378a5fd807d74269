/*
 * Supplies the property grid with a fixed drop-down of access-right names. The names come from the
 * global data service found through the descriptor context, are sorted, and are headed by an empty
 * entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class AccessRightsConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> pAccessRightList;

            JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService pPVCGS = context.GetService(typeof(JALROTIX.PVcGlobalDataService.Interfaces.SPVcGlobalDataService))
                           as JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService;

            // When the host provides no such service, the list falls back to empty and ends up
            // holding only the blank entry.
            if (pPVCGS != null)
                pPVCGS.GetAccessRightList(out pAccessRightList);
            else
                pAccessRightList = new List<string>();

            pAccessRightList.Sort();
            // Inserted after sorting so the empty choice is never moved away from the top.
            pAccessRightList.Insert(0, "");
            return new StandardValuesCollection(pAccessRightList);
        }

        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
