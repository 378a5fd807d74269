using BRIROTO.GUI.ParameterEditor.Controls;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor {
	partial class DpiParameterEditorForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		// c'tors in separate file

		// Auto - Generated bits

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);

			if(disposing) {
				m_timedUpdate.Dispose();
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiParameterEditorForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tabControlHost = new BRIROTO.GUI.ParameterEditor.Controls.ExTabControl();
			this.tabPageValue = new System.Windows.Forms.TabPage();
			this.paramValueEdit = new BRIROTO.GUI.ParameterEditor.DpiParameterEditor.DpiParameterEditor();
			this.tabPageNumericEdit = new System.Windows.Forms.TabPage();
			this.paramNumericEdit = new BRIROTO.GUI.ParameterEditor.DpiParameterEditor.DpiParameterEditor();
			this.tabPageLink = new System.Windows.Forms.TabPage();
			this.parameterLink = new BRIROTO.GUI.ParameterEditor.DpiParameterEditor.DpiParameterEditor_Link();
			this.tabPageAttributes = new System.Windows.Forms.TabPage();
			this.dpiParameterAttributes = new BRIROTO.GUI.ParameterEditor.DpiParameterEditor.DpiParameterAttributes();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.ButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.image_PortLocked1 = new BRIROTO.GUI.InfoControls.DpiInfoControls.Image_PortLocked();
			this.tableLayoutPanel1.SuspendLayout();
			this.tabControlHost.SuspendLayout();
			this.tabPageValue.SuspendLayout();
			this.tabPageNumericEdit.SuspendLayout();
			this.tabPageLink.SuspendLayout();
			this.tabPageAttributes.SuspendLayout();
			this.ButtonPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.tabControlHost, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.buttonOK, 1, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// tabControlHost
			// 
			resources.ApplyResources(this.tabControlHost, "tabControlHost");
			this.tabControlHost.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.tabControlHost, 3);
			this.tabControlHost.Controls.Add(this.tabPageValue);
			this.tabControlHost.Controls.Add(this.tabPageNumericEdit);
			this.tabControlHost.Controls.Add(this.tabPageLink);
			this.tabControlHost.Controls.Add(this.tabPageAttributes);
			this.tabControlHost.Name = "tabControlHost";
			this.tabControlHost.SelectedIndex = 0;
			this.tabControlHost.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControlHost_Selecting);
			// 
			// tabPageValue
			// 
			this.tabPageValue.BackColor = System.Drawing.Color.Transparent;
			this.tabPageValue.Controls.Add(this.paramValueEdit);
			resources.ApplyResources(this.tabPageValue, "tabPageValue");
			this.tabPageValue.Name = "tabPageValue";
			// 
			// paramValueEdit
			// 
			resources.ApplyResources(this.paramValueEdit, "paramValueEdit");
			this.paramValueEdit.BackColor = System.Drawing.Color.Transparent;
			this.paramValueEdit.Name = "paramValueEdit";
			this.paramValueEdit.ParameterHelp = null;
			// 
			// tabPageNumericEdit
			// 
			this.tabPageNumericEdit.Controls.Add(this.paramNumericEdit);
			resources.ApplyResources(this.tabPageNumericEdit, "tabPageNumericEdit");
			this.tabPageNumericEdit.Name = "tabPageNumericEdit";
			// 
			// paramNumericEdit
			// 
			resources.ApplyResources(this.paramNumericEdit, "paramNumericEdit");
			this.paramNumericEdit.Name = "paramNumericEdit";
			this.paramNumericEdit.ParameterHelp = null;
			// 
			// tabPageLink
			// 
			this.tabPageLink.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageLink.Controls.Add(this.parameterLink);
			resources.ApplyResources(this.tabPageLink, "tabPageLink");
			this.tabPageLink.Name = "tabPageLink";
			// 
			// parameterLink
			// 
			resources.ApplyResources(this.parameterLink, "parameterLink");
			this.parameterLink.Name = "parameterLink";
			this.parameterLink.ParameterHelp = null;
			// 
			// tabPageAttributes
			// 
			this.tabPageAttributes.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageAttributes.Controls.Add(this.dpiParameterAttributes);
			resources.ApplyResources(this.tabPageAttributes, "tabPageAttributes");
			this.tabPageAttributes.Name = "tabPageAttributes";
			// 
			// dpiParameterAttributes
			// 
			resources.ApplyResources(this.dpiParameterAttributes, "dpiParameterAttributes");
			this.dpiParameterAttributes.Name = "dpiParameterAttributes";
			this.dpiParameterAttributes.ParameterItem = null;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// ButtonPanel
			// 
			resources.ApplyResources(this.ButtonPanel, "ButtonPanel");
			this.ButtonPanel.BackColor = System.Drawing.Color.Transparent;
			this.ButtonPanel.Controls.Add(this.image_PortLocked1);
			this.ButtonPanel.Name = "ButtonPanel";
			// 
			// image_PortLocked1
			// 
			resources.ApplyResources(this.image_PortLocked1, "image_PortLocked1");
			this.image_PortLocked1.BackColor = System.Drawing.Color.Transparent;
			this.image_PortLocked1.DeviceRootNode = null;
			this.image_PortLocked1.Name = "image_PortLocked1";
			this.image_PortLocked1.TabStop = false;
			// 
			// DpiParameterEditorForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.ButtonPanel);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DpiParameterEditorForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DpiParameterEditorForm_HelpRequested);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tabControlHost.ResumeLayout(false);
			this.tabPageValue.ResumeLayout(false);
			this.tabPageValue.PerformLayout();
			this.tabPageNumericEdit.ResumeLayout(false);
			this.tabPageNumericEdit.PerformLayout();
			this.tabPageLink.ResumeLayout(false);
			this.tabPageAttributes.ResumeLayout(false);
			this.tabPageAttributes.PerformLayout();
			this.ButtonPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private ExTabControl tabControlHost;
		private System.Windows.Forms.TabPage tabPageValue;
		private System.Windows.Forms.TabPage tabPageAttributes;
		private DpiParameterAttributes dpiParameterAttributes;
        private System.Windows.Forms.TabPage tabPageNumericEdit;
        private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TabPage tabPageLink;
		private DpiParameterEditor_Link parameterLink;
		private DpiParameterEditor paramValueEdit;
		private DpiParameterEditor paramNumericEdit;
		private System.Windows.Forms.FlowLayoutPanel ButtonPanel;
		private InfoControls.DpiInfoControls.Image_PortLocked image_PortLocked1;
	}
}
