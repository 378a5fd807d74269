/*
 * A WPF window whose code-behind only loads its XAML content and closes the window when button1 is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELDALOR.DeviceManager.Utilities
{
    /// <summary>
    /// Interaction logic for NetworkSettingsWindow.xaml
    /// </summary>
    public partial class NetworkSettingsWindow : Window
    {
        public NetworkSettingsWindow()
        {
            this.InitializeComponent();
        }

        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
