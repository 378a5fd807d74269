/*
 * Edits a bit-typed parameter with a text box and a drop-down button; the button opens a popup
 * holding a BitEditBitList. Typing in the text box raises ValueChanged. Checkbox changes in the
 * popup come back through BitList_ValueChanged, which writes the text box and raises ValueChanged
 * once. Opening the popup copies the text box value into the list. Every popup, focus and tooltip
 * transition goes through ProcessFocusChange, which drops nested calls, because closing the popup
 * or focusing the text box fires events that call back into it. IsReadOnly and Owner must be set
 * before Initialize.
 */
namespace BRIROTO.GUI.ParameterList.DpiParameterList.InlineBitEdit
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using BRIROTO.GUI.ParameterList.DpiParameterList.Properties;

    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;
    using WinForms = System.Windows.Forms;

    /// <summary>
    /// Interaction logic for BitEditControl.xaml
    /// </summary>
    public partial class BitEditControl : UserControl, IDisposable
    {
        /// <summary>
        /// The requests ProcessFocusChange accepts. ToolTipOnly refreshes the tooltip without
        /// touching focus or the popup.
        /// </summary>
        public enum FocusChangeActions : uint
        {
            None,
            OpenPopup,
            FocusOnTextBox,
            CloseAll,
            ToolTipOnly
        };

        /// <summary>
        /// Shown to the right of the control, naming the bit under the text box caret.
        /// </summary>
        private ToolTip m_toolTip = new ToolTip();
        private Popup m_popup;
        private BitEditBitList m_bitList;
        /// <summary>
        /// Set while the text box value is written by code, so textBox1_TextChanged does not raise
        /// a second ValueChanged.
        /// </summary>
        private bool m_updatingValue;

        public string FormattedValue
        {
            get { return this.textBox1.FormattedText; }
        }

        public IDpiBasicParameterItemBit Item { get; private set; }

        internal BitEditDgvControl Owner { get; set; }
        internal bool IsReadOnly { get; set; }

        public BitEditControl()
        {
            InitializeComponent();

            m_toolTip.IsOpen = false;
            m_toolTip.Placement = PlacementMode.Right;
            m_toolTip.SnapsToDevicePixels = true;
            m_toolTip.PlacementTarget = this;

            this.textBox1.Owner = this;
            // The button is as wide as a vertical scrollbar, and the text box's right margin
            // leaves exactly that space for it.
            this.button1.Width = SystemParameters.VerticalScrollBarWidth;
            this.textBox1.Margin = new Thickness(0, 0, this.button1.Width, 0);

            m_bitList = new BitEditBitList();
            m_bitList.Owner = this;
            m_bitList.PreviewKeyDown += new KeyEventHandler(m_bitList_PreviewKeyDown);

            m_popup = new Popup();
            m_popup.Child = m_bitList;
            m_popup.Placement = PlacementMode.Bottom;
            m_popup.PlacementTarget = this;
            // A click outside closes the popup, and the Closed handler then moves focus back to
            // the text box.
            m_popup.StaysOpen = false;
            m_popup.Closed += new EventHandler(m_popup_Closed);

            this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(KeyboardKeyDownEvent));

            button1.Pressed += new EventHandler<EventArgs>(button1_Pressed);
        }

        private void m_popup_Closed(object sender, EventArgs e)
        {
            this.ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
        }

        /// <summary>
        /// Applies the read-only look, then loads the item into both the text box and the bit list
        /// (initialize = true) before refreshing the tooltip.
        /// </summary>
        public void Initialize(IDpiBasicParameterItemBit item)
        {
            this.Item = item;

            if (IsReadOnly)
            {
                this.textBox1.IsReadOnly = true;
                this.textBox1.Background = SystemColors.ControlBrush;
            }
            else
            {
                this.textBox1.IsReadOnly = false;
                this.textBox1.Background = SystemColors.WindowBrush;
            }

            ProcessFocusChange(FocusChangeActions.ToolTipOnly, true);
            // The popup takes the bit list's explicit Width and Height.
            m_popup.Width = m_bitList.Width;
            m_popup.Height = m_bitList.Height;
        }

        public event EventHandler<EventArgs> ValueChanged;

        protected internal virtual void OnValueChanged()
        {
            ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Only edits made by the user reach ValueChanged. Values written by code are suppressed by
        /// the flag.
        /// </summary>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_updatingValue)
            {
                return;
            }

            this.OnValueChanged();
        }

        /// <summary>
        /// Called by the bit list after a checkbox toggle.
        /// </summary>
        public void BitList_ValueChanged()
        {
            if (m_updatingValue)
            {
                return;
            }

            m_updatingValue = true;
            try
            {
                // The guard stops the resulting TextChanged from raising ValueChanged, so the
                // event fires exactly once, below.
                this.textBox1.Value = m_bitList.Value;
            }
            finally
            {
                m_updatingValue = false;
            }

            this.OnValueChanged();
        }

        private void button1_Pressed(object sender, EventArgs e)
        {
            // The bit list's visibility stands for the popup state. A second press closes the
            // popup through FocusOnTextBox.
            if (!m_bitList.IsVisible)
            {
                this.ProcessFocusChange(FocusChangeActions.OpenPopup);

                return;
            }

            this.ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // F4 or Alt+Up/Down opens the popup. While the popup is open, every other key is
            // swallowed here.
            if ((e.Key == Key.F4) ||
                ((e.Key == Key.Up) && (Keyboard.Modifiers == ModifierKeys.Alt)) ||
                ((e.Key == Key.Down) && (Keyboard.Modifiers == ModifierKeys.Alt)))
            {
                e.Handled = true;
                this.ProcessFocusChange(FocusChangeActions.OpenPopup);
            }
            else if (m_popup.IsOpen)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // keeps WPF from changing the focus, so we can change it manually
                e.Handled = true;
                // Tab and Escape are passed to the grid-side Owner as WinForms keys, so the
                // hosting grid handles moving on or cancelling.
                Owner.ProcessKeyDown(WinForms.Keys.Tab);
            }
            else if (e.Key == Key.Escape)
            {
                // keeps WPF from changing the focus, so we can change it manually
                e.Handled = true;
                Owner.ProcessKeyDown(WinForms.Keys.Escape);
            }

            base.OnPreviewKeyDown(e);
        }

        private void KeyboardKeyDownEvent(object sender, KeyEventArgs e)
        {
            this.KeyboardDown_Self(e);
        }

        private void KeyboardDown_Self(KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System, with the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if ((key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt) ||
                (key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt))
            {
                e.Handled = true;
                this.ProcessFocusChange(FocusChangeActions.OpenPopup);
            }
        }

        /// <summary>
        /// Called by the bit list. Alt+Up/Down there closes the popup and returns focus to the text
        /// box.
        /// </summary>
        public void KeyboardDown_Popup(KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if ((key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt) ||
                (key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt))
            {
                e.Handled = true;
                this.ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
            }
        }

        private void textBox1_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The tooltip stays open when focus has moved into the popup's list.
            if (!m_bitList.IsKeyboardFocusWithin)
            {
                m_toolTip.IsOpen = false;
            }
        }

        public bool ShowDropDownImmediately { get; set; }

        private void textBox1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A one-shot flag set by the cell when editing began with a click. The first focus
            // opens the popup and clears the flag.
            if (ShowDropDownImmediately)
            {
                e.Handled = true;
                this.ShowDropDownImmediately = false;
                this.ProcessFocusChange(FocusChangeActions.OpenPopup);
                return;
            }

            // While the grid has no editing control yet, the focus event is marked handled and
            // nothing else is done.
            if (this.Owner.EditingControlDataGridView.EditingControl == null)
            {
                e.Handled = true; // we are lagging about a level
                return;
            }
            else
            {
                this.ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
            }
        }

        private void textBox1_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Moving the caret changes which bit the tooltip describes.
        /// </summary>
        private void textBox1_SelectionChanged(object sender, RoutedEventArgs e)
        {
            this.ProcessFocusChange(FocusChangeActions.ToolTipOnly);
        }

        private void m_bitList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Inside the popup, Escape, F4 and Alt+Up/Down close it and refocus the text box. Tab
            // is forwarded to the Owner.
            if ((e.Key == Key.Escape) ||
                (e.Key == Key.F4) ||
                ((e.Key == Key.Up) && (Keyboard.Modifiers == ModifierKeys.Alt)) ||
                ((e.Key == Key.Down) && (Keyboard.Modifiers == ModifierKeys.Alt)))
            {
                e.Handled = true;
                this.ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
            }
            else if (e.Key == Key.Tab)
            {
                e.Handled = true;
                Owner.ProcessKeyDown(WinForms.Keys.Tab);
            }
        }

        public void ProcessFocusChange(FocusChangeActions action)
        {
            this.ProcessFocusChange(action, false);
        }

        /// <summary>
        /// Only one call runs at a time, and a call made while another runs is dropped, not queued.
        /// For example, FocusOnTextBox sets IsOpen false, and the resulting Closed event asks for
        /// FocusOnTextBox again, which is ignored.
        /// </summary>
        private void ProcessFocusChange(FocusChangeActions action, bool initialize)
        {
            lock (this)
            {
                if (m_processingFocus)
                {
                    return;
                }
                m_processingFocus = true;
            }

            try
            {
                if (initialize)
                {
                    this.textBox1.Initialize(this.Item);
                    this.m_bitList.Initialize(this.Item);
                }

                switch (action)
                {
                    case FocusChangeActions.FocusOnTextBox:
                        // A pending immediate drop-down turns a focus request into opening the
                        // popup.
                        if (ShowDropDownImmediately)
                        {
                            ShowDropDownImmediately = false;
                            OpenPopupList();
                            break;
                        }
                        // With no active editing control in the grid, the tooltip and popup are
                        // both closed instead of taking focus.
                        if (this.Owner.EditingControlDataGridView.EditingControl == null)
                        {
                            CloseAllPopups();
                            break;
                        }

                        this.m_popup.IsOpen = false;
                        if (!this.textBox1.IsFocused)
                        {
                            this.textBox1.Focus();
                        }
                        UpdateToolTip();
                        break;

                    case FocusChangeActions.OpenPopup:
                        OpenPopupList();
                        break;

                    case FocusChangeActions.CloseAll:
                        CloseAllPopups();
                        break;

                    case FocusChangeActions.ToolTipOnly:
                        UpdateToolTip();
                        break;

                    case FocusChangeActions.None:
                        break;
                }
            }
            finally
            {
                lock (this)
                {
                    m_processingFocus = false;
                }
            }
        }

        /// <summary>
        /// Hides the tooltip and returns at once if the popup is already open. Otherwise it loads
        /// the text box value into the list, opens the popup and focuses its first checkbox.
        /// </summary>
        private void OpenPopupList()
        {
            m_toolTip.IsOpen = false;
            if (m_popup.IsOpen)
            {
                return;
            }
            m_updatingValue = true;
            try
            {
                // The bit list's setter guards its own checkbox events, so loading the value
                // raises no change back here.
                m_bitList.Value = textBox1.Value;
            }
            finally
            {
                m_updatingValue = false;
            }
            this.m_popup.IsOpen = true;
            this.m_bitList.FocusOnItem();
        }

        private void CloseAllPopups()
        {
            this.m_toolTip.IsOpen = false;
            this.m_popup.IsOpen = false;
        }

        private void UpdateToolTip()
        {
            // The tooltip appears only while the editable text box has focus and an item is
            // loaded.
            if (!textBox1.IsFocused ||
                Item == null ||
                textBox1.IsReadOnly)
            {
                this.m_toolTip.IsOpen = false;
                return;
            }

            byte currentIndex;
            // The text box reports the index of the bit at the caret. When there is none, the
            // tooltip is hidden.
            if (!textBox1.TryGetCurrentBitIndex(out currentIndex))
            {
                this.m_toolTip.IsOpen = false;
                return;
            }

            string line;
            string description;
            if (this.Item.EnumValues.TryGetValue(currentIndex, out description))
            {
                // Uses the named format when EnumValues has a description for the bit, and the
                // plain "bit X" format otherwise.
                line = string.Format(Properties.Resources.BitXName, currentIndex, description);
            }
            else
            {
                line = string.Format(Properties.Resources.BitX, currentIndex);
            }

            m_toolTip.Content = line;
            m_toolTip.IsOpen = true;
        }

        /// <summary>
        /// Set while ProcessFocusChange runs, and read and written under lock(this).
        /// </summary>
        private bool m_processingFocus;

        public void Dispose()
        {
            // As of .Net 4, this control generates an exception when the form closes, so swallow
            try
            {
                this.m_toolTip.IsOpen = false;
            }
            catch
            {
            }
        }
    }
}
