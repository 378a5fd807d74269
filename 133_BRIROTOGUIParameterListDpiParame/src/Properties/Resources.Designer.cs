namespace BRIROTO.GUI.ParameterList.DpiParameterList.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("BRIROTO.GUI.ParameterList.DpiParameterList.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AllParameters { get { return ResourceManager.GetString("AllParameters", resourceCulture); } }
        internal static string BitX { get { return ResourceManager.GetString("BitX", resourceCulture); } }
        internal static string BitXName { get { return ResourceManager.GetString("BitXName", resourceCulture); } }
        internal static string PortX { get { return ResourceManager.GetString("PortX", resourceCulture); } }
    }
}
