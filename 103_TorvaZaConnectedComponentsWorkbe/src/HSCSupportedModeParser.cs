using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Wraps the plug-in support value read from the controller. Exact text is matched against "0",
    /// "1" and "3"; only the feedback check reads it as a number.
    /// </summary>
    public class HSCSupportedModeParser
    {
        private string plugInSupportValue = string.Empty;

        /// <summary>
        /// "0" and "1" are matched as exact text, so a padded value such as " 1" does not equal
        /// them.
        /// </summary>
        private const string NotSupportHSCPlugInValue = "0";
        private const string OnlySupportIdentificationValue = "1";
        private const string SupportFBAndIdentificationValue = "3";

        public HSCSupportedModeParser(string plugInSupportValue)
        {
            this.plugInSupportValue = plugInSupportValue;
        }

        /// <summary>
        /// Tells if the current connected controller supports the Motion Resource from software package perspective.
        /// </summary>
        /// <returns></returns>
        public bool IsMotionSupported()
        {
            //Not having PlugIn Support Info dosn't signify anything. Defaulting to Not Supported.
            if (string.IsNullOrWhiteSpace(plugInSupportValue))
                return false;

            // Any non-blank value other than exact "0" counts as supported, including "1", "3" and
            // values with no known meaning.
            return !string.Equals(plugInSupportValue, NotSupportHSCPlugInValue, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tells if the current connected controller supports the Motion Resource in Identification Mode Only.
        /// </summary>
        /// <returns></returns>
        public bool IsIdentificationOnlySupported()
        {
            // Needs no blank check: a null or blank value never equals "1", so the result is
            // false.
            return string.Equals(plugInSupportValue, OnlySupportIdentificationValue, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tells if the current connected controller supports the Motion Resource Feeback Mode.
        /// </summary>
        /// <returns></returns>
        public bool IsFeedbackModeSupported()
        {
            //Not having PlugIn Support Info dosn't signify anything. Defaulting to Not Supported.
            if (string.IsNullOrWhiteSpace(plugInSupportValue))
                return false;

            // Reads the value as a number, so padded text such as " 3" can still match here even
            // though the text comparisons would miss it.
            int intValue = Utility.Int16Parse(plugInSupportValue);

            // Tests bit 1 (value 2): "3" gives true and "1" gives false.
            return ((intValue & (1 << 1)) == 0) ? false : true;
        }

        /// <summary>
        /// Returns the actual supported HSC Mode for the current connected Controller.
        /// </summary>
        /// <returns></returns>
        public bool IsInstructionModeSupported()
        {
            if (string.IsNullOrWhiteSpace(plugInSupportValue))
                return false;

            // Bit 2 (value 4), the next free bit after identification and feedback, marks the HSC
            // instruction mode.
            return (Utility.Int16Parse(plugInSupportValue) & (1 << 2)) != 0;
        }

        public eControllerSupportHSCMode GetCurrentControllerSupportHSCMode()
        {
            //Not having PlugIn Support Info dosn't signify anything. Defaulting to Not Supported.
            if (string.IsNullOrWhiteSpace(plugInSupportValue))
                return eControllerSupportHSCMode.NotSupport;

            // Exact, case-sensitive matching; any value not listed, such as "2", falls back to
            // NotSupport.
            switch(plugInSupportValue)
            {
                case NotSupportHSCPlugInValue:
                    return eControllerSupportHSCMode.NotSupport;
                case OnlySupportIdentificationValue:
                    return eControllerSupportHSCMode.IdentificationOnly;
                case SupportFBAndIdentificationValue:
                    return eControllerSupportHSCMode.FBAndIdentification;
                default:
                    return eControllerSupportHSCMode.NotSupport;
            }
        }
    }
}
