namespace SELDALOR.IOFramework {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.IOFramework.IOFrameworkSDK".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal class IOFrameworkSDK {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal IOFrameworkSDK() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.IOFramework.IOFrameworkSDK", typeof(IOFrameworkSDK).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string IOFrameWorkGeneralCaption {
            get {
                return ResourceManager.GetString("IOFrameWorkGeneralCaption", resourceCulture);
            }
        }

        internal static string IOFrameWorkVendorNameQuavedexNordelinCaption {
            get {
                return ResourceManager.GetString("IOFrameWorkVendorNameQuavedexNordelinCaption", resourceCulture);
            }
        }

        internal static string IOFrameWorkVendorNameUnknownCaption {
            get {
                return ResourceManager.GetString("IOFrameWorkVendorNameUnknownCaption", resourceCulture);
            }
        }

        internal static string IOFrameworkDescriptionCaption {
            get {
                return ResourceManager.GetString("IOFrameworkDescriptionCaption", resourceCulture);
            }
        }

        internal static string IOFrameworkProductTypeCaption {
            get {
                return ResourceManager.GetString("IOFrameworkProductTypeCaption", resourceCulture);
            }
        }

        internal static string IOFrameworkRevisionCaption {
            get {
                return ResourceManager.GetString("IOFrameworkRevisionCaption", resourceCulture);
            }
        }

        internal static string IOFrameworkSeriesCaption {
            get {
                return ResourceManager.GetString("IOFrameworkSeriesCaption", resourceCulture);
            }
        }

        internal static string IOFrameworkVendorIDCaption {
            get {
                return ResourceManager.GetString("IOFrameworkVendorIDCaption", resourceCulture);
            }
        }
    }
}
