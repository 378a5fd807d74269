/*
 * A WPF user control that lists network node sections in listBox1. Once the list has loaded, it
 * opens the first item if that item is an Expander, so one section starts expanded. It also offers
 * a generic depth-first search of the visual tree for the first descendant of a given type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELDALOR.DeviceManager.Utilities
{
    /// <summary>
    /// Interaction logic for NetworkNodesAccordianView.xaml
    /// </summary>
    public partial class NetworkNodesAccordianView : UserControl
    {
        public NetworkNodesAccordianView()
        {
            this.InitializeComponent();
        }

        private void listBox1_Loaded(object sender, RoutedEventArgs e)
        {
            // With an empty list there is nothing to expand, and returning here avoids reading
            // Items[0].
            if (this.listBox1.Items.Count == 0)
            {
                return;
            }

            if (this.listBox1.Items[0] is Expander)
            {
                ((Expander)this.listBox1.Items[0]).IsExpanded = true;
            }
        }

        /// <summary>
        /// Searches depth-first: each child is tested before its own descendants, and the first
        /// match in that order is returned. Null is returned when nothing matches, including when
        /// depObj is null.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject depObj) where childItem : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is childItem)
                    {
                        return (childItem)child;
                    }
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }
    }
}
