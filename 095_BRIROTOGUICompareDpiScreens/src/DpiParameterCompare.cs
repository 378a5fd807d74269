/*
 * A Windows Forms control that lays out a comparison of DPI parameter or diagnostic data from a
 * source port and a target port on two tab pages, one for each port's Real data and one for its
 * Virtual data. Two static factories build it: each finds the first matching data item on each
 * side, sets four availability flags, then runs Compare or CompareToDefaults and sends the
 * returned DataTables, by their TableType, into one SourceTargetControl per tab. As they go they
 * fill PrintTasks with one text or grid entry per side shown, keyed in insertion order. Pages left
 * without data are removed, and any failure returns a fresh empty control with false.
 * FilterReadOnly then passes the read-only setting to the compare controls on the remaining pages.
 */
using BRIROTO.StdDrive.DPI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Compare.DpiScreens
{
    /// <summary>
    /// Parameter Compare Control for DPI
    /// </summary>
    public class DpiParameterCompare : UserControl
                                     , ICompareControl
    {
        /// <summary>
        /// Designer component container; InitializeComponent does not assign it, and Dispose only
        /// disposes it when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds both tab pages. The factory methods may remove either page, which shifts the index
        /// of the page left behind, so code looks a page up with IndexOf each time instead of
        /// assuming it sits at index 0 or 1.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlParameters;
        /// <summary>
        /// First page: receives the control built from each port's Real data. TryCreateDiagnostics
        /// retitles it from resources, and it is removed when neither side has usable Real data.
        /// </summary>
        private System.Windows.Forms.TabPage tabPageParameters;
        /// <summary>
        /// Second page: receives the control built from each port's Virtual data, using the host
        /// configuration labels and print titles. It is removed when neither side has Virtual data
        /// or, in defaults mode, when the comparison returns no tables.
        /// </summary>
        private System.Windows.Forms.TabPage tabPageHostConfig;

        /// <summary>
        /// Builds the designer layout with both tab pages present, then creates the empty
        /// PrintTasks list. Both must exist before a factory fills the instance, because the
        /// factories remove pages from it and add print tasks to it right after construction.
        /// </summary>
        public DpiParameterCompare()
        {
            InitializeComponent();
            PrintTasks = new SortedList<ushort, PrintTask>();
        }

        /// <summary>
        /// Tries to create the Parameter control for DPI objects.
        /// </summary>
        /// <param name="source">The source object</param>
        /// <param name="target">The target object</param>
        /// <param name="compareToDefaults">Compare to defaults?</param>
        /// <param name="paramCompare">The returned paraameter compare object</param>
        /// <returns>True if the parameters exist</returns>
        public static bool TryCreateParameters(DpiPort source, DpiPort target, bool compareToDefaults, out DpiParameterCompare paramCompare)
        {
            // One data object for each side and each port member: sourceModuleData and
            // targetModuleData come from Real, the two HostConfig ones come from Virtual. Each
            // stays null unless the lookup below finds an IDpiParameterClass that has at least one
            // parameter.
            IComparableModuleData sourceModuleData = null,
                                  targetModuleData = null,
                                  sourceModuleHostConfigData = null,
                                  targetModuleHostConfigData = null;

            // Availability flags, one per data object above: the first two for the source and the
            // compare ones for the target. They start true, but every path through the lookup sets
            // each one again, so by the decision section a flag is true exactly when its data
            // object was found.
            bool moduleDataParams = true,
                 moduleDataHostConfigParams = true,
                 compareModuleDataParams = true,
                 compareModuleDataHostConfigParams = true;

            // The instance being filled. Every false return hands back a new, empty
            // DpiParameterCompare instead, so a partly built retVal never reaches the caller
            // through a false result.
            DpiParameterCompare retVal = new DpiParameterCompare();
            DataSet ds;
            // One SourceTargetControl per tab page, filled with DataTables in the decision section
            // and added to its page only when that page is kept; Dock Fill makes it cover the
            // whole page.
            SourceTargetControl moduleDataParamCtrl = new SourceTargetControl() { Dock = DockStyle.Fill };
            SourceTargetControl moduleDataHostCfgParamCtrl = new SourceTargetControl() { Dock = DockStyle.Fill };
            // Key for the next PrintTasks entry. SortedList.Add throws on a duplicate key, so the
            // key is incremented after every Add, and because the list sorts by key, print order
            // follows insertion order. For example a source grid, a target 'no data' text and a
            // host configuration source grid get keys 1, 2 and 3.
            ushort printTaskIndex = 1;

            //determines if various parameters exist on the sourc and target objects
            #region Determine parameters
            try
            {
                #region Source module should exist
                // With no source port both source flags become false; in compare mode the target
                // may still be shown on its own.
                if (!object.ReferenceEquals(source, null))
                {
                    // Real member: its first IDpiParameterClass item feeds the parameters page.
                    if (!object.ReferenceEquals(source.Real, null))
                    {
                        List<IComparableModuleData> cmdListSource = new List<IComparableModuleData>();
                        // The out argument supplies the list searched below; only its
                        // IDpiParameterClass items are used.
                        source.Real.Data_GetAllOfInterface<IComparableModuleData>(out cmdListSource);
                        // Only the first IDpiParameterClass item is used; any further ones are
                        // ignored.
                        if (cmdListSource.OfType<IDpiParameterClass>().Count() > 0)
                        {
                            var idpc = cmdListSource.OfType<IDpiParameterClass>().First();

                            // A parameter class with zero parameters counts as absent, so an empty
                            // class never produces a page.
                            if (idpc.Parameters.Count > 0)
                            {
                                // The item came from a list of IComparableModuleData and OfType
                                // skips nulls, so this cast yields a non-null object and the flag
                                // ends up true.
                                sourceModuleData = idpc as IComparableModuleData;
                                moduleDataParams = !object.ReferenceEquals(sourceModuleData, null);
                            }
                            else
                            {
                                moduleDataParams = false;
                            }
                        }
                        else
                        {
                            moduleDataParams = false;
                        }
                    }
                    else
                    {
                        moduleDataParams = false;
                    }

                    // Virtual member: the same lookup as for Real, but the result feeds the host
                    // configuration page.
                    if (!object.ReferenceEquals(source.Virtual, null))
                    {
                        List<IComparableModuleData> cmdListSource = new List<IComparableModuleData>();
                        source.Virtual.Data_GetAllOfInterface<IComparableModuleData>(out cmdListSource);
                        if (cmdListSource.OfType<IDpiParameterClass>().Count() > 0)
                        {
                            var idpc = cmdListSource.OfType<IDpiParameterClass>().First();

                            if (idpc.Parameters.Count > 0)
                            {
                                sourceModuleHostConfigData = idpc as IComparableModuleData;
                                moduleDataHostConfigParams = !object.ReferenceEquals(sourceModuleHostConfigData, null);
                            }
                            else
                            {
                                moduleDataHostConfigParams = false;
                            }
                        }
                        else
                        {
                            moduleDataHostConfigParams = false;
                        }
                    }
                    else
                    {
                        moduleDataHostConfigParams = false;
                    }
                }
                else
                {
                    // A null source has no data of either kind.
                    moduleDataParams = false;
                    moduleDataHostConfigParams = false;
                }
                #endregion

                #region Target Module Data

                // The target is read only when comparing against another port; in defaults mode it
                // is ignored even when given, and both target flags are forced false below.
                if (!object.ReferenceEquals(target, null) && !compareToDefaults)  //0 field in target data is default comparison
                {
                    // The target Real lookup mirrors the source one and fills targetModuleData.
                    if (!object.ReferenceEquals(target.Real, null))
                    {
                        List<IComparableModuleData> cmdListTarget = new List<IComparableModuleData>();
                        target.Real.Data_GetAllOfInterface<IComparableModuleData>(out cmdListTarget);
                        if (cmdListTarget.OfType<IDpiParameterClass>().Count() > 0)
                        {
                            var idpc = cmdListTarget.OfType<IDpiParameterClass>().First();

                            if (idpc.Parameters.Count > 0)
                            {
                                targetModuleData = idpc as IComparableModuleData;
                                compareModuleDataParams = !object.ReferenceEquals(targetModuleData, null);
                            }
                            else
                            {
                                compareModuleDataParams = false;
                            }
                        }
                        else
                        {
                            compareModuleDataParams = false;
                        }
                    }
                    else
                    {
                        compareModuleDataParams = false;
                    }

                    // The target Virtual lookup fills targetModuleHostConfigData for the host
                    // configuration page.
                    if (!object.ReferenceEquals(target.Virtual, null))
                    {
                        List<IComparableModuleData> cmdListTarget = new List<IComparableModuleData>();
                        target.Virtual.Data_GetAllOfInterface<IComparableModuleData>(out cmdListTarget);
                        if (cmdListTarget.OfType<IDpiParameterClass>().Count() > 0)
                        {
                            var idpc = cmdListTarget.OfType<IDpiParameterClass>().First();

                            if (idpc.Parameters.Count > 0)
                            {
                                targetModuleHostConfigData = idpc as IComparableModuleData;
                                compareModuleDataHostConfigParams = !object.ReferenceEquals(targetModuleHostConfigData, null);
                            }
                            else
                            {
                                compareModuleDataHostConfigParams = false;
                            }
                        }
                        else
                        {
                            compareModuleDataHostConfigParams = false;
                        }
                    }
                    else
                    {
                        compareModuleDataHostConfigParams = false;
                    }
                }
                else
                {
                    compareModuleDataParams = false;
                    compareModuleDataHostConfigParams = false;
                }
                #endregion
                #endregion

                #region Determine if parameters from source & target exist on both, or to compare to defaults
                // Defaults mode shows only the source side against its defaults; the other branch
                // compares source with target and can also show the target alone.
                if (compareToDefaults)
                {
                    #region Compare Source Module Only to Default
                    // No source data of either kind leaves nothing to show, so the call fails with
                    // an empty control.
                    if (!moduleDataParams && !moduleDataHostConfigParams)
                    {
                        paramCompare = new DpiParameterCompare();
                        return false;
                    }

                    if (moduleDataParams)
                    {
                        // CompareToDefaults returns a DataSet whose tables each carry a TableType;
                        // each table is cast to ModuleDataTable to read it, and the type picks the
                        // case below.
                        ds = sourceModuleData.CompareToDefaults();

                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    // In defaults mode only Parameter tables are shown; the other
                                    // listed types are read and dropped.
                                    case CompareTableType.Parameter:
                                        moduleDataParamCtrl.SourceData = dt;
                                        // No target table is set in this mode, so the control is
                                        // put into its source-only form before its text is set.
                                        moduleDataParamCtrl.SetSourceOnly();
                                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageParameters);
                                        PrintTask param;
                                        // A table with zero rows is treated as no differences: the
                                        // control gets a label and the printout gets a text line
                                        // instead of a grid. Otherwise the print task prints the
                                        // source grid itself.
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataParamCtrl.SourceGridView, Properties.Resources.SourceParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        // A second Parameter table in the same DataSet would
                                        // replace SourceData on the same control and add a further
                                        // print task under the next key.
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;

                                        // The control joins the page only once a Parameter table
                                        // arrives; if the DataSet has tables but none of type
                                        // Parameter, the page is kept but stays empty.
                                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataParamCtrl);
                                        break;
                                    case CompareTableType.HostConfigParameter:
                                        break;
                                    case CompareTableType.Function:
                                        break;
                                    case CompareTableType.ProgramParameter:
                                        break;
                                    case CompareTableType.ProgramMessageParameter:
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No source Real data: the parameters page is dropped, leaving at most the
                        // host configuration page.
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageParameters);
                    }

                    if (moduleDataHostConfigParams)
                    {
                        // Same handling for the Virtual data, placed on the host configuration
                        // page with the host configuration print titles.
                        ds = sourceModuleHostConfigData.CompareToDefaults();

                        if (ds.Tables.Count > 0)
                        {
                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataHostCfgParamCtrl.SourceData = dt;
                                        moduleDataHostCfgParamCtrl.SetSourceOnly();
                                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageHostConfig);
                                        PrintTask param;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataHostCfgParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceHostCfgParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.SourceGridView, Properties.Resources.SourceHostCfgParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;

                                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataHostCfgParamCtrl);
                                        break;
                                    case CompareTableType.HostConfigParameter:
                                        break;
                                    case CompareTableType.Function:
                                        break;
                                    case CompareTableType.ProgramParameter:
                                        break;
                                    case CompareTableType.ProgramMessageParameter:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Unlike the Real branch above, an empty DataSet here also removes the
                            // host configuration page.
                            retVal.tabControlParameters.TabPages.Remove(retVal.tabPageHostConfig);
                        }
                    }
                    else
                    {
                        // No source Virtual data: the host configuration page is dropped.
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageHostConfig);
                    }
                    #endregion
                }
                else
                {
                    #region Compare Source & Target
                    // All four flags false means neither port has parameter data of either kind,
                    // so the call fails.
                    if (!moduleDataParams && !moduleDataHostConfigParams && !compareModuleDataParams && !compareModuleDataHostConfigParams)
                    {
                        paramCompare = new DpiParameterCompare();
                        return false;
                    }
                    // Source Real data exists: compare it with the target. Three outcomes follow:
                    // both sides shown, the source shown with the target side disabled, or the
                    // whole call failing on an empty DataSet.
                    if (moduleDataParams)
                    {
                        // The target port's Real object is passed as is, even when the target
                        // lookup found no parameter class in it; with no target port, Compare gets
                        // null.
                        ds = 
                            !object.ReferenceEquals(target, null) ? 
                            sourceModuleData.Compare(target.Real) : 
                            sourceModuleData.Compare(null);

                        // Here the source side arrives as a Parameter table and the target side as
                        // a HostConfigParameter table, and both go into the same parameters
                        // control.
                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        // Source side of the parameters control; zero rows gives
                                        // the no-differences label and a text print line for that
                                        // side.
                                        moduleDataParamCtrl.SourceData = dt;
                                        PrintTask param;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataParamCtrl.SourceGridView, Properties.Resources.SourceParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                    // param is declared in the Parameter case; switch sections
                                    // share one scope, so this case assigns and uses the same
                                    // variable, and both branches of the if below assign it before
                                    // use.
                                    case CompareTableType.HostConfigParameter:
                                        // Target side of the same control, with its own zero-row
                                        // label and print entry.
                                        moduleDataParamCtrl.TargetData = dt;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataParamCtrl.TargetText = String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataParamCtrl.TargetDataGridView, Properties.Resources.TargetParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // An empty DataSet aborts the whole call with an empty control, even
                            // when host configuration data would have been available.
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        // Target had no parameter data or no target port was given: the target
                        // side is disabled with a 'no data available' label and a matching text
                        // print entry tagged Target is added.
                        if (!compareModuleDataParams)
                        {
                            moduleDataParamCtrl.DisableTarget(String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDataAvailable));
                            PrintTask param = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDataAvailable);
                            param.Tag = SrcTargetTag.Target;
                            retVal.PrintTasks.Add(printTaskIndex, param);
                            printTaskIndex++;
                        }
                        // The control is placed on the parameters page only after its sides are
                        // set.
                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageParameters);
                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataParamCtrl);
                    }
                    else if (compareModuleDataParams)
                    {
                        // The source label and print entry are added first, so in print order the
                        // source entry comes before the target grid.
                        moduleDataParamCtrl.DisableSource(String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDataAvailable));
                        PrintTask param = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDataAvailable);
                        param.Tag = SrcTargetTag.Source;
                        retVal.PrintTasks.Add(printTaskIndex, param);
                        printTaskIndex++;

                        // Comparing the target data with null returns its tables; only a Parameter
                        // table is used, and it goes to the target side.
                        ds = targetModuleData.Compare(null);
                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        // Here a Parameter table fills the target side, and a grid
                                        // print task is added without the zero-row check used in
                                        // the other branches.
                                        moduleDataParamCtrl.TargetData = dt;
                                        PrintTask paramHC = new PrintTaskDataGridView(moduleDataParamCtrl.TargetDataGridView, Properties.Resources.TargetParentheses, true);
                                        paramHC.Tag = SrcTargetTag.Target;
                                        retVal.PrintTasks.Add(printTaskIndex, paramHC);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // An empty result fails the whole call, as in the source branch.
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        int paramHCTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageParameters);
                        retVal.tabControlParameters.TabPages[paramHCTabIndex].Controls.Add(moduleDataParamCtrl);
                    }
                    else
                    {
                        // Neither side has Real parameter data: the parameters page is dropped.
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageParameters);
                    }

                    // The host configuration page follows the same three-way structure, using each
                    // port's Virtual data and the host configuration titles.
                    if (moduleDataHostConfigParams)
                    {
                        // Passes target.Virtual as is, or null when there is no target port.
                        ds = !object.ReferenceEquals(target, null) ? 
                            sourceModuleHostConfigData.Compare(target.Virtual) : 
                            sourceModuleHostConfigData.Compare(null);

                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataHostCfgParamCtrl.SourceData = dt;
                                        PrintTask param;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataHostCfgParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceHostCfgParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.SourceGridView, Properties.Resources.SourceHostCfgParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                    // Target side of the host configuration control, filled from
                                    // the HostConfigParameter table.
                                    case CompareTableType.HostConfigParameter:
                                        moduleDataHostCfgParamCtrl.TargetData = dt;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataHostCfgParamCtrl.TargetText = String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.TargetHostCfgParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.TargetDataGridView, Properties.Resources.TargetHostCfgParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // An empty DataSet fails the call, discarding everything already
                            // placed on retVal, including the parameters page contents.
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        // No target Virtual data: the target side of the host configuration
                        // control is disabled with a 'no data available' label and text print
                        // entry.
                        if (!compareModuleDataHostConfigParams)
                        {
                            moduleDataHostCfgParamCtrl.DisableTarget(String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDataAvailable));
                            PrintTask param = new PrintTaskText(Properties.Resources.TargetHostCfgParentheses + " - " + Properties.Resources.NoDataAvailable);
                            param.Tag = SrcTargetTag.Target;
                            retVal.PrintTasks.Add(printTaskIndex, param);
                            printTaskIndex++;
                        }

                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageHostConfig);
                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataHostCfgParamCtrl);
                    }
                    else if(compareModuleDataHostConfigParams)
                    {
                        moduleDataHostCfgParamCtrl.DisableSource(String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDataAvailable));
                        PrintTask param = new PrintTaskText(Properties.Resources.SourceHostCfgParentheses + " - " + Properties.Resources.NoDataAvailable);
                        param.Tag = SrcTargetTag.Source;
                        retVal.PrintTasks.Add(printTaskIndex, param);
                        printTaskIndex++;

                        // Target host configuration data compared with null; only a Parameter
                        // table is used, placed on the target side.
                        ds = targetModuleHostConfigData.Compare(null);
                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataHostCfgParamCtrl.TargetData = dt;
                                        PrintTask paramHC = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.TargetDataGridView, Properties.Resources.TargetHostCfgParentheses, true);
                                        paramHC.Tag = SrcTargetTag.Target;
                                        retVal.PrintTasks.Add(printTaskIndex, paramHC);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        int paramHCTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageHostConfig);
                        retVal.tabControlParameters.TabPages[paramHCTabIndex].Controls.Add(moduleDataHostCfgParamCtrl);
                    }
                    else
                    {
                        // No Virtual data on either side: the host configuration page is dropped.
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageHostConfig);
                    }
                    #endregion
                }
                #endregion

                // Success: hand back the filled instance with its remaining pages and print tasks.
                paramCompare = retVal;
                return true;

            }
            catch (Exception)
            {

                // throw; rethrows the caught exception with its original stack trace; on that path
                // the out parameter is never assigned and the caller receives the exception
                // instead of a result.
                throw;
            }
        }


        /// <summary>
        /// Tries to create the Diagnostic control for DPI objects.
        /// </summary>
        /// <remarks>
        /// Modified to support connecting diagnostic state (coming online or not comm'ing) and ignore the target.
        /// </remarks>
        /// <param name="source">The source object</param>
        /// <param name="target">The target object</param>
        /// <param name="compareToDefaults">Compare to defaults?</param>
        /// <param name="paramCompare">The returned paraameter compare object</param>
        /// <returns>True if the diagnostics exist</returns>
        public static bool TryCreateDiagnostics(DpiPort source, DpiPort target, bool compareToDefaults, out DpiParameterCompare paramCompare)
        {
            //restrict to only diagnostic parameters
            IComparableModuleData sourceModuleData = null,
                                  targetModuleData = null,
                                  sourceModuleHostConfigData = null,
                                  targetModuleHostConfigData = null;

            // Same four availability flags as in TryCreateParameters, here for IDpiDiagnosticClass
            // items and also requiring the port to be connected.
            bool moduleDataParams = true,
                 moduleDataHostConfigParams = true,
                 compareModuleDataParams = true,
                 compareModuleDataHostConfigParams = true;
            // Key for the next PrintTasks entry, incremented after every Add under the same rules
            // as in TryCreateParameters.
            ushort printTaskIndex = 1;

            // Connection state of each port. The source stays Unknown when it is null; the target
            // stays Unknown when it is null or in defaults mode. Unknown is neither Connected nor
            // NotConnected, so below it selects the 'no data available' labels and a compare
            // against null.
            DiagnosticState sourceState = DiagnosticState.Unknown;
            DiagnosticState targetState = DiagnosticState.Unknown;

            DpiParameterCompare retVal = new DpiParameterCompare();
            // Tab titles are replaced from resources before anything else; the page objects are
            // the same as for parameters, so page removal and FilterReadOnly work unchanged.
            retVal.tabPageParameters.Text = Properties.Resources.Diagnostics;
            retVal.tabPageHostConfig.Text = Properties.Resources.DiagnosticsHostCfgTitle;
            DataSet ds;
            SourceTargetControl moduleDataParamCtrl = new SourceTargetControl() { Dock = DockStyle.Fill };
            SourceTargetControl moduleDataHostCfgParamCtrl = new SourceTargetControl() { Dock = DockStyle.Fill };

            //determines if various diagnostics exist on the sourc and target objects
            #region Determine diagnostics
            try
            {
                #region Source module should exist
                if (!object.ReferenceEquals(source, null))
                {
                    // A port counts as Connected only when its connection is both connected and
                    // online; for example connected but not online gives NotConnected.
                    sourceState = source.Node.Connection.IsConnected && source.Node.Connection.IsOnline ? DiagnosticState.Connected : DiagnosticState.NotConnected;

                    if (!object.ReferenceEquals(source.Real, null))
                    {
                        List<IComparableModuleData> cmdListSource = new List<IComparableModuleData>();
                        source.Real.Data_GetAllOfInterface<IComparableModuleData>(out cmdListSource);
                        if (cmdListSource.OfType<IDpiDiagnosticClass>().Count() > 0)
                        {
                            var idpd = cmdListSource.OfType<IDpiDiagnosticClass>().First();

                            // Diagnostics are taken only from a connected source; a NotConnected
                            // source counts as having none, which later selects the Offline label.
                            if (idpd.Parameters.Count > 0 && sourceState == DiagnosticState.Connected)
                            {
                                sourceModuleData = idpd as IComparableModuleData;
                                moduleDataParams = !object.ReferenceEquals(sourceModuleData, null);
                            }
                            else
                            {
                                moduleDataParams = false;
                            }
                        }
                        else
                        {
                            moduleDataParams = false;
                        }
                    }
                    else
                    {
                        moduleDataParams = false;
                    }

                    // Virtual lookup for the diagnostics host configuration page, with the same
                    // connection requirement.
                    if (!object.ReferenceEquals(source.Virtual, null))
                    {
                        List<IComparableModuleData> cmdListSource = new List<IComparableModuleData>();
                        source.Virtual.Data_GetAllOfInterface<IComparableModuleData>(out cmdListSource);
                        if (cmdListSource.OfType<IDpiDiagnosticClass>().Count() > 0)
                        {
                            var idpd = cmdListSource.OfType<IDpiDiagnosticClass>().First();

                            if (idpd.Parameters.Count > 0 && sourceState == DiagnosticState.Connected)
                            {
                                sourceModuleHostConfigData = idpd as IComparableModuleData;
                                moduleDataHostConfigParams = !object.ReferenceEquals(sourceModuleHostConfigData, null);
                            }
                            else
                            {
                                moduleDataHostConfigParams = false;
                            }
                        }
                        else
                        {
                            moduleDataHostConfigParams = false;
                        }
                    }
                    else
                    {
                        moduleDataHostConfigParams = false;
                    }
                }
                else
                {
                    moduleDataParams = false;
                    moduleDataHostConfigParams = false;
                }
                #endregion

                #region Target Module Data

                // As with parameters, the target is read only outside defaults mode; its
                // connection state is computed first because both target lookups depend on it.
                if (!object.ReferenceEquals(target, null) && !compareToDefaults)  //0 field in target data is default comparison
                {
                    targetState = target.Node.Connection.IsConnected && target.Node.Connection.IsOnline ? DiagnosticState.Connected : DiagnosticState.NotConnected;
                    if (!object.ReferenceEquals(target.Real, null))
                    {
                        List<IComparableModuleData> cmdListTarget = new List<IComparableModuleData>();
                        target.Real.Data_GetAllOfInterface<IComparableModuleData>(out cmdListTarget);
                        if (cmdListTarget.OfType<IDpiDiagnosticClass>().Count() > 0)
                        {
                            var idpd = cmdListTarget.OfType<IDpiDiagnosticClass>().First();

                            // A NotConnected target is treated as having no diagnostics.
                            if (idpd.Parameters.Count > 0 && targetState == DiagnosticState.Connected)
                            {
                                targetModuleData = idpd as IComparableModuleData;
                                compareModuleDataParams = !object.ReferenceEquals(targetModuleData, null);
                            }
                            else 
                            {
                                compareModuleDataParams = false;
                            }
                        }
                        else
                        {
                            compareModuleDataParams = false;
                        }
                    }
                    else
                    {
                        compareModuleDataParams = false;
                    }

                    if (!object.ReferenceEquals(target.Virtual, null))
                    {
                        List<IComparableModuleData> cmdListTarget = new List<IComparableModuleData>();
                        target.Virtual.Data_GetAllOfInterface<IComparableModuleData>(out cmdListTarget);
                        if (cmdListTarget.OfType<IDpiDiagnosticClass>().Count() > 0)
                        {
                            var idpd = cmdListTarget.OfType<IDpiDiagnosticClass>().First();

                            if (idpd.Parameters.Count > 0 && targetState == DiagnosticState.Connected)
                            {
                                targetModuleHostConfigData = idpd as IComparableModuleData;
                                compareModuleDataHostConfigParams = !object.ReferenceEquals(targetModuleHostConfigData, null);
                            }
                            else
                            {
                                compareModuleDataHostConfigParams = false;
                            }
                        }
                        else
                        {
                            compareModuleDataHostConfigParams = false;
                        }
                    }
                    else
                    {
                        compareModuleDataHostConfigParams = false;
                    }
                }
                else
                {
                    compareModuleDataParams = false;
                    compareModuleDataHostConfigParams = false;
                }
                #endregion
                #endregion

                #region Determine if diagnostics from source & target exist on both, or to compare to defaults
                // Defaults mode matches TryCreateParameters, except that source data exists only
                // when the source was connected.
                if (compareToDefaults)
                {
                    #region Compare Source Module Only to Default
                    // No connected source diagnostics of either kind: the call fails with an empty
                    // control.
                    if (!moduleDataParams && !moduleDataHostConfigParams)
                    {
                        paramCompare = new DpiParameterCompare();
                        return false;
                    }

                    if (moduleDataParams)
                    {
                        // Source diagnostics against defaults; only a Parameter table is shown, on
                        // the source side, with the zero-row label rule.
                        ds = sourceModuleData.CompareToDefaults();

                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataParamCtrl.SourceData = dt;
                                        moduleDataParamCtrl.SetSourceOnly();
                                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageParameters);
                                        PrintTask param;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataParamCtrl.SourceGridView, Properties.Resources.SourceParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;

                                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataParamCtrl);
                                        break;
                                    case CompareTableType.HostConfigParameter:
                                        break;
                                    case CompareTableType.Function:
                                        break;
                                    case CompareTableType.ProgramParameter:
                                        break;
                                    case CompareTableType.ProgramMessageParameter:
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageParameters);
                    }

                    // Virtual diagnostics against defaults on the host configuration page; an
                    // empty DataSet removes the page.
                    if (moduleDataHostConfigParams)
                    {
                        ds = sourceModuleHostConfigData.CompareToDefaults();

                        if (ds.Tables.Count > 0)
                        {
                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataHostCfgParamCtrl.SourceData = dt;
                                        moduleDataHostCfgParamCtrl.SetSourceOnly();
                                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageHostConfig);
                                        PrintTask param;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataHostCfgParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceHostCfgParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.SourceGridView, Properties.Resources.SourceHostCfgParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;

                                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataHostCfgParamCtrl);
                                        break;
                                    case CompareTableType.HostConfigParameter:
                                        break;
                                    case CompareTableType.Function:
                                        break;
                                    case CompareTableType.ProgramParameter:
                                        break;
                                    case CompareTableType.ProgramMessageParameter:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            retVal.tabControlParameters.TabPages.Remove(retVal.tabPageHostConfig);
                        }
                    }
                    else
                    {
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageHostConfig);
                    }
                    #endregion
                }
                else
                {
                    #region Compare Source & Target
                    // Compare mode fails only when neither port contributed any diagnostics.
                    if (!moduleDataParams && !moduleDataHostConfigParams && !compareModuleDataParams && !compareModuleDataHostConfigParams)
                    {
                        paramCompare = new DpiParameterCompare();
                        return false;
                    }
                    if (moduleDataParams)
                    {
                        // Nested conditional: compare with target.Real only when the target is
                        // Connected and non-null; an Unknown or NotConnected target gives
                        // Compare(null). targetState is set only when the target exists, so
                        // Connected already implies a non-null target.
                        ds = 
                            targetState == DiagnosticState.Connected ? 
                            !object.ReferenceEquals(target, null) ? sourceModuleData.Compare(target.Real) :
                            sourceModuleData.Compare(null) : sourceModuleData.Compare(null);

                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataParamCtrl.SourceData = dt;
                                        PrintTask param;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataParamCtrl.SourceGridView, Properties.Resources.SourceParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                    case CompareTableType.HostConfigParameter:
                                        // Target side table goes to the target side of the
                                        // diagnostics control.
                                        moduleDataParamCtrl.TargetData = dt;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataParamCtrl.TargetText = String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataParamCtrl.TargetDataGridView, Properties.Resources.TargetParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // An empty result fails the whole call.
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        // The label separates an offline target (NotConnected gives Offline) from
                        // one with no diagnostics or no port at all (Unknown or Connected gives
                        // 'no data available').
                        if (!compareModuleDataParams)
                        {
                            moduleDataParamCtrl.DisableTarget(
                                targetState == DiagnosticState.NotConnected ?
                                    String.Format(Properties.Resources.TargetAppend, Properties.Resources.Offline) :
                                    String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDataAvailable));
                            PrintTask param = new PrintTaskText(Properties.Resources.TargetParentheses + " - " +
                                (targetState == DiagnosticState.NotConnected ?
                                    Properties.Resources.Offline : Properties.Resources.NoDataAvailable));
                            param.Tag = SrcTargetTag.Target;
                            retVal.PrintTasks.Add(printTaskIndex, param);
                            printTaskIndex++;
                        }
                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageParameters);
                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataParamCtrl);
                    }
                    else if (compareModuleDataParams)
                    {
                        // Source missing: the same rule picks Offline for a disconnected source
                        // and 'no data available' otherwise.
                        moduleDataParamCtrl.DisableSource(
                                sourceState == DiagnosticState.NotConnected ?
                                    String.Format(Properties.Resources.SourceAppend, Properties.Resources.Offline) :
                                    String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDataAvailable));
                        PrintTask param = new PrintTaskText(Properties.Resources.SourceParentheses + " - " +
                                (sourceState == DiagnosticState.NotConnected ?
                                    Properties.Resources.Offline : Properties.Resources.NoDataAvailable));
                        param.Tag = SrcTargetTag.Source;
                        retVal.PrintTasks.Add(printTaskIndex, param);
                        printTaskIndex++;

                        // Target compared with null; only Parameter tables are used, placed on the
                        // target side.
                        ds = targetModuleData.Compare(null);
                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataParamCtrl.TargetData = dt;
                                        // Unlike the matching branch in TryCreateParameters, this
                                        // one checks for zero rows and prints a text line instead
                                        // of an empty grid.
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataParamCtrl.TargetText = String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.TargetParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataParamCtrl.TargetDataGridView, Properties.Resources.TargetParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Target;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        // The control is placed on the retitled first page.
                        int paramHCTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageParameters);
                        retVal.tabControlParameters.TabPages[paramHCTabIndex].Controls.Add(moduleDataParamCtrl);
                    }
                    else
                    {
                        // No diagnostics from either side for Real data: the first page is
                        // dropped.
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageParameters);
                    }

                    // Host configuration diagnostics apply the same rules to each port's Virtual
                    // member.
                    if (moduleDataHostConfigParams)
                    {
                        // Same nested conditional as for the Real data, passing target.Virtual
                        // only for a connected target.
                        ds = targetState == DiagnosticState.Connected ? 
                            !object.ReferenceEquals(target, null) ? sourceModuleHostConfigData.Compare(target.Virtual) : 
                            sourceModuleHostConfigData.Compare(null) : sourceModuleHostConfigData.Compare(null);

                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataHostCfgParamCtrl.SourceData = dt;
                                        PrintTask param;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataHostCfgParamCtrl.SourceText = String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.SourceHostCfgParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.SourceGridView, Properties.Resources.SourceHostCfgParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                    case CompareTableType.HostConfigParameter:
                                        moduleDataHostCfgParamCtrl.TargetData = dt;
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataHostCfgParamCtrl.TargetText = String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.TargetHostCfgParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.TargetDataGridView, Properties.Resources.TargetHostCfgParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Source;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        // Target Virtual diagnostics missing: the label reads Offline or 'no data
                        // available' according to targetState.
                        if (!compareModuleDataHostConfigParams)
                        {
                            moduleDataHostCfgParamCtrl.DisableTarget(targetState == DiagnosticState.NotConnected ?
                                    String.Format(Properties.Resources.TargetAppend, Properties.Resources.Offline) :
                                    String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDataAvailable));
                            PrintTask param = new PrintTaskText(Properties.Resources.TargetHostCfgParentheses + " - " +
                                    (targetState == DiagnosticState.NotConnected ? Properties.Resources.Offline : Properties.Resources.NoDataAvailable));
                            param.Tag = SrcTargetTag.Target;
                            retVal.PrintTasks.Add(printTaskIndex, param);
                            printTaskIndex++;
                        }

                        int paramTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageHostConfig);
                        retVal.tabControlParameters.TabPages[paramTabIndex].Controls.Add(moduleDataHostCfgParamCtrl);
                    }
                    else if (compareModuleDataHostConfigParams)
                    {
                        // Only the target has Virtual diagnostics: the source label is chosen by
                        // sourceState.
                        moduleDataHostCfgParamCtrl.DisableSource(sourceState == DiagnosticState.NotConnected ?
                                    String.Format(Properties.Resources.SourceAppend, Properties.Resources.Offline) :
                                    String.Format(Properties.Resources.SourceAppend, Properties.Resources.NoDataAvailable));
                        PrintTask param = new PrintTaskText(Properties.Resources.SourceHostCfgParentheses + " - " +
                                (sourceState == DiagnosticState.NotConnected ? Properties.Resources.Offline : Properties.Resources.NoDataAvailable));
                        param.Tag = SrcTargetTag.Source;
                        retVal.PrintTasks.Add(printTaskIndex, param);
                        printTaskIndex++;

                        // Target host configuration diagnostics compared with null and shown on
                        // the target side.
                        ds = targetModuleHostConfigData.Compare(null);
                        if (ds.Tables.Count > 0)
                        {

                            foreach (DataTable dt in ds.Tables)
                            {
                                CompareTableType type = (dt as ModuleDataTable).TableType;
                                switch (type)
                                {
                                    case CompareTableType.Parameter:
                                        moduleDataHostCfgParamCtrl.TargetData = dt;
                                        // Zero rows gives a no-differences label and text print
                                        // line instead of a grid.
                                        if (dt.Rows.Count == 0)
                                        {
                                            moduleDataHostCfgParamCtrl.TargetText = String.Format(Properties.Resources.TargetAppend, Properties.Resources.NoDifferencesFound);
                                            param = new PrintTaskText(Properties.Resources.TargetHostCfgParentheses + " - " + Properties.Resources.NoDifferencesFound);
                                        }
                                        else
                                        {
                                            param = new PrintTaskDataGridView(moduleDataHostCfgParamCtrl.TargetDataGridView, Properties.Resources.TargetHostCfgParentheses, true);
                                        }
                                        param.Tag = SrcTargetTag.Target;
                                        retVal.PrintTasks.Add(printTaskIndex, param);
                                        printTaskIndex++;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            paramCompare = new DpiParameterCompare();
                            return false;
                        }

                        int paramHCTabIndex = retVal.tabControlParameters.TabPages.IndexOf(retVal.tabPageHostConfig);
                        retVal.tabControlParameters.TabPages[paramHCTabIndex].Controls.Add(moduleDataHostCfgParamCtrl);
                    }
                    else
                    {
                        // No Virtual diagnostics from either side: the host configuration page is
                        // dropped.
                        retVal.tabControlParameters.TabPages.Remove(retVal.tabPageHostConfig);
                    }
                    #endregion
                }
                #endregion

                // Success: hand back the filled instance.
                paramCompare = retVal;
                return true;

            }
            catch (Exception)
            {

                // Rethrows unchanged; the out parameter is not assigned on this path.
                throw;
            }
        }

        /// <summary>
        /// The print tasks associated with this control
        /// </summary>
        public SortedList<ushort, PrintTask> PrintTasks { get; private set; }

        //IompareControl specific
        /// <summary>
        /// Filters read-only in all controls
        /// </summary>
        /// <param name="showReadOnly">show read only</param>
        public void FilterReadOnly(bool showReadOnly)
        {
            // Walks only the pages still present, since removed pages are no longer in TabPages.
            foreach (TabPage tPage in tabControlParameters.TabPages)
            {
                foreach (Control con in tPage.Controls)
                {
                    // Only children implementing ICompareControl receive the setting; other
                    // controls are left as they are.
                    if (con is ICompareControl)
                    {
                        (con as ICompareControl).FilterReadOnly(showReadOnly);
                    }
                }
            }
        }

        //no op
        public void UpdateFormatting()
        {
            
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true; base.Dispose then handles the
            // control itself and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the tab control gets the parameters page first and the host
        /// configuration page second, so they start at indices 0 and 1. ApplyResources sets each
        /// control's localized properties from this class's resources under the given names. Layout
        /// is suspended while properties are set and resumed with false, so no layout pass is
        /// forced at that moment.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiParameterCompare));
            this.tabControlParameters = new System.Windows.Forms.TabControl();
            this.tabPageParameters = new System.Windows.Forms.TabPage();
            this.tabPageHostConfig = new System.Windows.Forms.TabPage();
            this.tabControlParameters.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlParameters
            // 
            this.tabControlParameters.Controls.Add(this.tabPageParameters);
            this.tabControlParameters.Controls.Add(this.tabPageHostConfig);
            resources.ApplyResources(this.tabControlParameters, "tabControlParameters");
            this.tabControlParameters.Name = "tabControlParameters";
            this.tabControlParameters.SelectedIndex = 0;
            // 
            // tabPageParameters
            // 
            this.tabPageParameters.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tabPageParameters, "tabPageParameters");
            this.tabPageParameters.Name = "tabPageParameters";
            // 
            // tabPageHostConfig
            // 
            this.tabPageHostConfig.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tabPageHostConfig, "tabPageHostConfig");
            this.tabPageHostConfig.Name = "tabPageHostConfig";
            // 
            // DpiParameterCompare
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tabControlParameters);
            this.Name = "DpiParameterCompare";
            resources.ApplyResources(this, "$this");
            this.tabControlParameters.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
