/*
 * Presents a four-part dotted address as four small numeric TextBoxes with dot Labels between
 * them, laid out inside this TextBox subclass, and exposes them as one Text value. The constructor
 * builds the child controls, copies them into two lists and then hooks shared handlers, so the
 * lists must be filled before InitializeEvent, OnEnabledChanged or the Text setter use them.
 * Per-field KeyDown handlers filter keys and move the caret between fields. Per-field TextChanged
 * handlers cap each part at 255 and re-raise TextChanged on this control. Mouse, click, hover and
 * focus-loss events from the children are forwarded so callers can treat the box as one control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    public partial class IPAddressBox : TextBox
    {
        #region Private Enums

        /// <summary>
        /// Tells the static Focus helper where to put the caret when nothing is selected: Forward
        /// puts it at the start of the next field, Reverse at the end of the previous one.
        /// </summary>
        private enum Direction
        {
            Forward,
            Reverse
        }

        /// <summary>
        /// Whether the static Focus helper selects the whole text of the target field (All) or only
        /// places the caret (None).
        /// </summary>
        private enum Selection : byte
        {
            None = 0,
            All = 1
        }

        #endregion

        #region Private Constants

        /// <summary>
        /// Upper bound for one address part; larger typed or assigned values are replaced by this
        /// number in the TextChanged handlers.
        /// </summary>
        private const int FieldMaxValue = 255;
        /// <summary>
        /// The four field TextBoxes in left-to-right order, filled by InitializeSubControl; it
        /// stays empty until the constructor reaches that call.
        /// </summary>
        private List<TextBox> fieldTextBox = new List<TextBox>();
        /// <summary>
        /// The three dot Labels, used only for recoloring and for forwarding mouse events.
        /// </summary>
        private List<Label> dotLabel = new List<Label>();
        #endregion

        #region Constructors

        public IPAddressBox()
        {
            // InitializeComponent must run first because the next two calls read the
            // designer-created fields, and InitializeSubControl must precede InitializeEvent,
            // which subscribes through the lists it fills.
            InitializeComponent();
            InitializeSubControl();
            InitializeEvent();
        }

        #endregion

        #region Public Properties

        public override String Text
        {
            get
            {
                return Field1Tb.Text + Dot1Lbl.Text
                     + Field2Tb.Text + Dot2Lbl.Text
                     + Field3Tb.Text + Dot3Lbl.Text
                     + Field4Tb.Text;
            }

            set
            {
                if (value == "0.0.0.0")
                {
                    foreach (TextBox tb in this.fieldTextBox)
                    {
                        tb.Text = string.Empty;
                    }
                }
                else
                {
                    String[] parts = value.Split(new Char[] { '.' });
                    if (parts.Length == 4)
                    {
                        Field1Tb.Text = parts[0];
                        Field2Tb.Text = parts[1];
                        Field3Tb.Text = parts[2];
                        Field4Tb.Text = parts[3];
                    }
                }
            }
        }

        /// <summary>
        /// True while any of the four fields has focus, since keyboard focus sits in a child rather
        /// than in this control.
        /// </summary>
        public override Boolean Focused
        {
            get
            {
                return Field1Tb.Focused
                    || Field2Tb.Focused
                    || Field3Tb.Focused
                    || Field4Tb.Focused;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Recolors the layout, fields and dots together because each child carries its own
        /// BackColor; disabled uses the Control system color, enabled uses white.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            #region | CCW Style |
            if (!this.Enabled)
            {
                topLayout.BackColor = SystemColors.Control;
                foreach (TextBox field in fieldTextBox)
                {
                    field.BackColor = SystemColors.Control;
                }
                foreach (Label dot in dotLabel)
                {
                    dot.BackColor = SystemColors.Control;
                }
            }
            else 
            {
                topLayout.BackColor = Color.White;
                foreach(TextBox field in fieldTextBox)
                {
                    field.BackColor = Color.White;
                }
                foreach (Label dot in dotLabel)
                {
                    dot.BackColor = Color.White;
                }
            }
            #endregion
            base.OnEnabledChanged(e);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Normalizes the first field after every change and then re-raises TextChanged on the
        /// whole control. Writing Text here re-enters this handler, which then works on the
        /// shortened or normalized string.
        /// </summary>
        private void Field1Tb_TextChanged(Object sender, EventArgs e)
        {
            Int32 value;
            String text = Field1Tb.Text;
            // Unparsable text loses its last character, so "12a" becomes "12" with the caret moved
            // to the end; an empty string or a single bad character (pos 0 or -1) empties the
            // field.
            if (!Int32.TryParse(text, out value))
            {
                if (Field1Tb.Text != null)
                {
                    Int32 pos = text.Length - 1;
                    if (pos > 0)
                    {
                        Field1Tb.Text = text.Substring(0, pos);
                        Field1Tb.SelectionStart = Field1Tb.TextLength;
                    }
                    else
                    {
                        Field1Tb.Text = null;
                    }
                }
            }
            else
            {
                // Parsed values are rewritten in canonical form: "300" becomes "255" and "007"
                // becomes "7".
                if (value > FieldMaxValue)
                {
                    Field1Tb.Text = FieldMaxValue.ToString();
                }
                else
                {
                    Field1Tb.Text = value.ToString();
                }

                // Only a three-character result advances, so "007" (now "7") stays put while "300"
                // (now "255") moves focus to Field2Tb.
                if (Field1Tb.TextLength == 3)
                {
                    Field2Tb.Focus();
                }
            }
            // Also runs for the nested re-entrant calls, so one keystroke can raise this control's
            // TextChanged more than once.
            this.OnTextChanged(e);
        }

        /// <summary>
        /// Same normalization as Field1Tb_TextChanged; a three-character value moves focus to
        /// Field3Tb.
        /// </summary>
        private void Field2Tb_TextChanged(Object sender, EventArgs e)
        {
            Int32 value;
            String text = Field2Tb.Text;
            if (!Int32.TryParse(text, out value))
            {
                if (Field2Tb.Text != null)
                {
                    Int32 pos = text.Length - 1;
                    if (pos > 0)
                    {
                        Field2Tb.Text = text.Substring(0, pos);
                        Field2Tb.SelectionStart = Field2Tb.TextLength;
                    }
                    else
                    {
                        Field2Tb.Text = null;
                    }
                }
            }
            else
            {
                if (value > FieldMaxValue)
                {
                    Field2Tb.Text = FieldMaxValue.ToString();
                }
                else
                {
                    Field2Tb.Text = value.ToString();
                }

                if (Field2Tb.TextLength == 3)
                {
                    Field3Tb.Focus();
                }
            }
            this.OnTextChanged(e);
        }

        /// <summary>
        /// Same normalization as Field1Tb_TextChanged; a three-character value moves focus to
        /// Field4Tb.
        /// </summary>
        private void Field3Tb_TextChanged(Object sender, EventArgs e)
        {
            Int32 value;
            String text = Field3Tb.Text;
            if (!Int32.TryParse(text, out value))
            {
                if (Field3Tb.Text != null)
                {
                    Int32 pos = text.Length - 1;
                    if (pos > 0)
                    {
                        Field3Tb.Text = text.Substring(0, pos);
                        Field3Tb.SelectionStart = Field3Tb.TextLength;
                    }
                    else
                    {
                        Field3Tb.Text = null;
                    }
                }
            }
            else
            {
                if (value > FieldMaxValue)
                {
                    Field3Tb.Text = FieldMaxValue.ToString();
                }
                else
                {
                    Field3Tb.Text = value.ToString();
                }

                if (Field3Tb.TextLength == 3)
                {
                    Field4Tb.Focus();
                }
            }
            this.OnTextChanged(e);
        }

        /// <summary>
        /// Same normalization as the other fields, but as the last field it never moves focus on.
        /// </summary>
        private void Field4Tb_TextChanged(Object sender, EventArgs e)
        {
            Int32 value;
            String text = Field4Tb.Text;
            if (!Int32.TryParse(text, out value))
            {
                if (Field4Tb.Text != null)
                {
                    Int32 pos = text.Length - 1;
                    if (pos > 0)
                    {
                        Field4Tb.Text = text.Substring(0, pos);
                        Field4Tb.SelectionStart = Field4Tb.TextLength;
                    }
                    else
                    {
                        Field4Tb.Text = null;
                    }
                }
            }
            else if (value > FieldMaxValue)
            {
                Field4Tb.Text = FieldMaxValue.ToString();
            }
            else
            {
                Field4Tb.Text = value.ToString();
            }
            this.OnTextChanged(e);
        }

        /// <summary>
        /// Re-raises a field's click as this control's MouseClick with the field's own arguments,
        /// so the coordinates are relative to that field.
        /// </summary>
        private void SubControl_MouseClick(Object sender, MouseEventArgs e)
        {
            this.OnMouseClick(e);
        }

        /// <summary>
        /// Raises this control's KeyDown (including its Home/End handling) first, then chooses, in
        /// order, between jumping to another field, custom Backspace handling or suppressing the
        /// key.
        /// </summary>
        private void Field1Tb_KeyDown(Object sender, KeyEventArgs e)
        {
            OnKeyDown(e);

            // A period, numpad decimal or space after some digits jumps to Field2Tb with its text
            // selected, and the key is suppressed so the character never reaches the field.
            if (IsCedeFocusKey(e, Field1Tb))
            {
                Focus(Field2Tb, Direction.Forward, Selection.All);
                e.SuppressKeyPress = true;
            }
            else if (IsForwardKey(e))
            {
                // Ctrl+Right or Ctrl+Down jumps with the next field selected; plain Right or Down
                // jumps only when the caret is at the end with no selection, landing at the start
                // of Field2Tb.
                if (e.Control)
                {
                    Focus(Field2Tb, Direction.Forward, Selection.All);
                }
                else if ((Field1Tb.SelectionLength == 0) && (Field1Tb.SelectionStart == Field1Tb.TextLength))
                {
                    Focus(Field2Tb, Direction.Forward, Selection.None);
                }
            }
            else if (IsBackspaceKey(e))
            {
                // Runs only when the field is empty or the caret is at 0 with nothing selected,
                // where a plain Backspace would delete nothing; with the caret at 0 in "123" it
                // leaves "12" with the caret at the end.
                if ((Field1Tb.TextLength == 0) || ((Field1Tb.SelectionStart == 0) && (Field1Tb.SelectionLength == 0)))
                {
                    if (Field1Tb.TextLength > 0)
                    {
                        Int32 p = (Field1Tb.TextLength - 1);
                        Field1Tb.Text = Field1Tb.Text.Substring(0, p);
                    }
                    Field1Tb.SelectionStart = Field1Tb.TextLength;
                    e.SuppressKeyPress = true;
                }
            }
            else if ((!IsNumericKey(e)) && (!IsEditKey(e)) && (!IsEnterKey(e)) && (!IsReverseKey(e)))
            {
                // Any other key is swallowed unless it is a digit, an edit key or Enter; Left and
                // Up are also let through because the first field has no reverse-jump branch, so
                // they only move the caret inside it.
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Also called directly by every field's KeyDown handler, so Home and End work from any
        /// field: Home puts the caret at the start of the first field and End at the end of the
        /// last.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Home:
                    Field1Tb.Focus();
                    Field1Tb.SelectionStart = 0;
                    Field1Tb.SelectionLength = 0;
                    break;
                case Keys.End:
                    Field4Tb.Focus();
                    Field4Tb.SelectionStart = Field4Tb.TextLength;
                    break;
                default:
                    break;
            }
        }

        private static Boolean IsBackspaceKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Back)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Holds only when the field has text, nothing is selected and the caret is past 0;
        /// otherwise a separator key falls through to the final filter and is swallowed without
        /// jumping.
        /// </summary>
        private Boolean IsCedeFocusKey(KeyEventArgs e, TextBox textbox)
        {
            if ((e.KeyCode == Keys.OemPeriod) || (e.KeyCode == Keys.Decimal) || (e.KeyCode == Keys.Space))
            {
                if ((textbox.TextLength != 0) && (textbox.SelectionLength == 0) && (textbox.SelectionStart != 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The copy, paste and cut check needs Control as the only modifier, so Ctrl+Shift+V does
        /// not count.
        /// </summary>
        private static Boolean IsEditKey(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Back) || (e.KeyCode == Keys.Delete))
            {
                return true;
            }

            if (e.Modifiers == Keys.Control)
            {
                if ((e.KeyCode == Keys.C) || (e.KeyCode == Keys.V) || (e.KeyCode == Keys.X))
                {
                    return true;
                }
            }

            return false;
        }

        private static Boolean IsEnterKey(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Return))
            {
                return true;
            }

            return false;
        }

        private static Boolean IsForwardKey(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Right) || (e.KeyCode == Keys.Down))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Codes 96 to 105 are the Keys values NumPad0 to NumPad9 and pass with or without Shift;
        /// 48 to 57 are D0 to D9 and pass only without Shift.
        /// </summary>
        private static Boolean IsNumericKey(KeyEventArgs e)
        {
            if (((Int32)e.KeyCode >= 96) && ((Int32)e.KeyCode <= 105))
            {
                return true;
            }

            if ((e.Shift) || ((Int32)e.KeyCode < 48) || ((Int32)e.KeyCode > 57))
            {
                return false;
            }

            return true;
        }

        private static Boolean IsReverseKey(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Up))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Focuses the target field and sets its selection; with Selection.All the whole text is
        /// selected and the direction is ignored.
        /// </summary>
        private static void Focus(TextBox textbox, Direction dir, Selection select)
        {
            textbox.Focus();

            if (select == Selection.All)
            {
                textbox.SelectionStart = 0;
                textbox.SelectionLength = textbox.TextLength;
            }
            else
            {
                // Forward lands before the first character and Reverse after the last, so arrowing
                // across fields continues from the adjoining edge.
                textbox.SelectionStart = (dir == Direction.Forward) ? (0) : (textbox.TextLength);
            }

            return;
        }

        /// <summary>
        /// Same flow as Field1Tb_KeyDown, with forward jumps to Field3Tb and reverse jumps to
        /// Field1Tb.
        /// </summary>
        private void Field2Tb_KeyDown(Object sender, KeyEventArgs e)
        {
            OnKeyDown(e);

            if (IsCedeFocusKey(e, Field2Tb))
            {
                Focus(Field3Tb, Direction.Forward, Selection.All);
                e.SuppressKeyPress = true;
            }
            else if (IsForwardKey(e))
            {
                if (e.Control)
                {
                    Focus(Field3Tb, Direction.Forward, Selection.All);
                }
                else if ((Field2Tb.SelectionLength == 0) && (Field2Tb.SelectionStart == Field2Tb.TextLength))
                {
                    Focus(Field3Tb, Direction.Forward, Selection.None);
                }
            }
            else if (IsReverseKey(e))
            {
                // Ctrl+Left or Ctrl+Up selects all of Field1Tb; plain Left or Up jumps only from
                // caret 0 with no selection, landing at the end of Field1Tb.
                if (e.Control)
                {
                    Focus(Field1Tb, Direction.Reverse, Selection.All);
                }
                else if ((Field2Tb.SelectionLength == 0) && (Field2Tb.SelectionStart == 0))
                {
                    Focus(Field1Tb, Direction.Reverse, Selection.None);
                }
            }
            else if (IsBackspaceKey(e))
            {
                if ((Field2Tb.TextLength == 0) || ((Field2Tb.SelectionStart == 0) && (Field2Tb.SelectionLength == 0)))
                {
                    if (Field2Tb.TextLength > 0)
                    {
                        Int32 p = (Field2Tb.TextLength - 1);
                        Field2Tb.Text = Field2Tb.Text.Substring(0, p);
                    }
                    Field2Tb.SelectionStart = Field2Tb.TextLength;
                    e.SuppressKeyPress = true;
                }
            }
            else if ((!IsNumericKey(e)) && (!IsEditKey(e)) && (!IsEnterKey(e)))
            {
                // Arrow keys never reach this test because the branches above take them without
                // suppressing, so only digits, edit keys and Enter pass here.
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Same flow as Field2Tb_KeyDown, one field to the right: forward jumps go to Field4Tb and
        /// reverse jumps to Field2Tb.
        /// </summary>
        private void Field3Tb_KeyDown(Object sender, KeyEventArgs e)
        {
            OnKeyDown(e);

            if (IsCedeFocusKey(e, Field3Tb))
            {
                Focus(Field4Tb, Direction.Forward, Selection.All);
                e.SuppressKeyPress = true;
            }
            else if (IsForwardKey(e))
            {
                if (e.Control)
                {
                    Focus(Field4Tb, Direction.Forward, Selection.All);
                }
                else if ((Field3Tb.SelectionLength == 0) && (Field3Tb.SelectionStart == Field3Tb.TextLength))
                {
                    Focus(Field4Tb, Direction.Forward, Selection.None);
                }
            }
            else if (IsReverseKey(e))
            {
                if (e.Control)
                {
                    Focus(Field2Tb, Direction.Reverse, Selection.All);
                }
                else if ((Field3Tb.SelectionLength == 0) && (Field3Tb.SelectionStart == 0))
                {
                    Focus(Field2Tb, Direction.Reverse, Selection.None);
                }
            }
            else if (IsBackspaceKey(e))
            {
                if ((Field3Tb.TextLength == 0) || ((Field3Tb.SelectionStart == 0) && (Field3Tb.SelectionLength == 0)))
                {
                    if (Field3Tb.TextLength > 0)
                    {
                        Int32 p = (Field3Tb.TextLength - 1);
                        Field3Tb.Text = Field3Tb.Text.Substring(0, p);
                    }
                    Field3Tb.SelectionStart = Field3Tb.TextLength;
                    e.SuppressKeyPress = true;
                }
            }
            else if ((!IsNumericKey(e)) && (!IsEditKey(e)) && (!IsEnterKey(e)))
            {
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// The last field has no forward jump: a separator key that would cede focus is only
        /// swallowed, and Right and Down are let through at the end so they move the caret within
        /// the field.
        /// </summary>
        private void Field4Tb_KeyDown(Object sender, KeyEventArgs e)
        {
            OnKeyDown(e);

            if (IsCedeFocusKey(e, Field4Tb))
            {
                e.SuppressKeyPress = true;
            }
            else if (IsReverseKey(e))
            {
                if (e.Control)
                {
                    Focus(Field3Tb, Direction.Reverse, Selection.All);
                }
                else if ((Field4Tb.SelectionLength == 0) && (Field4Tb.SelectionStart == 0))
                {
                    Focus(Field3Tb, Direction.Reverse, Selection.None);
                }
            }
            else if (IsBackspaceKey(e))
            {
                if ((Field4Tb.TextLength == 0) || ((Field4Tb.SelectionStart == 0) && (Field4Tb.SelectionLength == 0)))
                {
                    if (Field4Tb.TextLength > 0)
                    {
                        Int32 p = (Field4Tb.TextLength - 1);
                        Field4Tb.Text = Field4Tb.Text.Substring(0, p);
                    }
                    Field4Tb.SelectionStart = Field4Tb.TextLength;
                    e.SuppressKeyPress = true;
                }
            }
            else if ((!IsNumericKey(e)) && (!IsEditKey(e)) && (!IsEnterKey(e)) && (!IsForwardKey(e)))
            {
                e.SuppressKeyPress = true;
            }
        }

        #endregion

        #region CCW Style

        /// <summary>
        /// Raises this control's MouseHover when the pointer rests on any child, including
        /// topLayout, which is wired in the designer.
        /// </summary>
        private void SubControl_MouseHover(object sender, EventArgs e)
        {
            base.OnMouseHover(e);
        }

        /// <summary>
        /// Raises LostFocus on this control whenever a field loses focus, including when focus only
        /// moves from one field to another.
        /// </summary>
        private void SubControl_LostFocus(object sender, EventArgs e)
        {
            base.OnLostFocus(e);
        }
        /// <summary>
        /// Goes through the OnMouseLeave override rather than the base method so that moving from
        /// one child to another inside the box is filtered out.
        /// </summary>
        private void SubControl_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        /// <summary>
        /// Raises MouseLeave only when the pointer is outside this control; moving from Field1Tb
        /// onto Dot1Lbl keeps it inside and raises nothing.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            if (!HasMouse)
            {
                base.OnMouseLeave(e);
            }
        }

        private bool HasMouse
        {
            get
            {
                // Control.MousePosition is in screen coordinates, so it is converted to client
                // coordinates before being tested against DisplayRectangle.
                return this.DisplayRectangle.Contains(this.PointToClient(Control.MousePosition));
            }
        }
        
        /// <summary>
        /// Must run after InitializeComponent, otherwise the list entries would be null.
        /// </summary>
        private void InitializeSubControl()
        {
            #region fieldTextBox
            this.fieldTextBox.Add(Field1Tb);
            this.fieldTextBox.Add(Field2Tb);
            this.fieldTextBox.Add(Field3Tb);
            this.fieldTextBox.Add(Field4Tb);
            #endregion

            #region labelDot
            dotLabel.Add(Dot1Lbl);
            dotLabel.Add(Dot2Lbl);
            dotLabel.Add(Dot3Lbl);
            #endregion
        }
    
        /// <summary>
        /// Each handler is removed before being added, so a repeated call leaves one subscription
        /// per event instead of doubling the forwarded events. Fields also forward clicks and focus
        /// loss; dots forward only leave and hover.
        /// </summary>
        private void InitializeEvent()
        {
            #region  fieldTextBox
            foreach (TextBox field in fieldTextBox)
            {
                field.MouseLeave -= new EventHandler(SubControl_MouseLeave);
                field.MouseClick -= new MouseEventHandler(SubControl_MouseClick);
                field.MouseHover -= new EventHandler(SubControl_MouseHover);
                field.LostFocus -= new EventHandler(SubControl_LostFocus);

                field.MouseLeave += new EventHandler(SubControl_MouseLeave);
                field.MouseClick += new MouseEventHandler(SubControl_MouseClick);
                field.MouseHover += new EventHandler(SubControl_MouseHover);
                field.LostFocus += new EventHandler(SubControl_LostFocus);
            }
            #endregion

            #region labelDot
            foreach (Label dot in dotLabel)
            {
                dot.MouseLeave -= new EventHandler(SubControl_MouseLeave);
                dot.MouseHover -= new EventHandler(SubControl_MouseHover);

                dot.MouseLeave += new EventHandler(SubControl_MouseLeave);
                dot.MouseHover += new EventHandler(SubControl_MouseHover);
            }
            #endregion
        
        }
        #endregion
    }
}
