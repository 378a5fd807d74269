using System.Drawing;
using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces
{
    /// <summary>
    /// Strings and images of the project organizer (the images are blank placeholders embedded
    /// beside the strings).
    /// </summary>
    public class PVcPrjOrgResources
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                // Created on the first read and reused after that.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcPrjOrgPackage.Interfaces.PVcPrjOrgResources", typeof(PVcPrjOrgResources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Every call opens the embedded Blank.png and returns a new Bitmap, so each image property
        /// hands the caller its own copy to dispose. If the resource name does not match,
        /// GetManifestResourceStream returns null and the Bitmap constructor throws.
        /// </summary>
        private static Bitmap Image()
        {
            using (var stream = typeof(PVcPrjOrgResources).Assembly.GetManifestResourceStream("JALROTIX.PVcPrjOrgPackage.Interfaces.Resources.Blank.png"))
                return new Bitmap(stream);
        }

        /// <summary>
        /// The string is looked up in CurrentUICulture on each read, so a culture change applies to
        /// later reads. A missing key gives null.
        /// </summary>
        public static string Application { get { return ResourceManager.GetString("Application", CultureInfo.CurrentUICulture); } }

        public static string Terminal { get { return ResourceManager.GetString("Terminal", CultureInfo.CurrentUICulture); } }

        public static string Warnings { get { return ResourceManager.GetString("Warnings", CultureInfo.CurrentUICulture); } }

        public static string General { get { return ResourceManager.GetString("General", CultureInfo.CurrentUICulture); } }

        public static string Name { get { return ResourceManager.GetString("Name", CultureInfo.CurrentUICulture); } }

        public static string Path { get { return ResourceManager.GetString("Path", CultureInfo.CurrentUICulture); } }

        public static string Platform { get { return ResourceManager.GetString("Platform", CultureInfo.CurrentUICulture); } }

        public static string StartupScreen { get { return ResourceManager.GetString("StartupScreen", CultureInfo.CurrentUICulture); } }

        public static string Validity { get { return ResourceManager.GetString("Validity", CultureInfo.CurrentUICulture); } }

        public static string Version { get { return ResourceManager.GetString("Version", CultureInfo.CurrentUICulture); } }

        /// <summary>
        /// This and every image property below return the same blank image.
        /// </summary>
        public static Bitmap devtoolbox_c1000 { get { return Image(); } }

        public static Bitmap devtoolbox_c200 { get { return Image(); } }

        public static Bitmap devtoolbox_c200n { get { return Image(); } }

        public static Bitmap devtoolbox_c300 { get { return Image(); } }

        public static Bitmap devtoolbox_c300n { get { return Image(); } }

        public static Bitmap devtoolbox_c400 { get { return Image(); } }

        public static Bitmap devtoolbox_c600 { get { return Image(); } }

        public static Bitmap prjorg_alarms { get { return Image(); } }

        public static Bitmap prjorg_application { get { return Image(); } }

        public static Bitmap prjorg_recipes { get { return Image(); } }

        public static Bitmap prjorg_screen { get { return Image(); } }

        public static Bitmap prjorg_screens { get { return Image(); } }

        public static Bitmap prjorg_settings { get { return Image(); } }

        public static Bitmap prjorg_startupscreen { get { return Image(); } }

        public static Bitmap prjorg_tags { get { return Image(); } }
    }
}
