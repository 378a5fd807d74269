/*
 * Shows every table of one module-data comparison as a label above a read-only grid, stacked in a
 * table layout. The constructor stores the modules and the comparison interface, then LoadPage
 * builds all the rows once; nothing rebuilds them afterwards.
 */
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.Compare.DsiScreens
{
	/// <summary>
	/// It will construct a screen with a grid for each table of the compared module data.
	/// </summary>
	public class DsiGenericCompare : UserControl
	{
		#region DesignerCode
		private IContainer components;
		private TableLayoutPanel MainTableLayoutPanel;

		#endregion

		public Module SourceModule { get; private set; }
		public Module TargetModule { get; private set; }
		public IComparableModuleData CompareInterface { get; private set; }

		public DsiGenericCompare(Module sourceModule, Module targetModule, IComparableModuleData compareInterface)
		{
			SourceModule = sourceModule;
			TargetModule = targetModule;
			CompareInterface = compareInterface;

			InitializeComponent();
			LoadPage();
		}
		private void LoadPage()
		{
			DataSet ds;
			// A null target compares against defaults, and otherwise the comparison is made
			// against the target.
			if (TargetModule == null)
			{
				ds = CompareInterface.CompareToDefaults();

			}
			else 
			{
				ds = CompareInterface.Compare(TargetModule);
			}

			// Setup the main table layout panel
			MainTableLayoutPanel.RowCount = 0;
			foreach (DataTable table in ds.Tables)
			{
				// add the table label
				MainTableLayoutPanel.RowCount += 2;
				// Row styles are appended until they match RowCount so that the indexed SizeType
				// writes below stay in range.
				while (MainTableLayoutPanel.RowStyles.Count < MainTableLayoutPanel.RowCount)
					MainTableLayoutPanel.RowStyles.Add(new RowStyle());
				// Each table takes two rows, label then grid: two tables give RowCount 4, with
				// labels in rows 0 and 2 and grids in rows 1 and 3.
				Label nl = new Label() { AutoSize = true, Text = table.TableName };
				MainTableLayoutPanel.Controls.Add(nl, 0, MainTableLayoutPanel.RowCount - 2);
				MainTableLayoutPanel.RowStyles[MainTableLayoutPanel.RowCount - 2].SizeType = SizeType.AutoSize;

				DataGridView dg = new DataGridView() { MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, DataSource = table, ReadOnly = true, Dock = DockStyle.Fill };
				dg.ColumnAdded += ColumnAdded;
				MainTableLayoutPanel.Controls.Add(dg, 0, MainTableLayoutPanel.RowCount - 1);
				MainTableLayoutPanel.RowStyles[MainTableLayoutPanel.RowCount - 1].SizeType = SizeType.AutoSize;
			}
		}

		/// <summary>
		/// Turns off sorting on each column the grid adds, so the rows keep the order that the
		/// comparison produced.
		/// </summary>
		private void ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiGenericCompare));
			this.MainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.SuspendLayout();
			// 
			// MainTableLayoutPanel
			// 
			resources.ApplyResources(this.MainTableLayoutPanel, "MainTableLayoutPanel");
			this.MainTableLayoutPanel.Name = "MainTableLayoutPanel";
			// 
			// DsiGenericCompare
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.MainTableLayoutPanel);
			this.Name = "DsiGenericCompare";
			this.ResumeLayout(false);

		}
	}
}
