/*
 * Shows screen numbers as display names in the property grid and turns a chosen name back into its
 * number. GetStandardValues fetches the numbers from the global data service and remembers its
 * context in m_Context. ConvertTo falls back on that context when called with a null one, so names
 * resolve in that case only after the drop-down has been built once. Zero stands for no screen and
 * is shown as an empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using System.Globalization;
using JALROTIX.PVcGlobalDataService.Interfaces;

namespace JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters
{
    public class ScreenNumberConverter : UInt32Converter
    {
        /// <summary>
        /// The last context seen by GetStandardValues, reused by later ConvertTo calls on this
        /// converter instance.
        /// </summary>
        private ITypeDescriptorContext m_Context;

        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {

            if (value is string)
            {
                string strVal = (string)value;

                uint iVal = 0;
                int iSepPos = strVal.IndexOf("-");
                // Takes the text before the first dash: "12-Main" has its dash at index 2 and
                // yields 12. Text with no dash, a leading dash or a non-numeric prefix yields 0.
                if (iSepPos > 0)
                    uint.TryParse(strVal.Substring(0, strVal.IndexOf("-")), out iVal);
                else
                    iVal = 0;
                return iVal;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                IPVcGlobalDataService globalDataService = null;

                if (context != null)
                {
                    globalDataService = context.GetService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;

                }
                else if (m_Context != null)
                {
                    globalDataService = m_Context.GetService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;
                }

                string strVal = string.Empty;
                uint uintVal = System.Convert.ToUInt32(value);

                // Zero and a missing service both leave the empty string, so screen 0 appears
                // blank.
                if (globalDataService != null && uintVal > 0)
                    strVal = globalDataService.GetScreenDisplayName(uintVal);
                return strVal;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            m_Context = context;

            List<uint> screenNumberList;

            JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService pPVCGS = context.GetService(typeof(JALROTIX.PVcGlobalDataService.Interfaces.SPVcGlobalDataService))
                           as JALROTIX.PVcGlobalDataService.Interfaces.IPVcGlobalDataService;

            if (pPVCGS != null)
                pPVCGS.GetScreenNumberList(out screenNumberList);
            else
                screenNumberList = new List<uint>();
            // 0 is added as the no-screen choice; after sorting it stays first, since no uint is
            // smaller.
            screenNumberList.Insert(0, 0);
            screenNumberList.Sort();

            return new StandardValuesCollection(screenNumberList);
        }
    }
}
