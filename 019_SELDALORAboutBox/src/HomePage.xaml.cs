using System.Diagnostics;
using System.Windows.Navigation;

namespace SELDALOR.AboutBox
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage
    {
        public HomePage()
        {
            InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// A hyperlink in a Page would otherwise navigate the hosting frame. Handled stops that
        /// after the URI is opened externally.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Launch the url in the default browser.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));

            e.Handled = true;
        }

        #endregion
    }
}
