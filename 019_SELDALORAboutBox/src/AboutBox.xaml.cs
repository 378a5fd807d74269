/*
 * Hosts the about view as a draggable window that closes on Escape. Each page its frame navigates
 * to gets the window's DataContext, so pages bind to the same view model as the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace SELDALOR.AboutBox
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox
    {
        public AboutBox()
        {
            InitializeComponent();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The preview event tunnels from the window down, so Escape closes the window even
            // while a child control has focus.
            if (e.Key == Key.Escape)
            {
                this.Close();
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
        }

        #region Event Handlers

        private void NavigationWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this handler's event guarantees.
            this.DragMove();
        }

        private void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            ((FrameworkElement)e.Content).DataContext = this.DataContext;
        }
        #endregion
    }
}
