namespace SELDALOR.UI.Framework {

  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Diagnostics;

  /// <summary>
  /// Base class for column type value managers.
  /// </summary>
  public abstract class DgvColumnMgr : LabeledComponentMgr
    {

    #region Constructors

    /// <summary>
    /// Constructs an instance of the column type value manager.
    /// </summary>
    protected DgvColumnMgr() {
      // HeaderText is written straight from the formatted property text.
      this.LabelTextFormat = "{0}";
    }

    /// <summary>
    /// Constructs an instance of the column type value manager.
    /// </summary>
    /// <param name="container">The container.</param>
    protected DgvColumnMgr(IContainer container) : base(container) {
      this.LabelTextFormat = "{0}";
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The value Component.
    /// </summary>
    [Browsable(false)]
    protected override IComponent ValueCpt {
      get {
        return base.ValueCpt;
      }
      set {
        if (value == base.ValueCpt) {
          return;
        }

        // Handlers hang off the grid, not the column, so they must be removed from the old
        // column's grid before the component is swapped; otherwise the old grid keeps calling into
        // this manager.
        if (Column != null && Column.DataGridView != null && !DesignMode) {
          Column.DataGridView.RowsAdded -= DGV_RowsAdded;
          Column.DataGridView.CellValueChanged -= DGV_CellValueChanged;
        }

        base.ValueCpt = value;

        // Re-subscribe on the new column's grid. Skipped in design mode so the designer's grid
        // never raises value edits.
        if (Column != null && Column.DataGridView != null && !DesignMode) {
          Column.DataGridView.RowsAdded += DGV_RowsAdded;
          Column.DataGridView.CellValueChanged += DGV_CellValueChanged;
        }
      }
    }

    /// <summary>
    /// The label Component.
    /// </summary>
    [Browsable(false)]
    protected override IComponent CaptionCpt {
      get {
        // A column carries its own header, so the value component doubles as the caption
        // component.
        return this.ValueCpt;
      }
    }

    /// <summary>
    /// The column being managed.
    /// </summary>
    [Category("Managed Components")]
    [Description("The column being managed.")]
    public IDgvColumn Column {
      get {
        return this.ValueCpt as IDgvColumn;
      }
      set {
        this.ValueCpt = value;
        if (this.Column != null) {
          // Cells are typed as IdentifiedValue so a cell can hold the wrapped value with its
          // identity rather than a bare raw value.
          this.Column.ValueType = typeof(IdentifiedValue);
          // Existing rows are retyped here; rows added later are retyped in DGV_RowsAdded.
          for (int index = 0; this.Column.DataGridView != null && index < this.Column.DataGridView.Rows.Count; index++) {
            this.Column.DataGridView[this.Column.Name, index].ValueType = typeof(IdentifiedValue);
          }
          // UpdateValuesLocked looks cells up by column name, so an unnamed column gets a unique
          // name first.
          if (string.IsNullOrEmpty(this.Column.Name)) {
            this.Column.Name = Guid.NewGuid().ToString();
          }
          this.SetLabelText();
          this.UpdateValuesLocked();
        }
      }
    }

    /// <summary>
    /// Gets or sets a format string to apply to the value of the Property before it is displayed to the user.
    /// The default is <c>"{0}"</c>, which indicates no format transformation.
    /// </summary>
    [Category("Behavior")]
    [Description("A format string used to format the property text before it is written to the Label.")]
    [DefaultValue("{0}")]
    public override string LabelTextFormat {
      get {
        return base.LabelTextFormat;
      }
      set {
        base.LabelTextFormat = value;
      }
    }

    /// <summary>
    /// The PropDescriptor being managed, which is optional.
    /// </summary>
    [Browsable(false)]
    public override PropDescriptor PropDesc {
      [DebuggerStepThrough]
      get {
        return base.PropDesc;
      }
      set {
        if (value == base.PropDesc) {
          return;
        }

        base.PropDesc = value;

        // A new descriptor changes both the header text and every row's value.
        this.SetLabelText();
        this.UpdateValuesLocked();
      }
    }

    /// <summary>
    /// The IndexedPropDescriptor being managed.
    /// </summary>
    protected IndexedPropDescriptor IndexedPropDesc {
      [DebuggerStepThrough]
      get {
        return this.PropDesc as IndexedPropDescriptor;
      }
    }

    /// <summary>
    /// Gets an indication of whether or not the value in the control needs Control.Invoke.
    /// </summary>
    protected override Boolean InvokeRequired {
      get {
        // With no column or grid there is no handle to marshal to, so the caller runs inline.
        if (this.Column == null || this.Column.DataGridView == null) {
          return false;
        }
        return this.Column.DataGridView.InvokeRequired;
      }
    }

    #endregion Properties

    #region Event Methods

    /// <summary>
    /// Keeps the IdentifiedValue cell type on rows added after the column was assigned. Only the
    /// new range, RowIndex to RowIndex + RowCount - 1, is touched; adding 3 rows at index 5 retypes
    /// rows 5, 6 and 7.
    /// </summary>
    private void DGV_RowsAdded(Object sender, DataGridViewRowsAddedEventArgs e) {
      var view = sender as DataGridView;
      if (view != null) {
        for (var index = e.RowIndex; index < (e.RowIndex + e.RowCount); index++) {
          view[this.Column.Index, index].ValueType = typeof(IdentifiedValue);
        }
      }
    }

    /// <summary>
    /// Handles the DataGridView CellValueChanged event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A DataGridViewCellEventArgs that contains the event data.</param>
    private void DGV_CellValueChanged(Object sender, DataGridViewCellEventArgs e) {
      // The event fires for every column of the grid; only this column's cells are handled.
      if (e.ColumnIndex != this.Column.Index) {
        return;
      }
      // A negative row index means the header row, which holds no value.
      if (e.RowIndex < 0) {
        return;
      }
      if (this.Column.ReadOnly) {
        return;
      }
      if (this.PropDesc != null && this.PropDesc.IsReadOnly) {
        return;
      }

      // Text box columns store a plain string, so a non-IdentifiedValue cell value is wrapped
      // through the descriptor.
      var cell = this.Column.DataGridView[e.ColumnIndex, e.RowIndex];
      var value = cell.Value as IdentifiedValue;
      if (ReferenceEquals(value, null) && this.PropDesc == null) {
        return;
      }
      if (ReferenceEquals(value, null)) {
        value = this.PropDesc.GetWrappedValue(cell.Value, PropDescriptor.GetWrappedValueOption.WrappedValue);
      }
      // The row number becomes the value's index so the presenter knows which element of the
      // indexed property changed.
      value.Index = e.RowIndex;
      this.OnValueChanged(new ValueChangedEventArgs(value, this));
    }

    #endregion Event Methods

    #region Event Handlers (CCW event)

    /// <summary>
    /// DataRefreshed event handler.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected override void Presenter_DataRefreshed(object sender, EventArgs e) {
      base.Presenter_DataRefreshed(sender, e);
      // The presenter may refresh on another thread; the cell update is then posted to the grid's
      // UI thread.
      if (this.InvokeRequired) {
        this.BeginInvoke(new Action(
          () => this.UpdateValuesLocked()
        ));
        return;
      }
      this.UpdateValuesLocked();
    }

