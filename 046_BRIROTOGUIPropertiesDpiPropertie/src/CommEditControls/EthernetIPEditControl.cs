using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Router;
using ElnoVan;

namespace BRIROTO.GUI.Properties.DpiProperties.CommEditControls
{
    /// <summary>
    /// Edits the EtherNet/IP settings of a DPI port's router: IP address, subnet mask, gateway and
    /// BootP (DHCP where the router supports it). Edits are handed out as pending changes, or
    /// written at once with Apply; each field is written through its router value.
    /// </summary>
    public class EthernetIPEditControl : UserControl, ICommConfig, IPendingChanges
    {
        /// <summary>
        /// One bit per field the user has changed; each set bit becomes one pending change.
        /// </summary>
        [Flags]
        enum EditingInfo : uint
        {
            None = 0x00,
            BootP = 0x01,
            NodeAddress = 0x02,
            SubnetMask = 0x04,
            GatewayAddress = 0x08,
        }

        private ModulePort m_currentModulePort;
        private DpiPort m_dpiPort;
        private IDpiRouter m_router;
        private EditingInfo m_userEditing;
        /// <summary>
        /// Set while LoadRouterInfo fills the controls, so the change events this raises are not
        /// counted as user edits.
        /// </summary>
        private bool m_loading;

        private readonly IPConfigurationControl ipAddress = new IPConfigurationControl();
        private readonly IPConfigurationControl subnetMask = new IPConfigurationControl();
        private readonly IPConfigurationControl gatewayAddress = new IPConfigurationControl();
        private readonly CheckBox checkBoxBootP = new CheckBox();
        private readonly Button buttonApply = new Button();

        public EthernetIPEditControl()
        {
            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, RowCount = 5, Dock = DockStyle.Top, AutoSize = true };
            AddRow(table, 0, Properties.Resources.IPAddress, ipAddress);
            AddRow(table, 1, Properties.Resources.SubnetMask, subnetMask);
            AddRow(table, 2, Properties.Resources.GatewayAddress, gatewayAddress);
            checkBoxBootP.Name = "checkBoxBootP";
            checkBoxBootP.Text = Properties.Resources.BootP;
            checkBoxBootP.AutoSize = true;
            table.Controls.Add(checkBoxBootP, 1, 3);
            buttonApply.Name = "buttonApply";
            buttonApply.Text = "Apply";
            buttonApply.Enabled = false;
            table.Controls.Add(buttonApply, 1, 4);
            Controls.Add(table);

            ipAddress.Name = "ipAddress";
            subnetMask.Name = "subnetMask";
            gatewayAddress.Name = "gatewayAddress";
            ipAddress.OnTextChanged += (s, e) => Edited(EditingInfo.NodeAddress);
            subnetMask.OnTextChanged += (s, e) => Edited(EditingInfo.SubnetMask);
            gatewayAddress.OnTextChanged += (s, e) => Edited(EditingInfo.GatewayAddress);
            // The address fields are enabled or disabled even while loading; only the edit marking
            // is suppressed then.
            checkBoxBootP.CheckedChanged += (s, e) => { Edited(EditingInfo.BootP); UpdateEnabledControls(); };
            buttonApply.Click += buttonApply_Click;
        }

        private static void AddRow(TableLayoutPanel table, int row, string text, Control edit)
        {
            table.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            edit.Size = new System.Drawing.Size(140, 22);
            table.Controls.Add(edit, 1, row);
        }

        #region ICommConfig Members

        public ModulePort CurrentModulePort
        {
            get { return m_currentModulePort; }
            set
            {
                // A port change drops any edit not yet applied.
                m_userEditing = EditingInfo.None;
                m_currentModulePort = value;
                m_dpiPort = value.Module as DpiPort;
                // Cleared first so that a port without a DPI router does not keep the previous
                // port's router.
                m_router = null;
                if (m_dpiPort.IsNotNull() && m_dpiPort.DefaultModule.IsNotNull())
                {
                    m_dpiPort.DefaultModule.Data_TryGetValue(out m_router);
                }
                LoadRouterInfo();
            }
        }

        #endregion

        /// <summary>
        /// Shows the router's values as read from the device, without counting them as edits.
        /// </summary>
        private void LoadRouterInfo()
        {
            if (m_router.IsNull())
            {
                return;
            }
            m_loading = true;
            ipAddress.IPAddress = ReadAddress(m_router.NetworkNodeAddress);
            subnetMask.IPAddress = ReadAddress(m_router.NetworkMask);
            gatewayAddress.IPAddress = ReadAddress(m_router.GatewayAddress);
            checkBoxBootP.Checked = IsBootPEnabled();
            m_loading = false;
            // Called directly because CheckedChanged does not fire when the read value equals the
            // current one.
            UpdateEnabledControls();
            EnableApplyButton();
        }

