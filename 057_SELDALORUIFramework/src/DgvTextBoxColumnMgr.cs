namespace SELDALOR.UI.Framework {

  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  /// <summary>
  /// Value manager for a DataGridView text box column.
  /// </summary>
  public class DgvTextBoxColumnMgr : DgvColumnMgr
    {

    #region Constructors

    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    public DgvTextBoxColumnMgr() {
    }

    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    /// <param name="container">The container.</param>
    public DgvTextBoxColumnMgr(IContainer container) : base(container) {
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The DgvTextBoxColumn being managed.
    /// </summary>
    [Category("Managed Components")]
    [Description("The DgvTextBoxColumn being managed.")]
    public IDgvTextBoxColumn Column {
      get {
        return this.ValueCpt as IDgvTextBoxColumn;
      }
      set {
        base.Column = value;
      }
    }

    #endregion Properties

    #region Method

    /// <summary>
    /// Verifies the property descriptor.
    /// </summary>
    /// <exception cref="NotSupportedException">PropDesc specifies a RawValueType  that can not be converted from a string.</exception>
    protected override void VerifyProperty() {
      base.VerifyProperty();
      // Cells edited as text must be convertible back to the property's raw type.
      if (this.PropDesc != null && !this.PropDesc.CanConvertFromString) {
        throw new NotSupportedException(String.Format("PropDesc specifies a RawValueType '{0}' that can not be converted from a string.", this.PropDesc.RawValueType.Name));
        }
      }

    /// <summary>
    /// Sets the cell value.
    /// </summary>
    /// <param name="cell">The cell.</param>
    /// <param name="value">The value.</param>
    protected override void SetCellValue(DataGridViewCell cell, IdentifiedValue value) {
      // The cell holds the display string rather than the IdentifiedValue; DGV_CellValueChanged
      // then wraps the string back through the descriptor.
      cell.Value = value.StringRepresentation;
    }

    #endregion Methods
  }
}
