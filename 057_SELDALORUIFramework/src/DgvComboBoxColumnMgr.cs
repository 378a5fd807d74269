namespace SELDALOR.UI.Framework {

  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  /// <summary>
  /// Value manager for a DataGridView combo box column.
  /// </summary>
  public class DgvComboBoxColumnMgr : DgvColumnMgr
    {

    #region Constructors

    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    public DgvComboBoxColumnMgr() {
    }

    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    /// <param name="container">The container.</param>
    public DgvComboBoxColumnMgr(IContainer container) : base(container) {
    }

    #endregion Constructors

    #region Fields

    /// <summary>
    /// Defaults to the enum's zero value until DisplayStyle is set; the DefaultValue attribute on
    /// DisplayStyle names a ComboBoxStyle member.
    /// </summary>
    private DataGridViewComboBoxDisplayStyle displayStyle;

    #endregion Fields

    #region Properties

    /// <summary>
    /// The DgvComboBoxColumn being managed.
    /// </summary>
    [Category("Managed Components")]
    [Description("The DgvComboBoxColumn being managed.")]
    public IDgvComboBoxColumn Column {
      get {
        return this.ValueCpt as IDgvComboBoxColumn;
      }
      set {
        if (value != null) {
          // The style is pushed before base.Column runs so the column is styled before its cells
          // are filled.
          value.DisplayStyle = this.displayStyle;
        }

        base.Column = value;
      }
    }

    /// <summary>
    /// The display style of the combo box cells.
    /// </summary>
    [Category("Behavior")]
    [Description("Specifies the style of the combo box.")]
    [DefaultValue(ComboBoxStyle.DropDownList)]
    public DataGridViewComboBoxDisplayStyle DisplayStyle {
      get {
        return this.displayStyle;
      }
      set {
        if (value != this.displayStyle) {
          this.displayStyle = value;
          if (this.Column != null) {
            this.Column.DisplayStyle = this.displayStyle;
          }
        }
      }
    }

    #endregion Properties

    #region Method

    /// <summary>
    /// Verifies the property descriptor.
    /// </summary>
    /// <exception cref="NotSupportedException">PropDesc.ValueRangeType is not Discrete.</exception>
    protected override void VerifyProperty() {
      base.VerifyProperty();
      // A combo box can only list a discrete set of choices.
      if (this.PropDesc != null && this.PropDesc.ValueRangeType != RangeType.Discrete) {
        throw new NotSupportedException("PropDesc.ValueRangeType is not Discrete.");
      }
    }

    /// <summary>
    /// Sets the cell value.
    /// </summary>
    /// <param name="cell">The cell.</param>
    /// <param name="value">The value.</param>
    protected override void SetCellValue(DataGridViewCell cell, IdentifiedValue value) {
      base.SetCellValue(cell, value);
    }

    /// <summary>
    /// Update the control's ValueRange from the CCW PropDescriptor.
    /// </summary>
    protected override void UpdateValueRange() {
      // Without a range transform every row shares one list, bound at column level; per-cell
      // sources are cleared first so they do not override the column's list.
      if (this.IndexedPropDesc.ValueRangeXfm == null) {
        for (var index = 0; this.Column.DataGridView != null && index < this.Column.DataGridView.Rows.Count; index++) {
          var cell = this.Column.DataGridView[this.Column.Name, index] as DataGridViewComboBoxCell;
          if (cell != null) {
            cell.DisplayMember = null;
            cell.DataSource = null;
          }
        }

        // Items show their StringRepresentation and use the item object itself as the cell value,
        // matching the IdentifiedValue cell type.
        this.Column.DisplayMember = "StringRepresentation";
        this.Column.ValueMember = "This";
        this.Column.DataSource = this.IndexedPropDesc.ValueRange;
      }
      else {
        // With a transform each row may have its own list, so each cell is bound to the range for
        // its row index.
        for (var index = 0; this.Column.DataGridView != null && index < this.Column.DataGridView.Rows.Count; index++) {
          var cell = this.Column.DataGridView[this.Column.Name, index] as DataGridViewComboBoxCell;
          if (cell != null) {
            var valueRange = this.IndexedPropDesc.GetValueRange(index);
            cell.DisplayMember = "StringRepresentation";
            cell.ValueMember = "This";
            cell.DataSource = valueRange;
          }
        }
      }
    }

    #endregion Methods
  }
}
