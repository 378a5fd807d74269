namespace JALROTIX.PVcPrjOrgPackage
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Data of a label edit before it is accepted: the new label; setting Cancel keeps the label
    /// editor open.
    /// </summary>
    public class ValidateLabelEditEventArgs : EventArgs
    {
        public ValidateLabelEditEventArgs(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// The project organizer's tree: a label edit is first offered to ValidateLabelEdit; a
    /// cancelled one goes back to the editor, an accepted one on to AfterLabelEdit.
    /// </summary>
    public class ProjectOrganizerTree : TreeView
    {
        public event EventHandler<ValidateLabelEditEventArgs> ValidateLabelEdit;

        /// <summary>Starts editing the label of the selected node.</summary>
        public void BeginEdit()
        {
            if (SelectedNode != null)
            {
                SelectedNode.BeginEdit();
            }
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            if (e.Label != null && ValidateLabelEdit != null)
            {
                var args = new ValidateLabelEditEventArgs(e.Label);
                ValidateLabelEdit(this, args);
                if (args.Cancel)
                {
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                    return;
                }
            }
            base.OnAfterLabelEdit(e);
        }
    }

    /// <summary>
    /// Asks for the orientation of a new application on a platform that supports both.
    /// </summary>
    public class OrientationDialog : Form
    {
        private readonly RadioButton m_Landscape = new RadioButton { Text = "Landscape", Checked = true, AutoSize = true };
        private readonly RadioButton m_Portrait = new RadioButton { Text = "Portrait", AutoSize = true };

        public OrientationDialog()
        {
            Text = "Orientation";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            panel.Controls.Add(m_Landscape);
            panel.Controls.Add(m_Portrait);
            panel.Controls.Add(ok);
            panel.Controls.Add(cancel);
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(200, 130);
        }

        public JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformOrientation Orientation
        {
            get { return m_Portrait.Checked ? JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformOrientation.Portrait : JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformOrientation.Landscape; }
        }
    }

    /// <summary>
    /// The device toolbox tool window: lists the panel devices that can be put on a screen.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3C8E61A5-94D2-4B7F-8A13-5F0E2D6B9C47")]
    public class DeviceToolboxToolWindow : Microsoft.VisualStudio.Shell.ToolWindowPane
    {
        private readonly ListBox m_Devices = new ListBox { Dock = DockStyle.Fill };

        public DeviceToolboxToolWindow()
            : base(null)
        {
            this.Caption = PVcPrjOrgPkgStrRes.PVcDeviceToolboxToolWindowTitle;
            foreach (JALROTIX.PanelDeviceLibrary.PanelDeviceInfo info in JALROTIX.PanelDeviceLibrary.DeviceManager.PanelDeviceInfo.Values)
            {
                m_Devices.Items.Add(info.DisplayName);
            }
        }

        public override IWin32Window Window
        {
            get { return m_Devices; }
        }
    }
}
