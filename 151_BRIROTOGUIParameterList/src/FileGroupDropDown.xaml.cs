/*
 * Implements a combo box whose single item, a MyTreeData object, is shown through a template
 * holding a FileGroupTreeView, so the open drop-down shows a tree while the closed box shows only
 * text. The static constructor installs a selection-box template bound to TreeData.StringToShow.
 * TreeItemsSource feeds MyTreeData.ItemsSource, which picks the first element as CurrentItem.
 * SelectedTreeItem and CurrentItem are kept in step through the shared m_selRecursion flag, and
 * each SelectedTreeItem change raises SelectedTreeItemChanged. The tree view is found lazily in
 * the generated item container, and its Tag records the last selected TreeViewItem for the mouse,
 * focus, keyboard and close handling to read.
 */
using BRIROTO.BasicObjects;
using BRIROTO.GUI.InfoControls.DpiInfoControls;
using ElnoVan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace BRIROTO.GUI.ParameterList
{
    public partial class FileGroupDropDown
    {
        /// <summary>
        /// Cached tree view from the item template; it stays null until the treeView property first
        /// finds the item container and its template.
        /// </summary>
        private FileGroupTreeView m_treeView;
        /// <summary>
        /// Every change is forwarded to MyTreeData.ItemsSource by OnTreeItemsSourceChanged.
        /// </summary>
        public static readonly DependencyProperty TreeItemsSourceProperty = DependencyProperty.Register("TreeItemsSource",
            typeof(IEnumerable), typeof(FileGroupDropDown), new FrameworkPropertyMetadata(null, OnTreeItemsSourceChanged));

        /// <summary>
        /// Changes to this property are written into MyTreeData.CurrentItem and raise
        /// SelectedTreeItemChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedTreeItemProperty = DependencyProperty.Register("SelectedTreeItem",
            typeof(object), typeof(FileGroupDropDown), new FrameworkPropertyMetadata(null, OnSelectedTreeItemChanged));

        /// <summary>
        /// Exposes the MyTreeData item so the selection-box binding path TreeData.StringToShow can
        /// reach it through the FindAncestor lookup.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never),
          Browsable(false)]
        public MyTreeData TreeData
        {
            get
            {
                return m_treeData;
            }
        }

        static FileGroupDropDown()
        {
            // Configure the selection box template
            DependencyProperty prop = DesignerProperties.IsInDesignModeProperty;
            // Reads the default of the design-mode property; in a designer the template and the
            // metadata override below are skipped entirely.
            bool isInDesignMode = (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;
            if (isInDesignMode)
                return;

            // The TextBlock's background follows the enclosing ComboBoxItem and its text follows
            // TreeData.StringToShow on the ancestor FileGroupDropDown, so the closed box shows the
            // current item's label rather than the MyTreeData object itself.
            DataTemplate boxDataTemplate = new DataTemplate();
            FrameworkElementFactory tb = new FrameworkElementFactory(typeof(TextBlock));
            tb.SetBinding(TextBlock.BackgroundProperty, new Binding()
            {
                Path = new PropertyPath("Background"),
                RelativeSource = new RelativeSource() { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(ComboBoxItem) }
            });

            tb.SetBinding(TextBlock.TextProperty, new Binding()
            {
                Path = new PropertyPath("TreeData.StringToShow"),
                RelativeSource = new RelativeSource() { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(FileGroupDropDown) }
            });
                        
            boxDataTemplate.VisualTree = tb;
            m_boxDataTemplate = boxDataTemplate;

            // SelectionBoxItemTemplate is read-only with a non-public key, so the key is fetched
            // by reflection to override its metadata for this type; with CoerceTemplate this
            // replaces whatever template the base class would pick.
            FieldInfo fi = typeof(ComboBox).GetField("SelectionBoxItemTemplatePropertyKey", BindingFlags.Static | BindingFlags.NonPublic);
            DependencyPropertyKey dpk = (DependencyPropertyKey)fi.GetValue(null);
            dpk.OverrideMetadata(typeof(FileGroupDropDown),
                new FrameworkPropertyMetadata(m_boxDataTemplate, TemplateChange, CoerceTemplate));
        }

        private static DataTemplate m_boxDataTemplate;
        private MyTreeData m_treeData = new MyTreeData();

        /// <summary>
        /// Starts with one item, the MyTreeData instance, selected at index 0; the tree inside that
        /// item's template does the actual selecting.
        /// </summary>
        public FileGroupDropDown()
        {
            InitializeComponent();
            Items.Add(m_treeData);
            SelectedIndex = 0;
            m_treeData.PropertyChanged += m_treeData_PropertyChanged;
        }

        private static void TemplateChange(DependencyObject d, DependencyPropertyChangedEventArgs e) { }

        /// <summary>
        /// Returns the static template whatever value the base class computes, so the selection box
        /// keeps showing StringToShow.
        /// </summary>
        private static object CoerceTemplate(DependencyObject d, object baseValue)
        {
            return m_boxDataTemplate;
        }

        private static void OnTreeItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FileGroupDropDown mic = (FileGroupDropDown)d;
            mic.OnTreeItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        /// <summary>
        /// Sets CurrentItem to the first element of the new source, then copies it into
        /// SelectedTreeItem. For example, with [A, B] CurrentItem becomes A and the flag goes to 1.
        /// SelectedTreeItem = A then re-enters OnSelectedTreeItemChanged, which sees the flag, only
        /// raises SelectedTreeItemChanged(A) and returns. The flag is then cleared.
        /// </summary>
        protected virtual void OnTreeItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            m_treeData.ItemsSource = newValue;

            // A flag already at 1 means another sync path is running, so the write-back is
            // skipped; only the code that set the flag clears it.
            if (Interlocked.Exchange(ref m_selRecursion, 1) == 1)
            {
                return;
            }

            try
            {
                SelectedTreeItem = m_treeData.CurrentItem;
            }
            finally
            {
                m_selRecursion = 0;
            }
        }

        [Bindable(true)]
        public IEnumerable TreeItemsSource
        {
            get { return (IEnumerable)GetValue(TreeItemsSourceProperty); }
            set { SetValue(TreeItemsSourceProperty, value); }
        }

        private static void OnSelectedTreeItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FileGroupDropDown mic = (FileGroupDropDown)d;
            mic.OnSelectedTreeItemChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// When the change comes from code that already holds m_selRecursion, CurrentItem is left
        /// alone and only the event is raised. Otherwise newValue is written to CurrentItem under
        /// the flag, and the event is raised afterwards.
        /// </summary>
        protected virtual void OnSelectedTreeItemChanged(object oldValue, object newValue)
        {
            if (Interlocked.Exchange(ref m_selRecursion, 1) == 1)
            {
                ThreadInvoker.InvokeEvent<EventArgs<object>>(SelectedTreeItemChanged, this, new EventArgs<object>(newValue));
                return;
            }

            try
            {
                m_treeData.CurrentItem = newValue;
            }
            finally
            {
                m_selRecursion = 0;
            }

            ThreadInvoker.InvokeEvent<EventArgs<object>>(SelectedTreeItemChanged, this, new EventArgs<object>(newValue));
        }

        [Bindable(true)]
        public object SelectedTreeItem
        {
            get { return GetValue(SelectedTreeItemProperty); }
            set { SetValue(SelectedTreeItemProperty, value); }
        }

        public event EventHandler<EventArgs<object>> SelectedTreeItemChanged;

        private void m_treeData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Looks for the FileGroupTreeView named treeViewInTemplate inside the ContentPresenter of
        /// the first item container. It returns null without caching while the container, presenter
        /// or named element is missing, so a later read tries again. The first successful read
        /// hooks selection, mouse-up and TreeViewItem.Selected (including already handled events);
        /// later reads return the cached field and hook nothing more.
        /// </summary>
        private TreeView treeView
        {
            get
            {
                lock (this)
                {
                    if (m_treeView == null)
                    {
                        ComboBoxItem item = (ComboBoxItem)ItemContainerGenerator.ContainerFromIndex(0);
                        if (item == null)
                            return null;

                        ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(item);
                        if (contentPresenter == null)
                            return null;

                        DataTemplate dataTemplate = contentPresenter.ContentTemplate;
                        m_treeView = (FileGroupTreeView)dataTemplate.FindName("treeViewInTemplate", contentPresenter);
                        if (m_treeView == null)
                            return null;

                        m_treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeView_SelectedItemChanged);
                        m_treeView.MouseLeftButtonUp += new MouseButtonEventHandler(treeView_MouseLeftButtonUp);

                        // Signaled when user clicks on an TreeViewItem
                        m_treeView.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnTreeItemSelected), true);
                    }
                    return m_treeView;
                }
            }
        }

        /// <summary>
        /// Raises the combo box's own SelectionChanged with empty added and removed lists, since
        /// its single item stays selected while the tree's selection moves.
        /// </summary>
        void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = (TreeView)sender;
            OnSelectionChanged(new SelectionChangedEventArgs(Selector.SelectionChangedEvent, new List<object>() { }, new List<object>() { }));
        }

        /// <summary>
        /// Leaves the mouse-up unhandled only when Tag holds a TreeViewItem, that item is not a
        /// focused parent, and the release lies within its bounds. In every other case the event is
        /// marked handled.
        /// </summary>
        void treeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = treeView.Tag as TreeViewItem;
            if(item != null)
            {
                if (item.IsKeyboardFocusWithin && (item.Items.Count > 0))
                {
                    e.Handled = true;
                    return;
                }

                // The position is measured relative to the recorded item; a point such as (-3,
                // 10), or one beyond ActualWidth or ActualHeight, means the release was off that
                // item.
                Point pt = e.GetPosition(item);
                if ((pt.X < 0) || (pt.X > item.ActualWidth) || (pt.Y < 0) || (pt.Y > item.ActualHeight))
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tag keeps the TreeViewItem that raised Selected; OriginalSource is used because the
        /// event bubbles up through the enclosing items.
        /// </summary>
        private void OnTreeItemSelected(object sender, RoutedEventArgs e)
        {
            treeView.Tag = e.OriginalSource;
        }

        /// <summary>
        /// Depth-first search that checks each child before descending into it, returning the first
        /// descendant of type childItem, or null when there is none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
           where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Re-entry guard for ItemGotFocus, set while that method moves focus around.
        /// </summary>
        private int noRecursion = 0;
        /// <summary>
        /// Moves keyboard focus into the tree. It targets the item recorded in Tag, or otherwise
        /// the first top-level entry, used directly when it is a TreeViewItem or through its
        /// generated container otherwise.
        /// </summary>
        private void ItemGotFocus(object sender, RoutedEventArgs e)
        {
            if (Interlocked.Exchange(ref noRecursion, 1) == 1)
            {
                return;
            }

            try
            {
                if (!treeView.IsKeyboardFocusWithin)
                {
                    treeView.Focus();
                }
                TreeViewItem item = treeView.Tag as TreeViewItem;
                if (item != null)
                {
                    item.Focus();
                }
                else if (treeView.Items.Count > 0)
                {
                    if (treeView.Items[0] is TreeViewItem)
                    {
                        ((TreeViewItem)treeView.Items[0]).Focus();
                    }
                    else
                    {
                        TreeViewItem toFocus = treeView.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                        if (toFocus != null)
                        {
                            toFocus.Focus();
                        }
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref noRecursion, 0);
            }
        }

        /// <summary>
        /// With the drop-down closed and no modifier held, Home, End, Up and Down open the
        /// drop-down instead of changing the combo selection, and the same key is then replayed to
        /// the popup.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {

            if (IsDropDownOpen == true || Keyboard.Modifiers != ModifierKeys.None)
            {
                base.OnPreviewKeyDown(e);
                return;
            }

            if (e.Key == Key.Home || e.Key == Key.End || e.Key == Key.Up || e.Key == Key.Down)
            {
                IsDropDownOpen = true;
                e.Handled = true;

                base.OnPreviewKeyDown(e);
                // The treeview is in a popup, so send the keys to it there
                Popup popup = Template.FindName("PART_Popup", this) as Popup;
                if (popup != null)
                {
                    // Queued on the dispatcher so it runs after the popup opens. A new KeyDown
                    // with the same key is fed through the input manager with the popup's
                    // presentation source, so the tree inside receives it.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        InputManager.Current.ProcessInput(new KeyEventArgs(e.KeyboardDevice,
                            PresentationSource.FromVisual(popup), 0, e.Key) { RoutedEvent = KeyDownEvent });
                    }));
                }
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// If the last recorded item has children, the first top-level item is selected before
        /// closing. SelectedTreeItem is then refreshed from CurrentItem under the shared flag,
        /// unless a sync is already running.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs e)
        {
            TreeViewItem item = treeView.Tag as TreeViewItem;
            TreeViewItem firstItem = null;
            if (treeView.Items.Count > 0)
            {
                firstItem = treeView.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
            }
            // When the user clicked on an item that has children, select the first item
            if (item != null && item.Items.Count != 0 && firstItem != null)
            {
                firstItem.IsSelected = true;
            }
            base.OnDropDownClosed(e);

            if (Interlocked.Exchange(ref m_selRecursion, 1) == 1)
            {
                return;
            }

            try
            {
                SelectedTreeItem = m_treeData.CurrentItem;
            }
            finally
            {
                m_selRecursion = 0;
            }
        }

        /// <summary>
        /// Set to 1 through Interlocked.Exchange while SelectedTreeItem and MyTreeData.CurrentItem
        /// are copied into each other, and reset to 0 afterwards; a caller that finds it already 1
        /// skips its write-back.
        /// </summary>
        int m_selRecursion;

        [EditorBrowsable(EditorBrowsableState.Never),
          Browsable(false)]
        public class MyTreeData : INotifyPropertyChanged
        {
            private IEnumerable m_itemsSource;
            private object m_currentItem;

            public IEnumerable ItemsSource
            {
                get
                {
                    return m_itemsSource;
                }
                set
                {
                    m_itemsSource = value;
                    OnPropertyChanged("ItemsSource");

                    // A null source clears CurrentItem. A non-null source selects its first
                    // element, while an empty one leaves CurrentItem unchanged because the loop
                    // body never runs.
                    if (value == null)
                    {
                        CurrentItem = null;
                        return;
                    }

                    foreach (object first in value)
                    {
                        CurrentItem = first;
                        break;
                    }
                }
            }

            public object CurrentItem
            {
                get
                {
                    return m_currentItem;
                }
                set
                {
                    // Uses a reference comparison, so assigning the same object again raises
                    // nothing. The old item's handler is removed before the new one is added, so
                    // only the current item's own changes refresh StringToShow.
                    if (value != m_currentItem)
                    {
                        INotifyPropertyChanged notifier = m_currentItem as INotifyPropertyChanged;
                        if (notifier != null)
                            notifier.PropertyChanged -= SelItem_PropertyChanged;

                        m_currentItem = value;
                        OnPropertyChanged("CurrentItem");
                        OnPropertyChanged("StringToShow");

                        notifier = value as INotifyPropertyChanged;
                        if (notifier != null)
                            notifier.PropertyChanged += SelItem_PropertyChanged;
                    }
                }
            }

            private void SelItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged("StringToShow");
            }

            /// <summary>
            /// A TreeViewItem yields its Header text, any other object its ToString() result, and
            /// null an empty string.
            /// </summary>
            public string StringToShow
            {
                get
                {
                    TreeViewItem item = CurrentItem as TreeViewItem;
                    if (item == null)
                    {
                        object current = m_currentItem;
                        if (current != null)
                            return current.ToString();
                        return string.Empty;
                    }
                    return item.Header.ToString();
                }
            }

            private void OnPropertyChanged(string property)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(property));
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
    
}
