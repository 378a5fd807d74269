/*
 * Exposes a Windows Forms DataGridView to UI Automation by making the grid itself the fragment
 * root and the provider for the Grid, Selection, Table and Scroll patterns. WndProc answers
 * WM_GETOBJECT with this object, and UI Automation then walks the tree through Navigate and
 * GetEmbeddedFragmentRoots, which build new CommonDataGridViewHeader, CommonDataGridViewRow and
 * CommonDataGridViewCell wrappers on each call rather than caching them. Reads and writes of
 * control state are mostly wrapped in Invoke so that they run on the thread that owns the window
 * handle. Scrolling changes the scroll bar values directly and then posts a scroll message so that
 * the grid reacts. Dialog keys are also forwarded to an optional public callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUIAutoProvider
{
    public class CommonDataGridView : DataGridView, IRawElementProviderFragmentRoot, ISelectionProvider, IScrollProvider, ITableProvider, IGridProvider
    {
        /// <summary>
        /// Message that a client such as UI Automation sends to a window to ask it for an
        /// accessibility object.
        /// </summary>
        public const int WM_GETOBJECT = 0x003D;
        private const int WM_HSCROLL = 0x0114;
        private const int WM_VSCROLL = 0x0115;
        private const int SB_LINEUP = 0;
        private const int SB_LINELEFT = 0;
        private const int SB_LINEDOWN = 1;
        private const int SB_LINERIGHT = 1;
        private const int SB_PAGEUP = 2;
        private const int SB_PAGELEFT = 2;
        private const int SB_PAGEDOWN = 3;
        private const int SB_PAGERIGTH = 3;
        private const int SB_PAGETOP = 6;
        private const int SB_LEFT = 6;
        private const int SB_PAGEBOTTOM = 7;
        private const int SB_RIGHT = 7;
        private const int SB_ENDSCROLL = 8;
        /// <summary>
        /// Callback type for observers of dialog keys; it receives the key data before the grid
        /// handles the key itself.
        /// </summary>
        public delegate void ProcessToKeyHandler(Keys keyData);
        public ProcessToKeyHandler OnProcessToKeyHandler;

        /// <summary>
        /// Win32 SendMessage, used after a scroll bar's Value is changed in code so that the grid
        /// gets a WM_HSCROLL or WM_VSCROLL for that bar.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Only a WM_GETOBJECT request whose object id (lParam) is -25 is answered with this
        /// provider. Any other id, and every other message, goes to the normal DataGridView
        /// handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GETOBJECT)
            {
                if (m.LParam.ToInt64() == -25)
                {
                    m.Result = AutomationInteropProvider.ReturnRawElementProvider(Handle, m.WParam, m.LParam, this);
                    return;
                }
            }

            base.WndProc(ref m);
        }

        #region IRawElementProviderSimple

        /// <summary>
        /// The grid serves the Grid, Selection, Table and Scroll patterns itself. Returning null
        /// for any other pattern tells UI Automation that the pattern is not supported.
        /// </summary>
        object IRawElementProviderSimple.GetPatternProvider(int patternId)
        {
            if (patternId.Equals(GridPatternIdentifiers.Pattern.Id) ||
                patternId.Equals(SelectionPatternIdentifiers.Pattern.Id) ||
                patternId.Equals(TablePatternIdentifiers.Pattern.Id) ||
                patternId.Equals(ScrollPatternIdentifiers.Pattern.Id))
            {
                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Name and AutomationId both return the control's Name, so an empty Name leaves the
        /// element with no name and no id. Returning null means this provider does not supply the
        /// property, so UI Automation can take it from the host provider instead.
        /// </summary>
        object IRawElementProviderSimple.GetPropertyValue(int propertyId)
        {
            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                return ControlType.DataGrid.Id;
            }
            else if (propertyId == AutomationElementIdentifiers.NameProperty.Id || propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
            {
                return this.Name;
            }
            else if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
            {
                bool canFocus = false;

                // Invoke runs synchronously on the control's thread, so canFocus already holds the
                // answer when it is returned on the next line.
                Invoke((MethodInvoker)(() => canFocus = CanFocus));

                return canFocus;
            }
            else if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                return this.GetType().ToString();
            }
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            {
                return this.Enabled;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the window handle on the owning thread and wraps it as the host provider.
        /// Properties this provider does not supply can then come from the standard window
        /// provider.
        /// </summary>
        IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
        {
            get
            {
                IntPtr hwnd = IntPtr.Zero;

                Invoke((MethodInvoker)(() => hwnd = Handle));

                return AutomationInteropProvider.HostProviderFromHandle(hwnd);
            }
        }

        ProviderOptions IRawElementProviderSimple.ProviderOptions
        {
            get
            {
                return ProviderOptions.ServerSideProvider;
            }
        }

        #endregion

        #region IRawElementProviderFragment

        Rect IRawElementProviderFragment.BoundingRectangle
        {
            get
            {
                return Rect.Empty;
            }
        }

        IRawElementProviderFragmentRoot IRawElementProviderFragment.FragmentRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns the header wrapper first and then one row wrapper per row, in Rows order. For
        /// example, a grid with 3 rows gives 4 elements, and the array is rebuilt on every call.
        /// </summary>
        IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots()
        {
            List<IRawElementProviderSimple> elements = new List<IRawElementProviderSimple>();

            elements.Add(new CommonDataGridViewHeader(this));

            foreach (DataGridViewRow row in Rows)
            {
                elements.Add(new CommonDataGridViewRow(this, row));
            }

            return elements.ToArray();
        }

        int[] IRawElementProviderFragment.GetRuntimeId()
        {
            return null;
        }

        /// <summary>
        /// Only FirstChild and LastChild are answered. The first child is always the column header
        /// wrapper, and the last child is the last row, or null when the grid has no rows. Row
        /// wrappers supply sibling navigation themselves and lead back to the header from row 0.
        /// </summary>
        IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
        {
            switch (direction)
            {
                case NavigateDirection.FirstChild:
                    return new CommonDataGridViewHeader(this);
                case NavigateDirection.LastChild:
                    if (RowCount > 0)
                    {
                        return new CommonDataGridViewRow(this, Rows[Rows.Count - 1]);
                    }
                    break;
            }

            return null;
        }

        void IRawElementProviderFragment.SetFocus()
        {
            Invoke((MethodInvoker)(() =>
            {
                if (CanFocus)
                {
                    Focus();
                }
            }));
        }

        #endregion

        #region IRawElementProviderFragmentRoot

        /// <summary>
        /// UI Automation passes screen coordinates, and they are converted to client coordinates
        /// before testing rows. The first row whose displayed rectangle contains the point is
        /// returned. Rows that are not displayed have an empty rectangle and cannot match, so a
        /// point over headers or empty space gives null.
        /// </summary>
        IRawElementProviderFragment IRawElementProviderFragmentRoot.ElementProviderFromPoint(double x, double y)
        {
            CommonDataGridViewRow returnRow = null;

            Invoke((MethodInvoker)(() =>
            {
                System.Drawing.Point screenPoint = new System.Drawing.Point((int)x, (int)y);
                screenPoint = this.PointToClient(screenPoint);
                foreach (DataGridViewRow row in Rows)
                {
                    if (GetRowDisplayRectangle(row.Index, false).Contains(screenPoint))
                    {
                        returnRow = new CommonDataGridViewRow(this, row);
                        break;
                    }
                }
            }));

            return returnRow;
        }

        /// <summary>
        /// Reports the grid's current row as the focused element, in a new wrapper on each call.
        /// </summary>
        IRawElementProviderFragment IRawElementProviderFragmentRoot.GetFocus()
        {
            return new CommonDataGridViewRow(this, CurrentRow);
        }

        #endregion

        #region IGridProvider

        int IGridProvider.ColumnCount
        {
            get
            {
                return Columns.Count;
            }
        }

        /// <summary>
        /// Only an index at or past the end is rejected. For example, with 5 rows, row 5 throws
        /// ArgumentException while row 4 is accepted. The cell wrapper is given a new row wrapper
        /// as its parent.
        /// </summary>
        IRawElementProviderSimple IGridProvider.GetItem(int row, int column)
        {
            if (Rows.Count <= row)
            {
                throw new ArgumentException("Invalid row index specified.");
            }

            if (Columns.Count <= column)
            {
                throw new ArgumentException("Invalid column index spceified.");
            }

            return new CommonDataGridViewCell(this, new CommonDataGridViewRow(this, Rows[row]),
                Rows[row].Cells[column]);
        }

        int IGridProvider.RowCount
        {
            get
            {
                return RowCount;
            }
        }

        #endregion

        #region ISelectionProvider

        bool ISelectionProvider.CanSelectMultiple
        {
            get
            {
                return this.MultiSelect;
            }
        }

        /// <summary>
        /// Only rows in SelectedRows are reported, so cells that are selected without their whole
        /// row being selected do not appear in the result.
        /// </summary>
        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            List<IRawElementProviderSimple> rows = new List<IRawElementProviderSimple>();

            foreach (DataGridViewRow selectedRow in SelectedRows)
            {
                rows.Add(new CommonDataGridViewRow(this, selectedRow));
            }

            return rows.ToArray();
        }

        bool ISelectionProvider.IsSelectionRequired
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region IScrollProvider

        /// <summary>
        /// The grid counts as scrollable on an axis only when that scroll bar exists and its
        /// Maximum is above zero. Both Scroll and SetScrollPercent check this first.
        /// </summary>
        bool IScrollProvider.HorizontallyScrollable
        {
            get
            {
                return HorizontalScrollBar == null ? false : HorizontalScrollBar.Maximum > 0;
            }
        }

        /// <summary>
        /// Measures where the visible range ends, not where it starts. For example, with 10
        /// columns, first scrolling column 2 and 4 fully displayed columns, the result is (4 + 2) *
        /// 100 / 10 = 60. The value -1 is returned when the grid cannot scroll sideways.
        /// </summary>
        double IScrollProvider.HorizontalScrollPercent
        {
            get
            {
                if (((IScrollProvider)this).HorizontallyScrollable)
                {
                    return (DisplayedColumnCount(true) + FirstDisplayedScrollingColumnIndex) * 100.0 / ColumnCount;
                }

                return -1.0;
            }
        }

        /// <summary>
        /// The share of columns fully shown. For example, 4 of 10 columns gives 40, and a grid that
        /// cannot scroll reports the whole view, 100.
        /// </summary>
        double IScrollProvider.HorizontalViewSize
        {
            get
            {
                if (!((IScrollProvider)this).HorizontallyScrollable || HorizontalScrollBar.Maximum == 0)
                {
                    return 100.0;
                }

                return DisplayedColumnCount(true) * 100.0 / ColumnCount;
            }
        }

        bool IScrollProvider.VerticallyScrollable
        {
            get
            {
                return VerticalScrollBar == null ? false : VerticalScrollBar.Maximum > 0;
            }
        }

        /// <summary>
        /// Same formula as the horizontal case, using rows. For example, first displayed row 20, 10
        /// fully shown rows and 100 rows gives 30.
        /// </summary>
        double IScrollProvider.VerticalScrollPercent
        {
            get
            {
                if (((IScrollProvider)this).VerticallyScrollable)
                {
                    return (DisplayedRowCount(true) + FirstDisplayedScrollingRowIndex) * 100.0 / RowCount;
                }

                return -1.0;
            }
        }

        double IScrollProvider.VerticalViewSize
        {
            get
            {
                if (!((IScrollProvider)this).VerticallyScrollable || VerticalScrollBar.Maximum == 0)
                {
                    return 100.0;
                }

                return DisplayedRowCount(true) * 100.0 / RowCount;
            }
        }

        /// <summary>
        /// If either requested axis cannot scroll, the call returns with neither axis moved. Each
        /// step is applied only when it keeps Value within Minimum..Maximum, so it is never
        /// clamped. For example, Value 95, SmallChange 10 and Maximum 100 leaves Value at 95.
        /// </summary>
        void IScrollProvider.Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            if (!Enabled)
            {
                throw new ElementNotEnabledException();
            }

            bool setHorizontalValue = horizontalAmount != ScrollAmount.NoAmount;
            bool setVerticalValue = verticalAmount != ScrollAmount.NoAmount;

            if ((setHorizontalValue && !((IScrollProvider)this).HorizontallyScrollable) ||
                (setVerticalValue && !((IScrollProvider)this).VerticallyScrollable))
            {
                return;
            }

            switch (horizontalAmount)
            {
                case ScrollAmount.SmallIncrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (HorizontalScrollBar.Value + HorizontalScrollBar.SmallChange <= HorizontalScrollBar.Maximum)
                        {
                            HorizontalScrollBar.Value += HorizontalScrollBar.SmallChange;
                            // Setting Value alone does not move the grid's content. The
                            // SB_ENDSCROLL message, with the scroll bar's handle as lParam, tells
                            // the grid that this bar has scrolled.
                            SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                        }
                    }));
                    break;
                case ScrollAmount.LargeIncrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (HorizontalScrollBar.Value + HorizontalScrollBar.LargeChange <= HorizontalScrollBar.Maximum)
                        {
                            HorizontalScrollBar.Value += HorizontalScrollBar.LargeChange;
                        }
                        SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.SmallDecrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (HorizontalScrollBar.Value - HorizontalScrollBar.SmallChange >= HorizontalScrollBar.Minimum)
                        {
                            HorizontalScrollBar.Value -= HorizontalScrollBar.SmallChange;
                        }
                        SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.LargeDecrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (HorizontalScrollBar.Value - HorizontalScrollBar.LargeChange >= HorizontalScrollBar.Minimum)
                        {
                            HorizontalScrollBar.Value -= HorizontalScrollBar.LargeChange;
                        }
                        SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                    }));
                    break;
            }

            switch (verticalAmount)
            {
                case ScrollAmount.SmallIncrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (VerticalScrollBar.Value + VerticalScrollBar.SmallChange <= VerticalScrollBar.Maximum)
                        {
                            VerticalScrollBar.Value += VerticalScrollBar.SmallChange;
                        }
                        SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.LargeIncrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (VerticalScrollBar.Value + VerticalScrollBar.LargeChange <= VerticalScrollBar.Maximum)
                        {
                            VerticalScrollBar.Value += VerticalScrollBar.LargeChange;
                            SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                        }
                    }));
                    break;
                case ScrollAmount.SmallDecrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (VerticalScrollBar.Value - VerticalScrollBar.SmallChange >= VerticalScrollBar.Minimum)
                        {
                            VerticalScrollBar.Value -= VerticalScrollBar.SmallChange;
                        }
                        SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.LargeDecrement:
                    Invoke((MethodInvoker)(() =>
                    {
                        if (VerticalScrollBar.Value - VerticalScrollBar.LargeChange >= VerticalScrollBar.Minimum)
                        {
                            VerticalScrollBar.Value -= VerticalScrollBar.LargeChange;
                        }
                        SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                    }));
                    break;
            }
        }

        /// <summary>
        /// A value of -1.0 for an axis means leave it unchanged. If a requested axis cannot scroll,
        /// or a given percent lies outside 0..100, the call returns with nothing changed.
        /// </summary>
        void IScrollProvider.SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            if (!Enabled)
            {
                throw new ElementNotEnabledException();
            }

            bool setHorizontalValue = horizontalPercent != -1.0;
            bool setVerticalValue = verticalPercent != -1.0;

            if ((setHorizontalValue && !((IScrollProvider)this).HorizontallyScrollable) ||
                (setVerticalValue && !((IScrollProvider)this).VerticallyScrollable))
            {
                return;
            }

            // If one or the other was passed in, check the values
            if (setHorizontalValue &&
                (horizontalPercent < 0.0 || horizontalPercent > 100.0))
            {
                return;
            }

            if (setVerticalValue &&
                (verticalPercent < 0.0 || verticalPercent > 100.0))
            {
                return;
            }

            if (setHorizontalValue)
            {
                Invoke((MethodInvoker)(() =>
                {
                    // Both the bar and the first displayed column are set from the same percent.
                    // For example, 50 percent with Maximum 200 gives Value 100, and with 11
                    // columns gives first column (10 * 50) / 100 = 5.
                    HorizontalScrollBar.Value = (int)(HorizontalScrollBar.Maximum * (horizontalPercent / 100));
                    FirstDisplayedScrollingColumnIndex = (int)(((ColumnCount - 1) * horizontalPercent) / 100);
                }));
            }

            if (setVerticalValue)
            {
                Invoke((MethodInvoker)(() =>
                {
                    VerticalScrollBar.Value = (int)(VerticalScrollBar.Maximum * (verticalPercent / 100));
                    // The percent maps onto row indexes 0..RowCount-1. For example, 25 percent of
                    // 21 rows gives first displayed row (20 * 0.25) = 5.
                    FirstDisplayedScrollingRowIndex = (int)(((RowCount - 1) * (verticalPercent / 100)));
                }));
            }
        }

        #endregion

        #region ITableProvider

        RowOrColumnMajor ITableProvider.RowOrColumnMajor
        {
            get
            {
                return RowOrColumnMajor.ColumnMajor;
            }
        }

        /// <summary>
        /// The whole column header area is reported as a single header element, not one element per
        /// column.
        /// </summary>
        IRawElementProviderSimple[] ITableProvider.GetColumnHeaders()
        {
            List<IRawElementProviderSimple> headers = new List<IRawElementProviderSimple>();

            headers.Add(new CommonDataGridViewHeader(this));

            return headers.ToArray();
        }

        /// <summary>
        /// Null tells UI Automation that the table has no row headers.
        /// </summary>
        IRawElementProviderSimple[] ITableProvider.GetRowHeaders()
        {
            return null;
        }

        #endregion

        #region ProcessToKeyHandling

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:Do not indirectly expose methods with link demands", Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        [System.Security.SecuritySafeCritical]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (OnProcessToKeyHandler != null)
            {
                OnProcessToKeyHandler(keyData);
            }

            return base.ProcessDialogKey(keyData);
        }

        #endregion
    }
}
