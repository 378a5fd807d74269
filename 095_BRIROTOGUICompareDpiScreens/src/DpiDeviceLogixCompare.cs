/*
 * Builds a read-only grid showing the DeviceLogix comparison for a DPI port. It finds the first
 * IDpiDeviceLogix among a module's IComparableModuleData items and binds the first table of the
 * DataSet it returns. TryCreate tries the source module against its defaults, then the source
 * against the target, then the target alone with its value columns swapped. A control is only
 * reported as usable when a table was actually produced: an empty DataSet on any path gives false
 * and a new empty control. The constructor must finish InitializeComponent and create PrintTasks
 * before TryCreate fills either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.DataModel;
using System.Data;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DeviceLogix;
using ElnoVan;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Compare.DpiScreens.Properties;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Correlation.SelectDevice;

namespace BRIROTO.GUI.Compare.DpiScreens
{
    public partial class DpiDeviceLogixCompare : UserControl, IPrintableTable
    {
        /// <summary>
        /// Either port may be null; only its DefaultModule is read. With compareToDefaults set, the
        /// target is ignored and a missing source module means failure. Otherwise the source module
        /// is preferred and the target is used only when the source is absent.
        /// </summary>
        public static bool TryCreate(DpiPort source, DpiPort target, bool compareToDefaults, out DpiDeviceLogixCompare devInfoControl)
        {
            DpiDeviceLogixCompare retval = new DpiDeviceLogixCompare();

            var sourceModule = ReferenceEquals(source, null) ? null : source.DefaultModule;
            var targetModule = ReferenceEquals(target, null) ? null : target.DefaultModule;
            if (compareToDefaults)  // If we are comparing to defaults we require the source module to exist and implement the comparableinterface
            {
                if (!ReferenceEquals(sourceModule, null))
                {
                    List<IComparableModuleData> comparables = null;
                    sourceModule.Data_GetAllOfInterface(out comparables);
                    if (comparables.OfType<IDpiDeviceLogix>().Count() > 0)
                    {
                        // When several items implement IDpiDeviceLogix, only the first in list
                        // order is compared.
                        IDpiDeviceLogix dpiModule = comparables.OfType<IDpiDeviceLogix>().First();

                        // The item was taken from a list of IComparableModuleData, so this cast
                        // returns the same object.
                        var comparableModule = dpiModule as IComparableModuleData;
                        if (!ReferenceEquals(comparableModule, null))
                        {

                            DataSet temp = comparableModule.CompareToDefaults();
                            if (temp.Tables.Count > 0)
                            {
                                // Only the first table is bound and printed; any later tables are
                                // not shown.
                                retval.dataGridView1.DataSource = temp.Tables[0];
                                PrintTask task = new PrintTaskDataGridView(retval.dataGridView1, Resources.DeviceLogix, true);
                                task.Tag = SrcTargetTag.Target;
                                // Key 0 cannot clash because retval is newly created in this call
                                // and receives a single task.
                                retval.PrintTasks.Add(0, task);
                            }
                            else
                            {
                                // No tables means nothing to show, so a fresh control and false
                                // are returned, keeping the out argument non-null.
                                devInfoControl = new DpiDeviceLogixCompare();
                                return false;
                            }
                        }
                    }
                    else
                    {
                        devInfoControl = new DpiDeviceLogixCompare();
                        return false;
                    }
                }
                else
                {
                    devInfoControl = new DpiDeviceLogixCompare();
                    return false;
                }
            }  // If the source module or targetmodules exist, the module exists and implements icomparabledata 
            else if (!ReferenceEquals(sourceModule, null))       // then we can compare. Default to comparing the source modules. else we compare using the other modules icomparabledata
            {
                List<IComparableModuleData> comparables = null;
                sourceModule.Data_GetAllOfInterface(out comparables);
                if (comparables.OfType<IDpiDeviceLogix>().Count() > 0)
                {
                    IDpiDeviceLogix dpiModule = comparables.OfType<IDpiDeviceLogix>().First();

                    var comparableModule = dpiModule as IComparableModuleData;
                    if (!ReferenceEquals(comparableModule, null))
                    {
                        // targetModule may be null here, and is then passed to Compare as null.
                        DataSet temp = comparableModule.Compare(targetModule);
                        if (temp.Tables.Count > 0)
                        {
                            retval.dataGridView1.DataSource = temp.Tables[0];
                            PrintTask task = new PrintTaskDataGridView(retval.dataGridView1, Resources.DeviceLogix, true);
                            task.Tag = SrcTargetTag.Target;
                            retval.PrintTasks.Add(0, task);
                        }
                        else
                        {
                            devInfoControl = new DpiDeviceLogixCompare();
                            return false;
                        }
                    }
                }
                else
                {
                    devInfoControl = new DpiDeviceLogixCompare();
                    return false;
                }
            }
            else if (!ReferenceEquals(targetModule, null)) //the source module is null, so we must try and see if we have the capability to produce datasets or tables with only one side having the interface.
            {
                List<IComparableModuleData> comparables = null;
                targetModule.Data_GetAllOfInterface(out comparables);
                if (comparables.OfType<IDpiDeviceLogix>().Count() > 0)
                {
                    IDpiDeviceLogix dpiModule = comparables.OfType<IDpiDeviceLogix>().First();

                    var comparableModule = dpiModule as IComparableModuleData;
                    if (!ReferenceEquals(comparableModule, null))
                    {
                        // With no source module, the target's data is compared against nothing and
                        // then reshaped below.
                        DataSet temp = comparableModule.Compare(null);
                        if (temp.Tables.Count > 0)
                        {
                            var sourceTable = temp.Tables[0];
                            var destTable = new DataTable();
                            foreach (DataColumn dataColumn in sourceTable.Columns)
                            {
                                // A DataColumn given only a name is a string column, so copied
                                // cell values are stored as text.
                                var col1 = new DataColumn(dataColumn.ColumnName);
                                destTable.Columns.Add(col1);
                            }
                            foreach (DataRow dataRow in sourceTable.Rows)
                            {
                                var row1 = destTable.NewRow();
                                foreach (DataColumn col1 in destTable.Columns)
                                {
                                    // Column headers stay in place while the second and third
                                    // columns' values are exchanged, e.g. ("Mode", "On", "")
                                    // becomes ("Mode", "", "On"). Columns after the third remain
                                    // empty, and a source row with fewer than three columns makes
                                    // the indexer throw.
                                    switch (destTable.Columns.IndexOf(col1))
                                    {
                                        case 0:
                                            row1[col1] = dataRow[0];
                                            break;
                                        case 1:
                                            row1[col1] = dataRow[2];
                                            break;
                                        case 2:
                                            row1[col1] = dataRow[1];
                                            break;
                                    }

                                }
                                destTable.Rows.Add(row1);
                            }
                            // The rebuilt table, not the DataSet's own table, is bound, so the
                            // grid shows the swapped values.
                            retval.dataGridView1.DataSource = destTable;
                            PrintTask task = new PrintTaskDataGridView(retval.dataGridView1, Resources.DeviceLogix, true);
                            task.Tag = SrcTargetTag.Target;
                            retval.PrintTasks.Add(0, task);
                        }
                        else
                        {
                            devInfoControl = new DpiDeviceLogixCompare();
                            return false;
                        }
                    }
                }
                else
                {
                    devInfoControl = new DpiDeviceLogixCompare();
                    return false;
                }
            }
            else
            {
                // Neither port has a default module, so there is nothing to compare.
                devInfoControl = new DpiDeviceLogixCompare();
                return false;
            }
            devInfoControl = retval;
            return true;
        }
        public DpiDeviceLogixCompare()
        {
            InitializeComponent();
            // Created after the designer controls so TryCreate can add the print task straight
            // away.
            PrintTasks = new SortedList<ushort, PrintTask>();
        }

        /// <summary>
        /// SortedList orders tasks by ascending ushort key; TryCreate only ever uses key 0.
        /// </summary>
        public SortedList<ushort, PrintTask> PrintTasks
        {
            get;
            private set;
        }
    }
}
