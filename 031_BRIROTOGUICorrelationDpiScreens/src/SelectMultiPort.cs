/*
 * A Windows Forms dialog that hosts two WPF port trees, a project tree for display and an online
 * tree with check boxes for choosing which ports to load. Initialize must run before the dialog is
 * shown: it stores both nodes, the port differences and the mode flag, fills both trees and marks
 * which online ports can be transferred. In upload mode, each check or uncheck recomputes
 * transferability from the project node for the ports currently selected. In download mode,
 * compatibility comes once from the port differences, and OK shows a warning for the selected
 * ports. A shared flag stops check box updates from re-entering.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Tree = System.Windows.Controls.Primitives;
using System.Windows;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Correlation.DpiScreens.Properties;
using BRIROTO.GUI.PortVerification.DpiPortVerification;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using System;
using System.Threading;
using System.Windows.Forms;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
    public class SelectMultiPort : System.Windows.Forms.Form 
    {
        #region Fields
        /// <summary>
        /// True selects download mode, where transferability comes from m_portDifferences and
        /// validation waits until OK. False selects upload mode, which validates on every check
        /// change.
        /// </summary>
        private bool m_showDownloadWarning;
        /// <summary>
        /// Port differences keyed by port number; both UpdateCheckBoxes and okButton_Click read it
        /// only in download mode.
        /// </summary>
        private SortedList<byte, DpiPortDifference> m_portDifferences;
        private IDpiNode m_projectNode;
        private IDpiNode m_onlineNode;
        /// <summary>
        /// Holds 0 or 1 and is set through Interlocked. A value of 1 means an update is in
        /// progress, so a nested UpdateCheckBoxes call returns at once.
        /// </summary>
        private int m_updatingCheckBoxes;
        #endregion

        #region Constructor
        public SelectMultiPort()
        {
            InitializeComponent();
        }
        #endregion

        #region Initialize
        public void Initialize(IDpiNode projectNode, string projectRootText, IDpiNode onlineNode, string onlineRootText, string title, string okButtonText, SortedList<byte, DpiPortDifference> portDifferences, bool showDownloadWarning)
        {
            m_projectNode = projectNode;
            m_onlineNode = onlineNode;
            m_portDifferences = portDifferences;
            m_showDownloadWarning = showDownloadWarning;

            projectSelectTree.PopulateTree(projectNode, onlineNode, projectRootText, -1);
            onlineSelectTree.PopulateTreeAsCheckBoxes(onlineNode, projectNode, onlineRootText);
            // The first update treats every online port as checked by passing all online port
            // numbers.
            UpdateCheckBoxes(m_onlineNode.Ports.Keys);

            if (!showDownloadWarning)
            {
                //Only register for this event for uploads (not downloads), on downloads we will validate at the end
                onlineSelectTree.AddHandler(Tree.ToggleButton.CheckedEvent, new RoutedEventHandler(CheckChanged));
                onlineSelectTree.AddHandler(Tree.ToggleButton.UncheckedEvent, new RoutedEventHandler(CheckChanged));
            }

            projectPathTextBox.Text = projectRootText;
            // The online path comes from the node's connection, while the project path is the
            // caption text the caller passes in.
            onlinePathTextBox.Text = onlineNode.Connection.ConnectionPath;
            this.Text = title;
            okButton.Text = okButtonText;
        }

        /// <summary>
        /// Builds a map from port number to whether that port can be transferred, with a message,
        /// and hands it to the online tree.
        /// </summary>
        private void UpdateCheckBoxes(IList<byte> checkedPorts)
        {
            // Exchange sets the flag and returns its previous value. A previous value of 1 means
            // another update is already running, for example one triggered by a check event raised
            // during that update, so this call returns instead of recursing.
            int state = Interlocked.Exchange(ref m_updatingCheckBoxes, 1);
            
            if(state == 1)
                return;

            try
            {
                SortedList<byte, IDpiCanTransferDevice> allPortsMatching = new SortedList<byte, IDpiCanTransferDevice>();

                if (m_showDownloadWarning)
                {
                    foreach (KeyValuePair<byte, DpiPortDifference> kvp in m_portDifferences)
                    {
                        // Each port difference yields one entry: compatible ports are transferable
                        // with an empty message, and others carry the mismatch title.
                        if (DpiInterpreter.IsCompatible(kvp.Value))
                            allPortsMatching.Add(kvp.Key, new MyTransferData { CanTransfer = true, TransferInfoMessage = string.Empty });
                        else
                            allPortsMatching.Add(kvp.Key, new MyTransferData { CanTransfer = false, TransferInfoMessage = Resources.DeviceDoesNotMatchTitle });
                    }
                }
                else
                {
                    // The project node's port management decides which online ports can be
                    // transferred, given the ports checked so far.
                    ResponseMessage<SortedList<byte, IDpiCanTransferDevice>> canTransferMessage = m_projectNode.PortManagement.GetValidTransferPorts(m_onlineNode, checkedPorts);

                    // If that request fails, only online ports missing from the project are
                    // judged, by asking for a module replacement. Ports present in both nodes get
                    // no entry in this case.
                    if (!canTransferMessage.ResultInfo.IsSuccess)
                    {
                        foreach(DpiPort port in m_onlineNode.Ports.Values)
                        {
                            if(!m_projectNode.Ports.ContainsKey(port.Number))
                            {
                                ResponseMessage<IDpiPortDisplace> displaceMessage = m_projectNode.PortManagement.GetModuleReplacement(port.Number, port);
                            
                                if(displaceMessage.ResultInfo.IsSuccess)
                                {
                                    allPortsMatching.Add(port.Number, new MyTransferData { CanTransfer = true, TransferInfoMessage = string.Empty });
                                }
                                else
                                {
                                    // The header of the replacement error becomes the message
                                    // shown for a port that cannot be transferred.
                                    allPortsMatching.Add(port.Number, new MyTransferData { CanTransfer = false, TransferInfoMessage = displaceMessage.ResultInfo.ErrorMessage.Header });
                                }
                            }
                        }
                    }
                    else
                    {
                        // On success, the returned list replaces the local one entirely.
                        allPortsMatching = canTransferMessage.ResponseData;
                    }
                }
                
                onlineSelectTree.UpdateCheckBoxes(allPortsMatching);
            }
            finally
            {
                // Clearing the flag in finally means an exception cannot leave later updates
                // blocked for good.
                Interlocked.Exchange(ref m_updatingCheckBoxes, 0);
            }
        }

        private void CheckChanged(object sender, RoutedEventArgs e)
        {
            UpdateCheckBoxes(GetSelectedPorts());
        }
        
        public List<byte> GetSelectedPorts()
        {
            return onlineSelectTree.GetSelectedPorts();
        }

        /// <summary>
        /// okButton carries DialogResult.OK, so the form closes with OK unless this handler resets
        /// DialogResult. In upload mode nothing is checked here.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if(m_showDownloadWarning)
            {
                WarningForm warningForm = new WarningForm();
                SortedList<byte, DpiPortDifference> ports = new SortedList<byte, DpiPortDifference>();

                // Only selected ports that have a recorded difference go into the warning.
                // Selected ports without one are skipped.
                foreach (byte port in onlineSelectTree.GetSelectedPorts())
                {
                    DpiPortDifference portDifference;

                    if (m_portDifferences.TryGetValue(port, out portDifference))
                        ports.Add(port, portDifference);
                }

                if (warningForm.InitializeDownload(m_projectNode, m_onlineNode, ports))
                {
                    DialogResult result = warningForm.ShowDialog(this);
                    // Setting None cancels the pending OK, so the dialog stays open and the user
                    // can change the selection.
                    if (result == DialogResult.Cancel)
                        DialogResult = DialogResult.None;
                }
            }
        }
        
        /// <summary>
        /// A plain holder for transfer results computed in this form, so they can share a map with
        /// results returned by port management.
        /// </summary>
        private class MyTransferData : IDpiCanTransferDevice
        {
            public MyTransferData()
            {
            }

            public bool CanTransfer
            {
                get;
                set;
            }

            public string TransferInfoMessage
            {
                get;
                set;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label otherNodeLabel;
        private System.Windows.Forms.Button cancelButton;
        protected System.Windows.Forms.Integration.ElementHost otherNode;
        protected PortSelectTree onlineSelectTree;
        protected System.Windows.Forms.Integration.ElementHost projectNode;
        protected PortSelectTree projectSelectTree;
        protected System.Windows.Forms.Label projectLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        protected System.Windows.Forms.Label projectPathLabel;
        protected System.Windows.Forms.Label onlinePathLabel;
        protected System.Windows.Forms.TextBox projectPathTextBox;
        protected System.Windows.Forms.TextBox onlinePathTextBox;
        protected System.Windows.Forms.Button okButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel carry the OK and Cancel dialog results and also serve as the form's accept
        /// and cancel buttons. Each ElementHost wraps one PortSelectTree.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectMultiPort));
            this.projectPathLabel = new System.Windows.Forms.Label();
            this.projectPathTextBox = new System.Windows.Forms.TextBox();
            this.onlinePathLabel = new System.Windows.Forms.Label();
            this.onlinePathTextBox = new System.Windows.Forms.TextBox();
            this.projectLabel = new System.Windows.Forms.Label();
            this.otherNodeLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.otherNode = new System.Windows.Forms.Integration.ElementHost();
            this.onlineSelectTree = new PortSelectTree();
            this.projectNode = new System.Windows.Forms.Integration.ElementHost();
            this.projectSelectTree = new PortSelectTree();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // projectPathLabel
            // 
            resources.ApplyResources(this.projectPathLabel, "projectPathLabel");
            this.projectPathLabel.Name = "projectPathLabel";
            // 
            // projectPathTextBox
            // 
            resources.ApplyResources(this.projectPathTextBox, "projectPathTextBox");
            this.projectPathTextBox.BackColor = System.Drawing.Color.White;
            this.projectPathTextBox.ForeColor = System.Drawing.Color.Black;
            this.projectPathTextBox.Name = "projectPathTextBox";
            this.projectPathTextBox.ReadOnly = true;
            // 
            // onlinePathLabel
            // 
            resources.ApplyResources(this.onlinePathLabel, "onlinePathLabel");
            this.onlinePathLabel.Name = "onlinePathLabel";
            // 
            // onlinePathTextBox
            // 
            resources.ApplyResources(this.onlinePathTextBox, "onlinePathTextBox");
            this.onlinePathTextBox.BackColor = System.Drawing.Color.White;
            this.onlinePathTextBox.ForeColor = System.Drawing.Color.Black;
            this.onlinePathTextBox.Name = "onlinePathTextBox";
            this.onlinePathTextBox.ReadOnly = true;
            // 
            // projectLabel
            // 
            resources.ApplyResources(this.projectLabel, "projectLabel");
            this.projectLabel.Name = "projectLabel";
            // 
            // otherNodeLabel
            // 
            resources.ApplyResources(this.otherNodeLabel, "otherNodeLabel");
            this.otherNodeLabel.Name = "otherNodeLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.projectPathLabel, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.onlinePathLabel, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.projectPathTextBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.onlinePathTextBox, 1, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // otherNode
            // 
            resources.ApplyResources(this.otherNode, "otherNode");
            this.otherNode.Name = "otherNode";
            this.otherNode.Child = this.onlineSelectTree;
            // 
            // projectNode
            // 
            resources.ApplyResources(this.projectNode, "projectNode");
            this.projectNode.Name = "projectNode";
            this.projectNode.Child = this.projectSelectTree;
            // 
            // SelectMultiPort
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.cancelButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.otherNodeLabel);
            this.Controls.Add(this.projectLabel);
            this.Controls.Add(this.otherNode);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.projectNode);
            this.Controls.Add(this.cancelButton);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectMultiPort";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
