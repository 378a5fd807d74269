/*
 * A WPF drop-down whose text box filters a popup list of choices. Every user action (typing,
 * clicking, keys, the button, focus loss, clicks outside) goes through ProcessUpdate as a pair: a
 * FocusChangeActions value saying what the popup should do, and a ValueDataSource saying where the
 * new value comes from (typed text, list selection, or the current value). ProcessUpdate then
 * syncs the text, the list selection, the red invalid colouring and the popup state. A reentrancy
 * flag drops the nested calls that its own changes to ItemsSource, SelectedIndex and Text set off.
 * Initialize must be called first, to supply the owner and the choices. ValueChanged fires only
 * once the popup is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElnoVan;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using BRIROTO.GUI.Utilities;
using System.Collections;

namespace BRIROTO.GUI.Utilities
{
    public partial class FilterDropDownBox : UserControl
    {
        /// <summary>
        /// What ProcessUpdate should do with the popup. OpenCurrentList and OpenOtherList are only
        /// requests: ProcessUpdate resolves each of them to OpenFullList or OpenFilteredList before
        /// acting.
        /// </summary>
        public enum FocusChangeActions : uint
        {
            None,
            OpenFullList,
            OpenFilteredList,
            OpenCurrentList,
            OpenOtherList,
            FocusOnTextBox,
            CloseAll,
        }
        /// <summary>
        /// Which input ProcessUpdate trusts for the new value. TextBox and List can replace
        /// m_value; Value and None keep it. Value also rewrites the text and selection from
        /// m_value, while None touches neither.
        /// </summary>
        public enum ValueDataSource : uint
        {
            None,
            Value,
            TextBox,
            List,
        }
        
        /// <summary>
        /// The value last reported through ValueChanged or set through the Value property. It is
        /// compared by reference, so setting Value never raises ValueChanged.
        /// </summary>
        IChoiceValue m_lastSentValue;
        Popup m_popup;
        ListView m_listView;
        /// <summary>
        /// True while ItemsSource is a filtered copy rather than m_unfilteredList. OpenCurrentList
        /// and OpenOtherList use it to choose a mode.
        /// </summary>
        bool m_listIsFiltered;
        List<IChoiceValue> m_unfilteredList = new List<IChoiceValue>();
        IFilterDropDownOwner m_owner;
        /// <summary>
        /// Height of one list row, measured lazily on the first selection change; it stays 0 until
        /// then, which disables Page Up and Page Down.
        /// </summary>
        double m_itemHeight;
        /// <summary>
        /// Reentrancy guard for ProcessUpdate. Initialize also sets it directly, so that resetting
        /// ItemsSource there cannot trigger an update.
        /// </summary>
        bool m_processingUpdate;
        bool m_isReadOnly;
        IChoiceValue m_value;
        public IChoiceValue Value
        {
            get { return m_value; }
            // m_lastSentValue is updated as well, so the CloseAll update below never reports a
            // value the caller just assigned.
            set
            {
                m_value = value;
                m_lastSentValue = value;
                ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
            }
        }
        public bool ShowFullText { get; set; }

        public FilterDropDownBox()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FilterDropDownBox_IsVisibleChanged);
            m_mainInvoker = ThreadInvoker.Current;
            textBox1.AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(textBox1_MouseDown), true);
            m_listView = new ListView();
            m_listView.MaxHeight = 200;
            m_listView.HorizontalAlignment = HorizontalAlignment.Left;
            m_listView.VerticalAlignment = VerticalAlignment.Top;
            m_listView.BorderThickness = new Thickness(1);
            m_listView.Padding = new Thickness(2);

            m_listView.PreviewKeyDown += new KeyEventHandler(m_listView_PreviewKeyDown);
            m_listView.SelectionChanged += new SelectionChangedEventHandler(m_listView_SelectionChanged);
            m_listView.IsVisibleChanged += new DependencyPropertyChangedEventHandler(m_listView_IsVisibleChanged);
            m_listView.AddHandler(ListView.MouseDownEvent, new MouseButtonEventHandler(m_listView_MouseDownForce), true);
            m_listView.SelectionMode = SelectionMode.Single;

            Style itemStyle = new Style();
            // Maps the inactive-selection brushes to the highlight colours, so the selected row
            // stays highlighted while keyboard focus remains in the text box.
            itemStyle.Resources.Add(SystemColors.ControlBrushKey, SystemColors.HighlightBrush);
            itemStyle.Resources.Add(SystemColors.ControlTextBrushKey, SystemColors.HighlightTextBrush);
            EventSetter selectForce = new EventSetter(ListViewItem.MouseLeftButtonUpEvent, new MouseButtonEventHandler(m_listView_MouseLeftButtonUpEvent));
            // HandledEventsToo is needed because ListViewItem marks the mouse event handled.
            // Without it, clicking a row would not commit and close the list.
            selectForce.HandledEventsToo = true;
            itemStyle.Setters.Add(selectForce);
            m_listView.ItemContainerStyle = itemStyle;

            m_popup = new Popup();
            m_popup.Child = m_listView;
            m_popup.Placement = PlacementMode.Bottom;
            m_popup.PlacementTarget = this;
            // The popup is non-focusable and stays open by itself. Closing is driven only by
            // ProcessUpdate, which is called from keys, focus loss and the global mouse hook.
            m_popup.Focusable = false;
            m_popup.StaysOpen = true;
            m_popup.Closed += new EventHandler(m_popup_Closed);
            m_popup.Opened += new EventHandler(m_popup_Opened);
            m_popup.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(m_popup_IsKeyboardFocusWithinChanged);
            m_popup.AddHandler(Popup.MouseUpEvent, new MouseButtonEventHandler(m_popup_MouseUp), true);


            // A bubbling handler for Alt+Up/Down, which arrive as Key.System and are unwrapped in
            // KeyboardDown_Self.
            this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(KeyboardKeyDownEvent));
        }

        void FilterDropDownBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Closes the popup when the control is hidden, without changing the value or text.
            if (!IsVisible)
            {
                ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.None);
            }
        }

        ~FilterDropDownBox()
        {
            SystemHooks.MouseDown -= new EventHandler<MouseButtonEventArgs>(GlobalMouseDown);
        }
        public void FocusOnTextBox()
        {
            textBox1.Focus();
        }
        void m_popup_Closed(object sender, EventArgs e)
        {
            // m_hookedForMouse is a 0/1 flag swapped atomically, so the global hook is removed
            // once even if Closed and GlobalMouseDown both try.
            if (Interlocked.Exchange(ref m_hookedForMouse, 0) != 0)
            {
                SystemHooks.MouseDown -= new EventHandler<MouseButtonEventArgs>(GlobalMouseDown);
            }
        }
        void m_popup_Opened(object sender, EventArgs e)
        {
            // The exchange returns the old flag. The handler is added only on a 0→1 transition, so
            // repeated Opened events do not subscribe twice.
            if (Interlocked.Exchange(ref m_hookedForMouse, 1) != 1)
            {
                SystemHooks.MouseDown += new EventHandler<MouseButtonEventArgs>(GlobalMouseDown);
            }
        }
        ThreadInvoker m_mainInvoker;
        int m_hookedForMouse;
        /// <summary>
        /// Runs for mouse presses anywhere on the system, and queues the work onto the invoker
        /// captured in the constructor. If the control is no longer visible, it drops the hook
        /// instead. Otherwise, a press that hits neither this control nor the list closes the popup
        /// and keeps the current value.
        /// </summary>
        void GlobalMouseDown(object sender, MouseButtonEventArgs e)
        {
             m_mainInvoker.BeginThreadInvoke(new Action<MouseButtonEventArgs>(
                (args) =>
                {
                    if (!this.IsVisible && Interlocked.Exchange(ref m_hookedForMouse, 0) != 0)
                    {
                        SystemHooks.MouseDown -= new EventHandler<MouseButtonEventArgs>(GlobalMouseDown);
                    }
                    else
	                {
	                    if (this.InputHitTest(e.GetPosition(this)) == null
		                     && m_listView.InputHitTest(e.GetPosition(m_listView)) == null)
	                    {
	                        ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
	                    }
	                }

                    return;
                }), e);
        }
        public bool IsReadOnly
        {
            get { return m_isReadOnly; }
            set
            {
                // Acts only on a real change. Read-only also makes ProcessUpdate ignore typed text
                // and list picks, and the control shows the control background instead of the
                // window background.
                if (m_isReadOnly != value)
                {
                    m_isReadOnly = value;
                    textBox1.IsReadOnly = value;
                    if (value)
                    {
                        this.Background = SystemColors.ControlBrush;
                        m_listView.Background = SystemColors.ControlBrush;
                        textBox1.Background = SystemColors.ControlBrush;
                    }
                    else
                    {
                        this.Background = SystemColors.WindowBrush;
                        m_listView.Background = SystemColors.WindowBrush;
                        textBox1.Background = SystemColors.WindowBrush;
                    }
                }
            }
        }

        public event EventHandler<EventArgs> IsKeyboardFocusWithinAnyPartChanged;
        /// <summary>
        /// Focus inside the popup's list is not counted by this control's IsKeyboardFocusWithin, so
        /// both handlers OR the two values into IsKeyboardFocusWithinAnyPart and then raise the
        /// event.
        /// </summary>
        void m_popup_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.SetValue(IsKeyboardFocusWithinAnyPartPropertyKey, this.IsKeyboardFocusWithin | m_popup.IsKeyboardFocusWithin);
            ThreadInvoker.InvokeEvent(IsKeyboardFocusWithinAnyPartChanged, this, EventArgs.Empty);
        }
        void m_popup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // After a click in the list, focus returns to the text box, so further typing keeps
            // filtering.
            if (m_popup.IsKeyboardFocusWithin)
            {
                textBox1.Focus();
            }
        }
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            this.SetValue(IsKeyboardFocusWithinAnyPartPropertyKey, this.IsKeyboardFocusWithin | m_popup.IsKeyboardFocusWithin);
            ThreadInvoker.InvokeEvent(IsKeyboardFocusWithinAnyPartChanged, this, EventArgs.Empty);
        }
        /// <summary>
        /// Replaces the choices and the value. The Value assignment runs ProcessUpdate against the
        /// old list first. The flag then blocks updates while ItemsSource is cleared and refilled,
        /// and the final CloseAll update syncs text, selection and colour against the new list.
        /// </summary>
        public void Initialize(IFilterDropDownOwner owner, IEnumerable<IChoiceValue> validValues, IChoiceValue value)
        {
            m_owner = owner;
            Value = value;
            m_processingUpdate = true;
            m_listView.ItemsSource = null;
            m_unfilteredList.Clear();
            double maxWidth = 0;
            Typeface typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
            foreach (var item in validValues)
            {
                m_unfilteredList.Add(item);
                FormattedText text = new FormattedText(item.FullText, System.Globalization.CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight, typeface, this.FontSize, SystemColors.ActiveBorderBrush);
                maxWidth = Math.Max(maxWidth, text.WidthIncludingTrailingWhitespace);
            }
            // The list is as wide as the widest FullText plus borders, padding, scroll bar and 8.
            // For example, a widest text of 120 with 1+1 border, 2+2 padding and a 17 scroll bar
            // gives 120+2+4+17+8 = 151.
            m_listView.Width = maxWidth + m_listView.BorderThickness.Left + m_listView.BorderThickness.Right + m_listView.Padding.Left + m_listView.Padding.Right + SystemParameters.VerticalScrollBarWidth + 8;
            m_processingUpdate = false;
            // Set to true so that the CloseAll update treats the list as filtered. CloseAll then
            // resets ItemsSource to the full list and clears the flag again.
            m_listIsFiltered = true;
            ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
        }
        protected override Size MeasureOverride(Size constraint)
        {
            Size ret = base.MeasureOverride(constraint);
            // Before Initialize, the base size is used. Afterwards, the control is as wide as the
            // list and at most 19 high, both clipped to the constraint.
            if (m_owner.IsNull()) return ret;
            return new Size(Math.Min(constraint.Width, m_listView.Width), Math.Min(constraint.Height, 19));
        }
        public bool IsValid
        {
            // Validity is read back from the text colour, which ProcessUpdate sets to red whenever
            // the list has no selected item.
            get { return textBox1.Foreground != System.Windows.Media.Brushes.Red; }
        }
        public event EventHandler<EventArgs> IsValidChanged;
        public event EventHandler<EventArgs> ValueChanged;
        protected internal virtual void OnValueChanged()
        {
            // Records the value as sent before raising the event, so later updates with the same
            // reference stay silent.
            m_lastSentValue = m_value;
            ThreadInvoker.InvokeEvent(ValueChanged,this,EventArgs.Empty);
        }
        void button1_Pressed(object sender, EventArgs e)
        {
            // Toggles the popup: the full list if it is filtered or hidden, otherwise the filtered
            // list.
            ProcessUpdate(FocusChangeActions.OpenOtherList, ValueDataSource.None);
        }
        void m_listView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Brings the current selection into view each time the popup's list is shown or
            // hidden.
            m_listView.ScrollIntoView(m_listView.SelectedItem);
        }
        void m_listView_MouseLeftButtonUpEvent(object sender, MouseButtonEventArgs e)
        {
            // Called from the row style on mouse-up. The selected row becomes the value, and
            // because the popup was open, closing it lets ValueChanged fire.
            ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.List);
        }
        void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only text typed while the box is focused filters the list. Text that ProcessUpdate
            // writes is also ignored, through the reentrancy flag.
            if (textBox1.IsFocused)
            {
                ProcessUpdate(FocusChangeActions.OpenFilteredList, ValueDataSource.TextBox);
            }
        }
        void m_listView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The popup is not inside this control, so keys pressed while the list has focus must
            // be routed here from the list's own handler.
            HandlePreviewKeyDown(e);
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            HandlePreviewKeyDown(e);
            base.OnPreviewKeyDown(e);
        }
        void HandlePreviewKeyDown(KeyEventArgs e)
        {
            // F4 or Alt+Up/Down toggles between the full and filtered lists, as the drop button
            // does.
            if (e.Key == Key.F4
                || e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt
                || e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                e.Handled = true;
                ProcessUpdate(FocusChangeActions.OpenOtherList, ValueDataSource.None);
            }
            else if (e.Key == Key.Escape)
            {
                // Escape and Return close an open popup while keeping the current value, and are
                // marked handled only in that case. The key is then passed on to the owner either
                // way.
                if (m_popup.IsOpen)
                {
                    e.Handled = true;
                    ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
                }
                m_owner.ProcessKeyDown(System.Windows.Forms.Keys.Escape);
            }
            else if (e.Key == Key.Return)
            {
                if (m_popup.IsOpen)
                {
                    e.Handled = true;
                    ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
                }
                m_owner.ProcessKeyDown(System.Windows.Forms.Keys.Return);
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
                // Arrows move the selection even when the popup is closed. Each move raises
                // SelectionChanged, which takes the row as the value. From no selection (-1), Down
                // goes to row 0.
                if (m_listView.SelectedIndex < m_listView.Items.Count - 1 && m_listView.Items.Count > 0)
                {
                    m_listView.SelectedIndex += 1;
                    m_listView.ScrollIntoView(m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Up)
            {
                e.Handled = true;
                if (m_listView.SelectedIndex > 0)
                {
                    m_listView.SelectedIndex -= 1;
                    m_listView.ScrollIntoView(m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Next)
            {
                e.Handled = true;
                if (m_listView.Items.Count > 0 && m_itemHeight > 0)
                {
                    // One page is the number of visible rows minus one. For example, ActualHeight
                    // 200 with rows of 20 gives 200/20-1 = 9 rows, clamped to the last row. Page
                    // Up clamps the same jump at row 0.
                    int jump = (int)(m_listView.ActualHeight / m_itemHeight - 1);
                    m_listView.SelectedIndex = Math.Min(m_listView.SelectedIndex + jump, m_listView.Items.Count - 1);
                    m_listView.ScrollIntoView(m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Prior)
            {
                e.Handled = true;
                if (m_listView.Items.Count > 0 && m_itemHeight > 0)
                {
                    int jump = (int)(m_listView.ActualHeight / m_itemHeight - 1);
                    m_listView.SelectedIndex = Math.Max(m_listView.SelectedIndex - jump, 0);
                    m_listView.ScrollIntoView(m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Home)
            {
                e.Handled = true;
                if (m_listView.Items.Count > 0)
                {
                    m_listView.SelectedIndex = 0;
                    m_listView.ScrollIntoView(m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.End)
            {
                e.Handled = true;
                if (m_listView.Items.Count > 0)
                {
                    m_listView.SelectedIndex = m_listView.Items.Count - 1;
                    m_listView.ScrollIntoView(m_listView.SelectedItem);
                }
            }
        }
        void m_listView_MouseDownForce(object sender, MouseButtonEventArgs e)
        {
        }
        void m_listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection whose row container exists supplies the row height used for
            // paging. A row that has not been generated yet returns null and is skipped.
            if (m_itemHeight == 0 && m_listView.SelectedIndex >= 0)
            {
                var item = (ListViewItem)m_listView.ItemContainerGenerator.ContainerFromIndex(m_listView.SelectedIndex);
                if (item.IsNotNull())
                {
                    m_itemHeight = item.ActualHeight;
                }
            }
            // The selection becomes the value but the popup is left as it is. While the popup
            // stays open, no ValueChanged is raised.
            ProcessUpdate(FocusChangeActions.None, ValueDataSource.List);
        }
        void KeyboardKeyDownEvent(object sender, KeyEventArgs e)
        {
            KeyboardDown_Self(e);
        }
        void KeyboardDown_Self(KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so the
            // real key is read from there.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Down || key == Key.Up)
            {
                if (Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e.Handled = true;
                    ProcessUpdate(FocusChangeActions.OpenOtherList, ValueDataSource.None);
                }
            }
        }
        /// <summary>
        /// Read-only dependency property: only this class can set it, through the key, while
        /// bindings and callers read IsKeyboardFocusWithinAnyPartProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsKeyboardFocusWithinAnyPartPropertyKey
            = DependencyProperty.RegisterReadOnly("IsKeyboardFocusWithinAnyPart", typeof(Boolean),
            typeof(FilterDropDownBox), new UIPropertyMetadata(false,
                new PropertyChangedCallback(OnIsKeyboardFocusWithinAnyPartChanged)));

        public static readonly DependencyProperty IsKeyboardFocusWithinAnyPartProperty
            = IsKeyboardFocusWithinAnyPartPropertyKey.DependencyProperty;

        public bool IsKeyboardFocusWithinAnyPart
        { 
            get { return (bool)GetValue(IsKeyboardFocusWithinAnyPartProperty); }
        }
        private static void OnIsKeyboardFocusWithinAnyPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterDropDownBox target = (FilterDropDownBox)d;
            target.OnIsKeyboardFocusWithinAnyPartChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        /// <summary>
        /// Empty hook for subclasses, called with the old and new values whenever
        /// IsKeyboardFocusWithinAnyPart changes.
        /// </summary>
        protected virtual void OnIsKeyboardFocusWithinAnyPartChanged(bool oldValue, bool newValue)
        {
        }
        void textBox1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }
        void textBox1_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving focus into the list keeps it open. Focus going anywhere else closes it and
            // restores the text from the current value.
            if (!m_listView.IsKeyboardFocusWithin)
            {
                ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value); //we lost focus; close the list
            }
        }
        public void ProcessUpdate(FocusChangeActions focusAction, ValueDataSource dataSource)
        {
            if (Globals.IsDesignMode) return;
            // The flag is tested and set under a lock, so a nested call (for example from
            // SelectionChanged while this method changes the selection) returns immediately and
            // does nothing.
            lock (this)
            {
                if (m_processingUpdate) return;
                m_processingUpdate = true;
            }
            try
            {
                // In read-only mode, typed text and list picks are ignored, and the display is
                // rebuilt from the stored value.
                if (m_isReadOnly) dataSource = ValueDataSource.Value;

                if (focusAction == FocusChangeActions.OpenCurrentList)
                {
                    if (m_listIsFiltered)
                    {
                        focusAction = FocusChangeActions.OpenFilteredList;
                    }
                    else
                    {
                        focusAction = FocusChangeActions.OpenFullList;
                    }
                }
                else if (focusAction == FocusChangeActions.OpenOtherList)
                {
                    // Shows the full list if the popup is hidden or filtered. If the full list is
                    // already showing, it switches to the filtered one.
                    if (m_listIsFiltered || !m_listView.IsVisible)
                    {
                        focusAction = FocusChangeActions.OpenFullList;
                    }
                    else
                    {
                        focusAction = FocusChangeActions.OpenFilteredList;
                    }
                }

                IChoiceValue selectedValue = m_listView.SelectedItem as IChoiceValue;
                IChoiceValue finalValue = null;
                bool sendValueChanged = false;

                switch (dataSource)
                {
                    case ValueDataSource.TextBox:
                        string filter = textBox1.Text;
                        // Picks the first choice whose TextEditDisplay contains the typed text,
                        // then the first whose FullText does, using case-insensitive matching. For
                        // example, typing "ab" matches an entry displayed as "XAB".
                        foreach (var item in m_unfilteredList)
                        {
                            if (item.TextEditDisplay.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                finalValue = item;
                                break;
                            }
                        }
                        if (finalValue.IsNull())
                        {
                            foreach (var item in m_unfilteredList)
                            {
                                if (item.FullText.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                {
                                    finalValue = item;
                                    break;
                                }
                            }
                        }
                        if (finalValue.IsNull())
                        {
                            // Text that matches no choice becomes a new free-text value. It is a
                            // fresh object each time, so it always differs from m_value and always
                            // counts as a change.
                            finalValue = new UserTypedChoiceValue() { FullText = filter, TextEditDisplay = filter };
                        }
                        if (finalValue != m_value)
                        {
                            m_value = finalValue;
                            sendValueChanged = true;
                        }
                        break;
                    case ValueDataSource.List:
                        finalValue = selectedValue;
                        if (finalValue != m_value)
                        {
                            m_value = finalValue;
                            sendValueChanged = true;
                        }
                        break;
                    case ValueDataSource.None:
                    case ValueDataSource.Value:
                        break;
                }
                switch (focusAction)
                {
                    case FocusChangeActions.OpenFullList:
                        // Reassigns ItemsSource only when the list was filtered or hidden, so the
                        // selection in an already visible full list is kept. The popup opens only
                        // if there are choices.
                        if (m_listIsFiltered || !m_listView.IsVisible)
                        {
                            m_listView.ItemsSource = m_unfilteredList;
                        }
                        m_listIsFiltered = false;
                        m_popup.IsOpen = m_unfilteredList.Count > 0;
                        if (!textBox1.IsKeyboardFocusWithin)
                        {
                            textBox1.Focus();
                        }
                        break;
                    case FocusChangeActions.FocusOnTextBox:
                        if (!textBox1.IsKeyboardFocusWithin)
                        {
                            textBox1.Focus();
                        }
                        break;
                    case FocusChangeActions.OpenFilteredList:
                        // The visible list holds each choice containing the text in either field.
                        // This uses ordinal case-insensitive matching, unlike the
                        // invariant-culture matching used when choosing the value. If nothing
                        // matches, the popup closes.
                        List<IChoiceValue> newItems = new List<BRIROTO.GUI.Utilities.IChoiceValue>();
                        foreach (var item in m_unfilteredList)
                        {
                            if (item.TextEditDisplay.IndexOf(textBox1.Text, StringComparison.OrdinalIgnoreCase) >= 0
                                 || item.FullText.IndexOf(textBox1.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                newItems.Add(item);
                            }
                        }
                        m_listView.ItemsSource = newItems;
                        m_listIsFiltered = true;
                        m_popup.IsOpen = newItems.Count > 0;
                        if (!textBox1.IsKeyboardFocusWithin)
                        {
                            textBox1.Focus();
                        }
                        break;
                    case FocusChangeActions.CloseAll:
                        m_listView.ItemsSource = m_unfilteredList;
                        m_listIsFiltered = false;
                        // This overwrites any change flagged above: on close, ValueChanged is
                        // considered only if the popup was actually open. This is how typing or
                        // arrowing while the popup is open gets reported when it closes.
                        sendValueChanged = m_popup.IsOpen;
                        m_popup.IsOpen = false;
                        break;
                    case FocusChangeActions.None:
                        break;
                }
                switch (dataSource)
                {
                    case ValueDataSource.None:
                        break;
                    case ValueDataSource.TextBox:
                        break;
                    default:
                        // Value and List sources rewrite the text from m_value, as FullText or
                        // TextEditDisplay depending on ShowFullText. Typed text is never
                        // overwritten while the user types, and None leaves the text alone.
                        if (m_value.IsNull())
                        {
                            textBox1.Text = String.Empty;
                        }
                        else
                        {
                            if (ShowFullText)
                            {
                                textBox1.Text = m_value.FullText;
                            }
                            else
                            {
                                textBox1.Text = m_value.TextEditDisplay;
                            }
                        }
                        break;
                }
                switch (dataSource)
                {
                    //if list was updated... then I will trust that the selected item is the correct one
                    case ValueDataSource.List:
                    case ValueDataSource.None:
                        break;
                    default:
                        if (m_value.IsNull())
                        {
                            m_listView.SelectedItem = null;
                        }
                        else
                        {
                            // Finds m_value in the items currently shown. A free-text value, or
                            // one the filter removed, leaves nothing selected, which turns the
                            // text red below.
                            int index = m_listView.Items.IndexOf(m_value);
                            if (index < 0)
                            {
                                m_listView.SelectedItem = null;
                            }
                            else
                            {
                                m_listView.SelectedIndex = index;
                            }
                        }
                        if (m_listView.SelectedItem.IsNotNull())
                        {
                            m_listView.ScrollIntoView(m_listView.SelectedItem);
                        }
                        break;
                }
                switch (dataSource)
                {
                    case ValueDataSource.TextBox:
                        break;
                    default:
                        // Selecting all the text lets the next keystroke replace it. This is
                        // skipped while typing, so the caret is not disturbed.
                        textBox1.SelectAll();
                        break;
                }
                Brush newBrush;
                // Nothing is selected in the list, so the text is painted red. IsValid reads this
                // colour, and IsValidChanged fires only when the colour actually changes.
                if (m_listView.SelectedItem.IsNull())
                {
                    newBrush = Brushes.Red;
                }
                else
                {
                    newBrush = SystemColors.WindowTextBrush;
                }
                if (newBrush != textBox1.Foreground)
                {
                    textBox1.Foreground = newBrush;
                    ThreadInvoker.InvokeEvent(IsValidChanged, this,EventArgs.Empty);
                }
                // Reported only when a change was flagged, the popup is now closed, and the value
                // is not the one last sent. For example, typing text with no match closes the
                // empty filtered popup and reports the free-text value at once.
                if (sendValueChanged && !m_popup.IsOpen
                    && !ReferenceEquals(m_lastSentValue, m_value))
                {
                    OnValueChanged();
                }
            }
            finally
            {
                lock (this)
                {
                    m_processingUpdate = false;
                }
            }
        }
        void textBox1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking in the text box reopens the list in its last mode (filtered or full),
            // without changing the value. The handler also sees clicks that the TextBox has
            // already marked handled.
            ProcessUpdate(FocusChangeActions.OpenCurrentList, ValueDataSource.None);
        }
    }
    /// <summary>
    /// The value created for typed text that matches no choice. It is never in the list, so it
    /// always leaves the box marked invalid.
    /// </summary>
    public class UserTypedChoiceValue : IChoiceValue
    {
        public string TextEditDisplay { get; set; }
        public string FullText { get; set; }
    }
}