    #endregion Event Handlers (CCW event)

    #region Methods

    /// <summary>
    /// Verifies the property descriptor.
    /// </summary>
    protected override void VerifyProperty() {
      base.VerifyProperty();
      // Every row maps to one element of the property, so only indexed descriptors are accepted.
      if (this.PropDesc != null && !(this.PropDesc is IndexedPropDescriptor)) {
        throw new NotSupportedException("Property descriptor is not an IndexedPropDescriptor.");
      }
    }

    /// <summary>
    /// Render the LabelTextFormat into the manager's label.
    /// </summary>
    protected override void SetLabelText() {
      if (this.Column != null) {
        this.Column.HeaderText = this.FormattedText;
      }
    }

    /// <summary>
    /// Sets the cell value.
    /// </summary>
    /// <param name="cell">The cell.</param>
    /// <param name="value">The value.</param>
    protected virtual void SetCellValue(DataGridViewCell cell, IdentifiedValue value) {
      cell.Value = value;
    }

    /// <summary>
    /// Executes the delegate asynchronously with the specified arguments, on the thread that owns the underlying windows handle of the control's window.
    /// </summary>
    /// <param name="method">A delegate to a method that takes parameters of the same number and type that are contained in the args parameter.</param>
    /// <param name="args">An array of objects to pass as arguments to the given method. This can be null if no arguments are to be passed.</param>
    /// <returns>An IAsyncResult interface that represents the result of the BeginInvoke operation.</returns>
    protected override IAsyncResult BeginInvoke(System.Delegate method, params object[] args) {
      // Marshals through the grid when there is one; otherwise the base implementation is used.
      var result = this.Column != null && this.Column.DataGridView != null
        ? this.Column.DataGridView.BeginInvoke(method, args) : base.BeginInvoke(method, args);
      return result;
    }

    /// <summary>
    /// Updates the control's value from the CCW Presenter.
    /// </summary>
    protected virtual void UpdateValuesLocked() {
      lock (this.internalLock) {
        // A missing column, descriptor or grid, or design mode, leaves the cells untouched.
        if ((this.ValueCpt == null) || (this.PropDesc == null) || this.DesignMode || (this.Column.DataGridView == null)) {
          return;
        }

        // Programmatic writes must not look like user edits, so the change handler is detached
        // while cells are filled and reattached afterwards. An exception inside the loop would
        // leave it detached.
        this.Column.DataGridView.CellValueChanged -= this.DGV_CellValueChanged;
        for (var index = 0; index < this.Column.DataGridView.Rows.Count; index++) {
          var cell = this.Column.DataGridView[this.Column.Name, index];
          if (cell != null) {
            var value = this.Presenter.GetValue(this.IndexedPropDesc, index);
            // A null presenter value keeps the cell's current content.
            if (value != null) {
              this.SetCellValue(cell, value);
            }
          }
        }
        this.Column.DataGridView.CellValueChanged += this.DGV_CellValueChanged;
      }
    }

    #endregion Methods
  }
}
