/*
 * Shows port mismatches in a read-only grid, one row per entry with port number, project value and
 * online value. On load the grid is resized to fit its visible rows and columns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
	public partial class MismatchDialog : Form
	{
		public MismatchDialog()
		{
			InitializeComponent();
		}

		public MismatchDialog(string title, IEnumerable<Mismatch> mismatchList) : this()
		{
			Text = title;
			foreach(var i in mismatchList)
			{
				dataGridView1.Rows.Add(new object[] { i.nPort.ToString(), i.sProject, i.sOnline });
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Adds 10 pixels of padding so the visible rows and header fit without scrollbars.
			dataGridView1.Height = dataGridView1.Rows.GetRowsHeight(DataGridViewElementStates.Visible) + 10 + dataGridView1.ColumnHeadersHeight;
			dataGridView1.Width = dataGridView1.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) + 10;
		}
	}
}
