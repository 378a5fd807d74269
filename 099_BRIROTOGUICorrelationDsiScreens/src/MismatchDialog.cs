/*
 * Shows a window listing port mismatches as read-only rows of port number, project value and
 * online value, closed by its single button, which returns DialogResult.OK and is also the accept
 * button. The title and rows come from the second constructor, which chains to the parameterless
 * one so the grid and its three columns exist before rows are added. When the form loads, the grid
 * is resized to fit its visible rows and columns.
 */
namespace BRIROTO.GUI.Correlation.DsiScreens
{
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Windows.Forms;

   /// <summary>
   /// Displays a dialog box for the system to notify and ask the user as to proceed 
   /// as to overwriting ports in their own stations.
   /// </summary>
   public class MismatchDialog : Form
   {
      private IContainer components;

      private Button button1;

      private DataGridView dataGridView1;

      private DataGridViewTextBoxColumn PortColumn;

      private DataGridViewTextBoxColumn ProjectColumn;

      private DataGridViewTextBoxColumn OnlineColumn;

      private TableLayoutPanel tableLayoutPanel1;

      /// <summary>
      /// Initializes a new instance of the MismatchDialog.
      /// </summary>
      public MismatchDialog()
      {
         this.InitializeComponent();
      }

      /// <summary>
      /// Initializes a new instance of the MismatchDialog with
      /// the specified title and mismatch list.
      /// </summary>
      /// <param name="title">The title of the dialog.</param>
      /// <param name="mismatchList">The content of the dialog.</param>
      public MismatchDialog(string title, IList<Mismatch> mismatchList)
         : this()
      {
         this.Text = title;

         // Rows keep the list's order; an empty list leaves only the column headers.
         for (int i = 0; i < mismatchList.Count; i++)
         {
            // Cells must follow the column order Port, Project, Online; the port number is turned
            // into text.
            this.dataGridView1.Rows.Add(new string[]{  
               mismatchList[i].nPort.ToString(),
               mismatchList[i].sProject, 
               mismatchList[i].sOnline });
         }
      }

      /// <summary>
      /// Event triggered when the form is loaded.
      /// </summary>
      /// <param name="e">The System.EventArgs that contains 
      /// the event data.</param>
      protected override void OnLoad(System.EventArgs e)
      {
         base.OnLoad(e);

         // Height is the sum of visible row heights plus the header height plus a 10 pixel margin,
         // e.g. three 22 pixel rows with a 25 pixel header give 101.
         this.dataGridView1.Height = this.dataGridView1.Rows.GetRowsHeight(DataGridViewElementStates.Visible) + 10 + this.dataGridView1.ColumnHeadersHeight;
         this.dataGridView1.Width = this.dataGridView1.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) + 10;
      }

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         // The container is disposed only on an explicit dispose and only if one was created.
         if (disposing && (this.components != null))
         {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Initializes form.
      /// </summary>
      private void InitializeComponent()
      {
         ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MismatchDialog));
         this.button1 = new System.Windows.Forms.Button();
         this.dataGridView1 = new System.Windows.Forms.DataGridView();
         this.PortColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.ProjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.OnlineColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         ((ISupportInitialize)(this.dataGridView1)).BeginInit();
         this.tableLayoutPanel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // button1
         // 
         resources.ApplyResources(this.button1, "button1");
         this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.button1.Name = "button1";
         this.button1.UseVisualStyleBackColor = true;
         // 
         // dataGridView1
         // 
         this.dataGridView1.AllowUserToAddRows = false;
         this.dataGridView1.AllowUserToDeleteRows = false;
         this.dataGridView1.AllowUserToResizeColumns = false;
         this.dataGridView1.AllowUserToResizeRows = false;
         this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
         this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PortColumn,
            this.ProjectColumn,
            this.OnlineColumn});
         resources.ApplyResources(this.dataGridView1, "dataGridView1");
         this.dataGridView1.Name = "dataGridView1";
         this.dataGridView1.RowHeadersVisible = false;
         // 
         // PortColumn
         // 
         this.PortColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
         resources.ApplyResources(this.PortColumn, "PortColumn");
         this.PortColumn.Name = "PortColumn";
         this.PortColumn.ReadOnly = true;
         // 
         // ProjectColumn
         // 
         this.ProjectColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
         resources.ApplyResources(this.ProjectColumn, "ProjectColumn");
         this.ProjectColumn.Name = "ProjectColumn";
         this.ProjectColumn.ReadOnly = true;
         // 
         // OnlineColumn
         // 
         this.OnlineColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
         resources.ApplyResources(this.OnlineColumn, "OnlineColumn");
         this.OnlineColumn.Name = "OnlineColumn";
         this.OnlineColumn.ReadOnly = true;
         // 
         // tableLayoutPanel1
         // 
         resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
         this.tableLayoutPanel1.Controls.Add(this.dataGridView1, 0, 0);
         this.tableLayoutPanel1.Controls.Add(this.button1, 0, 1);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         // 
         // MismatchDialog
         // 
         this.AcceptButton = this.button1;
         this.AutoScaleMode = AutoScaleMode.Inherit;
         resources.ApplyResources(this, "$this");
         this.BackColor = System.Drawing.Color.White;
         this.ControlBox = false;
         this.Controls.Add(this.tableLayoutPanel1);
         this.FormBorderStyle = FormBorderStyle.FixedSingle;
         this.Name = "MismatchDialog";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         ((ISupportInitialize)(this.dataGridView1)).EndInit();
         this.tableLayoutPanel1.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
