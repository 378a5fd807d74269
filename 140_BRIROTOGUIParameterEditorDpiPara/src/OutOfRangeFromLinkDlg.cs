using System;
using System.Windows.Forms;

using BRIROTO.GUI.ParameterEditor.DpiParameterEditor.Properties;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// Asked when a removed link leaves the parameter with a value out of its range: take the
    /// closest limit or the default. "Do not show again" keeps the choice for the session.
    /// </summary>
    public class OutOfRangeFromLinkDlg : Form
    {
        /// <summary>When set, the editor uses DefaultUseClosestValue without asking.</summary>
        public static bool DontShowDialog { get; set; }

        /// <summary>The choice used when the dialog is not shown.</summary>
        public static bool DefaultUseClosestValue { get; set; } = true;

        private readonly Label labelHeader = new Label();
        private readonly RadioButton radioButtonClosest = new RadioButton();
        private readonly RadioButton radioButtonDefault = new RadioButton();
        private readonly CheckBox checkBoxDontShow = new CheckBox();
        private readonly Button buttonOK = new Button();

        public OutOfRangeFromLinkDlg()
        {
            Text = Resources.ParLinkOutOfRange_Header;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 150);

            labelHeader.SetBounds(12, 9, 336, 34);
            radioButtonClosest.SetBounds(12, 46, 336, 22);
            radioButtonClosest.Text = Resources.ParLinkOutOfRange_Closest;
            radioButtonDefault.SetBounds(12, 70, 336, 22);
            radioButtonDefault.Text = Resources.ParLinkOutOfRange_Default;
            checkBoxDontShow.SetBounds(12, 98, 230, 22);
            checkBoxDontShow.Text = "Do not show again";
            buttonOK.SetBounds(273, 115, 75, 25);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Click += buttonOK_Click;
            AcceptButton = buttonOK;
            Controls.AddRange(new Control[] { labelHeader, radioButtonClosest, radioButtonDefault, checkBoxDontShow, buttonOK });

            radioButtonClosest.Checked = DefaultUseClosestValue;
            radioButtonDefault.Checked = !DefaultUseClosestValue;
        }

        /// <summary>
        /// The choice made: the closest limit (true) or the default value (false).
        /// </summary>
        public bool UseClosestValue
        {
            get { return radioButtonClosest.Checked; }
        }

        public void Initialize(IDpiParameterInstance item)
        {
            labelHeader.Text = string.Format("{0} {1}", item.Number, item.Name.OfflineValue.Value_String);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (checkBoxDontShow.Checked)
            {
                DontShowDialog = true;
                DefaultUseClosestValue = UseClosestValue;
            }
        }
    }
}
