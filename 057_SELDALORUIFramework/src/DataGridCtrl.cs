/*
 * Extends the WinForms data grid so UI Automation clients see it as a data grid element with grid,
 * table, selection and scroll patterns. WndProc answers the automation root request with the grid
 * itself. The grid then acts as fragment root and builds fresh DataGridCtrlHeader, DataGridCtrlRow
 * and DataGridCtrlCell wrappers on each request. Automation calls can arrive off the UI thread, so
 * work that needs the handle or the scroll bars goes through Invoke, which blocks until the UI
 * thread has run it. Scroll requests move the scroll bars directly and then send the grid an
 * end-scroll message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    public class DataGridCtrl : DataGridView, IRawElementProviderFragmentRoot, IRawElementProviderFragment,
        IRawElementProviderSimple, ISelectionProvider, IScrollProvider, ITableProvider, IGridProvider
    {

        /// <summary>
        /// Win32 SendMessage, used to deliver scroll messages synchronously to the grid window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Message UI Automation sends to a window to request its provider.
        /// </summary>
        public const int WM_GETOBJECT = 0x003D;
        private const int WM_HSCROLL = 0x0114;
        private const int WM_VSCROLL = 0x0115;
        /// <summary>
        /// Horizontal and vertical scroll codes share values, hence the paired names.
        /// </summary>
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

        [Browsable(false)]
        public int MinHeightForNoScrollbar
        {
            get
            {
                // Height needed to show all visible rows without a vertical scroll bar: the header
                // height when headers are shown, plus all visible rows, plus 2 pixels. Example: a
                // 23-pixel header and three 22-pixel rows give 23 + 66 + 2 = 91.
                int retVal = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
                retVal += Rows.GetRowsHeight(DataGridViewElementStates.Visible);
                retVal += 2; // account to add for hightlight on the row
                return retVal;
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_GETOBJECT)
            {
                // Only the root object request is answered with this provider; every other object
                // id falls through to the base handling.
                if (m.LParam.ToInt64() == AutomationInteropProvider.RootObjectId)
                {
                    m.Result = AutomationInteropProvider.ReturnRawElementProvider(this.Handle, m.WParam, m.LParam, this);
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
        {
            get
            {
                IntPtr hwnd = IntPtr.Zero;
                // Handle is read on the UI thread through Invoke; the host provider built from it
                // supplies the window-level defaults for this element.
                this.Invoke(new MethodInvoker(() => hwnd = Handle));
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

        object IRawElementProviderSimple.GetPatternProvider(int patternId)
        {
            object retVal = null;
            // The grid itself implements all four supported patterns; any other pattern id returns
            // null.
            if (patternId.Equals(GridPatternIdentifiers.Pattern.Id)
                    || patternId.Equals(SelectionPatternIdentifiers.Pattern.Id)
                    || patternId.Equals(TablePatternIdentifiers.Pattern.Id)
                    || patternId.Equals(ScrollPatternIdentifiers.Pattern.Id))
                retVal = this;
            return retVal;

        }

        object IRawElementProviderSimple.GetPropertyValue(int propertyId)
        {
            object retVal = null;
            // Name serves as both the display name and the automation id; properties not listed
            // return null, so the host provider's defaults apply.
            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
                retVal = ControlType.DataGrid.Id;
            else if (propertyId == AutomationElementIdentifiers.NameProperty.Id ||
                    propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
                retVal = Name;
            else if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
            {
                bool canFocus = false;
                // CanFocus is read on the UI thread because automation queries can come from other
                // threads.
                this.Invoke(new MethodInvoker(() => { canFocus = CanFocus; }));
                retVal = canFocus;
            }
            else if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
                retVal = this.GetType().ToString();
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
                retVal = Enabled;
            return retVal;

        }

        Rect IRawElementProviderFragment.BoundingRectangle
        {
            get { return Rect.Empty; }
        }

        IRawElementProviderFragmentRoot IRawElementProviderFragment.FragmentRoot
        {
            get { return this; }
        }

        IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots()
        {
            // The column header wrapper comes first, then one wrapper per row in Rows order; a
            // grid with no rows yields only the header.
            List<IRawElementProviderSimple> retVal = new List<IRawElementProviderSimple>();
            retVal.Add(new DataGridCtrlHeader(this));
            foreach (DataGridViewRow row in Rows)
            {
                retVal.Add(new DataGridCtrlRow(this, row));
            }
            return retVal.ToArray();
        }

        int[] IRawElementProviderFragment.GetRuntimeId()
        {
            return null;
        }

        IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
        {
            // Only child navigation is handled: FirstChild is always the header, and LastChild is
            // the final row, or null when there are no rows. Parent and sibling directions return
            // null.
            switch (direction)
            {
                case NavigateDirection.FirstChild:
                    return new DataGridCtrlHeader(this);
                case NavigateDirection.LastChild:
                    if (RowCount > 0)
                    {
                        return new DataGridCtrlRow(this, Rows[Rows.Count - 1]);
                    }
                    break;
                default:
                    break;
            }
            return null;
        }

        void IRawElementProviderFragment.SetFocus()
        {
            this.Invoke(new MethodInvoker(() =>
            {
                if (this.CanFocus)
                    this.Focus();
            }));
        }

        IRawElementProviderFragment IRawElementProviderFragmentRoot.ElementProviderFromPoint(double x, double y)
        {
            DataGridCtrlRow returnRow = null; 
            this.Invoke(new MethodInvoker(() => {
                // Automation supplies screen coordinates; they are truncated to ints and converted
                // to client coordinates before the rows are hit-tested.
                System.Drawing.Point clietPoint = new System.Drawing.Point((int)x, (int)y);
                clietPoint = PointToClient(clietPoint);
                // The first row whose display rectangle contains the point wins; a point over the
                // header or over empty space leaves the result null.
                foreach(DataGridViewRow row in Rows)
                {
                    if(this.GetRowDisplayRectangle(row.Index, false).Contains(clietPoint))
                    {
                        returnRow = new DataGridCtrlRow(this, row);
                        break;
                    }
                }
            }));
            return returnRow;

        }

        IRawElementProviderFragment IRawElementProviderFragmentRoot.GetFocus()
        {
            // Wraps CurrentRow as it is, which is the row holding the current cell.
            return new DataGridCtrlRow(this, CurrentRow);
        }

        int IGridProvider.ColumnCount
        {
            get { return Columns.Count; }
        }

        int IGridProvider.RowCount
        {
            get { return RowCount; }
        }

        IRawElementProviderSimple IGridProvider.GetItem(int row, int column)
        {
            // Only upper bounds are checked here; a negative index reaches the Rows or Cells
            // indexer and fails there with that indexer's exception.
            if (row >= Rows.Count)
                throw new ArgumentException("Invalid row index specified.");
            if (column >= Columns.Count)
                throw new ArgumentException("Invalid column index spceified.");
            return new DataGridCtrlCell(this, new DataGridCtrlRow(this, Rows[row]), Rows[row].Cells[column]);
        }

        bool ISelectionProvider.CanSelectMultiple
        {
            // Mirrors MultiSelect, so automation sees multiple selection only when the grid allows
            // it.
            get { return MultiSelect; }
        }

        bool ISelectionProvider.IsSelectionRequired
        {
            get { return false; }
        }

        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            List<IRawElementProviderSimple> retVal = new List<IRawElementProviderSimple>();
            // Built from SelectedRows, so only whole-row selections are reported; with nothing
            // selected the result is an empty array.
            foreach (DataGridViewRow row in SelectedRows)
            {
                retVal.Add(new DataGridCtrlRow(this, row));
            }
            return retVal.ToArray();
        }

        bool IScrollProvider.HorizontallyScrollable
        {
            get
            {
                // Scrollable only when the bar exists and has a positive Maximum.
                return (HorizontalScrollBar != null) && (HorizontalScrollBar.Maximum > 0);
            }
        }

        double IScrollProvider.HorizontalScrollPercent
        {
            get
            {
                if (((IScrollProvider)this).HorizontallyScrollable)
                    return (double)((DisplayedColumnCount(true) + FirstDisplayedScrollingColumnIndex) * 100.00 / ColumnCount);
                return -1;
            }
        }

        double IScrollProvider.HorizontalViewSize
        {
            get
            {
                // Share of columns fully displayed, or 100 when the grid cannot scroll this way; 4
                // of 10 columns gives 40.
                if (!((IScrollProvider)this).HorizontallyScrollable || HorizontalScrollBar.Maximum == 0)
                    return 100.0;
                return (double)((DisplayedColumnCount(true) * 100.00) / ColumnCount);
            }
        }

        bool IScrollProvider.VerticallyScrollable
        {
            get { return (VerticalScrollBar != null) && VerticalScrollBar.Maximum > 0; }
        }

        double IScrollProvider.VerticalScrollPercent
        {
            get
            {
                if (((IScrollProvider)this).VerticallyScrollable)
                    return (double)((DisplayedRowCount(true) + FirstDisplayedScrollingRowIndex) * 100.00 / RowCount);
                return -1;
            }
        }

        double IScrollProvider.VerticalViewSize
        {
            get
            {
                if (!((IScrollProvider)this).VerticallyScrollable || VerticalScrollBar.Maximum == 0)
                    return 100.0;
                // 10 of 50 rows fully shown gives 20.
                return (double)(DisplayedRowCount(true) * 100.00 / RowCount);
            }
        }

        void IScrollProvider.Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            // A disabled grid rejects scrolling with the standard automation exception.
            if (!Enabled)
                throw new ElementNotEnabledException();

            bool xScrolling = (horizontalAmount != ScrollAmount.NoAmount);
            bool yScrolling = (verticalAmount != ScrollAmount.NoAmount);

            // If either requested axis cannot scroll, the whole request is dropped, including the
            // other axis.
            if ((xScrolling && !((IScrollProvider)this).HorizontallyScrollable)
                  || (yScrolling && !((IScrollProvider)this).VerticallyScrollable))
                return;

            switch (horizontalAmount)
            {
                case ScrollAmount.SmallIncrement:
                    // Invoke blocks until the UI thread has applied the change, so Scroll returns
                    // only after the bar has moved.
                    Invoke(new MethodInvoker(() =>
                    {
                        // The bar moves only if the step stays within Maximum. In this case and in
                        // vertical LargeIncrement, the end-scroll message is sent only after a
                        // move; the other six cases send it whether or not the bar moved.
                        if (HorizontalScrollBar.Value + HorizontalScrollBar.SmallChange <= HorizontalScrollBar.Maximum)
                        {
                            HorizontalScrollBar.Value += HorizontalScrollBar.SmallChange;
                            // Value was set directly on the bar, so this message tells the grid
                            // window about the new scroll position.
                            SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                        }
                    }));
                    break;
                case ScrollAmount.LargeIncrement:
                    Invoke(new MethodInvoker(() =>
                    {
                        // Example: Value 90, LargeChange 20 and Maximum 100 give 110 > 100, so the
                        // bar stays at 90.
                        if (HorizontalScrollBar.Value + HorizontalScrollBar.LargeChange <= HorizontalScrollBar.Maximum)
                            HorizontalScrollBar.Value += HorizontalScrollBar.LargeChange;
                        SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.SmallDecrement:
                    Invoke(new MethodInvoker(() =>
                    {
                        if (HorizontalScrollBar.Value - HorizontalScrollBar.SmallChange >= HorizontalScrollBar.Minimum)
                            HorizontalScrollBar.Value -= HorizontalScrollBar.SmallChange;
                        SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.LargeDecrement:
                    Invoke(new MethodInvoker(() =>
                    {
                        if (HorizontalScrollBar.Value - HorizontalScrollBar.LargeChange >= HorizontalScrollBar.Minimum)
                            HorizontalScrollBar.Value -= HorizontalScrollBar.LargeChange;
                        SendMessage(Handle, WM_HSCROLL, (IntPtr)SB_ENDSCROLL, HorizontalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.NoAmount:
                default:
                    break;
            }
            switch (verticalAmount)
            {
                case ScrollAmount.SmallIncrement:
                    Invoke(new MethodInvoker(() =>
                    {
                        if (VerticalScrollBar.Value + VerticalScrollBar.SmallChange <= VerticalScrollBar.Maximum)
                            VerticalScrollBar.Value += VerticalScrollBar.SmallChange;
                        SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.LargeIncrement:
                    Invoke(new MethodInvoker(() =>
                    {
                        if (VerticalScrollBar.Value + VerticalScrollBar.LargeChange <= VerticalScrollBar.Maximum)
                        {
                            VerticalScrollBar.Value += VerticalScrollBar.LargeChange;
                            SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                        }
                    }));
                    break;
                case ScrollAmount.SmallDecrement:
                    Invoke(new MethodInvoker(() =>
                    {
                        if (VerticalScrollBar.Value - VerticalScrollBar.SmallChange >= VerticalScrollBar.Minimum)
                            VerticalScrollBar.Value -= VerticalScrollBar.SmallChange;
                        SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.LargeDecrement:
                    Invoke(new MethodInvoker(() =>
                    {
                        if (VerticalScrollBar.Value - VerticalScrollBar.LargeChange >= VerticalScrollBar.Minimum)
                            VerticalScrollBar.Value -= VerticalScrollBar.LargeChange;
                        SendMessage(Handle, WM_VSCROLL, (IntPtr)SB_ENDSCROLL, VerticalScrollBar.Handle);
                    }));
                    break;
                case ScrollAmount.NoAmount:
                default:
                    break;
            }
        }

        void IScrollProvider.SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            if (!Enabled)
                throw new ElementNotEnabledException();
            // -1 means leave that axis alone; any other value requests a move.
            bool xScrolling = (horizontalPercent != -1);
            bool yScrolling = (verticalPercent != -1);

            if ((xScrolling && !((IScrollProvider)this).HorizontallyScrollable)
                  || (yScrolling && !((IScrollProvider)this).VerticallyScrollable))
                return;

            // Values over 100 are rejected even for an axis that is not moving, while negatives
            // are rejected only for a moving axis. So -1 skips the axis, and -5 drops the whole
            // call.
            if ((xScrolling && horizontalPercent < 0) || horizontalPercent > 100.0)
                return;
            if ((yScrolling && verticalPercent < 0) || verticalPercent > 100.0)
                return;

            if (xScrolling)
            {
                Invoke(new MethodInvoker(() =>
                {
                    // Both the bar and the first displayed column are set from the percent, with
                    // truncation. With Maximum 200, 11 columns and 50 percent, Value becomes 100
                    // and column 5 becomes the first shown.
                    HorizontalScrollBar.Value = (int)(HorizontalScrollBar.Maximum * (horizontalPercent / 100.0));
                    FirstDisplayedScrollingColumnIndex = (int)((ColumnCount - 1) * horizontalPercent / 100.0);
                }));
            }
            if (yScrolling)
            {
                Invoke(new MethodInvoker(() =>
                {
                    // Rows follow the same mapping, using RowCount - 1.
                    VerticalScrollBar.Value = (int)(VerticalScrollBar.Maximum * (verticalPercent / 100.0));
                    FirstDisplayedScrollingRowIndex = (int)((RowCount - 1) * (verticalPercent / 100.0));
                }));
            }
        }

        RowOrColumnMajor ITableProvider.RowOrColumnMajor
        {
            // Always reported as column-major.
            get { return RowOrColumnMajor.ColumnMajor; }
        }

        IRawElementProviderSimple[] ITableProvider.GetColumnHeaders()
        {
            // A single header wrapper stands for all column headers.
            return new List<IRawElementProviderSimple>() { new DataGridCtrlHeader(this) }.ToArray();
        }

        IRawElementProviderSimple[] ITableProvider.GetRowHeaders()
        {
            // No row headers are exposed; the result is null whether or not the grid shows them.
            return null;
        }
    }
}
