using System;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.GUI.Utilities.Properties;
namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Interaction logic for ProgressWindowWpf.xaml
    /// </summary>
    public partial class ProgressWindowWpf : Window
    {
        private ManualResetEvent waitForDone = new ManualResetEvent(false);
        private AutoResetEvent waitForOpen = new AutoResetEvent(false);
        private TaskManager m_taskManager;
        /// <summary>
        /// This is set only by OnClosing when every item has ended, and cleared by
        /// RemoveAllItems_GUI. While set, auto-close accepts any ended item, including errors.
        /// </summary>
        internal bool m_fullCloseRequested;

        public ProgressWindowWpf()
        {
            InitializeComponent();
        }

        internal ProgressWindowWpf(TaskManager taskManager, string dialogTitle) : this()
        {
            Init(taskManager, dialogTitle);
        }

        internal void Init(TaskManager taskManager, string dialogTitle)
        {
            m_taskManager = taskManager;
            if (dialogTitle == null)
                dialogTitle = string.Empty;
            this.Title = dialogTitle;
            // The "close when done" box starts from the AutoClose_GUIProgress option bit of the
            // manager.
            closeWhenDoneCheckBox.IsChecked = EnumHelper.IsBitSetUInt32(taskManager.m_options, LongTaskOptions.AutoCloseProgress);
        }

        internal void AddTask(Task task)
        {
            // Items must be created on the manager's context. The call waits up to 30 seconds for
            // it.
            m_taskManager.MainContext.TryThreadInvoke(TimeSpan.FromSeconds(30), new Action<Task>(AddTask_GUI), task);
        }

        internal void AddTask_GUI(Task task)
        {
            var item = new ProgressItem(task);
            AddItem_GUI(item);
        }

        internal void AddItem_GUI(ProgressItem item)
        {
            var listViewItem = new ListViewItem()
            {
                Focusable = false,
                Content = item
            };

            // The lock is re-entered on the same thread by UpdateAutoSize and the remove paths,
            // which Monitor allows.
            lock (this)
            {
                item.Owner = this;
                UpdateAutoSize(true);
                progressListView.Items.Add(listViewItem);
            }
            UpdateCancelClose_GUI();
            // The shared close button is shown only when more than one item is listed. Single
            // items use their own buttons.
            if (progressListView.Items.Count > 1)
                closeButton.Visibility = Visibility.Visible;
            else
                closeButton.Visibility = Visibility.Hidden;
        }

        private void UpdateAutoSize(bool adding)
        {
            // The count is taken before the add, so the fifth item onward fixes the window size
            // and the list scrolls instead of growing.
            if (adding && progressListView.Items.Count >= 4)
            {
                SizeToContent = SizeToContent.Manual;
                return;
            }
            // There is no scroll viewer before the template is applied, so sizing is left as it
            // is.
            var scrollViewer = FindVisualChild<ScrollViewer>(progressListView);
            if (scrollViewer.IsNull())
                return;
            if (adding && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                return;
            // On removal the window shrinks to content again only when at most 4 items were listed
            // and no vertical scrollbar shows.
            if (!adding && progressListView.Items.Count <= 4 && scrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Visible)
                SizeToContent = SizeToContent.Height;
            else if (adding)
                SizeToContent = SizeToContent.Height;
        }

        private void UpdateCancelClose_GUI()
        {
            ProgressItem item;
            lock (this)
            {
                foreach (ListViewItem listItem in progressListView.Items)
                {
                    item = (ProgressItem)listItem.Content;
                    // Any item still running turns the button into Cancel. Otherwise it reads
                    // Close.
                    if (item.Task.LastEvent.IsStarting)
                    {
                        closeButton.Content = Properties.Resources.Button_Cancel;
                        return;
                    }
                }
            }
            closeButton.Content = Properties.Resources.Close;
        }

        internal void AutoClose_GUI()
        {
            // Runs only when the user chose auto-close or a full close was requested from
            // OnClosing.
            if (!closeWhenDoneCheckBox.IsChecked.GetValueOrDefault() && !m_fullCloseRequested)
                return; // do nothing

            ProgressItem item;
            bool cant = false;
            lock (this)
            {
                for (int i = progressListView.Items.Count - 1; i >= 0; i--)
                {
                    item = (ProgressItem)((ListViewItem)progressListView.Items[i]).Content;
                    if (m_fullCloseRequested )
                    {
                        if (!ItemIsComplete(item))
                        {
                            cant = true;
                            break;
                        }
                    }
                    else if (!ItemCanBeAutoRemoved(item)) // automatic close, if one item is still going, we can't auto-close
                    {
                        cant = true;
                        break;
                    }
                }
            }
            if (!cant)
            {
                // The window is only hidden, never closed. Items that have not ended stay in the
                // list.
                RemoveCompletedItems();
                this.Visibility = Visibility.Hidden;
            }
        }
        private bool ItemCanBeAutoRemoved(ProgressItem item)
        {
            var lastEvent = item.Task.LastEvent;
            if (!lastEvent.IsEnding)
                return false;
            // Success and cancel may close on their own. An error keeps the window open until the
            // user dismisses it.
            if (lastEvent.EndingResponse.ResultInfo.IsSuccess || lastEvent.EndingResponse.ResultInfo.IsCanceled)
                return true; // no issues - just make sure close finishes before close progress window
            // otherwise is error - to close error, the user must click it conclusively (by clicking knowing he saw error text)
            return false;
        }
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the window becomes visible while empty, auto-close is posted for later instead of
            // run inside the visibility change.
            if (IsVisible && progressListView.Items.Count == 0) // last close, dialog disappears
                m_taskManager.MainContext.BeginThreadInvoke(new Action(AutoClose_GUI));
        }

        private void RemoveCompletedItems()
        {
            ProgressItem item;
            lock (this)
            {
                // Iterates backwards because RemoveItem_GUI removes entries from Items.
                for (int i = progressListView.Items.Count - 1; i >= 0; i--)
                {
                    item = (ProgressItem)((ListViewItem)progressListView.Items[i]).Content;
                    if (ItemIsComplete(item))
                        RemoveItem_GUI(item);
                }
            }
        }

        internal void RemoveAllItems_GUI()
        {
            UpdateAutoSize(false);
            progressListView.Items.Clear();
            m_fullCloseRequested = false;
        }

        internal void RemoveItem_GUI(ProgressItem item)
        {
            ProgressItem listItem;
            lock (this)
            {
                for (int i = 0; i < progressListView.Items.Count; i++)
                {
                    listItem = (ProgressItem)((ListViewItem)progressListView.Items[i]).Content;
                    if (item.RefEquals(listItem))
                    {
                        // Sizing is updated before the removal, so it sees the count including the
                        // item being removed.
                        UpdateAutoSize(false);
                        progressListView.Items.RemoveAt(i);
                        break;
                    }
                }
                // Removing the last item hides the window.
                if (progressListView.Items.Count == 0)
                    this.Visibility = Visibility.Hidden;
            }
            if (progressListView.Items.Count > 1)
                closeButton.Visibility = Visibility.Visible;
            else
                closeButton.Visibility = Visibility.Hidden;
        }

        internal void Item_TaskUpdated_GUI(TaskEventArgs e)
        {
            UpdateCancelClose_GUI();
            AutoClose_GUI(); // careful not to get done InnerWait inside this, where event handlers may already has lock, and be waiting for UI thread.
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // The action depends on the label text, so the Cancel resource must match what
            // UpdateCancelClose_GUI sets.
            if (Equals(closeButton.Content, Properties.Resources.Button_Cancel))
                CancelAll_GUI();
            RemoveCompletedItems();
            this.Visibility = Visibility.Hidden;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (IsVisible)
            {
                e.Cancel = true; // do not allow close until user clicks "close" or all items complete
                CancelAll_GUI();

                // if all items complete (success, fail, or cancel), full close now
                // item with error cancel not complete must be read by user, may not be obvious if they're clicking around on screen and schedules keep opening tasks
                // similarly, cancel is not complete until cancel really happens (especially with timeout reset dropped door sensor links). we let error dialogs cancel so that is guaranteed to happen.
                // therefore, must click only to confirm it's read (the X app exit button case).
                bool allItemsComplete = true;
                lock (this) // careful for deadlock.
                {
                    foreach (ListViewItem listItem in progressListView.Items)
                    {
                        if (!ItemIsComplete((ProgressItem)listItem.Content))
                        {
                            allItemsComplete = false;
                            break;
                        }
                    }
                }
                // Only when every item has ended does AutoClose_GUI below also accept errors and
                // hide the window.
                if (allItemsComplete)
                    m_fullCloseRequested = true;

                RemoveCompletedItems();
                AutoClose_GUI(); // just have to call this. careful of dual locks in callback and exitUserInterfaceManager
            }
            // While visible, e.Cancel is true, so the window is never really closed, only hidden.
            base.OnClosing(e);
        }

        internal void CancelAll_GUI()
        {
            lock (this)
            {
                foreach (ListViewItem listItem in progressListView.Items)
                    ((ProgressItem)listItem.Content).Cancel();
            }
            // no time will be waited here.
        }

        /// <summary>
        /// Complete means ended, whatever the result: success, error or cancel.
        /// </summary>
        internal bool ItemIsComplete(ProgressItem item)
        {
            var lastEvent = item.Task.LastEvent;
            if (!lastEvent.IsEnding)
                return false;
            return true;
        }

        private void progressListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // makes sure the presence of a scrollbar doesn't make the items appear unhelpfully thin
            double listActualWidth = progressListView.ActualWidth - progressListView.BorderThickness.Left - progressListView.BorderThickness.Right;
            if (progressListView.Items.Count > 0)
            {
                // The first item's MinWidth stands for all items.
                double itemMinWidth = ((ProgressItem)((ListViewItem)progressListView.Items[0]).Content).MinWidth;
                var viewer = FindVisualChild<ScrollViewer>(progressListView);
                if (itemMinWidth > listActualWidth)
                {
                    // use scroll viewer
                    viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                else
                {
                    // don't use scroll viewer, don't show width.
                    viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first match at any depth, or null when none is
        /// found.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
 where childItem : DependencyObject
        {
            // Search each child, then its descendants (depth-first)
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }
    }
}
