using System;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime.SettingsManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcSettingsPackage.VM;
using Microsoft.VisualStudio.Shell;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// The USB/Ethernet page of the communication editor: the terminal's USB and Ethernet IP
    /// settings of the application configuration, written to the runtime as they are edited.
    /// </summary>
    public class USBEthernetSettingEditor : UserControl
    {
        private ApplicationConfigService m_AppConfigService;
        private readonly VMRunTimeSettingService m_VM = new VMRunTimeSettingService();
        private readonly TableLayoutPanel m_Table = new TableLayoutPanel();
        private readonly TextBox m_USBIPAddr = new TextBox();
        private readonly TextBox m_USBSubnet = new TextBox();
        private readonly TextBox m_USBGateway = new TextBox();
        private readonly CheckBox m_UseDHCP = new CheckBox();
        private readonly TextBox m_EthernetIPAddr = new TextBox();
        private readonly TextBox m_EthernetSubnet = new TextBox();
        private readonly TextBox m_EthernetGateway = new TextBox();
        /// <summary>
        /// This is true while UpdateUI writes the controls, so the handlers do not send the shown
        /// values back to the runtime.
        /// </summary>
        private bool m_Updating;

        public USBEthernetSettingEditor(ref ApplicationConfigService appConfigService)
        {
            // Only the reference is kept. When GetRuntimeProperties later replaces this field
            // through ref, the caller's variable does not follow.
            m_AppConfigService = appConfigService;
            m_Table.Dock = DockStyle.Fill;
            m_Table.ColumnCount = 2;
            m_Table.AutoSize = true;
            AddRow("USB IP address", m_USBIPAddr, "USBIPAddress", (vm, text) => vm.USBIPAddress = text);
            AddRow("USB subnet mask", m_USBSubnet, "USBIPSubnet", (vm, text) => vm.USBIPSubnet = text);
            AddRow("USB default gateway", m_USBGateway, "USBIPDefaultGateway", (vm, text) => vm.USBIPDefaultGateway = text);
            m_UseDHCP.Text = "DHCP";
            // A click is stored at once. UpdateUI runs in every case, so the address fields follow
            // the box and a refused change turns the box back.
            m_UseDHCP.CheckedChanged += (s, e) => { if (!m_Updating && Store("StaticIPDhcp", m_UseDHCP.Checked)) { m_VM.StaticIPDhcp = m_UseDHCP.Checked; } UpdateUI(); };
            m_Table.Controls.Add(new Label { Text = PVcSettingsPkgStrRes.Ethernet, AutoSize = true });
            m_Table.Controls.Add(m_UseDHCP);
            AddRow("IP address", m_EthernetIPAddr, "StaticIPAddress", (vm, text) => vm.StaticIPAddress = text);
            AddRow("Subnet mask", m_EthernetSubnet, "StaticIPSubnet", (vm, text) => vm.StaticIPSubnet = text);
            AddRow("Default gateway", m_EthernetGateway, "StaticIPDefaultGateway", (vm, text) => vm.StaticIPDefaultGateway = text);
            Controls.Add(m_Table);
        }

        /// <summary>
        /// A value goes to the runtime first; the view model takes it only when the runtime
        /// accepted it, else the page shows the stored values again.
        /// </summary>
        private bool Store(string propName, object value)
        {
            // With no service, every edit is refused and the page shows the stored values again.
            return m_VM.m_Service != null && m_VM.m_Service.SetRuntimeProperty(propName, value);
        }

        private void AddRow(string label, TextBox box, string propName, Action<VMRunTimeSettingService, string> store)
        {
            box.Width = 150;
            // Values are stored when the box loses focus, not on each keystroke. Empty text is
            // passed on as it is.
            box.Leave += (s, e) =>
            {
                if (m_Updating)
                    return;
                if (Store(propName, box.Text))
                    store(m_VM, box.Text);
                else
                    UpdateUI();
            };
            m_Table.Controls.Add(new Label { Text = label, AutoSize = true });
            m_Table.Controls.Add(box);
        }

        /// <summary>
        /// Reads the application's settings from the runtime and shows them.
        /// </summary>
        public void InitializeEditor()
        {
            // The service is looked up again on every load, so a page that is reloaded picks up
            // the current one.
            IPVcSettingsManager service = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcSettingsManager;
            m_VM.m_Service = service;
            // Without a service or a configuration, the view model keeps its earlier values, and
            // these are what is shown.
            if (service != null && m_AppConfigService != null)
            {
                // The runtime fills the configuration before the view model reads it.
                service.GetRuntimeProperties(ref m_AppConfigService);
                m_VM.Initialize(m_AppConfigService);
            }
            UpdateUI();
        }

        /// <summary>
        /// Shows the current values; the static address fields are enabled only without DHCP.
        /// </summary>
        public void UpdateUI()
        {
            m_Updating = true;
            m_USBIPAddr.Text = m_VM.USBIPAddress;
            m_USBSubnet.Text = m_VM.USBIPSubnet;
            m_USBGateway.Text = m_VM.USBIPDefaultGateway;
            // Only a value of true checks the box.
            m_UseDHCP.Checked = m_VM.StaticIPDhcp == true;
            m_EthernetIPAddr.Text = m_VM.StaticIPAddress;
            m_EthernetSubnet.Text = m_VM.StaticIPSubnet;
            m_EthernetGateway.Text = m_VM.StaticIPDefaultGateway;
            m_EthernetIPAddr.Enabled = m_EthernetSubnet.Enabled = m_EthernetGateway.Enabled = !m_UseDHCP.Checked;
            m_Updating = false;
        }
    }
}
