/*
 * Extends the WinForms numeric spinner with range validation. An invalid value is shown by a
 * colored frame drawn on the parent and by an error tooltip, and the control is exposed to UI
 * Automation as a spinner with the RangeValue pattern. Value changes, text edits, paints and focus
 * events all feed one flow: CheckValueValid decides validity, GetBorderColor picks a color, and
 * SetBorderColor draws a rectangle around the control on the parent's surface. The
 * currentBorderColor field is shared state: handlers reset it to the parent's background, and
 * hover compares it to InvalidColor before showing the tooltip. Typed text is rolled back to the
 * last in-range text, and WndProc answers WM_GETOBJECT so automation clients reach the provider
 * members.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.ComponentModel;
using System.Drawing;
using SELDALOR.Core.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUIAutoProvider
{
    public class CommonNumericUpDown : NumericUpDown, IRawElementProviderSimple, IRangeValueProvider
    {
        /// <summary>
        /// Window message asking for an accessibility object; WndProc intercepts it to hand out
        /// this control's automation provider.
        /// </summary>
        public const int WM_GETOBJECT = 0x003D;
        /// <summary>
        /// Width of the frame pen; SetBorderColor also uses it to push the rectangle one unit
        /// outside the control's bounds.
        /// </summary>
        private const float penWidth = 1.0f;

        #region Properties.Public

        [Category("Managed Controls")]
        [Description("The ToolTip for dispaly error message.")]
        public ToolTip ErrorMessageToolTip { get; set; }

        /// <summary>
        /// Upper bound for the validity check only, separate from the base Maximum: the base bounds
        /// limit what can be typed, while this pair decides whether the frame turns InvalidColor.
        /// </summary>
        [Category("Data")]
        [Description("The maximum value for the valid value.")]
        public decimal MaximumValue { get; set; }

        [Category("Data")]
        [Description("The minimum value for the valid value.")]
        public decimal MinimumValue { get; set; }

        /// <summary>
        /// When Value equals MaximumValue exactly, CheckValueValid returns this flag instead of
        /// true.
        /// </summary>
        [Category("Behavior")]
        [Description("The indicate to determine the MaximumValue is allowable.")]
        public bool IsMaxValueAllowable { get; set; }

        /// <summary>
        /// When Value equals MinimumValue exactly, CheckValueValid returns this flag instead of
        /// true.
        /// </summary>
        [Category("Behavior")]
        [Description("The indicate to determine the MinimumValue is allowable.")]
        public bool IsMinValueAllowable { get; set; }

        /// <summary>
        /// Master switch for CheckValueValid; when false every value counts as valid, so no
        /// InvalidColor frame or tooltip appears whatever the bounds say.
        /// </summary>
        [Category("Behavior")]
        [Description("The indicate to determine to verify by the regex.")]
        public bool IsVerifyRangeValue { get; set; }

        [Category("Behavior")]
        [Description("The ToolTip for dispaly error message.")]
        public Point ToolTipsLocation
        {
            // An explicitly set location wins, with (0,0) meaning unset, so the tooltip cannot be
            // pinned at exactly the top-left corner. Otherwise it follows the mouse when the
            // cursor is over the control, or sits past the right edge: with Width 120 that gives
            // (124, 10).
            get
            {
                if (this.toolTipLocation != new Point(0, 0))
                {
                    return this.toolTipLocation;
                }

                int locationX = 0;
                int locationY = 0;
                
                if (this.IsMouseInControl)
                {
                    Point mousePoint = this.PointToClient(Control.MousePosition); 

                    locationX = mousePoint.X + this.positionXOffset;
                    locationY = mousePoint.Y + this.positionYOffset;
                }
                else
                {
                    locationX = this.Width + this.positionXOffset;
                    locationY = this.positionYOffset;
                }

                return new Point(locationX, locationY);
            }
            set
            {
                this.toolTipLocation = value;
            }
        }

        [Category("Behavior")]
        [Description("The error message for verify NumericUpDown.")]
        public string ErrorMessage { get; set; }

        [Category("Behavior")]
        [Description("The invalid border color for NumericUpDown.")]
        public Color InvalidColor { get; set; }

        /// <summary>
        /// Re-raised from the ValueChanged handler after the stored border color is reset and
        /// before the tooltip and parent refresh are handled.
        /// </summary>
        public event EventHandler<EventArgs> ValueChangedEvent;

        /// <summary>
        /// When true and range checking is on, CheckValueValid returns IsValueValid as set by the
        /// caller and skips the built-in bounds entirely.
        /// </summary>
        [Category("Behavior")]
        [Description("The indicate to determine the verificatiol of value is external or not.")]
        public bool IsVerificationExternal { get; set; }

        [Category("Behavior")]
        [Description("The indicate to determine the value is valid or not.")]
        public bool IsValueValid { get; set; }

        #endregion

        #region Properties.Private

        /// <summary>
        /// Guards against repeated Show and Hide calls; the tooltip is shown at most once until it
        /// is hidden again.
        /// </summary>
        private bool IsToolTipShown { get; set; }

        /// <summary>
        /// DisplayRectangle is in client coordinates, so the screen cursor position is converted
        /// with PointToClient first.
        /// </summary>
        private bool IsMouseInControl
        {
            get
            {
                return this.DisplayRectangle.Contains(this.PointToClient(MousePosition));
            }
        }

        /// <summary>
        /// The editable part of the spinner is a child TextBox; the first one found is returned, or
        /// null when there is none.
        /// </summary>
        private TextBox InnerTextBox
        {
            get
            {
                foreach (Control control in this.Controls)
                {
                    if (control is TextBox)
                    {
                        return control as TextBox;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Last in-range text, used by the TextChanged handler to roll back input that parses
        /// outside Minimum..Maximum.
        /// </summary>
        private string PreviousText { get; set; }

        /// <summary>
        /// Set while Return is the latest key down; UpdateInnerEditText consumes it when the inner
        /// box still has focus.
        /// </summary>
        private bool IsEnterKeyPressed { get; set; }

        /// <summary>
        /// Set by ValueChanged and cleared at the end of the next TextChanged, so a text change
        /// following a value change only records PreviousText instead of being range-checked.
        /// </summary>
        private bool IsValueChangedEventHappened { get; set; }

        #endregion

        #region Fields.Private

        /// <summary>
        /// Color of the frame last drawn or reset; Color.Empty until a parent background or a paint
        /// pass sets it.
        /// </summary>
        private Color currentBorderColor = Color.Empty;

        /// <summary>
        /// (0,0) doubles as "not set" in the ToolTipsLocation getter.
        /// </summary>
        private Point toolTipLocation = new Point(0, 0);

        /// <summary>
        /// Offsets added to the computed tooltip position in both placement cases of
        /// ToolTipsLocation.
        /// </summary>
        private int positionXOffset = 4;
        private int positionYOffset = 10;

        #endregion

        #region Constructor

        /// <summary>
        /// Hooks the inner TextBox's hover, leave and text events plus the control's own events.
        /// Each subscription is removed before it is added, so this constructor never attaches a
        /// handler twice. The break means only the first TextBox child is wired.
        /// </summary>
        public CommonNumericUpDown()
        {
            foreach (Control control in this.Controls)
            {
                if (control is TextBox)
                {
                    control.MouseHover -= CommonNumericUpDown_MouseHover;
                    control.MouseHover += CommonNumericUpDown_MouseHover;

                    control.MouseLeave -= CommonNumericUpDown_MouseLeave;
                    control.MouseLeave += CommonNumericUpDown_MouseLeave;

                    control.TextChanged -= CommonNumericUpDown_TextChanged;
                    control.TextChanged += CommonNumericUpDown_TextChanged;
                    break;
                }
            }

            this.ValueChanged -= CommonNumericUpDown_ValueChanged;
            this.ValueChanged += CommonNumericUpDown_ValueChanged;

            this.Paint -= CommonNumericUpDown_Paint;
            this.Paint += CommonNumericUpDown_Paint;

            this.Leave -= CommonNumericUpDown_Leave;
            this.Leave += CommonNumericUpDown_Leave;

            this.LostFocus -= CommonNumericUpDown_LostFocus;
            this.LostFocus += CommonNumericUpDown_LostFocus;

            this.ParentChanged -= CommonNumericUpDown_ParentChanged;
            this.ParentChanged += CommonNumericUpDown_ParentChanged;

            this.KeyUp -= CommonNumericUpDown_KeyUp;
            this.KeyUp += CommonNumericUpDown_KeyUp;

            this.KeyDown -= CommonNumericUpDown_KeyDown;
            this.KeyDown += CommonNumericUpDown_KeyDown;

            if (this.Parent != null)
            {
                this.currentBorderColor = this.Parent.BackColor;
            }

            // Seeds the rollback text with the initial display text, so the first out-of-range
            // entry has something to revert to.
            if (this.PreviousText == null)
            {
                this.PreviousText = this.Text;
            }

            this.IsEnterKeyPressed = false;
            this.IsValueChangedEventHappened = false;
        }

        #endregion

        #region Functions.Private

        /// <summary>
        /// Draws on the parent through CreateGraphics, so the frame lies outside this control's
        /// client area and is erased whenever the parent repaints; Parent_Paint triggers a new pass
        /// to redraw it. Without a parent, nothing is drawn and the stored color stays unchanged.
        /// </summary>
        private void SetBorderColor(Color color)
        {
            if (this.Parent == null)
            {
                return;
            }

            this.currentBorderColor = color;

            using (Pen pen = new Pen(this.currentBorderColor, penWidth))
            using (Graphics graphics = this.Parent.CreateGraphics())
            {
                #region Draws a pane

                // The rectangle starts one pen width above and left of the control; at Location
                // (10,20) with size 100x24 it spans (9,19) to (110,44).
                graphics.DrawRectangle(
                    pen,
                    this.Location.X - penWidth,
                    this.Location.Y - penWidth,
                    this.Width + penWidth,
                    this.Height + penWidth);

                #endregion
            }
        }

        /// <summary>
        /// A valid value gets the parent's background, which hides the frame. An invalid value
        /// keeps the stored color while focused and switches to InvalidColor only once focus is
        /// elsewhere. Without a parent, it falls back to the control's own BackColor.
        /// </summary>
        private Color GetBorderColor()
        {
            if (this.Parent != null)
            {
                if (this.CheckValueValid() == true)
                {
                    return this.Parent.BackColor;
                }

                if (this.Focused == true)
                {
                    return this.currentBorderColor;
                }

                return this.InvalidColor;
            }

            return this.BackColor;
        }

        /// <summary>
        /// Uses ErrorMessage when it is set, otherwise the localized range message formatted with
        /// MinimumValue and MaximumValue. The location is computed before the guard, so it reflects
        /// the cursor at call time.
        /// </summary>
        private void ShowErrorMessage()
        {
            Point location = this.ToolTipsLocation;

            if (this.ErrorMessageToolTip != null && this.IsToolTipShown == false)
            {
                if (String.IsNullOrEmpty(this.ErrorMessage) == true)
                {
                    this.ErrorMessageToolTip.Show(
                        String.Format(CustomizedControl.NumericControlValidRangeMessage, this.MinimumValue, this.MaximumValue),
                        this,
                        location);
                }
                else
                {
                    this.ErrorMessageToolTip.Show(this.ErrorMessage, this, location);
                }

                this.IsToolTipShown = true;
            }
        }

        private void HideErrorMessage()
        {
            if (this.ErrorMessageToolTip != null && this.IsToolTipShown == true)
            {
                this.IsToolTipShown = false;
                this.ErrorMessageToolTip.Hide(this);
            }
        }

        /// <summary>
        /// Checks run in a fixed order: external result, then strict bounds, then the endpoints.
        /// With MinimumValue 1 and MaximumValue 10, 0 and 11 fail and 5 passes; 1 passes only with
        /// IsMinValueAllowable and 10 only with IsMaxValueAllowable. Equal bounds are decided by
        /// the minimum flag, because it is tested first.
        /// </summary>
        private bool CheckValueValid()
        {
            if (this.IsVerifyRangeValue == true)
            {
                if (this.IsVerificationExternal == true)
                {
                    return this.IsValueValid;
                }
                
                if (this.Value < MinimumValue || this.Value > MaximumValue)
                {
                    return false;
                }


                if (this.Value == MinimumValue)
                {
                    return this.IsMinValueAllowable;
                }
                else if (this.Value == MaximumValue)
                {
                    return this.IsMaxValueAllowable;
                }
            }

            return true;
        }

        /// <summary>
        /// Refreshing the parent raises its Paint, which reaches Parent_Paint and then this
        /// control's Paint, where the frame is recomputed.
        /// </summary>
        private void RefreshParent()
        {
            if (this.Parent != null)
            {
                this.Parent.Refresh();
            }
        }

        /// <summary>
        /// Equality with InvalidColor is the only record that the invalid frame is visible; hover
        /// uses it so the tooltip appears only after the frame has turned.
        /// </summary>
        private bool IsInvalidBorderShown()
        {
            return this.currentBorderColor == this.InvalidColor;
        }

        /// <summary>
        /// Copying the delegate to a local means a handler removed between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        private void OnValueChangedEvent(EventArgs e)
        {
            EventHandler<EventArgs> valueChangedEvent = this.ValueChangedEvent;

            if (valueChangedEvent != null)
            {
                valueChangedEvent(this, e);
            }
        }
        #endregion

        #region Events Handlers

        private void CommonNumericUpDown_MouseLeave(object sender, EventArgs e)
        {
            this.HideErrorMessage();
        }

        /// <summary>
        /// Both conditions must hold: the value is invalid and the frame already shows
        /// InvalidColor, which GetBorderColor picks only while the control is unfocused.
        /// </summary>
        private void CommonNumericUpDown_MouseHover(object sender, EventArgs e)
        {
            if (this.CheckValueValid() == false && this.IsInvalidBorderShown() == true)
            {
                this.ShowErrorMessage();
            }
        }

        /// <summary>
        /// Steps run in a fixed order: mark the change for the following TextChanged, notify
        /// subscribers, hide the tooltip if the value is now valid, then refresh the parent so the
        /// frame is redrawn.
        /// </summary>
        private void CommonNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Resets the stored border color so the paint pass starts from the parent background,
            // when there is a parent yet.
            if (this.Parent != null)
            {
                this.currentBorderColor = this.Parent.BackColor;
            }
            this.IsValueChangedEventHappened = true;

            this.OnValueChangedEvent(e);

            if (this.CheckValueValid() == true)
            {
                this.HideErrorMessage();
            }

            this.RefreshParent();
        }

        /// <summary>
        /// Guards typed input: a number parsing outside the base Minimum..Maximum is replaced by
        /// PreviousText with the caret at the end, and an in-range number becomes the new
        /// PreviousText. Unparsable text such as "-" or empty is left alone and not recorded. With
        /// Maximum 100 and PreviousText "12", typing 3 gives "123", which reverts to "12".
        /// </summary>
        private void CommonNumericUpDown_TextChanged(object sender, EventArgs e)
        {
            if (!this.IsValueChangedEventHappened)
            {
                if (this.Parent != null)
                {
                    this.currentBorderColor = this.Parent.BackColor;
                }

                decimal inputValue = 0;
                bool isValid = decimal.TryParse(this.InnerTextBox.Text, out inputValue);

                if (isValid == true)
                {
                    if (inputValue < this.Minimum || inputValue > this.Maximum)
                    {
                        this.InnerTextBox.Text = this.PreviousText;
                        this.InnerTextBox.SelectionStart = this.InnerTextBox.Text.Length;
                    }
                    else
                    {
                        this.PreviousText = this.InnerTextBox.Text;
                    }
                }

                this.RefreshParent();
            }
            else
            {
                this.PreviousText = this.InnerTextBox.Text;
            }

            // Clearing here limits the flag to the one TextChanged after each value change.
            this.IsValueChangedEventHappened = false;
        }

        /// <summary>
        /// Any key other than Return clears the flag, so only an Enter press that is still the
        /// latest key counts.
        /// </summary>
        private void CommonNumericUpDown_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.IsEnterKeyPressed = true;
            }
            else
            {
                this.IsEnterKeyPressed = false;
            }
        }

        private void CommonNumericUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            this.IsEnterKeyPressed = false;
        }

        /// <summary>
        /// While the inner box has focus, only a pending Enter press is consumed, clearing both
        /// flags and leaving the text as typed. Once focus is off the inner box, the base
        /// UpdateEditText rebuilds the text from the control's value.
        /// </summary>
        protected void UpdateInnerEditText()
        {
            if (this.InnerTextBox.Focused)
            {
                if (this.IsEnterKeyPressed)
                {
                    if (this.IsValueChangedEventHappened)
                    {
                        this.IsValueChangedEventHappened = false;
                    }

                    this.IsEnterKeyPressed = false;
                    return;
                }
            }
            else
            {
                this.UpdateEditText();
            }
        }

        /// <summary>
        /// Invalidate forces a paint, so the frame can switch to InvalidColor now that the control
        /// has lost focus.
        /// </summary>
        private void CommonNumericUpDown_Leave(object sender, EventArgs e)
        {
            this.HideErrorMessage();

            this.UpdateInnerEditText();

            this.Invalidate();
        }

        private void CommonNumericUpDown_LostFocus(object sender, EventArgs e)
        {
            // An emptied box is turned into zero when focus is lost, so the text never stays
            // blank; zero is held within Minimum and Maximum, so with Minimum 1 it becomes 1.
            if (this.Text == String.Empty)
            {
                this.Value = Math.Min(Math.Max(0, this.Minimum), this.Maximum);

                this.Text = this.Value.ToString();
            }

            // Invalidate runs only when focus has left the whole parent, not when it moved to a
            // sibling.
            this.UpdateInnerEditText();

            if (this.Parent != null && this.Parent.ContainsFocus == false)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Each new parent gets a Paint hook, so the frame drawn on its surface is restored after
        /// the parent repaints.
        /// </summary>
        private void CommonNumericUpDown_ParentChanged(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                this.Parent.Paint += new PaintEventHandler(Parent_Paint);
            }
        }

        /// <summary>
        /// Invalidating from the parent's paint schedules this control's Paint, which draws the
        /// frame back on top of the freshly painted parent.
        /// </summary>
        void Parent_Paint(object sender, PaintEventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Turns validity into the visible frame: hides a stale tooltip when the value is valid,
        /// then picks the color and draws it.
        /// </summary>
        private void CommonNumericUpDown_Paint(object sender, EventArgs e)
        {
            if (this.CheckValueValid() == true)
            {
                this.HideErrorMessage();
            }

            Color borderColor = this.GetBorderColor();

            this.SetBorderColor(borderColor);
        }

        #endregion

        #region Overrides.Protected

        /// <summary>
        /// Only WM_GETOBJECT requests for the UI Automation root object id get this provider; other
        /// ids and all other messages go to the base control.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GETOBJECT)
            {
                const int UiaRootObjectId = -25;

                Int64 lParam = m.LParam.ToInt64();

                if (lParam == UiaRootObjectId)
                {
                    m.Result = AutomationInteropProvider.ReturnRawElementProvider(this.Handle, m.WParam, m.LParam, this);
                    return;
                }
            }

            base.WndProc(ref m);
        }

        #endregion

        #region Overrides.IRawElementProviderSimple

        //功能：实现Pattern
        //实现：返回IRangeValueProvider
        object IRawElementProviderSimple.GetPatternProvider(int pattenId)
        {
            // Only the RangeValue pattern is offered, served by this control itself; every other
            // pattern id gets null.
            if (pattenId == RangeValuePatternIdentifiers.Pattern.Id)
            {
                return this;
            }
            return null;
        }

        //功能：返回Property的值
        //实现：如下
        object IRawElementProviderSimple.GetPropertyValue(int propertyId)
        {
            //返回ControlType
            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                return ControlType.Spinner.Id;
            }
            //返回Name或AutomationId
            if (propertyId == AutomationElementIdentifiers.NameProperty.Id || propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
            {
                // Name serves as both the accessible name and the AutomationId.
                return this.Name;
            }
            //返回类名
            if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                return this.GetType().ToString();
            }
            //返回是否支持获取焦点
            else if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
            {
                // Computed from CanFocus and read on the UI thread through Invoke, since provider
                // calls can arrive on other threads.
                bool canFocus = false;

                this.Invoke((MethodInvoker)(() =>
                {
                    canFocus = this.CanFocus;
                }));

                return canFocus;
            }
            //返回是否可用
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            {
                return this.Enabled;
            }

            return null;
        }

        //功能：返回宿主Provider
        //实现：利用Invoke返回窗体的Provider
        IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
        {
            get
            {
                IntPtr hwnd = IntPtr.Zero;
                // The window handle is read through Invoke so the host provider lookup gets it
                // from the UI thread.
                this.Invoke((MethodInvoker)(() =>
                {
                    hwnd = this.Handle;
                }));

                return AutomationInteropProvider.HostProviderFromHandle(hwnd);
            }
        }

        //实现：返回类型为ServerSideProdiver
        ProviderOptions IRawElementProviderSimple.ProviderOptions
        {
            get
            {
                // Declares a server-side provider, one running in the process that owns the
                // window.
                return ProviderOptions.ServerSideProvider;
            }
        }

        #endregion

        #region Overrides.IRangeValueProvider

        //功能：大滚动值
        //实现：自定义
        double IRangeValueProvider.LargeChange
        {
            get
            {
                // LargeChange and SmallChange both report Increment, so automation clients see a
                // single step size.
                return (double)Increment;
            }
        }

        //功能：小滚动值
        //实现：自定义
        double IRangeValueProvider.SmallChange
        {
            get
            {
                return (double)Increment;
            }
        }

        //功能：最大值
        //实现：自定义
        double IRangeValueProvider.Maximum
        {
            get
            {
                // Automation sees the base Minimum and Maximum, not the MinimumValue and
                // MaximumValue used for the frame.
                return (double)Maximum;
            }
        }

        //功能：最小值
        //实现：自定义
        double IRangeValueProvider.Minimum
        {
            get
            {
                return (double)Minimum;
            }
        }

        //功能：是否只读
        //实现：自定义
        bool IRangeValueProvider.IsReadOnly
        {
            get
            {
                return ReadOnly;
            }
        }

        //功能：返回当前值
        //实现：自定义
        double IRangeValueProvider.Value
        {
            get
            {
                // Value parses the edit text, so it is read on the UI thread.
                decimal value = 0;
                this.Invoke((MethodInvoker)(() =>
                {
                    value = Value;
                }));
                return (double)value;
            }
        }

        //功能：设置当前值
        //实现：自定义
        void IRangeValueProvider.SetValue(double value)
        {
            // Out-of-range requests are rejected before any marshalling, and only the assignment
            // runs on the UI thread through Invoke. With Maximum 100, SetValue(150) throws and
            // leaves Value unchanged.
            if (value < (double)Minimum | value > (double)Maximum)
            {
                throw new ArgumentOutOfRangeException();
            }

            this.Invoke((MethodInvoker)(() =>
            {
                Value = (decimal)value;
            }));
        }

        #endregion
    }
}
