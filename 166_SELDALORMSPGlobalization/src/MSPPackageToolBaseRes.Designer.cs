namespace SELDALOR.MSP.Globalization {

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    public class MSPPackageToolBaseRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MSPPackageToolBaseRes() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.MSP.Globalization.MSPPackageToolBaseRes", typeof(MSPPackageToolBaseRes).Assembly);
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

        public static string SolutionInMSPException {
            get {
                return ResourceManager.GetString("SolutionInMSPException", resourceCulture);
            }
        }
    }
}
