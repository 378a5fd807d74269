/*
 * Extends the tree view with SelectedItem_, a writable dependency property mirroring the read-only
 * SelectedItem, so selection can be both read and set by binding. Tree selection changes are
 * copied into SelectedItem_ and announce StringToShow, and setting SelectedItem_ to a TreeViewItem
 * selects it and expands its ancestors.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using ElnoVan;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BRIROTO.GUI.ParameterList
{
    public class FileGroupTreeView : TreeView, INotifyPropertyChanged
    {
        public static readonly DependencyProperty SelectedItem_Property =
            DependencyProperty.Register("SelectedItem_", typeof(object), typeof(FileGroupTreeView), 
            new UIPropertyMetadata(new PropertyChangedCallback(SelectedItem_Changed)));

        public FileGroupTreeView() { }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);

            // Only non-null selections are mirrored, so clearing the tree selection leaves
            // SelectedItem_ at its last value.
            if (SelectedItem != null)
                SetValue(SelectedItem_Property, SelectedItem);

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("StringToShow"));
        }

        public object SelectedItem_
        {
            get { return GetValue(SelectedItem_Property); }
            set { SetValue(SelectedItem_Property, value); }
        }

        /// <summary>
        /// Values that are not TreeViewItems are ignored. For an item nested two levels deep, the
        /// loop follows Parent twice and expands both ancestor TreeViewItems, so the selected item
        /// is shown.
        /// </summary>
        private static void SelectedItem_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = e.NewValue as TreeViewItem;
            if (item != null)
            {
                item.IsSelected = true;
                while ((item = item.Parent as TreeViewItem) != null)
                    item.IsExpanded = true;
            }
        }

        /// <summary>
        /// Header text of the selected TreeViewItem, or empty when nothing, or something other than
        /// a TreeViewItem, is selected.
        /// </summary>
        public string StringToShow
        {
            get
            {
                TreeViewItem item = SelectedItem as TreeViewItem;
                if (item == null)
                    return string.Empty;
                return item.Header.ToString();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
