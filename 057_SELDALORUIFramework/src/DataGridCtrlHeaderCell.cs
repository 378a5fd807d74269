using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using Rect = System.Windows.Rect;

namespace SELDALOR.UI.Framework
{
   /// <summary>
   /// A class that UI automation wraps around DataGridViewHeaderCell so it can be 
   /// expose through the automation proxy. It maintains reference back to the 
   /// DataGridViewHeaderCell as well as the DataGridCtrlHeader and DataGridCtrl. It 
   /// implements various interfaces that needed to participation in the automation interactions
   /// as well as overrides some properties. 
   /// Note: Some properties are overrided here because they cannot tell the difference
   /// between parent's and child's properties since overriding is not allowed when implementing 
   /// interfaces for certain purpose. 
   /// </summary>
   internal class DataGridCtrlHeaderCell : DataGridViewHeaderCell, IRawElementProviderFragment, IRawElementProviderSimple, ITableItemProvider, IGridItemProvider
   {
      #region constructor
      /// <summary>
      /// Wraps a single header cell of the grid so that UI Automation can reach it. A new wrapper
      /// is built on every sibling navigation and on every column-header request, so instances hold
      /// no state beyond these three references.
      /// </summary>
      public DataGridCtrlHeaderCell(DataGridCtrl grid, DataGridCtrlHeader header, DataGridViewHeaderCell cell)
      {
         // All three references are dereferenced later without further checks, so each one must be
         // non-null here.
         Utility.VerifyParamNotNull(grid, "grid");
         Utility.VerifyParamNotNull(header, "header");
         Utility.VerifyParamNotNull(cell, "cell");

         this.grid = grid;
         this.header = header;
         this.cell = cell;
      }
      #endregion

      #region IRawElementProviderFragment
      Rect IRawElementProviderFragment.BoundingRectangle
      {
         get
         {
            // An empty rectangle is what UI Automation receives for a header that is scrolled out
            // of view, and it agrees with IsOffscreen being true.
            Rect boundingRect = Rect.Empty;
            if (cell.Displayed)
            {
               Rectangle cellRect = Rectangle.Empty;
               Point cellLocation = Point.Empty;
               // Automation clients call in on their own threads, while the grid's layout and
               // screen mapping must be read on the UI thread. Invoke blocks until the delegate
               // has run, so both locals are filled before they are used below.
               grid.Invoke((MethodInvoker)delegate()
               {
                  cellRect = grid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
                  cellLocation = grid.PointToScreen(cellRect.Location);
               });
               // The location is in screen coordinates but the size is taken from the client
               // rectangle. For example, a cell at client (10, 0) of size 80x20, in a grid whose
               // client origin is at screen (300, 200), gives the rectangle (310, 200, 80, 20).
               boundingRect = new Rect(cellLocation.X, cellLocation.Y, cellRect.Width, cellRect.Height);
            }
            return boundingRect;
         }
      }

      IRawElementProviderFragmentRoot IRawElementProviderFragment.FragmentRoot
      {
         get
         {
            return header;
         }
      }

      IRawElementProviderSimple[] IRawElementProviderFragment.GetEmbeddedFragmentRoots()
      {
         return null;
      }

      int[] IRawElementProviderFragment.GetRuntimeId()
      {
         // Like a data cell's id, the row (-1 for a header cell) and the column, so each header
         // cell has its own id.
         return new int[] { 3, cell.RowIndex, cell.ColumnIndex };
      }

      IRawElementProviderFragment IRawElementProviderFragment.Navigate(NavigateDirection direction)
      {
         IRawElementProviderFragment returnObj = null;

         switch (direction)
         {
            case NavigateDirection.Parent:
               returnObj = header;
               break;
            case NavigateDirection.NextSibling:
               // NextSibling stops at the last column and PreviousSibling stops at column 0, both
               // returning null. Navigation uses the column index, not the display order.
               if (cell.ColumnIndex < (grid.Columns.Count - 1))
                  returnObj = new DataGridCtrlHeaderCell(grid, header, grid.Columns[cell.ColumnIndex + 1].HeaderCell);
               break;
            case NavigateDirection.PreviousSibling:
               if (cell.ColumnIndex > 0)
                  returnObj = new DataGridCtrlHeaderCell(grid, header, grid.Columns[cell.ColumnIndex - 1].HeaderCell);
               break;
         }

         return returnObj;
      }

      void IRawElementProviderFragment.SetFocus()
      {
         // nothing to do since header cell doesn't support focus.
      }
      #endregion

      #region IRawElementProviderSimple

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
            // Declares this as a server-side provider. HostRawElementProvider returns null because
            // the cell has no window of its own.
            return ProviderOptions.ServerSideProvider;
         }
      }

      /// <summary>
      /// Returns the wrapper of interface being requested. Interfaces supported: GridItemPattern and TableItemPattern.
      /// </summary>
      object IRawElementProviderSimple.GetPatternProvider(int patternId)
      {
         // Returns null for any other pattern, which tells UI Automation the pattern is not
         // supported.
         IRawElementProviderSimple returnObj = null;

         //return self for both requests because it has implemented IGridItemProvider and ITableItemProvider.
         if (patternId.Equals(GridItemPatternIdentifiers.Pattern.Id) || patternId.Equals(TableItemPatternIdentifiers.Pattern.Id))
         {
            returnObj = this;
         }
         return returnObj;
      }

      object IRawElementProviderSimple.GetPropertyValue(int propertyId)
      {
         object property = null;
         if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id || propertyId == AutomationElementIdentifiers.LocalizedControlTypeProperty.Id)
         {
            // Both the control type and the localized control type receive the numeric HeaderItem
            // id, not a localized string.
            property = ControlType.HeaderItem.Id;
         }
         else if (propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
         {
            // The header text is used as the AutomationId, so two columns with the same header
            // text produce the same id.
            property = grid.Columns[cell.ColumnIndex].HeaderText;
         }
         else if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
         {
            // Name comes from the cell value and may be null when the header has no value set.
            property = cell.Value;
         }
         else if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
         {
            property = this.GetType().ToString();
         }
         else if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
         {
            property = false;
         }
         else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
         {
            property = grid.Enabled;
         }
         else if (propertyId == AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id)
         {
            // header cell is not keyboard focusable
            property = false;
         }
         else if (propertyId == AutomationElementIdentifiers.IsOffscreenProperty.Id)
         {
            property = !cell.Displayed;
         }
         return property;
      }
      #endregion

      #region IGridItemProvider

      int IGridItemProvider.Column
      {
         get
         {
            return cell.ColumnIndex;
         }
      }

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
            return grid;
         }
      }

      int IGridItemProvider.Row
      {
         get
         {
            // For a column header cell this is the header row index, which is -1 in a
            // DataGridView, not a data row.
            return cell.RowIndex;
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

      #region ITableItemProvider
      IRawElementProviderSimple[] ITableItemProvider.GetRowHeaderItems()
      {
         IRawElementProviderSimple[] itemArray = null;

         //DGV doesn't have row header.

         return itemArray;
      }

      IRawElementProviderSimple[] ITableItemProvider.GetColumnHeaderItems()
      {
         // Returns a fresh wrapper around this same cell, because a header cell is its own column
         // header.
         IRawElementProviderSimple[] itemArray = new List<IRawElementProviderSimple>() { new DataGridCtrlHeaderCell(grid, header, cell) }.ToArray();
         return itemArray;
      }
      #endregion

      #region members for internal use
      private DataGridCtrl grid;
      private DataGridCtrlHeader header;
      private DataGridViewHeaderCell cell;
      #endregion
   }
}