        private static DpiIPv4Address ReadAddress(IReadableValue<DpiRouterNodeAddress> value)
        {
            ResponseMessage<KindredData<DpiRouterNodeAddress>> response = value.SynchronousRead(MessagePriority.Normal);
            // If the read fails, the last value read is used instead. The result is null when
            // there is neither, or when the value is not an IPv4 address.
            KindredData<DpiRouterNodeAddress> data = response.ResultInfo.IsSuccess ? response.ResponseData : value.LastRead;
            return data.IsNotNull() ? data.Value_Data as DpiIPv4Address : null;
        }

        private bool IsBootPEnabled()
        {
            ResponseMessage<KindredData<BootPSelection>> response = m_router.BootPEnable.SynchronousRead(MessagePriority.Normal);
            // A failed read shows BootP as off.
            return response.ResultInfo.IsSuccess && response.ResponseData.Value_Data == BootPSelection.Enabled;
        }

        private void Edited(EditingInfo field)
        {
            if (m_loading)
            {
                return;
            }
            m_userEditing |= field;
            EnableApplyButton();
        }

        /// <summary>
        /// The addresses are edited by hand only while BootP is off; with BootP the device gets them
        /// from the server.
        /// </summary>
        private void UpdateEnabledControls()
        {
            bool manual = !checkBoxBootP.Checked;
            ipAddress.Enabled = manual;
            subnetMask.Enabled = manual;
            gatewayAddress.Enabled = manual;
        }

        private void EnableApplyButton()
        {
            // Apply needs at least one unapplied edit and a router to write to.
            buttonApply.Enabled = m_userEditing != EditingInfo.None && m_router.IsNotNull();
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Changes run in the order GetPendingChanges lists them, and the loop stops at the
            // first failure. The failed field is no longer marked, because its write cleared its
            // bit, while the fields after it stay pending.
            foreach (PendingChange change in GetPendingChanges())
            {
                ResultInfo result = change.ApplyChange();
                if (!result.IsSuccess)
                {
                    TaskManager.ShowIfError(result, this);
                    break;
                }
            }
            // Apply stays enabled while later fields are still marked.
            EnableApplyButton();
        }

        /// <summary>
        /// The settings as printed.
        /// </summary>
        public string Text2Print()
        {
            // Prints the values currently in the controls, including edits not yet applied.
            return Properties.Resources.IPAddress + " " + ipAddress.IPAddress + Environment.NewLine +
                   Properties.Resources.SubnetMask + " " + subnetMask.IPAddress + Environment.NewLine +
                   Properties.Resources.GatewayAddress + " " + gatewayAddress.IPAddress + Environment.NewLine +
                   Properties.Resources.BootP + " " + (checkBoxBootP.Checked ? Properties.Resources.Enabled : Properties.Resources.Disabled) + Environment.NewLine;
        }

        #region IPendingChanges

        /// <summary>
        /// The changes are built from the edit flags at call time. Their delegates read the
        /// controls only when applied, so they write what is shown then, not what was shown when
        /// listed.
        /// </summary>
        public List<PendingChange> GetPendingChanges()
        {
            List<PendingChange> changes = new List<PendingChange>();
            // BootP goes first: with BootP on, the device no longer takes the typed addresses.
            if (m_userEditing.IsBitSetUInt32(EditingInfo.BootP))
            {
                changes.Add(new PendingChange(Properties.Resources.BootPConfiguration, WriteBootP));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.NodeAddress))
            {
                changes.Add(new PendingChange(Properties.Resources.IPAddress1,
                    () => WriteAddress(EditingInfo.NodeAddress, m_router.NetworkNodeAddress, ipAddress)));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.SubnetMask))
            {
                changes.Add(new PendingChange(Properties.Resources.SubnetMask1,
                    () => WriteAddress(EditingInfo.SubnetMask, m_router.NetworkMask, subnetMask)));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.GatewayAddress))
            {
                changes.Add(new PendingChange(Properties.Resources.GatewayAddress1,
                    () => WriteAddress(EditingInfo.GatewayAddress, m_router.GatewayAddress, gatewayAddress)));
            }
            return changes;
        }

        /// <summary>
        /// Drops the edits and shows the device's values again.
        /// </summary>
        public void ClearPendingChanges()
        {
            m_userEditing = EditingInfo.None;
            LoadRouterInfo();
        }

        private ResultInfo WriteBootP()
        {
            m_userEditing &= ~EditingInfo.BootP;
            BootPSelection value = checkBoxBootP.Checked ? BootPSelection.Enabled : BootPSelection.Disabled;
            return m_router.BootPEnable.SynchronousWrite(value, MessagePriority.Normal).ResultInfo;
        }

        private ResultInfo WriteAddress(EditingInfo field, IWritableValue<DpiRouterNodeAddress> value, IPConfigurationControl edit)
        {
            // The bit is cleared before the write and stays cleared even if the write fails.
            m_userEditing &= ~field;
            return value.SynchronousWrite(edit.IPAddress, MessagePriority.Normal).ResultInfo;
        }

        #endregion
    }
}
