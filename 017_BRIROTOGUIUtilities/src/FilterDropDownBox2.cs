/*
 * Implements a WPF drop-down control that pairs a text box with a popup list and lets typing
 * filter that list. It keeps two string lists, one per display path, in the same order as Items,
 * so index i in either list refers to Items[i]. Template events, keys, clicks, property changes
 * and a global mouse hook all route into ProcessUpdate, which opens or closes the popup, fills the
 * list, and syncs the list selection, text box text, Value and SelectedIndex. The shared
 * m_processingUpdate flag makes nested calls that those writes trigger return at once. Most
 * handlers need OnApplyTemplate to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ElnoVan;

namespace BRIROTO.GUI.Utilities
{

    /// <summary>
    /// The template must supply all five parts, because OnApplyTemplate casts each one and attaches
    /// handlers to it without a check. Value holds either an item from Items or, for typed text
    /// that matches no item, the typed string itself.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(DropDownButton))]
    [TemplatePart(Name = "PART_Border", Type = typeof(TextBoxBorder))]
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_ListView", Type = typeof(FilterDropDown_List))]
    public class FilterDropDownBox2 : Control
    {
        #region Private Members

        /// <summary>
        /// The template part fields stay null until OnApplyTemplate runs, which is why several
        /// change callbacks return early before then.
        /// </summary>
        private TextBox m_textBox = null;
        private DropDownButton m_button = null;
        private Popup m_popup = null;
        private ListView m_listView = null;
        /// <summary>
        /// Display strings built with ListDisplayMemberPath, one per item and in Items order; the
        /// filter and the text search read them by the same index as Items.
        /// </summary>
        private List<string> m_unfilteredStringsList = new List<string>();
        /// <summary>
        /// Display strings built with TextBoxDisplayMemberPath, also indexed like Items;
        /// OnTextBoxDisplayMemberPathChanged copies one into the text box by SelectedIndex.
        /// </summary>
        private List<string> m_unfilteredStringTextBox = new List<string>();
        /// <summary>
        /// Holds 1 while ProcessUpdate or a text box path refresh runs, and 0 otherwise. Property
        /// and event callbacks triggered by those writes check it, so they neither recurse nor
        /// overwrite Value.
        /// </summary>
        private int m_processingUpdate = 0;
        /// <summary>
        /// A ListView that is never shown; it only serves to enumerate Items when the display
        /// string lists are rebuilt.
        /// </summary>
        private ListView m_helperListView = new ListView();
        /// <summary>
        /// Height of one list row, measured once from the first selected row's container; while it
        /// is 0, PageUp and PageDown do nothing.
        /// </summary>
        private double m_itemHeight = 0.0;
        /// <summary>
        /// True while the list view shows the subset that matches the text box rather than the
        /// whole of Items; it decides how OpenCurrentList and OpenOtherList are resolved.
        /// </summary>
        private bool m_listIsFiltered = false;
        /// <summary>
        /// 1 while GlobalMouseDown is attached to SystemHooks.MouseDown; every change goes through
        /// Interlocked.Exchange so the handler is attached or detached only once.
        /// </summary>
        private int m_hookedForMouse = 0;

        #endregion

        #region Private Enums

        /// <summary>
        /// OpenCurrentList and OpenOtherList are requests that ProcessUpdate turns into
        /// OpenFullList or OpenFilteredList before acting on them.
        /// </summary>
        private enum FocusChangeActions : uint
        {
            None = 0,
            OpenFullList = 1,
            OpenFilteredList = 2,
            OpenCurrentList = 3,
            OpenOtherList = 4,
            FocusOnTextBox = 5,
            CloseAll = 6
        }

        /// <summary>
        /// Tells ProcessUpdate which input is authoritative for the new Value: the Value property
        /// itself, the typed text, the list selection, or none.
        /// </summary>
        private enum ValueDataSource : uint
        {
            None,
            Value,
            TextBox,
            List
        }

        #endregion

        #region Items DependencyProperties

        public static readonly DependencyProperty ItemsProperty;

        [Bindable(true)]
        public IList Items
        {
            get => (IList)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var analyzer = (FilterDropDownBox2)d;
            analyzer.OnItemsChanged((IList)e.OldValue, (IList)e.NewValue);
        }

        /// <summary>
        /// Both string lists are rebuilt so their indices line up with the new Items. CloseAll then
        /// points the list view back at the full new Items and closes the popup. If the new Items
        /// is null, ProcessUpdate returns without touching the list.
        /// </summary>
        protected virtual void OnItemsChanged(IList oldValue, IList newValue)
        {
            this.UpdateUnfilteredLists(true, true);
            this.m_listIsFiltered = true;
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.None);
        }

        #endregion

        #region IsKeyboardFocusWithinAnyPart Dependency Properties

        private static readonly DependencyPropertyKey IsKeyboardFocusWithinAnyPartPropertyKey;
        public static readonly DependencyProperty IsKeyboardFocusWithinAnyPartProperty;

        [Bindable(true)]
        public bool IsKeyboardFocusWithinAnyPart => (bool)GetValue(IsKeyboardFocusWithinAnyPartProperty);

        public event EventHandler<EventArgs> IsKeyboardFocusWithinAnyPartChanged;

        private static void OnIsKeyboardFocusWithinAnyPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var analyzer = (FilterDropDownBox2)d;
            analyzer.OnIsKeyboardFocusWithinAnyPartChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Empty hook for subclasses; the public IsKeyboardFocusWithinAnyPartChanged event is
        /// raised separately by the focus handlers.
        /// </summary>
        protected virtual void OnIsKeyboardFocusWithinAnyPartChanged(bool oldValue, bool newValue)
        {
        }

        #endregion

        #region IsReadOnly Dependency Properties

        public static readonly DependencyProperty IsReadOnlyProperty;

        [Bindable(true)]
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var analyzer = (FilterDropDownBox2)d;
            analyzer.OnIsReadOnlyChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsReadOnlyChanged(bool oldValue, bool newValue)
        {
            // m_textBox and m_listView exist only after the template is applied; an earlier
            // change is applied from OnApplyTemplate.
            if (this.m_textBox == null || this.m_listView == null)
            {
                return;
            }
            // OnApplyTemplate calls this directly with false and true, so the comparison also
            // guards that path.
            if (oldValue != newValue)
            {
                this.m_textBox.IsReadOnly = newValue;
                if (newValue)
                {
                    // Read-only mode greys the control, the list and the text box together;
                    // ProcessUpdate also forces every update to resync from Value, so user input
                    // never reaches Value.
                    this.Background = SystemColors.ControlBrush;
                    this.m_listView.Background = SystemColors.ControlBrush;
                    this.m_textBox.Background = SystemColors.ControlBrush;
                }
                else
                {
                    this.Background = SystemColors.WindowBrush;
                    this.m_listView.Background = SystemColors.WindowBrush;
                    this.m_textBox.Background = SystemColors.WindowBrush;
                }
            }
        }

        #endregion

        #region SelectedIndex Dependency Properties

        public static readonly DependencyProperty SelectedIndexPropery;

        [Bindable(true)]
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexPropery);
            set => SetValue(SelectedIndexPropery, value);
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var analyzer = (FilterDropDownBox2)d;
            analyzer.OnSelectedIndexChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Accepts any int of -1 or more; anything else makes WPF reject the assignment with an
        /// exception instead of coercing it.
        /// </summary>
        private static bool IsSelectedIndexValid(object value)
        {
            if (!(value is int item))
            {
                return false;
            }
            if (item == -1)
            {
                return true;
            }
            if (item < -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clamps the upper end to the last index of Items. For example, with 3 items a request for
        /// 7 becomes 2. With null or empty Items the result is -1, because Count - 1 is then -1.
        /// </summary>
        private static object CoerceSelectedIndex(DependencyObject d, object value)
        {
            if (!(value is int coerced))
            {
                return -1;
            }
            if (coerced < -1)
            {
                return -1;
            }
            var box = (FilterDropDownBox2)d;
            if (box.Items == null)
            {
                return -1;
            }
            return Math.Min(coerced, box.Items.Count - 1);
        }

        /// <summary>
        /// An outside change to SelectedIndex sets Value to that item, and Value's own callback
        /// then resyncs everything. When ProcessUpdate itself writes SelectedIndex, the flag is 1,
        /// so Value is left alone and the ProcessUpdate call below returns at once.
        /// </summary>
        protected virtual void OnSelectedIndexChanged(int oldValue, int newValue)
        {
            if (this.m_processingUpdate == 0 && this.Items.IsNotNull())
            {
                this.Value = (newValue >= 0 && newValue < this.Items.Count) ? this.Items[newValue] : null;
            }
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
        }

        #endregion

        #region Value Dependency Properties

        public static readonly DependencyProperty ValuePropery;

        [Bindable(true)]
        public object Value
        {
            get => GetValue(ValuePropery);
            set => SetValue(ValuePropery, value);
        }

        public static readonly RoutedEvent ValueChangedEvent;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => this.AddHandler(ValueChangedEvent, value);
            remove => this.RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>
        /// The virtual handler runs before the routed event is raised. When Value is set from
        /// inside ProcessUpdate, though, the nested call returns at once and SelectedIndex is only
        /// updated after this event has fired.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var analyzer = (FilterDropDownBox2)d;
            analyzer.OnValueChanged(e.OldValue, e.NewValue);
            var args = new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, FilterDropDownBox2.ValueChangedEvent);
            analyzer.RaiseEvent(args);
        }

        /// <summary>
        /// An outside Value change closes the popup and resyncs the list selection and text box
        /// text from Value.
        /// </summary>
        protected virtual void OnValueChanged(object oldValue, object newValue)
        {
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
        }

        #endregion

        #region ListDisplayMemberPath Dependency Properties

        public static readonly DependencyProperty ListDisplayMemberPathPropery;

        [Bindable(true)]
        public string ListDisplayMemberPath
        {
            get => (string)GetValue(ListDisplayMemberPathPropery);
            set => SetValue(ListDisplayMemberPathPropery, value);
        }

        private static void OnListDisplayMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var analyzer = (FilterDropDownBox2)d;
            analyzer.OnListDisplayMemberPathChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Before the template is applied there is no list view to update. Otherwise the list
        /// strings are rebuilt and the list width is reset so the next open remeasures it, and the
        /// list is reset to the full Items.
        /// </summary>
        protected virtual void OnListDisplayMemberPathChanged(string oldValue, string newValue)
        {
            if (this.m_listView == null)
            {
                return;
            }
            this.m_listView.DisplayMemberPath = newValue;
            this.UpdateUnfilteredLists(true, false);
            this.m_listIsFiltered = true;
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.None);
        }

        #endregion

        #region TextBoxDisplayMemberPath Dependency Properties

        public static readonly DependencyProperty TextBoxDisplayMemberPathPropery;

        [Bindable(true)]
        public string TextBoxDisplayMemberPath
        {
            get => (string)GetValue(TextBoxDisplayMemberPathPropery);
            set => SetValue(TextBoxDisplayMemberPathPropery, value);
        }

        private static void OnTextBoxDisplayMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var analyzer = (FilterDropDownBox2)d;
            analyzer.OnTextBoxDisplayMemberPathChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Only the text box strings are rebuilt. The text box is then rewritten for the current
        /// SelectedIndex with the flag set, so the resulting TextChanged is not treated as typing
        /// and any nested ProcessUpdate returns at once.
        /// </summary>
        protected virtual void OnTextBoxDisplayMemberPathChanged(string oldValue, string newValue)
        {
            if (this.m_textBox == null)
            {
                return;
            }
            this.UpdateUnfilteredLists(false, true);
            int index = this.SelectedIndex;
            if (index >= 0 && index < this.m_unfilteredStringTextBox.Count)
            {
                this.m_processingUpdate = 1;
                try
                {
                    this.m_textBox.Text = this.m_unfilteredStringTextBox[index];
                }
                finally
                {
                    this.m_processingUpdate = 0;
                }
            }
            this.m_listIsFiltered = true;
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.None);
        }

        #endregion

        #region Static Constructor

        /// <summary>
        /// Registers the properties and the bubbling ValueChanged event. SelectedIndex defaults to
        /// -1 and gets both validation and coercion. Overriding the default style key lets the
        /// theme style supply the template with its five parts.
        /// </summary>
        static FilterDropDownBox2()
        {
            FilterDropDownBox2.ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(IList), typeof(FilterDropDownBox2), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsChanged)));

            // The key stays private, so only this class can write IsKeyboardFocusWithinAnyPart,
            // which it does at each focus change on the control or the popup.
            FilterDropDownBox2.IsKeyboardFocusWithinAnyPartPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsKeyboardFocusWithinAnyPart), typeof(bool), typeof(FilterDropDownBox2), new UIPropertyMetadata(false, OnIsKeyboardFocusWithinAnyPartChanged));
            FilterDropDownBox2.IsKeyboardFocusWithinAnyPartProperty = FilterDropDownBox2.IsKeyboardFocusWithinAnyPartPropertyKey.DependencyProperty;

            FilterDropDownBox2.IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(FilterDropDownBox2), new FrameworkPropertyMetadata(false, OnIsReadOnlyChanged));

            FilterDropDownBox2.SelectedIndexPropery = DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(FilterDropDownBox2), new FrameworkPropertyMetadata(-1, new PropertyChangedCallback(OnSelectedIndexChanged), new CoerceValueCallback(CoerceSelectedIndex)), new ValidateValueCallback(IsSelectedIndexValid));

            FilterDropDownBox2.ValuePropery = DependencyProperty.Register(nameof(Value), typeof(object), typeof(FilterDropDownBox2), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnValueChanged)));
            FilterDropDownBox2.ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(FilterDropDownBox2));

            FilterDropDownBox2.ListDisplayMemberPathPropery = DependencyProperty.Register(nameof(ListDisplayMemberPath), typeof(string), typeof(FilterDropDownBox2), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnListDisplayMemberPathChanged)));

            FilterDropDownBox2.TextBoxDisplayMemberPathPropery = DependencyProperty.Register(nameof(TextBoxDisplayMemberPath), typeof(string), typeof(FilterDropDownBox2), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTextBoxDisplayMemberPathChanged)));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterDropDownBox2), new FrameworkPropertyMetadata(typeof(FilterDropDownBox2)));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The KeyDown handler catches Alt with Up or Down. The visibility handler closes the popup
        /// when the control is hidden.
        /// </summary>
        public FilterDropDownBox2()
        {
            //kill up and down arrows
            this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(this.KeyboardKeyDownEvent));
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.FilterDropDownBox2_IsVisibleChanged);
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// The order matters: the parts are found and wired first, then the string lists are built
        /// (this needs m_listView to reset its width), then read-only styling is applied, and
        /// finally one ProcessUpdate shows any Value that was set before the template existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.m_textBox = (TextBox)this.Template.FindName("PART_TextBox", this);
            this.m_button = (DropDownButton)this.Template.FindName("PART_Button", this);
            this.m_popup = (Popup)this.Template.FindName("PART_Popup", this);
            // The list part is a wrapper; its inner List is the ListView that every other method
            // works with.
            FilterDropDown_List list = (FilterDropDown_List)this.Template.FindName("PART_ListView", this);
            this.m_listView = list.List;

            list.ListView_Content_MouseLeftButtonUp += new EventHandler<EventArgs>(this.ListView_Content_MouseLeftButtonUpEvent);

            this.m_textBox.TextChanged += new TextChangedEventHandler(this.TextBox_TextChanged);
            this.m_textBox.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(this.textBox1_GotKeyboardFocus);
            this.m_textBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(this.TextBox_LostKeyboardFocus);
            // Passing true also delivers mouse-down events that the TextBox has already marked
            // handled, so a click inside it still reaches TextBox_MouseDown.
            this.m_textBox.AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(this.TextBox_MouseDown), true);

            this.m_button.Pressed += new EventHandler<EventArgs>(this.Button_Pressed);

            this.m_popup.Closed += new EventHandler(this.Popup_Closed);
            this.m_popup.Opened += new EventHandler(this.Popup_Opened);
            this.m_popup.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(this.Popup_IsKeyboardFocusWithinChanged);
            // Also receives handled mouse-up events, so a click on a list row can still hand focus
            // back to the text box.
            this.m_popup.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(this.Popup_MouseUp), true);

            this.m_listView.PreviewKeyDown += new KeyEventHandler(this.ListView_PreviewKeyDown);
            this.m_listView.SelectionChanged += new SelectionChangedEventHandler(this.ListView_SelectionChanged);
            this.m_listView.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.ListView_IsVisibleChanged);
            this.m_listView.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(this.ListView_MouseDown), true);

            this.UpdateUnfilteredLists(true, true);

            // The change callback returned early when IsReadOnly was set before the template, so
            // the read-only state is applied here by replaying a false-to-true change.
            if (this.IsReadOnly)
            {
                this.OnIsReadOnlyChanged(false, true);
            }

            ValueDataSource source = ValueDataSource.None;
            if (this.Value.IsNotNull())
            {
                source = ValueDataSource.Value;
            }
            this.ProcessUpdate(FocusChangeActions.CloseAll, source);
        }

        ~FilterDropDownBox2()
        {
            SystemHooks.MouseDown -= this.GlobalMouseDown;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Besides closing the popup, this points the list back at the full Items.
        /// </summary>
        public void ClosePopup()
        {
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.None);
        }

        /// <summary>
        /// m_textBox exists only after OnApplyTemplate, so calling this earlier throws.
        /// </summary>
        public void FocusOnTextBox()
        {
            this.m_textBox.Focus();
        }

        /// <summary>
        /// Focus is set first so the text box is focused when Text changes. TextChanged then runs a
        /// filtered open and picks the first match as Value. The caret then goes to the end.
        /// newText must not be null, because its Length is read.
        /// </summary>
        public void FocusOnTextBox(string newText)
        {
            this.m_textBox.Focus();
            this.m_textBox.Text = newText;
            this.m_textBox.SelectionStart = newText.Length;
        }

        #endregion

        #region Private Event Handlers

        private void FilterDropDownBox2_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!this.IsVisible)
            {
                this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.None);
            }
        }

        private void KeyboardKeyDownEvent(object sender, KeyEventArgs e)
        {
            this.KeyboardDown_Self(e);
        }

        /// <summary>
        /// BeginInvoke queues the check on this control's dispatcher. There, a hidden control
        /// detaches its hook and returns. Otherwise, a click that lands neither on the control nor
        /// on the list view in the popup closes the popup and rewrites the text box from Value.
        /// </summary>
        private void GlobalMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Close popup if user has clicked outside this control
            this.Dispatcher.BeginInvoke(
                new Action<MouseButtonEventArgs>((args) =>
            {
                if (!this.IsVisible && System.Threading.Interlocked.Exchange(ref this.m_hookedForMouse, 0) != 0)
                {
                    SystemHooks.MouseDown -= this.GlobalMouseDown;
                    return;
                }
                // The popup list is hit-tested separately, because a click on it is not inside
                // this control's own bounds.
                if (this.InputHitTest(e.GetPosition(this)) == null && this.m_listView.InputHitTest(e.GetPosition(this.m_listView)) == null)
                {
                    this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
                }
            }), e);
        }

        /// <summary>
        /// A left click on list content commits the selected row, since the List source makes
        /// ProcessUpdate take Value from the list's SelectedItem.
        /// </summary>
        private void ListView_Content_MouseLeftButtonUpEvent(object sender, EventArgs e)
        {
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.List);
        }

        private void ListView_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ListView_MouseLeftButtonUpEvent(object sender, MouseButtonEventArgs e)
        {
            this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.List);
        }

        /// <summary>
        /// Scrolling waits until the list becomes visible.
        /// </summary>
        private void ListView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
        }

        /// <summary>
        /// The row container can be null when it has not been generated yet, so the row height may
        /// stay 0 until a later selection. While focus is inside the control or popup, the popup
        /// stays open on its current list. The new selection becomes Value, so arrow-key moves
        /// update Value as they happen.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.m_itemHeight == 0.0 && this.m_listView.SelectedIndex >= 0)
            {
                var container = (ListViewItem)m_listView.ItemContainerGenerator.ContainerFromIndex(this.m_listView.SelectedIndex);
                if (container.IsNotNull())
                {
                    this.m_itemHeight = container.ActualHeight;
                }
            }
            FocusChangeActions action = FocusChangeActions.None;
            if (this.IsKeyboardFocusWithinAnyPart)
            {
                action = FocusChangeActions.OpenCurrentList;
            }
            this.ProcessUpdate(action, ValueDataSource.List);
        }

        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.HandlePreviewKeyDown(e);
        }

        /// <summary>
        /// If the click moved keyboard focus into the popup, focus goes back to the text box, so
        /// further typing keeps filtering.
        /// </summary>
        private void Popup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_popup.IsKeyboardFocusWithin)
            {
                m_textBox.Focus();
            }
        }

        /// <summary>
        /// The popup's content is in a separate visual tree, so the control's own
        /// IsKeyboardFocusWithin does not cover it; the two are combined here. The change event is
        /// raised even when the combined value is unchanged.
        /// </summary>
        private void Popup_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.SetValue(FilterDropDownBox2.IsKeyboardFocusWithinAnyPartPropertyKey, this.IsKeyboardFocusWithin | this.m_popup.IsKeyboardFocusWithin);
            ThreadInvoker.InvokeEvent(this.IsKeyboardFocusWithinAnyPartChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Interlocked.Exchange returns the previous value, so the hook is attached only when it
        /// was not already attached. Popup_Closed detaches it only when it was attached.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            if (System.Threading.Interlocked.Exchange(ref this.m_hookedForMouse, 1) != 1)
            {
                SystemHooks.MouseDown += this.GlobalMouseDown;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (System.Threading.Interlocked.Exchange(ref this.m_hookedForMouse, 0) != 0)
            {
                SystemHooks.MouseDown -= this.GlobalMouseDown;
            }
        }

        /// <summary>
        /// The button uses the OpenOtherList rule: a filtered or hidden list opens in full, and a
        /// full, visible list switches to the filtered one.
        /// </summary>
        private void Button_Pressed(object sender, EventArgs e)
        {
            this.ProcessUpdate(FocusChangeActions.OpenOtherList, ValueDataSource.None);
        }

        /// <summary>
        /// Passing false skips SelectAll, so a click keeps the caret where the user put it instead
        /// of selecting all the text.
        /// </summary>
        private void TextBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.ProcessUpdate(FocusChangeActions.OpenCurrentList, ValueDataSource.None, false);
        }

        private void textBox1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.ProcessUpdate(FocusChangeActions.OpenCurrentList, ValueDataSource.None);
        }

        /// <summary>
        /// When focus moves into the list, the popup stays open; any other focus loss closes it and
        /// rewrites the text from Value.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!this.m_listView.IsKeyboardFocusWithin)
            {
                this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
            }
        }

        /// <summary>
        /// Only text typed while the text box has focus filters the list; text set by code while
        /// the text box lacks focus is ignored.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.m_textBox.IsFocused)
            {
                this.ProcessUpdate(FocusChangeActions.OpenFilteredList, ValueDataSource.TextBox);
            }
        }

        #endregion

        #region Base Class Event Overrides

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            this.SetValue(FilterDropDownBox2.IsKeyboardFocusWithinAnyPartPropertyKey, this.IsKeyboardFocusWithin | this.m_popup.IsKeyboardFocusWithin);
            ThreadInvoker.InvokeEvent(this.IsKeyboardFocusWithinAnyPartChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// The key is handled before the text box sees it, so Up, Down, PageUp, PageDown, Home and
        /// End move the list selection rather than the caret. The list view's own PreviewKeyDown
        /// also calls the same method.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            this.HandlePreviewKeyDown(e);
            base.OnPreviewKeyDown(e);
        }

        #endregion

        #region Private Key/Mouse Handling

        /// <summary>
        /// With Alt held, WPF reports Key.System and puts the real key in SystemKey, so the key is
        /// read from there before testing for Up or Down.
        /// </summary>
        private void KeyboardDown_Self(KeyEventArgs e)
        {
            Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;
            if (key == Key.Up || key == Key.Down)
            {
                if (Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e.Handled = true;
                    this.ProcessUpdate(FocusChangeActions.OpenOtherList, ValueDataSource.None);
                }
            }
        }

        private void HandlePreviewKeyDown(KeyEventArgs e)
        {
            // F4 on its own, or Alt with Up or Down, toggles between the full and the filtered
            // list.
            if ((e.Key == Key.F4 && Keyboard.Modifiers == ModifierKeys.None) || (e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt) || (e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt))
            {
                e.Handled = true;
                this.ProcessUpdate(FocusChangeActions.OpenOtherList, ValueDataSource.None);
            }
            else if (e.Key == Key.Escape)
            {
                // Escape and Return are consumed only while the popup is open. Both close it and
                // rewrite the text from Value, which arrow keys and typing have already updated.
                if (this.m_popup.IsOpen)
                {
                    e.Handled = true;
                    this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
                }
            }
            else if (e.Key == Key.Return)
            {
                if (this.m_popup.IsOpen)
                {
                    e.Handled = true;
                    this.ProcessUpdate(FocusChangeActions.CloseAll, ValueDataSource.Value);
                }
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
                // From index -1 this selects row 0; on the last row nothing moves. For example,
                // with 5 rows index 4 stays at 4.
                if (this.m_listView.SelectedIndex < this.m_listView.Items.Count - 1 && this.m_listView.Items.Count > 0)
                {
                    this.m_listView.SelectedIndex += 1;
                    this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Up)
            {
                e.Handled = true;
                if (this.m_listView.SelectedIndex > 0)
                {
                    this.m_listView.SelectedIndex -= 1;
                    this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Next)
            {
                e.Handled = true;
                if (this.m_listView.Items.Count > 0 && this.m_itemHeight > 0.0)
                {
                    // One page is the number of visible rows minus one. For example, a height of
                    // 200 with rows of 20 gives 9, so index 3 moves to 12, limited to the last
                    // row.
                    double itemsPerHeight = (this.m_listView.ActualHeight / this.m_itemHeight) - 1;
                    this.m_listView.SelectedIndex = Math.Min(this.m_listView.SelectedIndex + (int)itemsPerHeight, this.m_listView.Items.Count - 1);
                    this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Prior)
            {
                e.Handled = true;
                if (this.m_listView.Items.Count > 0 && this.m_itemHeight > 0)
                {
                    double itemsPerHeight = (this.m_listView.ActualHeight / this.m_itemHeight) - 1;
                    // With the same 9-row page, index 3 moves to max(-6, 0), which is 0.
                    this.m_listView.SelectedIndex = Math.Max(this.m_listView.SelectedIndex - (int)itemsPerHeight, 0);
                    this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.Home)
            {
                e.Handled = true;
                if (this.m_listView.Items.Count > 0)
                {
                    this.m_listView.SelectedIndex = 0;
                    this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
                }
            }
            else if (e.Key == Key.End)
            {
                e.Handled = true;
                if (this.m_listView.Items.Count > 0)
                {
                    this.m_listView.SelectedIndex = this.m_listView.Items.Count - 1;
                    this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
                }
            }
        }

        #endregion

        #region Private Methods

        private void ProcessUpdate(FocusChangeActions focusAction, ValueDataSource dataSource)
        {
            this.ProcessUpdate(focusAction, dataSource, true);
        }

        /// <summary>
        /// Work runs in a fixed order: resolve the focus action, find the candidate value, update
        /// the popup and list contents, sync the list selection and text box, select the text, then
        /// write Value and SelectedIndex. Nothing happens while Globals.IsDesignMode is set or
        /// before Items and m_listView are both available.
        /// </summary>
        private void ProcessUpdate(FocusChangeActions focusAction, ValueDataSource dataSource, bool allowHighlightTextbox)
        {
            if (Globals.IsDesignMode || this.Items.IsNull() || this.m_listView.IsNull())
            {
                return;
            }
            // Exchange returns the previous flag. Writes made below, such as ItemsSource,
            // SelectedIndex, Text and Value, fire handlers that call back in, and those nested
            // calls stop here.
            if (System.Threading.Interlocked.Exchange(ref this.m_processingUpdate, 1) == 1)
            {
                return;
            }
            try
            {
                // In read-only mode every update resyncs from Value, so neither typed text nor a
                // list click can change it.
                if (this.IsReadOnly)
                {
                    dataSource = ValueDataSource.Value;
                }

                //figure out what user means by focusAction
                if (focusAction == FocusChangeActions.OpenCurrentList)
                {
                    // OpenCurrentList keeps whichever state the list is already in, filtered or
                    // full.
                    if (this.m_listIsFiltered)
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
                    // OpenOtherList toggles: a filtered or hidden list opens in full, and a full
                    // visible list becomes filtered.
                    if (this.m_listIsFiltered || !this.m_listView.IsVisible)
                    {
                        focusAction = FocusChangeActions.OpenFullList;
                    }
                    else
                    {
                        focusAction = FocusChangeActions.OpenFilteredList;
                    }
                }

                //figure out what user means by dataSource
                //updates Value with whatever value they selected via the method indicated by dataSource
                object value = null;
                bool dataSourceHasChanged = false;
                switch (dataSource)
                {
                    case ValueDataSource.TextBox:
                        {
                            string str = this.m_textBox.Text;
                            // Text box strings are searched before list strings, so the first item
                            // whose text box form contains the typed text wins. Example: typing
                            // "an" against text box strings "Bob", "Anna" picks item 1.
                            // Empty text picks no item; like unmatched text, it becomes the Value as
                            // typed.
                            if (string.IsNullOrEmpty(str))
                            {
                                dataSourceHasChanged = true;
                                value = str;
                                break;
                            }
                            for (int i = 0; i < this.m_unfilteredStringTextBox.Count; i++)
                            {
                                if (this.m_unfilteredStringTextBox[i].IndexOf(str, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                {
                                    value = this.Items[i];
                                    break;
                                }
                            }
                            if (value.IsNull())
                            {
                                // Used only when no text box string matches. For example, with a
                                // list path that shows codes, typing a code still finds the item.
                                for (int i = 0; i < this.m_unfilteredStringsList.Count; i++)
                                {
                                    if (this.m_unfilteredStringsList[i].IndexOf(str, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                    {
                                        value = this.Items[i];
                                        break;
                                    }
                                }
                            }
                            // Typed text that matches no item becomes Value as a plain string, so
                            // Value is then not an element of Items and SelectedIndex ends up -1.
                            if (value.IsNull())
                            {
                                dataSourceHasChanged = true;
                                value = str;
                            }
                            else if (value != this.Value)
                            {
                                // Both values are typed object, so the comparison is by reference.
                                dataSourceHasChanged = true;
                            }
                        }
                        break;

                    case ValueDataSource.List:
                        value = this.m_listView.SelectedItem;
                        if (value != this.Value)
                        {
                            dataSourceHasChanged = true;
                        }
                        break;

                    case ValueDataSource.Value:
                    default:
                        // The Value source never marks a change by itself; only CloseAll can set
                        // the flag on this path.
                        value = this.Value;
                        break;
                }

                //process list view and popup display
                //note: it is absolutely critical that this is done BEFORE setting the m_textBox.Text and SelectedIndex
                bool selectedItemChanged = false;
                switch (focusAction)
                {
                    case FocusChangeActions.OpenFullList:
                        // ItemsSource is reassigned only when the list is filtered or hidden.
                        // Reassigning drops the selection, so the selection is resynced and
                        // scrolled into view below.
                        if (this.m_listIsFiltered || !this.m_listView.IsVisible)
                        {
                            selectedItemChanged = true;
                            this.m_listView.ItemsSource = this.Items;
                        }
                        this.m_listIsFiltered = false;
                        this.SetPopupOpen(true);

                        if (!this.m_textBox.IsKeyboardFocusWithin)
                        {
                            this.m_textBox.Focus();
                        }
                        break;

                    case FocusChangeActions.OpenFilteredList:
                        {
                            // An item is kept when either of its display strings contains the
                            // text, ignoring case. For example, "an" against list strings "Bob",
                            // "Anna" and "Dan" keeps Anna and Dan. Empty text keeps every item,
                            // since IndexOf of an empty string returns 0.
                            var list = new List<object>();
                            string str = this.m_textBox.Text;
                            for (int i = 0; i < this.m_unfilteredStringsList.Count; i++)
                            {
                                if (this.m_unfilteredStringsList[i].IndexOf(str, StringComparison.CurrentCultureIgnoreCase) >= 0 || this.m_unfilteredStringTextBox[i].IndexOf(str, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                {
                                    list.Add(this.Items[i]);
                                }
                            }
                            selectedItemChanged = true;
                            this.m_listView.ItemsSource = list;
                            this.m_listIsFiltered = true;
                            this.SetPopupOpen(true);
                        }

                        if (!this.m_textBox.IsKeyboardFocusWithin)
                        {
                            this.m_textBox.Focus();
                        }
                        break;

                    case FocusChangeActions.FocusOnTextBox:
                        if (!this.m_textBox.IsKeyboardFocusWithin)
                        {
                            this.m_textBox.Focus();
                        }
                        break;

                    case FocusChangeActions.CloseAll:
                        // CloseAll always restores the full Items, so a later open starts from the
                        // whole list.
                        if (this.m_listView.IsNotNull())
                        {
                            this.m_listView.ItemsSource = this.Items;
                        }
                        this.m_listIsFiltered = false;

                        // This replaces the flag from the source step: with CloseAll, Value is
                        // written only if the popup was open when the call began.
                        dataSourceHasChanged = this.m_popup.IsNotNull() && this.m_popup.IsOpen;
                        this.SetPopupOpen(false);
                        break;

                    case FocusChangeActions.None:
                    default:
                        break;
                }

                //sync the listView's SelectedItem with our data source
                switch (dataSource)
                {
                    case ValueDataSource.None:
                    case ValueDataSource.List:
                        break;

                    default:
                        // value is looked up in the list view's current, possibly filtered, items;
                        // a value that is absent, such as unmatched typed text, clears the
                        // selection.
                        if (value.IsNull())
                        {
                            this.m_listView.SelectedItem = null;
                        }
                        else
                        {
                            int newIndex = this.m_listView.Items.IndexOf(value);
                            if (newIndex < 0)
                            {
                                this.m_listView.SelectedItem = null;
                            }
                            else
                            {
                                this.m_listView.SelectedIndex = newIndex;
                            }
                        }
                        selectedItemChanged = true;
                        break;
                }

                //Sync the textBox with our data source
                if (dataSource != ValueDataSource.TextBox && dataSource != ValueDataSource.None)
                {
                    // While a filtered popup is open, the text box is not rewritten, so the filter
                    // text the user is typing stays as it is.
                    if (!this.m_listIsFiltered || !this.m_popup.IsOpen)
                    {
                        object item = value;
                        if (item.IsNull())
                        {
                            this.m_textBox.Text = string.Empty;
                        }
                        else
                        {
                            // The same single-property lookup as GetDisplayString, with the same
                            // fallback to ToString when no property applies.
                            PropertyInfo property = string.IsNullOrEmpty(this.TextBoxDisplayMemberPath) ? null : item.GetType().GetProperty(this.TextBoxDisplayMemberPath, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
                            if (property.IsNull())
                            {
                                this.m_textBox.Text = item.ToString();
                            }
                            else
                            {
                                object value2 = property.GetValue(item, null);
                                if (value2.IsNull())
                                {
                                    this.m_textBox.Text = string.Empty;
                                }
                                else
                                {
                                    this.m_textBox.Text = value2.ToString();
                                }
                            }
                        }
                    }
                }

                //Sync scroll bar with listView's SelectedItem
                if (selectedItemChanged && this.m_listView.SelectedItem.IsNotNull())
                {
                    this.m_listView.ScrollIntoView(this.m_listView.SelectedItem);
                }

                // Text is selected only outside a filtered open popup, when the caller allows it,
                // and when focus is inside the control or popup, so the next keystroke replaces
                // the text.
                if (dataSource != ValueDataSource.TextBox)
                {
                    if (!this.m_listIsFiltered || !this.m_popup.IsOpen)
                    {
                        if (allowHighlightTextbox && this.IsKeyboardFocusWithinAnyPart)
                        {
                            this.m_textBox.SelectAll();
                        }
                    }
                }

                if (dataSourceHasChanged)
                {
                    this.Value = value;
                }
                // SelectedIndex is always recomputed from Value against the full Items, giving -1
                // for typed text. SetCurrentValue keeps any binding on the property, and the flag
                // stops OnSelectedIndexChanged from writing Value back.
                this.SetCurrentValue(SelectedIndexPropery, this.Items.IndexOf(this.Value));

            }
            finally
            {
                // The flag is cleared in finally, so an exception thrown by a handler cannot leave
                // the control ignoring later updates.
                System.Threading.Interlocked.Exchange(ref this.m_processingUpdate, 0);
            }
        }

        /// <summary>
        /// Builds the display strings by reading each item's display member path property, or
        /// ToString when no path applies. Each flag rebuilds only its own list.
        /// </summary>
        private void UpdateUnfilteredLists(bool updateList, bool updateTextBox)
        {
            // ItemsSource is cleared first so the reassignment below makes the helper re-read
            // Items even when Items is the same list instance.
            this.m_helperListView.ItemsSource = null;
            if (updateList)
            {
                this.m_helperListView.DisplayMemberPath = this.ListDisplayMemberPath;
                this.m_helperListView.ItemsSource = this.Items;
                this.m_unfilteredStringsList.Clear();
                string s;
                // The strings come from GetDisplayString with the path passed in, in the helper's
                // item order, which follows Items.
                foreach (object item in this.m_helperListView.Items)
                {
                    s = GetDisplayString(item, this.ListDisplayMemberPath);
                    this.m_unfilteredStringsList.Add(s);
                }

                if (this.m_listView.IsNotNull())
                {
                    // A width of 0 tells SetPopupOpen to measure the list width again on the next
                    // open.
                    this.m_listView.Width = 0.0;
                }
            }
            if (updateTextBox)
            {
                this.m_helperListView.DisplayMemberPath = this.TextBoxDisplayMemberPath;
                this.m_helperListView.ItemsSource = this.Items;
                this.m_unfilteredStringTextBox.Clear();
                foreach (object item in this.m_helperListView.Items)
                {
                    this.m_unfilteredStringTextBox.Add(GetDisplayString(item, this.TextBoxDisplayMemberPath));
                }
            }
        }

        /// <summary>
        /// The path names one property on the item's own type, public or not; dotted paths find no
        /// property and fall back to ToString. A null item or a null property value gives an empty
        /// string.
        /// </summary>
        private static string GetDisplayString(object item, string path)
        {
            if (item.IsNull())
            {
                return string.Empty;
            }
            PropertyInfo property = string.IsNullOrEmpty(path) ? null : item.GetType().GetProperty(path, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            if (property.IsNull())
            {
                return item.ToString();
            }
            object value = property.GetValue(item, null);
            return value.IsNull() ? string.Empty : value.ToString();
        }

        private void SetPopupOpen(bool open)
        {
            if (this.m_popup.IsNull())
            {
                return;
            }
            // The list width is measured once after each reset rather than on every open. It is
            // the widest list string in the control's font plus borders, padding, the system
            // scroll bar width and 8. For example, 120 + 1 + 1 + 2 + 2 + 17 + 8 = 151.
            if (open && this.m_listView.Width == 0.0)
            {
                //Get maximum width of all strings in m_unfilteredStringsList (based on number of pixels required for rendering)
                double width = 0.0;
                var textType = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
                FormattedText text;
                foreach (string str in this.m_unfilteredStringsList)
                {
                    text = new FormattedText(str, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, textType, this.FontSize, SystemColors.ActiveBorderBrush);
                    width = Math.Max(width, text.WidthIncludingTrailingWhitespace);
                }
                this.m_listView.Width = width + this.m_listView.BorderThickness.Left + this.m_listView.BorderThickness.Right + this.m_listView.Padding.Left + this.m_listView.Padding.Right + SystemParameters.VerticalScrollBarWidth + 8.0;
            }
            this.m_popup.IsOpen = open;
        }

        #endregion
    }
}
