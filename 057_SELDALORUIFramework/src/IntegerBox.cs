/*
 * Provides a single-line text box for whole numbers between Minimum and Maximum, optionally
 * narrowed to the range of an integer ValueType. Each edit goes through OnTextChanged, which
 * parses the trimmed text: an in-bounds number is taken, a partial entry that further typing could
 * bring into range is taken but flagged incomplete and painted with IncompleteColor, and anything
 * else is undone by Revert, restoring the last accepted text and the selection saved at the last
 * key down. While Revert writes, IsReverting disables the box and makes the change, focus and
 * enabled handlers skip their work. The control also answers UI Automation itself as an edit
 * element with a range-value pattern.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Diagnostics;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Windows.Automation.Provider;
using System.Windows.Automation;

namespace SELDALOR.UI.Framework
{
    ////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// A control for entering signed integer values within a specified range.
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////////////
    [DefaultEvent("ValueChanged")]
    [DefaultProperty("Value")]
    public class IntegerBox: TextBox, IIntegerControl, IRawElementProviderSimple, IRangeValueProvider
    {
        /// <summary>
        /// Together with the minimum default, this starts the range wide enough for every long and
        /// ulong value.
        /// </summary>
        private decimal maximum = ulong.MaxValue;
        public IntegerBox()
        {
            // Kept single-line, since the Multiline setter below ignores assignments; backColor
            // starts as the inherited color so BackColor reads true before it is ever set.
            base.Multiline = false;
            backColor = base.BackColor;
        }
        [Category("Behavior"),
         Description("The maximum value allowed to be entered.")]
        public decimal Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                // Fractions drop toward zero, so 9.7 becomes 9. A new maximum may not fall below
                // the current minimum, so moving [0, 10] to [20, 30] needs Maximum set before
                // Minimum; the other order throws.
                decimal newMaximum = decimal.Truncate(value);
                if (newMaximum < minimum || (valueType != null && newMaximum > Types.IntegerMaxValues[valueType]))
                {
                    throw new ArgumentOutOfRangeException("Maximum");
                }
                maximum = newMaximum;
                CheckChangedBoundaries();
            }
        }

        private decimal minimum = long.MinValue; // default minimum
        [Category("Behavior"),
         Description("The minimum value allowed to be entered.")]
        public decimal Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                decimal newMinimum = decimal.Truncate(value);
                // Same checks as Maximum, mirrored: not above the current maximum, nor below the
                // type's lowest value.
                if (newMinimum > maximum || (valueType != null && newMinimum < Types.IntegerMinValues[valueType]))
                {
                    throw new ArgumentOutOfRangeException("Minimum");
                }
                minimum = newMinimum;
                CheckChangedBoundaries();
            }
        }
        private Type valueType;
        [Category("Behavior"),
         Description("The underlying type of the displayed values.")]
        public Type ValueType
        {
            get
            {
                return valueType;
            }
            set
            {
                Type newValueType = value;
                if (newValueType == valueType) return;
                if (!Types.IsInteger(newValueType))
                {
                    throw new TypeMismatchException(newValueType.GetType(), Types.IntegerTypes);
                }
                valueType = newValueType;
                // Out-of-type bounds are pulled in through the fields directly, so no clipping or
                // ValueChanged runs here and the current value is kept.
                if (minimum < Types.IntegerMinValues[valueType])
                {
                    minimum = Types.IntegerMinValues[valueType];
                }
                if (maximum > Types.IntegerMaxValues[valueType])
                {
                    maximum = Types.IntegerMaxValues[valueType];
                }
            }
        }
        private decimal value;

        /// <summary>
        /// The larger of Maximum and the type's highest value; since the setters keep Maximum
        /// inside the type, this is the type's highest value once ValueType is set. With a type
        /// topping out at 127 and Maximum 50, it returns 127.
        /// </summary>
        private decimal TypeRangeMaximum
        {
            get
            {
                if (ValueType == null || Maximum > Types.IntegerMaxValues[valueType])
                {
                    return Maximum;
                }
                return Types.IntegerMaxValues[valueType];
            }
        }

        /// <summary>
        /// Mirror image: the smaller of Minimum and the type's lowest value.
        /// </summary>
        private decimal TypeRangeMinimum
        {
            get
            {
                if (ValueType == null || Minimum < Types.IntegerMinValues[valueType])
                {
                    return Minimum;
                }
                return Types.IntegerMinValues[valueType];
            }
        }

        [Category("Behavior"),
         Description("The current displayed value.")]
        public decimal Value
        {
            get
            {
                return value;
            }
            set
            {
                decimal newValue = decimal.Truncate(value);
                // A repeat of the current value is skipped unless valueText is empty, as at
                // start-up or after an empty entry was accepted; then the value is written back
                // into the box.
                if (newValue == this.value && valueText != string.Empty) return;
                // The check uses the type range, which always contains [Minimum, Maximum].
                if (TypeRangeMinimum <= newValue && newValue <= TypeRangeMaximum)
                {
                    this.value = newValue;
                    // ValueChanged fires before the text is updated, so handlers still see the old
                    // Text.
                    OnValueChanged(EventArgs.Empty);
                    valueText = newValue.ToString();
                    // With IsReverting set during the write, OnTextChanged does not parse the new
                    // text and no TextChanged event is raised for it.
                    Revert();
                }
                else
                {
                    if (!DesignMode)
                    {
                        throw new ArgumentOutOfRangeException("Value", string.Format("Value {0} is not in range [{1}, {2}].", newValue, TypeRangeMinimum, TypeRangeMaximum));
                    }
                }
            }
        }
        [Category("Behavior"),
         Browsable(false),
         Description("Indicates whether input is incomplete.")]
        public bool IsIncomplete { get; private set; }
        [Category("Property Changed"),
         Description("Event raised when the value of the Value property changes.")]
        public event EventHandler ValueChanged;
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
        private Color backColor;
        [Category("Appearance"),
         Description("The background color of the control.")]
        public new Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
                // Incomplete input keeps IncompleteColor on screen; UpdateBgColor applies the
                // stored color once input is complete.
                if (!IsIncomplete)
                {
                    base.BackColor = backColor;
                }
            }
        }
        private Color incompleteColor = Color.Empty;
        [Category("Appearance"),
         Description("Background color used to indicate that input is not complete.")]
        public Color IncompleteColor
        {
            get
            {
                return incompleteColor;
            }
            set
            {
                incompleteColor = value;
                UpdateBgColor();
            }
        }
        private bool isReverting;
        private bool origEnabled;
        [Category("Behavior"),
         Description("Specifies whether the current value is clipped or is cleared if a boundary value change makes it invalid.")]
        public bool ClipIfBoundsBecomeInvalid { get; set; }
        protected bool IsReverting
        {
            get
            {
                return isReverting;
            }
            set
            {
                // Setting the same state twice returns early, so origEnabled never captures the
                // disabled state.
                if (value == isReverting)
                {
                    return;
                }
                if (value)
                {
                    isReverting = true;
                    origEnabled = Enabled;
                    Enabled = false;
                }
                else
                {
                    // Enabled is restored while the flag is still set, so OnEnabledChanged skips
                    // this change too.
                    Enabled = origEnabled;
                    isReverting = false;
                }
            }
        }
        /// <summary>
        /// Multiline and the members after it are hidden from the property grid; those with
        /// setters, here and on CharacterCasing, Text and MaxLength, discard assignments.
        /// </summary>
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override bool Multiline
        {
            get
            {
                return base.Multiline;
            }
            set
            {
            }
        }
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string[] Lines
        {
            get
            {
                return base.Lines;
            }
        }
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool AcceptsReturn
        {
            get
            {
                return base.AcceptsReturn;
            }
        }
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool AcceptsTab
        {
            get
            {
                return base.AcceptsTab;
            }
        }
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CharacterCasing CharacterCasing
        {
            get
            {
                return base.CharacterCasing;
            }
            set
            {
            }
        }
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ScrollBars ScrollBars
        {
            get
            {
                return base.ScrollBars;
            }
        }
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool WordWrap
        {
            get
            {
                return base.WordWrap;
            }
        }
        /// <summary>
        /// Outside code can change the shown number only through Value or RefreshText; inside the
        /// class, writes go through base.Text.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
            }
        }
        [Browsable(false),
         DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override int MaxLength
        {
            get
            {
                return base.MaxLength;
            }
            set
            {
            }
        }
        private event EventHandler AcceptsTabChanged;
        private event ControlEventHandler ControlAdded;
        private event ControlEventHandler ControlRemoved;
        private event EventHandler MultilineChanged;
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Recorded before the key is handled, so a Revert caused by the resulting edit
            // restores the selection from before it; edits made without a key press restore the
            // selection from the last key down.
            selectionStart = SelectionStart;
            selectionLength = SelectionLength;
            base.OnKeyDown(e);
        }
        private string valueText = string.Empty;
        protected override void OnTextChanged(EventArgs e)
        {
            if (IsReverting) return;
            decimal newValue = 0;
            // Incomplete text is accepted too, so a partial entry still becomes the value: with
            // ValueType int and Minimum 10, typing 5 sets value to 5 and raises ValueChanged, and
            // an empty box sets it to 0.
            if (ValueTryParse(out newValue))
            {
                valueText = Text;
                if (newValue != value)
                {
                    value = newValue;
                    OnValueChanged(EventArgs.Empty);
                }
            }
            else
            {
                // Rejected text is replaced by the last accepted text.
                Revert();
            }
            UpdateBgColor();
            base.OnTextChanged(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            // Disabling the box during Revert can move focus away; taking it back keeps the user
            // in this box.
            if (IsReverting)
            {
                Focus();
                return;
            }
            base.OnLostFocus(e);
        }
        protected override void OnGotFocus(EventArgs e)
        {
            if (IsReverting) return;
            base.OnGotFocus(e);
        }
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (IsReverting) return;
            base.OnEnabledChanged(e);
        }
        private const int WM_GETOBJECT = 0x003D;
        protected override void WndProc(ref Message m)
        {
            // UI Automation asks for the client object through WM_GETOBJECT; replying with this
            // object exposes the provider members below, while all other messages get default
            // handling.
            if (m.Msg == WM_GETOBJECT &&
                (m.LParam.ToInt64() == (int)UIA.OBJID.CLIENT))
            {

                m.Result = AutomationInteropProvider.ReturnRawElementProvider(
                    this.Handle, m.WParam, m.LParam, this);
            }
            else
            {
                base.WndProc(ref m);
            }
        }
        /// <summary>
        /// Parses the text again, which also refreshes IsIncomplete; true only for a number within
        /// [Minimum, Maximum].
        /// </summary>
        public bool IsValueValid()
        {
            decimal newValue = 0;
            bool valueOK = ValueTryParse(out newValue);
            return valueOK && !IsIncomplete;
        }
        /// <summary>
        /// Drops any partial entry and shows Value again, without raising ValueChanged.
        /// </summary>
        public void RefreshText()
        {
            valueText = Value.ToString();
            Revert();
        }
        /// <summary>
        /// Returns true for text to keep, whether in bounds or incomplete, and false for text to
        /// revert; badValue is cleared only in the reject cases.
        /// </summary>
        private bool ValueTryParse(out decimal newValue)
        {
            // This method is complicated because the human user may have 
            // values in mind that partially match the state of the control.
            // The control must be doing its best to anticipate this.
            bool badValue = true;
            IsIncomplete = false;
            string newText = Text.Trim();
            if (Types.IntegerTryParse(newText, out newValue))
            {
                if (!(Minimum <= newValue && newValue <= Maximum))
                {
                    // Inside the type range but under Minimum, for example 5 on an int box with
                    // Minimum 10.
                    if (newValue >= TypeRangeMinimum && newValue < Minimum)
                    {
                        IsIncomplete = true; // Entered value too low but within range of type
                    }
                    else if (newValue <= TypeRangeMaximum && newValue > Maximum)
                    {
                        IsIncomplete = true; // Entered value too high but within range of type
                    }
                    else if (TypeRangeMinimum > 0 && 0 <= newValue && newValue < TypeRangeMinimum)
                    {
                        IsIncomplete = true; // Entered a leading zero but value cannot be all zeros
                    }
                    // Entered a leading zero but wondering if maybe negative value wants to be entered
                    else if (TypeRangeMaximum < 0 && newText[0] == '-' && TypeRangeMaximum < newValue && newValue <= 0)
                    {
                        IsIncomplete = true;
                    }
                    else
                    {
                        // For example 150 with no ValueType, Minimum 5 and Maximum 99 fits no case
                        // and is rejected.
                        badValue = false;
                    }
                }
            }
            else
            {
                // An empty box, or a lone minus when Minimum is negative, cannot parse yet but is
                // kept as incomplete with value 0.
                if (newText == string.Empty || (Minimum < 0 && newText == "-"))
                {
                    IsIncomplete = true;
                    newValue = 0;
                }
                else
                {
                    badValue = false;
                }
            }
            return badValue;
        }
        private void CheckChangedBoundaries()
        {
            if (!(minimum <= value && value <= maximum)) // Check if current value is valid in new range
            {
                // Clips when ClipIfBoundsBecomeInvalid is set and always in the designer.
                // Otherwise clearing the text lets OnTextChanged accept it as incomplete, setting
                // the value to 0.
                if (ClipIfBoundsBecomeInvalid || DesignMode)
                {
                    // Picks the bound that was crossed: 120 under a new Maximum of 100 becomes
                    // 100, and -3 under a new Minimum of 0 becomes 0.
                    Value = Value < Minimum ? Minimum : Maximum;
                }
                else
                {
                    // Clearing writes through base.Text because this class's Text setter ignores assignments.
                    base.Text = string.Empty;
                }
            }
        }
        private void Revert()
        {
            // Raising the flag first disables the box and makes OnTextChanged ignore the write
            // below.
            IsReverting = true;
            base.Text = valueText;
            // Setting the text resets the selection, so the one saved at the last key down is put
            // back.
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
            IsReverting = false;
            Invalidate();
        }
        private void UpdateBgColor()
        {
            if (IsIncomplete)
            {
                base.BackColor = incompleteColor;
            }
            else
            {
                base.BackColor = backColor;
            }
        }
        private int selectionStart;
        private int selectionLength;
        #region UIA Support

        /// <summary>
        /// The handle is read through Invoke so it is fetched on the control's own thread,
        /// whichever thread UI Automation calls from.
        /// </summary>
        IRawElementProviderSimple IRawElementProviderSimple.HostRawElementProvider
        {
            get
            {
                IntPtr hwnd = IntPtr.Zero;
                this.Invoke(new MethodInvoker(() => { hwnd = this.Handle; }));
                return AutomationInteropProvider.HostProviderFromHandle(hwnd);
            }
        }

        object IRawElementProviderSimple.GetPatternProvider(int pattenId)
        {
            // Only the range-value pattern is offered, with this control as its provider.
            if (pattenId == RangeValuePatternIdentifiers.Pattern.Id)
            {
                return this;
            }
            return null;
        }

        object IRawElementProviderSimple.GetPropertyValue(int propertyId)
        {
            object ret = null;
            if (propertyId == AutomationElementIdentifiers.ControlTypeProperty.Id)
            {
                ret = ControlType.Edit.Id;
            }
            else if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
            {
                // The accessible name is the current value as text.
                ret = this.Value.ToString();
            }
            else if (propertyId == AutomationElementIdentifiers.AutomationIdProperty.Id)
            {
                ret = Name;
            }
            else if (propertyId == AutomationElementIdentifiers.ClassNameProperty.Id)
            {
                ret = this.GetType().ToString();
            }
            else if (propertyId == AutomationElementIdentifiers.HasKeyboardFocusProperty.Id)
            {
                bool canFocus = false;
                this.Invoke(new MethodInvoker(() => { canFocus = CanFocus; }));
                ret = canFocus;
            }
            else if (propertyId == AutomationElementIdentifiers.IsEnabledProperty.Id)
            {
                ret = this.Enabled;
            }
            return ret;
        }

        ProviderOptions IRawElementProviderSimple.ProviderOptions => ProviderOptions.ServerSideProvider;
        double IRangeValueProvider.LargeChange { get { return 1.0; } }

        double IRangeValueProvider.SmallChange { get { return 1.0; } }

        /// <summary>
        /// Reported as [Minimum, Maximum], which may be narrower than the type range the Value
        /// setter allows.
        /// </summary>
        double IRangeValueProvider.Maximum { get { return (double)Maximum; } }

        double IRangeValueProvider.Minimum { get { return (double)Minimum; } }

        bool IRangeValueProvider.IsReadOnly { get { return this.ReadOnly; } }

        double IRangeValueProvider.Value
        {
            get { return (double)Value; }
        }

        void IRangeValueProvider.SetValue(double value)
        {
            MethodInvoker m = null;
            // Values outside [Minimum, Maximum] are refused before touching the control; the rest
            // is assigned on the control's thread, where truncation stores 7.9 as 7.
            if (value < (double)Minimum || value > (double)Maximum) throw new ArgumentOutOfRangeException();
            if (m == null) m = new MethodInvoker(() => { Value = (decimal)value; });
            Invoke(m);
        }

        #endregion
    }
}
