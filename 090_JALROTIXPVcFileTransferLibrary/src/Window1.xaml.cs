namespace JALROTIX.PVcFileTransferLibrary
{
    using System.Windows;

    /// <summary>
    /// Asks for the IP address of the terminal to download to; Download is enabled only while
    /// the address passes IPv4ValidationRule.
    /// </summary>
    public partial class Window1 : Window
    {
        public static readonly DependencyProperty IPAddressProperty =
            DependencyProperty.Register("IPAddress", typeof(string), typeof(Window1), new PropertyMetadata(string.Empty));

        public Window1()
        {
            InitializeComponent();
        }

        public string IPAddress
        {
            get { return (string)GetValue(IPAddressProperty); }
            set { SetValue(IPAddressProperty, value); }
        }

        private void OnDownload(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
