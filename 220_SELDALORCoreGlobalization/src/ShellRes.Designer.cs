namespace SELDALOR.Core.Globalization {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.Core.Globalization.ShellRes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public class ShellRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ShellRes() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.Core.Globalization.ShellRes", typeof(ShellRes).Assembly);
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

        public static string CmdPackageFailedToCloseProjectMessage {
            get {
                return ResourceManager.GetString("CmdPackageFailedToCloseProjectMessage", resourceCulture);
            }
        }

        public static string CmdPackageFileOpenErrorMessage {
            get {
                return ResourceManager.GetString("CmdPackageFileOpenErrorMessage", resourceCulture);
            }
        }

        public static string CmdPackageFileOpenandSaveErrorMessage {
            get {
                return ResourceManager.GetString("CmdPackageFileOpenandSaveErrorMessage", resourceCulture);
            }
        }

        public static string CmdPackageFileOpenandSaveFilterCaption {
            get {
                return ResourceManager.GetString("CmdPackageFileOpenandSaveFilterCaption", resourceCulture);
            }
        }

        public static string CmdPackageMenuItemTextBuild {
            get {
                return ResourceManager.GetString("CmdPackageMenuItemTextBuild", resourceCulture);
            }
        }

        public static string CmdPackageNoPermissionReadFileMessage {
            get {
                return ResourceManager.GetString("CmdPackageNoPermissionReadFileMessage", resourceCulture);
            }
        }

        public static string CmdPackageOpenSolutionErrorMessage {
            get {
                return ResourceManager.GetString("CmdPackageOpenSolutionErrorMessage", resourceCulture);
            }
        }

        public static string CmdPackageRemoveMruItemPromptMessage {
            get {
                return ResourceManager.GetString("CmdPackageRemoveMruItemPromptMessage", resourceCulture);
            }
        }
    }
}
