using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// Wraps one grid row, and neither the grid nor the row may be null. New wrappers are created
    /// on each request, so UI Automation tells rows apart by GetRuntimeId. That id changes whenever
    /// the row's index changes.
    /// </summary>
    internal class DataGridCtrlRow : IRawElementProviderFragmentRoot, ISelectionItemProvider, IScrollItemProvider
    {
        private DataGridCtrl _grid;
        private DataGridViewRow _row;

        public DataGridCtrlRow(DataGridCtrl grid, DataGridViewRow row)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            _grid = grid;
            _row = row;
        }

        #region IRawElementProviderFragmentRoot

        /// <summary>
        /// x and y are screen coordinates. Cells are tested in collection order, with one UI-thread
        /// call per cell. The result is null when no displayed cell contains the point.
        /// </summary>
        IRawElementProviderFragment IRawElementProviderFragmentRoot.ElementProviderFromPoint(double x, double y)
        {
            System.Drawing.Point clientPoint = new System.Drawing.Point((int)x, (int)y);
            _grid.Invoke((MethodInvoker)(() => clientPoint = _grid.PointToClient(clientPoint)));

            foreach (DataGridViewCell cell in _row.Cells)
            {
                System.Drawing.Rectangle cellBounds = new System.Drawing.Rectangle();
                _grid.Invoke((MethodInvoker)(() => cellBounds = _grid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false)));

                if (cellBounds.Contains(clientPoint))
                {
                    return new DataGridCtrlCell(_grid, this, cell);
                }
            }

            return null;
        }

        IRawElementProviderFragment IRawElementProviderFragmentRoot.GetFocus()
        {
            return new DataGridCtrlCell(_grid, this, _grid.CurrentCell);
        }

        #endregion

        #region IRawElementProviderFragment

        /// <summary>
        /// The result is in screen coordinates. A row that is not displayed reports Rect.Empty.
        /// </summary>
        Rect IRawElementProviderFragment.BoundingRectangle
        {
            get
            {
                if (_row.Displayed)
                {
                    System.Drawing.Rectangle myRect = System.Drawing.Rectangle.Empty;
                    System.Drawing.Point location = System.Drawing.Point.Empty;

                    _grid.Invoke((MethodInvoker)(() =>
                    {
                        myRect = _grid.GetRowDisplayRectangle(_row.Index, false);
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
                return _grid;
            }
        }

        IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots()
        {
            return null;
        }

        int[] IRawElementProviderFragment.GetRuntimeId()
        {
            // 3 is the UI Automation "append runtime id" marker, which makes UI Automation prefix
            // the host's id. The row index keeps the id unique within the grid.
            return new[] { 3, _row.Index };
        }

        /// <summary>
        /// Row 0 has the header as its previous sibling, and the last row has no next sibling. A
        /// row with no cells makes FirstChild and LastChild throw ArgumentOutOfRangeException.
        /// </summary>
        IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
        {
            switch (direction)
            {
                case NavigateDirection.FirstChild:
                    return new DataGridCtrlCell(_grid, this, _row.Cells[0]);
                case NavigateDirection.LastChild:
                    return new DataGridCtrlCell(_grid, this, _row.Cells[_row.Cells.Count - 1]);
                case NavigateDirection.NextSibling:
                    if (_row.Index < _grid.Rows.Count - 1)
                    {
                        return new DataGridCtrlRow(_grid, _grid.Rows[_row.Index + 1]);
                    }
                    break;
                case NavigateDirection.PreviousSibling:
                    if (_row.Index > 0)
                    {
                        return new DataGridCtrlRow(_grid, _grid.Rows[_row.Index - 1]);
                    }
                    else
                    {
                        return new DataGridCtrlHeader(_grid);
                    }
                case NavigateDirection.Parent:
                    return _grid;
            }

            return null;
        }

        /// <summary>
        /// Focuses the grid and scrolls this row to the top of the view. The current cell is left
        /// unchanged.
        /// </summary>
        void IRawElementProviderFragment.SetFocus()
        {
            _grid.Invoke((MethodInvoker)(() =>
            {
                _grid.Focus();
                _grid.FirstDisplayedScrollingRowIndex = _row.Index;
            }));
        }

        #endregion

        #region IRawElementProviderSimple

        object IRawElementProviderSimple.GetPatternProvider(int patternId)
        {
            if (patternId.Equals(SelectionItemPatternIdentifiers.Pattern.Id) ||
                patternId.Equals(ScrollItemPatternIdentifiers.Pattern.Id))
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
                return ControlType.DataItem.Id;
            }
            else if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            {
                // The row index in the name is zero-based.
                return String.Format("Row {0}", _row.Index.ToString());
            }
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            {
                // Rows follow the grid's enabled state.
                IRawElementProviderSimple element = _grid;
                return (bool)element.GetPropertyValue(AutomationElementIdentifiers.IsEnabledProperty.Id);
            }
            else if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
            {
                return !_row.Displayed;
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

        #region ISelectionItemProvider

        /// <summary>
        /// Existing selections are kept, unlike Select.
        /// </summary>
        void ISelectionItemProvider.AddToSelection()
        {
            if (!((ISelectionItemProvider)this).IsSelected)
            {
                _grid.Invoke((MethodInvoker)(() => _row.Selected = true));
            }
        }

        bool ISelectionItemProvider.IsSelected
        {
            get
            {
                return _row.Selected;
            }
        }

        void ISelectionItemProvider.RemoveFromSelection()
        {
            _grid.Invoke((MethodInvoker)(() =>
            {
                if (_row.Selected)
                {
                    _row.Selected = false;
                }
            }));
        }

        /// <summary>
        /// Cell and row selections are cleared first so that only this row ends up selected.
        /// </summary>
        void ISelectionItemProvider.Select()
        {
            IRawElementProviderSimple element = _grid;
            if (!(bool)element.GetPropertyValue(AutomationElementIdentifiers.IsEnabledProperty.Id))
            {
                throw new ElementNotEnabledException();
            }

            _grid.Invoke((MethodInvoker)(() =>
            {
                foreach (DataGridViewCell cell in _grid.SelectedCells)
                {
                    cell.Selected = false;
                }
                foreach (DataGridViewRow row in _grid.SelectedRows)
                {
                    row.Selected = false;
                }
            }));

            if (!((ISelectionItemProvider)this).IsSelected)
            {
                _grid.Invoke((MethodInvoker)(() => _row.Selected = true));
            }
        }

        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                return _grid;
            }
        }

        #endregion

        #region IScrollItemProvider

        /// <summary>
        /// Brings the row into view by making it the first displayed scrolling row.
        /// </summary>
        void IScrollItemProvider.ScrollIntoView()
        {
            _grid.Invoke((MethodInvoker)(() =>
            {
                if (!_row.Displayed)
                {
                    _grid.FirstDisplayedScrollingRowIndex = _row.Index;
                }
            }));
        }

        #endregion
    }
}
