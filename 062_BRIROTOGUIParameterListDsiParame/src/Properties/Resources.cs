namespace BRIROTO.GUI.ParameterList.DsiParameterList.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of the DSI parameter list, read from Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on first use without a lock, so two threads may each
                // create one. The base name must match the embedded resource name, or GetString
                // throws MissingManifestResourceException.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("BRIROTO.GUI.ParameterList.DsiParameterList.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            // A null culture makes lookups use the current UI culture.
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Returns null when the key is absent from every culture's resources.
        /// </summary>
        internal static string AllParameters { get { return ResourceManager.GetString("AllParameters", resourceCulture); } }
        internal static string BitX { get { return ResourceManager.GetString("BitX", resourceCulture); } }
        internal static string BitXName { get { return ResourceManager.GetString("BitXName", resourceCulture); } }
        internal static string Parameters { get { return ResourceManager.GetString("Parameters", resourceCulture); } }
        internal static string UploadCurrentData { get { return ResourceManager.GetString("UploadCurrentData", resourceCulture); } }
        internal static string UploadHeader { get { return ResourceManager.GetString("UploadHeader", resourceCulture); } }
    }
}
