namespace SELDALOR.MSP.Globalization {

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    public class MSPPackageInstallMgr {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MSPPackageInstallMgr() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.MSP.Globalization.MSPPackageInstallMgr", typeof(MSPPackageInstallMgr).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ENUM_ERROR_TITLE {
            get {
                return ResourceManager.GetString("ENUM_ERROR_TITLE", resourceCulture);
            }
        }

        public static string ERROR_CONFIGFILE_NOTEXIST {
            get {
                return ResourceManager.GetString("ERROR_CONFIGFILE_NOTEXIST", resourceCulture);
            }
        }

        public static string ERROR_CORRUPT_PACKAGE {
            get {
                return ResourceManager.GetString("ERROR_CORRUPT_PACKAGE", resourceCulture);
            }
        }

        public static string ERROR_EXTRACT_EXCEPTION {
            get {
                return ResourceManager.GetString("ERROR_EXTRACT_EXCEPTION", resourceCulture);
            }
        }

        public static string ERROR_EXTRACT_FAILED {
            get {
                return ResourceManager.GetString("ERROR_EXTRACT_FAILED", resourceCulture);
            }
        }

        public static string ERROR_EXTRACT_FILE_OPERATION {
            get {
                return ResourceManager.GetString("ERROR_EXTRACT_FILE_OPERATION", resourceCulture);
            }
        }

        public static string ERROR_GET_IDINFO_CONFIGFILE_FAILED {
            get {
                return ResourceManager.GetString("ERROR_GET_IDINFO_CONFIGFILE_FAILED", resourceCulture);
            }
        }

        public static string ERROR_LOAD_CONFIGFILE_EXCEPTION {
            get {
                return ResourceManager.GetString("ERROR_LOAD_CONFIGFILE_EXCEPTION", resourceCulture);
            }
        }

        public static string ERROR_LOAD_CONFIGFILE_FAILED {
            get {
                return ResourceManager.GetString("ERROR_LOAD_CONFIGFILE_FAILED", resourceCulture);
            }
        }

        public static string ERROR_PACKAGE_NOTEXIST {
            get {
                return ResourceManager.GetString("ERROR_PACKAGE_NOTEXIST", resourceCulture);
            }
        }

        public static string ERROR_PACKAGE_VERSION_CHECK_FAILED {
            get {
                return ResourceManager.GetString("ERROR_PACKAGE_VERSION_CHECK_FAILED", resourceCulture);
            }
        }

        public static string ERROR_READ_REGISTERKEY_FAILED {
            get {
                return ResourceManager.GetString("ERROR_READ_REGISTERKEY_FAILED", resourceCulture);
            }
        }

        public static string ERROR_UPDATEPACKAGE_IMCOMPATIBILITY_MODULE {
            get {
                return ResourceManager.GetString("ERROR_UPDATEPACKAGE_IMCOMPATIBILITY_MODULE", resourceCulture);
            }
        }

        public static string ERROR_UPDATEPACKAGE_IMCOMPATIBILITY_MODULEPROFILE {
            get {
                return ResourceManager.GetString("ERROR_UPDATEPACKAGE_IMCOMPATIBILITY_MODULEPROFILE", resourceCulture);
            }
        }

        public static string ERROR_UPDATEPACKAGE_INCOMPATIBILITY_REVISION {
            get {
                return ResourceManager.GetString("ERROR_UPDATEPACKAGE_INCOMPATIBILITY_REVISION", resourceCulture);
            }
        }

        public static string ERROR_UPDATEPACKAGE_NONEMODULE {
            get {
                return ResourceManager.GetString("ERROR_UPDATEPACKAGE_NONEMODULE", resourceCulture);
            }
        }

        public static string ERROR_UPDATEPACKAGE_VENDOR_ERROR {
            get {
                return ResourceManager.GetString("ERROR_UPDATEPACKAGE_VENDOR_ERROR", resourceCulture);
            }
        }

        public static string INFO_DELETE_TEMPFOLDER_FAILED {
            get {
                return ResourceManager.GetString("INFO_DELETE_TEMPFOLDER_FAILED", resourceCulture);
            }
        }

        public static string INFO_END_COPYPACKAGE {
            get {
                return ResourceManager.GetString("INFO_END_COPYPACKAGE", resourceCulture);
            }
        }

