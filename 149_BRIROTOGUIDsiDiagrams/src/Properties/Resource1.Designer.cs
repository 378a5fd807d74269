namespace BRIROTO.GUI.DsiDiagrams.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resource1() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BRIROTO.GUI.DsiDiagrams.Properties.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", Culture);
            }
        }
    }
}
