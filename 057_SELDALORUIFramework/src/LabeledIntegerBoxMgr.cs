namespace SELDALOR.UI.Framework {
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using TorvaZa.ConnectedComponentsWorkbench.Utilities;
  using System.Drawing.Design;
  using System.Globalization;
  using System.Drawing;
  using System.Collections.Generic;

  /// <summary>
  /// Value manager for a IntegerBox.
  /// </summary>
  /// <remarks>This value manager requires that it have a container somewhere upstream in its logical tree.</remarks>
  public class LabeledIntegerBoxMgr : LabeledControlMgr
    {

    #region Constructors

    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    public LabeledIntegerBoxMgr() {
    }

    /// <summary>
    /// Constructs an instance of the value manager.
    /// </summary>
    /// <param name="container">The container.</param>
    public LabeledIntegerBoxMgr(IContainer container) : base(container) {
    }

    #endregion Constructors

    #region Fields

    /// <summary>
    /// Indicate to determine if the manager will verify the value
    /// </summary>
    [Category("Behavior")]
    [Description("Indicate to determine if the manager will verify the value")]
    public bool IsVerifyValue { get; set; }

    /// <summary>
    /// The error message for verify integerbox
    /// </summary>
    [Category("Behavior")]
    [Description("The error message for verify integerbox.")]
    public string ErrorMessage { get; set; }

    /// <summary>
    /// (0,0) means no fixed location, and the ToolTipLocation getter then works one out.
    /// </summary>
    private Point toolTipLocation = new Point(0, 0);
    private IdentifiedValue value;
    private const float penWidth = 1.0f;
    private int positionXOffset = 4;
    private int positionYOffset = 10;
    #endregion   
    #region Properties
    /// <summary>
    /// The control of the manager
    /// </summary>
    [Browsable(false)]
    protected override Control Control {
      get {
        return base.Control;
      }
      set {
        if (value == base.Control) {
          return;
        }

        // Handlers, including the parent's Paint, are moved from the old box to the new one. The
        // parent at swap time is hooked here, one given later in IntegerBox_ParentChanged.
        if (this.IntegerBox != null && !this.DesignMode) {
          this.IntegerBox.ValueChanged -= this.IntegerBox_ValueChanged;
          this.IntegerBox.TextChanged -= this.IntegerBox_TextChanged;
          this.IntegerBox.MouseHover -= this.IntegerBox_MouseHover;
          this.IntegerBox.MouseLeave -= this.IntegerBox_MouseLeave;
          this.IntegerBox.GotFocus -= this.IntegerBox_GotFocus;
          this.IntegerBox.LostFocus -= this.IntegerBox_LostFocus;
          this.IntegerBox.MouseClick -= this.IntegerBox_MouseClick;
          this.IntegerBox.ParentChanged -= this.IntegerBox_ParentChanged;
          if (this.IntegerBox.Parent != null) {
            this.IntegerBox.Parent.Paint -= this.Parent_Paint;
          }
        }
        base.Control = value;
        if (this.IntegerBox != null && !this.DesignMode) {
          this.IntegerBox.ValueChanged += this.IntegerBox_ValueChanged;
          this.IntegerBox.TextChanged += this.IntegerBox_TextChanged;
          this.IntegerBox.MouseHover += this.IntegerBox_MouseHover;
          this.IntegerBox.MouseLeave += this.IntegerBox_MouseLeave;
          this.IntegerBox.GotFocus += this.IntegerBox_GotFocus;
          this.IntegerBox.LostFocus += this.IntegerBox_LostFocus;
          this.IntegerBox.MouseClick += this.IntegerBox_MouseClick;
          this.IntegerBox.ParentChanged += this.IntegerBox_ParentChanged;
          if (this.IntegerBox.Parent != null) {
            this.IntegerBox.Parent.Paint += this.Parent_Paint;
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the integer box.
    /// </summary>
    /// <value>the integer box.</value>
    [Category("Managed Controls")]
    [Description("The IntegerBox being managed.")]
    public IntegerBox IntegerBox {
      get {
        return this.Control as IntegerBox;
      }
      set {
        this.Control = value;
        // The box must know the raw integer type to bound and convert its entries.
        if (this.PropDesc != null && value != null) {
          value.ValueType = this.PropDesc.RawValueType;
        }
      }
    }

    /// <summary>
    /// The integer box control's value.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public override IdentifiedValue Value {
      get {
        return this.value;
      }
      set {
        this.value = value;
        // A null value is stored but leaves the box showing its previous number.
        if (!ReferenceEquals(this.value, null) && this.IntegerBox != null) {
          this.IntegerBox.Value = this.value.ToDecimal();
        }
      }
    }

    /// <summary>
    /// The ToolTip for dispaly error message.
    /// </summary>    
    [Category("Managed Controls")]
    [Description("The ToolTip for dispaly error message.")]
    public ToolTip ErrorMessageToolTip { get; set; }

    /// <summary>
    /// The location of Tooltip displayed.
    /// </summary>
    [Category("Behavior")]
    [Description("The location of Tooltip displayed.")]
    public Point ToolTipLocation {
      get {
        // Near the mouse when it is over the box, else to the right of the box. Mouse at (20,5)
        // gives (24,15); a box 80 wide gives (84,10).
        if (this.toolTipLocation != new Point(0, 0)) {
          return this.toolTipLocation;
        }
        var locationX = 0;
        var locationY = 0;
        if (this.IsMouseInControl) {
          var mousePosition = this.Control.PointToClient(Control.MousePosition);
          locationX = mousePosition.X + this.positionXOffset;
          locationY = mousePosition.Y + this.positionYOffset;
        }
        else {
          locationX = this.IntegerBox.Width + this.positionXOffset;
          locationY = this.positionYOffset;
        }
        return new Point(locationX, locationY);
      }
      set {
        this.toolTipLocation = value;
      }
    }

    //indicate if the tooltip is displayed now
    private bool IsToolTipShown { get; set; }

    //indicat eif the mouse is in the integerbox's ragion
    private bool IsMouseInControl {
      get {
        return this.Control != null ? this.Control.DisplayRectangle.Contains(this.Control.PointToClient(Control.MousePosition)) : false;
      }
    }

    /// <summary>
    /// Indicate to determine if the verification of value is external
    /// </summary>
    [Category("Behavior")]
    [Description("Indicate to determine if the verification of value is external")]
    public bool IsVerificationExternal { get; set; }

    /// <summary>
    /// Indicate to determine if the value is valid
    /// </summary>
    [Category("Behavior")]
    [Description("Indicate to determine if the value is valid.")]
    public bool IsValueValid { private get; set; }
    #endregion Properties

    #region Event Handlers (WinForms event)

    //integerbox valuechanged handler,
    private void IntegerBox_ValueChanged(object sender, EventArgs e) {
      // A committed value resets the remembered border to the parent's back color, the no-error
      // state.
      if (this.Control.Parent != null) {
        this.av = this.Control.Parent.BackColor;
      }
      // The box's number is converted to the descriptor's raw type, e.g. 7 becomes a byte for a
      // byte property.
      this.value = new IdentifiedValue(this.PropDesc, ((IConvertible)this.IntegerBox.Value).ToType(this.PropDesc.RawValueType, NumberFormatInfo.CurrentInfo));
      if (this.Index != Int32.MinValue) {
        this.value.Index = this.Index;
      }
      this.OnValueChanged(new ValueChangedEventArgs(this.value, this));
      // Repainting the parent redraws the border, which lives on the parent's surface.
      this.RefreshParent();
    }

    //integerbox textchangedhandler
    private void IntegerBox_TextChanged(object sender, EventArgs e) {
      if (this.CheckValueValid()) {
        this.HideErrorMessage();
      }
      this.RefreshParent();
    }

    //integerbox mousehover handler
    private void IntegerBox_MouseHover(object sender, EventArgs e) {
      // The tooltip appears only when the value is invalid and the red border is already drawn.
      if (!this.CheckValueValid() && this.IsInvalidBorderShown()) {
        this.ShowErrorMessage();
      }
    }

    //integerbox mouseclick handler 
    private void IntegerBox_MouseClick(object sender, EventArgs e) {
      if (this.IsToolTipShown) {
        this.HideErrorMessage();
      }
    }

    //integerbox mouseleave handler
    private void IntegerBox_MouseLeave(object sender, EventArgs e) {
      if (!this.IsMouseInControl) {
        this.HideErrorMessage();
      }
    }

    //integerbox lostfocus handler
    private void IntegerBox_LostFocus(object sender, EventArgs e) {
      // An emptied box gets its text restored when focus leaves it.
      if (String.IsNullOrEmpty(this.IntegerBox.Text)) {
        this.IntegerBox.RefreshText();
      }
      this.HideErrorMessage();
      this.RefreshParent();
    }

    //integerbox gotfocus handler
    private void IntegerBox_GotFocus(object sender, EventArgs e) {
      if (!this.CheckValueValid()) {
        // The error border is remembered on focus because GetBorderColor reuses the last color
        // while the box is focused.
        this.av = this.InvalidBackColor;
      }
    }

    //integerbox parentchanged handler
    private void IntegerBox_ParentChanged(object sender, EventArgs e) {
      if (this.IntegerBox.Parent != null) {
        this.IntegerBox.Parent.Paint += this.Parent_Paint;
      }
    }

    //parent paint handler
    private void Parent_Paint(object sender, PaintEventArgs e) {
      // The border is drawn on the parent, outside the control, so it must be redrawn on every
      // parent paint or it vanishes.
      this.ReDrawBorder();
    }
    #endregion

    #region Methods
    //set border color
    private void SetBorderColor(Color color) {
      if (this.Control.Parent == null) {
        return;
      }

      av = color;

      // Rectangle grows one pen width on each side of the control: a box at (10,10) sized 80x20
      // gets a border at (9,9) sized 81x21.
      using (var pen = new Pen(av, penWidth))
      using (var g = this.Control.Parent.CreateGraphics()) {
        g.DrawRectangle(pen,
          this.Control.Location.X - penWidth,
          this.Control.Location.Y - penWidth,
          this.Control.Width + penWidth * 1,
          this.Control.Height + penWidth * 1);
      }
    }

    //get border color: pink or backcolor
    private Color GetBorderColor() {
      if (this.Control.Parent != null) {
        if (this.CheckValueValid()) {
          return this.Control.Parent.BackColor;
        }

        // Disabled or hidden boxes show no red border; a focused box keeps its last color so
        // typing does not flicker it.
        return (this.Control.Enabled && this.Control.Visible) ?
                (this.Control.Focused ? av : InvalidBackColor) : this.Control.Parent.BackColor;
      }
      return Color.Empty;
    }

    //show the errr message 
    private void ShowErrorMessage() {
      if (this.ErrorMessageToolTip != null) {
        this.ErrorMessageToolTip.Show(this.ErrorMessage, this.IntegerBox, this.ToolTipLocation);
        this.IsToolTipShown = true;
      }
    }

    //hide the error message
    private void HideErrorMessage() {
      if (this.ErrorMessageToolTip != null) {
        this.ErrorMessageToolTip.Hide(this.IntegerBox);
        this.IsToolTipShown = false;
      }
    }

    //check if the integer box's value valid
    private bool CheckValueValid() {
      if (this.IsVerifyValue) {
        // External verification uses IsValueValid, which is set from outside; otherwise the box
        // checks itself. With verification off every value counts as valid.
        return this.IsVerificationExternal ? this.IsValueValid : this.IntegerBox.IsValueValid();
      }
      return true;
    }

    //re draw the border color
    private void ReDrawBorder() {
      if (this.Control.Parent != null) {
        var color = GetBorderColor();
        SetBorderColor(color);
      }
    }

    //refresh the parent
    private void RefreshParent() {
      if (this.Control.Parent != null) {
        this.Control.Parent.Invalidate();
      }
    }
    /// <summary>
    /// Verifies the property descriptor.
    /// </summary>
    /// <exception cref="TorvaZa.ConnectedComponentsWorkbench.Utilities.TypeMismatchException">PropDesc.RawValueType is not an integer.</exception>
    protected override void VerifyProperty() {
      base.VerifyProperty();
      if (this.PropDesc != null) {
        // Only integer raw types are accepted; the box holds whole numbers.
        if (!Types.IsInteger(this.PropDesc.RawValueType)) {
          throw new TypeMismatchException(this.PropDesc.RawValueType, Types.IntegerTypes);
        }
        if (this.IntegerBox != null) {
          this.IntegerBox.ValueType = this.PropDesc.RawValueType;
        }
      }
    }

    /// <summary>
    /// Performs type specific logic to set the specifed value range.
    /// </summary>
    /// <param name="valueRange">The value range to set.</param>
    protected override void SetValueRange(IList<IdentifiedValue> valueRange) {
      // A bounded range lists the minimum first and the maximum second. Anything else gets the
      // full Int32 span, even for wider raw types.
      if (this.IntegerBox == null) {
        return;
      }
      if (valueRange != null && valueRange.Count >= 2 && valueRange[0] != null && valueRange[0].PropDesc.ValueRangeType == RangeType.BoundedNumeric) {
        this.IntegerBox.Minimum = valueRange[0].ToDecimal();
        this.IntegerBox.Maximum = valueRange[1].ToDecimal();
      }
      else {
        this.IntegerBox.Minimum = int.MinValue;
        this.IntegerBox.Maximum = int.MaxValue;
      }
      if (this.IntegerBox != null && this.PropDesc != null) {
        this.IntegerBox.ValueType = this.PropDesc.RawValueType;
      }
    }
    #endregion Methods
  }

  internal static class LabeledIntegerBoxMgrExtensions
  {
    /// <summary>
    /// Converts the IdentifiedValue, using the current culture information, instance to an equivalent 32-bit signed integer.
    /// </summary>
    /// <param name="value">The object implements the IdentifiedVaue interface.</param>
    /// <returns>A 32-bit signed integer that is the value of the current IdentifiedValue.Value instance.</returns>
    public static Int32 ToInt32(this IdentifiedValue value) {
      // Conversion of a value that is out of range or not IConvertible throws.
      return ((IConvertible)value.Value).ToInt32(NumberFormatInfo.CurrentInfo);
    }
    /// <summary>
    /// Converts the IdentifiedValue, using the current culture information, instance to an equivalent 64-bit signed integer.
    /// </summary>
    /// <param name="value">The object implements the IdentifiedVaue interface.</param>
    /// <returns>A 64-bit signed integer that is the value of the current IdentifiedValue.Value instance.</returns>
    public static Int64 ToInt64(this IdentifiedValue value) {
      return ((IConvertible)value.Value).ToInt64(NumberFormatInfo.CurrentInfo);
    }

    /// <summary>
    /// Converts the IdentifiedValue, using the current culture information, instance to an equivalent decimal instance.
    /// </summary>
    /// <param name="value">The object implements the IdentifiedVaue interface.</param>
    /// <returns>A decimal instance that is the value of the current IdentifiedValue.Value instance.</returns>
    public static Decimal ToDecimal(this IdentifiedValue value) {
      return ((IConvertible)value.Value).ToDecimal(NumberFormatInfo.CurrentInfo);
    }
  }
}
