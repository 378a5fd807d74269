using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcValidationLibrary
{
    /// <summary>
    /// Resource class of the per-protocol address rule tables.
    /// </summary>
    internal class ValidationRulesRes
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcValidationLibrary.ValidationRulesRes", typeof(ValidationRulesRes).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>Address rules of the df1 protocol (XML).</summary>
        internal static string df1
        {
            get { return ResourceManager.GetString("df1", resourceCulture); }
        }

        /// <summary>Address rules of the controllogix_ethernet protocol (XML).</summary>
        internal static string controllogix_ethernet
        {
            get { return ResourceManager.GetString("controllogix_ethernet", resourceCulture); }
        }

        /// <summary>Address rules of the modbus protocol (XML).</summary>
        internal static string modbus
        {
            get { return ResourceManager.GetString("modbus", resourceCulture); }
        }

        /// <summary>Address rules of the modbus_ascii protocol (XML).</summary>
        internal static string modbus_ascii
        {
            get { return ResourceManager.GetString("modbus_ascii", resourceCulture); }
        }

        /// <summary>Address rules of the modbus_unsolicited protocol (XML).</summary>
        internal static string modbus_unsolicited
        {
            get { return ResourceManager.GetString("modbus_unsolicited", resourceCulture); }
        }

        /// <summary>Address rules of the dh485 protocol (XML).</summary>
        internal static string dh485
        {
            get { return ResourceManager.GetString("dh485", resourceCulture); }
        }

        /// <summary>Address rules of the miledex_cip protocol (XML).</summary>
        internal static string miledex_cip
        {
            get { return ResourceManager.GetString("miledex_cip", resourceCulture); }
        }

        /// <summary>Address rules of the miledex_ethernet protocol (XML).</summary>
        internal static string miledex_ethernet
        {
            get { return ResourceManager.GetString("miledex_ethernet", resourceCulture); }
        }
    }
}
