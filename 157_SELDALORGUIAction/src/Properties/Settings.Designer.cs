namespace SELDALOR.GUI.Action.Properties
{
    /// <summary>
    /// The user settings of the action window: its last size and dock state per hosted control,
    /// as "assembly#type#width#height" and "assembly#type#dock" lines.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection WindowSizes
        {
            get { return (global::System.Collections.Specialized.StringCollection)this["WindowSizes"]; }
            set { this["WindowSizes"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection WindowDocks
        {
            get { return (global::System.Collections.Specialized.StringCollection)this["WindowDocks"]; }
            set { this["WindowDocks"] = value; }
        }
    }
}
