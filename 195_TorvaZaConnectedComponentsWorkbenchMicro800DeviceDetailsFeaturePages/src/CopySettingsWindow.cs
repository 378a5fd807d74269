using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages
{
    /// <summary>
    /// The "Copy settings from" dialog of a motion axis: the axes to copy from (the view model's list of display
    /// values), OK copies the chosen axis' settings through the view model's OK command.
    /// </summary>
    public class CopySettingsWindow : Window
    {
        protected CopySettingsWindow(CCWViewModelBase viewModel, string axesProperty, ICommand okCommand)
        {
            Title = PresentationAndUIRes.PresentationAndUICopySettingFromCaption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DataContext = viewModel;
            viewModel.HookUpViewForCleanUp(this);

            ComboBox axes = new ComboBox { DisplayMemberPath = "DisplayText", SelectedValuePath = "RealValue", MinWidth = 200, Margin = new Thickness(8) };
            axes.SetBinding(ItemsControl.ItemsSourceProperty, axesProperty);
            axes.SetBinding(Selector.SelectedValueProperty, "AxisLogicalID");
            Button ok = new Button { Content = PresentationAndUIRes.ButtonOKCaption, IsDefault = true, Command = okCommand, MinWidth = 75, Margin = new Thickness(8) };
            ok.Click += (sender, e) => DialogResult = true;
            Button cancel = new Button { Content = PresentationAndUIRes.ButtonCancelCaption, IsCancel = true, MinWidth = 75, Margin = new Thickness(8) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(axes);
            panel.Children.Add(buttons);
            Content = panel;
        }
    }

    /// <summary>Copies the motor and limit settings of another axis to a feedback axis.</summary>
    public class CopySettingsFromWindow : CopySettingsWindow
    {
        public CopySettingsFromWindow(ushort logicalAxisId) : this(new CopySettingsFromConfigViewModel(logicalAxisId))
        {
        }

        private CopySettingsFromWindow(CopySettingsFromConfigViewModel viewModel) : base(viewModel, "AvailableAxes", viewModel.OKCommand)
        {
        }
    }

    /// <summary>Copies the settings of another embedded PTO axis to a PTO axis.</summary>
    public class PTOCopySettingsFromWindow : CopySettingsWindow
    {
        public PTOCopySettingsFromWindow(ushort logicalAxisId) : this(new PTOCopySettingsFromConfigViewModel(logicalAxisId))
        {
        }

        private PTOCopySettingsFromWindow(PTOCopySettingsFromConfigViewModel viewModel) : base(viewModel, "AvailablePTOAxies", viewModel.OKCommand)
        {
        }
    }
}
