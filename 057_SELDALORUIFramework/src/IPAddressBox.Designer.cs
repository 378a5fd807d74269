namespace SELDALOR.UI.Framework
{
    partial class IPAddressBox
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.topLayout = new System.Windows.Forms.TableLayoutPanel();
            this.Dot1Lbl = new System.Windows.Forms.Label();
            this.Dot2Lbl = new System.Windows.Forms.Label();
            this.Dot3Lbl = new System.Windows.Forms.Label();
            this.Field1Tb = new System.Windows.Forms.TextBox();
            this.Field2Tb = new System.Windows.Forms.TextBox();
            this.Field3Tb = new System.Windows.Forms.TextBox();
            this.Field4Tb = new System.Windows.Forms.TextBox();
            this.topLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // topLayout
            // 
            this.topLayout.BackColor = System.Drawing.SystemColors.Window;
            this.topLayout.ColumnCount = 7;
            this.topLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.topLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.topLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.topLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.topLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.topLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.topLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.topLayout.Controls.Add(this.Dot1Lbl, 1, 0);
            this.topLayout.Controls.Add(this.Dot2Lbl, 3, 0);
            this.topLayout.Controls.Add(this.Dot3Lbl, 5, 0);
            this.topLayout.Controls.Add(this.Field1Tb, 0, 0);
            this.topLayout.Controls.Add(this.Field2Tb, 2, 0);
            this.topLayout.Controls.Add(this.Field3Tb, 4, 0);
            this.topLayout.Controls.Add(this.Field4Tb, 6, 0);
            this.topLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topLayout.Location = new System.Drawing.Point(0, 0);
            this.topLayout.Margin = new System.Windows.Forms.Padding(0);
            this.topLayout.Name = "topLayout";
            this.topLayout.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.topLayout.RowCount = 1;
            this.topLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topLayout.Size = new System.Drawing.Size(130, 20);
            this.topLayout.TabIndex = 30;
            this.topLayout.MouseLeave += new System.EventHandler(this.SubControl_MouseLeave);
            this.topLayout.MouseHover += new System.EventHandler(this.SubControl_MouseHover);
            // 
            // Dot1Lbl
            // 
            this.Dot1Lbl.BackColor = System.Drawing.SystemColors.Window;
            this.Dot1Lbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Dot1Lbl.Location = new System.Drawing.Point(25, 2);
            this.Dot1Lbl.Margin = new System.Windows.Forms.Padding(0);
            this.Dot1Lbl.Name = "Dot1Lbl";
            this.Dot1Lbl.Size = new System.Drawing.Size(10, 16);
            this.Dot1Lbl.TabIndex = 31;
            this.Dot1Lbl.Text = ".";
            this.Dot1Lbl.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Dot2Lbl
            // 
            this.Dot2Lbl.BackColor = System.Drawing.SystemColors.Window;
            this.Dot2Lbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Dot2Lbl.Location = new System.Drawing.Point(60, 2);
            this.Dot2Lbl.Margin = new System.Windows.Forms.Padding(0);
            this.Dot2Lbl.Name = "Dot2Lbl";
            this.Dot2Lbl.Size = new System.Drawing.Size(10, 16);
            this.Dot2Lbl.TabIndex = 35;
            this.Dot2Lbl.Text = ".";
            this.Dot2Lbl.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Dot3Lbl
            // 
            this.Dot3Lbl.BackColor = System.Drawing.SystemColors.Window;
            this.Dot3Lbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Dot3Lbl.Location = new System.Drawing.Point(95, 2);
            this.Dot3Lbl.Margin = new System.Windows.Forms.Padding(0);
            this.Dot3Lbl.Name = "Dot3Lbl";
            this.Dot3Lbl.Size = new System.Drawing.Size(10, 16);
            this.Dot3Lbl.TabIndex = 36;
            this.Dot3Lbl.Text = ".";
            this.Dot3Lbl.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // Field1Tb
            // 
            this.Field1Tb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Field1Tb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Field1Tb.Location = new System.Drawing.Point(0, 2);
            this.Field1Tb.Margin = new System.Windows.Forms.Padding(0);
            this.Field1Tb.MaxLength = 3;
            this.Field1Tb.Name = "Field1Tb";
            this.Field1Tb.Size = new System.Drawing.Size(25, 13);
            this.Field1Tb.TabIndex = 37;
            this.Field1Tb.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Field1Tb.TextChanged += new System.EventHandler(this.Field1Tb_TextChanged);
            this.Field1Tb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field1Tb_KeyDown);
            // 
            // Field2Tb
            // 
            this.Field2Tb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Field2Tb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Field2Tb.Location = new System.Drawing.Point(35, 2);
            this.Field2Tb.Margin = new System.Windows.Forms.Padding(0);
            this.Field2Tb.MaxLength = 3;
            this.Field2Tb.Name = "Field2Tb";
            this.Field2Tb.Size = new System.Drawing.Size(25, 13);
            this.Field2Tb.TabIndex = 38;
            this.Field2Tb.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Field2Tb.TextChanged += new System.EventHandler(this.Field2Tb_TextChanged);
            this.Field2Tb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field2Tb_KeyDown);
            // 
            // Field3Tb
            // 
            this.Field3Tb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Field3Tb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Field3Tb.Location = new System.Drawing.Point(70, 2);
            this.Field3Tb.Margin = new System.Windows.Forms.Padding(0);
            this.Field3Tb.MaxLength = 3;
            this.Field3Tb.Name = "Field3Tb";
            this.Field3Tb.Size = new System.Drawing.Size(25, 13);
            this.Field3Tb.TabIndex = 39;
            this.Field3Tb.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Field3Tb.TextChanged += new System.EventHandler(this.Field3Tb_TextChanged);
            this.Field3Tb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field3Tb_KeyDown);
            // 
            // Field4Tb
            // 
            this.Field4Tb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Field4Tb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Field4Tb.Location = new System.Drawing.Point(105, 2);
            this.Field4Tb.Margin = new System.Windows.Forms.Padding(0);
            this.Field4Tb.MaxLength = 3;
            this.Field4Tb.Name = "Field4Tb";
            this.Field4Tb.Size = new System.Drawing.Size(25, 13);
            this.Field4Tb.TabIndex = 40;
            this.Field4Tb.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.Field4Tb.TextChanged += new System.EventHandler(this.Field4Tb_TextChanged);
            this.Field4Tb.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field4Tb_KeyDown);
            // 
            // IPAddressBox
            // 
            this.Controls.Add(this.topLayout);
            this.Name = "IPAddressBox";
            this.Size = new System.Drawing.Size(130, 20);
            this.topLayout.ResumeLayout(false);
            this.topLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel topLayout;
        private System.Windows.Forms.Label Dot1Lbl;
        private System.Windows.Forms.Label Dot2Lbl;
        private System.Windows.Forms.Label Dot3Lbl;
        private System.Windows.Forms.TextBox Field1Tb;
        private System.Windows.Forms.TextBox Field2Tb;
        private System.Windows.Forms.TextBox Field3Tb;
        private System.Windows.Forms.TextBox Field4Tb;
    }
}
