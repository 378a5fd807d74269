namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI
{
    partial class Micro800ConfigPropertiesCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.configPropsSpCn = new System.Windows.Forms.SplitContainer();
            this.configPropsTree = new System.Windows.Forms.TreeView();
            this.featurePageSpCn = new System.Windows.Forms.SplitContainer();
            this.featurePageLayout = new System.Windows.Forms.TableLayoutPanel();
            this.featurePageGpBx = new System.Windows.Forms.GroupBox();
            this.featurePagePnl = new System.Windows.Forms.Panel();
            this.advSettingsGpBx = new System.Windows.Forms.GroupBox();
            this.advSettingsPnl = new System.Windows.Forms.Panel();
            this.configCtxtMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.configPropsSpCn.Panel1.SuspendLayout();
            this.configPropsSpCn.Panel2.SuspendLayout();
            this.configPropsSpCn.SuspendLayout();
            this.featurePageSpCn.Panel1.SuspendLayout();
            this.featurePageSpCn.Panel2.SuspendLayout();
            this.featurePageSpCn.SuspendLayout();
            this.featurePageLayout.SuspendLayout();
            this.featurePageGpBx.SuspendLayout();
            this.advSettingsGpBx.SuspendLayout();
            this.SuspendLayout();
            // 
            // configPropsSpCn
            // 
            this.configPropsSpCn.BackColor = System.Drawing.Color.Transparent;
            this.configPropsSpCn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.configPropsSpCn.Location = new System.Drawing.Point(0, 0);
            this.configPropsSpCn.Name = "configPropsSpCn";
            // 
            // configPropsSpCn.Panel1
            // 
            this.configPropsSpCn.Panel1.Controls.Add(this.configPropsTree);
            // 
            // configPropsSpCn.Panel2
            // 
            this.configPropsSpCn.Panel2.Controls.Add(this.featurePageSpCn);
            this.configPropsSpCn.Panel2.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.configPropsSpCn.Panel2.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this.configPropsSpCn.Size = new System.Drawing.Size(679, 352);
            this.configPropsSpCn.SplitterDistance = 198;
            this.configPropsSpCn.TabIndex = 0;
            // 
            // configPropsTree
            // 
            this.configPropsTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.configPropsTree.HideSelection = false;
            this.configPropsTree.Location = new System.Drawing.Point(6, 8);
            this.configPropsTree.Margin = new System.Windows.Forms.Padding(6, 8, 6, 6);
            this.configPropsTree.Name = "configPropsTree";
            this.configPropsTree.Size = new System.Drawing.Size(186, 338);
            this.configPropsTree.TabIndex = 0;
            this.configPropsTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.configPropsTree_MouseClick);
            this.configPropsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.configPropsTree_AfterSelect);
            this.configPropsTree.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this.configPropsTree.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.configPropsTree_KeyPress);
            this.configPropsTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.configPropsTree_KeyDown);
            this.configPropsTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.configPropsTree_AfterLabelEdit);
            this.configPropsTree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.configPropsTree_BeforeLabelEdit);
            // 
            // featurePageSpCn
            // 
            this.featurePageSpCn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.featurePageSpCn.SplitterWidth = 3;
            this.featurePageSpCn.Location = new System.Drawing.Point(0, 0);
            this.featurePageSpCn.Name = "featurePageSpCn";
            this.featurePageSpCn.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // featurePageSpCn.Panel1
            // 
            this.featurePageSpCn.Panel1.Controls.Add(this.featurePageLayout);
            // 
            // featurePageSpCn.Panel2
            // 
            this.featurePageSpCn.Panel2.Controls.Add(this.advSettingsGpBx);
            this.featurePageSpCn.Panel2.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.featurePageSpCn.Size = new System.Drawing.Size(477, 348);
            this.featurePageSpCn.SplitterDistance = 175;
            this.featurePageSpCn.TabIndex = 0;
            // 
            // featurePageLayout
            // 
            this.featurePageLayout.ColumnCount = 1;
            this.featurePageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.featurePageLayout.Controls.Add(this.featurePageGpBx, 0, 0);
            this.featurePageLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.featurePageLayout.Location = new System.Drawing.Point(0, 0);
            this.featurePageLayout.Name = "featurePageLayout";
            this.featurePageLayout.RowCount = 2;
            this.featurePageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.featurePageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.featurePageLayout.Size = new System.Drawing.Size(477, 175);
            this.featurePageLayout.TabIndex = 0;
            // 
            // featurePageGpBx
            // 
            this.featurePageGpBx.Controls.Add(this.featurePagePnl);
            this.featurePageGpBx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.featurePageGpBx.Location = new System.Drawing.Point(3, 3);
            this.featurePageGpBx.Name = "featurePageGpBx";
            this.featurePageGpBx.Size = new System.Drawing.Size(471, 169);
            this.featurePageGpBx.TabIndex = 2;
            this.featurePageGpBx.TabStop = false;
            this.featurePageGpBx.Text = "Properties";
            // 
            // featurePagePnl
            // 
            this.featurePagePnl.AutoScroll = true;
            this.featurePagePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.featurePagePnl.Location = new System.Drawing.Point(3, 16);
            this.featurePagePnl.Name = "featurePagePnl";
            this.featurePagePnl.Size = new System.Drawing.Size(465, 150);
            this.featurePagePnl.TabIndex = 0;
            // 
            // advSettingsGpBx
            // 
            this.advSettingsGpBx.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.advSettingsGpBx.AutoSize = true;
            this.advSettingsGpBx.Controls.Add(this.advSettingsPnl);
            this.advSettingsGpBx.Location = new System.Drawing.Point(0, 3);
            this.advSettingsGpBx.Margin = new System.Windows.Forms.Padding(6, 10, 6, 6);
            this.advSettingsGpBx.Name = "advSettingsGpBx";
            this.advSettingsGpBx.Size = new System.Drawing.Size(475, 164);
            this.advSettingsGpBx.TabIndex = 0;
            this.advSettingsGpBx.TabStop = false;
            this.advSettingsGpBx.Text = "     Advanced Settings";
            // 
            // advSettingsPnl
            // 
            this.advSettingsPnl.AutoScroll = true;
            this.advSettingsPnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advSettingsPnl.Location = new System.Drawing.Point(3, 16);
            this.advSettingsPnl.Name = "advSettingsPnl";
            this.advSettingsPnl.Size = new System.Drawing.Size(469, 145);
            this.advSettingsPnl.TabIndex = 0;
            // 
            // configCtxtMenu
            // 
            this.configCtxtMenu.Name = "configCtxtMenu";
            this.configCtxtMenu.Size = new System.Drawing.Size(61, 4);
            // 
            // Micro800ConfigPropertiesCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = false;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.configPropsSpCn);
            this.Name = "Micro800ConfigPropertiesCtrl";
            this.Size = new System.Drawing.Size(679, 352);
            this.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this.configPropsSpCn.Panel1.ResumeLayout(false);
            this.configPropsSpCn.Panel2.ResumeLayout(false);
            this.configPropsSpCn.ResumeLayout(false);
            this.featurePageSpCn.Panel1.ResumeLayout(false);
            this.featurePageSpCn.Panel2.ResumeLayout(false);
            this.featurePageSpCn.Panel2.PerformLayout();
            this.featurePageSpCn.ResumeLayout(false);
            this.featurePageLayout.ResumeLayout(false);
            this.featurePageGpBx.ResumeLayout(false);
            this.advSettingsGpBx.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer configPropsSpCn;
        private System.Windows.Forms.TreeView configPropsTree;
        private System.Windows.Forms.GroupBox advSettingsGpBx;
        private System.Windows.Forms.Panel advSettingsPnl;
        private System.Windows.Forms.GroupBox featurePageGpBx;
        private System.Windows.Forms.ContextMenuStrip configCtxtMenu;
        private System.Windows.Forms.SplitContainer featurePageSpCn;
        private System.Windows.Forms.TableLayoutPanel featurePageLayout;
        private System.Windows.Forms.Panel featurePagePnl;
    }
}
