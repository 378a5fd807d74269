namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI
{
    public partial class Micro800ConfigOverview
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label productFamilyValueLbl;

        private System.Windows.Forms.Label userDescriptionValueLbl;

        private System.Windows.Forms.ContextMenuStrip upmCtxtMenu;

        private System.Windows.Forms.Panel controllerImagePnl;

        private System.Windows.Forms.TableLayoutPanel controllerInfoLayout;

        private System.Windows.Forms.FlowLayoutPanel topLayout;

        private SELDALOR.UI.Framework.LabeledLabelMgr productFamilyMgr;

        private SELDALOR.UI.Framework.LabeledLabelMgr userDescriptionMgr;

        private System.Windows.Forms.ToolTip ACDTooltip;

        private System.Windows.Forms.ToolTip ModuleToolTip;

        private System.Windows.Forms.ToolTip USBPortStatusTooltip;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Micro800ConfigOverview));
            this.productFamilyValueLbl = new System.Windows.Forms.Label();
            this.userDescriptionValueLbl = new System.Windows.Forms.Label();
            this.upmCtxtMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.controllerImagePnl = new System.Windows.Forms.Panel();
            this.ACDTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.controllerInfoLayout = new System.Windows.Forms.TableLayoutPanel();
            this.topLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.productFamilyMgr = new SELDALOR.UI.Framework.LabeledLabelMgr(this.components);
            this.userDescriptionMgr = new SELDALOR.UI.Framework.LabeledLabelMgr(this.components);
            this.ModuleToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.USBPortStatusTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.controllerInfoLayout.SuspendLayout();
            this.topLayout.SuspendLayout();
            this.SuspendLayout();
            //
            // productFamilyValueLbl
            //
            this.productFamilyValueLbl.AutoSize = true;
            this.productFamilyValueLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.productFamilyValueLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.productFamilyValueLbl.Location = new System.Drawing.Point(0, 15);
            this.productFamilyValueLbl.Margin = new System.Windows.Forms.Padding(0, 15, 0, 0);
            this.productFamilyValueLbl.Name = "productFamilyValueLbl";
            this.productFamilyValueLbl.Size = new System.Drawing.Size(130, 13);
            this.productFamilyValueLbl.TabIndex = 1;
            this.productFamilyValueLbl.Text = "Micro8x0";
            this.productFamilyValueLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // userDescriptionValueLbl
            //
            this.userDescriptionValueLbl.AutoSize = true;
            this.userDescriptionValueLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userDescriptionValueLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userDescriptionValueLbl.Location = new System.Drawing.Point(0, 43);
            this.userDescriptionValueLbl.Margin = new System.Windows.Forms.Padding(0, 15, 0, 0);
            this.userDescriptionValueLbl.MaximumSize = new System.Drawing.Size(200, 0);
            this.userDescriptionValueLbl.Name = "userDescriptionValueLbl";
            this.userDescriptionValueLbl.Size = new System.Drawing.Size(130, 13);
            this.userDescriptionValueLbl.TabIndex = 2;
            this.userDescriptionValueLbl.Text = "<description>";
            this.userDescriptionValueLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // upmCtxtMenu
            //
            this.upmCtxtMenu.Name = "upmCtxtMenu";
            this.upmCtxtMenu.Size = new System.Drawing.Size(61, 4);
            //
            // controllerImagePnl
            //
            this.controllerImagePnl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("controllerImagePnl.BackgroundImage")));
            this.controllerImagePnl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.controllerImagePnl.Location = new System.Drawing.Point(146, 0);
            this.controllerImagePnl.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.controllerImagePnl.Name = "controllerImagePnl";
            this.controllerImagePnl.Size = new System.Drawing.Size(220, 200);
            this.controllerImagePnl.TabIndex = 6;
            //
            // ACDTooltip
            //
            this.ACDTooltip.IsBalloon = true;
            //
            // controllerInfoLayout
            //
            this.controllerInfoLayout.AutoSize = true;
            this.controllerInfoLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.controllerInfoLayout.ColumnCount = 1;
            this.controllerInfoLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.controllerInfoLayout.Controls.Add(this.productFamilyValueLbl, 0, 1);
            this.controllerInfoLayout.Controls.Add(this.userDescriptionValueLbl, 0, 2);
            this.controllerInfoLayout.Location = new System.Drawing.Point(3, 3);
            this.controllerInfoLayout.MinimumSize = new System.Drawing.Size(130, 0);
            this.controllerInfoLayout.Name = "controllerInfoLayout";
            this.controllerInfoLayout.RowCount = 4;
            this.controllerInfoLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controllerInfoLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controllerInfoLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controllerInfoLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.controllerInfoLayout.Size = new System.Drawing.Size(130, 76);
            this.controllerInfoLayout.TabIndex = 7;
            //
            // topLayout
            //
            this.topLayout.AutoSize = true;
            this.topLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.topLayout.Controls.Add(this.controllerInfoLayout);
            this.topLayout.Controls.Add(this.controllerImagePnl);
            this.topLayout.Location = new System.Drawing.Point(12, 12);
            this.topLayout.Name = "topLayout";
            this.topLayout.Size = new System.Drawing.Size(366, 200);
            this.topLayout.TabIndex = 8;
            //
            // productFamilyMgr
            //
            this.productFamilyMgr.Label = null;
            this.productFamilyMgr.PostProcessDisplay = null;
            this.productFamilyMgr.PropDesc = null;
            this.productFamilyMgr.ValueLabel = this.productFamilyValueLbl;
            //
            // userDescriptionMgr
            //
            this.userDescriptionMgr.Label = null;
            this.userDescriptionMgr.PostProcessDisplay = null;
            this.userDescriptionMgr.PropDesc = null;
            this.userDescriptionMgr.ValueLabel = this.userDescriptionValueLbl;
            //
            // ModuleToolTip
            //
            this.ModuleToolTip.AutomaticDelay = 20;
            this.ModuleToolTip.AutoPopDelay = 3000;
            this.ModuleToolTip.InitialDelay = 20;
            this.ModuleToolTip.ReshowDelay = 20;
            //
            // Micro800ConfigOverview
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.topLayout);
            this.Name = "Micro800ConfigOverview";
            this.Size = new System.Drawing.Size(495, 250);
            this.MouseEnter += new System.EventHandler(this.Overview_MouseEnter);
            this.controllerInfoLayout.ResumeLayout(false);
            this.controllerInfoLayout.PerformLayout();
            this.topLayout.ResumeLayout(false);
            this.topLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
