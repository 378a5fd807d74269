/*
 * Edits an IPv4 address in four digit-only text boxes separated by three read-only dot boxes, all
 * borderless inside one bordered control. Each box turns key presses into section events, and the
 * outer control answers them by moving focus and the caret between boxes, clamping values above
 * 255 and filling an empty box with 0 when it loses focus. The IPAddress property parses the four
 * boxes into a DpiIPv4Address and writes one back byte by byte. Layout is worked out from the
 * font's measured width of "000" and "." on load, resize and font change, with a flag that stops
 * re-entry. The box lists are filled lazily by EnsureTBArraysFilled, which the layout and
 * navigation handlers call before they index them.
 */
namespace BRIROTO.GUI.Properties.DpiProperties.CommEditControls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    using BRIROTO.StdDrive.DPI.Router;

    /// <summary>
    /// IPDesigner lets the form designer size this control only left and right, because
    /// UpdateControlSizes sets the height from the font.
    /// </summary>
    [Designer(typeof(IPDesigner))]
    public class IPConfigurationControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        protected IPText IPText1;
        protected IPText IPText2;
        protected IPText IPText3;
        protected IPText IPText4;
        private TextBox IPDot1;
        private TextBox IPDot2;
        private TextBox IPDot3;


        /// <summary>
        /// Filled once by EnsureTBArraysFilled in left-to-right order, so a list index is the
        /// octet's position; navigation finds neighbours by this index.
        /// </summary>
        private List<IPText> m_IPTextBoxes = new List<IPText>();
        private List<TextBox> m_IPPointBoxes = new List<TextBox>();

        public IPConfigurationControl()
        {
            this.InitializeComponent();
            // Handlers are attached by list index, so the list must already hold the four boxes
            // here; EnsureTBArraysFilled is the only code that fills it.
            this.m_IPTextBoxes[0].TextChanged += IPConfigurationControl_TextChanged;
            this.m_IPTextBoxes[1].TextChanged += IPConfigurationControl_TextChanged;
            this.m_IPTextBoxes[2].TextChanged += IPConfigurationControl_TextChanged;
            this.m_IPTextBoxes[3].TextChanged += IPConfigurationControl_TextChanged;
            this.m_IPTextBoxes[0].Enter += IPConfigurationControl_Enter;
            this.m_IPTextBoxes[1].Enter += IPConfigurationControl_Enter;
            this.m_IPTextBoxes[2].Enter += IPConfigurationControl_Enter;
            this.m_IPTextBoxes[3].Enter += IPConfigurationControl_Enter;
        }

        /// <summary>
        /// Raised for a text change in any of the four boxes, with this control as sender rather
        /// than the box that changed.
        /// </summary>
        public event EventHandler OnTextChanged;

        private void IPConfigurationControl_TextChanged(object sender, EventArgs e)
        {
            if (this.OnTextChanged != null)
            {
                this.OnTextChanged.Invoke(this, e);
            }
        }

        private void IPConfigurationControl_Enter(object sender, EventArgs e)
        {
            // Passes a box's Enter on as this control's Enter, so outside handlers see entry
            // whichever box took focus.
            this.OnEnter(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Sizes are computed once the control loads, using the font it has by then.
            this.UpdateControlSizes();
        }

        public DpiIPv4Address IPAddress
        {
            get
            {
                byte ipb0;
                // A failed parse leaves the byte at 0, so an empty box or text such as "256" that
                // does not fit a byte reads as 0.
                byte.TryParse(this.IPText1.Text, out ipb0);
                byte ipb1;
                byte.TryParse(this.IPText2.Text, out ipb1);
                byte ipb2;
                byte.TryParse(this.IPText3.Text, out ipb2);
                byte ipb3;
                byte.TryParse(this.IPText4.Text, out ipb3);

                return new DpiIPv4Address(ipb0, ipb1, ipb2, ipb3, 4);
            }
            set
            {
                // A null address shows "0" in every box. Each Text assignment that changes text
                // goes through ControlTextChanged and can raise OnTextChanged, up to four times
                // per set.
                if (!ReferenceEquals(value, null))
                {
                    this.IPText1.Text = value.IPAddressByte0.ToString();
                    this.IPText2.Text = value.IPAddressByte1.ToString();
                    this.IPText3.Text = value.IPAddressByte2.ToString();
                    this.IPText4.Text = value.IPAddressByte3.ToString();
                }
                else
                {
                    var zero = 0;
                    this.IPText1.Text = zero.ToString();
                    this.IPText2.Text = zero.ToString();
                    this.IPText3.Text = zero.ToString();
                    this.IPText4.Text = zero.ToString();
                }
            }
        }

        private void EnsureTBArraysFilled()
        {
            // The count check makes repeated calls harmless; without it every call would append
            // the boxes again and break index-based navigation.
            if (this.m_IPTextBoxes.Count == 0)
            {
                this.m_IPTextBoxes.AddRange(new[]
                    {
                        this.IPText1, this.IPText2, this.IPText3, this.IPText4
                    });
                this.m_IPPointBoxes.AddRange(new[]
                    {
                        this.IPDot1, this.IPDot2, this.IPDot3
                    });
            }
        }

        private void FirstSelectionEvent(object sender, EventArgs e)
        {
            this.EnsureTBArraysFilled();
            // Runs when a dot box gets focus, for example by a click, and hands focus to the first
            // octet with its text selected.
            this.m_IPTextBoxes[0].Focus();
            this.m_IPTextBoxes[0].SelectAll();
        }

        public bool ReadOnly
        {
            get
            {
                // The first box stands for all four, since the setter changes them together.
                return this.IPText1.ReadOnly;
            }
            set
            {
                // Skipping an unchanged value avoids the loop and a needless recolour. Only boxes
                // already in m_IPTextBoxes are changed.
                if (this.IPText1.ReadOnly != value)
                {
                    for (int i = 0; i < this.m_IPTextBoxes.Count; i++)
                    {
                        this.m_IPTextBoxes[i].ReadOnly = value;
                    }

                    this.UpdateBackColor();
                }
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.UpdateBackColor();
        }

        private void UpdateBackColor()
        {
            var backColor = SystemColors.Window;
            // Grey when read-only or disabled, window colour otherwise; the dots and the control
            // background follow so the whole address looks like one field.
            if (this.IPText1.ReadOnly || !this.IPText1.Enabled)
            {
                backColor = SystemColors.Control;
            }

            for (int i = 0; i < this.m_IPPointBoxes.Count; i++)
            {
                m_IPPointBoxes[i].BackColor = backColor;
            }

            this.BackColor = backColor;
        }

        /// <summary>
        /// Set while a resize or font change is being handled, because UpdateControlSizes changes
        /// Height and AutoSize, which can raise Resize again.
        /// </summary>
        bool m_bResizing;
        private void UpdateControlSizes()
        {
            this.EnsureTBArraysFilled();

            // A borderless scratch box with the same font is used only to measure text and is
            // disposed before the layout loops.
            var calcTB = new TextBox();
            calcTB.Font = this.Font;
            calcTB.BorderStyle = BorderStyle.None;

            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            this.Height = calcTB.Height;

            calcTB.Text = "000";
            // Widths come from the preferred size of sample text; if "000" measures 21 and "."
            // measures 6, the octet boxes sit at x = 0, 27, 54 and 81, each 21 wide.
            var ipBoxWidth = calcTB.PreferredSize.Width;
            calcTB.Text = ".";
            var ipDotWidth = calcTB.PreferredSize.Width;

            calcTB.Dispose();

            for (int i = 0; i < this.m_IPTextBoxes.Count; i++)
            {
                this.m_IPTextBoxes[i].Location = new Point(i * ipBoxWidth + i * ipDotWidth, 0);
                this.m_IPTextBoxes[i].Width = ipBoxWidth;
                this.m_IPTextBoxes[i].Height = this.Height;
            }

            for (int i = 0; i < this.m_IPPointBoxes.Count; i++)
            {
                this.m_IPPointBoxes[i].Location = new Point((i + 1) * ipBoxWidth + i * ipDotWidth);
                this.m_IPPointBoxes[i].Width = ipDotWidth;
                this.m_IPPointBoxes[i].Height = this.Height;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            if (this.m_bResizing)
            {
                base.OnResize(e);
                return;
            }

            // The flag is cleared in finally so an exception during layout cannot leave later
            // resizes ignored.
            this.m_bResizing = true;
            try
            {
                base.OnResize(e);
                this.UpdateControlSizes();
            }
            finally
            {
                this.m_bResizing = false;
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            if (this.m_bResizing)
            {
                base.OnFontChanged(e);
                return;
            }

            // Same re-entry guard as OnResize, since a font change alters the measured widths and
            // height.
            this.m_bResizing = true;
            try
            {
                base.OnFontChanged(e);
                this.UpdateControlSizes();
            }
            finally
            {
                this.m_bResizing = false;
            }
        }

        private void ControlFirstSectionEvent(object sender, GoToSection e)
        {
            this.EnsureTBArraysFilled();
            var destTB = this.m_IPTextBoxes[0];

            destTB.Focus();
            destTB.SelectionStart = 0;
            // Highlight selects the whole first octet; otherwise the caret goes to its start.
            if (e.Highlight)
            {
                destTB.SelectionLength = destTB.Text.Length;
            }
            else
            {
                destTB.SelectionLength = 0;
            }
        }

        private void ControlLastSectionEvent(object sender, GoToSection e)
        {
            this.EnsureTBArraysFilled();
            var destTB = this.m_IPTextBoxes[this.m_IPTextBoxes.Count - 1];

            destTB.Focus();
            // The caret goes after the last digit of the last octet, so Home and End act across
            // the whole address.
            destTB.SelectionStart = destTB.Text.Length;
            destTB.SelectionLength = 0;
        }

        private void ControlNextSectionEvent(object sender, GoToSection e)
        {
            this.EnsureTBArraysFilled();
            IPText destTB = null;
            // IndexOf gives -1 for an unknown sender, so destIndex becomes 0 and fails the > 0
            // test; from the last box it becomes 4 and fails the upper bound, so nothing moves.
            var destIndex = this.m_IPTextBoxes.IndexOf(sender as IPText) + 1;
            if (destIndex > 0 && destIndex < this.m_IPTextBoxes.Count)
            {
                destTB = this.m_IPTextBoxes[destIndex];

                destTB.Focus();
                destTB.SelectionStart = 0;
                if (e.Highlight)
                {
                    destTB.SelectAll();
                }
                else
                {
                    destTB.SelectionLength = 0;
                }
            }
        }

        private void ControlPrevSectionEvent(object sender, GoToSection e)
        {
            this.EnsureTBArraysFilled();
            IPText destTB = null;
            // From the first box destIndex is -1 and from an unknown sender -2, so both leave
            // focus where it is; boxes two to four reach index 0 to 2.
            var destIndex = this.m_IPTextBoxes.IndexOf(sender as IPText) - 1;
            if (destIndex >= 0 && destIndex < this.m_IPTextBoxes.Count - 1)
            {
                destTB = this.m_IPTextBoxes[destIndex];

                destTB.Focus();

                // If the previous box could not take focus, its selection and text are left alone.
                if (!destTB.Focused)
                {
                    return;
                }

                destTB.SelectionStart = destTB.Text.Length;
                if (e.Highlight)
                {
                    destTB.SelectAll();
                }
                else
                {
                    destTB.SelectionLength = 0;
                }

                // A Backspace at the start of a box deletes the previous box's last digit, e.g.
                // "192" becomes "19", with the caret left at the end.
                if (e.Backspace && destTB.Text.Length > 0)
                {
                    destTB.Text = destTB.Text.Remove(destTB.Text.Length - 1);
                    destTB.SelectionStart = destTB.Text.Length;
                }
            }
        }

        private void ControlTextChanged(object sender, EventArgs e)
        {
            var srcTb = sender as IPText;
            if (srcTb == null)
            {
                return;
            }

            // Typing the third digit with the caret at the end moves on with the next box
            // selected, e.g. "1","9","2" jumps after "2"; editing in the middle does not jump.
            if (srcTb.Text.Length >= srcTb.MaxLength && srcTb.SelectionStart == srcTb.Text.Length)
            {
                this.ControlNextSectionEvent(sender, new GoToSection(true, false));
            }

            int val;
            int.TryParse(srcTb.Text, out val);
            // The jump happens before the clamp, so "300" moves on and the box it left is
            // rewritten to "255", which raises TextChanged again with an in-range value.
            if (val > 255)
            {
                val = 255;
                srcTb.Text = val.ToString();
            }
        }

        private void ControlLeaveFocus(object sender, EventArgs e)
        {
            var srcTb = sender as IPText;
            if (ReferenceEquals(srcTb, null))
            {
                return;
            }

            // An octet left empty is filled with "0" so it reads back as a number.
            if (srcTb.Text.Length == 0)
            {
                byte ipPart = 0;
                srcTb.Text = ipPart.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(IPConfigurationControl));
            this.IPText1 = new IPText();
            this.IPText2 = new IPText();
            this.IPText3 = new IPText();
            this.IPText4 = new IPText();
            this.IPDot1 = new TextBox();
            this.IPDot2 = new TextBox();
            this.IPDot3 = new TextBox();
            this.SuspendLayout();
            // 
            // IPText1
            // 
            this.IPText1.AcceptsTab = true;
            this.IPText1.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.IPText1, "IPText1");
            this.IPText1.Name = "IPText1";
            this.IPText1.NextSectionEvent += new EventHandler<GoToSection>(this.ControlNextSectionEvent);
            this.IPText1.PrevSectionEvent += new EventHandler<GoToSection>(this.ControlPrevSectionEvent);
            this.IPText1.FirstSectionEvent += new EventHandler<GoToSection>(this.ControlFirstSectionEvent);
            this.IPText1.LastSectionEvent += new EventHandler<GoToSection>(this.ControlLastSectionEvent);
            this.IPText1.TextChanged += new EventHandler(this.ControlTextChanged);
            this.IPText1.Leave += new EventHandler(this.ControlLeaveFocus);
            // 
            // IPText2
            // 
            this.IPText2.AcceptsTab = true;
            this.IPText2.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.IPText2, "IPText2");
            this.IPText2.Name = "IPText2";
            this.IPText2.TabStop = false;
            this.IPText2.NextSectionEvent += new EventHandler<GoToSection>(this.ControlNextSectionEvent);
            this.IPText2.PrevSectionEvent += new EventHandler<GoToSection>(this.ControlPrevSectionEvent);
            this.IPText2.FirstSectionEvent += new EventHandler<GoToSection>(this.ControlFirstSectionEvent);
            this.IPText2.LastSectionEvent += new EventHandler<GoToSection>(this.ControlLastSectionEvent);
            this.IPText2.TextChanged += new EventHandler(this.ControlTextChanged);
            this.IPText2.Leave += new EventHandler(this.ControlLeaveFocus);
            // 
            // IPText3
            // 
            this.IPText3.AcceptsTab = true;
            this.IPText3.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.IPText3, "IPText3");
            this.IPText3.Name = "IPText3";
            this.IPText3.TabStop = false;
            this.IPText3.NextSectionEvent += new EventHandler<GoToSection>(this.ControlNextSectionEvent);
            this.IPText3.PrevSectionEvent += new EventHandler<GoToSection>(this.ControlPrevSectionEvent);
            this.IPText3.FirstSectionEvent += new EventHandler<GoToSection>(this.ControlFirstSectionEvent);
            this.IPText3.LastSectionEvent += new EventHandler<GoToSection>(this.ControlLastSectionEvent);
            this.IPText3.TextChanged += new EventHandler(this.ControlTextChanged);
            this.IPText3.Leave += new EventHandler(this.ControlLeaveFocus);
            // 
            // IPText4
            // 
            this.IPText4.AcceptsTab = true;
            this.IPText4.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.IPText4, "IPText4");
            this.IPText4.Name = "IPText4";
            this.IPText4.TabStop = false;
            this.IPText4.NextSectionEvent += new EventHandler<GoToSection>(this.ControlNextSectionEvent);
            this.IPText4.PrevSectionEvent += new EventHandler<GoToSection>(this.ControlPrevSectionEvent);
            this.IPText4.FirstSectionEvent += new EventHandler<GoToSection>(this.ControlFirstSectionEvent);
            this.IPText4.LastSectionEvent += new EventHandler<GoToSection>(this.ControlLastSectionEvent);
            this.IPText4.TextChanged += new EventHandler(this.ControlTextChanged);
            this.IPText4.Leave += new EventHandler(this.ControlLeaveFocus);
            // 
            // IPDot1
            // 
            this.IPDot1.BackColor = SystemColors.Window;
            this.IPDot1.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.IPDot1, "IPDot1");
            this.IPDot1.Name = "IPDot1";
            this.IPDot1.ReadOnly = true;
            this.IPDot1.TabStop = false;
            this.IPDot1.Enter += new EventHandler(this.FirstSelectionEvent);
            // 
            // IPDot2
            // 
            this.IPDot2.BackColor = SystemColors.Window;
            this.IPDot2.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.IPDot2, "IPDot2");
            this.IPDot2.Name = "IPDot2";
            this.IPDot2.ReadOnly = true;
            this.IPDot2.TabStop = false;
            this.IPDot2.Enter += new EventHandler(this.FirstSelectionEvent);
            // 
            // IPDot3
            // 
            this.IPDot3.BackColor = SystemColors.Window;
            this.IPDot3.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.IPDot3, "IPDot3");
            this.IPDot3.Name = "IPDot3";
            this.IPDot3.ReadOnly = true;
            this.IPDot3.TabStop = false;
            this.IPDot3.Enter += new EventHandler(this.FirstSelectionEvent);
            // 
            // IPConfigurationControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = SystemColors.Window;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.IPDot3);
            this.Controls.Add(this.IPDot2);
            this.Controls.Add(this.IPText4);
            this.Controls.Add(this.IPText3);
            this.Controls.Add(this.IPText2);
            this.Controls.Add(this.IPDot1);
            this.Controls.Add(this.IPText1);
            this.Name = "IPConfigurationControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region IPText

        protected class IPText : TextBox
        {
            /// <summary>
            /// Parent control cached by IPControl.
            /// </summary>
            IPConfigurationControl m_InternalIPControl;

            #region NextSectionEvent

            public event EventHandler<GoToSection> NextSectionEvent;

            [DebuggerStepThrough]
            protected virtual void OnNextSectionEvent(GoToSection e)
            {
                if (this.NextSectionEvent != null)
                {
                    this.NextSectionEvent(this, e);
                }
            }

            #endregion
            #region PrevSectionEvent

            public event EventHandler<GoToSection> PrevSectionEvent;

            [DebuggerStepThrough]
            protected virtual void OnPrevSectionEvent(GoToSection e)
            {
                if (this.PrevSectionEvent != null)
                {
                    this.PrevSectionEvent(this, e);
                }
            }

            #endregion
            #region FirstSectionEvent

            public event EventHandler<GoToSection> FirstSectionEvent;

            [DebuggerStepThrough]
            protected virtual void OnFirstSectionEvent(GoToSection e)
            {
                if (this.FirstSectionEvent != null)
                {
                    this.FirstSectionEvent(this, e);
                }
            }

            #endregion
            #region LastSectionEvent

            public event EventHandler<GoToSection> LastSectionEvent;

            [DebuggerStepThrough]
            protected virtual void OnLastSectionEvent(GoToSection e)
            {
                if (this.LastSectionEvent != null)
                {
                    this.LastSectionEvent(this, e);
                }
            }

            #endregion
            #region class properties
            /// <summary>
            /// Used to build the negated character class that finds the first non-digit in pasted
            /// text.
            /// </summary>
            string m_ValidCharacters = "0123456789";
            #endregion

            /// <summary>
            /// The lookup is cached only once the parent is an IPConfigurationControl; until then
            /// it returns null and tries again on the next read.
            /// </summary>
            protected IPConfigurationControl IPControl {
                get
                {
                    if (!ReferenceEquals(this.m_InternalIPControl, null))
                    {
                        return this.m_InternalIPControl; // Preserve a cached result
                    }

                    if (this.Parent is IPConfigurationControl)
                    {
                        this.m_InternalIPControl = this.Parent as IPConfigurationControl;
                    }
                    
                    return this.m_InternalIPControl;
                }
            }

            int m_MaxLength = 3;

            public IPText()
            {
                // Three characters is enough for any octet, 0 to 255; ControlTextChanged relies on
                // MaxLength to decide when to jump.
                this.MaxLength = this.m_MaxLength;

                this.HideSelection = true;
                this.AcceptsTab = true;
            }
            protected override void OnKeyDown(KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Back) // Handle backspace
                {
                    // Only a Backspace with the caret at the start and no selection leaves the
                    // box; the key is suppressed so nothing is deleted here.
                    if (this.SelectionStart == 0 && this.SelectionLength == 0)
                    {
                        e.SuppressKeyPress = true;
                        this.OnPrevSectionEvent(new GoToSection(false, true));
                    }
                }
                else if (
                    (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) // Allow numbers 0-9
                    ||
                    (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9) // Allow numbers 0-9
                )
                {
                }
                else if (e.KeyCode == Keys.Decimal || e.KeyCode == Keys.OemPeriod) // Handle "."
                {
                    e.SuppressKeyPress = true;

                    if (this.SelectionStart != 0 && this.SelectionLength == 0)
                    {
                        // Don't go to next section if the "." key is pressed from the 1st character or with a selection
                        this.OnNextSectionEvent(new GoToSection(true, false));
                    }
                }
                else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down) // Allow "Right"
                {
                    // Ctrl moves on from anywhere and selects the next octet; without Ctrl the
                    // caret must be at the end with no selection and Shift up, otherwise the key
                    // moves within the box.
                    if (e.Control || (this.SelectionStart == this.Text.Length && this.SelectionLength == 0 && !e.Shift))
                    {
                        e.SuppressKeyPress = true;
                        this.OnNextSectionEvent(new GoToSection(e.Control, false));
                    }
                }
                else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Up) // Allow "Left"
                {
                    // Mirror of Right/Down: Ctrl jumps to the previous octet with it selected;
                    // otherwise only from the start with no selection and Shift up.
                    if (e.Control || (this.SelectionStart == 0 && this.SelectionLength == 0 && !e.Shift))
                    {

                        e.SuppressKeyPress = true;
                        this.OnPrevSectionEvent(new GoToSection(e.Control, false));
                    }

                }
                else if (e.KeyCode == Keys.Home)
                {
                    e.SuppressKeyPress = true;
                    // Home and End carry no highlight, so the caret lands at the start of the
                    // first octet or the end of the last one.
                    this.OnFirstSectionEvent(new GoToSection());
                }
                else if (e.KeyCode == Keys.End)
                {
                    e.SuppressKeyPress = true;
                    this.OnLastSectionEvent(new GoToSection());
                }
                else if (e.KeyCode == Keys.Tab)
                {
                    // Move focus to the control next to this IP control
                    this.Parent.Parent.SelectNextControl(this.Parent, !e.Shift, true, true, true);

                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
                else if (
                    e.Control || e.Alt
                    || 
                    e.KeyCode == Keys.Tab
                    ||
                    e.KeyCode == Keys.Delete
                )
                {
                }
                else
                {
                    // Any other key, letters included, is suppressed, so typing gives digits only,
                    // while Ctrl or Alt combinations and Delete still reach the box.
                    e.SuppressKeyPress = true;
                }

                base.OnKeyDown(e);
            }

            [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
            protected override void WndProc(ref Message m)
            {
                // On a paste message with text on the clipboard, pasted content is cut back to its
                // leading digits.
                if (m.Msg == 0x0302 && Clipboard.ContainsText())
                {
                    string text = Clipboard.GetText();
                    var regEx = System.Text.RegularExpressions.Regex.Match(text, "[^" + m_ValidCharacters + "]");
                    if (regEx.Success)
                    {
                        string originalText = text;
                        // Keeps the digits before the first other character, e.g. "12.34" pastes
                        // as "12"; a text that is all digits has no match and is pasted unchanged
                        // below.
                        text = text.Substring(0, regEx.Index);

                        if (!string.IsNullOrEmpty(text))
                        {
                            Clipboard.SetText(text);
                            // The trimmed text is put on the clipboard only for the base paste,
                            // then the user's full text is put back.
                            base.WndProc(ref m);

                            // restore value in clipboard
                            Clipboard.SetText(originalText);
                        }
                        else
                        {
                            // A clipboard starting with a non-digit, e.g. "a1", pastes nothing and
                            // the message is treated as handled.
                            m.Result = IntPtr.Zero;
                        }

                        return; // The paste has been handled
                    }
                }

                base.WndProc(ref m);
            }
        }
        #endregion
        #region GoToSection

        [DebuggerStepThrough]
        protected class GoToSection : EventArgs
        {
            /// <summary>
            /// When true, the target octet's text is selected after the move.
            /// </summary>
            public bool Highlight
            {
                get
                {
                    return this.m_Highlight;
                }
            }

            /// <summary>
            /// When true, the previous octet loses its last character, as when Backspace is pressed
            /// at the start of a box.
            /// </summary>
            public bool Backspace
            {
                get
                {
                    return this.m_Backspace;
                }
            }

            private bool m_Highlight;
            private bool m_Backspace;

            public GoToSection(bool highlight, bool backspace)
            {
                this.m_Backspace = backspace;
                this.m_Highlight = highlight;
            }

            public GoToSection()
            {
                this.m_Backspace = false;
                this.m_Highlight = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Keeps designer resize handles to the left and right edges.
    /// </summary>
    public class IPDesigner : ControlDesigner
    {
        public override SelectionRules SelectionRules
        {
            get
            {
                return SelectionRules.Moveable
                    | SelectionRules.Visible
                    | SelectionRules.LeftSizeable
                    | SelectionRules.RightSizeable;
            }
        }
    }
}
