/*
 * Dialog wrapper around one PrintSelectionControl: the constructor hands the caller's nodes to it,
 * GetPrintSelection forwards to it for the checked root nodes, and the control's OK and Cancel
 * buttons set this form's DialogResult.
 */
namespace BRIROTO.GUI.Utilities {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    
    public class PrintSelectionForm : Form {
		// Initializes a new instance of the PrintSelectionForm class.
		public PrintSelectionForm(List<TreeNode> nodes) {
			this.InitializeComponent();
			this.printSelection1.Nodes = nodes;
		}

		public List<TreeNode> GetPrintSelection() {
			return this.printSelection1.GetPrintSelection();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSelectionForm));
			this.printSelection1 = new PrintSelectionControl();
			this.SuspendLayout();
			// 
			// printSelection1
			// 
			resources.ApplyResources(this.printSelection1, "printSelection1");
			this.printSelection1.Name = "printSelection1";
			// 
			// PrintSelectionForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.printSelection1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrintSelectionForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);

		}

        private System.ComponentModel.IContainer components;
        private PrintSelectionControl printSelection1;
    }
}
