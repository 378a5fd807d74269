using System.Windows.Forms;
using JALROTIX.PVcSettingsPackage.Communication.CommXmlParser;

namespace JALROTIX.PVcSettingsPackage.Communication
{
    /// <summary>
    /// Modal panel for a group property (write optimizations, encapsulation): one row per
    /// sub-property; OK stores the edited values in the sub-properties.
    /// </summary>
    public class CustPropertyDlg : Form
    {
        private readonly CustPropDesc m_Props;
        private readonly DataGridView m_Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public CustPropertyDlg(CustPropDesc props)
        {
            m_Props = props;
            Text = props.DispName;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(400, 250);
            m_Grid.Columns.Add("Name", PVcSettingsPkgStrRes.Description);
            m_Grid.Columns.Add("Value", string.Empty);
            // Only the value column can be edited.
            m_Grid.Columns[0].ReadOnly = true;
            foreach (CustPropDesc sub in props.SubProperties)
            {
                m_Grid.Rows.Add(sub.DispName, sub.Value);
            }
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // OK carries DialogResult.OK, so the form closes after this handler has copied the
            // values.
            ok.Click += (s, e) =>
            {
                // This commits a cell still being edited, so its text is in Cells[1].Value before
                // the copy.
                m_Grid.EndEdit();
                // Row i belongs to SubProperties[i], because rows were added in that order and can
                // be neither added nor deleted.
                for (int i = 0; i < m_Props.SubProperties.Count; i++)
                {
                    // A cell left empty (null) is stored as an empty string.
                    m_Props.SubProperties[i].Value = System.Convert.ToString(m_Grid.Rows[i].Cells[1].Value);
                }
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(m_Grid);
            Controls.Add(buttons);
            // Esc cancels without storing anything. With no AcceptButton set, Enter does not press
            // OK.
            CancelButton = cancel;
        }
    }
}
