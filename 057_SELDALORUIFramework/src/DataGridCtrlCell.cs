using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// Wraps one cell of a grid row for UI Automation: its place in the grid and its value.
    /// </summary>
    internal class DataGridCtrlCell : IRawElementProviderFragment, IGridItemProvider, IValueProvider
    {
        private DataGridCtrl _grid;
        private DataGridCtrlRow _row;
        private DataGridViewCell _cell;

        public DataGridCtrlCell(DataGridCtrl grid, DataGridCtrlRow row, DataGridViewCell cell)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            _grid = grid;
            _row = row;
            _cell = cell;
        }

        #region IRawElementProviderFragment

        Rect IRawElementProviderFragment.BoundingRectangle
        {
            get
            {
                // A cell scrolled out of view reports Rect.Empty and, below, IsOffscreen true.
                if (_cell.Displayed)
                {
                    System.Drawing.Rectangle myRect = System.Drawing.Rectangle.Empty;
                    System.Drawing.Point location = System.Drawing.Point.Empty;

                    // UI Automation calls arrive on other threads, so the grid is read on its own
                    // thread. Invoke waits, so both locals are set before they are used below.
                    _grid.Invoke((MethodInvoker)(() =>
                    {
                        myRect = _grid.GetCellDisplayRectangle(_cell.ColumnIndex, _cell.RowIndex, false);
                        // UI Automation expects screen coordinates, so the client-relative cell
                        // origin is converted.
                        location = _grid.PointToScreen(myRect.Location);
                    }));

                    return new Rect(location.X, location.Y, myRect.Width, myRect.Height);
                }

                return Rect.Empty;
            }
        }

        IRawElementProviderFragmentRoot IRawElementProviderFragment.FragmentRoot
        {
            get
            {
                return _row;
            }
        }

        IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots()
        {
            return null;
        }

        int[] IRawElementProviderFragment.GetRuntimeId()
        {
            // The id holds the cell's current row and column index, so it changes when rows are
            // inserted, removed or sorted. It follows the same layout as the header's {3, -1}.
            return new[] { 3, _cell.RowIndex, _cell.ColumnIndex };
        }

        IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
        {
            DataGridViewCellCollection cells = _grid.Rows[_cell.RowIndex].Cells;
            switch (direction)
            {
                case NavigateDirection.NextSibling:
                    // Navigation does not wrap: the last cell has no next sibling and the first
                    // has no previous one. The cell has no children.
                    if (_cell.ColumnIndex < cells.Count - 1)
                    {
                        // Each navigation builds a new wrapper. Clients tell cells apart by the
                        // runtime id, not by the object.
                        return new DataGridCtrlCell(_grid, _row, cells[_cell.ColumnIndex + 1]);
                    }
                    break;
                case NavigateDirection.PreviousSibling:
                    if (_cell.ColumnIndex > 0)
                    {
                        return new DataGridCtrlCell(_grid, _row, cells[_cell.ColumnIndex - 1]);
                    }
                    break;
                case NavigateDirection.Parent:
                    // The parent is the row wrapper given to the constructor, the same object as
                    // FragmentRoot.
                    return _row;
            }

            return null;
        }

        void IRawElementProviderFragment.SetFocus()
        {
            _grid.Invoke((MethodInvoker)(() =>
            {
                _grid.Focus();
                // The grid gets focus first, then the cell is made current.
                _grid.CurrentCell = _cell;
            }));
        }

        #endregion

        #region IRawElementProviderSimple

        object IRawElementProviderSimple.GetPatternProvider(int patternId)
        {
            // Only the grid item and value patterns are offered. All other pattern requests get
            // null.
            if (patternId.Equals(GridItemPatternIdentifiers.Pattern.Id) ||
                patternId.Equals(ValuePatternIdentifiers.Pattern.Id))
            {
                return this;
            }

            return null;
        }

        object IRawElementProviderSimple.GetPropertyValue(int propertyId)
        {
            if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
            {
                return true;
            }
            else if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                return this.GetType().ToString();
            }
            else if (propertyId == AutomationElementIdentifiers.LocalizedControlTypeProperty.Id ||
                propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                return ControlType.Custom.Id;
            }
            else if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            {
                // The name is the column header text, so all cells of one column share a name.
                return _grid.Columns[_cell.ColumnIndex].HeaderText;
            }
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            {
                // The enabled state is taken from the grid's own provider, so every cell follows
                // the grid.
                IRawElementProviderSimple element = _grid;
                return (bool)element.GetPropertyValue(AutomationElementIdentifiers.IsEnabledProperty.Id);
            }
            else if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
            {
                return !_cell.Displayed;
            }
            else
            {
                return null;
            }
        }

        IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
        {
            get
            {
                return null;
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

        #region IGridItemProvider

        int IGridItemProvider.Column
        {
            get
            {
                return _cell.ColumnIndex;
            }
        }

        /// <summary>
        /// Spans are always 1 because each wrapper stands for exactly one cell.
        /// </summary>
        int IGridItemProvider.ColumnSpan
        {
            get
            {
                return 1;
            }
        }

        IRawElementProviderSimple IGridItemProvider.ContainingGrid
        {
            get
            {
                return _grid;
            }
        }

        int IGridItemProvider.Row
        {
            get
            {
                return _cell.RowIndex;
            }
        }

        int IGridItemProvider.RowSpan
        {
            get
            {
                return 1;
            }
        }

        #endregion

        #region IValueProvider

        bool IValueProvider.IsReadOnly
        {
            get
            {
                return _cell.ReadOnly;
            }
        }

        /// <summary>
        /// Sets the cell's value as text; a read-only cell refuses.
        /// </summary>
        void IValueProvider.SetValue(string value)
        {
            // The check runs on the calling thread, so a read-only cell throws before anything is
            // marshalled to the grid.
            if (_cell.ReadOnly)
            {
                throw new ElementNotEnabledException();
            }

            // The string is stored as the cell value as it is. It is not parsed to the column's
            // value type here.
            _grid.Invoke((MethodInvoker)(() => _cell.Value = value));
        }

        string IValueProvider.Value
        {
            get
            {
                // This is the displayed text, not the raw value. A null formatted value gives an
                // empty string.
                return Convert.ToString(_cell.FormattedValue);
            }
        }

        #endregion
    }
}
