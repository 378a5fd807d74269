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
                    resourceMan = new ResourceManager("BRIROTO.DataModel.NativeFileConnection.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string FileNotExist {
            get { return ResourceManager.GetString("FileNotExist", resourceCulture); }
        }

        internal static string UnknFileExt {
            get { return ResourceManager.GetString("UnknFileExt", resourceCulture); }
        }
    }
}
