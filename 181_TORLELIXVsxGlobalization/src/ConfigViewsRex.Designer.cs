namespace TORLELIX.Vsx.Globalization
{
    /// <summary>
    /// Strongly typed access to the ConfigViewsRex strings.
    /// </summary>
    public class ConfigViewsRex
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ConfigViewsRex()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORLELIX.Vsx.Globalization.ConfigViewsRex", typeof(ConfigViewsRex).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string USBBusSppedFull {
            get { return ResourceManager.GetString("USBBusSppedFull", resourceCulture); }
        }

        public static string USBBusSppedHigh {
            get { return ResourceManager.GetString("USBBusSppedHigh", resourceCulture); }
        }

        public static string USBBusSppedLow {
            get { return ResourceManager.GetString("USBBusSppedLow", resourceCulture); }
        }

        public static string USBStateConfigured {
            get { return ResourceManager.GetString("USBStateConfigured", resourceCulture); }
        }

        public static string USBStateFault {
            get { return ResourceManager.GetString("USBStateFault", resourceCulture); }
        }

        public static string USBStateInitialized {
            get { return ResourceManager.GetString("USBStateInitialized", resourceCulture); }
        }

        public static string USBStateInitializing {
            get { return ResourceManager.GetString("USBStateInitializing", resourceCulture); }
        }

        public static string USBStateReady {
            get { return ResourceManager.GetString("USBStateReady", resourceCulture); }
        }
    }
}
