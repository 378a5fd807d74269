/*
 * Builds and drives the WPF editor grid for four safety lanes (SMF, LLA, LLB, SOF). Function
 * targets sit one per grid row, input terminals are in the left column, output terminals in the
 * right, and connection lines go on a separate canvas. Setting a per-lane target count adds or
 * removes grid rows, the StackPanel cells in every lane column and the FunctionContainers, so the
 * constructor sets these counts before it creates the view model and the terminal panels. One
 * highlighted target is shared state: clicks, drag-enter and block insertion move it and raise
 * bubbling routed events. Adding a block checks for free consecutive targets, creates the block's
 * view model and control, places and wires its binding blocks in other lanes, then moves the
 * highlight on. After layout changes, the anchor and branch points of blocks, terminals and lines
 * are refreshed, and the rectangle methods report screen regions of target rows.
 */
using TORLELIX.CommonDialog;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.View.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using TORLELIX.SLE.ViewModel;
using TORLELIX.ServicesProvider;
using TORLELIX.Utility;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// View definition for Safety Logic Editor
    /// </summary>
    public partial class SafetyEditorCtrl : UserControl,ISafetyEditorView
    {
        #region Property
        // DependencyProperty need be public
        public static readonly DependencyProperty SMFConfigModeProperty = DependencyProperty.Register(
            "SMFConfigMode",
            typeof(SMFConfigurationMode),
            typeof(SafetyEditorCtrl),
            new FrameworkPropertyMetadata(SMFConfigurationMode.Default, FrameworkPropertyMetadataOptions.AffectsRender, SMFConfigModePropertyChanged));

        /// <summary>
        /// Declare function group selection changed event
        /// </summary>
        public static readonly RoutedEvent FunctionGroupSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "FunctionGroupSelectionChanged",
            RoutingStrategy.Bubble,
            typeof(EventHandler<FunctionGroupSelectionChangedEventArgs>),
            typeof(SafetyEditorCtrl));

        /// <summary>
        /// Declare target selection changed event
        /// </summary>
        public static readonly RoutedEvent HighlightTargetChangedEvent = EventManager.RegisterRoutedEvent(
            "HighlightTargetChanged",
            RoutingStrategy.Bubble,
            typeof(EventHandler<HighlightTargetChangedEventArgs>),
            typeof(SafetyEditorCtrl));

        /// <summary>
        /// Used by LoadBitmap to release the GDI bitmap handle that
        /// System.Drawing.Bitmap.GetHbitmap creates, since that handle is not freed by the garbage
        /// collector.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// FunctionContainers per lane, in row order, with InstanceIndex equal to the grid row they
        /// were created in. LLA, LLB and SOF get DefaultTargetCount entries each, while SMF gets
        /// SMFTargetCount entries, so these lists can be shorter than the cell lists.
        /// </summary>
        private List<FunctionContainer> smfTargets_ = new List<FunctionContainer>();
        private List<FunctionContainer> llaTargets_ = new List<FunctionContainer>();
        private List<FunctionContainer> llbTargets_ = new List<FunctionContainer>();
        private List<FunctionContainer> sofTargets_ = new List<FunctionContainer>();
        /// <summary>
        /// One StackPanel per grid row in each lane column, created together by ChangeRowsCount, so
        /// all four lists stay the same length as the grid's row definitions; IsBlankRow and
        /// ChangeRowsCount index them in step.
        /// </summary>
        private List<StackPanel> smfCells_ = new List<StackPanel>();
        private List<StackPanel> llaCells_ = new List<StackPanel>();
        private List<StackPanel> llbCells_ = new List<StackPanel>();
        private List<StackPanel> sofCells_ = new List<StackPanel>();
        /// <summary>
        /// Every terminal control created by AddInputTerminal and AddOutputTerminal; RedrawLines
        /// walks these lists to refresh anchor points.
        /// </summary>
        private List<InputTerminalCtrl> terminalInputs_ = new List<InputTerminalCtrl>();
        private List<OutputTerminalCtrl> terminalOutputs_ = new List<OutputTerminalCtrl>();
        private List<FunctionBlockCtrl> functionBlocks_ = new List<FunctionBlockCtrl>();
        /// <summary>
        /// Terminal panels indexed by function block instance: input panels cover SMFTargetCount
        /// rows in column 0 and output panels cover SOFTargetCount rows in column 9, both built
        /// once in the constructor.
        /// </summary>
        private List<StackPanel> inputTerminalStackPanels_;
        private List<StackPanel> outputTerminalStackPanels_;
        /// <summary>
        /// Backing field of HighlightedTarget; write it only through the property so the old target
        /// is un-highlighted and the change event is raised.
        /// </summary>
        private FunctionContainer highlightedTarget_;
        private SafetyEditorVM vm_;

        /// <summary>
        /// Counts are bytes, so a lane holds at most 255 targets; each setter compares old and new
        /// and calls FunctionTargetCountPropertyChanged only on a real change.
        /// </summary>
        private byte smfTargetCount_;
        private byte llaTargetCount_;
        private byte llbTargetCount_;
        private byte sofTargetCount_;
        private byte defaultTargetCount_;
        /// <summary>
        /// Row count for LLA, LLB and SOF, and for SMF in Default mode;
        /// AdditionalFunctionTargetCount is the SMF count in AdditionalInput mode and at
        /// construction.
        /// </summary>
        private static readonly byte DefaultFunctionTargetCount = 16;
        private static readonly byte AdditionalFunctionTargetCount = 24;
        /// <summary>
        /// Gap below each function container, terminal panel and pass-through block, so rows keep
        /// the same spacing in every column.
        /// </summary>
        private static readonly int BottomMargin = 20;
        private static readonly double TerminalInputStackPnlTopMargin = 20.5;
        private static readonly double TerminalOutputStackPnlTopMargin = 19;
        private static readonly double FunctionTargetHeight = 125;
        private static readonly double LLAPassThroughSideMargin = 0;
        private static readonly Thickness InputTerminalCtrlMargin = new Thickness(0, 0, 15, 3);
        private static readonly Thickness OutputTerminalCtrlMargin = new Thickness(0, 0, 0, 3);

        private static BELMEMEXLogger logger;

        /// <summary>
        /// Grid column of each lane and of the two terminal columns. GetStackpanelList and
        /// GetFunctionLane map only the four lane columns, and the other columns get no cells from
        /// this code.
        /// </summary>
        private const int InputPinsColumnIndex = 0;
        private const int SMFColumnIndex = 1;
        private const int LLAColumnIndex = 3;
        private const int LLBColumnIndex = 5;
        private const int SOMFColumnIndex = 7;
        private const int OutputPinsColumnIndex = 9;

        #endregion

        /// <summary>
        /// Construction order matters. Lane counts first create rows, cells and containers, then
        /// the highlight needs an SMF container, then the view model is created, and the terminal
        /// panels are built last because their counts come from SMFTargetCount and SOFTargetCount.
        /// </summary>
        public SafetyEditorCtrl()
        {
            InitializeComponent();

            // Sets LLA, LLB and SOF to 16 before SMF goes to 24. IncreaseFunctionTargetsCount
            // calls ChangeRowsCount with the new lane count, so doing SMF first would let the
            // later LLA call shrink the grid from 24 rows back to 16.
            DefaultTargetCount = DefaultFunctionTargetCount;
            // Set directly to 24 without writing SMFConfigMode, so the dependency property keeps
            // its Default value while 24 SMF rows exist.
            SMFTargetCount = AdditionalFunctionTargetCount;
            // smfTargets_[0] exists because the previous line just created the 24 SMF containers.
            // Setting it raises HighlightTargetChanged before vm_ and DataContext are assigned.
            HighlightedTarget = smfTargets_[0];

            // The factory is handed this control as the view; the result is cast with as, so vm_
            // is null if the factory returns another view model type.
            vm_ = SLEDataMgr.CreateEditorViewModelForActiveDevice(this) as SafetyEditorVM;

            this.DataContext = vm_;

            // Runs after all counts are set: the panels are sized from SMFTargetCount (24) and
            // SOFTargetCount (16) and placed in the same grid rows as the targets.
            InitializeStackPanelsForInputTerminal();
            InitializeStackPanelsForOutputTerminal();
        }

        #region Private Methods

        /// <summary>
        /// Resolved from the service provider on every access rather than cached; as yields null
        /// when the registered service is not an ISLEDataManager.
        /// </summary>
        private ISLEDataManager SLEDataMgr
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager; }
        }

        protected IDeviceDataManager BELMEMEXDataMgr
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager; }
        }

        /// <summary>
        /// Get the active device
        /// </summary>
        public IDeviceMetaData BELMEMEXActiveDeviceMetaData
        {
            // Looks the device manager up again on each call and returns null when no
            // IDeviceDataManager service is registered.
            get
            {
                if (BELMEMEXDataMgr != null)
                {
                    return BELMEMEXDataMgr.ActiveDeviceMetaData;
                }
                return null;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                // Created on first use; GetCurrentMethod is this getter, so DeclaringType names
                // SafetyEditorCtrl as the logger's type.
                if (logger == null)
                {
                    logger = BELMEMEXLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger;
            }
        }

        public FunctionContainer HighlightedTarget
        {
            get
            {
                return highlightedTarget_;
            }
            // Private so that only this control moves the highlight; assigning the same container
            // again still re-sets Highlighted and raises the event again.
            private set
            {
                if (highlightedTarget_ != null)
                {
                    highlightedTarget_.Highlighted = false;
                }
                highlightedTarget_ = value;
                // Setting null clears the highlight silently: HighlightTargetChanged is raised
                // only when a new container is set.
                if (highlightedTarget_ != null)
                {
                    highlightedTarget_.Highlighted = true;

                    //Raise highlight target changed event for re-evaluating function properties
                    this.RaiseEvent(new HighlightTargetChangedEventArgs(HighlightTargetChangedEvent, this, highlightedTarget_.SafetyFunctionTag,
                        highlightedTarget_.InstanceIndex));
                }
            }
        }

        /// <summary>
        /// Get the current selected function Group
        /// </summary>
        public SafetyFunctionLane SelectedFunctionGroup
        {
            get
            {
                // Falls back to the Sum lane when nothing is highlighted, for example after
                // UpdateNextHighlightedTarget found no free target.
                if (HighlightedTarget != null)
                {
                    return highlightedTarget_.SafetyFunctionTag;
                }
                else
                {
                    return SafetyFunctionLane.Sum;
                }
            }
        }

        /// <summary>
        /// Find the UI element in specified predicate, remove it from the grid
        /// </summary>
        /// <typeparam name="ControlType">UI element type to be removed</typeparam>
        /// <param name="grid">Parent grid</param>
        private static void RemoveContentFromGrid<ControlType>(Grid grid, Func<UIElement, bool> predicate)
        {
            // ToList takes a snapshot first, because removing children from grid.Children while
            // enumerating it would invalidate the enumeration.
            var contentsInTargetGrid = grid.Children.Cast<UIElement>().Where(predicate).ToList();

            for (int i = 0; i < contentsInTargetGrid.Count; i++)
            {
                var content = contentsInTargetGrid[i];
                // The type filter applies after the predicate, so matching elements of other types
                // stay in the grid.
                if (content is ControlType)
                {
                    grid.Children.Remove(content);
                    content = null;
                }
            }
        }

        /// <summary>
        /// Central handler for all four lane count setters. Growing any lane delegates to
        /// IncreaseFunctionTargetsCount; shrinking clears grid content row by row and, for SMF
        /// only, also drops the rows themselves.
        /// </summary>
        private void FunctionTargetCountPropertyChanged(byte oldTargetsCount, byte newTargetsCount, int columnIndex)
        {
            var grid = canvasGrid;  //Pin grid control

            // Equal counts need no work; the property setters already filter this, so it guards
            // direct callers.
            if (oldTargetsCount == newTargetsCount)
            {
                return;
            }

            if (oldTargetsCount > newTargetsCount)
            {
                // Starts from the grid's real last row, not from the old count, so it also clears
                // rows beyond the count of the lane being shrunk.
                var destinationRow = grid.RowDefinitions.Count - 1;  //Last line
                


                // Rows are cleared from the last grid row down to the new count, in the given
                // column; for the SMF lane, in every lane column, since the rows themselves go.
                for (int startRow = destinationRow; startRow >= newTargetsCount; startRow--)
                {
                    // Example: SMF going from 24 to 16 with 24 grid rows matches, in rows 23 down
                    // to 16, elements in column 1 and in any column where GetStackpanelList is
                    // non-null, which is all four lane columns. The input terminal column 0 is not
                    // matched. The predicate runs inside RemoveContentFromGrid, before startRow
                    // changes.
                    Func<UIElement, bool> predicate =
                        (e) => (Grid.GetRow(e) == startRow && (Grid.GetColumn(e) == columnIndex ||
                            (columnIndex == SMFColumnIndex && GetStackpanelList(Grid.GetColumn(e)) != null)));

                    // SMF removes whole StackPanel cells because its rows disappear; other lanes
                    // remove only FunctionTargetCtrl elements that are direct children of the grid
                    // in their column.
                    if (columnIndex == SMFColumnIndex)
                    {
                        RemoveContentFromGrid<StackPanel>(grid, predicate);
                    }
                    else
                    {
                        RemoveContentFromGrid<FunctionTargetCtrl>(grid, predicate);
                    }
                }

                // Only the SMF count trims the grid rows and the cell and smfTargets_ lists, which
                // keeps their lengths equal to the row count.
                if (columnIndex == SMFColumnIndex)
                {
                    ChangeRowsCount(grid, newTargetsCount);
                }
            }
            else
            {
                IncreaseFunctionTargetsCount(oldTargetsCount, newTargetsCount, columnIndex);
            }
        }

        /// <summary>
        /// Creates one FunctionContainer per new row from oldTargetsCount up to newTargetsCount-1
        /// in the given lane column, after ChangeRowsCount has created cells for those rows.
        /// </summary>
        private void IncreaseFunctionTargetsCount(byte oldTargetsCount, byte newTargetsCount, int columnIndex)
        {
            var grid = canvasGrid;  //Pin grid control

            var funcTargets = GetFunctionTargetList(columnIndex);
            var cellsForAdding = GetStackpanelList(columnIndex);

            SafetyFunctionLane lane = GetFunctionLane(columnIndex);

            // ChangeRowsCount also shrinks the grid if newTargetsCount is below the current row
            // count, which is why the constructor raises SMF to 24 only after the other lanes
            // reach 16.
            ChangeRowsCount(grid, newTargetsCount);

            // Row number doubles as the container's InstanceIndex, so containers in a lane list
            // stay ordered and unique by index, which FindConsecutiveTargets relies on for its
            // dictionary keys.
            for (int startRow = oldTargetsCount; startRow < newTargetsCount; startRow++)
            {
                var functiontarget = new FunctionTargetCtrl();
                functiontarget.Height = FunctionTargetHeight;
                functiontarget.HorizontalAlignment = HorizontalAlignment.Stretch;
                var funcContainer = new FunctionContainer(lane, functiontarget, startRow);

                // The same name goes to the container and its inner FunctionTargetCtrl. Blocks
                // dropped here copy it through SetName, so a block's name encodes its row and
                // column.
                funcContainer.Name = string.Format(AutoTestHelper.FunctionBlockNameFormat, startRow, columnIndex);
                functiontarget.Name = funcContainer.Name;
                funcContainer.Margin = new Thickness(0, 0, 0, BottomMargin);
                funcContainer.HorizontalAlignment = HorizontalAlignment.Stretch;
                funcContainer.VerticalAlignment = VerticalAlignment.Top;
                // Every container accepts drops, and the drag handlers decide per item whether the
                // drop is allowed.
                funcContainer.AllowDrop = true;
                funcContainer.DragEnter += functiontarget_DragEnter;
                funcContainer.DragOver += functiontarget_DragOver;
                funcContainer.Drop += functiontarget_Drop;
                // Lets the editor take the highlight back when a block is removed while nothing is
                // highlighted; see container_RemoveFunctionBlockEvent.
                funcContainer.RemoveFunctionBlockEvent += container_RemoveFunctionBlockEvent;

                // cellsForAdding is null for a non-lane column, and then this line throws; callers
                // pass only the four lane column indices.
                cellsForAdding[startRow].Children.Add(funcContainer);
                funcTargets.Add(funcContainer);
            }
        }

        /// <summary>
        /// Returns null for columns 0, 9 and any other non-lane column;
        /// FunctionTargetCountPropertyChanged uses that null as its test for "not a lane column".
        /// </summary>
        private List<StackPanel> GetStackpanelList(int columnIndex)
        {
            List<StackPanel> cells = null;

            switch (columnIndex)
            {
                case SMFColumnIndex:
                    cells = smfCells_;
                    break;
                case LLAColumnIndex:
                    cells = llaCells_;
                    break;
                case LLBColumnIndex:
                    cells = llbCells_;
                    break;
                case SOMFColumnIndex:
                    cells = sofCells_;
                    break;
            }

            return cells;
        }

        /// <summary>
        /// Maps the column to a lane, so an unknown column resolves to the SMF list through
        /// GetFunctionLane's fallback.
        /// </summary>
        private List<FunctionContainer> GetFunctionTargetList(int columnIndex)
        {
            return GetFunctionTargetList(GetFunctionLane(columnIndex));
        }

        /// <summary>
        /// Returns null for any lane value other than the four listed.
        /// </summary>
        private List<FunctionContainer> GetFunctionTargetList(SafetyFunctionLane lane)
        {
            List<FunctionContainer> functionTargetList = null;
            switch (lane)
            {
                case SafetyFunctionLane.Sum:
                    functionTargetList = smfTargets_;
                    break;
                case SafetyFunctionLane.LLA:
                    functionTargetList = llaTargets_;
                    break;
                case SafetyFunctionLane.LLB:
                    functionTargetList = llbTargets_;
                    break;
                case SafetyFunctionLane.SOM:
                    functionTargetList = sofTargets_;
                    break;
            }
            return functionTargetList;
        }

        private SafetyFunctionLane GetFunctionLane(int columnIndex)
        {
            // Sum is also the result for any column that is not a lane column, including the
            // terminal columns 0 and 9.
            SafetyFunctionLane lane = SafetyFunctionLane.Sum;
            switch (columnIndex)
            {
                case SMFColumnIndex:
                    lane = SafetyFunctionLane.Sum;
                    break;
                case LLAColumnIndex:
                    lane = SafetyFunctionLane.LLA;
                    break;
                case LLBColumnIndex:
                    lane = SafetyFunctionLane.LLB;
                    break;
                case SOMFColumnIndex:
                    lane = SafetyFunctionLane.SOM;
                    break;
            }
            return lane;
        }

        /// <summary>
        /// Keeps grid rows and the four cell lists in step. Growing adds an Auto-height row plus
        /// one StackPanel in every lane column per new row. Shrinking removes the tail of the rows,
        /// of smfTargets_ and of each cell list, so all of these must have the same length as the
        /// row definitions.
        /// </summary>
        private void ChangeRowsCount(Grid functionTargetGrid, int count)
        {
            int curCount = functionTargetGrid.RowDefinitions.Count;
            if (count > curCount)
            {
                for (int i = curCount; i < count; i++)
                {
                    var rowdf = new RowDefinition();
                    rowdf.Height = GridLength.Auto;
                    functionTargetGrid.RowDefinitions.Add(rowdf);
                    // Cells are always added to canvasGrid; both callers pass canvasGrid as
                    // functionTargetGrid, so the new row and its cells land in the same grid.
                    AddStackPanelInGrid(ref canvasGrid, i, SMFColumnIndex, ref smfCells_);
                    AddStackPanelInGrid(ref canvasGrid, i, LLAColumnIndex, ref llaCells_);
                    AddStackPanelInGrid(ref canvasGrid, i, LLBColumnIndex, ref llbCells_);
                    AddStackPanelInGrid(ref canvasGrid, i, SOMFColumnIndex, ref sofCells_);
                }

            }
            else if (count < curCount)
            {
                // Example: shrinking from 24 to 16 removes 8 entries starting at index 16 from
                // each list; a list shorter than 24 would make RemoveRange throw.
                functionTargetGrid.RowDefinitions.RemoveRange(count, curCount - count);
                smfTargets_.RemoveRange(count, curCount - count);
                smfCells_.RemoveRange(count, curCount - count);
                llaCells_.RemoveRange(count, curCount - count);
                llbCells_.RemoveRange(count, curCount - count);
                sofCells_.RemoveRange(count, curCount - count);
            }
        }

        /// <summary>
        /// The cell is given its row and column before it is added, and the same object is added to
        /// both the grid and the lane list, so list index and grid row match.
        /// </summary>
        private void AddStackPanelInGrid(ref Grid grid, int rowIndex, int columnIndex, ref List<StackPanel> spList)
        {
            StackPanel sp = new StackPanel();
            Grid.SetRow(sp, rowIndex);
            Grid.SetColumn(sp, columnIndex);
            grid.Children.Add(sp);
            spList.Add(sp);
        }

        private void InitializeStackPanelsForOutputTerminal()
        {
            // Output panels exist only for SOF rows, so AddOutputTerminal and
            // AddAdditionalOutputTerminal accept instance ids from 0 to SOFTargetCount-1 and throw
            // for larger ones.
            outputTerminalStackPanels_ = new List<StackPanel>(this.SOFTargetCount);
            for (int i = 0; i < this.SOFTargetCount; i++)
            {
                StackPanel sp = new StackPanel();
                sp.VerticalAlignment = VerticalAlignment.Top;
                sp.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Top margin offsets the terminals so they line up with the blocks in the lane
                // beside them; the bottom margin matches the container gap.
                sp.Margin = new Thickness(0, TerminalOutputStackPnlTopMargin, 0, BottomMargin);

                Grid.SetColumn(sp, OutputPinsColumnIndex);
                Grid.SetRow(sp, i);
                canvasGrid.Children.Add(sp);
                outputTerminalStackPanels_.Add(sp);
            }
        }

        private void InitializeStackPanelsForInputTerminal()
        {
            // Sized from the SMF count at construction (24); later SMF count changes do not add or
            // remove these panels.
            inputTerminalStackPanels_ = new List<StackPanel>(this.SMFTargetCount);
            for (int i = 0; i < this.SMFTargetCount; i++)
            {
                StackPanel sp = new StackPanel();
                sp.VerticalAlignment = VerticalAlignment.Top;
                sp.HorizontalAlignment = HorizontalAlignment.Stretch;
                sp.Margin = new Thickness(0, TerminalInputStackPnlTopMargin, 0, BottomMargin);

                Grid.SetColumn(sp, InputPinsColumnIndex);
                Grid.SetRow(sp, i);
                this.canvasGrid.Children.Add(sp);
                this.inputTerminalStackPanels_.Add(sp);
            }
        }

        private byte SMFTargetCount
        {
            get { return smfTargetCount_; }
            set
            {
                // Only a real change runs the handler, which reads the old value to decide between
                // growing and shrinking.
                if (smfTargetCount_ != value)
                {
                    var oldValue = smfTargetCount_;
                    smfTargetCount_ = value;
                    SMFTargetCountPropertyChanged(oldValue, value);
                }
            }
        }

        private void SMFTargetCountPropertyChanged(byte oldTargetCount, byte newTargetsCount)
        {
            FunctionTargetCountPropertyChanged(oldTargetCount, newTargetsCount, SMFColumnIndex);
        }

        private byte LLATargetCount
        {
            get { return llaTargetCount_; }
            set
            {
                if (llaTargetCount_ != value)
                {
                    var oldValue = llaTargetCount_;
                    llaTargetCount_ = value;
                    FunctionTargetCountPropertyChanged(oldValue, value, LLAColumnIndex);
                }
            }
        }

        private byte LLBTargetCount
        {
            get { return llbTargetCount_; }
            set
            {
                if (llbTargetCount_ != value)
                {
                    var oldValue = llbTargetCount_;
                    llbTargetCount_ = value;
                    FunctionTargetCountPropertyChanged(oldValue, value, LLBColumnIndex);
                }
            }
        }

        private byte SOFTargetCount
        {
            get { return sofTargetCount_; }
            set
            {
                if (sofTargetCount_ != value)
                {
                    var oldValue = sofTargetCount_;
                    sofTargetCount_ = value;
                    FunctionTargetCountPropertyChanged(oldValue, value, SOMFColumnIndex);
                }
            }
        }

        /// <summary>
        /// Writes the same value to LLA, LLB and SOF; each of those setters rebuilds only when its
        /// own count changes.
        /// </summary>
        private byte DefaultTargetCount
        {
            get { return defaultTargetCount_; }
            set
            {
                defaultTargetCount_ = value;
                this.LLATargetCount = value;
                this.LLBTargetCount = value;
                this.SOFTargetCount = value;
            }
        }

        private List<InputTerminalCtrl> TerminalInputs
        {
            get { return terminalInputs_; }
        }

        private List<OutputTerminalCtrl> TerminalOutputs
        {
            get { return terminalOutputs_; }
        }

        /// <summary>
        /// Safety Monitoring Function Additional Input configuration mode
        /// </summary>
        [System.ComponentModel.Category("Safety Configuration")]
        [System.ComponentModel.Description("Get or set the configuration mode for the Safety Monitoring Functions")]
        public SMFConfigurationMode SMFConfigMode
        {
            get { return (SMFConfigurationMode)GetValue(SMFConfigModeProperty); }
            set
            {
                SetValue(SMFConfigModeProperty, value);
            }
        }

        /// <summary>
        /// Maps the mode to an SMF count: Default gives 16 rows and AdditionalInput gives 24. WPF
        /// calls this only when the value actually changes, and any other mode leaves the count
        /// unchanged.
        /// </summary>
        private static void SMFConfigModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            if (sender != null && sender is SafetyEditorCtrl)
            {
                SafetyEditorCtrl control = sender as SafetyEditorCtrl;
                SMFConfigurationMode newVal = (SMFConfigurationMode)arg.NewValue;

                switch (newVal)
                {
                    case SMFConfigurationMode.Default:
                        control.SMFTargetCount = DefaultFunctionTargetCount;
                        break;
                    case SMFConfigurationMode.AdditionalInput:
                        control.SMFTargetCount = AdditionalFunctionTargetCount;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Safety Editor View Model
        /// </summary>
        public SafetyEditorVM EditorVM
        {
            get { return vm_; }
        }

        /// <summary>
        /// Fire the event if the function group selection changed
        /// </summary>
        public event EventHandler<FunctionGroupSelectionChangedEventArgs> FunctionGroupSelectionChanged
        {
            add
            {
                AddHandler(SafetyEditorCtrl.FunctionGroupSelectionChangedEvent, value);
            }
            remove
            {
                RemoveHandler(SafetyEditorCtrl.FunctionGroupSelectionChangedEvent, value);
            }
        }

        /// <summary>
        /// Fire the event if the target selection changed
        /// </summary>
        public event EventHandler<HighlightTargetChangedEventArgs> HighlightTargetChanged
        {
            add
            {
                AddHandler(SafetyEditorCtrl.HighlightTargetChangedEvent, value);
            }
            remove
            {
                RemoveHandler(SafetyEditorCtrl.HighlightTargetChangedEvent, value);
            }
        }

        /// <summary>
        /// Called when mouse up
        /// Found the function target and change it to highlighted
        /// Then found the function group which function target belongs to
        /// Raise the function group selection changed event for updating the belonged function group's configurations
        /// </summary>
        private void canvasGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose routed source is a FunctionContainer count; clicks on blocks or
            // other children of a container have a different Source and are ignored.
            var functionContainer = e.Source as FunctionContainer;

            if (functionContainer != null)
            {
                if (functionContainer.IsAvailable)
                {
                    // Compares lane and row instead of the reference, so clicking the already
                    // highlighted target raises no events.
                    if (HighlightedTarget.InstanceIndex != functionContainer.InstanceIndex ||
                        HighlightedTarget.SafetyFunctionTag != functionContainer.SafetyFunctionTag)
                    {
                        // Computed before the highlight moves; afterwards HighlightedTarget is the
                        // clicked container and the comparison would always be true.
                        bool isInSameGroup = AreFunctionContainersInSameGroup(functionContainer, HighlightedTarget);

                        HighlightedTarget = functionContainer;

                        //Demand event when target changed in different group
                        if (!isInSameGroup)
                        {
                            this.RaiseEvent(new FunctionGroupSelectionChangedEventArgs(
                                FunctionGroupSelectionChangedEvent, this, functionContainer.SafetyFunctionTag));
                        }

                        e.Handled = true;
                    }

                }
            }
        }

        /// <summary>
        /// Two containers are in the same group exactly when they have the same SafetyFunctionTag
        /// lane.
        /// </summary>
        private static bool AreFunctionContainersInSameGroup(FunctionContainer fc1, FunctionContainer fc2)
        {
            var fc1Lane = fc1.SafetyFunctionTag;
            var fc2Lane = fc2.SafetyFunctionTag;

            return fc1Lane == fc2Lane;
        }

        private void functiontarget_DragEnter(object sender, DragEventArgs e)
        {
            // Defaults to None so the cursor shows a refused drop unless every check below passes.
            e.Effects = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(ToolboxItemData)))
            {
                var data = e.Data.GetData(typeof(ToolboxItemData)) as ToolboxItemData;

                var target = e.Source as FunctionContainer;
                if (target != null)
                {
                    if (data.CanDroppedOn(target.SafetyFunctionTag))
                    {
                        if (target.IsAvailable && data.IsDragable)
                        {
                            // Entering a valid target also highlights it, and the Drop handler
                            // relies on this because it adds the block to HighlightedTarget rather
                            // than to the drop source.
                            HighlightedTarget = target;
                            e.Effects = DragDropEffects.Copy;
                        }
                    }
                }
            }
        }

        private void functiontarget_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ToolboxItemData)))
            {
                var data = e.Data.GetData(typeof(ToolboxItemData)) as ToolboxItemData;

                var target = e.Source as FunctionContainer;
                if (target != null)
                {
                    // Rebuilds the toolbox data for the lane of the container it was dropped on
                    // before adding, so the block is created for that lane.
                    ToolboxItemData itemData = ToolboxItemData.CreateToolboxItem(target.SafetyFunctionTag, data);

                    AddFBOnHighlightTarget(itemData);
                    e.Handled = true;
                }
            }
        }

        private void functiontarget_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ToolboxItemData)))
            {
                var data = e.Data.GetData(typeof(ToolboxItemData)) as ToolboxItemData;

                // Marks the event handled only while hovering over the highlighted target with
                // data that this lane accepts.
                if (data.IsDragable && e.Source == HighlightedTarget &&
                data.CanDroppedOn(HighlightedTarget.SafetyFunctionTag))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Add function block when drag and drop
        /// </summary>
        /// <param name="functionLane">Function Lane to add function block</param>
        /// <param name="instanceId">the instance id</param>
        /// <param name="data">the tool box data</param>
        public IFunctionBlockVM AddFunctionBlock(SafetyFunctionLane functionLane, int instanceId, ToolboxItemData data)
        {
            // Moves the highlight to the container at that lane and row (an index outside the lane
            // list throws) and then adds the block there; AddFBOnHighlightTarget moves the
            // highlight on afterwards.
            var fc = GetFunctionContainer(functionLane, instanceId);
            HighlightedTarget = fc;
            return AddFBOnHighlightTarget(data);
        }

        /// <summary>
        /// Add output terminal when a function added to SOF lane
        /// </summary>
        /// <param name="outputVm">Output terminalvm</param>
        /// <param name="functionBlockInstanceId">SOF lane function block instanceId</param>
        public void AddOutputTerminal(ITerminalVMBase outputVm, int functionBlockInstanceId)
        {
            // Finds the SOF block with this instance id to link the terminal to; AssociatedFBCtrl
            // becomes null when no such block is registered.
            var fbCtrl = FindFunctionBlock(SafetyFunctionLane.SOM, functionBlockInstanceId);

            var spOut = outputTerminalStackPanels_[functionBlockInstanceId];
            var outterminal = new OutputTerminalCtrl(outputVm as OutputTerminalVM, this);
            // The panel's current child count becomes the terminal's position in its name, so the
            // first terminal of a row gets 0, the second 1, and so on.
            outterminal.Name = string.Format(AutoTestHelper.TerminalNameFormat, functionBlockInstanceId, OutputPinsColumnIndex, spOut.Children.Count);
            outterminal.AssociatedFBCtrl = fbCtrl;
            outterminal.SafetyLogicEditor = this;
            outterminal.HorizontalAlignment = HorizontalAlignment.Left;
            outterminal.VerticalAlignment = VerticalAlignment.Center;
            outterminal.Margin = OutputTerminalCtrlMargin;

            spOut.Children.Add(outterminal);

            TerminalOutputs.Add(outterminal);
        }

        public float CalcTurningPercentForFunctionBlock(IFunctionBlockVM functionBlockVm)
        {
            // Resolves the control by view model reference; see GetBranchLengthPercent for how the
            // fraction is computed.
            var fbCtrl = GetFunctionBlock(functionBlockVm as FunctionBlockVM);

            return GetBranchLengthPercent(fbCtrl);
        }

        /// <summary>
        /// Used by SafetyLogicEditorVM
        /// </summary>
        public void CreateAndDrawConnectLine(IConnectLineVM lineVm)
        {
            var line = new ConnectLine(lineVm as ConnectLineVM, this);
            // The name is for automated tests and is an empty string when CreateLineName cannot
            // resolve both pins.
            line.Name = CreateLineName(lineVm as ConnectLineVM);
            drawingCanvas.Children.Add(line);
        }

        /// <summary>
        /// Add LLA pass through function block on function target
        /// </summary>
        /// <param name="instanceID">the LLA row index</param>
        /// <param name="ptVM">LLA pass through</param>
        public void AddPassThroughBlockCtrlInLLALane(int instanceID, IFunctionBlockVM ptVM)
        {
            // Pass-through blocks go straight into the LLA StackPanel cell, next to the row's
            // FunctionContainer rather than inside it, so one row can hold several of them.
            LLAPassThroughVM llaPassThroughVM = ptVM as LLAPassThroughVM;

            FunctionBlockCtrl newFnctBlockCtrl = new FunctionBlockCtrl(llaPassThroughVM);
            FunctionBlocks.Add(newFnctBlockCtrl);
            newFnctBlockCtrl.Margin = new Thickness(LLAPassThroughSideMargin, 0, LLAPassThroughSideMargin, BottomMargin);

            // Position rule: an empty cell gets 0. In a row below LLATargetCount the
            // FunctionContainer is the last child, so inserting at Count-1 keeps it last; for
            // example, a container plus one pass-through (2 children) puts the new block at 1.
            // Rows at or past LLATargetCount have no container and append.
            int currentPos = 0;
            //Pass through function block not the first on the function target
            if (llaCells_[instanceID].Children.Count > 0)
            {
                if (instanceID < LLATargetCount)
                {
                    currentPos = llaCells_[instanceID].Children.Count - 1;
                }
                else
                {
                    currentPos = llaCells_[instanceID].Children.Count;
                }
            }

            // The view model index mirrors the child position, and RemoveFunctionBlock renumbers
            // these indexes after a removal.
            llaPassThroughVM.Index = currentPos;
            llaCells_[instanceID].Children.Insert(currentPos, newFnctBlockCtrl);//Calc Index
            string name = string.Format(AutoTestHelper.LLAPassthroughNameFormat, instanceID, LLAColumnIndex, currentPos);

            newFnctBlockCtrl.SetName(name);
            // Forces layout so the new block's position is final before RedrawLines reads anchor
            // points for the LLA lane.
            this.UpdateLayout();
            RedrawLines(SafetyFunctionLane.LLA);
        }

        /// <summary>
        /// Remove the function block from function target
        /// </summary>
        public void RemoveFunctionBlock(FunctionBlockCtrl fb)
        {
            // A null block is ignored without logging.
            if (fb == null)
            {
                return;
            }

            // Blocks placed on a target live inside a FunctionContainer, which removes them
            // itself; a pass-through sits directly in a lane StackPanel instead.
            var fc = fb.FindVisualParent<FunctionContainer>();
            if (fc != null)
            {
                fc.RemoveFunctionBlockCtrl();
            }
            else
            {
                var sp = fb.FindVisualParent<StackPanel>();
                if (sp != null)
                {
                    sp.Children.Remove(fb);

                    //Re-order the index of function block
                    var count = sp.Children.Count;
                    // Renumbers the remaining pass-throughs by their child position. Example:
                    // pass-throughs at 0, 1, 2 and the container at 3; removing 1 leaves them
                    // renamed to 0 and 1. The container is not a FunctionBlockCtrl and is skipped.
                    for (int index = 0; index < count; index++)
                    {
                        var fbCtrl = sp.Children[index] as FunctionBlockCtrl;
                        if (fbCtrl != null)
                        {
                            // Any other FunctionBlockCtrl found directly in a StackPanel is
                            // treated as an error, logged at debug level and thrown.
                            var llaPassThroughVM = fbCtrl.ViewModel as LLAPassThroughVM;
                            if(llaPassThroughVM == null)
                            {
                                string errMsg = "When remove function block, the llaPassThroughVM does not exist";
                                Logger.Debug(errMsg);
                                throw new Exception(errMsg);
                            }

                            llaPassThroughVM.Index = index;
                            string name = string.Format(AutoTestHelper.LLAPassthroughNameFormat, llaPassThroughVM.InstanceID, LLAColumnIndex, llaPassThroughVM.Index);
                            fbCtrl.SetName(name);
                        }
                    }
                }
                else
                {
                    // A block with neither a container nor a StackPanel ancestor is not in this
                    // editor's tree; that is logged as an error and thrown before the block list
                    // is touched.
                    string errMsg = string.Format("Failed to find parent for Function block, Type:{0}, Instance ID:{1}", fb.FunctionLane, fb.InstanceIndex);
                    Logger.Error(errMsg);
                    throw new Exception(errMsg);
                }
            }

            // Removed from the list after the visual tree is updated; lines are redrawn only for
            // the LLA lane, where pass-throughs shift the remaining blocks.
            FunctionBlocks.Remove(fb);

            this.UpdateLayout();

            if(fb.FunctionLane == SafetyFunctionLane.LLA)
            {
                RedrawLines(SafetyFunctionLane.LLA);
            }
        }

        /// <summary>
        /// Add the Link function block for LLB
        /// </summary>
        public IFunctionBlockVM AddPassThroughBlockCtrlInLLBLane(int llaInstanceId, int sofInstanceId)
        {
            //Create LLB pass through function block
            FunctionBlockVM fnctBlockVm = null;

            //Find target
            FunctionContainer emptyTarget = FindNearestUnusedFunctionTarget(SafetyFunctionLane.LLB, llaInstanceId);
            // Takes the free LLB target whose row is closest to the LLA row; when none is free,
            // nothing is created and null is returned.
            if (emptyTarget != null)
            {
                fnctBlockVm = new LLBPassThroughVM(emptyTarget.InstanceIndex, this.vm_);

                var fnctBlockCtrl = new FunctionBlockCtrl(fnctBlockVm);
                emptyTarget.AddFunctionBlockCtrl(fnctBlockCtrl);
                // Named after the container, the same way AddFBOnHighlightTarget names blocks.
                fnctBlockCtrl.SetName(emptyTarget.Name);
                FunctionBlocks.Add(fnctBlockCtrl);
            }

            return fnctBlockVm;
        }

        private FunctionBlockCtrl GetFunctionBlock(FunctionBlockVM vm)
        {
            // Matches on DataContext reference equality and returns the first match, or null when
            // no control shows that view model.
            return FunctionBlocks.Find((fb) => (fb.DataContext as FunctionBlockVM) == vm);
        }

        private FunctionBlockCtrl FindFunctionBlock(SafetyFunctionLane lane, int instanceId)
        {
            // First block with this lane and row, or null; AddOutputTerminal passes the result on
            // as-is.
            return FunctionBlocks.Find((fb) => fb.InstanceIndex == instanceId && fb.FunctionLane == lane);
        }

        /// <summary>
        /// Entry point for dropping or programmatically adding a block. It checks the targets,
        /// claims the run of consecutive targets, creates the view model and control, adds SOF
        /// output terminals and binding blocks, then advances the highlight. It returns null with
        /// no change when nothing is highlighted or the check fails.
        /// </summary>
        public IFunctionBlockVM AddFBOnHighlightTarget(ToolboxItemData data)
        {
            if (HighlightedTarget == null)
            {
                return null;
            }

            string errMsg;
            // The check runs before any change, so a refused block leaves the editor untouched
            // apart from the message box.
            if (!PreCheckBeforeAddFB(data, out errMsg))
            {
                CommonMessageBox.Show(errMsg, MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }

            // Repeats the search that the check already proved to return FunctionTargetCount
            // targets, and uses its order.
            var targetCount = data.FunctionTargetCount;
            var targetList = FindConsecutiveTargets(HighlightedTarget, targetCount);
            // The run can extend above the highlighted row, so the block is anchored on the first
            // (top) target of the run, not always on the one that was clicked.
            HighlightedTarget = targetList.First();

            foreach (var target in targetList)
            {
                if (target != HighlightedTarget)
                {
                    // handle the associated target, when HighlightedTarget removed, remove the associated function block in the target.
                    target.Visibility = Visibility.Hidden;
                    // Each extra target subscribes to the first target's removal event, so
                    // removing the block notifies every target it covered.
                    HighlightedTarget.RemoveFunctionBlockEvent += target.OnAssociatedFBRemoved;
                }
            }

            // Saved here because AddBindingFunctionBlocks calls AddFunctionBlock, which moves the
            // highlight to the binding targets; the next target is searched from this saved one.
            var prevHighlighted = HighlightedTarget;

            // The block's instance id is the row of its first target.
            var fbVM = EditorVM.CreateFunctionBlockVm(data, HighlightedTarget.InstanceIndex);

            // Gives the block a fresh group id; binding blocks and their connection lines receive
            // the same id in AddBindingFunctionBlocks.
            fbVM.GroupID = UniqueIDGenerator.GenerateId().ToString();

            var fbCtrl = new FunctionBlockCtrl(fbVM, this);
            fbCtrl.Icon = LoadBitmap(data.FunctionIcon);

            // The view model is registered before the control is placed.
            EditorVM.AddFunctionBlockVM(fbVM);
            HighlightedTarget.AddFunctionBlockCtrl(fbCtrl);
            fbCtrl.SetName(HighlightedTarget.Name);
            FunctionBlocks.Add(fbCtrl);

            // A block in the SOF lane also gets output terminals for its row through the view
            // model.
            if (data.FunctionGroup == SafetyFunctionLane.SOM)
            {
                vm_.AddOutputTerminals(fbCtrl.InstanceIndex);
            }

            AddBindingFunctionBlocks(fbVM, data.BindingFunctionBlocks);

            UpdateNextHighlightedTarget(prevHighlighted);

            // Selects the new block's view model after the highlight has moved on.
            vm_.SelectedVM = fbVM;
            return fbVM;
        }

        /// <summary>
        /// Add binding function blocks to the first function block
        /// </summary>
        private void AddBindingFunctionBlocks(FunctionBlockVM fbVM, string bindingFunctionBlocks)
        {
            // Binding blocks are a serialized list carried in the toolbox data; each one is placed
            // in its own lane and wired to the main block.
            var fbs = SerializeUtils.Deserialize<List<IFunctionBlock>>(bindingFunctionBlocks);
            foreach (var fb in fbs)
            {
                int instanceId = 0;

                // When restoring a project, the view model supplies the row stored for this
                // binding; otherwise the free target nearest to the main block's row is taken, and
                // a null result would throw on the next line.
                if (vm_.IsInProjectRestoreMode)
                {
                    instanceId = EditorVM.FindBindingFunctionInstanceId((byte)fbVM.InstanceID, fb.GroupTag);
                }
                else
                {
                    FunctionContainer tgt = FindNearestUnusedFunctionTarget(fb.GroupTag, fbVM.InstanceID);
                    instanceId = tgt.InstanceIndex;
                }

                //binding function block will not change the highlighted target
                var bindingFbVm = AddFunctionBlock(fb.GroupTag, instanceId,
                    new ToolboxItemData(BELMEMEXActiveDeviceMetaData.CatalogId, BELMEMEXActiveDeviceMetaData.BelmemexFWRevision, fb)) as FunctionBlockVM;

                // Shares the main block's group id, so the pair and the lines below carry one id.
                bindingFbVm.GroupID = fbVM.GroupID;

                //draw the connection
                var lines = EditorVM.DrawConnection(fbVM.OutputPinVMs[0], bindingFbVm.InputPinVMs[0]);
                // The wiring joins the main block's first output pin to the binding block's first
                // input pin, so both pin lists must be non-empty; every line segment returned is
                // tagged with the group id.
                lines.ForEach((line) => { line.GroupID = fbVM.GroupID; });
            }
        }

        /// <summary>
        /// Check whether enough function targets are available for the function block and its binding function blocks
        /// </summary>
        /// <param name="data">function block item</param>
        /// <param name="errorMsg">error message if the function block can not be added</param>
        /// <returns>if it can be added, return true. else return false. </returns>
        private bool PreCheckBeforeAddFB(ToolboxItemData data, out string errorMsg)
        {
            // Empty on success, so callers get a non-null string either way.
            errorMsg = string.Empty;

            // Example: a block needs 3 targets with row 5 highlighted; rows 4, 5 and 6 are free
            // and row 7 is used, so the forward run gives 5 and 6 and the backward step adds 4,
            // for 3 in total. If row 4 were used too, only 2 would be found and the check fails.
            var consecutiveTargets = FindConsecutiveTargets(HighlightedTarget, data.FunctionTargetCount);

            if (consecutiveTargets.Count != data.FunctionTargetCount)
            {
                errorMsg = string.Format(SafetyLogicEditorViewRes.UnableAddFBDueToLackTargetErrorMessage,
                    data.Category,
                    data.FunctionTargetCount);
                return false;
            }

            // For binding blocks, each lane only needs one free target somewhere; how far it is
            // from the main block's row does not matter here.
            List<IFunctionBlock> fbs = SerializeUtils.Deserialize<List<IFunctionBlock>>(data.BindingFunctionBlocks);

            foreach (var fb in fbs)
            {
                if (FindFirstAvailableTarget(fb.GroupTag) == null)
                {
                    errorMsg = String.Format(SafetyLogicEditorViewRes.UnableAddFBDueToLackAssociatedTargetErrorMessage,
                        data.Category,
                        fb.GroupTag);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the free target of the lane nearest to instanceID, or null when the lane has
        /// none free.
        /// </summary>
        private FunctionContainer FindNearestUnusedFunctionTarget(SafetyFunctionLane lane, int instanceID)
        {
            List<FunctionContainer> targets = FindAvailableTargets(lane);

            // Sorts by distance to instanceID, and on equal distance by the lower row. Example:
            // instanceID 5 with free rows 3, 7 and 8 gives distances 2, 2 and 3, so row 3 wins
            // over row 7.
            targets.Sort((fb1, fb2) => (Math.Abs(fb1.InstanceIndex - instanceID) < Math.Abs(fb2.InstanceIndex - instanceID)) ? -1 :
                (Math.Abs(fb1.InstanceIndex - instanceID) == Math.Abs(fb2.InstanceIndex - instanceID) ? (fb1.InstanceIndex - fb2.InstanceIndex) : 1));

            if (targets.Count > 0)
            {
                return targets.First();
            }
            return null;
        }

        /// <summary>
        /// Used by SafetyLogicEditorVM
        /// </summary>
        public void RedrawEditor()
        {
            // The view model reloads the configuration through this view before every block,
            // terminal and line anchor is recomputed.
            EditorVM.ReloadSafetyConfigurations(this);
            RedrawLines();
        }

        /// <summary>
        /// Moves the highlight to the next free target after the given container and raises
        /// FunctionGroupSelectionChanged when that target is in another lane than the current
        /// highlight. With no free target left, the highlight is cleared.
        /// </summary>
        private void UpdateNextHighlightedTarget(FunctionContainer currentFunctionContainer)
        {
            // When no target is available, null comes back, so the highlight is cleared without
            // raising either event.
            var nextHighlightedTarget = FindNextAvailableTarget(currentFunctionContainer);
            if (nextHighlightedTarget != null)
            {
                //If the function container not in same group
                //Then raise the function group selection changed event
                bool isSameGroup = AreFunctionContainersInSameGroup(nextHighlightedTarget, HighlightedTarget);

                // Compared against the highlight as it stands at this call, which may be a binding
                // target set during AddBindingFunctionBlocks.
                if (!isSameGroup)
                {
                    this.RaiseEvent(new FunctionGroupSelectionChangedEventArgs(FunctionGroupSelectionChangedEvent,
                    this, nextHighlightedTarget.SafetyFunctionTag));
                }
            }

            HighlightedTarget = nextHighlightedTarget;
        }

        /// <summary>
        /// Indexes the lane list directly, so a row beyond the lane's target count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private FunctionContainer GetFunctionContainer(SafetyFunctionLane lane, int index)
        {
            var targetList = GetFunctionTargetList(lane);
            return targetList[index];
        }

        /// <summary>
        /// Detaches the terminal from its StackPanel only; a terminal without a StackPanel ancestor
        /// is left alone.
        /// </summary>
        public void RemoveTerminalIOConfig(InputTerminalCtrl ctrl)
        {
            var parentSp = ctrl.FindVisualParent<StackPanel>();
            if (parentSp != null)
            {
                parentSp.Children.Remove(ctrl);
            }
        }

        public void RemoveTerminalIOConfig(OutputTerminalCtrl ctrl)
        {
            var parentSp = ctrl.FindVisualParent<StackPanel>();
            if (parentSp != null)
            {
                parentSp.Children.Remove(ctrl);
            }
        }

        public void AddInputTerminal(ITerminalVMBase inputTerminalVm, int fbInstanceId)
        {
            // Indexed by the block's instance id into the input panels built for SMFTargetCount
            // rows at construction; an id at or past that count throws.
            var sp = inputTerminalStackPanels_[fbInstanceId];
            var inputTerminal = new InputTerminalCtrl(inputTerminalVm as InputTerminalVM, this);
            // The panel's child count is the terminal's position in its name, so the second
            // terminal of a row gets 1.
            inputTerminal.Name = string.Format(AutoTestHelper.TerminalNameFormat, fbInstanceId, InputPinsColumnIndex, sp.Children.Count);
            inputTerminal.HorizontalAlignment = HorizontalAlignment.Right;
            inputTerminal.VerticalAlignment = VerticalAlignment.Center;
            inputTerminal.Margin = InputTerminalCtrlMargin;

            sp.Children.Add(inputTerminal);
            TerminalInputs.Add(inputTerminal);
        }

        /// <summary>
        /// Add output terminal for each output pins
        /// </summary>
        public void AddAdditionalOutputTerminal(FBPinCtrl pinCtrl, FunctionBlockCtrl fbCtrl)
        {
            // One output panel per SOF row, chosen by the block's row; the view model then adds
            // the new terminal for that row with 0 as its second argument.
            var sp = outputTerminalStackPanels_[fbCtrl.InstanceIndex];

            if (sp != null)
            {
                vm_.AddAdditionalOutputTerminal(fbCtrl.InstanceIndex, 0);
                // Every child of the output panel is cast to OutputTerminalCtrl; the panels
                // receive only terminals from AddOutputTerminal.
                var ctrls = from OutputTerminalCtrl ctrl in sp.Children select ctrl;
                foreach (OutputTerminalCtrl ctrl in ctrls)
                {
                    ctrl.UpdateAnchorPoint(this);
                }

                // Branch points of this block's output pins are recomputed after the terminals'
                // anchors have moved.
                foreach(var outputPinCtrl in fbCtrl.OutputPinsList)
                {
                    var outputVM = outputPinCtrl.ViewModel as OutputPinVM;
                    if (outputVM != null)
                    {
                        EditorVM.UpdateBranchPoint(outputVM);
                    }
                }
            }
        }

        public List<FunctionBlockCtrl> FunctionBlocks
        {
            get { return functionBlocks_; }
            set { functionBlocks_ = value; }
        }

        /// <summary>
        /// Any size change moves blocks and terminals, so all anchors and branch points are
        /// recomputed.
        /// </summary>
        private void canvasGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RedrawLines();
        }

        /// <summary>
        /// Full refresh: anchor points of every block and terminal come first, then the branch
        /// point of each connection line's output pin.
        /// </summary>
        private void RedrawLines()
        {
            //update pins' anchor point
            FunctionBlocks.ForEach((fb) => { fb.UpdateAnchorPoints(this); });
            TerminalInputs.ForEach((ti) => { ti.UpdateAnchorPoint(this); });
            TerminalOutputs.ForEach((to) => { to.UpdateAnchorPoint(this); });

            EditorVM.ConnectLineVMList.ForEach((line) => { EditorVM.UpdateBranchPoint(line.VMOutput); });
        }

        /// <summary>
        /// Redraw the lines, when one safety function (SMF/LLA/LLB/SOF) has changed
        /// Because the branch length and lane length changed
        /// </summary>
        /// <param name="lane"></param>
        private void RedrawLines(SafetyFunctionLane lane)
        {
            // Narrower refresh for one lane: anchors of that lane's blocks, then branch points
            // only of lines whose output pin belongs to a block in that lane.
            var fbCtrls = this.FunctionBlocks.FindAll((ctrl) => { return ctrl.FunctionLane == lane; });

            fbCtrls.ForEach((ctrl) => { ctrl.UpdateAnchorPoints(this); });

            var lines = EditorVM.ConnectLineVMList.FindAll((line) =>
                {
                    var fbVM = line.VMOutput.VMParent as FunctionBlockVM;
                    return fbVM != null && fbVM.FunctionLane == lane;
                });

            lines.ForEach((line) => { EditorVM.UpdateBranchPoint(line.VMOutput); });
        }

        /// <summary>
        /// Returns where the block sits vertically among its lane's blocks and free targets, as a
        /// fraction counted from the bottom. It works from on-screen positions, so it reflects the
        /// current layout.
        /// </summary>
        public float GetBranchLengthPercent(FunctionBlockCtrl ctrl)
        {
            var controls = new List<UserControl>();
            var fbList = this.FunctionBlocks.FindAll((fb) => fb.FunctionLane == ctrl.FunctionLane);
            var targetList = this.GetFunctionTargetList(ctrl.FunctionLane).FindAll((fc) => fc.IsAvailable);

            controls.AddRange(fbList);
            controls.AddRange(targetList);

            // Sorts by the top Y of each control in this editor's coordinates; List.Sort is not
            // stable, so equal Y values may come out in any order.
            controls.Sort((fb1, fb2) =>
            {
                int result = 0;
                if (fb1.TranslatePoint(new Point(), this).Y < fb2.TranslatePoint(new Point(), this).Y)
                {
                    result = -1;
                }
                else if (fb1.TranslatePoint(new Point(), this).Y > fb2.TranslatePoint(new Point(), this).Y)
                {
                    result = 1;
                }
                return result;
            });

            // Example: 4 controls with the block at index 1 give (4-1)/4 = 0.75; the top control
            // gets 1.0 and the bottom one 0.25.
            return 1.0f * (controls.Count - controls.IndexOf(ctrl)) / controls.Count;
        }

        /// <summary>
        /// Converts a Bitmap to a source than can be uses as a XAML image's source
        /// </summary>

        public static BitmapSource LoadBitmap(System.Drawing.Bitmap source)
        {
            // A null bitmap gives a null image, so blocks without an icon stay without one.
            if (source == null)
            {
                return null;
            }

            // GetHbitmap creates a new GDI handle that the caller owns.
            IntPtr ip = source.GetHbitmap();
            BitmapSource bs = null;
            try
            {
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip,
                    IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // In finally so the GDI handle is released even when the conversion throws.
                DeleteObject(ip);
            }

            return bs;
        }

        /// <summary>
        /// Returns null for a null container. Otherwise it returns the first free target after the
        /// given one in lane-then-row order, wrapping to the first free target overall when none
        /// lies after it.
        /// </summary>
        private FunctionContainer FindNextAvailableTarget(FunctionContainer currentFunctionContainer)
        {
            if (currentFunctionContainer == null)
            {
                return null;
            }

            FunctionContainer nextAvailableTarget = null;

            // Free targets are gathered lane by lane in the order SMF, LLA, LLB, SOF, each in row
            // order, which sets the search order below.
            var availableTargets = smfTargets_.FindAll((uc) => uc.IsAvailable);
            availableTargets.AddRange(llaTargets_.FindAll((uc) => uc.IsAvailable));
            availableTargets.AddRange(llbTargets_.FindAll((uc) => uc.IsAvailable));
            availableTargets.AddRange(sofTargets_.FindAll((uc) => uc.IsAvailable));

            // A target comes after the current one when its lane value is greater, or when it is
            // in the same lane with a higher row.
            foreach (var availableTarget in availableTargets)
            {
                //if next available target's position is behind current one
                if ((availableTarget.SafetyFunctionTag > currentFunctionContainer.SafetyFunctionTag) ||
                    ( availableTarget.SafetyFunctionTag == currentFunctionContainer.SafetyFunctionTag && 
                    availableTarget.InstanceIndex > currentFunctionContainer.InstanceIndex) 
                    )
                {
                    nextAvailableTarget = availableTarget;
                    break;
                }
            }

            // Wrap-around: with nothing after the current target, the first free one in the
            // gathered list is taken.
            if(nextAvailableTarget == null && availableTargets.Count > 0)
            {
                nextAvailableTarget = availableTargets.First();
            }

            return nextAvailableTarget;
        }

        /// <summary>
        /// Find <count> consecutive available function targets begin as "currentFunctionContainer"
        /// Or begin as one Target before "currentFunctionContainer"
        /// </summary>
        /// <param name="currentFunctionContainer"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private List<FunctionContainer> FindConsecutiveTargets(FunctionContainer currentFunctionContainer, int count)
        {
            // Collects up to count free targets in the same lane, adjacent by row: first from the
            // given row downward through the rows, then extending above it. It returns an empty
            // list when the given container is not free.
            List<FunctionContainer> consecutives = new List<FunctionContainer>();

            if (!currentFunctionContainer.IsAvailable)
            {
                return consecutives;
            }

            int instanceIndex = currentFunctionContainer.InstanceIndex;

            // Row indexes are unique within a lane, so the dictionary Add below cannot meet a
            // duplicate key.
            List<FunctionContainer> availableTargets = FindAvailableTargets(currentFunctionContainer.SafetyFunctionTag);

            var functionContainerDictionary = new Dictionary<int, FunctionContainer>();
            foreach (var fc in availableTargets)
            {
                functionContainerDictionary.Add(fc.InstanceIndex, fc);
            }

            //From current ftarget
            for (int trackIndex = instanceIndex; consecutives.Count < count; trackIndex++)
            {
                // Stops at the first used or missing row; for example, with rows 5 and 6 free and
                // row 7 used, the forward run from 5 yields 5 and 6.
                if (!functionContainerDictionary.Keys.Contains(trackIndex))
                {
                    break;
                }

                consecutives.Add(functionContainerDictionary[trackIndex]);
            }

            //From previous one
            for (int trackIndex = instanceIndex - 1; consecutives.Count < count; trackIndex--)
            {
                // Runs only if the forward pass fell short; targets are inserted at the front, so
                // the list stays in ascending row order.
                if (!functionContainerDictionary.Keys.Contains(trackIndex))
                {
                    break;
                }

                consecutives.Insert(0, functionContainerDictionary[trackIndex]);
            }

            return consecutives;
        }

        /// <summary>
        /// Lowest-row free target of the lane, or null; PreCheckBeforeAddFB uses it as a yes/no
        /// test.
        /// </summary>
        private FunctionContainer FindFirstAvailableTarget(SafetyFunctionLane lane)
        {
            FunctionContainer availableFunctionContainer = null;

            var availableTargets = this.FindAvailableTargets(lane);
            if (availableTargets.Count > 0)
            {
                availableFunctionContainer = availableTargets.First();
            }

            return availableFunctionContainer;
        }

        private List<FunctionContainer> FindAvailableTargets(SafetyFunctionLane lane)
        {
            List<FunctionContainer> functionContainer = null;
            switch (lane)
            {
                case SafetyFunctionLane.Sum:
                    functionContainer = this.smfTargets_;
                    break;
                case SafetyFunctionLane.LLA:
                    functionContainer = this.llaTargets_;
                    break;
                case SafetyFunctionLane.LLB:
                    functionContainer = this.llbTargets_;
                    break;
                case SafetyFunctionLane.SOM:
                    functionContainer = this.sofTargets_;
                    break;
            }

            // For a lane other than the four listed, functionContainer stays null and this call
            // throws.
            return functionContainer.FindAll((uc) => uc.IsAvailable);
        }

        /// <summary>
        /// Takes the highlight back only when nothing is highlighted, for example when all targets
        /// were full; otherwise removing a block leaves the highlight where it is.
        /// </summary>
        private void container_RemoveFunctionBlockEvent(FunctionContainer fc)
        {
            if (HighlightedTarget == null)
            {
                HighlightedTarget = fc;

                this.RaiseEvent(new FunctionGroupSelectionChangedEventArgs(FunctionGroupSelectionChangedEvent, this, HighlightedTarget.SafetyFunctionTag));
            }
        }

        /// <summary>
        /// Unregisters the view model from the data manager and clears data contexts, so bindings
        /// of the blocks and of this control stop referring to the view model.
        /// </summary>
        public void CleanUp()
        {
            if (vm_ != null)
            {
                SLEDataMgr.RemoveEditorViewModel(vm_);
            }
            FunctionBlocks.ForEach((fb) => { fb.DataContext = null; });
            this.DataContext = null;
        }


        /// <summary>
        /// Get the title rectangle region of editor including the function target rows
        /// </summary>
        public Rect GetHeaderRectangle()
        {
            //Title Grid
            Point point = LablesGrid.TransformToAncestor(this).Transform(new Point(0, 0));
            // Spans the full width of this control with the label grid's height, starting at the
            // label grid's top-left corner in this control's coordinates.
            Rect rectangle1 = new Rect(point, new Size(this.ActualWidth, LablesGrid.ActualHeight));
            return rectangle1;
        }

        /// <summary>
        /// Get the list rectangle region of function target area, an function target row is a rectangle
        /// all the non blank row will be combined together, and the blank row will be in the seperated rectangle 
        /// </summary>
        public List<Rect> GetSplitRectangles(int rowCountOfOneGroup)
        {
            // Splits all rows into fixed-size groups. Example: 24 rows in groups of 10 give rows 0
            // to 9 and 10 to 19, and the remaining 4 rows give 20 to 23. A group size of 0 throws
            // on division.
            List<Rect> scaleRectanglesList = new List<Rect>();
            int count = smfCells_.Count / rowCountOfOneGroup;
            int i = 0;
            for (; i < count; i++)
            {
                int first = i * rowCountOfOneGroup;
                int second = (i + 1) * rowCountOfOneGroup - 1;
                scaleRectanglesList.Add(GetCombinationRectangle(first, second));
            }

            // The leftover rows that do not fill a whole group get one last, shorter rectangle.
            int remanent = smfCells_.Count % rowCountOfOneGroup;

            if (remanent != 0)
            {
                int second = i * rowCountOfOneGroup + remanent - 1;
                scaleRectanglesList.Add(GetCombinationRectangle(i * rowCountOfOneGroup, second));
            }

            return scaleRectanglesList;
        }

        /// <summary>
        /// Get the list rectangle region of function target area, an function target row is a rectangle
        /// the blank row will be removed and the non blank rows will be combined
        /// </summary>
        public List<Rect> GetScaledRectangles()
        {
            // One rectangle per run of adjacent non-blank rows; blank rows are not covered by any
            // rectangle.
            List<Rect> scaleRectanglesList = new List<Rect>();

            List<int> nonBlankRows = GetNonBlankRows();
            // Two rows count as adjacent when the second index is the first plus one; each
            // resulting pair's Key and Value are used as the first and last row of a run.
            var combinations = nonBlankRows.GetAdjacentValueRanges((r1, r2) => { return r2 == r1 + 1; });

            foreach (var combination in combinations)
            {
                scaleRectanglesList.Add(GetCombinationRectangle(combination.Key, combination.Value));
            }

            return scaleRectanglesList;
        }

        private Rect GetCombinationRectangle(int rowIndex1, int rowIndex2)
        {
            // The first row must not come after the second, or the error is logged and thrown.
            if (rowIndex1 > rowIndex2)
            {
                string errMsg = string.Format("The first row: {0} is bigger than the second row: {1}", rowIndex1, rowIndex2);
                Logger.Error(errMsg);
                throw new ArgumentException(errMsg);
            }

            Rect rectangle1 = GetRowRectangleRegion(rowIndex1);
            Rect rectangle2 = GetRowRectangleRegion(rowIndex2);
            // Joins the top-left of the first row's rectangle and the bottom-right of the last, so
            // every row between them is covered.
            Rect rectangle = new Rect(rectangle1.TopLeft, rectangle2.BottomRight);

            return rectangle;
        }

        /// <summary>
        /// Row bounds come from the SMF cell, which stretches to its Auto-height row; X is forced
        /// to 0 and the width to this control's width, so the rectangle spans every column.
        /// </summary>
        private Rect GetRowRectangleRegion(int index)
        {
            if (index < 0 || index >= smfCells_.Count)
            {
                string errMsg = string.Format("Not found such row, Index:{0}", index);

                Logger.Error(errMsg);
                throw new ArgumentOutOfRangeException(errMsg);
            }

            var sp = smfCells_[index];

            Point position = sp.TransformToAncestor(this).Transform(new Point(0, 0));

            Point point = new Point(0, position.Y);
            Rect rectangle = new Rect(point, new Size(this.ActualWidth, sp.ActualHeight));
            return rectangle;
        }

        //get non blank rows
        private List<int> GetNonBlankRows()
        {
            // Row indexes from 0 upward where at least one lane cell holds a function block.
            return GetRows((rowIndex) =>
            {
                return !IsBlankRow(rowIndex);
            });
        }

        //get blank rows
        private List<int> GetBlankRows()
        {
            return GetRows((rowIndex) =>
            {
                return IsBlankRow(rowIndex);
            });
        }

        //the range is [0,smfCells_.Count)
        private List<int> GetRows(Predicate<int> predicate)
        {
            // smfCells_.Count is used as the row count; the other cell lists have the same length.
            var rows = new List<int>();
            for (int i = 0; i < smfCells_.Count; i++)
            {
                if (predicate(i))
                {
                    rows.Add(i);
                }
            }

            return rows;
        }

        //check whether one row is blank row
        private bool IsBlankRow(int index)
        {
            // Checked against smfCells_ only, which is enough because ChangeRowsCount keeps all
            // four cell lists the same length.
            if (index < 0 || index >= smfCells_.Count)
            {
                string errMsg = string.Format("Not found such row, Index:{0}", index);
                Logger.Error(errMsg);
                throw new ArgumentOutOfRangeException(errMsg);
            }

            // A row is blank only when none of its four lane cells contains a function block;
            // terminals in columns 0 and 9 do not count.
            return !IsCellUsed(smfCells_[index]) && !IsCellUsed(llaCells_[index])
                && !IsCellUsed(llbCells_[index]) && !IsCellUsed(sofCells_[index]);
        }

        private bool IsCellUsed(StackPanel sp)
        {
            // Searches the visual tree below the cell, so a block inside a FunctionContainer, or a
            // pass-through placed directly in the cell, counts as used.
            FunctionBlockCtrl usedFB = sp.FindVisualChild<FunctionBlockCtrl>();

            return usedFB != null;
        }

        /// <summary>
        /// create a line name for auto test
        /// </summary>
        private string CreateLineName(ConnectLineVM lineVm)
        {
            // Returns an empty string unless both ends resolve to FunctionBlockVM parents whose
            // controls hold matching pin controls with the state suffix in their names.
            string lineName = string.Empty;

            try
            {
                var inputPinVm = lineVm.VMInput;
                var outputPinVm = lineVm.VMOutput;

                FunctionBlockVM inputBlockVm = inputPinVm.VMParent as FunctionBlockVM;
                FunctionBlockVM outputBlockVm = outputPinVm.VMParent as FunctionBlockVM;
                
                if(inputBlockVm != null && outputBlockVm != null)
                {
                    FunctionBlockCtrl inputBlockCtrl = GetFunctionBlock(inputBlockVm);
                    FunctionBlockCtrl outputBlockCtrl = GetFunctionBlock(outputBlockVm);

                    var inputPinCtrl = inputBlockCtrl.InputPinsList.Find((pin) => (pin.DataContext == inputPinVm));
                    var outputPinCtrl = outputBlockCtrl.OutputPinsList.Find((pin) => (pin.DataContext == outputPinVm));

                    if (inputPinCtrl != null && outputPinCtrl != null)
                    {
                        // Each pin name is cut at the first underscore followed by the state
                        // prefix, so a pin named PinA_ followed by that prefix and more text
                        // contributes PinA.
                        string indexOfPinState = "_" + AutoTestHelper.FBPinStatePropertyPrefix;
                        int inputIndex = inputPinCtrl.Name.IndexOf(indexOfPinState);
                        int outputIndex = outputPinCtrl.Name.IndexOf(indexOfPinState);

                        if (inputIndex != -1 && outputIndex != -1)
                        {
                            string inputName = inputPinCtrl.Name.Substring(0, inputIndex);
                            string outputName = outputPinCtrl.Name.Substring(0, outputIndex);

                            lineName = string.Format(AutoTestHelper.ConnectionLineNameFormat, inputName, outputName);
                        }

                    }
                }                
            }
            catch
            {
                // Any exception is only logged, and the empty name is returned, so a failure here
                // never stops a line from being drawn.
                Logger.ErrorFormat("Error occurs when generate the line name.");
            }

            return lineName;
        }

        #endregion
    }
}
