namespace TORLELIX.SLE.Globalization
{
    /// <summary>
    /// Strongly typed access to the SafetyLogicEditorValidatorRes strings.
    /// </summary>
    public class SafetyLogicEditorValidatorRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SafetyLogicEditorValidatorRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORLELIX.SLE.Globalization.SafetyLogicEditorValidatorRes", typeof(SafetyLogicEditorValidatorRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string FeedbackNotUsedCaption {
            get { return ResourceManager.GetString("FeedbackNotUsedCaption", resourceCulture); }
        }

        public static string MuteSMFNotDefinedOnMuteLampCaption {
            get { return ResourceManager.GetString("MuteSMFNotDefinedOnMuteLampCaption", resourceCulture); }
        }

        public static string ResetNotUsedCaption {
            get { return ResourceManager.GetString("ResetNotUsedCaption", resourceCulture); }
        }

        public static string ResetSMFNotDefinedOnSOFCaption {
            get { return ResourceManager.GetString("ResetSMFNotDefinedOnSOFCaption", resourceCulture); }
        }

        public static string RestartNotUsedCaption {
            get { return ResourceManager.GetString("RestartNotUsedCaption", resourceCulture); }
        }

        public static string SMFInputNotDefinedCaption {
            get { return ResourceManager.GetString("SMFInputNotDefinedCaption", resourceCulture); }
        }

        public static string SMFInvalidNameCaption {
            get { return ResourceManager.GetString("SMFInvalidNameCaption", resourceCulture); }
        }

        public static string SMFUnconnectedOutputCaption {
            get { return ResourceManager.GetString("SMFUnconnectedOutputCaption", resourceCulture); }
        }

        public static string SOFInputNotDefinedCaption {
            get { return ResourceManager.GetString("SOFInputNotDefinedCaption", resourceCulture); }
        }

        public static string SOFInvalidNameCaption {
            get { return ResourceManager.GetString("SOFInvalidNameCaption", resourceCulture); }
        }

        public static string SOFUnconnectedOutputCaption {
            get { return ResourceManager.GetString("SOFUnconnectedOutputCaption", resourceCulture); }
        }

        public static string TestSourceANotDefinedCaption {
            get { return ResourceManager.GetString("TestSourceANotDefinedCaption", resourceCulture); }
        }

        public static string TestSourceBNotDefinedCaption {
            get { return ResourceManager.GetString("TestSourceBNotDefinedCaption", resourceCulture); }
        }

        public static string TestSourceCNotDefinedCaption {
            get { return ResourceManager.GetString("TestSourceCNotDefinedCaption", resourceCulture); }
        }
    }
}
