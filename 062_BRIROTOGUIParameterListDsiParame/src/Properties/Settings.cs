namespace BRIROTO.GUI.ParameterList.DsiParameterList.Properties
{
    /// <summary>
    /// The column widths of the DSI parameter list the user last set (0: the grid's own width).
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so its settings access is locked. Default always returns
        /// this one shared instance.
        /// </summary>
        private static Settings defaultInstance = (Settings)System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// This is stored per user. The default 0 applies until a changed value is saved with
        /// Save().
        /// </summary>
        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column0Width
        {
            // The provider stores the value as an int, because the property type is int, so
            // unboxing to int holds.
            get { return ((int)(this["Column0Width"])); }
            set { this["Column0Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column1Width
        {
            get { return ((int)(this["Column1Width"])); }
            set { this["Column1Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column2Width
        {
            get { return ((int)(this["Column2Width"])); }
            set { this["Column2Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column3Width
        {
            get { return ((int)(this["Column3Width"])); }
            set { this["Column3Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column4Width
        {
            get { return ((int)(this["Column4Width"])); }
            set { this["Column4Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column5Width
        {
            get { return ((int)(this["Column5Width"])); }
            set { this["Column5Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column6Width
        {
            get { return ((int)(this["Column6Width"])); }
            set { this["Column6Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column7Width
        {
            get { return ((int)(this["Column7Width"])); }
            set { this["Column7Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int Column8Width
        {
            get { return ((int)(this["Column8Width"])); }
            set { this["Column8Width"] = value; }
        }
    }
}
