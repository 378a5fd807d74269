namespace BRIROTO.GUI.MainPage.IMainPage.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRIROTO.GUI.MainPage.IMainPage.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Communication with the device was lost..
        /// </summary>
        internal static string CommLossWarning {
            get {
                return ResourceManager.GetString("CommLossWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Communication Lost.
        /// </summary>
        internal static string CommLossWarningHeader {
            get {
                return ResourceManager.GetString("CommLossWarningHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control of the device was lost..
        /// </summary>
        internal static string ControlLostWarning {
            get {
                return ResourceManager.GetString("ControlLostWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control Lost.
        /// </summary>
        internal static string ControlLostWarningHeader {
            get {
                return ResourceManager.GetString("ControlLostWarningHeader", resourceCulture);
            }
        }
    }
}
