namespace TORLELIX.Vsx
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Asks which firmware revision a new relay project gets: the supported revisions, the choice
    /// to always take the latest, OK and Cancel.
    /// </summary>
    public class BELMEMEXRevisionSelectionWindow : Window
    {
        public BELMEMEXRevisionSelectionWindow(BELMEMEXRevisionWindowVM vm)
        {
            DataContext = vm;
            Title = vm.CatalogName;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Result = SelectionWinDialogResult.Cancelled;

            ComboBox revisions = new ComboBox { ItemsSource = vm.Revisions, Margin = new Thickness(8) };
            revisions.SetBinding(ComboBox.SelectedItemProperty, new Binding("SelectedRevision"));
            CheckBox alwaysLatest = new CheckBox { Content = "Latest", Margin = new Thickness(8) };
            alwaysLatest.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsFirmwareRevisionAlawaysLatest"));
            Button ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(8), MinWidth = 70 };
            ok.Click += (s, e) =>
            {
                Result = SelectionWinDialogResult.ChosenAProfile;
                DialogResult = true;
            };
            Button cancel = new Button { Content = "Cancel", IsCancel = true, Margin = new Thickness(8), MinWidth = 70 };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(revisions);
            panel.Children.Add(alwaysLatest);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public SelectionWinDialogResult Result { get; private set; }
    }
}
