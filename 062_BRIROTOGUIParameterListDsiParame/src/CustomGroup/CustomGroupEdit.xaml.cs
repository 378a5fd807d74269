using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup
{
    /// <summary>
    /// Interaction logic for CustomGroupEdit.xaml
    /// </summary>
    public partial class CustomGroupEdit : Window
    {
        /// <summary>
        /// UI model.
        /// </summary>
        private CustomGroupViewModel m_viewModel;

        /// <summary>
        /// Initializes a new instance of the CustomGroupEdit class.
        /// </summary>
        public CustomGroupEdit()
        {
            InitializeComponent();
            // The view model is the instance declared in the window resources and used as the
            // grid's DataContext, so commands and bindings share this one object; constructing a
            // new one here would detach the code-behind from what the XAML shows.
            m_viewModel = (CustomGroupViewModel)FindResource("customGroupViewModel");
            ((System.Collections.Specialized.INotifyCollectionChanged)parameterList.Items).CollectionChanged += ParameterList_CollectionChanged;
            ((System.Collections.Specialized.INotifyCollectionChanged)customGroupList.Items).CollectionChanged += CustomGroupList_CollectionChanged;
        }

        /// <summary>
        /// Help_Executed event handler.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Suppress default behavior of pressing F1
            e.Handled = true;
        }

        /// <summary>
        /// customGroupList_CollectionChanged event handler.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void CustomGroupList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AutoSizeColumns(customGroupList);
        }

        /// <summary>
        /// parameterList_CollectionChanged event handler.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ParameterList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Whenever the filtered list changes, the first item is selected if nothing is, so the
            // Add button and keyboard focus always have a target after filtering or changing file
            // group.
            if (parameterList.SelectedItem.IsNull() &&
                (parameterList.Items.Count > 0))
            {
                parameterList.SelectedIndex = 0;
            }

            if (parameterList.SelectedItem.IsNotNull())
            {
                // Keeps the selection visible after the list contents change, since the selected
                // item may now sit far from the scrolled position.
                parameterList.ScrollIntoView(parameterList.SelectedItem);
            }

            // Columns are refitted on every change because GridView auto width is only measured
            // once, so longer names arriving later would otherwise be clipped.
            AutoSizeColumns(parameterList);
        }

        /// <summary>
        /// Cause the listView to resize its columns to fit the content.
        /// </summary>
        /// <param name="listView">ListView to resize.</param>
        private void AutoSizeColumns(ListView listView)
        {
            GridView gridView = listView.View as GridView;
            if (gridView != null)
            {
                foreach (GridViewColumn column in gridView.Columns)
                {
                    // Only columns left on auto width are touched; a column given a fixed width
                    // keeps it.
                    if (double.IsNaN(column.Width))
                    {
                        // Setting it to NaN removes any shared width that may have been set.
                        // This allows the headers to resize properly.
                        column.Width = column.ActualWidth;
                        // Assigning the actual width and then NaN forces WPF to re-measure the
                        // column; setting NaN alone has no effect when the width is already NaN.
                        column.Width = double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Initialize the user interface with data.
        /// </summary>
        /// <param name="group">Group to edit.</param>
        /// <param name="host">Hosting environment.</param>
        public void Initialize(
            IDsiGroup group, IBaseUserControl.IUDCHost host)
        {
            // Must be called before the window is shown, because the bindings and commands read
            // their data from the view model.
            m_viewModel.Initialize(group, host);
        }

        /// <summary>
        /// customGroupList_SelectionChanged event handler.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void customGroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Remove button's enabled state depends on the group list selection, which the
            // command cannot observe itself.
            m_viewModel.RemoveCommand.RefreshCanExecute();
        }

        /// <summary>
        /// parameterList_SelectionChanged event handler.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void parameterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Add button's enabled state depends on the parameter list selection, which the
            // command cannot observe itself.
            m_viewModel.AddCommand.RefreshCanExecute();
        }

        /// <summary>
        /// Remove item on double click in group list.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void RemoveItemActivate(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click removes; other buttons are ignored.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            ListViewItem item = sender as ListViewItem;
            if (item.IsNull())
            {
                return;
            }

            GroupInfo groupInfo = item.Content as GroupInfo;
            if (groupInfo.IsNull())
            {
                return;
            }

            // The command expects an IList of object, the same shape as ListView.SelectedItems, so
            // the single item is wrapped in a list.
            List<object> groupInfoList = new List<object>();
            groupInfoList.Add(groupInfo);

            m_viewModel.RemoveCommand.Execute(groupInfoList);
        }

        /// <summary>
        /// Add item on double click in parameter list.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void AddItemActivate(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click adds; other buttons are ignored.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            ListViewItem item = sender as ListViewItem;
            if (item.IsNull())
            {
                return;
            }

            GroupInfo groupInfo = item.Content as GroupInfo;
            if (groupInfo.IsNull())
            {
                return;
            }

            // Wrapped in a list because the command rejects anything that is not an IList of
            // object.
            List<object> groupInfoList = new List<object>();
            groupInfoList.Add(groupInfo);

            m_viewModel.AddCommand.Execute(groupInfoList);
        }

        /// <summary>
        /// okButton_Click event handler.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The native handle is passed to the write and to the error display so any dialogs
            // they show are owned by this window.
            System.IntPtr handle = new
                System.Windows.Interop.WindowInteropHelper(this).Handle;

            ResultInfo result = m_viewModel.WriteChanges(handle);
            // On failure the window stays open so the user can correct the group and retry; it
            // closes only after a successful write.
            if (!result.IsSuccess)
            {
                TaskManager.ShowIfError(result, new Win32WindowWrapper(handle));
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// filterTextBox_KeyDown event handler.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Empty out filter text on Esc
            if (e.Key == Key.Escape)
            {
                // Escape clears the filter and moves to the list; the event is marked handled so
                // Escape does not also reach the Cancel button and close the dialog.
                m_viewModel.FilterText = string.Empty;
                parameterList.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                parameterList.Focus();
                // Handled so Return does not trigger the default OK button and write the group
                // while the user is only confirming the filter.
                e.Handled = true;
            }
        }

        /// <summary>
        /// treeView1_SelectedItemChanged event handler.
        /// </summary>
        /// <param name = "sender">Source of the event.</param>
        /// <param name = "e">Event arguments.</param>
        private void treeView1_SelectedItemChanged(object sender,
            System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue is null when the selection is cleared, which disables the parameter list
            // through the IsNotNullConverter binding.
            m_viewModel.SelectedFileGroup = (FileGroupInfo)e.NewValue;
        }
    }
}