        public static string INFO_END_EXTRACT {
            get {
                return ResourceManager.GetString("INFO_END_EXTRACT", resourceCulture);
            }
        }

        public static string INFO_END_INSTALL {
            get {
                return ResourceManager.GetString("INFO_END_INSTALL", resourceCulture);
            }
        }

        public static string INFO_END_INSTALL_HELP {
            get {
                return ResourceManager.GetString("INFO_END_INSTALL_HELP", resourceCulture);
            }
        }

        public static string INFO_END_INSTALL_USERMANUAL {
            get {
                return ResourceManager.GetString("INFO_END_INSTALL_USERMANUAL", resourceCulture);
            }
        }

        public static string INFO_END_LOADCONFIGFILE {
            get {
                return ResourceManager.GetString("INFO_END_LOADCONFIGFILE", resourceCulture);
            }
        }

        public static string INFO_END_RESTOREALL {
            get {
                return ResourceManager.GetString("INFO_END_RESTOREALL", resourceCulture);
            }
        }

        public static string INFO_PACKAGE_VERSION_CHECK {
            get {
                return ResourceManager.GetString("INFO_PACKAGE_VERSION_CHECK", resourceCulture);
            }
        }

        public static string INFO_PACKAGINGCONFIG_CHECK {
            get {
                return ResourceManager.GetString("INFO_PACKAGINGCONFIG_CHECK", resourceCulture);
            }
        }

        public static string INFO_PROCESS_CLEAN_BACKUP_PACKAGE {
            get {
                return ResourceManager.GetString("INFO_PROCESS_CLEAN_BACKUP_PACKAGE", resourceCulture);
            }
        }

        public static string INFO_PROCESS_EXTRACT_PACKAGE {
            get {
                return ResourceManager.GetString("INFO_PROCESS_EXTRACT_PACKAGE", resourceCulture);
            }
        }

        public static string INFO_PROCESS_FIND_INSTALLED_PACKAGE {
            get {
                return ResourceManager.GetString("INFO_PROCESS_FIND_INSTALLED_PACKAGE", resourceCulture);
            }
        }

        public static string INFO_PROCESS_INSTALL_HELP {
            get {
                return ResourceManager.GetString("INFO_PROCESS_INSTALL_HELP", resourceCulture);
            }
        }

        public static string INFO_PROCESS_INSTALL_USERMANUAL {
            get {
                return ResourceManager.GetString("INFO_PROCESS_INSTALL_USERMANUAL", resourceCulture);
            }
        }

        public static string INFO_PROCESS_LOADING_CONFIG_FILE {
            get {
                return ResourceManager.GetString("INFO_PROCESS_LOADING_CONFIG_FILE", resourceCulture);
            }
        }

        public static string INFO_PROCESS_RESTORE_PACKAGE {
            get {
                return ResourceManager.GetString("INFO_PROCESS_RESTORE_PACKAGE", resourceCulture);
            }
        }

        public static string INFO_PROCESS_VALIDATE_PACKAGE {
            get {
                return ResourceManager.GetString("INFO_PROCESS_VALIDATE_PACKAGE", resourceCulture);
            }
        }

        public static string INFO_START_COPYPACKAGE {
            get {
                return ResourceManager.GetString("INFO_START_COPYPACKAGE", resourceCulture);
            }
        }

        public static string INFO_START_EXTRACT {
            get {
                return ResourceManager.GetString("INFO_START_EXTRACT", resourceCulture);
            }
        }

        public static string INFO_START_INSTALL {
            get {
                return ResourceManager.GetString("INFO_START_INSTALL", resourceCulture);
            }
        }

        public static string INFO_START_INSTALL_HELP {
            get {
                return ResourceManager.GetString("INFO_START_INSTALL_HELP", resourceCulture);
            }
        }

        public static string INFO_START_INSTALL_USERMANUAL {
            get {
                return ResourceManager.GetString("INFO_START_INSTALL_USERMANUAL", resourceCulture);
            }
        }

        public static string INFO_START_LOADCONFIGFILE {
            get {
                return ResourceManager.GetString("INFO_START_LOADCONFIGFILE", resourceCulture);
            }
        }

        public static string INFO_START_RESTOREALL {
            get {
                return ResourceManager.GetString("INFO_START_RESTOREALL", resourceCulture);
            }
        }

