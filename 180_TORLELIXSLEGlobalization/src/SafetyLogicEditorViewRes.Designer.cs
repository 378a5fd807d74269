namespace TORLELIX.SLE.Globalization
{
    /// <summary>
    /// Strongly typed access to the SafetyLogicEditorViewRes strings.
    /// </summary>
    public class SafetyLogicEditorViewRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SafetyLogicEditorViewRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORLELIX.SLE.Globalization.SafetyLogicEditorViewRes", typeof(SafetyLogicEditorViewRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string LightCurtainCaption {
            get { return ResourceManager.GetString("LightCurtainCaption", resourceCulture); }
        }

        public static string MaxJogTimeLabel {
            get { return ResourceManager.GetString("MaxJogTimeLabel", resourceCulture); }
        }

        public static string MutingCaption {
            get { return ResourceManager.GetString("MutingCaption", resourceCulture); }
        }

        public static string OverrideLabel {
            get { return ResourceManager.GetString("OverrideLabel", resourceCulture); }
        }

        public static string TimeDelayLabel {
            get { return ResourceManager.GetString("TimeDelayLabel", resourceCulture); }
        }

        public static string UnableAddFBDueToLackAssociatedTargetErrorMessage {
            get { return ResourceManager.GetString("UnableAddFBDueToLackAssociatedTargetErrorMessage", resourceCulture); }
        }

        public static string UnableAddFBDueToLackTargetErrorMessage {
            get { return ResourceManager.GetString("UnableAddFBDueToLackTargetErrorMessage", resourceCulture); }
        }
    }
}
