namespace JALROTIX.PVcScreenEditorPackage
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the name of a new user-defined object; OK is accepted only with a valid name
    /// (letters, digits and underscores, not empty).
    /// </summary>
    public class UDONameDialog : Form
    {
        private readonly TextBox m_Name = new TextBox { Width = 220 };

        public UDONameDialog()
        {
            Text = PVcScreenEditorPkgStrRes.UDOWindowTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            // OK has no DialogResult; OnOk sets it only after the name passes, so an invalid name
            // keeps the dialog open. Enter runs the same check through AcceptButton.
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            panel.Controls.Add(m_Name);
            panel.Controls.Add(ok);
            panel.Controls.Add(cancel);
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(240, 100);
        }

        public string UDOName
        {
            // Trimmed, so surrounding spaces are neither checked nor returned.
            get { return m_Name.Text.Trim(); }
        }

        private void OnOk(object sender, EventArgs e)
        {
            string name = UDOName;
            // "Motor_1" passes and "Motor 1" fails. In .NET, \w also matches non-ASCII letters and
            // digits.
            if (name.Length == 0 || !System.Text.RegularExpressions.Regex.IsMatch(name, @"^\w+$"))
            {
                MessageBox.Show(PVcScreenEditorPkgStrRes.InValidUDOName, PVcScreenEditorPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
