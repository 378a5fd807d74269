namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface {
    /// <summary>
    /// Strongly typed access to the resources embedded under the base name
    /// "TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ConfigPresenterRes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal class ConfigPresenterRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ConfigPresenterRes() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ConfigPresenterRes", typeof(ConfigPresenterRes).Assembly);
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
        /// The layout of the configuration tree (DeviceInfoTree): one Element per node, with its name, category and
        /// the families it is shown for.
        /// </summary>
        internal static string deviceInfoLayout {
            get {
                return ResourceManager.GetString("deviceInfoLayout", resourceCulture);
            }
        }
    }
}
