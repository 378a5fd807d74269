using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRIROTO.DataModel;
using System.Windows.Forms;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI.Router;
using BRIROTO.GUI.Compare;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    /// <summary>
    /// Displays Compare Information for the DSI Device Network Address.
    /// </summary>
    public class DsiNetworkAddressCompare : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private DataGridView dataGridView1;

        /// <summary>
        /// Create the Comparison Table
        /// </summary>
        /// <param name="sourceModule">The Source Module being compared.</param>
        /// <param name="targetModule">The Target Module being compared.</param>
        /// <param name="networkControl">The resulting Network Control</param>
        /// <returns>Returns wether it successfullly created the control.</returns>
        public static bool TryCreate(Module sourceModule, Module targetModule, bool compareToDefaults, 
            out DsiNetworkAddressCompare networkControl)
        {
            DsiNetworkAddressCompare retNetworkCompare = new DsiNetworkAddressCompare();
            // When comparing to defaults, only the source module is used and targetModule is
            // ignored. A missing source returns false even if a target exists.
            if (compareToDefaults)
            {
                if (!ReferenceEquals(sourceModule, null))
                {
                    List<IComparableModuleData> modData;
                    sourceModule.Data_GetAllOfInterface<IComparableModuleData>(out modData);
                    // Only the first IDsiRouter in the module's comparable data is compared.
                    // Modules without one produce no control.
                    if (modData.OfType<IDsiRouter>().Count() > 0)
                    {
                        IDsiRouter sourceModuleData = modData.OfType<IDsiRouter>().First();
                        IComparableModuleData comparableModuleData = sourceModuleData;
                        if (!ReferenceEquals(comparableModuleData, null))
                        {
                            //Create dataset which will be the basis of the table used in the comparison.
                            DataSet table = comparableModuleData.CompareToDefaults();
                            // If the comparison returns no tables, the control is still returned
                            // as created, but with an empty grid and no print task.
                            if (table.Tables.Count > 0)
                            {
                                //Set the datasource of the comparison grid
                                retNetworkCompare.dataGridView1.DataSource = table.Tables[0];
                                // The grid itself is handed to the print task, so printing
                                // reflects whatever the grid shows at print time, including
                                // renamed headers.
                                PrintTask printTask = new PrintTaskDataGridView(retNetworkCompare.dataGridView1, Properties.Resources.Communications, true);
                                // Marking the task as Both ties the printout to the source and the
                                // target together.
                                printTask.Tag = SrcTargetTag.Both;
                                // Key 0 is the only print task this control registers.
                                // SortedList.Add throws on a duplicate key, so the task must be
                                // added once per control.
                                retNetworkCompare.PrintTasks.Add(0, printTask);
                            }
                        }
                    }
                    else
                    {
                        //Move on to the next control since this one doesn't contain any important information.
                        networkControl = new DsiNetworkAddressCompare();
                        // The out parameter must be assigned on every path, so a fresh empty
                        // control is handed back with false rather than null.
                        return false;
                    }
                }
                else
                {
                    //Move on to the next control since this one doesn't contain any important information.
                    networkControl = new DsiNetworkAddressCompare();
                    return false;
                }
            }
            else
            {
                // If both modules are present, the source module's data drives the comparison and
                // the target is passed in as the other side.
                if (!ReferenceEquals(sourceModule, null))
                {
                    List<IComparableModuleData> modData;
                    sourceModule.Data_GetAllOfInterface<IComparableModuleData>(out modData);
                    if (modData.OfType<IDsiRouter>().Count() > 0)
                    {
                        IDsiRouter sourceModuleData = modData.OfType<IDsiRouter>().First();
                        IComparableModuleData comparableModuleData = sourceModuleData;
                        if (!ReferenceEquals(comparableModuleData, null))
                        {
                            //Create dataset which will be the basis of the table used in the comparison.
                            DataSet table = comparableModuleData.Compare(targetModule);
                            if (table.Tables.Count > 0)
                            {
                                //Set the datasource of the comparison grid
                                retNetworkCompare.dataGridView1.DataSource = table.Tables[0];
                                PrintTask printTask = new PrintTaskDataGridView(retNetworkCompare.dataGridView1, Properties.Resources.Communications, true);
                                printTask.Tag = SrcTargetTag.Both;
                                retNetworkCompare.PrintTasks.Add(0, printTask);
                            }
                        }
                    }
                    else
                    {
                        //Move on to the next control since this one doesn't contain any important information.
                        networkControl = new DsiNetworkAddressCompare();
                        return false;
                    }
                }
                else if (!ReferenceEquals(targetModule, null))
                {
                    List<IComparableModuleData> modData;
                    targetModule.Data_GetAllOfInterface<IComparableModuleData>(out modData);
                    if (modData.OfType<IDsiRouter>().Count() > 0)
                    {
                        IDsiRouter sourceModuleData = modData.OfType<IDsiRouter>().First();
                        IComparableModuleData comparableModuleData = sourceModuleData;
                        if (!ReferenceEquals(comparableModuleData, null))
                        {
                            //Create dataset which will be the basis of the table used in the comparison.
                            DataSet table = comparableModuleData.Compare(null);
                            if (table.Tables.Count > 0)
                            {
                                //Create a new DataTable
                                DataTable compareTable = table.Tables[0];
                                // A separate table is built so the reordered columns are shown
                                // without changing the table returned by Compare.
                                DataTable modTable = new DataTable();
                                //Copy the Header over into the new DataTable
                                foreach (DataColumn column in compareTable.Columns)
                                {
                                    // Only the column name is copied. Types, captions and
                                    // constraints of the original columns are not carried over.
                                    DataColumn newColumn = new DataColumn(column.ColumnName);
                                    modTable.Columns.Add(newColumn);
                                }

                                //Re-Arrange the items in the columns
                                foreach (DataRow row in compareTable.Rows)
                                {
                                    DataRow newRow = modTable.NewRow();
                                    foreach (DataColumn column in modTable.Columns)
                                    {
                                        // Columns 1 and 2 are swapped here: Compare(null) on the
                                        // target module's data fills column 1, but the grid keeps
                                        // source in column 1 and target in column 2. For example,
                                        // a row ("Address", "x", "") becomes ("Address", "", "x").
                                        // Any column after index 2 stays empty in the new row.
                                        switch (modTable.Columns.IndexOf(column))
                                        {
                                            case 0:
                                                newRow[column] = row[0];
                                                break;
                                            case 1:
                                                newRow[column] = row[2];
                                                break;
                                            case 2:
                                                newRow[column] = row[1];
                                                break;
                                        }
                                    }
                                    modTable.Rows.Add(newRow);
                                }

                                //Set the datasource of the comparison grid
                                retNetworkCompare.dataGridView1.DataSource = modTable;
                                PrintTask printTask = new PrintTaskDataGridView(retNetworkCompare.dataGridView1, Properties.Resources.Communications, true);
                                printTask.Tag = SrcTargetTag.Both;
                                retNetworkCompare.PrintTasks.Add(0, printTask);
                            }
                        }
                    }
                    else
                    {
                        //Move on to the next control since this one doesn't contain any important information.
                        networkControl = new DsiNetworkAddressCompare();
                        return false;
                    }
                }
                else
                {
                    //Move on to the next control since this one doesn't contain any important information.
                    networkControl = new DsiNetworkAddressCompare();
                    return false;
                }
            }
            // This is reached on every path that found an IDsiRouter, whether or not a table was
            // bound.
            networkControl = retNetworkCompare;
            return true;
        }
        /// <summary>
        /// Consructor for the DSI Device Network Address Compare UI
        /// </summary>
        public DsiNetworkAddressCompare()
        {
            InitializeComponent();
            // The list is created here so that TryCreate can register print tasks on the new
            // instance before returning it.
            PrintTasks = new SortedList<ushort, PrintTask>();
        }
        /// <summary>
        /// The sorted list of the items to be printed.
        /// </summary>
        public SortedList<UInt16, PrintTask> PrintTasks { get; private set; }
        /// <summary>
        /// Do the source or target items contain a difference
        /// </summary>
        public bool ContainsDifferences
        {
            get
            {
                bool containsDifference = false;
                foreach (DataGridViewRow dr in dataGridView1.Rows)
                {
                    // Cell values are compared by their string form, so values that print the same
                    // count as equal. The loop stops at the first row that differs, and an empty
                    // grid reports no differences.
                    if (dr.Cells[1].Value.ToString() != dr.Cells[2].Value.ToString())
                    {
                        containsDifference = true;
                        break;
                    }
                }
                return containsDifference;
            }
        }
        /// <summary>
        /// Changes the Headers of the Source and Target columns
        /// </summary>
        /// <param name="sourceText">The Source Header</param>
        /// <param name="targetText">The Target Header</param>
        public void ChangeSourceTargetHeaders(string sourceText, string targetText)
        {
            // This needs at least three grid columns, so it only works after TryCreate has bound a
            // table.
            dataGridView1.Columns[1].HeaderText = sourceText;
            dataGridView1.Columns[2].HeaderText = targetText;
        }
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
        /// <summary>
        /// Builds the layout of the control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DsiNetworkAddressCompare));
            this.dataGridView1 = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // DsiNetworkAddressCompare
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.dataGridView1);
            this.Name = "DsiNetworkAddressCompare";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
