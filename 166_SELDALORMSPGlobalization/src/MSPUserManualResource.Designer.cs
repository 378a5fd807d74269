namespace SELDALOR.MSP.Globalization {

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    public class MSPUserManualResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MSPUserManualResource() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.MSP.Globalization.MSPUserManualResource", typeof(MSPUserManualResource).Assembly);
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

        public static string AppendManualInfoErrorDes {
            get {
                return ResourceManager.GetString("AppendManualInfoErrorDes", resourceCulture);
            }
        }

        public static string AppendManualInfoErrorSln {
            get {
                return ResourceManager.GetString("AppendManualInfoErrorSln", resourceCulture);
            }
        }

        public static string CopyManualErrorDes {
            get {
                return ResourceManager.GetString("CopyManualErrorDes", resourceCulture);
            }
        }

        public static string CopyManualErrorSln {
            get {
                return ResourceManager.GetString("CopyManualErrorSln", resourceCulture);
            }
        }

        public static string FindManualInCfgFailDes {
            get {
                return ResourceManager.GetString("FindManualInCfgFailDes", resourceCulture);
            }
        }

        public static string FindManualInCfgFailSln {
            get {
                return ResourceManager.GetString("FindManualInCfgFailSln", resourceCulture);
            }
        }

        public static string ManualIsUsingDes {
            get {
                return ResourceManager.GetString("ManualIsUsingDes", resourceCulture);
            }
        }

        public static string ManualIsUsingSln {
            get {
                return ResourceManager.GetString("ManualIsUsingSln", resourceCulture);
            }
        }

        public static string ManualsNullDes {
            get {
                return ResourceManager.GetString("ManualsNullDes", resourceCulture);
            }
        }

        public static string ManualsNullSln {
            get {
                return ResourceManager.GetString("ManualsNullSln", resourceCulture);
            }
        }

        public static string RegistTitleConflictedDes {
            get {
                return ResourceManager.GetString("RegistTitleConflictedDes", resourceCulture);
            }
        }

        public static string RegistTitleConflictedSln {
            get {
                return ResourceManager.GetString("RegistTitleConflictedSln", resourceCulture);
            }
        }

        public static string RegistUnregistErrorDes {
            get {
                return ResourceManager.GetString("RegistUnregistErrorDes", resourceCulture);
            }
        }

        public static string RegistUnregistErrorSln {
            get {
                return ResourceManager.GetString("RegistUnregistErrorSln", resourceCulture);
            }
        }

        public static string RemoveFileErrorDes {
            get {
                return ResourceManager.GetString("RemoveFileErrorDes", resourceCulture);
            }
        }

        public static string RemoveFileErrorSln {
            get {
                return ResourceManager.GetString("RemoveFileErrorSln", resourceCulture);
            }
        }

        public static string RemoveManualInCfgFailDes {
            get {
                return ResourceManager.GetString("RemoveManualInCfgFailDes", resourceCulture);
            }
        }

        public static string RemoveManualInCfgFailSln {
            get {
                return ResourceManager.GetString("RemoveManualInCfgFailSln", resourceCulture);
            }
        }

        public static string SysCfgFileMissingDes {
            get {
                return ResourceManager.GetString("SysCfgFileMissingDes", resourceCulture);
            }
        }

        public static string SysCfgFileMissingSln {
            get {
                return ResourceManager.GetString("SysCfgFileMissingSln", resourceCulture);
            }
        }

        public static string UserManualTitle {
            get {
                return ResourceManager.GetString("UserManualTitle", resourceCulture);
            }
        }
    }
}
