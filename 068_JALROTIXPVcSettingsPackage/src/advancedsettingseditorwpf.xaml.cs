/*
 * Edits a project's runtime and terminal settings in a WPF panel by pairing a settings service,
 * fetched from the global service provider, with a view model that serves as the DataContext. The
 * constructor loads the runtime properties into an ApplicationConfigService and hands it and the
 * service to the view model. InitializeEditor then shows or hides the Ethernet and USB sections
 * for the current platform and calls UpdateUI, which copies the view model's values into the check
 * boxes and text boxes. The handlers below send network edits to the service with
 * SetRuntimeProperty, while the runtime-value handlers write only to the view model. The
 * m_Initializing flag is shared by all of them and keeps programmatic control updates from being
 * written back as user edits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VMENUM = JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using JALROTIX.PVcPrjOrgPackage.Interfaces;

namespace JALROTIX.PVcSettingsPackage
{
    /// <span class="doc">
    /// 
    ///     SettingsEditor to modify settings.xml.
    /// 
    ///     This is the main class for the SettingsEditor user control.
    ///     The resource that loads it is specified in xaml file and this is its code behind.
    /// 
    ///     NOTE: The corresponding project template must be modified accordingly for
    ///     future changes to the SettingsEditor.
    /// 
    /// </span>
    public partial class AdvancedSettingsEditorWPF : UserControl
    {
        #region Events
        /// <span class="doc">
        /// IsSetTerminalOnFirstLoad Value Changed event.
        /// </span>
        public event EventHandler IsSetTerminalOnFirstLoadValueChanged;

        #endregion Events
        #region Fields

        /// <summary>
        /// Settings service taken from the global service provider. It is null when the provider
        /// has no such service or the service does not implement this interface, and most network
        /// handlers treat null as a reason to revert the UI.
        /// </summary>
        private JALROTIX.PVcBridgePackage.Interfaces.IPVcSettingsManager m_Service;

        /// <summary>
        /// Re-entrancy guard. While true, assigning Text or IsChecked from code, which still raises
        /// TextChanged and similar events, must not be sent back to the service; the constructor
        /// and UpdateUI set it for the duration of their work.
        /// </summary>
        private bool m_Initializing = false;

        /// <summary>
        /// Holds the runtime properties read from the service. It is passed to the view model's
        /// Initialize and stays freshly constructed when no service is available.
        /// </summary>
        private JALROTIX.CommonLibrary.Runtime.SettingsManager.ApplicationConfigService m_AppConfigService;

        /// <summary>
        /// View model bound as DataContext. UpdateUI reads from it, and the handlers update it
        /// after the service accepts a value.
        /// </summary>
        VM.VMRunTimeSettingService vm_RunTimeSettingService;

        #endregion Fields

        #region Constructors

        /// <span class="doc">
        /// 
        ///     Initializes the SettingsEditor user control.
        /// 
        /// </span>
        public AdvancedSettingsEditorWPF()
        {
            // Must run first, because every later line and handler uses the named controls it
            // creates, such as m_ScreenSaverModeList.
            this.InitializeComponent();

            // removing the read only managment to allow all edit.  In addition, the property callbacks will revert back if service is null or set fails.

            m_Initializing = true;
            // The as cast leaves m_Service null instead of throwing when the returned object is
            // missing or does not implement IPVcSettingsManager.
            m_Service = Package.GetGlobalService(typeof(JALROTIX.PVcBridgePackage.Interfaces.SPVcBridgeServices)) as JALROTIX.PVcBridgePackage.Interfaces.IPVcSettingsManager;
            vm_RunTimeSettingService = new VM.VMRunTimeSettingService();
            m_AppConfigService = new JALROTIX.CommonLibrary.Runtime.SettingsManager.ApplicationConfigService();

            // Without a service the view model is initialized from the empty
            // ApplicationConfigService, so every setting starts unset.
            if (m_Service != null)
            {
                // Passed by ref, so the service may fill the instance or replace it before the
                // view model sees it.
                m_Service.GetRuntimeProperties(ref m_AppConfigService);
            }
            // The service reference is handed over before Initialize, even when it is null, so the
            // view model has it during initialization.
            vm_RunTimeSettingService.m_Service=m_Service;
            vm_RunTimeSettingService.Initialize(m_AppConfigService);

            // The flag is cleared before the enumeration list and DataContext are assigned, so any
            // handler raised by those bindings runs as a normal edit.
            m_Initializing = false;

            // Bind to Enumeration 
            m_ScreenSaverModeList.ItemsSource = Enum.GetValues(typeof(VMENUM.EnumScreenSaverMode));

            // set the data context
            this.DataContext = vm_RunTimeSettingService;

            // Intialize the UI
            InitializeEditor();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Adapts the layout to the current application's platform, then fills the controls. The
        /// constructor calls it, and it can be called again to refresh.
        /// </summary>
        public void InitializeEditor()
        {
            // Check for USB or Ethernet support
            IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;

            // Both default to false, so without the project organization service the Ethernet grid
            // is collapsed and the USB row is kept.
            bool supportsEthernet  = false;
            bool isSPx = false;

            if (prjOrgService != null)
            {
                ApplicationInfo info;
                // The platform details come from the application info that the project
                // organization service returns through the out parameter.
                prjOrgService.GetCurrentApplicationInfo(out info);
                supportsEthernet  = info.PlatformInfo.SupportsEthernet;
                // Only the SPx series hides the USB row; every other series keeps it.
                isSPx = (info.PlatformInfo.Series == PlatformSeries.SPx);
            }

            // Collapsed removes the Ethernet grid from layout entirely, while Visible restores it
            // when this method runs again for a platform that supports Ethernet.
            if (supportsEthernet)
            {
                _GridEthernet.Visibility = Visibility.Visible;
            }
            else
            {
                _GridEthernet.Visibility = Visibility.Collapsed;
            }
            if (isSPx)
            {
                // The USB row is hidden by giving it a height of zero, not by changing visibility.
                // Its controls stay in the tree and UpdateUI still fills them. Nothing here
                // restores the height for a non-SPx platform.
                GridLength glHeight = new GridLength(0);
                
                _USBRow.Height = glHeight; 
            }

            // Runs last so the controls, including those in sections just hidden, show the view
            // model's current values.
            UpdateUI();
        }

        /// <span class="doc">
        /// 
        ///     Updates the user interface.
        /// 
        /// </span>
        public void UpdateUI()
        {
            // Guards every assignment below, so that setting Text or IsChecked does not reach the
            // TextChanged handlers and send values to the service. It is cleared at the end of
            // this method.
            m_Initializing = true;

            // Each network setting follows the same pattern. Its "set" check box is enabled only
            // when IsSetTerminalOnFirstLoad is true, and it is checked when the view model value
            // is not null. The text box is enabled only when both are true, and it shows the value
            // or an empty string.
            m_SetNetDeviceNameChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            // A null name means unset and an empty string means set but blank. For example,
            // NetworkDevName "" gives a checked box with an empty text, and null gives an
            // unchecked box with an empty text.
            m_SetNetDeviceNameChkBox.IsChecked = (vm_RunTimeSettingService.NetworkDevName != null);
            // IsChecked.Value is safe to read here, because the line above assigned a plain bool.
            m_DeviceNameText.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetNetDeviceNameChkBox.IsChecked.Value;
            m_DeviceNameText.Text = (vm_RunTimeSettingService.NetworkDevName != null ? vm_RunTimeSettingService.NetworkDevName : "");

            m_SetUSBIPAddrChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            m_SetUSBIPAddrChkBox.IsChecked = (vm_RunTimeSettingService.USBIPAddress != null);
            m_USBIPAddrText.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetUSBIPAddrChkBox.IsChecked.Value;            
            m_USBIPAddrText.Text = (vm_RunTimeSettingService.USBIPAddress != null ? vm_RunTimeSettingService.USBIPAddress : "");

            m_SetUSBSubnetMaskChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            m_SetUSBSubnetMaskChkBox.IsChecked = (vm_RunTimeSettingService.USBIPSubnet != null);
            m_USBSubnetMaskText.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetUSBSubnetMaskChkBox.IsChecked.Value;            
            m_USBSubnetMaskText.Text = (vm_RunTimeSettingService.USBIPSubnet != null ? vm_RunTimeSettingService.USBIPSubnet : "");
                       
            m_SetUSBDefaultGatewayChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            m_SetUSBDefaultGatewayChkBox.IsChecked = (vm_RunTimeSettingService.USBIPDefaultGateway != null);
            m_USBDefaultGatewayText.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetUSBDefaultGatewayChkBox.IsChecked.Value;            
            m_USBDefaultGatewayText.Text = (vm_RunTimeSettingService.USBIPDefaultGateway != null ? vm_RunTimeSettingService.USBIPDefaultGateway : "");
                       
                       
            // The DHCP group uses a nullable bool in place of a string. HasValue drives the check
            // box, and the value chooses between the two radio buttons.
            m_SetEthernetUseDHCPChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            m_SetEthernetUseDHCPChkBox.IsChecked = vm_RunTimeSettingService.StaticIPDhcp.HasValue;
            m_radiobtnDHCP.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetEthernetUseDHCPChkBox.IsChecked.Value;
            m_radiobtnStatic.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetEthernetUseDHCPChkBox.IsChecked.Value;
            // A null StaticIPDhcp is shown as DHCP not selected, so the Static radio button ends
            // up checked even while the setting is unset.
            m_radiobtnDHCP.IsChecked = vm_RunTimeSettingService.StaticIPDhcp.HasValue ? vm_RunTimeSettingService.StaticIPDhcp.Value : false;
            // Static is always the inverse of DHCP. For example, StaticIPDhcp true gives DHCP
            // checked and Static unchecked, while false or null gives DHCP unchecked and Static
            // checked.
            m_radiobtnStatic.IsChecked = !(m_radiobtnDHCP.IsChecked.Value);

            m_SetEthernetIPAddrChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            m_SetEthernetIPAddrChkBox.IsChecked = (vm_RunTimeSettingService.StaticIPAddress != null);
            m_EthernetIPAddrText.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetEthernetIPAddrChkBox.IsChecked.Value;            
            m_EthernetIPAddrText.Text = (vm_RunTimeSettingService.StaticIPAddress != null ? vm_RunTimeSettingService.StaticIPAddress : "");
                       
            m_SetEthernetSubnetMaskChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            m_SetEthernetSubnetMaskChkBox.IsChecked = (vm_RunTimeSettingService.StaticIPSubnet != null);
            m_EthernetSubnetMaskText.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetEthernetSubnetMaskChkBox.IsChecked.Value;            
            m_EthernetSubnetMaskText.Text = (vm_RunTimeSettingService.StaticIPSubnet != null ? vm_RunTimeSettingService.StaticIPSubnet : "");
                       
            m_SetEthernetDefaultGatewayChkBox.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad;

            m_SetEthernetDefaultGatewayChkBox.IsChecked = (vm_RunTimeSettingService.StaticIPDefaultGateway != null);
            m_EthernetDefaultGatewayText.IsEnabled = vm_RunTimeSettingService.IsSetTerminalOnFirstLoad && m_SetEthernetDefaultGatewayChkBox.IsChecked.Value;            
            m_EthernetDefaultGatewayText.Text = (vm_RunTimeSettingService.StaticIPDefaultGateway != null ? vm_RunTimeSettingService.StaticIPDefaultGateway : "");
                       

            // Cleared only at the very end, because every assignment above can raise a handler.
            m_Initializing = false;
        }

        #endregion Public Methods

        #region Helper Methods         

        /// <summary>
        /// The text-changed handlers all work the same way. Each keystroke is sent to the service
        /// under its property name, and the view model is updated only when the service accepts the
        /// value.
        /// </summary>
        private void m_EthernetIPAddrText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skips changes made by UpdateUI or the constructor. Without this check, refreshing
            // the UI would send every field back to the service.
            if (m_Initializing)
            {
                return;
            }

            string val = m_EthernetIPAddrText.Text;
            // When there is no service or the service rejects the text, the view model keeps its
            // last accepted value.
            if (m_Service != null && m_Service.SetRuntimeProperty("StaticIPAddress", val))
            {
                vm_RunTimeSettingService.StaticIPAddress = val;
            }
            else
            {
                // Reverts the text box to the view model's last accepted value. UpdateUI sets
                // m_Initializing first, so resetting Text does not call this handler again.
                UpdateUI();
            }
        }

        private void m_EthernetSubnetMaskText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Initializing)
            {
                return;
            }

            string val = m_EthernetSubnetMaskText.Text;
            // Same write-then-mirror pattern as the IP address, under the StaticIPSubnet property
            // name.
            if (m_Service != null && m_Service.SetRuntimeProperty("StaticIPSubnet", val))
            {
                vm_RunTimeSettingService.StaticIPSubnet = val;
            }
            else
            {
                UpdateUI();
            }
        }

        private void m_EthernetDefaultGatewayText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Initializing)
            {
                return;
            }

            string val = m_EthernetDefaultGatewayText.Text;
            // Same write-then-mirror pattern for the Ethernet gateway under
            // StaticIPDefaultGateway.
            if (m_Service != null && m_Service.SetRuntimeProperty("StaticIPDefaultGateway", val))
            {
                vm_RunTimeSettingService.StaticIPDefaultGateway = val;
            }
            else
            {
                UpdateUI();
            }
        }

        private void m_USBIPAddrText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Initializing)
            {
                return;
            }

            string val = m_USBIPAddrText.Text;
            // USB fields use their own property names, USBIPAddress, USBIPSubnet and
            // USBIPDefaultGateway, separate from the Ethernet ones.
            if (m_Service != null && m_Service.SetRuntimeProperty("USBIPAddress", val))
            {
                vm_RunTimeSettingService.USBIPAddress= val;
            }
            else
            {
                UpdateUI();
            }
        }

        private void m_USBSubnetMaskText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Initializing)
            {
                return;
            }

            string val = m_USBSubnetMaskText.Text;
            // Same write-then-mirror pattern for the USB subnet mask.
            if (m_Service != null && m_Service.SetRuntimeProperty("USBIPSubnet", val))
            {
                vm_RunTimeSettingService.USBIPSubnet = val;
            }
            else
            {
                UpdateUI();
            }
        }

        private void m_USBDefaultGatewayText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Initializing)
            {
                return;
            }

            string val = m_USBDefaultGatewayText.Text;
            // Same write-then-mirror pattern for the USB gateway.
            if (m_Service != null && m_Service.SetRuntimeProperty("USBIPDefaultGateway", val))
            {
                vm_RunTimeSettingService.USBIPDefaultGateway = val;
            }
            else
            {
                UpdateUI();
            }
        }

        private void m_DeviceNameText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Initializing)
            {
                return;
            }

            string val = m_DeviceNameText.Text;
            // The device name is stored under NetworkDevName, which the "set" check-box handler
            // below also writes.
            if (m_Service != null && m_Service.SetRuntimeProperty("NetworkDevName", val))
            {
                vm_RunTimeSettingService.NetworkDevName = val;
            }
            else
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// The "set" check-box handlers switch a setting between unset (null) and set-but-blank
        /// (""). The text handlers then fill in the actual value once the text box is enabled.
        /// </summary>
        private void m_SetNetDeviceNameChkBox_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate check box has no bool to map, so the click is ignored.
            if (!m_SetNetDeviceNameChkBox.IsChecked.HasValue)
            {
                return;
            }
            // With no service the click cannot be stored. UpdateUI puts the check box back to the
            // state given by the unchanged view model value.
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert ""
                vm_RunTimeSettingService.NetworkDevName = (m_SetNetDeviceNameChkBox.IsChecked.Value ? "" : null);
                // Both branches send the same value the view model now holds, so the service and
                // the view model are given matching values. The result of SetRuntimeProperty is
                // not checked here, and the view model keeps the new value either way.
                if (vm_RunTimeSettingService.NetworkDevName != null)
                {
                    m_Service.SetRuntimeProperty("NetworkDevName", vm_RunTimeSettingService.NetworkDevName);
                }
                else
                {
                    m_Service.SetRuntimeProperty("NetworkDevName", null);
                }
                // Refreshes the dependent text box. For example, checking the box gives
                // NetworkDevName "", so the text box is enabled and empty, provided
                // IsSetTerminalOnFirstLoad is true.
                UpdateUI();
            }
        }

        private void m_SetUSBIPAddrChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetUSBIPAddrChkBox.IsChecked.HasValue)
            {
                return;
            }
            // Same null-service revert as the device name check box, applied to the USB IP
            // address.
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert ""
                vm_RunTimeSettingService.USBIPAddress = (m_SetUSBIPAddrChkBox.IsChecked.Value ? "" : null);
                // Checked means "" and unchecked means null, and the same value goes to the
                // service under USBIPAddress.
                if (vm_RunTimeSettingService.USBIPAddress != null)
                {
                    m_Service.SetRuntimeProperty("USBIPAddress", vm_RunTimeSettingService.USBIPAddress);
                }
                else
                {
                    m_Service.SetRuntimeProperty("USBIPAddress", null);
                }
                UpdateUI();
            }
        }

        private void m_SetUSBSubnetMaskChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetUSBSubnetMaskChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert ""
                vm_RunTimeSettingService.USBIPSubnet = (m_SetUSBSubnetMaskChkBox.IsChecked.Value ? "" : null);
                // Same null or empty mapping for the USB subnet mask.
                if (vm_RunTimeSettingService.USBIPSubnet != null)
                {
                    m_Service.SetRuntimeProperty("USBIPSubnet", vm_RunTimeSettingService.USBIPSubnet);
                }
                else
                {
                    m_Service.SetRuntimeProperty("USBIPSubnet", null);
                }
                UpdateUI();
            }
        }

        private void m_SetUSBDefaultGatewayChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetUSBDefaultGatewayChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert ""
                vm_RunTimeSettingService.USBIPDefaultGateway = (m_SetUSBDefaultGatewayChkBox.IsChecked.Value ? "" : null);
                // Same null or empty mapping for the USB gateway.
                if (vm_RunTimeSettingService.USBIPDefaultGateway != null)
                {
                    m_Service.SetRuntimeProperty("USBIPDefaultGateway", vm_RunTimeSettingService.USBIPDefaultGateway);
                }
                else
                {
                    m_Service.SetRuntimeProperty("USBIPDefaultGateway", null);
                }
                UpdateUI();
            }
        }
        /// <summary>
        /// DHCP uses a nullable bool, so checking the box starts the setting at false. UpdateUI
        /// then shows the Static radio button selected, and unchecking stores null.
        /// </summary>
        private void m_SetEthernetUseDHCPChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetEthernetUseDHCPChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert false
                vm_RunTimeSettingService.StaticIPDhcp = (m_SetEthernetUseDHCPChkBox.IsChecked.Value ? false : null);
                // The conditional has type bool?, so the service receives either the boxed false
                // or null.
                if (vm_RunTimeSettingService.StaticIPDhcp != null)
                {
                    m_Service.SetRuntimeProperty("StaticIPDhcp", vm_RunTimeSettingService.StaticIPDhcp);
                }
                else
                {
                    m_Service.SetRuntimeProperty("StaticIPDhcp", null);
                }
                // Enables or disables both radio buttons to match the new state of the check box.
                UpdateUI();
            }
        }

        private void m_SetEthernetIPAddrChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetEthernetIPAddrChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert ""
                vm_RunTimeSettingService.StaticIPAddress = (m_SetEthernetIPAddrChkBox.IsChecked.Value ? "" : null);
                // Same null or empty mapping for the Ethernet static IP address.
                if (vm_RunTimeSettingService.StaticIPAddress != null)
                {
                    m_Service.SetRuntimeProperty("StaticIPAddress", vm_RunTimeSettingService.StaticIPAddress);
                }
                else
                {
                    m_Service.SetRuntimeProperty("StaticIPAddress", null);
                }
                UpdateUI();
            }
        }

        private void m_SetEthernetSubnetMaskChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetEthernetSubnetMaskChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert ""
                vm_RunTimeSettingService.StaticIPSubnet = (m_SetEthernetSubnetMaskChkBox.IsChecked.Value ? "" : null);
                // Same null or empty mapping for the Ethernet subnet mask.
                if (vm_RunTimeSettingService.StaticIPSubnet != null)
                {
                    m_Service.SetRuntimeProperty("StaticIPSubnet", vm_RunTimeSettingService.StaticIPSubnet);
                }
                else
                {
                    m_Service.SetRuntimeProperty("StaticIPSubnet", null);
                }
                UpdateUI();
            }
        }

        private void m_SetEthernetDefaultGatewayChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetEthernetDefaultGatewayChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing && m_Service == null)
            {
                UpdateUI();
            }
            else if (!m_Initializing)
            {
                // not set then insert null, but if checked , then insert ""
                vm_RunTimeSettingService.StaticIPDefaultGateway = (m_SetEthernetDefaultGatewayChkBox.IsChecked.Value ? "" : null);
                // Same null or empty mapping for the Ethernet gateway.
                if (vm_RunTimeSettingService.StaticIPDefaultGateway != null)
                {
                    m_Service.SetRuntimeProperty("StaticIPDefaultGateway", vm_RunTimeSettingService.StaticIPDefaultGateway);
                }
                else
                {
                    m_Service.SetRuntimeProperty("StaticIPDefaultGateway", null);
                }
                UpdateUI();
            }
        }

        #region Runtime

        /// <summary>
        /// The runtime-value handlers write only to the view model and make no direct
        /// SetRuntimeProperty call. A checked box copies the numeric control's value, and an
        /// unchecked box stores null.
        /// </summary>
        private void m_BrightnessChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_Initializing)
            {
                if (m_BrightnessChkBox.IsChecked.Value)
                {
                    try
                    {
                        // If reading or converting the control value throws, brightness falls back
                        // to 100.
                        vm_RunTimeSettingService.Brightness = (uint)m_BrightnessValue.Value;
                    }
                    catch
                    {

                        vm_RunTimeSettingService.Brightness = 100;
                    }
                }
                else
                {
                    vm_RunTimeSettingService.Brightness = null;
                }
            }
        }

        /// <summary>
        /// Turning the terminal-on-first-load option on or off goes to the service first. The view
        /// model changes only when the service accepts it, and turning it off also clears the
        /// dependent settings.
        /// </summary>
        private void m_SetRTOnFirstLoadChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_SetRTOnFirstLoadChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {
                bool val = m_SetRTOnFirstLoadChkBox.IsChecked.Value;
                // With no service, or when the service rejects the change, nothing is stored.
                // UpdateUI below still runs, and the event is still raised.
                if (m_Service != null && m_Service.SetRuntimeProperty("IsSetTerminalOnFirstLoad", val))
                {
                    vm_RunTimeSettingService.IsSetTerminalOnFirstLoad = val;
                    // Each dependent property is cleared on the service and set to null in the
                    // view model only when the service accepts that clear, so a rejected property
                    // keeps its old value.
                    if(!val)
                    {
                        // Clear all current Runtime Setting except Flow Controller
                        if (m_Service.SetRuntimeProperty("Brightness", null))
                        {
                            vm_RunTimeSettingService.Brightness = null;
                        }
                        if (m_Service.SetRuntimeProperty("Contrast", null))
                        {
                            vm_RunTimeSettingService.Contrast = null;
                        }
                        if (m_Service.SetRuntimeProperty("ScreenSaverMode", null))
                        {
                            vm_RunTimeSettingService.ScreenSaverMode = null;
                        }
                        if (m_Service.SetRuntimeProperty("ScreenSaverTimeout", null))
                        {
                            vm_RunTimeSettingService.ScreenSaverTimeout = null;
                        }
                        if (m_Service.SetRuntimeProperty("KeyRepeatRate", null))
                        {
                            vm_RunTimeSettingService.KeyRepeatRate = null;
                        }
                        if (m_Service.SetRuntimeProperty("KeyRepeatDelay", null))
                        {
                            vm_RunTimeSettingService.KeyRepeatDelay = null;
                        }
                        if (m_Service.SetRuntimeProperty("NetworkDevName", null))
                        {
                            vm_RunTimeSettingService.NetworkDevName = null;
                        }
                        if (m_Service.SetRuntimeProperty("USBIPAddress", null))
                        {
                            vm_RunTimeSettingService.USBIPAddress = null;
                        }
                        if (m_Service.SetRuntimeProperty("USBIPSubnet", null))
                        {
                            vm_RunTimeSettingService.USBIPSubnet = null;
                        }
                        if (m_Service.SetRuntimeProperty("USBIPDefaultGateway", null))
                        {
                            vm_RunTimeSettingService.USBIPDefaultGateway = null;
                        }
                        if (m_Service.SetRuntimeProperty("StaticIPDhcp", null))
                        {
                            vm_RunTimeSettingService.StaticIPDhcp = null;
                        }
                        if (m_Service.SetRuntimeProperty("StaticIPAddress", null))
                        {
                            vm_RunTimeSettingService.StaticIPAddress = null;
                        }
                        if (m_Service.SetRuntimeProperty("StaticIPSubnet", null))
                        {
                            vm_RunTimeSettingService.StaticIPSubnet = null;
                        }
                        if (m_Service.SetRuntimeProperty("StaticIPDefaultGateway", null))
                        {
                            vm_RunTimeSettingService.StaticIPDefaultGateway = null;
                        }
                        // Sets the runtime check boxes to false from code. WPF raises Click only
                        // for user or automation clicks, so the Click handlers above do not run
                        // for this.
                        Unchecked();
                    }

                }
                // Runs whether or not the change was accepted. With the flag now false, it
                // disables every network "set" check box and text box.
                UpdateUI();

                // Raise Event
                if (IsSetTerminalOnFirstLoadValueChanged != null)
                {
                    // Each subscriber is called separately, so an exception thrown by one is
                    // swallowed and the remaining subscribers still run.
                    Delegate[] delegates = IsSetTerminalOnFirstLoadValueChanged.GetInvocationList();

                    foreach (Delegate delegt in delegates)
                    {
                        EventHandler SetTerminalOnFirstLoadValue = (EventHandler)delegt;
                        try
                        {
                            SetTerminalOnFirstLoadValue(this, EventArgs.Empty);
                        }
                        catch
                        {
                            // ignore exceptions from other event handlers
                        }
                    }
                }
            }
        }

        private void m_ContrastChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_ContrastChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {
                if (m_ContrastChkBox.IsChecked.Value)
                {
                    try
                    {
                        // If reading or converting the control value throws, contrast falls back
                        // to 100.
                        vm_RunTimeSettingService.Contrast = (uint)m_ContrastValue.Value;
                    }
                    catch
                    {

                        vm_RunTimeSettingService.Contrast = 100;
                    }
                }
                else
                {
                    vm_RunTimeSettingService.Contrast = null;
                }
            }
        }

        private void m_ScreenSaverModeChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_ScreenSaverModeChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {
                if (m_ScreenSaverModeChkBox.IsChecked.Value)
                {
                    try
                    {
                        // If nothing is selected, unboxing a null SelectedItem to the enum throws,
                        // and the mode falls back to DIGITAL_CLOCK.
                        vm_RunTimeSettingService.ScreenSaverMode = (VMENUM.EnumScreenSaverMode)m_ScreenSaverModeList.SelectedItem;
                    }
                    catch
                    {
                        vm_RunTimeSettingService.ScreenSaverMode = VMENUM.EnumScreenSaverMode.DIGITAL_CLOCK;
                    }
                }
                else
                {
                    vm_RunTimeSettingService.ScreenSaverMode = null;
                }
            }
        }

        private void m_ScreenSaverTimeoutChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_ScreenSaverTimeoutChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {
                if (m_ScreenSaverTimeoutChkBox.IsChecked.Value)
                {
                    try
                    {
                        // If reading or converting the control value throws, the screen saver
                        // timeout falls back to 600.
                        vm_RunTimeSettingService.ScreenSaverTimeout = (uint)m_ScreenSaverTimeoutValue.Value;
                    }
                    catch
                    {
                        vm_RunTimeSettingService.ScreenSaverTimeout = 600;
                    }
                }
                else
                {
                    vm_RunTimeSettingService.ScreenSaverTimeout = null;
                }
            }
        }

        private void m_KeyRepeatRateChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_KeyRepeatRateChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {
                if (m_KeyRepeatRateChkBox.IsChecked.Value)
                {
                    try
                    {
                        // If reading or converting the control value throws, the key repeat rate
                        // falls back to 0.
                        vm_RunTimeSettingService.KeyRepeatRate = (uint)m_KeyRepeatRateValue.Value;
                    }
                    catch
                    {
                        vm_RunTimeSettingService.KeyRepeatRate = 0;
                    }
                }
                else
                {
                    vm_RunTimeSettingService.KeyRepeatRate = null;
                }
            }
        }

        private void m_KeyRepeatDelayChkBox_Click(object sender, RoutedEventArgs e)
        {
            if (!m_KeyRepeatDelayChkBox.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {
                if (m_KeyRepeatDelayChkBox.IsChecked.Value)
                {
                    try
                    {
                        // If reading or converting the control value throws, the key repeat delay
                        // falls back to 375, the same value the focus-loss check below restores.
                        vm_RunTimeSettingService.KeyRepeatDelay = (uint)m_KeyRepeatDelayValue.Value;
                    }
                    catch
                    {
                        vm_RunTimeSettingService.KeyRepeatDelay = 375;
                    }
                }
                else
                {
                    vm_RunTimeSettingService.KeyRepeatDelay = null;
                }
            }
        }

        private void m_ScreenSaverModeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_Initializing)
            {
                // A new selection is stored only while the mode check box is checked. Otherwise
                // the mode stays as it was, which is null after the box is unchecked.
                if (m_ScreenSaverModeChkBox.IsChecked.Value)
                {
                    var val = (VMENUM.EnumScreenSaverMode)(m_ScreenSaverModeList.SelectedItem);
                  
                    vm_RunTimeSettingService.ScreenSaverMode = val;
                }
            }
        }

        /// <summary>
        /// Unchecks the six runtime-value check boxes: brightness, contrast, screen saver mode and
        /// timeout, and key repeat delay and rate. It leaves the network check boxes to UpdateUI.
        /// </summary>
        void Unchecked()
        {
            m_BrightnessChkBox.IsChecked = false;
            m_ContrastChkBox.IsChecked = false;
            m_ScreenSaverModeChkBox.IsChecked = false;
            m_KeyRepeatDelayChkBox.IsChecked = false;
            m_KeyRepeatRateChkBox.IsChecked = false;
            m_ScreenSaverTimeoutChkBox.IsChecked = false;
        }


        /// <summary>
        /// Runs when the control loses focus, even while m_Initializing is set. It changes only the
        /// control; this handler does not write the view model.
        /// </summary>
        private void m_KeyRepeatDelayValue_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            decimal value = m_KeyRepeatDelayValue.Value;
            // The accepted range is 200 to 2000 inclusive. For example, 150 or 2500 is replaced by
            // 375, while 200 and 2000 are kept.
            if (value < 200 || value > 2000)
            {
                m_KeyRepeatDelayValue.Value = 375;
            }
        }
        #endregion
        /// <summary>
        /// The radio-button handlers send the chosen mode as a plain bool. When there is no service
        /// or the service rejects the value, UpdateUI restores the radio buttons from the view
        /// model.
        /// </summary>
        private void m_radiobtnDHCP_Click(object sender, RoutedEventArgs e)
        {
            if (!m_radiobtnDHCP.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {
                // insert bool
                bool val = m_radiobtnDHCP.IsChecked.Value;
                // A DHCP click sends its own checked state, so true means DHCP.
                if (m_Service != null && m_Service.SetRuntimeProperty("StaticIPDhcp", val))
                {
                    vm_RunTimeSettingService.StaticIPDhcp = val;
                }
                else
                {
                    UpdateUI();
                }
            }
        }
        private void m_radiobtnStatic_Click(object sender, RoutedEventArgs e)
        {
            if (!m_radiobtnStatic.IsChecked.HasValue)
            {
                return;
            }
            if (!m_Initializing)
            {                
                // static selected means DHCP is false, otherwise true
                bool val = true;
                // Static selected maps to StaticIPDhcp false. Any other state is treated as true,
                // meaning DHCP.
                if (m_radiobtnStatic.IsChecked.Value)
                {
                    val = false;
                }

                // On success the view model matches the service, and on failure UpdateUI brings
                // back the previous selection.
                if (m_Service != null && m_Service.SetRuntimeProperty("StaticIPDhcp", val))
                {
                    vm_RunTimeSettingService.StaticIPDhcp = val;
                }
                else
                {
                    UpdateUI();
                }
            }
        }
        #endregion Helper Methods

    }
}
