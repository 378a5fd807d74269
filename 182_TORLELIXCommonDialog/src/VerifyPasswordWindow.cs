using System.Windows;
using System.Windows.Controls;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.ServicesProvider;

namespace TORLELIX.CommonDialog.PasswordDialogs
{
    /// <summary>
    /// Asks for the device password and checks it with the registered online session; the dialog
    /// result is true once the session accepts it, false when cancelled.
    /// </summary>
    public class VerifyPasswordWindow : Window
    {
        private readonly PasswordBox passwordBox_ = new PasswordBox { Margin = new Thickness(8) };
        private readonly TextBlock messageText_ = new TextBlock { Margin = new Thickness(8) };

        public VerifyPasswordWindow()
        {
            Title = "Password";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;

            Button okButton = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(4) };
            okButton.Click += OkButton_Click;
            Button cancelButton = new Button { Content = "Cancel", IsCancel = true, Width = 75, Margin = new Thickness(4) };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);

            StackPanel panel = new StackPanel { MinWidth = 260 };
            panel.Children.Add(passwordBox_);
            panel.Children.Add(messageText_);
            panel.Children.Add(buttons);
            Content = panel;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            IOnlineSession session = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IOnlineSession)) as IOnlineSession;
            string errorMessage = string.Empty;
            if (session != null && session.VerifyPassword(passwordBox_.Password, ref errorMessage))
            {
                DialogResult = true;
                return;
            }
            messageText_.Text = errorMessage;
            passwordBox_.Clear();
        }
    }
}
