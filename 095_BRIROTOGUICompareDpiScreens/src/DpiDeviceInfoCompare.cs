/*
 * Builds a read-only grid showing the device-information comparison for a DPI port. It works from
 * one of three sources: the source module against its defaults, the source module against the
 * target, or the target module alone with its two value columns swapped. TryCreate picks the path
 * and asks the first IDpiDeviceInfoClass among the module's IComparableModuleData items for a
 * DataSet. It binds that DataSet's first table to the designer grid and registers one print task
 * under key 0. Every failure path hands back a fresh empty control with false, so the caller
 * always receives a non-null control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DeviceLogix;
using System.Data;
using ElnoVan;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Compare.DpiScreens.Properties;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Correlation.SelectDevice;

namespace BRIROTO.GUI.Compare.DpiScreens
{
    public partial class DpiDeviceInfoCompare : UserControl, IPrintableTable
    {
        /// <summary>
        /// Precedence is compareToDefaults first, then a present source module, then a present
        /// target module; either port may be null and is only read through its DefaultModule. When
        /// a module with the device-info interface is found but its DataSet has no tables, the
        /// method still returns true, with an empty grid and no print task.
        /// </summary>
        public static bool TryCreate( DpiPort source, DpiPort target, bool compareToDefaults, out DpiDeviceInfoCompare devInfoControl)
        {
            DpiDeviceInfoCompare retval = new DpiDeviceInfoCompare();
            
            var sourceModule = ReferenceEquals(source, null) ? null : source.DefaultModule;
            var targetModule = ReferenceEquals(target, null) ? null : target.DefaultModule;
            if (compareToDefaults)  // If we are comparing to defaults we require the source module to exist and implement the comparableinterface
            {
                if (!ReferenceEquals(sourceModule, null))
                {
                    List<IComparableModuleData> comparables = null;
                    sourceModule.Data_GetAllOfInterface(out comparables);
                    if (comparables.OfType<IDpiDeviceInfoClass>().Count() > 0)
                    {
                        // Only the first matching item is used, and on this defaults path the
                        // target port plays no part at all.
                        IDpiDeviceInfoClass dpiModule = comparables.OfType<IDpiDeviceInfoClass>().First();

                        // The item came from a list of IComparableModuleData, so this cast yields
                        // that same object.
                        var comparableModule = dpiModule as IComparableModuleData;
                        if (!ReferenceEquals(comparableModule, null))
                        {

                            DataSet temp = comparableModule.CompareToDefaults();
                            if (temp.Tables.Count > 0)
                            {
                                // Only the first table is shown; any further tables in the DataSet
                                // are not displayed or printed.
                                retval.dataGridView1.DataSource = temp.Tables[0];
                                PrintTask task = new PrintTaskDataGridView(retval.dataGridView1, Resources.DeviceInfo, true);
                                task.Tag = SrcTargetTag.Target;
                                // Key 0 is the only key ever added, and retval was created in this
                                // call, so SortedList.Add cannot meet a duplicate here.
                                retval.PrintTasks.Add(0, task);
                            }
                        }
                    }
                    else
                    {
                        // A new empty control, not null, is handed out on failure so the out
                        // argument is always assigned.
                        devInfoControl = new DpiDeviceInfoCompare();
                        return false;
                    }
                }
                else
                {
                    devInfoControl = new DpiDeviceInfoCompare();
                    return false;
                }
            }  // If the source module or targetmodules exist, the module exists and implements icomparabledata 
            else if (!ReferenceEquals(sourceModule, null))       // then we can compare. Default to comparing the source modules. else we compare using the other modules icomparabledata
            {
                List<IComparableModuleData> comparables = null;
                sourceModule.Data_GetAllOfInterface(out comparables);
                if (comparables.OfType<IDpiDeviceInfoClass>().Count() > 0)
                {
                    IDpiDeviceInfoClass dpiModule = comparables.OfType<IDpiDeviceInfoClass>().First();

                    var comparableModule = dpiModule as IComparableModuleData;
                    if (!ReferenceEquals(comparableModule, null))
                    {
                        // targetModule may be null on this path, in which case Compare receives
                        // null.
                        DataSet temp = comparableModule.Compare(targetModule);
                        if (temp.Tables.Count > 0)
                        {
                            retval.dataGridView1.DataSource = temp.Tables[0];
                            PrintTask task = new PrintTaskDataGridView(retval.dataGridView1, Resources.DeviceInfo, true);
                            task.Tag = SrcTargetTag.Target;
                            retval.PrintTasks.Add(0, task);
                        }
                    }
                }
                else
                {
                    devInfoControl = new DpiDeviceInfoCompare();
                    return false;
                }
            }
            else if (!ReferenceEquals(targetModule, null)) //the source module is null, so we must try and see if we have the capability to produce datasets or tables with only one side having the interface.
            {
                List<IComparableModuleData> comparables = null;
                targetModule.Data_GetAllOfInterface(out comparables);
                if (comparables.OfType<IDpiDeviceInfoClass>().Count() > 0)
                {
                    IDpiDeviceInfoClass dpiModule = comparables.OfType<IDpiDeviceInfoClass>().First();

                    var comparableModule = dpiModule as IComparableModuleData;
                    if (!ReferenceEquals(comparableModule, null))
                    {
                        // With no source module, the target module is compared against nothing,
                        // and its table is rebuilt below before display.
                        DataSet temp = comparableModule.Compare(null);
                        if (temp.Tables.Count > 0)
                        {
                            var sourceTable = temp.Tables[0];
                            // DataColumn built from a name alone has string type, so every copied
                            // value is stored as text.
                            var destTable = new DataTable();
                            foreach (DataColumn dataColumn in sourceTable.Columns)
                            {
                                var col1 = new DataColumn(dataColumn.ColumnName);
                                destTable.Columns.Add(col1);
                            }
                            foreach (DataRow dataRow in sourceTable.Rows)
                            {
                                var row1 = destTable.NewRow();
                                foreach (DataColumn col1 in destTable.Columns)
                                {
                                    // Headers keep their order while the values of the second and
                                    // third columns trade places, e.g. a row ("Speed", "10", "")
                                    // becomes ("Speed", "", "10"). Any column past the third stays
                                    // empty, and the source table needs at least three columns or
                                    // the row indexer throws.
                                    switch (destTable.Columns.IndexOf(col1))
                                    {
                                        case 0:
                                            row1[col1]= dataRow[0];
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
                            retval.dataGridView1.DataSource = destTable;
                            PrintTask task = new PrintTaskDataGridView(retval.dataGridView1, Resources.DeviceInfo, true);
                            task.Tag = SrcTargetTag.Target;
                            retval.PrintTasks.Add(0, task);
                        }
                    }
                }
                else
                {
                    devInfoControl = new DpiDeviceInfoCompare();
                    return false;
                }
            }
            else
            {
                devInfoControl = new DpiDeviceInfoCompare();
                return false;
            }
            devInfoControl = retval;
            return true;
        }
        public DpiDeviceInfoCompare()
        {
            InitializeComponent();
            // PrintTasks is created after the designer controls so that TryCreate can add to it on
            // the instance it just built.
            PrintTasks = new SortedList<ushort, PrintTask>();
        }

        /// <summary>
        /// Keyed by ushort so the SortedList yields tasks in ascending key order; TryCreate fills
        /// only key 0.
        /// </summary>
        public SortedList<ushort, PrintTask> PrintTasks
        {
            get;
            private set;
        }
    }
}
