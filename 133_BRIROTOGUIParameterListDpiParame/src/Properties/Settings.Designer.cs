namespace BRIROTO.GUI.ParameterList.DpiParameterList.Properties
{
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn0Width
        {
            get { return ((int)(this["DeviceColumn0Width"])); }
            set { this["DeviceColumn0Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn1Width
        {
            get { return ((int)(this["DeviceColumn1Width"])); }
            set { this["DeviceColumn1Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn2Width
        {
            get { return ((int)(this["DeviceColumn2Width"])); }
            set { this["DeviceColumn2Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn3Width
        {
            get { return ((int)(this["DeviceColumn3Width"])); }
            set { this["DeviceColumn3Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn4Width
        {
            get { return ((int)(this["DeviceColumn4Width"])); }
            set { this["DeviceColumn4Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn5Width
        {
            get { return ((int)(this["DeviceColumn5Width"])); }
            set { this["DeviceColumn5Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn6Width
        {
            get { return ((int)(this["DeviceColumn6Width"])); }
            set { this["DeviceColumn6Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn7Width
        {
            get { return ((int)(this["DeviceColumn7Width"])); }
            set { this["DeviceColumn7Width"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DeviceColumn8Width
        {
            get { return ((int)(this["DeviceColumn8Width"])); }
            set { this["DeviceColumn8Width"] = value; }
        }
    }
}
