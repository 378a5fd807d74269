using System;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.GUI.ParameterEditor.DpiParameterEditor.Properties;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// The Link tab of the DPI parameter editor: the number of the parameter this one takes its
    /// value from (0 for no link). A typed link is checked by the parameter's link value; the
    /// form writes it before the value.
    /// </summary>
    public class DpiParameterEditor_Link : UserControl, IDpiParameterLinkEditor
    {
        private IDpiBasicParameterItem m_item;
        private ushort m_link;
        private bool m_valid = true;
        private bool m_updating;

        private readonly Label labelLink = new Label();
        private readonly TextBox textBoxLink = new TextBox();
        private readonly Label labelLinkText = new Label();
        private readonly ErrorProvider errorProvider = new ErrorProvider();

        public DpiParameterEditor_Link()
        {
            labelLink.Text = Resources.FormulaLinks;
            labelLink.AutoSize = true;
            labelLink.Location = new System.Drawing.Point(6, 9);
            textBoxLink.Name = "textBoxLink";
            textBoxLink.Location = new System.Drawing.Point(6, 28);
            textBoxLink.Width = 80;
            textBoxLink.TextChanged += textBoxLink_TextChanged;
            labelLinkText.AutoSize = true;
            labelLinkText.Location = new System.Drawing.Point(110, 31);
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            Controls.Add(labelLink);
            Controls.Add(textBoxLink);
            Controls.Add(labelLinkText);
        }

        public event EventHandler<EventArgs> ValueChanged;

        public string ParameterHelp { get; set; }

        public IDpiBasicParameterItem ParameterItem
        {
            get { return m_item; }
            set { m_item = value; }
        }

        private IDpiParameterInstance Instance
        {
            get { return m_item as IDpiParameterInstance; }
        }

        /// <summary>
        /// The link shown; setting it shows a link read from the device, not an edit.
        /// </summary>
        public ushort Link
        {
            get { return m_link; }
            set
            {
                m_link = value;
                // A link from the device counts as valid and clears any error left from an earlier
                // edit.
                m_valid = true;
                // TextChanged fires when Text is set; the flag makes the handler return, so a link
                // read from the device is neither validated nor reported as a user edit.
                m_updating = true;
                textBoxLink.Text = value.ToString();
                m_updating = false;
                errorProvider.SetError(textBoxLink, string.Empty);
                UpdateLinkText();
            }
        }

        public bool IsValid
        {
            // A read-only editor always reports valid, whatever its text holds.
            get { return ReadOnly || m_valid; }
        }

        public bool ReadOnly
        {
            get { return textBoxLink.ReadOnly; }
        }

        public void SetReadOnly(bool readOnly, string readOnlyCause)
        {
            textBoxLink.ReadOnly = readOnly;
        }

        public ResultInfo WriteValue()
        {
            // Writes the last link that passed validation, not the text now in the box.
            return Instance.Link.SynchronousWrite(m_link).ResultInfo;
        }

        private void textBoxLink_TextChanged(object sender, EventArgs e)
        {
            if (m_updating)
            {
                return;
            }

            ushort link;
            string error = string.Empty;
            // TryParse rejects negative numbers, numbers above 65535 and empty text, and all of
            // them get the InvalidLink message.
            if (!ushort.TryParse(textBoxLink.Text.Trim(), out link))
            {
                m_valid = false;
                error = string.Format(Resources.InvalidLink, textBoxLink.Text);
            }
            else
            {
                // The link value knows the rules: a link sink, an existing source, no cycle.
                ValidateResponse<ushort> response = Instance.Link.Validate(link);
                m_valid = response.ResultInfo.IsSuccess;
                if (m_valid)
                {
                    // An invalid edit leaves m_link at the previous good link.
                    m_link = link;
                }
                else
                {
                    error = response.ResultInfo.ErrorMessage.Message;
                }
            }
            errorProvider.SetError(textBoxLink, error);
            UpdateLinkText();
            // Raised for valid and invalid edits alike, so the form can read IsValid again.
            ValueChanged.InvokeEvent(this, EventArgs.Empty);
        }

        private void UpdateLinkText()
        {
            // Only link 0 shows NoLink; any other number leaves the label blank.
            labelLinkText.Text = m_link == 0 ? Resources.NoLink : string.Empty;
        }
    }
}
