namespace TORLELIX.Vsx.Globalization
{
    /// <summary>
    /// Strongly typed access to the GeneralRes strings.
    /// </summary>
    public class GeneralRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal GeneralRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORLELIX.Vsx.Globalization.GeneralRes", typeof(GeneralRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string BELMEMEXCatalogName {
            get { return ResourceManager.GetString("BELMEMEXCatalogName", resourceCulture); }
        }

        public static string HelpAboutCopyright {
            get { return ResourceManager.GetString("HelpAboutCopyright", resourceCulture); }
        }

        public static string HelpAboutName {
            get { return ResourceManager.GetString("HelpAboutName", resourceCulture); }
        }

        public static string MessageBoxTitle {
            get { return ResourceManager.GetString("MessageBoxTitle", resourceCulture); }
        }

        public static string OneBELMEMEXProjectSupportedMessage {
            get { return ResourceManager.GetString("OneBELMEMEXProjectSupportedMessage", resourceCulture); }
        }

        public static string PasswordAccessDenyMessage {
            get { return ResourceManager.GetString("PasswordAccessDenyMessage", resourceCulture); }
        }
    }
}
