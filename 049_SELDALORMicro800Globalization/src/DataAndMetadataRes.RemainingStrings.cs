namespace SELDALOR.Micro800.Globalization {
    /// <summary>
    /// The strings of DataAndMetadataRes that its callers read and the other parts of the class did not declare.
    /// </summary>
    public partial class DataAndMetadataRes {

        /// <summary>
        /// Each getter looks its string up on every read, so a change of culture shows on the next
        /// read. When resourceCulture is null, the current UI culture is used.
        /// </summary>
        public static string DataProtection40CharactersErrorMessage {
            get {
                // The key must match the resource name exactly. GetString returns null, not an
                // exception, when no culture holds the key.
                return ResourceManager.GetString("DataProtection40CharactersErrorMessage", resourceCulture);
            }
        }

        public static string DisplayedModeProgram {
            get {
                return ResourceManager.GetString("DisplayedModeProgram", resourceCulture);
            }
        }

        public static string DisplayedModeRun {
            get {
                return ResourceManager.GetString("DisplayedModeRun", resourceCulture);
            }
        }

        public static string HscInstructionRateOutOfRangeMessage {
            get {
                return ResourceManager.GetString("HscInstructionRateOutOfRangeMessage", resourceCulture);
            }
        }

        public static string HscNumberOfPulse {
            get {
                return ResourceManager.GetString("HscNumberOfPulse", resourceCulture);
            }
        }

        public static string HscPulsePerUserUnit {
            get {
                return ResourceManager.GetString("HscPulsePerUserUnit", resourceCulture);
            }
        }

        public static string HscTimePeriod {
            get {
                return ResourceManager.GetString("HscTimePeriod", resourceCulture);
            }
        }

        public static string PDFManualNotFound {
            get {
                return ResourceManager.GetString("PDFManualNotFound", resourceCulture);
            }
        }
    }
}
