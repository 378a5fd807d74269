/*
 * Builds a comparison view of the IDpiBasicCommDatalinks data of DPI ports and collects the print
 * tasks for that view. The static TryCreateIOCompare reads data from each port, preferring Real
 * over Virtual. It runs either Compare or CompareToDefaults on that data. It then routes every
 * returned ModuleDataTable, by its TableType, into the source or target side of the embedded
 * HeaderedSourceTargetControl. For each table it adds a matching print task to PrintTasks under a
 * running key. When no comparison can be produced it returns false together with a fresh, empty
 * control, so callers must check the return value before showing or printing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System.Data;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Datalinks;
using BRIROTO.GUI.Compare.DpiScreens.Properties;

namespace BRIROTO.GUI.Compare.DpiScreens
{
    /// <summary>
    /// A UserControl that holds one HeaderedSourceTargetControl and exposes its printable output
    /// through the PrintTasks list, which is filled only by TryCreateIOCompare.
    /// </summary>
    public class DpiIOCompare : UserControl, IPrintableTable
    {
        /// <summary>
        /// With compareToDefaults set, only the source is read and compared to its defaults, and
        /// the target argument is ignored. Otherwise the source is compared against
        /// target.DefaultModule, or only the target is shown when the source has no data. Returns
        /// false with an empty control when there is nothing to show. Any exception from the data
        /// or compare calls reaches the caller.
        /// </summary>
        public static bool TryCreateIOCompare(DpiPort source, DpiPort target, bool compareToDefaults, out DpiIOCompare ioCompare)
        {
            IComparableModuleData sourceData = null;
            IComparableModuleData targetData = null;
            // Both flags start true, and every branch below either sets them false or sets them
            // from a null check on the chosen data, so neither flag keeps its initial value.
            bool sourceHasData = true;
            bool targetHasData = true;
            // Keys start at 1 and go up by one after every Add. SortedList.Add throws on a
            // duplicate key, so each Add must be followed by an increment. The keys also record
            // the order in which the print tasks were created.
            UInt16 printTaskIndex = 1;

            DpiIOCompare newIOCompare = new DpiIOCompare();

            try
            {
                if (!ReferenceEquals(source, null))
                {
                    // The Real module is used whenever it exists; Virtual is consulted only when
                    // Real is null, and neither means the source has no data.
                    if (!ReferenceEquals(source.Real, null))
                    {
                        List<IComparableModuleData> datas = new List<IComparableModuleData>();
                        // The out argument replaces the list assigned just above. Only the first
                        // IDpiBasicCommDatalinks entry among the results is compared; other
                        // entries are ignored.
                        source.Real.Data_GetAllOfInterface<IComparableModuleData>(out datas);
                        if (datas.OfType<IDpiBasicCommDatalinks>().Count() > 0)
                        {
                            IDpiBasicCommDatalinks data = datas.OfType<IDpiBasicCommDatalinks>().First();
                            sourceData = data;
                            sourceHasData = !ReferenceEquals(sourceData, null);
                        }
                        else
                        {
                            sourceHasData = false;
                        }
                    }
                    else if (!ReferenceEquals(source.Virtual, null))
                    {
                        List<IComparableModuleData> datas = new List<IComparableModuleData>();
                        source.Virtual.Data_GetAllOfInterface<IComparableModuleData>(out datas);
                        if (datas.OfType<IDpiBasicCommDatalinks>().Count() > 0)
                        {
                            IDpiBasicCommDatalinks data = datas.OfType<IDpiBasicCommDatalinks>().First();
                            sourceData = data;
                            sourceHasData = !ReferenceEquals(sourceData, null);
                        }
                        else
                        {
                            sourceHasData = false;
                        }

                    }
                    else
                    {
                        sourceHasData = false;
                    }
                }
                else
                {
                    sourceHasData = false;
                }

                // In defaults mode the target is not read at all, so targetHasData ends false even
                // when the target port carries data.
                if (!ReferenceEquals(target, null) && !compareToDefaults)
                {
                    if (!ReferenceEquals(target.Real, null))
                    {
                        List<IComparableModuleData> datas = new List<IComparableModuleData>();
                        target.Real.Data_GetAllOfInterface<IComparableModuleData>(out datas);
                        if (datas.OfType<IDpiBasicCommDatalinks>().Count() > 0)
                        {
                            IDpiBasicCommDatalinks data = datas.OfType<IDpiBasicCommDatalinks>().First();
                            targetData = data;
                            targetHasData = !ReferenceEquals(targetData, null);
                        }
                        else
                        {
                            targetHasData = false;
                        }

                    }
                    else if (!ReferenceEquals(target.Virtual, null))
                    {
                        List<IComparableModuleData> datas = new List<IComparableModuleData>();
                        target.Virtual.Data_GetAllOfInterface<IComparableModuleData>(out datas);
                        if (datas.OfType<IDpiBasicCommDatalinks>().Count() > 0)
                        {
                            IDpiBasicCommDatalinks data = datas.OfType<IDpiBasicCommDatalinks>().First();
                            targetData = data;
                            targetHasData = !ReferenceEquals(targetData, null);
                        }
                        else
                        {
                            targetHasData = false;
                        }
                    }
                    else
                    {
                        targetHasData = false;
                    }
                }
                else
                {
                    targetHasData = false;
                }

                // Defaults mode shows only the source side; no source data means there is nothing
                // to compare, so the method fails.
                if (compareToDefaults)
                {
                    if (sourceHasData)
                    {
                        DataSet compareResults = sourceData.CompareToDefaults();

                        // Here more than one table is required, while the normal comparison below
                        // accepts a single one. For example, a CompareToDefaults result holding
                        // only a header table makes the method return false.
                        if (compareResults.Tables.Count > 1)
                        {
                            foreach (DataTable result in compareResults.Tables)
                            {
                                // Each table is cast to ModuleDataTable to read its TableType. The
                                // type decides which grid receives it and which print task is
                                // added.
                                switch ((result as ModuleDataTable).TableType)
                                {
                                    case CompareTableType.SourceHeader:
                                        newIOCompare.dpiSourceTargetControl1.SourceHeaderData = result;
                                        // The header grid is printed under the source caption plus
                                        // the I/O configuration label, and the task is tagged as
                                        // belonging to the source side.
                                        PrintTaskDataGridView printTaskViewHeader = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.SourceHeaderDataGridView, Resources.SourceParentheses + " - " + Resources.IOConfig, true);
                                        printTaskViewHeader.Tag = SrcTargetTag.Source;
                                        newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewHeader);
                                        printTaskIndex++;
                                        break;
                                    case CompareTableType.Source:
                                        newIOCompare.dpiSourceTargetControl1.SourceData = result;
                                        // An empty Source table means no differences were found.
                                        // The side then shows that message as text, and a text
                                        // print task replaces the grid print task.
                                        if (result.Rows.Count == 0)
                                        {
                                            newIOCompare.dpiSourceTargetControl1.SourceText = String.Format(Resources.SourceAppend, Resources.NoDifferencesFound);
                                            PrintTaskText printTaskView = new PrintTaskText(Resources.SourceParentheses + " - " + Resources.NoDifferencesFound);
                                            printTaskView.Tag = SrcTargetTag.Source;
                                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskView);
                                            printTaskIndex++;
                                        }
                                        else
                                        {
                                            PrintTaskDataGridView printTaskView = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.SourceDataGridView, Resources.SourceParentheses, true);
                                            printTaskView.Tag = SrcTargetTag.Source;
                                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskView);
                                            printTaskIndex++;
                                        }
                                        break;
                                    // Target tables from CompareToDefaults are skipped, because
                                    // this mode shows only the source side.
                                    case CompareTableType.TargetHeader:
                                        //do nothing
                                        break;
                                    case CompareTableType.Target:
                                        //do nothing
                                        break;
                                }
                            }


                            // Called only after all tables have been routed, so the source grids
                            // are already filled when the control switches to showing the source
                            // alone.
                            newIOCompare.dpiSourceTargetControl1.SetSourceOnly();
                        }
                        else
                        {
                            ioCompare = new DpiIOCompare() ;
                            return false;
                        }
                    }
                    else
                    {
                        ioCompare = new DpiIOCompare();
                        return false;
                    }
                }
                else
                {
                    if (sourceHasData)
                    {
                        // The source is compared against target.DefaultModule rather than against
                        // targetData, so the target's own data found above is never passed in.
                        // With a null target, Compare receives null.
                        DataSet compareResults = (!ReferenceEquals(target, null)) ? sourceData.Compare(target.DefaultModule) : sourceData.Compare(null);

                        // At least one table is enough here. An empty DataSet makes the method
                        // fail even when the target has data.
                        if (compareResults.Tables.Count > 0)
                        {
                            foreach (DataTable result in compareResults.Tables)
                            {
                                switch ((result as ModuleDataTable).TableType)
                                {
                                    case CompareTableType.SourceHeader:
                                        newIOCompare.dpiSourceTargetControl1.SourceHeaderData = result;
                                        PrintTaskDataGridView printTaskViewDataHeader = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.SourceHeaderDataGridView, Resources.SourceParentheses + " - " + Resources.IOConfig, true);
                                        printTaskViewDataHeader.Tag = SrcTargetTag.Source;
                                        newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewDataHeader);
                                        printTaskIndex++;
                                        break;
                                    case CompareTableType.Source:
                                        newIOCompare.dpiSourceTargetControl1.SourceData = result;
                                        if (result.Rows.Count == 0)
                                        {
                                            newIOCompare.dpiSourceTargetControl1.SourceText = String.Format(Resources.SourceAppend, Resources.NoDifferencesFound);
                                            PrintTaskText printTaskViewData = new PrintTaskText(Resources.SourceParentheses + " - " + Resources.NoDifferencesFound);
                                            printTaskViewData.Tag = SrcTargetTag.Source;
                                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewData);
                                            printTaskIndex++;
                                        }
                                        else
                                        {
                                            PrintTaskDataGridView printTaskViewData = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.SourceDataGridView, Resources.SourceParentheses, true);
                                            printTaskViewData.Tag = SrcTargetTag.Source;
                                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewData);
                                            printTaskIndex++;
                                        }
                                        break;
                                    case CompareTableType.TargetHeader:
                                        // Target tables fill the target side and get Target-tagged
                                        // print tasks. They are numbered in the same running
                                        // sequence as the source tasks, in the order the DataSet
                                        // lists its tables.
                                        newIOCompare.dpiSourceTargetControl1.TargetHeaderData = result;
                                        PrintTaskDataGridView printTaskViewHeader = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.TargetHeaderDataGridView, Resources.TargetParentheses + " - " + Resources.IOConfig, true);
                                        printTaskViewHeader.Tag = SrcTargetTag.Target;
                                        newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewHeader);
                                        printTaskIndex++;
                                        break;
                                    case CompareTableType.Target:
                                        newIOCompare.dpiSourceTargetControl1.TargetData = result;
                                        if(result.Rows.Count == 0)
                                        {
                                            newIOCompare.dpiSourceTargetControl1.TargetText = String.Format(Resources.TargetAppend, Resources.NoDifferencesFound);
                                            PrintTaskText printTaskViewData = new PrintTaskText(Resources.TargetParentheses + " - " + Resources.NoDifferencesFound);
                                            printTaskViewData.Tag = SrcTargetTag.Target;
                                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewData);
                                            printTaskIndex++;
                                        }
                                        else
                                        {
                                            PrintTaskDataGridView printTaskViewData = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.TargetDataGridView, Resources.TargetParentheses, true);
                                            printTaskViewData.Tag = SrcTargetTag.Target;
                                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewData);
                                            printTaskIndex++;
                                        }
                                        break;
                                }
                            }

                            // When the target has no data, its half of the control is disabled
                            // with a no-data message. A text print task is appended after all
                            // table tasks. For example, a header table plus a Source table give
                            // keys 1 and 2, and the no-data note gets key 3.
                            if (!targetHasData)
                            {
                                newIOCompare.dpiSourceTargetControl1.DisableTarget(String.Format(Resources.TargetAppend, Resources.NoDataAvailable));
                                PrintTaskText printTaskView = new PrintTaskText(Resources.TargetParentheses + " - " + Resources.NoDataAvailable);
                                printTaskView.Tag = SrcTargetTag.Target;
                                newIOCompare.PrintTasks.Add(printTaskIndex, printTaskView);
                                printTaskIndex++;
                            }
                            
                        }
                        else
                        {
                            ioCompare = new DpiIOCompare();
                            return false;
                        }
                    }
                    else
                    {
                        // Without source data, the method can still succeed if the target has
                        // data. The source side is disabled first, so its no-data print task
                        // always takes key 1.
                        if (targetHasData)
                        {
                            newIOCompare.dpiSourceTargetControl1.DisableSource(String.Format(Resources.SourceAppend, Resources.NoDataAvailable));
                            PrintTaskText printTaskView = new PrintTaskText(Resources.SourceParentheses + " - " + Resources.NoDataAvailable);
                            printTaskView.Tag = SrcTargetTag.Source;
                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskView);
                            printTaskIndex++;
                            // The target's data is compared against null on its own. Its result
                            // therefore comes back as source-typed tables, which are shown on the
                            // target side below.
                            DataSet compareResults = targetData.Compare(null);
                            if (compareResults.Tables.Count > 0)
                            {
                                foreach (DataTable result in compareResults.Tables)
                                {
                                    // Only SourceHeader and Source tables are handled and moved to
                                    // the target grids under target captions and tags. Any other
                                    // table type in this result is dropped.
                                    switch ((result as ModuleDataTable).TableType)
                                    {
                                        case CompareTableType.SourceHeader:
                                            newIOCompare.dpiSourceTargetControl1.TargetHeaderData = result;
                                            PrintTaskDataGridView printTaskViewHeader = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.TargetHeaderDataGridView, Resources.TargetParentheses + " - " + Resources.IOConfig, true);
                                            printTaskViewHeader.Tag = SrcTargetTag.Target;
                                            newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewHeader);
                                            printTaskIndex++;
                                            break;
                                        case CompareTableType.Source:
                                            newIOCompare.dpiSourceTargetControl1.TargetData = result;
                                            if (result.Rows.Count == 0)
                                            {
                                                newIOCompare.dpiSourceTargetControl1.TargetText = String.Format(Resources.TargetAppend, Resources.NoDifferencesFound);
                                                PrintTaskText printTaskViewData = new PrintTaskText(Resources.TargetParentheses + " - " + Resources.NoDifferencesFound);
                                                printTaskViewData.Tag = SrcTargetTag.Target;
                                                newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewData);
                                                printTaskIndex++;
                                            }
                                            else
                                            {
                                                PrintTaskDataGridView printTaskViewData = new PrintTaskDataGridView(newIOCompare.dpiSourceTargetControl1.TargetDataGridView, Resources.TargetParentheses, true);
                                                printTaskViewData.Tag = SrcTargetTag.Target;
                                                newIOCompare.PrintTasks.Add(printTaskIndex, printTaskViewData);
                                                printTaskIndex++;
                                            }
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // An empty comparison result for the target alone counts as
                                // failure, even though the source no-data print task was already
                                // added to the discarded control.
                                ioCompare = new DpiIOCompare();
                                return false;
                            }
                        }
                        else
                        {
                            // Neither side has data, so there is nothing to show.
                            ioCompare = new DpiIOCompare();
                            return false;
                        }
                    }
                }

                // Only this path hands back the filled control; every failure path returns a
                // separate new instance instead.
                ioCompare = newIOCompare;
                return true;


            }
            catch (Exception)
            {                
                // Rethrowing with a bare throw keeps the original stack trace, so this handler
                // passes the exception on unchanged.
                throw;
            }
        }

        /// <summary>
        /// The child controls are created before PrintTasks is assigned. A new instance therefore
        /// always has an empty PrintTasks list, which is what the failure paths return.
        /// </summary>
        public DpiIOCompare()
        {


            InitializeComponent();

            PrintTasks = new SortedList<UInt16, PrintTask>();

        }

        /// <summary>
        /// Only the constructor assigns the list, and TryCreateIOCompare adds to it. Because the
        /// list is keyed and sorted by UInt16, tasks are read back in creation order.
        /// </summary>
        public SortedList<UInt16, PrintTask> PrintTasks { private set;  get; }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The single child control that holds the source and target header grids, data grids and
        /// message texts. It is filled by TryCreateIOCompare.
        /// </summary>
        private HeaderedSourceTargetControl dpiSourceTargetControl1;

        /// <summary>
        /// Releases the designer component container when disposing managed resources, then lets
        /// the base class dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Position, size and other layout values come from the resource file through
        /// ApplyResources rather than from code. SuspendLayout and ResumeLayout(false) batch these
        /// changes into one layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiIOCompare));
            this.dpiSourceTargetControl1 = new BRIROTO.GUI.Compare.HeaderedSourceTargetControl();
            this.SuspendLayout();
            // 
            // dpiSourceTargetControl1
            // 
            this.dpiSourceTargetControl1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.dpiSourceTargetControl1, "dpiSourceTargetControl1");
            this.dpiSourceTargetControl1.Name = "dpiSourceTargetControl1";
            // 
            // DpiIOCompare
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.dpiSourceTargetControl1);
            this.Name = "DpiIOCompare";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
    }
}
