/*
 * An upload variant of SelectForm that supplies upload images, captions and help context.
 * Multi-port and single-port loads are allowed only while this form's node connection reports
 * wholly offline; otherwise the base checks are skipped. Before the entire-device or single-port
 * handler passes control to the base handler, it builds a WarningForm through InitializeUpload
 * from the project node, the selected online node and the relevant port differences. If that form
 * reports a warning, the dialog is shown, and Cancel abandons the action.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.GUI.Correlation.DpiScreens.Properties;
using BRIROTO.DataModel;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
	public class SelectUploadForm : SelectForm
    {
        private System.ComponentModel.IContainer components;

		public SelectUploadForm()
		{
            InitializeComponent();
            HelpContext = "UploadParameters";
        }

        public SelectUploadForm(IUDCHost host)
            : base(host)
        {
            InitializeComponent();
            HelpContext = "UploadParameters";
        }

        public override ResponseMessage<SelectionData> GetChoice(DpiPort port, IWin32Window owner, string projectText)
        {
            // The caption is filled in before delegating, so it already holds this port's number
            // when the base call uses the form.
            PortCaption.Text = string.Format(Resources.UploadPortText, port.Number);
            return base.GetChoice(port, owner, projectText);
        }

        protected override System.Drawing.Image EntireDeviceImage
        {
            get
            {
                return Resources.upload;
            }
        }

        protected override System.Drawing.Image PortImage
        {
            get
            {
                return Resources.uploadport;
            }
        }

        protected override string MultiPortTitle
        {
            get
            {
                return Resources.SelectPortsToUpload;
            }
        }

        protected override string MultiPortOkText
        {
            get
            {
                return Resources.UploadText;
            }
        }

        protected override bool CanLoadMultiPort(IDpiNode onlineNode)
        {
            // A connection that is not wholly offline rules out a multi-port load without
            // consulting the base checks.
            if (!m_node.Connection.IsWhollyOffline())
                return false;

            return base.CanLoadMultiPort(onlineNode);
        }

        protected override DpiPortDifference CanLoadPort(IDpiNode onlineNode)
        {
            // Under the same condition, Comm is reported as the port's difference instead of the
            // value the base check would return.
            if (!m_node.Connection.IsWhollyOffline())
                return DpiPortDifference.Comm;

            return base.CanLoadPort(onlineNode);
        }

        protected override void entireDeviceButton_Click(object sender, System.EventArgs e)
        {
            WarningForm warningForm = new WarningForm();

            // Every port difference is passed. The dialog appears only when InitializeUpload
            // returns true, and Cancel returns before the base handler runs.
            if(warningForm.InitializeUpload(m_node, SelectedOnlineNode, m_portDifferences))
            {
                DialogResult result = warningForm.ShowDialog(this);
                if(result == DialogResult.Cancel)
                    return;
            }

            base.entireDeviceButton_Click(sender, e);
        }
        protected override void portButton_Click(object sender, System.EventArgs e)
        {
            DpiPortDifference portDifference;

            // Only a port with a recorded difference can raise a warning. A port with no entry
            // goes straight to the base handler.
            if (m_portDifferences.TryGetValue(m_port.Number, out portDifference))
            {
                WarningForm warningForm = new WarningForm();
                SortedList<byte, DpiPortDifference> ports = new SortedList<byte, DpiPortDifference>();
                // This is a one-entry list, so the warning covers only the current port.
                ports[m_port.Number] = portDifference;

                if (warningForm.InitializeUpload(m_node, SelectedOnlineNode, ports))
                {
                    DialogResult result = warningForm.ShowDialog(this);
                    if (result == DialogResult.Cancel)
                        return;
                }
            }

            base.portButton_Click(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUploadForm));
            this.SuspendLayout();
            // 
            // InstructionLabel
            // 
            resources.ApplyResources(this.InstructionLabel, "InstructionLabel");
            // 
            // EntireDeviceCaption
            // 
            resources.ApplyResources(this.EntireDeviceCaption, "EntireDeviceCaption");
            // 
            // errorCheckLoadCK
            // 
            resources.ApplyResources(this.errorCheckLoadCK, "errorCheckLoadCK");
            // 
            // SelectUploadForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "SelectUploadForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
