/*
 * Builds a read-only grid screen of a DSI device's DeviceInfo data, compared either with its
 * defaults or with a target module. TryCreate takes the first IDsiDeviceInfo among a module's
 * comparable data and asks it for a DataSet. It then binds the set's first table to the grid and
 * registers one print task at key 0, tagged as source. When the required module or device info is
 * missing, it hands back an empty control and returns false. When only a target is given, the
 * target's own values are shown with the second and third columns' values swapped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Module = BRIROTO.DataModel.Module;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Compare.DsiScreens.Properties;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.GUI.Compare.DsiScreens
{
	/// <summary>
	/// It will construct a screen for the DeviceInfo in a DPI or DSI device.
	/// </summary>
	public class DsiDeviceInfoCompare : UserControl
	{
		#region DesignerCode

		private IContainer components;
		private DataGridView dataGridView1;
		#endregion

		/// <summary>
		/// Three cases: with compareToDefaults a source is required; otherwise a source is compared
		/// with the target, which may be null; otherwise the target's values are shown alone. A
		/// DataSet with no tables still gives true, with an empty grid and no print task.
		/// </summary>
		public static bool TryCreate(Module sourceModule, Module targetModule, bool compareToDefaults, out DsiDeviceInfoCompare devInfoControl)
		{
			//
			// Try to create the page, if source module is null return an empty page
			//
			DsiDeviceInfoCompare screen = new DsiDeviceInfoCompare();
			if (compareToDefaults)
			{
				#region Source Not Null
				if (!ReferenceEquals(sourceModule, null))
				{
					List<IComparableModuleData> list;
					sourceModule.Data_GetAllOfInterface(out list);
					// Only the first IDsiDeviceInfo found is used; a source without one makes the
					// call return false.
					if (list.OfType<IDsiDeviceInfo>().Count() > 0) 
                    {

                        IDsiDeviceInfo dataInfo = list.OfType<IDsiDeviceInfo>().First();
                        IComparableModuleData extraBehavior = dataInfo;
                        if (!ReferenceEquals(extraBehavior, null))
                        {
                            DataSet ds = extraBehavior.CompareToDefaults();
                            // With no tables the screen stays blank but is still returned with
                            // true below.
                            if (ds.Tables.Count > 0)
                            {
                                screen.dataGridView1.DataSource = ds.Tables[0];
                                PrintTask pgTask = new PrintTaskDataGridView(screen.dataGridView1, Resources.DeviceInfo, true)
                                                       {Tag = SrcTargetTag.Src};
                                screen.PrintTasks.Add(0, pgTask);
                            }
                        }
                    } 
                    else 
                    {
                        devInfoControl = new DsiDeviceInfoCompare();
                        return false;
                    }
				}
					#endregion
				else
				{
					devInfoControl = new DsiDeviceInfoCompare();
					return false;
				}
			}
			else
			{
				#region Compare to target
				if (!ReferenceEquals(sourceModule, null))
				{
					List<IComparableModuleData> list;
					sourceModule.Data_GetAllOfInterface(out list);
                    if (list.OfType<IDsiDeviceInfo>().Count() > 0) 
                    {
                        IDsiDeviceInfo dataInfo = list.OfType<IDsiDeviceInfo>().First();
                        IComparableModuleData extraBehavior = dataInfo;
                        if (!ReferenceEquals(extraBehavior, null))
                        {
                            // targetModule is passed as is, including when it is null.
                            DataSet ds = extraBehavior.Compare(targetModule);
                            if (ds.Tables.Count > 0)
                            {
                                screen.dataGridView1.DataSource = ds.Tables[0];
                                PrintTask pgTask = new PrintTaskDataGridView(screen.dataGridView1, Resources.DeviceInfo, true)
                                                       {Tag = SrcTargetTag.Src};
                                screen.PrintTasks.Add(0, pgTask);
                            }
                        }
                    } 
                    else 
                    {
                        devInfoControl = new DsiDeviceInfoCompare();
                        return false;
                    }

				}
				else if (!ReferenceEquals(targetModule, null))
				{
					// Reached only when the source is null, so the target is shown against
					// nothing.
					List<IComparableModuleData> list;
					targetModule.Data_GetAllOfInterface(out list);
                    if (list.OfType<IDsiDeviceInfo>().Count() > 0) 
                    {
                        IDsiDeviceInfo dataInfo = list.OfType<IDsiDeviceInfo>().First();
                        IComparableModuleData extraBehavior = dataInfo;
                        if (!ReferenceEquals(extraBehavior, null))
                        {
                            DataSet ds = extraBehavior.Compare(null); // this will return a table of all the the current values.
                            if (ds.Tables.Count > 0)
                            {
                                DataTable table = ds.Tables[0];
                                
                                // this will put the values in the right order.
                                DataTable temp = new DataTable();
                                // add the columns
                                foreach (DataColumn column in table.Columns)
                                {
                                    // The copies keep only the column names, so each copied column
                                    // takes DataColumn's default string type.
                                    DataColumn c = new DataColumn(column.ColumnName);
                                    temp.Columns.Add(c);
                                }

                                // add the rows
                                foreach (DataRow row in table.Rows)
                                {
                                    DataRow r = temp.NewRow();
                                    foreach (DataColumn column in temp.Columns)
                                    {
                                        // Headers keep their places while the values of the second
                                        // and third columns trade places, so a row ("Speed", "10",
                                        // "20") becomes ("Speed", "20", "10"); only the first
                                        // three columns of each row are filled.
                                        switch (temp.Columns.IndexOf(column))
                                        {
                                            case 0:
                                                r[column] = row[0];
                                                break;
                                            case 1:
                                                r[column] = row[2];
                                                break;
                                            case 2:
                                                r[column] = row[1];
                                                break;
                                        }
                                    }
                                    temp.Rows.Add(r);
                                }

                                screen.dataGridView1.DataSource = temp;
                                PrintTask pgTask = new PrintTaskDataGridView(screen.dataGridView1, Resources.DeviceInfo, true)
                                                       {Tag = SrcTargetTag.Src};
                                screen.PrintTasks.Add(0, pgTask);
                            }
                        } 
                    } 
                    else 
                    {
                        devInfoControl = new DsiDeviceInfoCompare();
                        return false;
                    }
				}
				else
				{
					devInfoControl = new DsiDeviceInfoCompare();
					return false;
				}
				#endregion
			}
			// Reached on every successful path, including those where no table was bound.
			devInfoControl = screen;
			return true;
		}

		/// <summary>
		/// PrintTasks is created here, so every instance, including the empty ones returned on
		/// failure, starts with an empty list.
		/// </summary>
		public DsiDeviceInfoCompare()
		{
			InitializeComponent();
			PrintTasks = new SortedList<ushort, PrintTask>();
		}

		/// <summary>
		/// Print tasks keyed by page order; TryCreate adds at most one, at key 0.
		/// </summary>
		public SortedList<ushort, PrintTask> PrintTasks { get; private set; }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiDeviceInfoCompare));
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// DsiDeviceInfoCompare
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.dataGridView1);
			this.Name = "DsiDeviceInfoCompare";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}

    }
}
