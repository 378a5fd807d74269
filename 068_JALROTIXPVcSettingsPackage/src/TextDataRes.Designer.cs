using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// Strings of this package.
    /// </summary>
    public class TextDataRes
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcSettingsPackage.TextDataRes", typeof(TextDataRes).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string allenbradley_dh485
        {
            get { return ResourceManager.GetString("allenbradley_dh485", resourceCulture); }
        }

        public static string allenbradley_ethernet
        {
            get { return ResourceManager.GetString("allenbradley_ethernet", resourceCulture); }
        }

        public static string allenbradley_micro800_ethernet
        {
            get { return ResourceManager.GetString("allenbradley_micro800_ethernet", resourceCulture); }
        }

        public static string allenbradley_micro800_serial
        {
            get { return ResourceManager.GetString("allenbradley_micro800_serial", resourceCulture); }
        }

        public static string controllogix_ethernet
        {
            get { return ResourceManager.GetString("controllogix_ethernet", resourceCulture); }
        }

        public static string df1
        {
            get { return ResourceManager.GetString("df1", resourceCulture); }
        }

        public static string modbus
        {
            get { return ResourceManager.GetString("modbus", resourceCulture); }
        }

        public static string modbus_ascii
        {
            get { return ResourceManager.GetString("modbus_ascii", resourceCulture); }
        }

        public static string modbus_ethernet
        {
            get { return ResourceManager.GetString("modbus_ethernet", resourceCulture); }
        }

        public static string modbus_unsolicited
        {
            get { return ResourceManager.GetString("modbus_unsolicited", resourceCulture); }
        }

        public static string servermain
        {
            get { return ResourceManager.GetString("servermain", resourceCulture); }
        }
    }
}
