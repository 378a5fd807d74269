/*
 * Builds a comparison control for process display data and returns whether it holds a usable
 * result. The static factory picks the first process display with entries from each port's Real
 * data and asks it for a DataSet of difference tables, either against factory defaults or against
 * another port. Each table is routed by its TableType to the source or target pane of the embedded
 * SourceTargetControl. Each pane also gets a PrintTask in PrintTasks, keyed by a running counter
 * so entries print in the order they were added. Whenever no comparison can be shown, the caller
 * gets a blank control and false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.ProcessDisplay;

namespace BRIROTO.GUI.Compare.DpiScreens
{
    /// <summary>
    /// Control to compare process display data.
    /// </summary>
    public partial class DpiProcessDisplayCompare : UserControl, IPrintableTable
    {
        /// <summary>
        /// Compares the SourcePort's Real process display with another port's 
        /// Real ProcessDisplay or Factory Default, and returns a PrintableDifferences, or returns
        /// false if an error occurs.
        /// </summary>
        /// <param name="source">Source port.</param>
        /// <param name="target">Target port.</param>
        /// <param name="compareToDefaults">Compares to default values when true, source port data when false.</param>
        /// <param name="processDisplayCompare">DpiProcessDisplayCompare containing comparison data if the target is comparable, otherwise a blank control.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public static Boolean TryCreateProcessDisplay(DpiPort source, DpiPort target, Boolean compareToDefaults, out DpiProcessDisplayCompare processDisplayCompare)
        {
            // The catch only rethrows, so any exception, such as a failed cast to ModuleDataTable
            // below, still reaches the caller instead of producing a false return.
            try
            {
                // The presence flags start true, and each branch below that finds no usable data
                // clears them. The rest of the method picks its path from these two flags and
                // compareToDefaults.
                IComparableModuleData processDisplaySource = null;
                Boolean sourcePresent = true;
                IComparableModuleData processDisplayTarget = null;
                Boolean targetPresent = true;
                // This is the key for PrintTasks and is bumped after every Add. SortedList orders
                // by key, so tasks print in the order they were added. For example, a source grid
                // task gets key 1 and a target text task gets key 2. Because the counter always
                // advances, no key repeats, so SortedList.Add never hits a duplicate.
                UInt16 printTasksCounter = 1;

                // Results are written into this instance as they are found. Every failure path
                // returns a fresh blank control instead, so a half-filled control is never handed
                // out.
                DpiProcessDisplayCompare control = new DpiProcessDisplayCompare();
                // The source counts as present only if the port and its Real data exist, that data
                // holds an IDpiProcessDisplay, and the first such display has at least one entry
                // in ProcessDisplays.
                if ((source != null) && (source.Real != null))
                {
                    List<IComparableModuleData> processDisplaySourceList = new List<IComparableModuleData>();
                    // The list is an out argument, so the callee supplies the list that is
                    // actually filtered; the instance created just above is replaced.
                    source.Real.Data_GetAllOfInterface(out processDisplaySourceList);
                    if (processDisplaySourceList.OfType<IDpiProcessDisplay>().Count() > 0)
                    {
                        // Only the first IDpiProcessDisplay found is used; any later ones in the
                        // list are ignored.
                        IDpiProcessDisplay processDisplaySourceTemp = processDisplaySourceList.OfType<IDpiProcessDisplay>().First();
                        if (processDisplaySourceTemp.ProcessDisplays.Count > 0)
                        {
                            processDisplaySource = processDisplaySourceTemp;
                            sourcePresent = processDisplaySource != null;
                        }
                        else
                        {
                            sourcePresent = false;
                        }
                    }
                    else
                    {
                        sourcePresent = false;
                    }
                }
                else
                {
                    sourcePresent = false;
                }

                // The target port's data is read only when comparing port to port. In defaults
                // mode targetPresent is always false and the target port is never looked at.
                if ((target != null) && !compareToDefaults)
                {
                    if (target.Real != null)
                    {
                        List<IComparableModuleData> processDisplayTargetList = new List<IComparableModuleData>();
                        target.Real.Data_GetAllOfInterface(out processDisplayTargetList);
                        if (processDisplayTargetList.OfType<IDpiProcessDisplay>().Count() > 0)
                        {
                            // Same checks as for the source: the first IDpiProcessDisplay, and it
                            // must have at least one process display entry.
                            IDpiProcessDisplay processDisplayTargetTemp = processDisplayTargetList.OfType<IDpiProcessDisplay>().First();
                            if (processDisplayTargetTemp.ProcessDisplays.Count > 0)
                            {
                                processDisplayTarget = processDisplayTargetTemp;
                                targetPresent = processDisplayTarget != null;
                            }
                            else
                            {
                                targetPresent = false;
                            }
                        }
                        else
                        {
                            targetPresent = false;
                        }
                    }
                    else
                    {
                        targetPresent = false;
                    }
                }
                else
                {
                    targetPresent = false;
                }

                if (compareToDefaults)
                {
                    if (sourcePresent)
                    {
                        // This path needs only source data. Without a source, or when the
                        // comparison returns no tables, the method returns false.
                        DataSet processDisplayDiffs = processDisplaySource.CompareToDefaults();
                        if (processDisplayDiffs.Tables.Count > 0)
                        {
                            foreach (DataTable diffTable in processDisplayDiffs.Tables)
                            {
                                // The TableType on ModuleDataTable tells which pane a table
                                // belongs to. Tables of any other type match no case and are
                                // silently skipped.
                                CompareTableType diffType = ((ModuleDataTable)diffTable).TableType;

                                switch (diffType)
                                {
                                    case CompareTableType.Source:
                                        control.dpiSourceTargetControl1.SourceData = diffTable;
                                        // An empty source table means no differences. The pane
                                        // gets a "no differences" label and prints a text line
                                        // instead of a grid.
                                        if (diffTable.Rows.Count == 0)
                                        {
                                            control.dpiSourceTargetControl1.SourceText = string.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            PrintTask prSource = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                            prSource.Tag = SrcTargetTag.Source;
                                            control.PrintTasks.Add(printTasksCounter, prSource);
                                            printTasksCounter++;
                                        }
                                        else
                                        {
                                            // The print task holds the pane's grid view, not the
                                            // DataTable, so it prints what the grid shows.
                                            PrintTask prSource = new PrintTaskDataGridView(control.dpiSourceTargetControl1.SourceGridView, Properties.Resources.SourceParentheses, true);
                                            prSource.Tag = SrcTargetTag.Source;
                                            control.PrintTasks.Add(printTasksCounter, prSource);
                                            printTasksCounter++;
                                        }
                                        break;
                                    case CompareTableType.Target:
                                        control.dpiSourceTargetControl1.TargetData = diffTable;
                                        if (diffTable.Rows.Count == 0)
                                        {
                                            // In defaults mode the target pane stands for factory
                                            // defaults, so it uses the Default resource strings
                                            // rather than the Target ones.
                                            control.dpiSourceTargetControl1.TargetText = string.Format(Properties.Resources.DefaultAppend, Properties.Resources.NoDifferencesFound);
                                            PrintTask prTarget = new PrintTaskText(Properties.Resources.DefaultParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                            prTarget.Tag = SrcTargetTag.Target;
                                            control.PrintTasks.Add(printTasksCounter, prTarget);
                                            printTasksCounter++;
                                        }
                                        else
                                        {
                                            // The pane heading is set only when differences exist;
                                            // the empty case above sets its own label instead.
                                            control.dpiSourceTargetControl1.TargetText = Properties.Resources.Default;
                                            PrintTask prTarget = new PrintTaskDataGridView(control.dpiSourceTargetControl1.TargetDataGridView, Properties.Resources.DefaultParentheses, true);
                                            prTarget.Tag = SrcTargetTag.Target;
                                            control.PrintTasks.Add(printTasksCounter, prTarget);
                                            printTasksCounter++;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            processDisplayCompare = new DpiProcessDisplayCompare();
                            return false;
                        }
                    }
                    else
                    {
                        processDisplayCompare = new DpiProcessDisplayCompare();
                        return false;
                    }
                }
                else
                {
                    // Port-to-port mode needs source data. If only the target has data, the else
                    // branch at the end shows the target alone; with neither, it returns false.
                    if (sourcePresent)
                    {
                        DataSet processDisplayDiffs = new DataSet();
                        // target.Real is passed even when targetPresent is false. Compare
                        // therefore decides what the target table holds, and the missing-data
                        // notice is added after the loop.
                        if (target != null)
                        {
                            processDisplayDiffs = processDisplaySource.Compare(target.Real);
                        }
                        else
                        {
                            processDisplayDiffs = processDisplaySource.Compare(null);
                        }
                        // A result with no tables at all is treated as a failed comparison, not as
                        // "no differences".
                        if (processDisplayDiffs.Tables.Count > 0)
                        {

                            foreach (DataTable diffTable in processDisplayDiffs.Tables)
                            {
                                CompareTableType diffType = ((ModuleDataTable)diffTable).TableType;

                                switch (diffType)
                                {
                                    case CompareTableType.Source:
                                        control.dpiSourceTargetControl1.SourceData = diffTable;
                                        if (diffTable.Rows.Count == 0)
                                        {
                                            control.dpiSourceTargetControl1.SourceText = string.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            PrintTask prSource = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                            prSource.Tag = SrcTargetTag.Source;
                                            control.PrintTasks.Add(printTasksCounter, prSource);
                                            printTasksCounter++;
                                        }
                                        else
                                        {
                                            PrintTask prSource = new PrintTaskDataGridView(control.dpiSourceTargetControl1.SourceGridView, Properties.Resources.SourceParentheses, true);
                                            prSource.Tag = SrcTargetTag.Source;
                                            control.PrintTasks.Add(printTasksCounter, prSource);
                                            printTasksCounter++;
                                        }
                                        break;
                                    case CompareTableType.Target:
                                        control.dpiSourceTargetControl1.TargetData = diffTable;
                                        if (diffTable.Rows.Count == 0)
                                        {
                                            // Here the pane stands for another port, so the Target
                                            // resource strings are used in place of the Default
                                            // ones.
                                            control.dpiSourceTargetControl1.TargetText = string.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                            PrintTask prTarget = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                            prTarget.Tag = SrcTargetTag.Target;
                                            control.PrintTasks.Add(printTasksCounter, prTarget);
                                            printTasksCounter++;
                                        }
                                        else
                                        {
                                            control.dpiSourceTargetControl1.TargetText = Properties.Resources.TargetProcessDisplay;
                                            PrintTask prTarget = new PrintTaskDataGridView(control.dpiSourceTargetControl1.TargetDataGridView, Properties.Resources.TargetParentheses, true);
                                            prTarget.Tag = SrcTargetTag.Target;
                                            control.PrintTasks.Add(printTasksCounter, prTarget);
                                            printTasksCounter++;
                                        }
                                        break;
                                }
                            }

                            // This runs after the loop, so the target pane is disabled even if the
                            // loop already bound a target table. Its print task takes the next
                            // key, after any target task the loop added.
                            if (!targetPresent)
                            {
                                control.dpiSourceTargetControl1.DisableTarget(string.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDataAvailable));
                                PrintTask prTargetError = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDataAvailable);
                                prTargetError.Tag = SrcTargetTag.Target;
                                control.PrintTasks.Add(printTasksCounter, prTargetError);
                                printTasksCounter++;
                            }
                        }
                        else
                        {
                            {
                                processDisplayCompare = new DpiProcessDisplayCompare();
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // With no source data but target data present, the source pane is
                        // disabled, and its notice takes the first print key.
                        if (targetPresent)
                        {
                            control.dpiSourceTargetControl1.DisableSource(string.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDataAvailable));
                            PrintTask prSourceError = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDataAvailable);
                            prSourceError.Tag = SrcTargetTag.Source;
                            control.PrintTasks.Add(printTasksCounter, prSourceError);
                            printTasksCounter++;

                            // The target's own display data becomes the compared side here, so its
                            // rows come back in the Source-typed table. Target-typed tables match
                            // no case below and are dropped.
                            DataSet processDisplayDiffs = processDisplayTarget.Compare(null);
                            if (processDisplayDiffs.Tables.Count > 0)
                            {

                                foreach (DataTable diffTable in processDisplayDiffs.Tables)
                                {
                                    CompareTableType diffType = ((ModuleDataTable)diffTable).TableType;

                                    switch (diffType)
                                    {
                                        //Default and Target return target's results.
                                        case CompareTableType.Source:
                                            // The Source-typed table is placed in the target pane
                                            // because, on this path, it holds the target port's
                                            // data.
                                            control.dpiSourceTargetControl1.TargetData = diffTable;
                                            // As on the other paths, an empty table gets a "no
                                            // differences" text task rather than a grid.
                                            if (diffTable.Rows.Count == 0)
                                            {
                                                control.dpiSourceTargetControl1.TargetText = string.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                                PrintTask prTargetError = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                                prTargetError.Tag = SrcTargetTag.Target;
                                                control.PrintTasks.Add(printTasksCounter, prTargetError);
                                                printTasksCounter++;
                                            }
                                            else
                                            {
                                                // Unlike the port-to-port path, no TargetText
                                                // heading is set when rows exist.
                                                PrintTask prTargetError = new PrintTaskDataGridView(control.dpiSourceTargetControl1.TargetDataGridView, Properties.Resources.TargetParentheses, true);
                                                prTargetError.Tag = SrcTargetTag.Target;
                                                control.PrintTasks.Add(printTasksCounter, prTargetError);
                                                printTasksCounter++;
                                            }
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                processDisplayCompare = new DpiProcessDisplayCompare();
                                return false;
                            }
                        }
                        else
                        {
                            // Neither side has process display data, so there is nothing to show.
                            processDisplayCompare = new DpiProcessDisplayCompare();
                            return false;
                        }
                    }
                }

                // Reached only when at least one pane was filled from a comparison. The populated
                // control goes back with true.
                processDisplayCompare = control;
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Member Variables/Constructor
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public DpiProcessDisplayCompare()
        {
            // This creates the embedded SourceTargetControl that the factory fills in. It must run
            // before any pane is set.
            this.InitializeComponent();
            // Each instance starts with an empty list, so the blank controls returned on failure
            // carry no print tasks.
            PrintTasks = new SortedList<UInt16, PrintTask>();
        }

        #endregion
        #region Functions/Methods
        #endregion
        #region Event Handlers
        #endregion
        #region Properties
        /// <summary>
        /// Gets the print tasks.
        /// </summary>
        public SortedList<UInt16, PrintTask> PrintTasks
        { get; private set; }
        #endregion
    }
}
