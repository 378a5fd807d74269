namespace SELDALOR.MSP.Globalization {

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    public class ModuleMSPRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ModuleMSPRes() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.MSP.Globalization.ModuleMSPRes", typeof(ModuleMSPRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string MSPOutputPaneTitle {
            get {
                return ResourceManager.GetString("MSPOutputPaneTitle", resourceCulture);
            }
        }

        public static string XamlConfigParseFileLoadFailedMessage {
            get {
                return ResourceManager.GetString("XamlConfigParseFileLoadFailedMessage", resourceCulture);
            }
        }

        public static string XamlLoadDataResourceFailedMessage {
            get {
                return ResourceManager.GetString("XamlLoadDataResourceFailedMessage", resourceCulture);
            }
        }

        public static string XamlLoadLoacalizedResourceFailedMessage {
            get {
                return ResourceManager.GetString("XamlLoadLoacalizedResourceFailedMessage", resourceCulture);
            }
        }
    }
}
