namespace SELDALOR.Micro800.Globalization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. The connected
    ///   controller (072) imports it; no key is read yet.
    /// </summary>
    public class ExceptionRes {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ExceptionRes() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.Micro800.Globalization.ExceptionRes", typeof(ExceptionRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
