using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
   /// <summary>
   /// Component to augment an existing System.Windows.Forms.TextBox.
   /// </summary>
   public class LabeledTextBoxMgr : LabeledControlMgr
   {
      #region Construction

      /// <summary>
      /// Construct a default instance.
      /// </summary>
      public LabeledTextBoxMgr()
      {
      }

      /// <summary>
      /// Construct an instance with a container.
      /// </summary>
      public LabeledTextBoxMgr(IContainer container) : base(container)
      {
      }

      #endregion Construction

      #region Properties

      /// <summary>
      /// Gets or sets the TextBox that this component manages.
      /// </summary>
      [BrowsableAttribute(false)]
      protected override Control Control
      {
         get
         {
            return base.Control;
         }
         set
         {
            // Assigning the same control again returns early, so its handlers are not subscribed a
            // second time.
            if
            (
               value == base.Control
            )
            {
               return;
            }
            // Handlers are removed from the old TextBox before the switch, so a replaced box no
            // longer drives this manager. At design time nothing is hooked.
            if ((TextBox != null) && (DesignMode == false))
            {
               TextBox.TextChanged -= new EventHandler(this.TextBox_TextChanged);
               TextBox.MouseHover -= new EventHandler(this.TextBox_MouseHover);
               TextBox.MouseLeave -= new EventHandler(this.TextBox_MouseLeave);
               TextBox.KeyPress -= new KeyPressEventHandler(this.TextBox_KeyPress);
               TextBox.LostFocus -= new EventHandler(this.TextBox_LostFocus);
               TextBox.MouseClick -= new MouseEventHandler(this.TextBox_MouseClick);
               TextBox.ParentChanged -= new EventHandler(this.TextBox_ParentChanged);
               // The border is painted from the Parent's Paint event: the parent at assignment
               // time is hooked here, one given later in TextBox_ParentChanged.
               if(TextBox.Parent != null)
               {
                  TextBox.Parent.Paint -= new PaintEventHandler(this.Parent_Paint);
               }
            }
            base.Control = value;
            if ((TextBox != null) && (DesignMode == false))
            {
               TextBox.TextChanged += new EventHandler(this.TextBox_TextChanged);
               TextBox.MouseHover += new EventHandler(this.TextBox_MouseHover);
               TextBox.MouseLeave += new EventHandler(this.TextBox_MouseLeave);
               TextBox.LostFocus += new EventHandler(this.TextBox_LostFocus);
               TextBox.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
               TextBox.MouseClick += new MouseEventHandler(this.TextBox_MouseClick);
               TextBox.ParentChanged += new EventHandler(this.TextBox_ParentChanged);
               if(TextBox.Parent != null)
               {
                  TextBox.Parent.Paint += new PaintEventHandler(this.Parent_Paint);
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets the TextBox that this class manages.
      /// </summary>
      [CategoryAttribute("Managed Controls"),
      DescriptionAttribute("The TextBox being managed.")]
      public TextBox TextBox
      {
         get
         {
            return this.Control as TextBox;
         }
         set
         {
            this.Control = value;
         }
      }
      /// <summary>
      /// Gets or sets the value, which updates the textbox.
      /// </summary>
      [Browsable(false),
      DefaultValue(null)]
      public override IdentifiedValue Value
      {
         get
         {
            return value;
         }
         set
         {
            this.value = value;

            // If the value is non-null, update the textbox.
            if (!object.ReferenceEquals(this.value, null))
            {
               if (TextBox != null)
               {
                  TextBox.Text = value.ToString();
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets whether it need to verify value by the regex.
      /// </summary>
      [Category("Behavior"),
      Description("The indicate to determine to verify by the regex.")]
      public bool IsVerifyByRegex { get; set; }

      /// <summary>
      /// Gets or sets the regex to verify the textbox.
      /// </summary>
      [Category("Behavior"),
      Description("The regex for verify the value of textbox.")]
      public String Regex { get; set; }

      /// <summary>
      /// Gets or sets the regexes to verify the textbox when input.
      /// </summary>
      [Category("Behavior"),
      Description("Array of regex for verify the value of textbox when input.")]
      public String[] RegexForInput { get; set; }

      /// <summary>
      /// Gets or sets the error message to verify the textbox.
      /// </summary>
      [Category("Behavior"),
      Description("The error message for verify textbox.")]
      public String ErrorMessage { get; set; }

      /// <summary>
      /// Gets or sets the error message to indicate user input is invalid.
      /// </summary>
      [Category("Behavior"),
      Description("The error message to indicate user input is not allowed.")]
      public String InputInvalidMessage { get; set; }

      /// <summary>
      /// Gets or sets the error message tooltip.
      /// </summary>
      [CategoryAttribute("Managed Controls"),
      Description("The ToolTip for dispaly error message.")]
      public ToolTip ErrorMessageToolTip { get; set; }

      /// <summary>
      /// Gets or sets the location of Tooltip displayed for error message.
      /// </summary>
      [Category("Behavior"),
      Description("The location of Tooltip displayed.")]
      public Point ToolTipLocation
      {
         get
         {
            // A location of (0, 0) means "not set", so an explicit (0, 0) can never be chosen. In
            // that case the location is computed on each read.
            if (toolTipLocation != new Point(0, 0))
            {
               return toolTipLocation;
            }

            int x = 0;
            int y = 0;
            if (IsMouseInControl)
            {
               // While the mouse is over the box, the tip follows the pointer. With the default
               // offsets of 4 and 12, a pointer at (30, 5) places the tip at (34, 17).
               Point mousePointOnControl = Control.PointToClient(Control.MousePosition);
               x = mousePointOnControl.X + positionXOffset;
               y = mousePointOnControl.Y + positionYOffset;
            }
            else
            {
               // Otherwise the tip sits just past the right edge. For example, a box 100 wide
               // places it at (104, 12).
               x = TextBox.Width + positionXOffset;
               y = positionYOffset;
            }

            return new Point(x, y);
         }
         set
         {
            toolTipLocation = value;
         }
      }

      /// <summary>
      /// Gets or sets whether the tooltip is shown.
      /// </summary>
      private bool IsToolTipShown { get; set; }

      /// <summary>
      /// Gets whether the user places his mouse in the control.
      /// </summary>
      private bool IsMouseInControl
      {
         get
         {
            if (Control != null)
            {
               return Control.DisplayRectangle.Contains(Control.PointToClient(Control.MousePosition));
            }
            return false;
         }
      }
      #endregion Properties

      #region Protected and private methods

      /// <summary>
      /// Handles the TextChanged event of the TextBox control.
      /// </summary>
      private void TextBox_TextChanged(object sender, EventArgs e)
      {
         // Takes the parent's color only when the box has a parent.
         if (Control.Parent != null)
         {
            backGroundColor = Control.Parent.BackColor;
         }

         // If any input pattern fails, the edit is undone by restoring the text saved in KeyPress.
         // The reassignment raises TextChanged again, and SuspendTextChanged keeps that nested
         // call from hiding the error tip that was just shown.
         if (!CheckValueInputValid())
         {
            // Show the Error Message which is used to indicate the input is invalid if the input is not allowed. 
            ShowErrorMessage(InputInvalidMessage);

            // Set the old value to the box
            SuspendTextChanged = true;
            TextBox.Text = previousText;
            SuspendTextChanged = false;

            // Move the cursor to the end of the textbox
            TextBox.SelectionStart = TextBox.Text.Length;
         }
         else
         {
            // Hide the tip for input invalid if the user modified and input correct value.
            if (!SuspendTextChanged && IsToolTipShown)
            {
               HideErrorMessage();
            }

            // Log previous text
            previousText = TextBox.Text;
         }

         // The value is parsed and ValueChanged is raised on every change, including after a
         // rejected edit was reverted and during the nested call caused by that revert.
         value = PropDesc.GetValueFromString(TextBox.Text);

         OnValueChanged(new ValueChangedEventArgs(value, this));

         // Recolor Parent
         RefreshParent();
      }

      /// <summary>
      /// Handles the MouseClick event of the TextBox control.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
      private void TextBox_MouseClick(object sender, EventArgs e)
      {
         if (IsToolTipShown)
         {
            HideErrorMessage();
         }
      }

      /// <summary>
      /// Handles the MouseHover event of the TextBox control.
      /// </summary>
      private void TextBox_MouseHover(object sender, EventArgs e)
      {
         // The tip is shown only when the value fails validation and the red border is drawn. A
         // focused box draws no border, so hovering over it shows nothing.
         if (!CheckValueValid() && IsInvalidBorderShown())
         {
            ShowErrorMessage(ErrorMessage);
         }
      }

      /// <summary>
      /// Handles the MouseLeave event of the TextBox control.
      /// </summary>
      private void TextBox_MouseLeave(object sender, EventArgs e)
      {
         // MouseLeave also fires when the pointer moves onto the tooltip or a child control, so
         // the tip is hidden only if the pointer is really outside the box.
         if (!IsMouseInControl)
         {
            HideErrorMessage();
         }
      }

      private void TextBox_LostFocus(object sender, EventArgs e)
      {
         if (NeedToRefreshText)
         {
            UpdateValue();
         }
         HideErrorMessage();
         RefreshParent();
      }

      /// <summary>
      /// Keep the previous text value if next key is not allowed that means the text won't update, then log the pricious text
      /// to the previousText member here but before the TextChanged event occur. 
      /// </summary>
      private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
      {
         // Saved before the key is applied, so TextChanged can roll back to it if the new text
         // fails RegexForInput.
         previousText = TextBox.Text;
      }

      /// <summary>
      /// Handles the ParentChanged event of the TextBox control.
      /// </summary>
      private void TextBox_ParentChanged(object sender, EventArgs e)
      {
         if(TextBox.Parent != null)
         {
            TextBox.Parent.Paint += new PaintEventHandler(this.Parent_Paint);
         }
      }

      /// <summary>
      /// Handles the Paint event of the Parent control.
      /// </summary>
      private void Parent_Paint(object sender, PaintEventArgs e)
      {
         ReDrawBorder();
      }
      /// <summary>
      /// Sets the border color.
      /// </summary>
      private void SetBorderColor(Color color)
      {
         if(Control.Parent == null)
         {
            return;
         }

         backGroundColor = color;
         // Draws a rectangle one pen width outside the control onto the parent's surface. With
         // penWidth 1, a box at (10, 10) of size 100x20 is outlined from (9, 9) with width 101 and
         // height 21.
         using(Pen p = new Pen(backGroundColor, penWidth))
         {
            using(Graphics g = Control.Parent.CreateGraphics())
            {
               g.DrawRectangle(p, Control.Location.X - penWidth, Control.Location.Y - penWidth, Control.Width + penWidth, Control.Height + penWidth);
            }
         }
      }

      /// <summary>
      /// Gets the border color.
      /// </summary>
      private Color GetBorderColor()
      {
         if (Control.Parent != null)
         {
            if (CheckValueValid())
            {
               return Control.Parent.BackColor;
            }
            else
            {
               if (Control.Enabled && Control.Visible)
               {
                  if (Control.Focused)
                  {
                     // While focused, the border takes the last recorded color, which TextChanged
                     // set to the parent background, so no error border appears during typing.
                     return backGroundColor;
                  }
                  else
                  {
                     return InvalidBackColor;
                  }
               }
               else
               {
                  return Control.Parent.BackColor;
               }
            }
         }
         return Color.Empty;
      }

      /// <summary>
      /// Shows the error message
      /// </summary>
      private void ShowErrorMessage(string message)
      {
         if (ErrorMessageToolTip != null)
         {
            ErrorMessageToolTip.Show(message, TextBox, ToolTipLocation);
            IsToolTipShown = true;
         }
      }

      /// <summary>
      /// Hides the error message
      /// </summary>
      private void HideErrorMessage()
      {
         if (ErrorMessageToolTip != null)
         {
            ErrorMessageToolTip.Hide(TextBox);
            IsToolTipShown = false;
         }
      }

      /// <summary>
      /// Checks the value is valid.
      /// </summary>
      private bool CheckValueValid()
      {
         // Check by the regex 
         if (IsVerifyByRegex)
         {
            // A null Regex is treated as an empty pattern, and an empty pattern matches any text.
            Regex r = new Regex(Regex == null ? string.Empty : Regex);
            if (!r.IsMatch(TextBox.Text))
            {
               return false;
            }
         }
         else
         {
            // When regex checking is off, validity comes entirely from ExternalVerifyValue, which
            // the owner sets.
            return ExternalVerifyValue;
         }

         return true;
      }

      /// <summary>
      /// Checks the value entered when input is valid.
      /// </summary>
      private bool CheckValueInputValid()
      {
         // Every pattern must match, and checking stops at the first failure. An empty array
         // leaves isMatch false, so all input is rejected. A null array accepts all input.
         if (RegexForInput != null)
         {
            bool isMatch = false;
            foreach (string item in RegexForInput)
            {
               Regex regex = new Regex(item == null ? string.Empty : item);
               isMatch = regex.IsMatch(TextBox.Text);
               if (!isMatch)
               {
                  break;
               }
            }

            return isMatch;
         }

         return true;
      }

      /// <summary>
      /// Draws the border.
      /// </summary>
      private void ReDrawBorder()
      {
         Color color = GetBorderColor();
         SetBorderColor(color);
      }

      /// <summary>
      /// Refreshs the parent.
      /// </summary>
      private void RefreshParent()
      {
         if (Control.Parent != null)
         {
            Control.Parent.Invalidate();
         }
      }

      protected override void VerifyProperty()
      {
         base.VerifyProperty();

         // Property descriptor has been specified. Verify that the specified RawValueType can be converted from a string.
         if (PropDesc != null)
         {
            // TextChanged parses text through PropDesc, so a type that cannot be read from a
            // string is refused at configuration time instead.
            if (PropDesc.CanConvertFromString == false)
            {
               // (PropDesc.CanConvertFromString) can only be true when the underlying TypeConverter can convert from a string
               // or, in the case of enums, the underlying type of the enum can be converted from a string.
               throw new NotSupportedException(string.Format("PropDesc specifies a RawValueType '{0}' that can not be converted from a string.", PropDesc.RawValueType.Name));
            }
         }
      }

      #endregion Protected and private methods

      #region Members

      private const float penWidth = 1f;
      private Color backGroundColor;

      private IdentifiedValue value;

      /// <summary>
      /// When set, losing focus calls UpdateValue before the border is repainted.
      /// </summary>
      public bool NeedToRefreshText;

      private bool SuspendTextChanged;

      private Point toolTipLocation = new Point(0, 0);

      private int positionXOffset = 4;

      private int positionYOffset = 12;

      private string previousText = string.Empty;

      public bool ExternalVerifyValue = true;

      #endregion Members
   }
}
