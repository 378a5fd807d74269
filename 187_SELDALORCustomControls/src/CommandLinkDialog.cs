using System.Collections.Generic;
using System.Windows.Forms;

namespace SELDALOR.CustomControls
{
    /// <summary>
    /// A choice offered by a command link dialog: its command ID and its text.
    /// </summary>
    public class CommandLinkItem
    {
        public CommandLinkItem(int commandID, string text)
        {
            CommandID = commandID;
            Text = text;
        }

        public int CommandID { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>
    /// A task dialog: a message, an optional further message and one button a choice; closing it
    /// without a choice leaves SelectedItem null.
    /// </summary>
    public class CommandLinkDialog
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string ExtendedMessage { get; set; }

        /// <summary>The help topic of the dialog's subject.</summary>
        public string HelpTopic { get; set; }

        public CommandLinkItem SelectedItem { get; private set; }

        public DialogResult ShowDialogWindow(IWin32Window owner, IList<CommandLinkItem> items)
        {
            SelectedItem = null;
            using (var form = new Form { Text = Title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false,
                                         ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, AutoSize = true,
                                         AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8), Dock = DockStyle.Fill };
                panel.Controls.Add(new Label { Text = Message, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) });
                if (!string.IsNullOrEmpty(ExtendedMessage))
                    panel.Controls.Add(new Label { Text = ExtendedMessage, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) });
                foreach (CommandLinkItem item in items)
                {
                    CommandLinkItem choice = item;
                    var button = new Button { Text = item.Text, AutoSize = true, DialogResult = DialogResult.OK };
                    button.Click += (s, e) => SelectedItem = choice;
                    panel.Controls.Add(button);
                }
                var cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
                panel.Controls.Add(cancel);
                form.CancelButton = cancel;
                form.Controls.Add(panel);
                return form.ShowDialog(owner);
            }
        }
    }
}
