using System.Windows.Forms;

using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    /// <summary>
    /// The settings tab of the DSI parameter editor: the parameter's descriptor (type, read-only
    /// flags, scaling) and its limits, one row each.
    /// </summary>
    public class DsiParameterSettings : UserControl
    {
        private IDsiParameterItem m_item;
        private readonly ListView listSettings = new ListView();

        public DsiParameterSettings()
        {
            listSettings.Name = "listSettings";
            listSettings.View = View.Details;
            listSettings.FullRowSelect = true;
            // There is no header. The first column holds the setting name, the second its value.
            listSettings.HeaderStyle = ColumnHeaderStyle.None;
            listSettings.Dock = DockStyle.Fill;
            listSettings.Columns.Add(string.Empty, 150);
            listSettings.Columns.Add(string.Empty, 150);
            Controls.Add(listSettings);
        }

        public IDsiParameterItem Item
        {
            get { return m_item; }
            set
            {
                m_item = value;
                // The list is cleared before the null check, so a null item or descriptor leaves
                // it empty.
                listSettings.Items.Clear();
                if (value.IsNull() || value.Descriptor == null)
                {
                    return;
                }
                DsiParameterDescriptor descriptor = value.Descriptor;
                Add("Type", descriptor.ParameterType.ToString());
                Add("ReadOnly", descriptor.ReadOnly.ToString());
                Add("ReadOnlyIfRunning", descriptor.ReadOnlyIfRunning.ToString());
                Add("RamOnly", descriptor.RamOnly.ToString());
                Add("Hidden", descriptor.Hidden.ToString());
                Add("NotDatalinkIn", descriptor.NotDatalinkIn.ToString());
                // The formula is shown as text, not computed. Multiplier 1, base 10, divisor 100
                // and offset 0 read "1 * 10 / 100 + 0".
                Add("Scale", descriptor.ScaleMultiplier + " * " + descriptor.ScaleBase + " / " + descriptor.ScaleDivisor + " + " + descriptor.ScaleOffset);
                // A limit that is not present shows as an empty value.
                Add("Minimum", value.MinimumScaledData.IsNotNull() ? value.MinimumScaledData.Value_String : string.Empty);
                Add("Maximum", value.MaximumScaledData.IsNotNull() ? value.MaximumScaledData.Value_String : string.Empty);
                Add("Default", value.DefaultScaledData.IsNotNull() ? value.DefaultScaledData.Value_String : string.Empty);
            }
        }

        private void Add(string name, string text)
        {
            listSettings.Items.Add(new ListViewItem(new[] { name, text }));
        }
    }
}
