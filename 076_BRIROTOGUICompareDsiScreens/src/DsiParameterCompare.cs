/*
 * Builds a user control that lays out DSI parameter or diagnostic differences in a
 * SourceTargetControl, with source on the left and target on the right. It compares either a
 * source module against a target module or a source module against its defaults. The two static
 * factory methods fill the control. Each takes the first matching comparable data object from each
 * module and runs the comparison. It routes each returned table by its CompareTableType into the
 * left or right grid and records one print task per pane in PrintTasks. Print task keys start at 1
 * and rise in the order the panes are filled, so the sorted list keeps that order when printed,
 * and when there is nothing to show the factories return false with a fresh, empty control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    public partial class DsiParameterCompare : UserControl, ICompareControl
    {
        /// <summary>
        /// Builds the child SourceTargetControl from the designer code and starts with an empty
        /// print task list that the factory methods fill afterwards.
        /// </summary>
        public DsiParameterCompare()
        {
            InitializeComponent();

            PrintTasks = new SortedList<ushort, PrintTask>();
        }

        /// <summary>
        /// Fills a new control with DSI parameter differences and reports whether there is anything
        /// to show. With compareToDefaults, the source is compared against its defaults and only
        /// the source pane is used. Otherwise the source is compared with the target, or the target
        /// is shown alone when the source has no parameters. Returns false, with a new empty
        /// control in paramCompare, when the side to compare has no parameter data or when, outside
        /// defaults mode, the comparison yields no tables.
        /// </summary>
        public static bool TryCreateParameters(Module sourceModule, Module targetModule, bool compareToDefaults, out DsiParameterCompare paramCompare)
        {
            IComparableModuleData sourceDsiParams = null;
            IComparableModuleData targetDsiParams = null;
            // Both flags start true, and every branch that finds no usable data clears them, so a
            // flag ends true only when a non-empty IDsiParameters object was found for that side.
            bool sourcePopulated = true;
            bool targetPopulated = true;
            // Built up front and handed out only on success; every failure path returns a
            // separately created empty control instead, so paramCompare is never left null.
            DsiParameterCompare paraCompare = new DsiParameterCompare();

            try
            {
                if (!ReferenceEquals(sourceModule, null))
                {
                    var sourceData = new List<IComparableModuleData>();
                    // Collects all IComparableModuleData held by the module; the checks below take
                    // the first one that is also IDsiParameters and ignore any further ones.
                    sourceModule.Data_GetAllOfInterface<IComparableModuleData>(out sourceData);
                    if (sourceData.OfType<IDsiParameters>().Count() > 0)
                    {
                        var tempParams = sourceData.OfType<IDsiParameters>().First();
                        // An IDsiParameters object whose Parameters collection has 0 entries
                        // counts as no data, exactly like a module without one.
                        if (tempParams.Parameters.Count > 0)
                        {
                            sourceDsiParams = tempParams;
                            sourcePopulated = !ReferenceEquals(sourceDsiParams, null);
                        }
                        else
                        {
                            sourcePopulated = false;
                        }
                    }
                    else
                    {
                        sourcePopulated = false;
                    }
                }
                else
                {
                    sourcePopulated = false;
                }

                // The target is read the same way as the source, so that either side can later be
                // shown on its own.
                if (!ReferenceEquals(targetModule, null))
                {
                    var targetData = new List<IComparableModuleData>();
                    targetModule.Data_GetAllOfInterface<IComparableModuleData>(out targetData);
                    if (targetData.OfType<IDsiParameters>().Count() > 0)
                    {
                        var tempParams = targetData.OfType<IDsiParameters>().First();
                        if (tempParams.Parameters.Count > 0)
                        {
                            targetDsiParams = tempParams;
                            targetPopulated = !ReferenceEquals(targetDsiParams, null);
                        }
                        else
                        {
                            targetPopulated = false;
                        }
                    }
                    else
                    {
                        targetPopulated = false;
                    }
                }
                else
                {
                    targetPopulated = false;
                }

                // PrintTasks keys start at 1 and are incremented after every Add; SortedList.Add
                // throws on a duplicate key, so each Add must be followed by the increment.
                ushort taskCount = 1;
                // Defaults mode never uses the target, even when one was found, and shows the
                // source pane alone.
                if (compareToDefaults)
                {
                    if (sourcePopulated)
                    {
                        // Only the Source table of the result is shown, and Target, SourceFull and
                        // TargetFull tables are passed over. A result with no tables still leads
                        // to true with no print tasks.
                        DataSet diffSet = sourceDsiParams.CompareToDefaults();

                        foreach (DataTable table in diffSet.Tables)
                        {
                            // Every table in the set must be a ModuleDataTable; any other
                            // DataTable makes this cast throw InvalidCastException.
                            CompareTableType tableType = ((ModuleDataTable)table).TableType;
                            switch (tableType)
                            {
                                case CompareTableType.Source:

                                    // The table is bound before the print task is built, so the
                                    // grid wrapped by the task already holds the rows.
                                    paraCompare.sourceTargetControl1.SourceData = table;
                                    paraCompare.sourceTargetControl1.SetSourceOnly();

                                    // An empty table means the source matches its defaults: the
                                    // pane shows the no-differences text and a text-only task
                                    // replaces the grid task, e.g. key 1 gets SourceParentheses +
                                    // " - " + NoDifferencesFound.
                                    if (table.Rows.Count == 0)
                                    {
                                        paraCompare.sourceTargetControl1.SourceText = string.Format(Properties.Resources.SourceAppend, DsiScreens.Properties.Resources.NoDifferencesFound);

                                        var emptyData = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);

                                        emptyData.Tag = SrcTargetTag.Source;
                                        paraCompare.PrintTasks.Add(taskCount, emptyData);
                                        taskCount++;
                                    }
                                    else
                                    {
                                        var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.SourceGridView, Properties.Resources.SourceParentheses, true);

                                        data.Tag = SrcTargetTag.Source;
                                        paraCompare.PrintTasks.Add(taskCount, data);
                                        taskCount++;
                                    }
                                    break;
                                case CompareTableType.Target:

                                    break;
                                case CompareTableType.SourceFull:

                                    break;
                                case CompareTableType.TargetFull:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Without usable source parameters there is nothing to compare against
                        // defaults.
                        paramCompare = new DsiParameterCompare();
                        return false;
                    }
                }
                else
                {
                    // Side-by-side mode: if the source has parameters, it drives the comparison
                    // and the target fills the right pane; if only the target has them, the target
                    // is shown alone.
                    if (sourcePopulated)
                    {
                        DataSet diffSet;
                        // The target module itself is passed, not its parameter object, so Compare
                        // receives the module even when the target held no parameters, and null
                        // when there is no target module.
                        if (!ReferenceEquals(targetModule, null))
                            diffSet = sourceDsiParams.Compare(targetModule);
                        else
                            diffSet = sourceDsiParams.Compare(null);
                        // A result with zero tables counts as a failed comparison and yields
                        // false.
                        if (diffSet.Tables.Count > 0)
                        {
                            foreach (DataTable table in diffSet.Tables)
                            {
                                // Source tables go to the left pane and Target tables to the
                                // right, and other table types are ignored; print tasks are added
                                // in the order the tables appear in the set.
                                CompareTableType tableType = ((ModuleDataTable)table).TableType;
                                switch (tableType)
                                {
                                    case CompareTableType.Source:

                                        paraCompare.sourceTargetControl1.SourceData = table;
                                        if (table.Rows.Count == 0)
                                        {
                                            paraCompare.sourceTargetControl1.SourceText = string.Format(Properties.Resources.SourceAppend, DsiScreens.Properties.Resources.NoDifferencesFound);

                                            var emptyData = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);

                                            emptyData.Tag = SrcTargetTag.Source;
                                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                                            taskCount++;
                                        }
                                        else
                                        {
                                            var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.SourceGridView, Properties.Resources.SourceParentheses, true);

                                            data.Tag = SrcTargetTag.Source;
                                            paraCompare.PrintTasks.Add(taskCount, data);
                                            taskCount++;
                                        }
                                        break;
                                    case CompareTableType.Target:

                                        paraCompare.sourceTargetControl1.TargetData = table;
                                        // An empty target table shows the no-differences text on
                                        // the right pane and records a text task tagged Target
                                        // instead of a grid task.
                                        if (table.Rows.Count == 0)
                                        {
                                            paraCompare.sourceTargetControl1.TargetText = string.Format(Properties.Resources.TargetAppend, DsiScreens.Properties.Resources.NoDifferencesFound);

                                            var emptyData = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);

                                            emptyData.Tag = SrcTargetTag.Target;
                                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                                            taskCount++;
                                        }
                                        else
                                        {
                                            var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.TargetDataGridView, Properties.Resources.TargetParentheses, true);

                                            data.Tag = SrcTargetTag.Target;
                                            paraCompare.PrintTasks.Add(taskCount, data);
                                            taskCount++;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DsiParameterCompare();
                            return false;
                        }

                        // When the target lacked parameters, the right pane is disabled with the
                        // no-data text and a matching text task is appended after the table tasks,
                        // e.g. one Source table with rows and no target gives key 1 = source grid,
                        // key 2 = target no-data text.
                        if (!targetPopulated)
                        {
                            paraCompare.sourceTargetControl1.DisableTarget(string.Format(Properties.Resources.TargetAppend, DsiScreens.Properties.Resources.NoDataAvailable));

                            var emptyData = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDataAvailable);

                            emptyData.Tag = SrcTargetTag.Target;
                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                            taskCount++;
                        }
                    }
                    else if (targetPopulated)
                    {
                        paraCompare.sourceTargetControl1.DisableSource(string.Format(Properties.Resources.SourceAppend, DsiScreens.Properties.Resources.NoDataAvailable));

                        var emptyData = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDataAvailable);

                        emptyData.Tag = SrcTargetTag.Source;
                        paraCompare.PrintTasks.Add(taskCount, emptyData);
                        taskCount++;

                        // The target is compared with null, and the Source table of that result
                        // describes the target itself, so it is placed in the right pane; other
                        // table types are ignored.
                        DataSet diffSet = targetDsiParams.Compare(null);

                        if (diffSet.Tables.Count > 0)
                        {
                            foreach (DataTable table in diffSet.Tables)
                            {
                                CompareTableType tableType = ((ModuleDataTable)table).TableType;
                                switch (tableType)
                                {
                                    case CompareTableType.Source:

                                        // There is no empty-table check in this branch, so the
                                        // grid task is added even when the table has no rows.
                                        paraCompare.sourceTargetControl1.TargetData = table;

                                        var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.TargetDataGridView, Properties.Resources.TargetParentheses, true);

                                        data.Tag = SrcTargetTag.Target;
                                        paraCompare.PrintTasks.Add(taskCount, data);
                                        taskCount++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DsiParameterCompare();
                            return false;
                        }
                    }
                    else
                    {
                        // Neither side has parameters, so nothing is shown.
                        paramCompare = new DsiParameterCompare();
                        return false;
                    }
                }

                paramCompare = paraCompare;
                return true;
            }
            catch (Exception)
            {
                // Exceptions from the module queries, the casts or the comparisons reach the
                // caller unchanged.
                throw;
            }
        }
        
        /// <summary>
        /// The diagnostics counterpart of TryCreateParameters, working on IDsiDiagnostics with the
        /// same pane and print task layout. A side counts as populated only when its module's
        /// connection is both connected and online. The target is not read at all in defaults mode.
        /// When a side is offline, its disabled pane and print task say Offline instead of no data
        /// available.
        /// </summary>
        public static bool TryCreateDiagnostics(Module sourceModule, Module targetModule, bool compareToDefaults, out DsiParameterCompare paramCompare)
        {
            IComparableModuleData sourceDsiParams = null;
            IComparableModuleData targetDsiParams = null;
            bool sourcePopulated = true;
            bool targetPopulated = true;
            ushort taskCount = 1;
            // NotValid remains only for a null module, or for the target in defaults mode; Offline
            // or Ok is set as soon as a module is present.
            DiagnosticState sourceState = DiagnosticState.NotValid;
            DiagnosticState targetState = DiagnosticState.NotValid;
            DsiParameterCompare paraCompare = new DsiParameterCompare();

            try
            {
                if (!ReferenceEquals(sourceModule, null))
                {
                    // Ok needs both IsConnected and IsOnline, e.g. a connection that is connected
                    // but not online gives Offline.
                    sourceState = sourceModule.Node.Connection.IsConnected
                        && sourceModule.Node.Connection.IsOnline
                        ? DiagnosticState.Ok
                        : DiagnosticState.Offline;

                    var sourceData = new List<IComparableModuleData>();
                    sourceModule.Data_GetAllOfInterface<IComparableModuleData>(out sourceData);
                    if (sourceData.OfType<IDsiDiagnostics>().Count() > 0)
                    {
                        var tempParams = sourceData.OfType<IDsiDiagnostics>().First();
                        // Diagnostics from an offline module are treated as absent, even when its
                        // Parameters collection holds entries.
                        if (tempParams.Parameters.Count > 0 && sourceState == DiagnosticState.Ok)
                        {
                            sourceDsiParams = tempParams;
                            sourcePopulated = !ReferenceEquals(sourceDsiParams, null);
                        }
                        else
                        {
                            sourcePopulated = false;
                        }
                    }
                    else
                    {
                        sourcePopulated = false;
                    }
                }
                else
                {
                    sourcePopulated = false;
                }

                // In defaults mode the target is never inspected, so targetState stays NotValid
                // and targetPopulated ends false.
                if (!ReferenceEquals(targetModule, null)
                    && !compareToDefaults)
                {
                    targetState = targetModule.Node.Connection.IsConnected
                        && targetModule.Node.Connection.IsOnline
                        ? DiagnosticState.Ok
                        : DiagnosticState.Offline;

                    var targetData = new List<IComparableModuleData>();
                    targetModule.Data_GetAllOfInterface<IComparableModuleData>(out targetData);
                    if (targetData.OfType<IDsiDiagnostics>().Count() > 0)
                    {
                        var tempParams = targetData.OfType<IDsiDiagnostics>().First();
                        if (tempParams.Parameters.Count > 0 && targetState == DiagnosticState.Ok)
                        {
                            targetDsiParams = tempParams;
                            targetPopulated = !ReferenceEquals(targetDsiParams, null);
                        }
                        else
                        {
                            targetPopulated = false;
                        }
                    }
                    else
                    {
                        targetPopulated = false;
                    }
                }
                else
                {
                    targetPopulated = false;
                }

                if (compareToDefaults)
                {
                    if (sourcePopulated)
                    {
                        // Unlike the parameter version, a defaults comparison that returns no
                        // tables leads to false here.
                        DataSet diffSet = sourceDsiParams.CompareToDefaults();

                        if (diffSet.Tables.Count > 0)
                        {
                            foreach (DataTable table in diffSet.Tables)
                            {
                                CompareTableType tableType = ((ModuleDataTable)table).TableType;
                                switch (tableType)
                                {
                                    case CompareTableType.Source:

                                        paraCompare.sourceTargetControl1.SourceData = table;
                                        paraCompare.sourceTargetControl1.SetSourceOnly();

                                        if (table.Rows.Count == 0)
                                        {
                                            paraCompare.sourceTargetControl1.SourceText = string.Format(Properties.Resources.SourceAppend, DsiScreens.Properties.Resources.NoDifferencesFound);

                                            var emptyData = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);

                                            emptyData.Tag = SrcTargetTag.Source;
                                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                                            taskCount++;
                                        }
                                        else
                                        {
                                            var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.SourceGridView, Properties.Resources.SourceParentheses, true);

                                            data.Tag = SrcTargetTag.Source;
                                            paraCompare.PrintTasks.Add(taskCount, data);
                                            taskCount++;
                                        }
                                        break;
                                    case CompareTableType.Target:

                                        break;
                                    case CompareTableType.SourceFull:

                                        break;
                                    case CompareTableType.TargetFull:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DsiParameterCompare();
                            return false;
                        }
                    }
                    else
                    {
                        paramCompare = new DsiParameterCompare();
                        return false;
                    }
                }
                else
                {
                    if (sourcePopulated)
                    {
                        // The source is compared against the target module only while the target
                        // is Ok. An offline or missing target gives Compare(null), e.g. a target
                        // that is connected but not online is Offline, so the source is compared
                        // with null and the right pane is then disabled with the Offline text.
                        DataSet diffSet = targetState == DiagnosticState.Ok
                            ? !ReferenceEquals(targetModule, null)
                                ? sourceDsiParams.Compare(targetModule)
                                : sourceDsiParams.Compare(null)
                            : sourceDsiParams.Compare(null);

                        if (diffSet.Tables.Count > 0)
                        {
                            foreach (DataTable table in diffSet.Tables)
                            {
                                CompareTableType tableType = ((ModuleDataTable)table).TableType;
                                switch (tableType)
                                {
                                    case CompareTableType.Source:

                                        paraCompare.sourceTargetControl1.SourceData = table;
                                        if (table.Rows.Count == 0)
                                        {
                                            paraCompare.sourceTargetControl1.SourceText = string.Format(Properties.Resources.SourceAppend, DsiScreens.Properties.Resources.NoDifferencesFound);

                                            var emptyData = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);

                                            emptyData.Tag = SrcTargetTag.Source;
                                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                                            taskCount++;
                                        }
                                        else
                                        {
                                            var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.SourceGridView, Properties.Resources.SourceParentheses, true);

                                            data.Tag = SrcTargetTag.Source;
                                            paraCompare.PrintTasks.Add(taskCount, data);
                                            taskCount++;
                                        }
                                        break;
                                    case CompareTableType.Target:

                                        paraCompare.sourceTargetControl1.TargetData = table;
                                        if (table.Rows.Count == 0)
                                        {
                                            paraCompare.sourceTargetControl1.TargetText = string.Format(Properties.Resources.TargetAppend, DsiScreens.Properties.Resources.NoDifferencesFound);

                                            var emptyData = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);

                                            emptyData.Tag = SrcTargetTag.Target;
                                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                                            taskCount++;
                                        }
                                        else
                                        {
                                            var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.TargetDataGridView, Properties.Resources.TargetParentheses, true);

                                            data.Tag = SrcTargetTag.Target;
                                            paraCompare.PrintTasks.Add(taskCount, data);
                                            taskCount++;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DsiParameterCompare();
                            return false;
                        }

                        // The disabled target text separates an offline target (Offline) from a
                        // null module or missing diagnostics (NoDataAvailable), and the print task
                        // uses the same choice; a target that is Ok but has no diagnostics also
                        // gets NoDataAvailable.
                        if (!targetPopulated)
                        {
                            paraCompare.sourceTargetControl1.DisableTarget(targetState == DiagnosticState.Offline ? string.Format(Properties.Resources.TargetAppend, DsiScreens.Properties.Resources.Offline) : string.Format(Properties.Resources.TargetAppend, DsiScreens.Properties.Resources.NoDataAvailable));

                            var emptyData = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + (targetState == DiagnosticState.Offline ? Properties.Resources.Offline : Properties.Resources.NoDataAvailable));

                            emptyData.Tag = SrcTargetTag.Target;
                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                            taskCount++;
                        }
                    }
                    else if (targetPopulated)
                    {
                        paraCompare.sourceTargetControl1.DisableSource(sourceState == DiagnosticState.Offline ? string.Format(Properties.Resources.SourceAppend, DsiScreens.Properties.Resources.Offline) : string.Format(Properties.Resources.SourceAppend, DsiScreens.Properties.Resources.NoDataAvailable));

                        var emptyData = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + (sourceState == DiagnosticState.Offline ? Properties.Resources.Offline : Properties.Resources.NoDataAvailable));

                        emptyData.Tag = SrcTargetTag.Source;
                        paraCompare.PrintTasks.Add(taskCount, emptyData);
                        taskCount++;

                        // The target is compared with null and its Source table is shown in the
                        // right pane; unlike the parameter version, an empty table here yields a
                        // no-differences text task rather than a grid task.
                        DataSet diffSet = targetDsiParams.Compare(null);

                        if (diffSet.Tables.Count > 0)
                        {
                            foreach (DataTable table in diffSet.Tables)
                            {
                                CompareTableType tableType = ((ModuleDataTable)table).TableType;
                                switch (tableType)
                                {
                                    case CompareTableType.Source:

                                        paraCompare.sourceTargetControl1.TargetData = table;
                                        if (table.Rows.Count == 0)
                                        {
                                            paraCompare.sourceTargetControl1.TargetText = string.Format(Properties.Resources.TargetAppend, DsiScreens.Properties.Resources.NoDifferencesFound);

                                            // Reuses the emptyData variable from the source text
                                            // task above; that earlier task is already stored in
                                            // PrintTasks, so reassigning the variable does not
                                            // affect it.
                                            emptyData = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);

                                            emptyData.Tag = SrcTargetTag.Target;
                                            paraCompare.PrintTasks.Add(taskCount, emptyData);
                                            taskCount++;
                                        }
                                        else
                                        {
                                            var data = new PrintTaskDataGridView(paraCompare.sourceTargetControl1.TargetDataGridView, Properties.Resources.TargetParentheses, true);

                                            data.Tag = SrcTargetTag.Target;
                                            paraCompare.PrintTasks.Add(taskCount, data);
                                            taskCount++;
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DsiParameterCompare();
                            return false;
                        }
                    }
                    else
                    {
                        paramCompare = new DsiParameterCompare();
                        return false;
                    }
                }

                paramCompare = paraCompare;
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Print tasks keyed by print order starting at 1. The list is created in the constructor
        /// and filled by the factory methods; the private setter keeps the list itself from being
        /// replaced from outside.
        /// </summary>
        public SortedList<ushort, PrintTask> PrintTasks
        {
            get;
            private set;
        }

        #region Methods

        /// <summary>
        /// Forwards the read-only filter to the child control through its ICompareControl
        /// implementation, and does nothing if the child control is absent.
        /// </summary>
        public void FilterReadOnly(bool showReadOnly)
        {
            if (!ReferenceEquals(sourceTargetControl1, null))
            {
                ((ICompareControl)sourceTargetControl1).FilterReadOnly(showReadOnly);
            }
        }

        /// <summary>
        /// Has no effect on this control or its child.
        /// </summary>
        public void UpdateFormatting()
        {
        }
        #endregion
    }
}
