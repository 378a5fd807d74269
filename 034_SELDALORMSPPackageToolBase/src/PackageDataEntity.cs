/*
 * Holds the values the configuration parser extracts: package identity and user manual files
 * grouped by target and module type, plus two help-related records. Constructors set every string
 * to empty and every list to a new instance, so fields read as non-null unless a setter later
 * assigns null.
 */
using System.Collections.Generic;

namespace SELDALOR.MSP.PackageToolBase
{
    public enum ModuleType
    {
        /// <summary>
        /// Invalid is 0, the default value of the enum, and a new
        /// PackageUserManualFileInfoCollection also sets it explicitly.
        /// </summary>
        Invalid = 0,
        Expansion = 1,
        PlugIn = 2,
    }

    public class PackageIdentifyInfo
    {
        public PackageIdentifyInfo()
        {
            Vendor = string.Empty;
            PackageVersion = string.Empty;
            PackageName = string.Empty;
            ModuleProfile = string.Empty;
        }

        public string Vendor { get; set; }

        public string PackageVersion { get; set; }

        public string PackageName { get; set; }

        public string ModuleProfile { get; set; }
    }

    public class PackageUserManualFileInfo
    {
        public PackageUserManualFileInfo()
        {
            CultureName = string.Empty;
            FileName = string.Empty;
            FileTitle = string.Empty;
        }

        private string cultureName;
        public string CultureName
        {
            get { return cultureName; }
            set
            {
                // A null assignment is ignored and the previous value kept, so CultureName stays
                // non-null after construction.
                if (value != null)
                {
                    cultureName = value;
                }
            }
        }
        /// <summary>
        /// Unlike CultureName, these accept null.
        /// </summary>
        public string FileName { get; set; }
        public string FileTitle { get; set; }
    }

    public class PackageUserManualFileInfoCollection
    {
        public PackageUserManualFileInfoCollection()
        {
            UserManualInfoList = new List<PackageUserManualFileInfo>();
            Target = string.Empty;
            ModuleType = ModuleType.Invalid;
        }

        public string Target { get; set; }
        public ModuleType ModuleType { get; set; }
        /// <summary>
        /// The parser replaces this list with a fresh one, so the constructor's list only matters
        /// for objects built elsewhere.
        /// </summary>
        public List<PackageUserManualFileInfo> UserManualInfoList { get; set; }
    }

    public class MSHAHelpFileDetailInfo
    {
        public MSHAHelpFileDetailInfo()
        {
            Vendor = string.Empty;
            Locale = string.Empty;
            Product = string.Empty;
            Name = string.Empty;
        }

        public string Vendor { get; set; }
        public string Locale { get; set; }
        public string Product { get; set; }
        public string Name { get; set; }
    }

    public class MshaHelp
    {
        public MshaHelp()
        {
            SpanClassValue = string.Empty;
            AClassHrefAttribute = string.Empty;
            AClassValue = string.Empty;
        }

        public string SpanClassValue { get; set; }
        public string AClassHrefAttribute { get; set; }
        public string AClassValue { get; set; }
    }
}
