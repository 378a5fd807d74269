using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JALROTIX.PVcCommonLibrary.Designtime
{
    /// <summary>
    /// Edits a text that may hold embedded variables: a tag value (/*T:name*/) or a date
    /// (/*D:S*/, /*D:L*/ from DateVarDialog), inserted at the caret.
    /// </summary>
    public class VariableTextDialog : TextDialog
    {
        private ComboBox m_TagComboBox = new ComboBox();
        private Button m_InsertTagButton = new Button();
        private Button m_InsertDateButton = new Button();

        /// <summary>
        /// tags may be null, and the combo box then stays empty.
        /// </summary>
        public VariableTextDialog(string text, List<string> tags) : base(text)
        {
            Text = "Variable Text";
            m_TagComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_TagComboBox.SetBounds(8, 168, 200, 24);
            if (tags != null)
                m_TagComboBox.Items.AddRange(tags.ToArray());
            // The first tag is preselected so Insert Tag works without a choice; with no tags
            // SelectedItem stays null.
            if (m_TagComboBox.Items.Count > 0)
                m_TagComboBox.SelectedIndex = 0;
            m_InsertTagButton.Text = "Insert Tag";
            m_InsertTagButton.SetBounds(216, 167, 90, 24);
            m_InsertTagButton.Click += (s, e) => InsertVariable("/*T:" + m_TagComboBox.SelectedItem + "*/");
            m_InsertDateButton.Text = "Insert Date";
            m_InsertDateButton.SetBounds(312, 167, 90, 24);
            m_InsertDateButton.Click += InsertDateButton_Click;
            Controls.Add(m_TagComboBox);
            Controls.Add(m_InsertTagButton);
            Controls.Add(m_InsertDateButton);
        }

        /// <summary>
        /// Turning read-only on also disables both insert buttons, on top of the text box and OK
        /// button the base locks.
        /// </summary>
        public override bool ReadOnly
        {
            set
            {
                base.ReadOnly = value;
                m_InsertTagButton.Enabled = !value;
                m_InsertDateButton.Enabled = !value;
            }
        }

        private void InsertDateButton_Click(object sender, EventArgs e)
        {
            using (DateVarDialog dlg = new DateVarDialog(null))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    InsertVariable(dlg.Variable);
            }
        }

        private void InsertVariable(string variable)
        {
            if (m_TagComboBox.SelectedItem == null && variable.StartsWith("/*T:"))
                return;
            // This replaces the current selection, or inserts at the caret when nothing is
            // selected.
            TextBox.SelectedText = variable;
        }
    }

    /// <summary>
    /// Edits a multi-line text; Result holds the text after OK.
    /// </summary>
    public class TextDialog : Form
    {
        /// <summary>
        /// Protected so the derived dialog can insert variables into the same text box.
        /// </summary>
        protected TextBox TextBox = new TextBox();
        private Button m_OKButton = new Button();
        private Button m_CancelButton = new Button();

        public TextDialog(string text)
        {
            Text = "Text";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(410, 232);
            TextBox.Multiline = true;
            TextBox.AcceptsReturn = true;
            TextBox.ScrollBars = ScrollBars.Vertical;
            TextBox.SetBounds(8, 8, 394, 152);
            // A null text shows as empty.
            TextBox.Text = text ?? string.Empty;
            m_OKButton.Text = "OK";
            m_OKButton.DialogResult = DialogResult.OK;
            m_OKButton.SetBounds(246, 200, 75, 24);
            m_CancelButton.Text = "Cancel";
            m_CancelButton.DialogResult = DialogResult.Cancel;
            m_CancelButton.SetBounds(327, 200, 75, 24);
            Controls.Add(TextBox);
            Controls.Add(m_OKButton);
            Controls.Add(m_CancelButton);
            // Enter and Esc act on these buttons, whose DialogResult closes the form.
            AcceptButton = m_OKButton;
            CancelButton = m_CancelButton;
        }

        public string Result
        {
            get { return TextBox.Text; }
        }

        /// <summary>
        /// Read-only disables OK, so the dialog can then only be cancelled.
        /// </summary>
        public virtual bool ReadOnly
        {
            set
            {
                TextBox.ReadOnly = value;
                m_OKButton.Enabled = !value;
            }
        }
    }
}