        public static string INSTALL_ERROR_TITLE {
            get {
                return ResourceManager.GetString("INSTALL_ERROR_TITLE", resourceCulture);
            }
        }

        public static string SOLUTION_CHECK_LOGFILE {
            get {
                return ResourceManager.GetString("SOLUTION_CHECK_LOGFILE", resourceCulture);
            }
        }

        public static string SOLUTION_CONFIGFILE_NOTEXIST {
            get {
                return ResourceManager.GetString("SOLUTION_CONFIGFILE_NOTEXIST", resourceCulture);
            }
        }

        public static string SOLUTION_CORRUPT_PACKAGE {
            get {
                return ResourceManager.GetString("SOLUTION_CORRUPT_PACKAGE", resourceCulture);
            }
        }

        public static string SOLUTION_GET_IDINFO_CONFIGFILE_FAILED {
            get {
                return ResourceManager.GetString("SOLUTION_GET_IDINFO_CONFIGFILE_FAILED", resourceCulture);
            }
        }

        public static string SOLUTION_LOAD_CONFIGFILE_FAILED {
            get {
                return ResourceManager.GetString("SOLUTION_LOAD_CONFIGFILE_FAILED", resourceCulture);
            }
        }

        public static string SOLUTION_PACKAGE_NOTEXIST {
            get {
                return ResourceManager.GetString("SOLUTION_PACKAGE_NOTEXIST", resourceCulture);
            }
        }

        public static string SOLUTION_PACKAGE_VERSION_CHECK {
            get {
                return ResourceManager.GetString("SOLUTION_PACKAGE_VERSION_CHECK", resourceCulture);
            }
        }

        public static string SOLUTION_READ_PRODUCTPATH_FAILED {
            get {
                return ResourceManager.GetString("SOLUTION_READ_PRODUCTPATH_FAILED", resourceCulture);
            }
        }

        public static string SOLUTION_THROW_EXCEPTION {
            get {
                return ResourceManager.GetString("SOLUTION_THROW_EXCEPTION", resourceCulture);
            }
        }

        public static string SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_MODULE {
            get {
                return ResourceManager.GetString("SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_MODULE", resourceCulture);
            }
        }

        public static string SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_MODULEPROFILE {
            get {
                return ResourceManager.GetString("SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_MODULEPROFILE", resourceCulture);
            }
        }

        public static string SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_REVISION {
            get {
                return ResourceManager.GetString("SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_REVISION", resourceCulture);
            }
        }

        public static string SOLUTION_UPDATEPACKAGE_NONEMODULE {
            get {
                return ResourceManager.GetString("SOLUTION_UPDATEPACKAGE_NONEMODULE", resourceCulture);
            }
        }

        public static string SOLUTION_UPDATEPACKAGE_VENDOR_ERROR {
            get {
                return ResourceManager.GetString("SOLUTION_UPDATEPACKAGE_VENDOR_ERROR", resourceCulture);
            }
        }

        public static string WARNING_BACKUP_MMSP_FAILED {
            get {
                return ResourceManager.GetString("WARNING_BACKUP_MMSP_FAILED", resourceCulture);
            }
        }

        public static string WARNING_REMOVEBACKUP_MMSP_FAILED {
            get {
                return ResourceManager.GetString("WARNING_REMOVEBACKUP_MMSP_FAILED", resourceCulture);
            }
        }

        public static string INFO_PROCESS_BACKUP_PACKAGE {
            get {
                return ResourceManager.GetString("INFO_PROCESS_BACKUP_PACKAGE", resourceCulture);
            }
        }

        public static string INFO_PROCESS_UNINSTALL_HELP {
            get {
                return ResourceManager.GetString("INFO_PROCESS_UNINSTALL_HELP", resourceCulture);
            }
        }

        public static string INFO_PROCESS_UNINSTALL_USERMANUAL {
            get {
                return ResourceManager.GetString("INFO_PROCESS_UNINSTALL_USERMANUAL", resourceCulture);
            }
        }

        public static string INFO_PROCESS_REMOVE_PACKAGE_FILES {
            get {
                return ResourceManager.GetString("INFO_PROCESS_REMOVE_PACKAGE_FILES", resourceCulture);
            }
        }

        public static string ERROR_COPY_PACKAGE_FILES {
            get {
                return ResourceManager.GetString("ERROR_COPY_PACKAGE_FILES", resourceCulture);
            }
        }
    }
}
