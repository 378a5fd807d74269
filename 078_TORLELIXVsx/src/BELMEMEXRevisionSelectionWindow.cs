namespace TORLELIX.Vsx
{
    using System.Windows.Forms;
    using TORLELIX.Utility;

    /// <summary>
    /// Asks which firmware revision a new relay project gets: the supported revisions, the choice to always take the
    /// latest, OK and Cancel.
    /// </summary>
    public class BELMEMEXRevisionSelectionWindow : Form
    {
        public BELMEMEXRevisionSelectionWindow(BELMEMEXRevisionWindowVM vm)
        {
            Text = vm.CatalogName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            // Closing by the title bar or Cancel leaves this value. Only the OK click sets
            // ChosenAProfile.
            Result = SelectionWinDialogResult.Cancelled;

            ComboBox revisions = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            revisions.Items.AddRange(vm.Revisions.ToArray());
            // This is set before the handler is attached, so the initial selection is not written
            // back to the view model.
            revisions.SelectedItem = vm.SelectedRevision;
            // Choices go to the view model as they are made, so it is changed even when the dialog
            // is cancelled.
            revisions.SelectedIndexChanged += (s, e) => vm.SelectedRevision = (MajorMinorRevision)revisions.SelectedItem;
            CheckBox alwaysLatest = new CheckBox { Text = "Latest", Checked = vm.IsFirmwareRevisionAlawaysLatest };
            alwaysLatest.CheckedChanged += (s, e) => vm.IsFirmwareRevisionAlawaysLatest = alwaysLatest.Checked;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.Click += (s, e) => Result = SelectionWinDialogResult.ChosenAProfile;
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            panel.Controls.AddRange(new Control[] { revisions, alwaysLatest, ok, cancel });
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public SelectionWinDialogResult Result { get; private set; }
    }
}
