namespace BRIROTO.Comm.FenleRo.Properties
{
    /// <summary>
    /// User Settings.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Gets the default instance of the <see cref="Settings"/> class.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Gets or sets the window height.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int WindowHeight
        {
            get
            {
                return ((int)(this["WindowHeight"]));
            }

            set
            {
                this["WindowHeight"] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int WindowWidth
        {
            get
            {
                return ((int)(this["WindowWidth"]));
            }

            set
            {
                this["WindowWidth"] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Windows.Forms.FormWindowState WindowState
        {
            get
            {
                return ((global::System.Windows.Forms.FormWindowState)(this["WindowState"]));
            }

            set
            {
                this["WindowState"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSelectedPath
        {
            get
            {
                return ((string)(this["LastSelectedPath"]));
            }

            set
            {
                this["LastSelectedPath"] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool BrowseEnabled
        {
            get
            {
                return ((bool)(this["BrowseEnabled"]));
            }

            set
            {
                this["BrowseEnabled"] = value;
            }
        }
    }
}
