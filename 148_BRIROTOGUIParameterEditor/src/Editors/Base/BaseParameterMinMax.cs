/*
 * A user control that shows a parameter's minimum, maximum and default values as text and offers a
 * button to choose the default. Min, Max and Default only read and write the text of three labels,
 * so callers format the values themselves. SetReadOnly disables the button, and clicking it raises
 * SelectDefault through ThreadInvoker.InvokeEvent. Label texts and placement come from the
 * resource file through ApplyResources in InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.Editors.Base
{
    public class BaseParameterMinMax : UserControl
    {
        #region Fields (10) 

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox boxRange;
        private System.Windows.Forms.Label lblMaxHeader;
        private System.Windows.Forms.Label lblDefaultHeader;
        private System.Windows.Forms.Label lblMinHeader;
        private System.Windows.Forms.Label lblMax;
        private System.Windows.Forms.Label lblDefault;
        private System.Windows.Forms.Label lblMin;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button selectDefaultButton;

        #endregion Fields 

        #region Events (1) 

        /// <summary>
        /// Raised only from the button click, with this control as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler<EventArgs> SelectDefault;

        #endregion Events 

        #region Properties (3) 

        /// <summary>
        /// Hidden from the property grid and designer serialization, so values set at runtime are
        /// never written into a form's designer code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Min
        {
            get { return lblMin.Text; }
            set { lblMin.Text = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Max
        {
            get { return lblMax.Text; }
            set { lblMax.Text = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Default
        {
            get { return lblDefault.Text; }
            set { lblDefault.Text = value; }
        }

        #endregion Properties 

        #region Constructors (1) 

        public BaseParameterMinMax()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (4) 

        // Public Methods (1) 

        public void SetReadOnly(bool readOnly)
        {
            // Only the button is affected; the value labels are display-only either way.
            selectDefaultButton.Enabled = !readOnly;
        }

        // Protected Methods (1) 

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

        // Private Methods (2) 

        private void selectDefaultButton_Click(object sender, EventArgs e)
        {
            // The event is passed to ThreadInvoker instead of being invoked directly here.
            ThreadInvoker.InvokeEvent<EventArgs>(SelectDefault, this, EventArgs.Empty);
        }

        /// <summary>
        /// The table has three rows (min, max, default), with headers in column 0 and values in
        /// column 1. The button sits in column 2 at row 1 with a row span of 2, so it covers the
        /// max and default rows.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseParameterMinMax));
            this.boxRange = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblMinHeader = new System.Windows.Forms.Label();
            this.lblMaxHeader = new System.Windows.Forms.Label();
            this.lblDefault = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblDefaultHeader = new System.Windows.Forms.Label();
            this.selectDefaultButton = new System.Windows.Forms.Button();
            this.boxRange.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // boxRange
            // 
            resources.ApplyResources(this.boxRange, "boxRange");
            this.boxRange.Controls.Add(this.tableLayoutPanel1);
            this.boxRange.Name = "boxRange";
            this.boxRange.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblMinHeader, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblMaxHeader, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblDefault, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblMax, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblMin, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDefaultHeader, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.selectDefaultButton, 2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lblMinHeader
            // 
            resources.ApplyResources(this.lblMinHeader, "lblMinHeader");
            this.lblMinHeader.Name = "lblMinHeader";
            // 
            // lblMaxHeader
            // 
            resources.ApplyResources(this.lblMaxHeader, "lblMaxHeader");
            this.lblMaxHeader.Name = "lblMaxHeader";
            // 
            // lblDefault
            // 
            resources.ApplyResources(this.lblDefault, "lblDefault");
            this.lblDefault.Name = "lblDefault";
            // 
            // lblMax
            // 
            resources.ApplyResources(this.lblMax, "lblMax");
            this.lblMax.Name = "lblMax";
            // 
            // lblMin
            // 
            resources.ApplyResources(this.lblMin, "lblMin");
            this.lblMin.Name = "lblMin";
            // 
            // lblDefaultHeader
            // 
            resources.ApplyResources(this.lblDefaultHeader, "lblDefaultHeader");
            this.lblDefaultHeader.Name = "lblDefaultHeader";
            // 
            // selectDefaultButton
            // 
            resources.ApplyResources(this.selectDefaultButton, "selectDefaultButton");
            this.selectDefaultButton.Name = "selectDefaultButton";
            this.tableLayoutPanel1.SetRowSpan(this.selectDefaultButton, 2);
            this.selectDefaultButton.UseVisualStyleBackColor = true;
            this.selectDefaultButton.Click += new System.EventHandler(this.selectDefaultButton_Click);
            // 
            // BaseParameterMinMax
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.boxRange);
            resources.ApplyResources(this, "$this");
            this.Name = "BaseParameterMinMax";
            this.boxRange.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Methods 
    }
}
