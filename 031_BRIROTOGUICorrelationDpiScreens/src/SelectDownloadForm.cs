/*
 * A download variant of SelectForm that supplies download images, captions and help context, and
 * asks for confirmation before a load goes ahead. Before the entire-device or single-port handler
 * passes control to the base handler, it builds a WarningForm from the project node, the selected
 * online node and the relevant port differences. If that form reports a warning, the dialog is
 * shown, and Cancel abandons the action. An online node is rejected up front when its last-read
 * write state says it cannot be written.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.GUI.Correlation.DpiScreens.Properties;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
	public class SelectDownloadForm : SelectForm
	{
	    private System.ComponentModel.IContainer components;

        public SelectDownloadForm()
		{
            InitializeComponent();
            HelpContext = "DownloadParameters";
        }

        public SelectDownloadForm(IUDCHost host)
            : base(host)
        {
            InitializeComponent();
            HelpContext = "DownloadParameters";
        }

	    public override ResponseMessage<SelectionData> GetChoice(DpiPort port, IWin32Window owner, string projectText)
	    {
            // The caption is set before delegating, so it already shows this port's number
            // whenever the base call displays the form.
            PortCaption.Text = string.Format(Resources.DownloadPortText, port.Number);
	        return base.GetChoice(port, owner, projectText);
	    }

	    protected override System.Drawing.Image EntireDeviceImage
	    {
	        get
	        {
	            return Resources.download;
	        }
	    }

        protected override System.Drawing.Image PortImage
        {
            get
            {
                return Resources.downloadport;
            }
        }

        protected override string MultiPortTitle
        {
            get
            {
                return Resources.SelectPortsToDownload;
            }
        }

        protected override string MultiPortOkText
        {
            get
            {
                return Resources.DownloadText;
            }
        }

        protected override void entireDeviceButton_Click(object sender, System.EventArgs e)
        {
            WarningForm warningForm = new WarningForm();

            // Every port difference is passed. The dialog appears only when InitializeDownload
            // returns true, and a Cancel result returns before the base handler runs, so no load
            // starts.
            if(warningForm.InitializeDownload(m_node, SelectedOnlineNode, m_portDifferences))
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
            if(m_portDifferences.TryGetValue(m_port.Number, out portDifference))
            {
                WarningForm warningForm = new WarningForm();
                // This is a one-entry list keyed by this port's number, so the warning covers this
                // port alone, for example port 3 maps to its own difference only.
                SortedList<byte, DpiPortDifference> ports = new SortedList<byte, DpiPortDifference>();
                ports[m_port.Number] = portDifference;

                if (warningForm.InitializeDownload(m_node, SelectedOnlineNode, ports))
                {
                    DialogResult result = warningForm.ShowDialog(this);
                    if (result == DialogResult.Cancel)
                        return;
                }
            }

            base.portButton_Click(sender, e);
        }

        protected override bool ShowDownloadWarning
        {
            get
            {
                return true;
            }
        }

        protected override ResultInfo OnSelectedNodeChanging(IDpiNode onlineNode)
        {
            // A node whose last read says it cannot be written is refused with that read's own
            // write result, and the base checks are skipped. Writable nodes fall through to the
            // base checks.
            if(!onlineNode.WriteEnabled.LastRead.Value_Data.CanWrite)
                return onlineNode.WriteEnabled.LastRead.Value_Data.WriteResult;

            return base.OnSelectedNodeChanging(onlineNode);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDownloadForm));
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
            // SelectDownloadForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "SelectDownloadForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
