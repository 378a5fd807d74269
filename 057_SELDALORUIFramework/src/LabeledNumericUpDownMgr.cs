/*
 * Manages a NumericUpDown that edits one property. It copies the control's value into an
 * IdentifiedValue and calls OnValueChanged, and writes an IdentifiedValue back into the control.
 * Minimum and Maximum are the limits checked for validity; ValueRangeMinimum and ValueRangeMaximum
 * are hard limits copied onto the control, and the setters adjust each other so the valid range
 * stays inside the hard range. An invalid value is shown by a border painted on the parent and by
 * an error tooltip shown on hover. Assigning Control moves the event subscriptions from the old
 * control to the new one outside design mode. SetValueRange fills both pairs of limits from the
 * property's value range and the integer limits of its raw type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    public class LabeledNumericUpDownMgr : LabeledControlMgr
    {
        /// <summary>
        /// Used both as the pen thickness and as the offset that places the border one pixel
        /// outside the control.
        /// </summary>
        private const float penWidth = 1f;

        /// <summary>
        /// Written directly by NumericUpDown_ValueChanged without going through the Value setter,
        /// so a change made in the control is not pushed back into it.
        /// </summary>
        private IdentifiedValue value;
        /// <summary>
        /// The point (0, 0) means automatic placement: the ToolTipLocation getter then follows the
        /// mouse or uses the control's right edge.
        /// </summary>
        private Point toolTipLocation;
        /// <summary>
        /// Added to the tooltip position: 4 pixels across and 10 pixels down.
        /// </summary>
        private int positionXOffset;
        private int positionYOffset;       

        private decimal maximum;
        private decimal minimum;
        private decimal valueRangeMaximum;
        private decimal valueRangeMinimum;

        #region Construtor
        /// <summary>
        /// Constructs a new instance of the <see cref="LabeledNumericUpDownMgr"/>
        /// class.
        /// </summary>
        public LabeledNumericUpDownMgr()
        {
            this.toolTipLocation = new Point(0, 0);
            this.positionXOffset = 4;
            this.positionYOffset = 10;
            // Both pairs of limits start at the decimal extremes, so nothing is out of range until
            // SetValueRange or a setter narrows them.
            this.maximum = decimal.MaxValue;
            this.minimum = decimal.MinValue;
            this.valueRangeMaximum = decimal.MaxValue;
            this.valueRangeMinimum = decimal.MinValue;
            // Stays Empty until SetBorderColor first draws; GetBorderColor reuses it while an
            // invalid control has focus.
            this.currentBorderColor = Color.Empty;
        }
        /// <summary>
        /// Constructs a new instance of the <see cref="LabeledNumericUpDownMgr"/>
        /// class with the specified container.
        /// </summary>
        /// <param name="container"></param>
        public LabeledNumericUpDownMgr(IContainer container)
            : base(container)
        {
            // Sets the same defaults as the parameterless constructor; the two lists must stay in
            // step.
            this.toolTipLocation = new Point(0, 0);
            this.positionXOffset = 4;
            this.positionYOffset = 10;
            this.maximum = decimal.MaxValue;
            this.minimum = decimal.MinValue;
            this.valueRangeMaximum = decimal.MaxValue;
            this.valueRangeMinimum = decimal.MinValue;
            this.currentBorderColor = Color.Empty;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the NumericUpDown being managed.
        /// </summary>
        [Category("Managed Controls")]
        [Description("The NumericUpDown being managed.")]
        public NumericUpDown NumericUpDown
        {
            // Returns null if the managed control is not a NumericUpDown.
            get { return this.Control as NumericUpDown; }
            set { this.Control = value; }
        }
        /// <summary>
        /// Gets or sets the <see cref="Control"/> being managed.
        /// </summary>
        [Browsable(false)]
        protected override Control Control
        {
            get
            {
                return base.Control;
            }
            set
            {
                // Assigning the same control again returns early, so handlers are not subscribed a
                // second time.
                if (value == this.Control)
                {
                    return;
                }
                // Runs before base.Control changes, so NumericUpDown still refers to the old
                // control and its handlers can be detached.
                if (null != this.NumericUpDown && false == this.DesignMode)
                {
                    this.RemoveSubTextBoxEventHandler();
                    this.NumericUpDown.ValueChanged -= new EventHandler(this.NumericUpDown_ValueChanged);
                    this.NumericUpDown.Paint -= new PaintEventHandler(this.NumericUpDown_Paint);
                    this.NumericUpDown.Leave -= new EventHandler(this.NumericUpDown_Leave);
                    this.NumericUpDown.LostFocus -= new EventHandler(this.NumericUpDown_LostFocus);
                    this.NumericUpDown.MouseClick -= new System.Windows.Forms.MouseEventHandler(this.NumericUpDown_MouseClick);
                    this.NumericUpDown.ParentChanged -= new EventHandler(this.NumericUpDown_ParentChanged);
                    if (this.NumericUpDown.Parent != null)
                    {
                        this.NumericUpDown.Parent.Paint -= new PaintEventHandler(this.Parent_Paint);
                    }
                }

                // From here on, NumericUpDown refers to the new control.
                base.Control = value;

                if (null != this.NumericUpDown && false == this.DesignMode)
                {
                    // Hover and leave are hooked on the inner TextBox, because mouse events over
                    // the text area come from that child control, not from the NumericUpDown.
                    this.RegisterSubTextBoxEventHandler();
                    this.NumericUpDown.ValueChanged += new EventHandler(this.NumericUpDown_ValueChanged);
                    this.NumericUpDown.Paint += new PaintEventHandler(this.NumericUpDown_Paint);
                    this.NumericUpDown.Leave += new EventHandler(this.NumericUpDown_Leave);
                    this.NumericUpDown.LostFocus += new EventHandler(this.NumericUpDown_LostFocus);
                    this.NumericUpDown.MouseClick += new System.Windows.Forms.MouseEventHandler(this.NumericUpDown_MouseClick);
                    this.NumericUpDown.ParentChanged += new EventHandler(this.NumericUpDown_ParentChanged);
                    if (this.NumericUpDown.Parent != null)
                    {
                        // The parent present at assignment time gets the Paint handler here, one
                        // given later in NumericUpDown_ParentChanged. The handler repaints the
                        // control so its border survives when the parent redraws.
                        this.NumericUpDown.Parent.Paint += new PaintEventHandler(Parent_Paint);
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the <see cref="IdentifiedValue"/> being managed.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public override IdentifiedValue Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
                // Assigning null stores null and leaves the control's value as it is. A non-null
                // value is written into the control; if it differs, the control raises
                // ValueChanged, which replaces the stored value with one rebuilt from the control.
                if (false == object.ReferenceEquals(this.value, null))
                {
                    this.NumericUpDown.Value = this.value.ToDecimal();
                }
            }
        }

        [Description("Specify whether the manager will verify the value of NumericUpDown control.")]
        [Category("Behavior")]
        public bool IsVerifyValue { get; set; }

        [Category("Behavior")]
        [Description("The invalid border color for integerbox")]
        public Color InvalidColor { get; set; }

        [Description("The error message for verify integerbox.")]
        [Category("Behavior")]
        public string ErrorMessage { get; set; }

        [Category("Managed Controls")]
        [Description("The ToolTip for dispaly error message.")]
        public ToolTip ErrorMessageToolTip { get; set; }

        [Category("Behavior")]
        [Description("The location of Tooltip displayed.")]
        public Point ToolTipLocation
        {
            get
            {
                // Example with the default (0, 0): a mouse at client point (20, 5) inside the
                // control gives (24, 15); with the mouse outside and a width of 80, the result is
                // (84, 10). Assigning (0, 0) restores automatic placement.
                if (this.toolTipLocation != new Point(0, 0))
                {
                    return this.toolTipLocation;
                }
                else
                {
                    int locX = 0;
                    int locY = 0;
                    if (this.IsMouseInControl)
                    {
                        // MousePosition is in screen coordinates; PointToClient turns it into the
                        // control's client coordinates, which ToolTip.Show expects.
                        Point mousePosition = this.Control.PointToClient(Control.MousePosition);
                        locX = mousePosition.X + this.positionXOffset;
                        locY = mousePosition.Y + this.positionYOffset;
                    }
                    else
                    {
                        locX = this.NumericUpDown.Width + this.positionXOffset;
                        locY = 0 + this.positionYOffset;
                    }

                    return new Point(locX, locY);
                }
                
            }
            set
            {
                this.toolTipLocation = value;
            }
        }

        private bool IsToolTipShown { get; set; }

        private bool IsMouseInControl
        {
            get
            {
                if (this.Control != null)
                {
                    // Tests the mouse's client point against the control's display rectangle;
                    // false when no control is assigned.
                    return this.Control.DisplayRectangle.Contains(
                        this.Control.PointToClient(Control.MousePosition)
                        );
                }
                return false;
            }
        }

        [Description("Indicate to determine if the verification of value is external..")]
        [Category("Behavior")]
        public bool IsVerificationExternal { get; set; }

        /// <summary>
        /// Can be set from outside but is read only by CheckValueValid, and only when IsVerifyValue
        /// and IsVerificationExternal are both true.
        /// </summary>
        [Category("Behavior")]
        [Description("Indicate to determine if the value is valid.")]
        public bool IsValueValid { private get; set; }

        public decimal Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                this.maximum = value;
                //the value of this.valueRangeMaximum and this.NumericUpDown.Maximum always be same.
                //Here we just want to make sure that Maximum will 
                //never greate than the value of engConfigData.ValueRangeMax.
                if (this.maximum > this.ValueRangeMaximum)
                {
                    this.ValueRangeMaximum = this.maximum;
                }
            }
        }

        public decimal Minimum
        {
            get
            {
                return this.minimum;
            }
            set
            {
                this.minimum = value;
                // Mirrors Maximum: a Minimum below the hard minimum lowers the hard minimum, and
                // the control's Minimum, to match.
                if (this.minimum < this.ValueRangeMinimum)
                {
                    this.ValueRangeMinimum = this.minimum;
                }
            }
        }

        public decimal ValueRangeMaximum
        {
            get
            {
                return this.valueRangeMaximum;
            }
            set
            {
                this.valueRangeMaximum = value;
                // The control's own Maximum always follows the hard maximum, so values above it
                // cannot be entered at all.
                if (null != this.NumericUpDown)
                {
                    this.NumericUpDown.Maximum = this.valueRangeMaximum;
                }
                // Example: with Maximum at 100, setting ValueRangeMaximum to 50 lowers Maximum to
                // 50. The Maximum setter then finds 50 is not above 50 and stops.
                if (this.valueRangeMaximum < this.Maximum)
                {
                    this.Maximum = this.valueRangeMaximum;
                }
            }
        }

        public decimal ValueRangeMinimum
        {
            get
            {
                return this.valueRangeMinimum;
            }
            set
            {
                this.valueRangeMinimum = value;
                if (null != this.NumericUpDown)
                {
                    this.NumericUpDown.Minimum = this.valueRangeMinimum;
                }
                // Mirrors ValueRangeMaximum: raising the hard minimum raises Minimum with it.
                if (this.valueRangeMinimum > this.Minimum)
                {
                    this.Minimum = this.valueRangeMinimum;
                }                
            }
        }

        private Color currentBorderColor;
        #endregion

        #region Event Handler
        /// <summary>
        /// Handles the NumericUpDown.ValueChanged event.
        /// </summary>
        private void NumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Converts the decimal to the property's raw type in the current culture. For an Int32
            // property, 3.0 becomes 3 and 2.5 becomes 2, since the decimal-to-int conversion
            // rounds half to even. A value outside the raw type's range makes the conversion
            // throw.
            this.value = new IdentifiedValue(
                this.PropDesc, Convert.ChangeType(this.NumericUpDown.Value, 
                this.PropDesc.RawValueType, NumberFormatInfo.CurrentInfo));
            // Listeners are notified of every change, valid or not, before the validity check.
            this.OnValueChanged(new ValueChangedEventArgs(this.value, this));
            // A valid value hides the tooltip, but an invalid one does not show it here; it
            // appears only on hover.
            if(this.CheckValueValid())
            {
                this.HideErrorMessage();
            }
            // Refresh repaints the parent; Parent_Paint then invalidates the control, and
            // NumericUpDown_Paint redraws the border in the color that fits the new value.
            this.RefreshParent();
        }
        /// <summary>
        /// Handles the NumericUpDown.MouseLeave event.
        /// </summary>
        private void NumericUpDown_MouseLeave(object sender, EventArgs e)
        {
            // The TextBox can report MouseLeave while the pointer is still over the spin buttons;
            // the tooltip stays in that case.
            if (false == this.IsMouseInControl)
            {
                this.HideErrorMessage();
            }
        }
        /// <summary>
        /// Handles the NumericUpDown.MouseClick event.
        /// </summary>
        private void NumericUpDown_MouseClick(object sender, EventArgs e)
        {
            // A click hides a visible error tooltip so that it does not cover the field being
            // edited.
            if (true == this.IsToolTipShown)
            {
                this.HideErrorMessage();
            }
        }
        /// <summary>
        /// Handles the NumericUpDown.MouseHover event.
        /// </summary>
        private void NumericUpDown_MouseHover(object sender, EventArgs e)
        {
            //Show the error message if the value of this control is not valid.
            if (false == this.CheckValueValid())
            {
                this.ShowErrorMessage();
            }
        }
        /// <summary>
        /// Handles the NumericUpDown.Leave event.
        /// </summary>
        private void NumericUpDown_Leave(object sender, EventArgs e)
        {
            this.HideErrorMessage();
            this.NumericUpDown.Invalidate();
        }
        /// <summary>
        /// Handle NumericUpDown.LostFocus event.
        /// </summary>
        private void NumericUpDown_LostFocus(object sender, EventArgs e)
        {
            // An emptied text box is set back to 0. If the control's value was not already 0,
            // ValueChanged first rebuilds the stored value, and the text is then taken from that
            // value's ToString.
            if (this.NumericUpDown.Text == string.Empty)
            {
                NumericUpDown.Value = 0;
                this.NumericUpDown.Text = this.Value.ToString();
            }
            // Repaints only when focus has left the parent as a whole.
            if (null != this.NumericUpDown.Parent && 
                false == this.NumericUpDown.Parent.ContainsFocus)
            {
                this.NumericUpDown.Invalidate();
            }
        }

        private void NumericUpDown_ParentChanged(object sender, EventArgs e)
        {
            if (this.NumericUpDown.Parent != null)
            {
                // Each new parent gets the Paint handler so that its redraws also repaint the
                // border.
                this.NumericUpDown.Parent.Paint += new PaintEventHandler(Parent_Paint);
            }
        }

        private void Parent_Paint(object sender, PaintEventArgs e)
        {
            // The border is drawn on the parent's surface, so a parent redraw wipes it;
            // invalidating the control makes its Paint handler draw it again.
            this.NumericUpDown.Invalidate();
        }

        private void NumericUpDown_Paint(object sender, EventArgs e)
        {
            if (this.CheckValueValid())
            {
                this.HideErrorMessage();
            }

            // Runs on every paint of the control, so the border always matches the current
            // validity.
            Color color = this.GetBorderColor();
            this.SetBorderColor(color);
        }

        private void SetBorderColor(Color color)
        {
            // Without a parent there is nothing to draw on, and currentBorderColor keeps its
            // previous value.
            if (null == this.Control.Parent)
            {
                return;
            }
            this.currentBorderColor = color;
            // CreateGraphics draws straight onto the parent and is not kept, which is why the
            // paint hooks redraw the border after every repaint.
            using (Pen p = new Pen(this.currentBorderColor, LabeledNumericUpDownMgr.penWidth))
            {
                using (Graphics g = this.Control.Parent.CreateGraphics())
                {
                    // Example: a control at (10, 20) of size 80 by 20 gives a rectangle at (9,
                    // 19), 81 wide and 21 high. A 1-pixel pen covers columns 9 to 90 and rows 19
                    // to 40, which is one pixel outside the control on every side.
                    g.DrawRectangle(
                        p,
                        this.Control.Location.X - LabeledNumericUpDownMgr.penWidth,
                        this.Control.Location.Y - LabeledNumericUpDownMgr.penWidth,
                        this.Control.Width + LabeledNumericUpDownMgr.penWidth,
                        this.Control.Height + LabeledNumericUpDownMgr.penWidth
                        );
                }
            }
        }

        private Color GetBorderColor()
        {
            if (null != this.NumericUpDown.Parent)
            {
                // A valid value draws in the parent's BackColor, which paints over any earlier
                // invalid border.
                if (this.CheckValueValid())
                {
                    return this.NumericUpDown.Parent.BackColor;
                }
                else if (this.NumericUpDown.Enabled && this.NumericUpDown.Visible)
                {
                    // While the control has focus it keeps the color last drawn, so the border
                    // does not change during typing; without focus an invalid value gets
                    // InvalidColor.
                    return this.NumericUpDown.Focused ? this.currentBorderColor : this.InvalidColor;
                }
                else
                {
                    // A disabled or hidden control never shows the invalid border.
                    return this.NumericUpDown.Parent.BackColor;
                }
            }
            // Returned only when there is no parent, which SetBorderColor also treats as nothing
            // to draw.
            return Color.Empty;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Show the error message.
        /// </summary>
        private void ShowErrorMessage()
        {
            if (null != this.ErrorMessageToolTip)
            {
                // Shown relative to the control, at the point worked out by ToolTipLocation.
                this.ErrorMessageToolTip.Show(this.ErrorMessage, this.NumericUpDown, this.ToolTipLocation);
                this.IsToolTipShown = true;
            }
        }
        /// <summary>
        /// Hide the error message.
        /// </summary>
        private void HideErrorMessage()
        {
            if (null != this.ErrorMessageToolTip)
            {
                // Both show and hide do nothing when no ToolTip is assigned, so IsToolTipShown
                // stays false in that case.
                this.ErrorMessageToolTip.Hide(this.NumericUpDown);
                this.IsToolTipShown = false;
            }
        }
        /// <summary>
        /// Check wheter the value of NumericUpDown is valid,
        /// It it always return true if the IsVerifyValue is false.
        /// </summary>
        /// <returns>true if the value is valid, otherwise false.</returns>
        private bool CheckValueValid()
        {
            // Example with IsVerifyValue true, internal checking, Minimum 0 and Maximum 10: a
            // value of 11 is invalid and 10 is valid, because both bounds are inclusive. With
            // IsVerifyValue false, the result is true whatever IsValueValid holds.
            if (true == this.IsVerifyValue)
            {
                if (this.IsVerificationExternal)
                {
                    return this.IsValueValid;
                }
                else if (this.NumericUpDown.Value < this.Minimum || this.NumericUpDown.Value > this.Maximum)
                {
                    return false;
                }
            }
            return true;
        }

        private void RefreshParent()
        {
            if (this.Control.Parent != null)
            {
                this.Control.Parent.Refresh();
            }
        }

        private void RemoveSubTextBoxEventHandler()
        {
            if (null == this.NumericUpDown)
            {
                return;
            }
            // Only the first TextBox child is hooked; the loop stops at it.
            foreach (Control c in this.NumericUpDown.Controls)
            {
                if (c is TextBox)
                {
                    c.MouseHover -= new EventHandler(this.NumericUpDown_MouseHover);
                    c.MouseLeave -= new EventHandler(this.NumericUpDown_MouseLeave);
                    break;
                }
            }
        }

        private void RegisterSubTextBoxEventHandler()
        {
            if (null == this.NumericUpDown)
            {
                return;
            }
            foreach (Control c in this.NumericUpDown.Controls)
            {
                if (c is TextBox)
                {
                    c.MouseHover += new EventHandler(this.NumericUpDown_MouseHover);
                    c.MouseLeave += new EventHandler(this.NumericUpDown_MouseLeave);
                    break;
                }
            }
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Verifies that the <see cref="LabeledControlMgr.PropDesc"/> property
        /// is configured properly.
        /// </summary>
        protected override void VerifyProperty()
        {
            // The base checks run first. The raw type must be IConvertible for Convert.ChangeType
            // in NumericUpDown_ValueChanged, and it must also be IFormattable.
            base.VerifyProperty();

            // If we have a property, it must be an IConvertible and an IFormattable...
            if (null != this.PropDesc)
            {
                if (false == typeof(IConvertible).IsAssignableFrom(this.PropDesc.RawValueType))
                {
                    throw new TorvaZa.ConnectedComponentsWorkbench.Utilities.TypeMismatchException(this.PropDesc.RawValueType, typeof(IConvertible));
                }
                if (false == typeof(IFormattable).IsAssignableFrom(this.PropDesc.RawValueType))
                {
                    throw new TorvaZa.ConnectedComponentsWorkbench.Utilities.TypeMismatchException(this.PropDesc.RawValueType, typeof(IFormattable));
                }
            }
        }
        /// <summary>
        /// Called when the value of the <see cref="LabeledControlMgr.ValueRangeProperty"/>
        /// is changed.
        /// </summary>
        /// <param name="valueRange">The new value range; or null if the
        /// value range is unlimited.</param>
        protected override void SetValueRange(IList<IdentifiedValue> valueRange)
        {
            // A bounded numeric range needs at least two entries with a non-null first entry;
            // entry 0 becomes Minimum and entry 1 becomes Maximum. Anything else falls back to the
            // Int32 range.
            if (null != valueRange &&
                valueRange.Count >= 2 &&
                null != valueRange[0] &&
                RangeType.BoundedNumeric == valueRange[0].PropDesc.ValueRangeType)
            {
                this.Minimum = valueRange[0].ToDecimal();
                this.Maximum = valueRange[1].ToDecimal();
            }
            else
            {
                // An Int32 bound fits in a decimal exactly, so this range is held without loss.
                this.Minimum = int.MinValue;
                this.Maximum = int.MaxValue;
            }
            if (null != this.PropDesc)
            {
                // Runs after Minimum and Maximum are set, so these hard limits clamp them.
                // Example: if the tables give 0 and 255, a Minimum of int.MinValue is raised to 0
                // and a Maximum of int.MaxValue is lowered to 255.
                this.ValueRangeMaximum = TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMaxValues[this.PropDesc.RawValueType];
                this.ValueRangeMinimum = TorvaZa.ConnectedComponentsWorkbench.Utilities.Types.IntegerMinValues[this.PropDesc.RawValueType];
            }
        }
        #endregion
    }
}
