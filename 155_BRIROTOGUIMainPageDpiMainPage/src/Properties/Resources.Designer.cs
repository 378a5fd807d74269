namespace BRIROTO.GUI.MainPage.DpiMainPage.Properties {
    
    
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
                    resourceMan = new global::System.Resources.ResourceManager("BRIROTO.GUI.MainPage.DpiMainPage.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string AddTitle {
            get { return ResourceManager.GetString("AddTitle", resourceCulture); }
        }
        
        internal static string DeleteTitle {
            get { return ResourceManager.GetString("DeleteTitle", resourceCulture); }
        }
        
        internal static string ExtendedStatus {
            get { return ResourceManager.GetString("ExtendedStatus", resourceCulture); }
        }
        
        internal static string Port {
            get { return ResourceManager.GetString("Port", resourceCulture); }
        }
    }
}
