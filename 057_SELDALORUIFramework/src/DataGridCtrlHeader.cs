using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// The column header row of the grid as one UI Automation element: the first child of the grid, followed
    /// by the rows.
    /// </summary>
    internal class DataGridCtrlHeader : IRawElementProviderFragmentRoot
    {
        private DataGridCtrl _grid;

        public DataGridCtrlHeader(DataGridCtrl grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            _grid = grid;
        }

        #region IRawElementProviderFragmentRoot

        /// <summary>
        /// The header cell whose displayed rectangle holds the screen point, or null.
        /// </summary>
        IRawElementProviderFragment IRawElementProviderFragmentRoot.ElementProviderFromPoint(double x, double y)
        {
            // The result is written inside the delegate and read only after Invoke has returned.
            DataGridCtrlHeaderCell found = null;
            _grid.Invoke((MethodInvoker)(() =>
            {
                // The cast drops fractional screen coordinates.
                System.Drawing.Point clientPoint = _grid.PointToClient(new System.Drawing.Point((int)x, (int)y));
                foreach (DataGridViewColumn column in _grid.Columns)
                {
                    // Row index -1 selects the column header cell. Hidden and scrolled-out columns
                    // give an empty rectangle and never match.
                    if (_grid.GetCellDisplayRectangle(column.Index, -1, false).Contains(clientPoint))
                    {
                        found = new DataGridCtrlHeaderCell(_grid, this, column.HeaderCell);
                        // The first column whose header contains the point wins.
                        break;
                    }
                }
            }));
            return found;
        }

        IRawElementProviderFragment IRawElementProviderFragmentRoot.GetFocus()
        {
            // The header never reports a focused child.
            return null;
        }

        #endregion

        #region IRawElementProviderFragment

        /// <summary>
        /// The header row in screen coordinates, or Rect.Empty when the column headers are hidden.
        /// </summary>
        Rect IRawElementProviderFragment.BoundingRectangle
        {
            get
            {
                if (_grid.ColumnHeadersVisible)
                {
                    System.Drawing.Point location = System.Drawing.Point.Empty;
                    int width = 0;
                    int height = 0;

                    _grid.Invoke((MethodInvoker)(() =>
                    {
                        // The rectangle starts at the grid's client origin and spans the full
                        // client width, so it also covers the row header column.
                        location = _grid.PointToScreen(System.Drawing.Point.Empty);
                        width = _grid.ClientSize.Width;
                        height = _grid.ColumnHeadersHeight;
                    }));

                    return new Rect(location.X, location.Y, width, height);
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
            // -1 keeps the header apart from the rows, whose ids hold their index.
            return new[] { 3, -1 };
        }

        IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
        {
            switch (direction)
            {
                case NavigateDirection.NextSibling:
                    // The header is the grid's first child, so it has a next sibling, the first
                    // row, but no previous one. With no rows, it has no sibling.
                    if (_grid.Rows.Count > 0)
                    {
                        return new DataGridCtrlRow(_grid, _grid.Rows[0]);
                    }
                    break;
                case NavigateDirection.Parent:
                    return _grid;
                case NavigateDirection.FirstChild:
                    if (_grid.Columns.Count > 0)
                    {
                        // The header cells are the header's children, in column order.
                        return new DataGridCtrlHeaderCell(_grid, this, _grid.Columns[0].HeaderCell);
                    }
                    break;
                case NavigateDirection.LastChild:
                    if (_grid.Columns.Count > 0)
                    {
                        return new DataGridCtrlHeaderCell(_grid, this, _grid.Columns[_grid.Columns.Count - 1].HeaderCell);
                    }
                    break;
            }

            return null;
        }

        void IRawElementProviderFragment.SetFocus()
        {
            // Only the grid gets focus. No header cell becomes current.
            _grid.Invoke((MethodInvoker)(() => _grid.Focus()));
        }

        #endregion

        #region IRawElementProviderSimple

        object IRawElementProviderSimple.GetPatternProvider(int patternId)
        {
            return null;
        }

        object IRawElementProviderSimple.GetPropertyValue(int propertyId)
        {
            if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                return this.GetType().ToString();
            }
            else if (propertyId == AutomationElementIdentifiers.LocalizedControlTypeProperty.Id ||
                propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                return ControlType.Header.Id;
            }
            else if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            {
                // This name is a fixed string, not a resource.
                return "Header";
            }
            else if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
            {
                // Hiding the column headers makes the header offscreen, matching the empty
                // bounding rectangle.
                return !_grid.ColumnHeadersVisible;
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
    }
}
