namespace SELDALOR.Micro800.Globalization {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.Micro800.Globalization.ValidationRes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public class ValidationRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ValidationRes() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.Micro800.Globalization.ValidationRes", typeof(ValidationRes).Assembly);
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

        public static string CipObjectInvalidEnumValueMsgTemplateMessage {
            get {
                return ResourceManager.GetString("CipObjectInvalidEnumValueMsgTemplateMessage", resourceCulture);
            }
        }

        public static string CipObjectInvalidMaxMinValueMsgTemplateMessage {
            get {
                return ResourceManager.GetString("CipObjectInvalidMaxMinValueMsgTemplateMessage", resourceCulture);
            }
        }

        public static string CipObjectInvalidRangeValueMsgTemplateMessage {
            get {
                return ResourceManager.GetString("CipObjectInvalidRangeValueMsgTemplateMessage", resourceCulture);
            }
        }

        public static string CipOjbectInconsistentMembersMsgTemplateMessage {
            get {
                return ResourceManager.GetString("CipOjbectInconsistentMembersMsgTemplateMessage", resourceCulture);
            }
        }

        public static string IOConfigInvalidEmbeddedDataElementTypeMessage {
            get {
                return ResourceManager.GetString("IOConfigInvalidEmbeddedDataElementTypeMessage", resourceCulture);
            }
        }

        public static string IOConfigInvalidExpansionIOModuleTemplateMessage {
            get {
                return ResourceManager.GetString("IOConfigInvalidExpansionIOModuleTemplateMessage", resourceCulture);
            }
        }

        public static string IOConfigInvalidUPModuleTemplateMessage {
            get {
                return ResourceManager.GetString("IOConfigInvalidUPModuleTemplateMessage", resourceCulture);
            }
        }

        public static string IOConfigUnknownUPModuleFoundMessage {
            get {
                return ResourceManager.GetString("IOConfigUnknownUPModuleFoundMessage", resourceCulture);
            }
        }

        public static string SystemStatusInvalidInternalControllerModeMessage {
            get {
                return ResourceManager.GetString("SystemStatusInvalidInternalControllerModeMessage", resourceCulture);
            }
        }

        public static string UPInvalidSlotNumberOfUPModuleMessage {
            get {
                return ResourceManager.GetString("UPInvalidSlotNumberOfUPModuleMessage", resourceCulture);
            }
        }

        public static string UPInvalidUPModuleTypeMessage {
            get {
                return ResourceManager.GetString("UPInvalidUPModuleTypeMessage", resourceCulture);
            }
        }

        public static string UPMoreThanOneRTCFoundMessage {
            get {
                return ResourceManager.GetString("UPMoreThanOneRTCFoundMessage", resourceCulture);
            }
        }
    }
}
