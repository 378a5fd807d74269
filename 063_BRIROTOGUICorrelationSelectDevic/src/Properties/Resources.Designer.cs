namespace BRIROTO.GUI.Correlation.SelectDevice.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRIROTO.GUI.Correlation.SelectDevice.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ActionRequiresReset {
            get {
                return ResourceManager.GetString("ActionRequiresReset", resourceCulture);
            }
        }
        
        public static string AllLanguages {
            get {
                return ResourceManager.GetString("AllLanguages", resourceCulture);
            }
        }
        
        public static string AllowResetContinuePrompt {
            get {
                return ResourceManager.GetString("AllowResetContinuePrompt", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string ChooseWhichLanguage {
            get {
                return ResourceManager.GetString("ChooseWhichLanguage", resourceCulture);
            }
        }
        
        public static string ContinueDbCreatePrompt {
            get {
                return ResourceManager.GetString("ContinueDbCreatePrompt", resourceCulture);
            }
        }
        
        public static string CurrentLanguageOnly {
            get {
                return ResourceManager.GetString("CurrentLanguageOnly", resourceCulture);
            }
        }
        
        public static string DbCreateResetReqdSummary {
            get {
                return ResourceManager.GetString("DbCreateResetReqdSummary", resourceCulture);
            }
        }
        
        public static string DbCreateSummary {
            get {
                return ResourceManager.GetString("DbCreateSummary", resourceCulture);
            }
        }
        
        public static string LanguageWillChange {
            get {
                return ResourceManager.GetString("LanguageWillChange", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string PathChange_BrowseTT {
            get {
                return ResourceManager.GetString("PathChange_BrowseTT", resourceCulture);
            }
        }
        
        public static string PathChange_BrowseTxt {
            get {
                return ResourceManager.GetString("PathChange_BrowseTxt", resourceCulture);
            }
        }
        
        public static string PathChange_CancelTT {
            get {
                return ResourceManager.GetString("PathChange_CancelTT", resourceCulture);
            }
        }
        
        public static string PathChange_CancelTxt {
            get {
                return ResourceManager.GetString("PathChange_CancelTxt", resourceCulture);
            }
        }
        
        public static string PathChange_Header {
            get {
                return ResourceManager.GetString("PathChange_Header", resourceCulture);
            }
        }
        
        public static string PathChange_Message {
            get {
                return ResourceManager.GetString("PathChange_Message", resourceCulture);
            }
        }
        
        public static string PathChange_UpdateTT {
            get {
                return ResourceManager.GetString("PathChange_UpdateTT", resourceCulture);
            }
        }
        
        public static string PathChange_UpdateTxt {
            get {
                return ResourceManager.GetString("PathChange_UpdateTxt", resourceCulture);
            }
        }
        
        public static string RecommendedLanguages {
            get {
                return ResourceManager.GetString("RecommendedLanguages", resourceCulture);
            }
        }
        
        public static string SelectDbLangsTitle {
            get {
                return ResourceManager.GetString("SelectDbLangsTitle", resourceCulture);
            }
        }
    }
}
