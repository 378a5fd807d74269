namespace My.Resources {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to this assembly's strings.
    /// </summary>
    internal class Resources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("BRIROTO.DataModel.UseComm.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CommNeedVerify {
            get { return ResourceManager.GetString("CommNeedVerify", resourceCulture); }
        }

        internal static string ErrorMakingNode {
            get { return ResourceManager.GetString("ErrorMakingNode", resourceCulture); }
        }

        internal static string OfflineDevice_Header {
            get { return ResourceManager.GetString("OfflineDevice_Header", resourceCulture); }
        }

        internal static string OfflineDevice_Message {
            get { return ResourceManager.GetString("OfflineDevice_Message", resourceCulture); }
        }

        internal static string Unsupported_Header {
            get { return ResourceManager.GetString("Unsupported_Header", resourceCulture); }
        }

        internal static string Unsupported_Message {
            get { return ResourceManager.GetString("Unsupported_Message", resourceCulture); }
        }
    }
}
