using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcValidationUIPackage
{
    /// <summary>
    /// Strings of this package.
    /// </summary>
    public class PVcValidationUIPkgStrRes
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcValidationUIPackage.PVcValidationUIPkgStrRes", typeof(PVcValidationUIPkgStrRes).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string All
        {
            get { return ResourceManager.GetString("All", resourceCulture); }
        }

        public static string Errors
        {
            get { return ResourceManager.GetString("Errors", resourceCulture); }
        }

        public static string Warnings
        {
            get { return ResourceManager.GetString("Warnings", resourceCulture); }
        }
    }
}
