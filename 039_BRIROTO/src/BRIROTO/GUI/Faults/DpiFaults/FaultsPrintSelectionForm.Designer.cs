using System;
using System.Windows.Forms;
using System.ComponentModel;
using ElnoVan;


namespace BRIROTO.GUI.Faults.DpiFaults
{
    public class FaultsPrintSelectionForm : Form
    {
        private IContainer components;
        private CheckBox checkBoxFaults;
        private CheckBox checkBoxAlarms;
        private Button buttonCancel;
        private Button buttonOK;

        public FaultsPrintSelectionForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultsPrintSelectionForm"/> class, with faults and alarms options
        /// for printing
        /// </summary>
        /// <param name="availableOptions">The available options.</param>
        /// <param name="selectedOption">The selected option.</param>
        public FaultsPrintSelectionForm(PrintSelection availableOptions, PrintSelection selectedOption, string faultText)
        {
            this.InitializeComponent();

            this.checkBoxFaults.Text = faultText;
            this.UpdateDisplay(availableOptions, selectedOption);
        }

        /// <summary>
        /// Updates the displayed change parameters if any are supported.
        /// </summary>
        private void UpdateDisplay(PrintSelection availableOptions, PrintSelection selectedOption)
        {
            this.checkBoxFaults.Enabled = availableOptions.IsBitSetUInt08(PrintSelection.Faults);
            this.checkBoxAlarms.Enabled = availableOptions.IsBitSetUInt08(PrintSelection.Alarms);

            this.checkBoxFaults.Checked = this.checkBoxFaults.Enabled && selectedOption.IsBitSetUInt08(PrintSelection.Faults);
            this.checkBoxAlarms.Checked = this.checkBoxAlarms.Enabled && selectedOption.IsBitSetUInt08(PrintSelection.Alarms);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.checkBoxFaults.Checked)
            {
                this.PrintSelection = (PrintSelection)((byte)this.PrintSelection | (byte)PrintSelection.Faults);
            }

            if (this.checkBoxAlarms.Checked)
            {
                this.PrintSelection = (PrintSelection)((byte)this.PrintSelection | (byte)PrintSelection.Alarms);
            }

            if (this.PrintSelection == 0)
            {
                this.PrintSelection = PrintSelection.None;
            }
        }
        /// <summary>
        /// Gets the print selection.
        /// </summary>
        /// <value>The print selection.</value>
        public PrintSelection PrintSelection
        {
            get;
            private set;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaultsPrintSelectionForm));
            this.checkBoxFaults = new System.Windows.Forms.CheckBox();
            this.checkBoxAlarms = new System.Windows.Forms.CheckBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxFaults
            // 
            resources.ApplyResources(this.checkBoxFaults, "checkBoxFaults");
            this.checkBoxFaults.Name = "checkBoxFaults";
            this.checkBoxFaults.UseVisualStyleBackColor = true;
            // 
            // checkBoxAlarms
            // 
            resources.ApplyResources(this.checkBoxAlarms, "checkBoxAlarms");
            this.checkBoxAlarms.Name = "checkBoxAlarms";
            this.checkBoxAlarms.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // FaultsPrintSelectionForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.checkBoxAlarms);
            this.Controls.Add(this.checkBoxFaults);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FaultsPrintSelectionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
