namespace SELDALOR.UI.Framework {
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Diagnostics;
  using TorvaZa.ConnectedComponentsWorkbench.Utilities;
  using System.Drawing.Design;
  using System.Collections.Generic;
  using System.Drawing;

  /// <summary>
  /// Abstract base class for control type property value managers.
  /// </summary>
  [DefaultEvent("ValueChanged")]
  public abstract class LabeledControlMgr : LabeledComponentMgr
    {

    #region Constructors

    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    public LabeledControlMgr() {
    }


    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    /// <param name="container">The container.</param>
    public LabeledControlMgr(IContainer container) : base(container) {
    }

    #endregion Constructors

    #region Fields

    /// <summary>
    /// Int32.MinValue marks a manager not bound to one element of an indexed property.
    /// </summary>
    private int index = System.Int32.MinValue;
    private bool origEnabled;
    /// <summary>
    /// Starts true to match the DefaultValue of IsEnabled.
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// The border color currently drawn around the control.
    /// </summary>
    protected Color av = Color.Empty;
    #endregion Fields

    #region Properties

    /// <summary>
    /// The 'value' Component.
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

        base.ValueCpt = value;
        // A newly attached control is filled at once when a descriptor is already set.
        if (this.ValueCpt != null) {
          UpdateValueLocked();
        }
      }
    }

    /// <summary>
    /// The 'caption' Component.
    /// </summary>
    [Browsable(false)]
    protected override IComponent CaptionCpt {
      get {
        // Unlike columns, the label is a separate component held in captionCpt.
        return captionCpt;
      }
    }

    /// <summary>
    /// The 'value' Control being managed.
    /// </summary>
    [Category("Managed Controls")]
    [Description("The value Control being managed.")]
    protected virtual Control Control {
      [DebuggerStepThrough]
      get {
        return this.ValueCpt as Control;
      }
      set {
        this.ValueCpt = value;
      }
    }

    /// <summary>
    /// The Label being managed.
    /// </summary>
    [Category("Managed Controls")]
    [Description("The Label being managed.")]
    public Label Label {
      get {
        return this.CaptionCpt as Label;
      }
      set {
        this.captionCpt = value;
      }
    }

    /// <summary>
    /// The value Control's widget.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public abstract IdentifiedValue Value { get; set; }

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

        UpdateValueLocked();
      }
    }

    /// <summary>
    /// Identifies which value a ValueChanged or ConfigurationChanged signal is applicable to.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(Int32.MinValue)]
    public Int32 Index {
      [DebuggerStepThrough]
      get {
        return this.index;
      }
      set {
        if (value == this.index) {
          return;
        }

        // The value range is refreshed before the value so the control's limits match the element
        // before its value is written.
        this.index = value;
        this.UpdateValueRangeLocked();
        this.UpdateValueLocked();
      }
    }

    /// <summary>
    /// Gets / sets a value that determines the visibility of the value Control
    /// and its accompanying Label at runtime.
    /// </summary>
    [Category("Behavior")]
    [Description("Determines whether the value Control and Label are hidden or visible.")]
    [DefaultValue(true)]
    public override Boolean IsVisible {
      [DebuggerStepThrough]
      get {
        return base.IsVisible;
      }
      set {
        base.IsVisible = value;
        if (this.Control != null) {
          this.Control.Visible = base.IsVisible;
        }
        if (this.Label != null) {
          this.Label.Visible = base.IsVisible;
        }
      }
    }

    /// <summary>
    /// Gets / sets a value that determines the enabled status of the value Control
    /// and its accompanying Label at runtime. When true, the value control and label
    /// will be both enabled; otherwise both will be disabled.
    /// </summary>
    [Category("Behavior")]
    [Description("Determines whether the value Control and Label are enabled.")]
    [DefaultValue(true)]
    public Boolean IsEnabled {
      [DebuggerStepThrough]
      get {
        return this.isEnabled;
      }
      set {
        this.isEnabled = value;
        if (this.Control != null) {
          this.Control.Enabled = this.isEnabled;
        }
        if (this.Label != null) {
          this.Label.Enabled = this.isEnabled;
        }
      }
    }

    /// <summary>
    /// Gets an indication of whether or not the value in the control needs Control.Invoke.
    /// </summary>
    protected override Boolean InvokeRequired {
      get {
        if (this.Control == null) {
          return false;
        }
        return this.Control.InvokeRequired;
      }
    }

    [Category("Behavior"), Description("The invalid back color for textbox")]
    public Color InvalidBackColor { get; set; }
    #endregion Properties

    #region Event Handlers (CCW event)

    /// <summary>
    /// DataRefreshed event handler.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected override void Presenter_DataRefreshed(object sender, EventArgs e) {
      base.Presenter_DataRefreshed(sender, e);
      // Presenter events may come from a worker thread; control updates are posted to the
      // control's thread.
      if (this.InvokeRequired) {
        this.BeginInvoke(new Action(
          UpdateValueLocked
        ));
        return;
      }
      UpdateValueLocked();
    }

    /// <summary>
    /// ValueRangeChanged event handler.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected override void PropDesc_ValueRangeChanged(object sender, EventArgs e) {
      // A range change can alter the shown value, so the value is reloaded as well.
      base.PropDesc_ValueRangeChanged(sender, e);
      if (this.InvokeRequired) {
        this.BeginInvoke(new Action(
          UpdateValueLocked
        ));
        return;
      }
      UpdateValueLocked();
    }
    #endregion Event Handlers (CCW event)

    #region Methods

    /// <summary>
    /// Update the control's value from the CCW Presenter.
    /// </summary>
    public void UpdateValue() {
      UpdateValueLocked();
    }

    /// <summary>
    /// Render the LabelTextFormat into the manager's label.
    /// </summary>
    protected override void SetLabelText() {
      // The label text is written only at run time.
      if (!this.DesignMode) {
      this.Label.Text = this.FormattedText;
      }

    }

    /// <summary>
    /// Update the control's ValueRange from the CCW PropDescriptor.
    /// </summary>
    protected override void UpdateValueRange() {
      IList<IdentifiedValue> valueRange = null;
      // Indexed descriptors give a range per element, chosen by Index; plain descriptors have a
      // single range.
      var indexedPropDesc = this.PropDesc as IndexedPropDescriptor;
      if (indexedPropDesc == null) {
        valueRange = this.PropDesc.ValueRange;
      }
      else {
        valueRange = indexedPropDesc.GetValueRange(this.Index);
      }
      // Setting limits can move the control's value, so ValueChanged is suppressed so that no edit
      // is reported.
      this.IsValueChangedSuppressed = true;
      this.SetValueRange(valueRange);
      this.IsValueChangedSuppressed = false;
    }

    /// <summary>
    /// Performs type specific logic to set the specifed value range.
    /// </summary>
    /// <param name="valueRange">The value range to set.</param>
    protected virtual void SetValueRange(IList<IdentifiedValue> valueRange) {
    }

    /// <summary>
    /// Updates the ValueCpt Presentation based on the ValueChanged event raised by the Control.
    /// </summary>
    /// <param name="e">A ValueChangedEventArgs that contains the event data.</param>
    protected override void HandleValueChanged(ValueChangedEventArgs e) {
      // Values for other elements of an indexed property are ignored.
      if (e.NewValue.Index == this.Index) {
        this.Value = e.NewValue;
      }
    }

    /// <summary>
    /// Suppresses/unsupppresses the ValueChanged event.
    /// </summary>
    /// <param name="isSuppressed">indication to suppress or unsuppress.</param>
    protected override void SuppressValueChange(bool isSuppressed) {
      if (isSuppressed) {
        // The control's own Enabled state is saved and restored, so an earlier state returns after
        // suppression. Calls must alternate; two suppressions in a row would save the
        // already-disabled state.
        origEnabled = Control.Enabled;
        Control.Enabled = false;
      } else {
        Control.Enabled = origEnabled;
      }
    }

    /// <summary>
    /// Executes the delegate asynchronously with the specified arguments, on the thread that owns the underlying windows handle of the control's window.
    /// </summary>
    /// <param name="method">A delegate to a method that takes parameters of the same number and type that are contained in the args parameter.</param>
    /// <param name="args">An array of objects to pass as arguments to the given method. This can be null if no arguments are to be passed.</param>
    /// <returns>An IAsyncResult interface that represents the result of the BeginInvoke operation.</returns>
    protected override IAsyncResult BeginInvoke(System.Delegate method, params object[] args) {
      // Assumes Control is set; only called after InvokeRequired returned true, which needs a
      // control.
      return this.Control.BeginInvoke(method, args);
    }

    /// <summary>
    /// Indicate if the invalid red border is being shown.
    /// </summary>
    /// <returns>true if it is being showed; otherwise, false</returns>
    protected bool IsInvalidBorderShown() {
      // Compares the last drawn border color with InvalidBackColor rather than checking the value
      // itself.
      return av == this.InvalidBackColor;
    }
    #endregion Methods
  
    #region Private Methods

    /// <summary>
    /// Reads the value from the CCW Presenter and writes it into the control.
    /// </summary>
    private void UpdateValueLocked() {
      lock (this.internalLock) {
        if ((this.PropDesc != null) && (this.ValueCpt != null)) {
          // Writing Value makes the control raise change events; suppression keeps the presenter's
          // own value from being reported back as a user edit.
          this.IsValueChangedSuppressed = true;
          var indexedPropDesc = this.PropDesc as IndexedPropDescriptor;
          var value = indexedPropDesc != null ? this.Presenter.GetValue(indexedPropDesc, this.Index) : this.Presenter.GetValue(this.PropDesc);
          // A null presenter value keeps whatever the control shows.
          if (!ReferenceEquals(value, null)) {
            this.Value = value;
            if (PostProcessDisplay != null)
              PostProcessDisplay();
          }

          this.IsValueChangedSuppressed = false;
        }
      }
    }
    #endregion Private Methods
  }
}
