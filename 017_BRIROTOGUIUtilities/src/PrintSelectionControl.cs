/*
 * Shows a check-box tree of print choices, keeps parent and child check states in step, and
 * reports which root nodes the user left checked. Callers fill the tree through Nodes and read the
 * result with GetPrintSelection. AfterCheck and its recursive helper run on every check change in
 * between. The OK button also gathers the grid tables stored in the Tag of checked second-level
 * nodes, and both buttons pass their DialogResult to the hosting form.
 */
namespace BRIROTO.GUI.Utilities {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using System.Collections;
    using System.Drawing.Printing;

    public class PrintSelectionControl : UserControl {
        /// <summary>
        /// Set while AfterCheck is changing other nodes, so the AfterCheck events those changes
        /// raise return at once instead of recursing.
        /// </summary>
        private bool checking;
        SortedList<UInt16, DataGridView> masterPrintTables;

		public PrintSelectionControl() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Replaces all root nodes; when several are checked, the last checked one ends up
		/// selected.
		/// </summary>
		public List<TreeNode> Nodes {
			set {
				this.treeView1.Nodes.Clear();
				foreach (TreeNode node in value) {
					this.treeView1.Nodes.Add(node);
					if (node.Checked) {
						this.treeView1.SelectedNode = node;
					}
				}
			}
		}

		/// <summary>
		/// Only root nodes are tested, so a checked child shows up only through its root, which
		/// AfterCheck checks along with it.
		/// </summary>
		public List<TreeNode> GetPrintSelection() {
			List<TreeNode> result = new List<TreeNode>();
			foreach (TreeNode node in this.treeView1.Nodes) {
				if (node.Checked) {
					result.Add(node);
				}
			}
			return result;
		}

		private void treeView1_AfterCheck(object sender, TreeViewEventArgs e) {
			if (this.checking) {
				return;
			}
			this.checking = true;
			try {
				// Only the immediate parent is updated: it becomes checked when a child is, and
				// unchecked once no child stays checked; ancestors above it are not revisited
				// because nested events are suppressed.
				if (e.Node.Parent != null) {
					if (e.Node.Checked && !e.Node.Parent.Checked) {
						e.Node.Parent.Checked = true;
					}
					if (!e.Node.Checked) {
						bool check = false;
						foreach (TreeNode child in e.Node.Parent.Nodes) {
							if (child.Checked) {
								check = true;
								break;
							}
						}
						e.Node.Parent.Checked = check;
					}
				}
				// Pushes the new state to every descendant, depth first.
				this.checkNodes(e.Node, e.Node.Checked);
			} finally {
				this.checking = false;
			}
		}

		private void checkNodes(TreeNode node, bool check) {
			foreach (TreeNode child in node.Nodes) {
				child.Checked = check;
				this.checkNodes(child, check);
			}
		}

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Rebuilt on each click. Example: two checked children whose Tags hold 2 and 1 tables
            // give keys 1, 2, 3, in tree order and then each list's key order; a Tag of any other
            // type is skipped.
            masterPrintTables = new SortedList<ushort, DataGridView>();
            ushort index = 1;
            foreach (TreeNode topNode in treeView1.Nodes)
            {
                if (topNode.Checked)
                {
                    foreach (TreeNode secondNode in topNode.Nodes)
                    {
                        if (secondNode.Checked)
                        {
                            SortedList<UInt16, DataGridView> printTables = secondNode.Tag as SortedList<UInt16, DataGridView>;
                            if (printTables != null)
                            {
                                foreach (DataGridView table in printTables.Values)
                                {
                                    masterPrintTables.Add(index, table);
                                    index++;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Print(SortedList<UInt16, DataGridView> printTables)
        {
            // An empty list returns before any dialog is shown.
            if (printTables.Count < 1)
                return;
            PrintDialog dialog = new PrintDialog();
            DialogResult result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                PrintDocument pd = new PrintDocument();
                pd.PrinterSettings = dialog.PrinterSettings;
                pd.PrintPage += new PrintPageEventHandler(document_PrintPage);
                pd.Print();
            }
        }

        private void document_PrintPage(object sender, PrintPageEventArgs e)
        {
        }

        private int CalculateTotalPages(PrintPageEventArgs e)
        {
            int totalPages = 1;
            int yPos = e.MarginBounds.Top;
            return totalPages;
        }

		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSelectionControl));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.treeView1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonOk, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// treeView1
			// 
			this.treeView1.CheckBoxes = true;
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.Name = "treeView1";
			this.tableLayoutPanel1.SetRowSpan(this.treeView1, 3);
			this.treeView1.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCheck);
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// PrintSelectionControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "PrintSelectionControl";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private TreeView treeView1;
        private Button buttonOk;
        private Button buttonCancel;
    }
}
