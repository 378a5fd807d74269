namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using System.Collections.Generic;

    /// <summary>
    /// Base for embedded IO converters; subclasses map a source IO configuration to each target
    /// model.
    /// </summary>
    public abstract class Micro800EmbeddedIOConfig
    {
        /// <summary>
        /// Source configuration object
        /// </summary>
        protected IOConfig srcCipObj;
        /// <summary>
        /// Source controller info
        /// </summary>
        protected ControllerTDBInfo srcTDBInfo;

        /// <summary>
        /// Codes are the debounce constants produced by FilterToDebounce; list membership decides
        /// which codes a group accepts.
        /// </summary>
        private static byte[] _InputDebounce_AC_DC = {
               0,  // No Debounce
               1,  // Invalid
               2,  // 100us
               3,  // 500us
               4,  // 1ms
               5,  // 2ms
               6,  // 5ms
               7   // 10ms
           };

        private static byte[] _InputDebounce_DC_Only = {
                    0,  // No Debounce
                    1,  // Invalid
                    2,  // 100us
                    3,  // 500us
                    4   // 1ms
           };

        private static byte[] _InputDebounce_AC_Only = {
                    0,  // No Debounce
                    5,  // 2ms
                    6,  // 5ms
                    7   // 10ms
           };

        /// <summary>
        /// Lists built once per instance so GetValidInputDebounce can test membership.
        /// </summary>
        private List<byte> dcOnly = new List<byte>(_InputDebounce_DC_Only);
        private List<byte> acOnly = new List<byte>(_InputDebounce_AC_Only);
        private List<byte> ac_dc = new List<byte>(_InputDebounce_AC_DC);

        /// <summary>
        /// Converter to Micro820
        /// </summary>
        /// <param name="destCipObj">Target config object</param>
        /// <param name="destTDBInfo">Target controller info, e.g. catalogId for device</param>
        /// <returns>Converted info</returns>
        public abstract List<OutputMessage> ToMicro820(IOConfig destCipObj, ControllerTDBInfo destTDBInfo);
        /// <summary>
        /// Converter to Micro830
        /// </summary>
        /// <param name="destCipObj">Target config object</param>
        /// <param name="destTDBInfo">Target controller info, e.g. catalogId for device</param>
        /// <returns>Converted info</returns>
        public abstract List<OutputMessage> ToMicro830(IOConfig destCipObj, ControllerTDBInfo destTDBInfo);
        
        /// <summary>
        /// Transform a device filter to input debounce constant, 1-1 mapping.
        /// </summary>
        /// <param name="filter">input filter</param>
        /// <returns>debounce equivalent</returns>
        protected byte FilterToDebounce(ushort filter)
        {
            // Unlisted filter values give debounce 0.
            byte debounce = 0;
            switch (filter)
            {
                case (ushort)InputFilterConfigurationElement.eInputFilter._100uS: debounce = 2; break;
                case (ushort)InputFilterConfigurationElement.eInputFilter._500uS: debounce = 3; break;
                case (ushort)InputFilterConfigurationElement.eInputFilter._1mS: debounce = 4; break;
                case (ushort)InputFilterConfigurationElement.eInputFilter._2mS: debounce = 5; break;
                case (ushort)InputFilterConfigurationElement.eInputFilter._5mS: debounce = 6; break;
                case (ushort)InputFilterConfigurationElement.eInputFilter._10mS: debounce = 7; break;
                default: filter = 0; break;
            }

            return debounce;
        }

        /// <summary>
        /// Transform debounce to device filter, 1-1 mapping.
        /// </summary>
        /// <param name="debounce">debounce</param>
        /// <returns>input filter</returns>
        protected ushort DebounceToFilter(byte debounce)
        {
            // Unlisted debounce values, including 1, give filter 0.
            InputFilterConfigurationElement.eInputFilter filter = 0;
            switch (debounce)
            {
                case 2: filter = InputFilterConfigurationElement.eInputFilter._100uS; break;
                case 3: filter = InputFilterConfigurationElement.eInputFilter._500uS; break;
                case 4: filter = InputFilterConfigurationElement.eInputFilter._1mS; break;
                case 5: filter = InputFilterConfigurationElement.eInputFilter._2mS; break;
                case 6: filter = InputFilterConfigurationElement.eInputFilter._5mS; break;
                case 7: filter = InputFilterConfigurationElement.eInputFilter._10mS; break;
                default: filter = 0; break;
            }

            return (ushort)filter;
        }

        /// <summary>
        /// Get valid input debounce for target base on group index.
        /// Invalid debounce will need to reset to default, and send message.
        /// </summary>
        /// <param name="inputDebounce">Input debounce</param>
        /// <param name="groupIndex">Debounce group index</param>
        /// <param name="resetToDefault">Flag indicating to reset debounce to default</param>
        /// <returns>Valid debounce</returns>
        protected byte GetValidInputDebounce(byte inputDebounce, int groupIndex, out bool resetToDefault)
        {
            resetToDefault = false;

            // DC only
            if (groupIndex < 2)
            {
                if (dcOnly.Exists(i => i == inputDebounce))
                {
                    return inputDebounce;
                }
            }

            // The catalog id decides which code list applies to groups 2 and above.
            var cid = ControllerChangeHelper.GetControllerCatalogID();

            // AC only
            if (groupIndex >= 2)
            {
                // "AWB" catalogs accept 0 and 5 to 7; "QBB" or "QWB" accept 0 to 7; any other
                // catalog resets every code in these groups.
                if (cid.Contains("AWB"))
                {
                    if (acOnly.Exists(i => i == inputDebounce))
                    {
                        return inputDebounce;
                    }
                }
                else if (cid.Contains("QBB") || cid.Contains("QWB"))
                {
                    if (ac_dc.Exists(i => i == inputDebounce))
                    {
                        return inputDebounce;
                    }
                }
            }

            // Invalid debounce, reset to default now
            resetToDefault = true;

            return 0;
        }
    }
}
