/*
 * View-model for terminal runtime settings, where a null nullable value means the setting is not
 * set. Getters of the nullable settings substitute a default when nothing is stored, and each
 * matching HasValue property tells whether a real value exists. Setters check a range where one
 * applies, then pass the name and value to m_Service.SetRuntimeProperty, and they store and notify
 * only when the service exists and accepts. Initialize loads values from an
 * ApplicationConfigService straight into the backing fields, skipping the service, the range
 * checks and notifications. The network and IP settings are plain auto-properties with no service
 * call or event.
 */
using System.ComponentModel;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PVcSettingsPackage.VM
{
    public class VMRunTimeSettingService : INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// m_Service is still null here, so the assignments to the guarded setters store nothing
        /// and their fields keep their default null; IsSetTerminalOnFirstLoad and the
        /// auto-properties are assigned directly.
        /// </summary>
        public VMRunTimeSettingService()
        {
            IsSetTerminalOnFirstLoad = false;
            Brightness = null;
            Contrast = null;
            ScreenSaverMode = null;
            ScreenSaverTimeout = null;
            KeyRepeatRate = null;
            KeyRepeatDelay = null;
            NetworkDevName = null;
            USBIPAddress = null;
            USBIPSubnet = null;
            USBIPDefaultGateway = null;
            StaticIPDhcp = null;
            StaticIPAddress = null;
            StaticIPSubnet = null;
            StaticIPDefaultGateway = null;
        }
        #endregion    

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Services
        /// <summary>
        /// Public field; until it is set, every guarded setter below discards its value.
        /// </summary>
        public IPVcSettingsManager m_Service;
        #endregion

        #region Public Methods

        /// <summary>
        /// Throws NullReferenceException if the argument is null. Fields are written directly, so
        /// values outside the setters' ranges are kept as given and no PropertyChanged fires;
        /// NetworkDevName and the IP values go through auto-properties with the same effect.
        /// </summary>
        public void Initialize(ApplicationConfigService m_AppConfigService)
        {
            _Brightness = m_AppConfigService.Brightness;
            _Contrast = m_AppConfigService.Contrast;
            _IsSetTerminalOnFirstLoad = m_AppConfigService.IsSetTerminalOnFirstLoad;
            _KeyRepeatDelay = m_AppConfigService.KeyRepeatDelay;
            _KeyRepeatRate = m_AppConfigService.KeyRepeatRate;
            NetworkDevName = m_AppConfigService.NetworkDevName;
            _ScreenSaverMode = m_AppConfigService.ScreenSaverMode;
            _ScreenSaverTimeout = m_AppConfigService.ScreenSaverTimeout;
            StaticIPAddress = m_AppConfigService.StaticIPAddress;
            StaticIPDefaultGateway = m_AppConfigService.StaticIPDefaultGateway;
            StaticIPDhcp = m_AppConfigService.StaticIPDhcp;
            StaticIPSubnet = m_AppConfigService.StaticIPSubnet;
            USBIPAddress = m_AppConfigService.USBIPAddress;
            USBIPDefaultGateway = m_AppConfigService.USBIPDefaultGateway;
            USBIPSubnet = m_AppConfigService.USBIPSubnet;
        }
        #endregion

        #region Properties

        private bool _IsSetTerminalOnFirstLoad;
        /// <summary>
        /// Unlike the other settings, this setter neither consults the service nor checks the
        /// value; it always stores and notifies.
        /// </summary>
        public bool IsSetTerminalOnFirstLoad
        {
            get { return _IsSetTerminalOnFirstLoad; }
            set
            {
                _IsSetTerminalOnFirstLoad = value;
                OnPropertyChanged("IsSetTerminalOnFirstLoad");
            }
        }

        private uint? _Brightness;
        public uint? Brightness
        {
            // Example: with nothing stored, the getter returns 100 while BrightnessHasValue is
            // false, so callers can tell a default from a stored 100.
            get { return _Brightness.HasValue ? _Brightness : 100; }
            set
            {
                // Null passes the check and clears the setting if the service agrees; 0 or 101 is
                // ignored without notice and without calling the service.
                if (!value.HasValue || (value >= 1 && value <= 100))
                {
                    if (m_Service != null && m_Service.SetRuntimeProperty("Brightness", value))
                    {
                        _Brightness = value;
                        OnPropertyChanged("Brightness");
                    }
                }
            }
        }
        public bool BrightnessHasValue
        {
            get { return _Brightness.HasValue ? true : false; }
        }

        private uint? _Contrast;
        public uint? Contrast
        {
            get { return _Contrast.HasValue ? _Contrast : 100; }
            set
            {
                if (!value.HasValue || (value >= 1 && value <= 100))
                {
                    if (m_Service != null && m_Service.SetRuntimeProperty("Contrast", value))
                    {
                        _Contrast = value;
                        OnPropertyChanged("Contrast");
                    }
                }
            }
        }
        public bool ContrastHasValue
        {
            get { return _Contrast.HasValue ? true : false; }
        }

        private EnumScreenSaverMode? _ScreenSaverMode;
        public EnumScreenSaverMode? ScreenSaverMode
        {
            // Falls back to EnumScreenSaverMode.Logo; the setter has no range check and forwards
            // any value, including null.
            get { return _ScreenSaverMode.HasValue ? _ScreenSaverMode : EnumScreenSaverMode.Logo; }
            set
            {
                if (m_Service != null && m_Service.SetRuntimeProperty("ScreenSaverMode", value))
                {
                    _ScreenSaverMode = value;
                    OnPropertyChanged("ScreenSaverMode");
                }
            }
        }
        public bool ScreenSaverModeHasValue
        {
            get { return _ScreenSaverMode.HasValue ? true : false; }
        }

        private uint? _ScreenSaverTimeout;
        public uint? ScreenSaverTimeout
        {
            get { return _ScreenSaverTimeout.HasValue ? _ScreenSaverTimeout : 600; }
            set
            {
                // Accepts 1 to 3600; the getter's fallback of 600 lies inside that range.
                if (!value.HasValue || (value >= 1 && value <= 3600))
                {
                    if (m_Service != null && m_Service.SetRuntimeProperty("ScreenSaverTimeout", value))
                    {
                        _ScreenSaverTimeout = value;
                        OnPropertyChanged("ScreenSaverTimeout");
                    }
                }
            }
        }
        public bool ScreenSaverTimeoutHasValue
        {
            get { return _ScreenSaverTimeout.HasValue ? true : false; }
        }

        private uint? _KeyRepeatRate;
        public uint? KeyRepeatRate
        {
            get { return _KeyRepeatRate.HasValue ? _KeyRepeatRate : 0; }
            set
            {
                // The lower bound is always met for uint, so only values above 20 are rejected; an
                // unset value reads as 0.
                if (!value.HasValue || (value >= 0 && value <= 20))
                {
                    if (m_Service != null && m_Service.SetRuntimeProperty("KeyRepeatRate", value))
                    {
                        _KeyRepeatRate = value;
                        OnPropertyChanged("KeyRepeatRate");
                    }
                }
            }
        }
        public bool KeyRepeatRateHasValue
        {
            get { return _KeyRepeatRate.HasValue ? true : false; }
        }

        private uint? _KeyRepeatDelay;
        public uint? KeyRepeatDelay
        {
            // Falls back to 375 when unset; the setter has no range check, so any value the
            // service accepts is stored.
            get { return _KeyRepeatDelay.HasValue ? _KeyRepeatDelay : 375; }
            set
            {
                if (m_Service != null && m_Service.SetRuntimeProperty("KeyRepeatDelay", value))
                {
                    _KeyRepeatDelay = value;
                    OnPropertyChanged("KeyRepeatDelay");
                }
            }
        }
        public bool KeyRepeatDelayHasValue
        {
            get { return _KeyRepeatDelay.HasValue ? true : false; }
        }

        public string NetworkDevName { get; set; }

        public string USBIPAddress { get; set; }

        public string USBIPSubnet { get; set; }

        public string USBIPDefaultGateway { get; set; }

        /// <summary>
        /// Nullable bool, so it can hold true, false or no value; like the address strings beside
        /// it, it is neither checked nor forwarded.
        /// </summary>
        public bool? StaticIPDhcp { get; set; }

        public string StaticIPAddress { get; set; }

        public string StaticIPSubnet { get; set; }

        public string StaticIPDefaultGateway { get; set; }
        #endregion
    }
}
