namespace SELDALOR.Core.Globalization {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.Core.Globalization.AboutBoxRes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public class AboutBoxRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal AboutBoxRes() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.Core.Globalization.AboutBoxRes", typeof(AboutBoxRes).Assembly);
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

        public static string AboutBoxAllrightsCaption {
            get {
                return ResourceManager.GetString("AboutBoxAllrightsCaption", resourceCulture);
            }
        }

        public static string AboutBoxCopyRightCaption {
            get {
                return ResourceManager.GetString("AboutBoxCopyRightCaption", resourceCulture);
            }
        }

        public static string AboutBoxDeveloperEditionCaption {
            get {
                return ResourceManager.GetString("AboutBoxDeveloperEditionCaption", resourceCulture);
            }
        }

        public static string AboutBoxInstalledComponentsCaption {
            get {
                return ResourceManager.GetString("AboutBoxInstalledComponentsCaption", resourceCulture);
            }
        }

        public static string AboutBoxStandardEditionCaption {
            get {
                return ResourceManager.GetString("AboutBoxStandardEditionCaption", resourceCulture);
            }
        }

        public static string AboutBoxSupportLinkCaption {
            get {
                return ResourceManager.GetString("AboutBoxSupportLinkCaption", resourceCulture);
            }
        }

        public static string AboutBoxTitleCaption {
            get {
                return ResourceManager.GetString("AboutBoxTitleCaption", resourceCulture);
            }
        }

        public static string AboutBoxVersionCaption {
            get {
                return ResourceManager.GetString("AboutBoxVersionCaption", resourceCulture);
            }
        }
    }
}
