namespace SELDALOR.Core.Globalization {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.Core.Globalization.InfoReporterBaseRes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public class InfoReporterBaseRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal InfoReporterBaseRes() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.Core.Globalization.InfoReporterBaseRes", typeof(InfoReporterBaseRes).Assembly);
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

        public static string OutPutMsgErrorType {
            get {
                return ResourceManager.GetString("OutPutMsgErrorType", resourceCulture);
            }
        }

        public static string OutPutMsgInformationType {
            get {
                return ResourceManager.GetString("OutPutMsgInformationType", resourceCulture);
            }
        }

        public static string OutPutMsgWarningType {
            get {
                return ResourceManager.GetString("OutPutMsgWarningType", resourceCulture);
            }
        }
    }
}
