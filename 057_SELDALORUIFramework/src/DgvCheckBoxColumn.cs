/*
 * Exposes a WinForms check box column through IDgvCheckBoxColumn and the IDgvColumn and IDgvBand
 * interfaces it extends, with every member implemented explicitly and forwarding to the same-named
 * property inherited from DataGridViewCheckBoxColumn, so the interface view and the column share
 * one state.
 */
using System;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
  using System;
  using System.Windows.Forms;

  public class DgvCheckBoxColumn : DataGridViewCheckBoxColumn, IDgvCheckBoxColumn
  {
    public DgvCheckBoxColumn()
    {

    }

    /// <summary>
    /// Explicit members are reachable only through an interface reference, so this.FalseValue
    /// inside binds to the inherited public property, not back to this member, and does not
    /// recurse.
    /// </summary>
    object IDgvCheckBoxColumn.FalseValue
    {
      get
      {
        return this.FalseValue;
      }
      set
      {
        this.FalseValue = value;
      }
    }

    object IDgvCheckBoxColumn.TrueValue
    {
      get
      {
        return this.TrueValue;
      }
      set
      {
        this.TrueValue = value;
      }
    }

    /// <summary>
    /// The column uses IndeterminateValue only when ThreeState is true.
    /// </summary>
    object IDgvCheckBoxColumn.IndeterminateValue
    {
      get
      {
        return this.IndeterminateValue;
      }
      set
      {
        this.IndeterminateValue = value;
      }
    }

    int IDgvColumn.DividerWidth
    {
      get
      {
        return this.DividerWidth;
      }
      set
      {
        this.DividerWidth = value;
      }
    }

    string IDgvColumn.HeaderText
    {
      get
      {
        return this.HeaderText;
      }
      set
      {
        this.HeaderText = value;
      }
    }

    string IDgvColumn.Name
    {
      get
      {
        return this.Name;
      }
      set
      {
        this.Name = value;
      }
    }

    System.Windows.Forms.DataGridViewColumnSortMode IDgvColumn.SortMode
    {
      get
      {
        return this.SortMode;
      }
      set
      {
        this.SortMode = value;
      }
    }

    string IDgvColumn.ToolTipText
    {
      get { return this.ToolTipText; }
      set { this.ToolTipText = value; }
    }

    Type IDgvColumn.ValueType
    {
      get
      {
        return this.ValueType;
      }
      set
      {
        this.ValueType = value;
      }
    }

    /// <summary>
    /// The inherited setter throws ArgumentOutOfRangeException for a width below MinimumWidth.
    /// </summary>
    int IDgvColumn.Width
    {
      get
      {
        return this.Width;
      }
      set
      {
        this.Width = value;
      }
    }

    /// <summary>
    /// These are read-only here; before the column is added to a grid, DataGridView is null and
    /// Index is -1.
    /// </summary>
    DataGridView IDgvBand.DataGridView
    {
      get
      {
        return this.DataGridView;
      }
    }

    int IDgvBand.Index
    {
      get
      {
        return this.Index;
      }
    }
  }
}
