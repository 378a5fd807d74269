using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.DeviceDetails.DpiDeviceDetails
{
    /// <summary>
    /// The Details tab of a drive's properties: the identity of the device on the current port
    /// (description, family, configuration, port, revision and what the device adds), one row each,
    /// as read from the device information (TInfo) of the port's module. DpiDeviceDetails and
    /// DsiDeviceDetails are this tab for their own device information.
    /// </summary>
    public abstract class DeviceDetails<TInfo> : UserControl
        where TInfo : class
    {
        private ModulePort m_currentModulePort;
        private readonly ListView m_details;
        private readonly List<KeyValuePair<string, string>> m_rows = new List<KeyValuePair<string, string>>();

        protected DeviceDetails()
        {
            m_details = new ListView();
            m_details.Name = "m_details";
            m_details.View = View.Details;
            m_details.FullRowSelect = true;
            m_details.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            m_details.Dock = DockStyle.Fill;
            m_details.Columns.Add(Properties.Resources.Get("Item"), 150);
            m_details.Columns.Add(Properties.Resources.Get("Value"), 250);
            Controls.Add(m_details);
        }

        /// <summary>
        /// The host of the properties window; set by the designer of its owner.
        /// </summary>
        public IUDCHost UDCHost { get; set; }

        /// <summary>
        /// Instructions shown while the control is active.
        /// </summary>
        public string DisplayCaption { get; set; }

        /// <summary>
        /// The description of the device on the current port, empty when it has no device information.
        /// </summary>
        public string DeviceDescription
        {
            get
            {
                TInfo info = GetDeviceInfo();
                string description = info.IsNotNull() ? DescriptionOf(info) : null;
                return description != null ? description.Trim() : string.Empty;
            }
        }

        /// <summary>
        /// The port whose device is shown; setting it reads the details again.
        /// </summary>
        public ModulePort CurrentModulePort
        {
            get { return m_currentModulePort; }
            set
            {
                m_currentModulePort = value;
                RefreshDetails();
            }
        }

        /// <summary>
        /// The details as printed: one "item: value" line per row.
        /// </summary>
        public string Text2Print()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> row in m_rows)
            {
                text.Append(row.Key).Append(": ").Append(row.Value).Append(Environment.NewLine);
            }
            return text.ToString();
        }

        protected abstract string DescriptionOf(TInfo info);

        protected abstract string FamilyOf(TInfo info);

        protected abstract string ConfigOf(TInfo info);

        /// <summary>
        /// The rows that the device shows after its revision; none by default.
        /// </summary>
        protected virtual void AddDeviceRows(TInfo info)
        {
        }

        /// <summary>
        /// The module that holds the device information: the port's module.
        /// </summary>
        protected virtual BRIROTO.DataModel.Module GetModule()
        {
            return m_currentModulePort.IsNotNull() ? m_currentModulePort.Module as BRIROTO.DataModel.Module : null;
        }

        private TInfo GetDeviceInfo()
        {
            BRIROTO.DataModel.Module module = GetModule();
            TInfo info = null;
            if (module != null)
            {
                module.Data_TryGetValue(out info);
            }
            return info;
        }

        private void RefreshDetails()
        {
            m_rows.Clear();
            BRIROTO.DataModel.Module module = GetModule();
            TInfo info = GetDeviceInfo();
            if (info.IsNotNull())
            {
                AddRow("Description", DeviceDescription);
                AddRow("Family", FamilyOf(info));
                AddRow("Configuration", ConfigOf(info));
                AddRow("Port", m_currentModulePort.SortSlot.ToString());
                AddRow("Revision", module.ModuleID.Version.Major + "." + module.ModuleID.Version.Minor.ToString("000"));
                AddDeviceRows(info);
            }

            m_details.BeginUpdate();
            m_details.Items.Clear();
            foreach (KeyValuePair<string, string> row in m_rows)
            {
                m_details.Items.Add(new ListViewItem(new[] { row.Key, row.Value }));
            }
            m_details.EndUpdate();
        }

        protected void AddRow(string resourceName, string value)
        {
            m_rows.Add(new KeyValuePair<string, string>(Properties.Resources.Get(resourceName), (value ?? string.Empty).Trim()));
        }
    }
}
