namespace SELDALOR.IOFramework.Globalization {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.IOFramework.Globalization.Resource".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public class Resource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.IOFramework.Globalization.Resource", typeof(Resource).Assembly);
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

        public static string CatalogMgrModuleID {
            get {
                return ResourceManager.GetString("CatalogMgrModuleID", resourceCulture);
            }
        }

        public static string CatalogMgrProdCode {
            get {
                return ResourceManager.GetString("CatalogMgrProdCode", resourceCulture);
            }
        }

        public static string CatalogMgrProdType {
            get {
                return ResourceManager.GetString("CatalogMgrProdType", resourceCulture);
            }
        }

        public static string CatalogMgrUnknownModule {
            get {
                return ResourceManager.GetString("CatalogMgrUnknownModule", resourceCulture);
            }
        }

        public static string CatalogMgrVendor {
            get {
                return ResourceManager.GetString("CatalogMgrVendor", resourceCulture);
            }
        }

        public static string GeneralPageName {
            get {
                return ResourceManager.GetString("GeneralPageName", resourceCulture);
            }
        }

        public static string IOFrameworkSDKProdTypeAnalog {
            get {
                return ResourceManager.GetString("IOFrameworkSDKProdTypeAnalog", resourceCulture);
            }
        }

        public static string IOFrameworkSDKProdTypeComms {
            get {
                return ResourceManager.GetString("IOFrameworkSDKProdTypeComms", resourceCulture);
            }
        }

        public static string IOFrameworkSDKProdTypeDef {
            get {
                return ResourceManager.GetString("IOFrameworkSDKProdTypeDef", resourceCulture);
            }
        }

        public static string IOFrameworkSDKProdTypeDescrit {
            get {
                return ResourceManager.GetString("IOFrameworkSDKProdTypeDescrit", resourceCulture);
            }
        }

        public static string IOFrameworkSDKProdTypeGeneral {
            get {
                return ResourceManager.GetString("IOFrameworkSDKProdTypeGeneral", resourceCulture);
            }
        }

        public static string InitXAMLModuleProfileMgrFailedMessage {
            get {
                return ResourceManager.GetString("InitXAMLModuleProfileMgrFailedMessage", resourceCulture);
            }
        }

        public static string MSPFailedToLoadMSPPackage {
            get {
                return ResourceManager.GetString("MSPFailedToLoadMSPPackage", resourceCulture);
            }
        }

        public static string MSPFeatureTitle {
            get {
                return ResourceManager.GetString("MSPFeatureTitle", resourceCulture);
            }
        }

        public static string ModuleCatalogEmbTypeCaption {
            get {
                return ResourceManager.GetString("ModuleCatalogEmbTypeCaption", resourceCulture);
            }
        }

        public static string ModuleCatalogExpIO {
            get {
                return ResourceManager.GetString("ModuleCatalogExpIO", resourceCulture);
            }
        }

        public static string ModuleCatalogExpTypeCaption {
            get {
                return ResourceManager.GetString("ModuleCatalogExpTypeCaption", resourceCulture);
            }
        }

        public static string ModuleCatalogUPM {
            get {
                return ResourceManager.GetString("ModuleCatalogUPM", resourceCulture);
            }
        }

        public static string ModuleCatalogUPMTypeCaption {
            get {
                return ResourceManager.GetString("ModuleCatalogUPMTypeCaption", resourceCulture);
            }
        }

        public static string ModuleCategoryAnalog {
            get {
                return ResourceManager.GetString("ModuleCategoryAnalog", resourceCulture);
            }
        }

        public static string ModuleCategoryComms {
            get {
                return ResourceManager.GetString("ModuleCategoryComms", resourceCulture);
            }
        }

        public static string ModuleCategoryDigital {
            get {
                return ResourceManager.GetString("ModuleCategoryDigital", resourceCulture);
            }
        }

        public static string ModuleCategoryGeneric {
            get {
                return ResourceManager.GetString("ModuleCategoryGeneric", resourceCulture);
            }
        }

        public static string ModuleCategoryOther {
            get {
                return ResourceManager.GetString("ModuleCategoryOther", resourceCulture);
            }
        }

        public static string ModuleCategorySpecialty {
            get {
                return ResourceManager.GetString("ModuleCategorySpecialty", resourceCulture);
            }
        }

        public static string ModuleManagerExceedMaxCountModuleMessage {
            get {
                return ResourceManager.GetString("ModuleManagerExceedMaxCountModuleMessage", resourceCulture);
            }
        }

        public static string ModuleManagerModuleNotSupportMessage {
            get {
                return ResourceManager.GetString("ModuleManagerModuleNotSupportMessage", resourceCulture);
            }
        }

        public static string ModuleManagerModuleNotfoundMessage {
            get {
                return ResourceManager.GetString("ModuleManagerModuleNotfoundMessage", resourceCulture);
            }
        }

        public static string ModuleManagerSlotNotSupportModuleMessage {
            get {
                return ResourceManager.GetString("ModuleManagerSlotNotSupportModuleMessage", resourceCulture);
            }
        }

        public static string ModulePageGeneralCaption {
            get {
                return ResourceManager.GetString("ModulePageGeneralCaption", resourceCulture);
            }
        }

        public static string ModulePageRevisionChangeMessage {
            get {
                return ResourceManager.GetString("ModulePageRevisionChangeMessage", resourceCulture);
            }
        }

        public static string UnexpectedMessgae {
            get {
                return ResourceManager.GetString("UnexpectedMessgae", resourceCulture);
            }
        }

        public static string VendorNameJaltaTroCaption {
            get {
                return ResourceManager.GetString("VendorNameJaltaTroCaption", resourceCulture);
            }
        }
    }
}
