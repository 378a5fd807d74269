// The presenters (136) read the module manager's instance and its module lists directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface")]
// The device editor (001) leaves the state of the framework's WPF page containers to the pages themselves.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI")]
