using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// Strings of this package.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcSettingsPackage.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string CanNotCreateWindow
        {
            get { return ResourceManager.GetString("CanNotCreateWindow", resourceCulture); }
        }
    }
}
