/*
 * Closes the window that contains this control when it is clicked, finding that window once the
 * control has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELDALOR.AboutBox.Control
{
    /// <summary>
    /// Interaction logic for CloseButton.xaml
    /// </summary>
    public partial class CloseButton : UserControl
    {
        private Window _parent;
        public CloseButton()
        {
            InitializeComponent();
            this.Loaded += CloseButtonLoaded;
        }

        private void CloseButtonLoaded(object sender, RoutedEventArgs e)
        {
            // Resolved on Loaded, because the control is not yet in a window's tree when its
            // constructor runs.
            _parent = GetTopParent();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Depends on Loaded having already set _parent.
            _parent.Close();
        }

        private Window GetTopParent()
        {
            return Window.GetWindow(this);
        }
    }
}
